using System.Collections.Generic;
using EnvDTE;
using Stubs;
using TabsStudioAutoOpener;
using TabsStudioExt;
using Xunit;

namespace Tests
{
    public class WindowsMonitorTests
    {
        [Fact]
        public void DestroyedWindowsCountAsOpenedUntilADestroyAfterACreateStartsANewRun()
        {
            Engine engine = new Engine();
            WindowsMonitor monitor = new WindowsMonitor(engine);
            Ide ide = new Ide();
            // This engine raises nothing on Ide.Open, so the monitor learns of these windows only
            // through the calls below.
            Window a = ide.Open("a.cs", false), b = ide.Open("b.cs", false), c = ide.Open("c.cs", false);
            engine.Destroy(a);
            engine.Destroy(b);
            Assert.True(monitor.IsOpened(a));
            Assert.True(monitor.IsOpened(b));
            Assert.False(monitor.IsOpened(c));

            // The create before this destroy starts a new run: a drops out and c counts as opened.
            engine.Create(c);
            engine.Destroy(c);
            Assert.False(monitor.IsOpened(a));
            Assert.True(monitor.IsOpened(c));
        }

        /// <summary>
        /// The tab manager's stand-in cannot load under Mono, so this engine only raises the events.
        /// </summary>
        private class Engine : ITabsStudioEngine
        {
            public event TabCreatedEventHandler TabCreated;
            public event TabExtensionCreatedEventHandler TabExtensionCreated;
            public event TabExtensionDestroyedEventHandler TabExtensionDestroyed;

            public void Create(Window window)
            {
                // The events are raised without a null check, so a monitor must subscribe before
                // Create or Destroy is called, or they throw.
                TabExtensionCreated(this, new TabExtensionEventArgs { TabExtension = new TabExtension { Window = window } });
            }

            public void Destroy(Window window)
            {
                TabExtensionDestroyed(this, new TabExtensionEventArgs { TabExtension = new TabExtension { Window = window } });
            }

            public string GetAddinSettingsDirectory() => null;

            public IEnumerable<string> GetCorrespondingFiles(object tabItem) => null;
        }
    }
}
