namespace RalroLin.Api
{
    using System;

    /// <summary>
    /// Encapsulates functionality of the plugin initializer (aka loader).
    /// </summary>
    public interface IPluginLoader
    {
        /// <summary>
        /// Searches for the plugin assemblies and loadds them as plugins.
        /// </summary>
        /// <param name="appServices">The application plugin services.</param>
        void LoadPlugins(IServiceProvider appServices);
    }
}
