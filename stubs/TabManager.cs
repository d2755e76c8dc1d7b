// Stand-in for the tab manager that loads the add-in inside the IDE, which cannot be had here: it
// groups the files that the IDE's stand-in opens into tabs and raises the engine's events.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Window = EnvDTE.Window;
using TabsStudioExt;

namespace Stubs
{
    public class TabManager : ITabsStudioEngine
    {
        public event TabCreatedEventHandler TabCreated;
        public event TabExtensionCreatedEventHandler TabExtensionCreated;
        public event TabExtensionDestroyedEventHandler TabExtensionDestroyed;

        private readonly Ide ide;
        private readonly string settingsDirectory;
        private readonly List<Tab> tabs = new List<Tab>();

        public TabManager(Ide ide_, string settingsDirectory_)
        {
            ide = ide_;
            settingsDirectory = settingsDirectory_;
            ide.Opened += OnOpened;
            ide.Activated += w => FindTab(w).TabExtensions.ForEach(x => x.IsExtensionActive = x.Window == w);
            ide.Closed += OnClosed;
        }

        public string GetAddinSettingsDirectory()
        {
            return Directory.CreateDirectory(settingsDirectory).FullName;
        }

        public IEnumerable<string> GetCorrespondingFiles(object tabItem)
        {
            string key = ((FileTabItem)tabItem).Key;
            return Directory.GetFiles(Path.GetDirectoryName(key))
                .Where(f => SameKey(f, key) && !ide.IsOpen(f));
        }

        private void OnOpened(Window window, string path, bool preview)
        {
            Tab tab = tabs.Find(t => SameKey(path, ((FileTabItem)t.TabItem).Key));
            bool isNew = tab == null;
            if (isNew)
            {
                tab = new Tab { TabItem = new FileTabItem { Key = Key(path) } };
                tab.TabItem.SetValue(FileTabItem.IsPreviewTabProperty, preview);
                tabs.Add(tab);
            }
            TabExtension extension = new TabExtension { Window = window, IsExtensionActive = isNew };
            tab.TabExtensions.Add(extension);
            TabExtensionCreated?.Invoke(this, new TabExtensionEventArgs { TabExtension = extension });
            if (isNew)
            {
                TabCreated?.Invoke(this, new TabEventArgs { Tab = tab });
            }
        }

        private void OnClosed(Window window)
        {
            Tab tab = FindTab(window);
            TabExtension extension = tab.TabExtensions.Find(x => x.Window == window);
            tab.TabExtensions.Remove(extension);
            if (tab.TabExtensions.Count == 0)
            {
                tabs.Remove(tab);
            }
            TabExtensionDestroyed?.Invoke(this, new TabExtensionEventArgs { TabExtension = extension });
        }

        private Tab FindTab(Window window)
        {
            return tabs.Find(t => t.TabExtensions.Exists(x => x.Window == window));
        }

        /// <summary>
        /// The folder and the part of the file's name before its first dot, which a tab's files share.
        /// </summary>
        private static string Key(string path)
        {
            return Path.Combine(Path.GetDirectoryName(path), Path.GetFileName(path).Split('.')[0]);
        }

        private static bool SameKey(string path, string key)
        {
            return string.Equals(Key(path), key, StringComparison.OrdinalIgnoreCase);
        }
    }

    public class FileTabItem : TabItem
    {
        public static readonly DependencyProperty IsPreviewTabProperty =
            DependencyProperty.Register("IsPreviewTab", typeof(bool), typeof(FileTabItem));

        public string Key;
    }
}
