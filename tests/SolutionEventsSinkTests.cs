/*
 * Tests how long SolutionEventsSink reports a solution as opening after OnAfterOpenSolution by
 * running the dispatcher for set times, and that closing the solution ends the opening at once.
 */
using System;
using System.Windows.Threading;
using TabsStudioAutoOpener;
using Xunit;

namespace Tests
{
    public class SolutionEventsSinkTests
    {
        [Fact]
        public void ASolutionIsOpeningUntilFiveTicksHavePassed()
        {
            SolutionEventsSink sink = new SolutionEventsSink();
            sink.OnAfterOpenSolution(null, 0);
            // The opening ends between 2250 and 2750 ms after the open.
            Run(2250);
            Assert.True(sink.IsSolutionOpening());
            Run(500);
            Assert.False(sink.IsSolutionOpening());
        }

        [Fact]
        public void ClosingTheSolutionEndsItsOpeningAtOnce()
        {
            SolutionEventsSink sink = new SolutionEventsSink();
            sink.OnAfterOpenSolution(null, 0);
            sink.OnAfterCloseSolution(null);
            Assert.False(sink.IsSolutionOpening());
        }

        private static void Run(int milliseconds)
        {
            // Pumps the dispatcher for the given time so that timers started on this thread can
            // tick.
            DispatcherFrame frame = new DispatcherFrame();
            DispatcherTimer timer = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(milliseconds) };
            timer.Tick += (sender, e) =>
            {
                timer.Stop();
                frame.Continue = false;
            };
            timer.Start();
            Dispatcher.PushFrame(frame);
        }
    }
}
