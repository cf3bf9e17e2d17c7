/*
 * Builds a service provider for a plugin with no communication channel, then forwards resolution
 * and disposal to it. The constructor captures the plugin id, the name and this container in a
 * ServiceInitState, whose methods act as factories for PluginData and IUdPluginInfo. The manager
 * and probe factories are static delegates in DelegateCache, shared by every container.
 */
using System;
using UdPluginApi.Plugin;
using ZalvaRel.IoC;

internal sealed partial class PluginServiceContainer : IServiceProvider, IDisposable {
	private readonly IServiceProvider services;

	internal PluginServiceContainer(Guid pluginId, string pluginName)
	{
		ServiceInitState state = new ServiceInitState();
		state.pluginId = pluginId;
		state.pluginName = pluginName;
		state.owner = this;
		// IocBuilder starts from a null parent provider; the static delegate fields are filled on
		// first use and reused afterwards.
		services = IocBuilder.Create((IServiceProvider)null)
			.Register<RalroLin.Api.PluginData>(new Func<RalroLin.Api.PluginData>(state.CreatePluginData))
			.Register<IUdPluginInfo>(new Func<IUdPluginInfo>(state.CreatePluginInfo))
			.Register<IUdManager>(DelegateCache.managerFactory ?? (DelegateCache.managerFactory = new Func<IUdManager>(DelegateCache.Instance.CreateManager)))
			.Register<IUdProbe>(DelegateCache.probeFactory ?? (DelegateCache.probeFactory = new Func<IUdProbe>(DelegateCache.Instance.CreateProbe)))
			.ToServiceProvider();
	}

	internal RalroLin.Api.PluginData ResolvePluginData()
	{
		return services.Resolve<RalroLin.Api.PluginData>();
	}

	object IServiceProvider.GetService(Type serviceType)
	{
		return services.GetService(serviceType);
	}

	/// <summary>
	/// Disposes the inner provider only when it implements IDisposable.
	/// </summary>
	void IDisposable.Dispose()
	{
		GC.SuppressFinalize(this);
		(services as IDisposable)?.Dispose();
	}

	[Serializable]
	private sealed partial class DelegateCache {
		public static Func<IUdManager> managerFactory;

		public static Func<IUdProbe> probeFactory;

		public static readonly DelegateCache Instance = new DelegateCache();

		// The none plugin has no manager.
		internal IUdManager CreateManager()
		{
			return null;
		}

		internal IUdProbe CreateProbe()
		{
			// Each call creates a new UnsupportedProbe.
			return new UnsupportedProbe();
		}
	}

	private sealed partial class ServiceInitState {
		public PluginServiceContainer owner;

		public Guid pluginId;

		public string pluginName;

		internal RalroLin.Api.PluginData CreatePluginData()
		{
			// Passes the owning container together with the plugin id, communication type None,
			// Guid.Empty, 0 and null.
			return new RalroLin.Api.PluginData(owner, pluginId, UdPluginApi.UdCommunicationType.None, Guid.Empty, 0, null);
		}

		internal IUdPluginInfo CreatePluginInfo()
		{
			return new PluginInfo(pluginName);
		}
	}

	private sealed class PluginInfo : IUdPluginInfo
	{
		private readonly string name;

		internal PluginInfo(string name)
		{
			this.name = name;
		}

		string IUdPluginInfo.GetDisplayName()
		{
			return name;
		}
	}
}
