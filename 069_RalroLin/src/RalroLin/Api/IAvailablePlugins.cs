namespace RalroLin.Api
{
    using System.Collections.Generic;

    /// <summary>
    /// The plugins found in the application folder, as descriptions to be loaded.
    /// </summary>
    public interface IAvailablePlugins : IEnumerable<PluginDataLoader>
    {
    }
}
