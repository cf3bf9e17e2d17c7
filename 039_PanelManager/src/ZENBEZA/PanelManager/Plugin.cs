namespace ZENBEZA.PanelManager
{
    /// <summary>
    /// Names the plug-in's files in the host's folders.
    /// </summary>
    internal static class Plugin
    {
        /// <summary>
        /// The plug-in settings file in the host's settings folder.
        /// </summary>
        internal const string SettingsCacheFileName = "ZENBEZA.PluginSettings.xml";
    }
}
