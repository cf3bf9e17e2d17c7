using System;
using System.Linq;
using RalroLin.Api;
using UdPluginApi.Utilities;
using ZalvaRel.IoC;

/// <summary>
/// Routes a query to the plugin it names, which runs it in its own database context.
/// </summary>
internal sealed class UdQuery : IUdQuery
{
	private readonly IRunningPlugins runningPlugins;

	private UdQuery(IRunningPlugins runningPlugins)
	{
		this.runningPlugins = runningPlugins;
	}

	string IUdQuery.Run(Guid plugin, Guid id, string args)
	{
		PluginData pluginData = runningPlugins.First(data => data.PluginType == plugin);
		return pluginData.Resolve<IUdQueryActivator>().Activate(id, args).Execute(pluginData.PluginContext, ((IUdQuery)this).Run);
	}
}
