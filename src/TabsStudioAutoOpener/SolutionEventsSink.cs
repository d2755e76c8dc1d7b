/*
 * Implements IVsSolutionEvents only to keep a "solution opening" flag. OnAfterOpenSolution sets
 * the flag and starts a 500 ms dispatcher timer. The fifth tick (about 2.5 s) clears the flag, and
 * so does closing the solution. All other callbacks just return 0 (S_OK). AutoOpener polls
 * IsSolutionOpening to ignore tabs created during that window.
 */
using System;
using Microsoft.VisualStudio.Shell.Interop;

namespace TabsStudioAutoOpener
{
    class SolutionEventsSink : IVsSolutionEvents
    {
        private System.Windows.Threading.DispatcherTimer timer;

        /// <summary>
        /// Counts the ticks since the most recent OnAfterOpenSolution.
        /// </summary>
        private uint timerTicks;

        private bool isSolutionOpening;

        public SolutionEventsSink()
        {
            isSolutionOpening = false;
            timer = new System.Windows.Threading.DispatcherTimer();
            timer.Interval = TimeSpan.FromMilliseconds(500);
            timer.Tick += new EventHandler(TimerTick);
        }

        public bool IsSolutionOpening()
        {
            return isSolutionOpening;
        }

        /// <summary>
        /// Stops the timer and clears the flag at once, so closing a solution ends the quiet period
        /// early.
        /// </summary>
        public int OnAfterCloseSolution(Object pUnkReserved)
        {
            timer.Stop();
            isSolutionOpening = false;
            return 0;
        }

        /// <summary>
        /// Returning 0 (S_OK) accepts the event without acting on it.
        /// </summary>
        public int OnAfterLoadProject(IVsHierarchy pStubHierarchy, IVsHierarchy pRealHierarchy)
        {
            return 0;
        }

        public int OnAfterOpenProject(IVsHierarchy pHierarchy, int fAdded)
        {
            return 0;
        }

        /// <summary>
        /// Resetting the counter restarts the full window even if the timer was already running
        /// from an earlier open.
        /// </summary>
        public int OnAfterOpenSolution(Object pUnkReserved, int fNewSolution)
        {
            isSolutionOpening = true;
            timerTicks = 0;
            timer.Start();
            return 0;
        }

        public int OnBeforeCloseProject(IVsHierarchy pHierarchy, int fRemoved)
        {
            return 0;
        }

        public int OnBeforeCloseSolution(Object pUnkReserved)
        {
            return 0;
        }

        public int OnBeforeUnloadProject(IVsHierarchy pRealHierarchy, IVsHierarchy pStubHierarchy)
        {
            return 0;
        }

        /// <summary>
        /// Leaves pfCancel unchanged and returns 0, so closing is never vetoed here.
        /// </summary>
        public int OnQueryCloseProject(IVsHierarchy pHierarchy, int fRemoving, ref int pfCancel)
        {
            return 0;
        }

        public int OnQueryCloseSolution(Object pUnkReserved, ref int pfCancel)
        {
            return 0;
        }

        public int OnQueryUnloadProject(IVsHierarchy pRealHierarchy, ref int pfCancel)
        {
            return 0;
        }

        /// <summary>
        /// If the open happens at t=0, ticks fall at 500, 1000, 1500, 2000 and 2500 ms; the fifth
        /// one stops the timer and clears the flag.
        /// </summary>
        private void TimerTick(object sender, EventArgs e)
        {
            timerTicks++;
            if (timerTicks >= 5)
            {
                timer.Stop();
                isSolutionOpening = false;
            }
        }
    }
}
