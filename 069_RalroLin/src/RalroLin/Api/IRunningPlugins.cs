namespace RalroLin.Api
{
    using System;
    using System.Collections;
    using System.Collections.Generic;

    /// <summary>
    /// Represents a list of plugins that are presently running within the applciation.
    /// </summary>
    public interface IRunningPlugins : IEnumerable<PluginData>
    {
        /// <summary>
        /// Gets the none plugin descriptor.
        /// </summary>
        PluginData None { get; }

        /// <summary>
        /// If the provided plugin type exists in the plugin desriptor list, the method will
        /// return the plugin data descriptor - otherwise, if the plugin type defined by
        /// <paramref name="pluginType" /> doesn't exists then it will provie an 'unknown' plugin
        /// data.
        /// </summary>
        /// <param name="pluginType">Plugin type, which may or may not be supported by the
        /// application.</param>
        /// <returns>Considered plugin type. If the application doesn't support the plugin then
        /// the plugin signifies an unsipported device type.</returns>
        PluginData NotSupported(Guid pluginType);
    }
}
