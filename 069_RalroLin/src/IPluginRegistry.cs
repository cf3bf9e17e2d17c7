/*
 * Registry contract that stores plugin data and assemblies one at a time and enumerates each
 * collection back.
 */
using System.Collections.Generic;
using System.Reflection;
using RalroLin.Api;

internal interface IPluginRegistry
{
    IEnumerable<PluginData> GetPlugins();
    IEnumerable<Assembly> GetAssemblies();
    void AddPlugin(PluginData plugin);
    void AddAssembly(Assembly assembly);
}
