/*
 * Records the windows of tab extensions destroyed in the latest batch of destructions, so that
 * AutoOpener can skip a new tab whose window was among them. A batch ends at the next extension
 * creation. Close unsubscribes from both engine events.
 */
using EnvDTE;
using System;
using System.Collections.Generic;
using System.Linq;
using TabsStudioExt;

namespace TabsStudioAutoOpener
{
    class WindowsMonitor
    {
        private ITabsStudioEngine engine;

        private List<EnvDTE.Window> openedWindows;

        /// <summary>
        /// True while destructions keep adding to the current batch; a creation sets it to false.
        /// </summary>
        private bool saving;

        public WindowsMonitor(ITabsStudioEngine engine_)
        {
            engine = engine_;
            openedWindows = new List<EnvDTE.Window>();
            saving = true;
            engine.TabExtensionCreated += new TabExtensionCreatedEventHandler(OnExtensionCreated);
            engine.TabExtensionDestroyed += new TabExtensionDestroyedEventHandler(OnExtensionDestroyed);
        }

        public void Close()
        {
            engine.TabExtensionCreated -= new TabExtensionCreatedEventHandler(OnExtensionCreated);
            engine.TabExtensionDestroyed -= new TabExtensionDestroyedEventHandler(OnExtensionDestroyed);
        }

        public bool IsOpened(EnvDTE.Window w)
        {
            return openedWindows.Contains(w);
        }

        private void OnExtensionCreated(object sender, TabExtensionEventArgs e)
        {
            saving = false;
        }

        /// <summary>
        /// Example: destroy A, destroy B gives [A, B]; then create C and destroy D gives [D],
        /// because the first destruction after a creation clears the list.
        /// </summary>
        private void OnExtensionDestroyed(object sender, TabExtensionEventArgs e)
        {
            if (!saving)
            {
                openedWindows.Clear();
                saving = true;
            }
            openedWindows.Add(e.TabExtension.Window);
        }
    }
}
