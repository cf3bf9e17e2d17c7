/*
 * Presents the registry's plugins as the running plugin list and builds plugin data for the none
 * entry and for unsupported plugin types. Enumeration asks the registry every time, while the none
 * entry comes from one container created in the constructor.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using RalroLin.Api;

/// <summary>
/// List of the plugins running within the application.
/// </summary>
internal sealed class RunningPluginList : IRunningPlugins
{
    /// <summary>
    /// Registry holding the loaded plugins.
    /// </summary>
    private readonly IPluginRegistry registry;

    /// <summary>
    /// Container describing the none plugin.
    /// </summary>
    private readonly PluginServiceContainer nonePlugin;

    /// <summary>
    /// Initializes a new instance of the <see cref="RunningPluginList"/> class.
    /// </summary>
    /// <param name="registry">Plugin registry.</param>
    private RunningPluginList(IPluginRegistry registry)
    {
        this.registry = registry;
        // Guid.Empty marks the none plugin; the container is built once and used for every None
        // read.
        this.nonePlugin = new PluginServiceContainer(Guid.Empty, Messages.NonePluginName());
    }

    /// <inheritdoc />
    PluginData IRunningPlugins.None
    {
        // Each read calls ResolvePluginData on the one stored container.
        get { return this.nonePlugin.ResolvePluginData(); }
    }

    /// <inheritdoc />
    IEnumerator<PluginData> IEnumerable<PluginData>.GetEnumerator()
    {
        // GetPlugins is called anew for every enumeration instead of keeping a list.
        return this.registry.GetPlugins().GetEnumerator();
    }

    /// <inheritdoc />
    IEnumerator IEnumerable.GetEnumerator()
    {
        // The non-generic enumerator takes the same path, so both forms see the same plugins.
        return this.registry.GetPlugins().GetEnumerator();
    }

    /// <inheritdoc />
    PluginData IRunningPlugins.NotSupported(Guid pluginType)
    {
        // A new container is built on each call and named with the GUID's default string form,
        // which is 32 hex digits grouped by hyphens.
        return new PluginServiceContainer(pluginType, pluginType.ToString()).ResolvePluginData();
    }
}
