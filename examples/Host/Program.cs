// Does the tab manager's part for the add-in, on the stand-ins for the tab manager and the IDE:
// Host [-preview] file ...
using System;
using System.IO;
using System.Windows.Threading;
using Stubs;
using TabsStudioAutoOpener;

namespace Host
{
    static class Program
    {
        [STAThread]
        static void Main(string[] args)
        {
            Ide ide = new Ide();
            TabManager tabManager = new TabManager(ide, Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Settings"));
            AutoOpener autoOpener = new AutoOpener();
            autoOpener.OnConnection(tabManager, ide.Dte);

            string opening = null;
            ide.Opened += (window, path, preview) =>
            {
                if (path != opening)
                {
                    Console.WriteLine("The add-in opened " + path);
                }
            };
            bool asPreview = false;
            foreach (string arg in args)
            {
                // The flag applies only to the next file and is cleared after it: "-preview a.cs
                // b.cs" opens a.cs as a preview tab and b.cs as a normal one.
                if (arg == "-preview")
                {
                    asPreview = true;
                    continue;
                }
                opening = Path.GetFullPath(arg);
                ide.Open(opening, asPreview);
                asPreview = false;
                // Lets due dispatcher timers tick before the next file opens.
                Run(TimeSpan.FromMilliseconds(200));
            }
            Console.WriteLine("Active window: " + ide.ActiveFile);

            autoOpener.Configure(null);
            autoOpener.OnDisconnection();
        }

        /// <summary>
        /// Lets the dispatcher run its timers for the given time.
        /// </summary>
        static void Run(TimeSpan time)
        {
            DispatcherFrame frame = new DispatcherFrame();
            DispatcherTimer timer = new DispatcherTimer { Interval = time };
            timer.Tick += (sender, e) =>
            {
                timer.Stop();
                frame.Continue = false;
            };
            timer.Start();
            // PushFrame pumps this thread's dispatcher queue until the single tick clears
            // Continue, then returns.
            Dispatcher.PushFrame(frame);
        }
    }
}
