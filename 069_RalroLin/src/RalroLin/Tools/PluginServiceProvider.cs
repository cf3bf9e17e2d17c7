/*
 * Wraps a service provider built for one plugin. The constructor layers the services found at the
 * plugin's path onto the given provider and registers GetPluginData as the source of PluginData,
 * and GetService simply forwards to the result. The PluginData handed out is whatever
 * SetPluginData last stored, and it is null until SetPluginData runs.
 */
using System;
using RalroLin.Api;
using ZalvaRel.IoC;

namespace RalroLin.Tools
{
	/// <summary>
	/// Contains Service Provider instances
	/// </summary>
	[Serializable]
	internal sealed class PluginServiceProvider
		:IServiceProvider
	{
		#region Constructors

		internal PluginServiceProvider(IServiceProvider serviceProvider, string pluginPath)
		{
			this.serviceProvider =
			    IocBuilder.Create(serviceProvider)
			              .Register<PluginData>(GetPluginData)
			              .GetPluginServices(pluginPath)
			              .ToServiceProvider();
		}

		#endregion

		#region Private

		private readonly IServiceProvider serviceProvider;
		private          PluginData       pluginData;

		internal void SetPluginData(PluginData data)
		{
			pluginData = data;
		}

		private PluginData GetPluginData()
		{
			return pluginData;
		}

		#endregion

		#region IServiceProvider Members

		object IServiceProvider.GetService(Type serviceType)
		{
			return serviceProvider.GetService(serviceType);
		}

		#endregion
	}
}
