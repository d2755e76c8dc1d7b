// Stand-in for the API assembly of the tab manager that loads the add-in; its maker serves it to no
// registry. Only the members that the add-in uses, worked out from its callers.
using System;
using System.Collections.Generic;
using System.Windows.Controls;

namespace TabsStudioExt
{
    public interface ITabsStudioAddin
    {
        void OnConnection(ITabsStudioEngine engine, EnvDTE80.DTE2 dte);
        void OnDisconnection();
    }

    public interface IConfigurable
    {
        void Configure(System.Windows.Window parent);
    }

    public interface ITabsStudioEngine
    {
        event TabCreatedEventHandler TabCreated;
        event TabExtensionCreatedEventHandler TabExtensionCreated;
        event TabExtensionDestroyedEventHandler TabExtensionDestroyed;

        string GetAddinSettingsDirectory();

        /// <summary>
        /// The paths of the files that belong with the tab of this tab item and are not open in it.
        /// </summary>
        IEnumerable<string> GetCorrespondingFiles(object tabItem);
    }

    public delegate void TabCreatedEventHandler(object sender, TabEventArgs e);
    public delegate void TabExtensionCreatedEventHandler(object sender, TabExtensionEventArgs e);
    public delegate void TabExtensionDestroyedEventHandler(object sender, TabExtensionEventArgs e);

    public class TabEventArgs : EventArgs
    {
        public Tab Tab { get; set; }
    }

    public class TabExtensionEventArgs : EventArgs
    {
        public TabExtension TabExtension { get; set; }
    }

    /// <summary>
    /// The open files of one name (Page.xaml and Page.xaml.cs), each an extension.
    /// </summary>
    public class Tab
    {
        public TabItem TabItem { get; set; }
        public List<TabExtension> TabExtensions { get; } = new List<TabExtension>();
    }

    public class TabExtension
    {
        public EnvDTE.Window Window { get; set; }
        public bool IsExtensionActive { get; set; }
    }
}
