/*
 * Opens the files that belong to a newly created tab, keeping only those whose extension is in the
 * options list, and then gives focus back to the tab's active window. OnConnection must run first:
 * it loads the options, creates two 1 ms dispatcher timers and subscribes to TabCreated and to
 * solution events, and OnDisconnection undoes these. OnTabCreated stores the tab and starts
 * openTimer. OpenTimerTick opens the files, and if the tab's active window lost focus it hands
 * that window to activateTimer, whose tick activates it. Tabs are skipped while a solution is
 * opening, when they are preview tabs, or, on version "10.0", when their window is in
 * WindowsMonitor's latest batch of destroyed windows.
 */
using System;
using EnvDTE80;
using EnvDTE;
using TabsStudioExt;
using System.Windows;
using System.Windows.Threading;
using System.IO;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;
using IServiceProvider = Microsoft.VisualStudio.OLE.Interop.IServiceProvider;

namespace TabsStudioAutoOpener
{
    public class AutoOpener : ITabsStudioAddin, IConfigurable
    {
        private ITabsStudioEngine engine;
        private DTE2 dte;
        private OptionsStorage storage;
        private Options options;
        private WindowsMonitor windowsMonitor;

        private IVsSolution vsSolution;
        private SolutionEventsSink solutionEventsSink;
        private uint sinkCookie;

        private DispatcherTimer activateTimer;
        private DispatcherTimer openTimer;
        private EnvDTE.Window windowToActivate;
        private Tab tabToOpen;
        private AddinsCommon.IsPreviewTabProperty isPreviewTabProperty;

        public void OnConnection(ITabsStudioEngine engine_, DTE2 dte_)
        {
            engine = engine_;
            dte = dte_;
            isPreviewTabProperty = new AddinsCommon.IsPreviewTabProperty();
            storage = new OptionsStorage(engine.GetAddinSettingsDirectory());
            options = storage.Load();
            // The monitor exists only when DTE reports "10.0"; otherwise it stays null and
            // OnTabCreated skips that check.
            if (dte.Version.Equals("10.0"))
            {
                windowsMonitor = new WindowsMonitor(engine);
            }
            // The 1 ms interval defers the work to a later dispatcher pass, so it runs after the
            // current handler has returned.
            activateTimer = new System.Windows.Threading.DispatcherTimer();
            activateTimer.Interval = TimeSpan.FromMilliseconds(1);
            activateTimer.Tick += new EventHandler(ActivateTimerTick);
            openTimer = new System.Windows.Threading.DispatcherTimer();
            openTimer.Interval = TimeSpan.FromMilliseconds(1);
            openTimer.Tick += new EventHandler(OpenTimerTick);
            engine.TabCreated += new TabCreatedEventHandler(OnTabCreated);
            solutionEventsSink = new SolutionEventsSink();
            // DTE is wrapped as an OLE service provider to get IVsSolution; sinkCookie must be
            // kept because OnDisconnection needs it to unadvise.
            System.IServiceProvider serviceProvider = new ServiceProvider(dte as IServiceProvider);
            vsSolution = serviceProvider.GetService(typeof(SVsSolution)) as IVsSolution;
            vsSolution.AdviseSolutionEvents(solutionEventsSink, out sinkCookie);
        }

        public void OnDisconnection()
        {
            vsSolution.UnadviseSolutionEvents(sinkCookie);
            engine.TabCreated -= new TabCreatedEventHandler(OnTabCreated);
            activateTimer.Stop();
            openTimer.Stop();
            if (windowsMonitor != null)
            {
                windowsMonitor.Close();
            }
        }

        public void Configure(System.Windows.Window parent)
        {
            OptionsDialog od = new OptionsDialog(options);
            od.Owner = parent;
            od.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterOwner;
            if (od.ShowDialog().Value)
            {
                storage.Save(options);
            }
        }

        private void OnTabCreated(object sender, TabEventArgs e)
        {
            if (solutionEventsSink.IsSolutionOpening() || isPreviewTabProperty.IsPreviewTab(e.Tab.TabItem))
            {
                return;
            }

            // Only the first extension's window is compared against the windows the monitor
            // recorded.
            if (windowsMonitor != null && windowsMonitor.IsOpened(e.Tab.TabExtensions[0].Window))
            {
                return;
            }

            // Only one pending tab is held: a second TabCreated before the tick replaces it, and
            // the single timer gives one tick.
            tabToOpen = e.Tab;
            openTimer.Start();
        }

        private void OpenTimerTick(object sender, EventArgs e)
        {
            openTimer.Stop();
            if (tabToOpen == null)
            {
                return;
            }

            // The path is wrapped in quotes so that a path with spaces reaches File.OpenFile as a
            // single argument.
            foreach (string fp in engine.GetCorrespondingFiles(tabToOpen.TabItem))
            {
                if (IsFileAllowed(fp))
                {
                    dte.ExecuteCommand("File.OpenFile", "\"" + fp + "\"");
                }
            }
                    
            // The first active extension decides; if its window already has focus, no activation
            // is scheduled.
            for (int i = 0; i < tabToOpen.TabExtensions.Count; i++)
            {
                if (tabToOpen.TabExtensions[i].IsExtensionActive)
                {
                    if (tabToOpen.TabExtensions[i].Window != dte.ActiveWindow)
                    {
                        windowToActivate = tabToOpen.TabExtensions[i].Window;
                        activateTimer.Start();
                    }
                    break;
                }
            }

            // Cleared so that a later tick with no new tab returns at once.
            tabToOpen = null;
        }

        private void ActivateTimerTick(object sender, EventArgs e)
        {
            activateTimer.Stop();
            if (windowToActivate != null)
            {
                windowToActivate.Activate();
                windowToActivate = null;
            }
        }

        /// <summary>
        /// The extension runs from the first dot of the name, so "Form1.aspx.cs" gives ".aspx.cs"
        /// and matches the "aspx.cs" entry, not "cs". A name with no dot (empty result) or a
        /// trailing-only dot (".") is rejected. Entries are compared case-insensitively, exactly as
        /// they are split on commas.
        /// </summary>
        private bool IsFileAllowed(string file)
        {
            string ext = GetExtension(Path.GetFileName(file));
            if (ext.Length <= 1)
            {
                return false;
            }
            foreach (string e in options.allowedExtensions.Split(','))
            {
                if (string.Compare(ext, "." + e, true) == 0)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Unlike Path.GetExtension, which uses the last dot, this keeps everything from the first
        /// dot on.
        /// </summary>
        private string GetExtension(string fileName)
        {
            int i = fileName.IndexOf('.');
            if (i < 0)
            {
                return string.Empty;
            }
            return fileName.Substring(i);
        }
    }
}
