using System.Collections.Generic;
using System.Reflection;
using RalroLin.Api;

/// <summary>
/// Holds the plugins and plugin assemblies the loader has loaded.
/// </summary>
internal sealed class PluginRegistry : IPluginRegistry
{
	private readonly List<PluginData> plugins = new List<PluginData>();

	private readonly List<Assembly> assemblies = new List<Assembly>();

	private PluginRegistry()
	{
	}

	IEnumerable<PluginData> IPluginRegistry.GetPlugins()
	{
		lock (plugins) return plugins.ToArray();
	}

	IEnumerable<Assembly> IPluginRegistry.GetAssemblies()
	{
		lock (assemblies) return assemblies.ToArray();
	}

	void IPluginRegistry.AddPlugin(PluginData plugin)
	{
		lock (plugins) plugins.Add(plugin);
	}

	void IPluginRegistry.AddAssembly(Assembly assembly)
	{
		lock (assemblies) assemblies.Add(assembly);
	}
}
