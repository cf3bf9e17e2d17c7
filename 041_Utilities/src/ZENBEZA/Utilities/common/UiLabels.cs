namespace ZENBEZA.Utilities.common
{
    // The culture-resource names of captions 036's dialogs show (PageSettingsDialog), which no part
    // of the tree declares: each value is its own name, looked up through CultureResources.

    /// <summary>
    /// Captions of the configuration view's context menu and tabs.
    /// </summary>
    public static class CContextMenu
    {
        public const string ViewTab = "ViewTab";
    }

    /// <summary>
    /// Captions of the system pages.
    /// </summary>
    public static class SystemLabels
    {
        public const string JustCP = "JustCP";
        public const string DataSet = "DataSet";
    }
}
