using System;
using System.Collections.Generic;
using System.Linq;
using RalroLin.Api;
using UdPluginApi.Data;
using UdPluginApi.Framework;
using ZalvaRel.IoC;

/// <summary>
/// Opens the plugin contexts of devices and keeps the open ones. A device belongs to the running
/// plugin whose device check finds it.
/// </summary>
internal sealed class ContextFactory : IContextFactory
{
	private readonly IRunningPlugins runningPlugins;

	private readonly Dictionary<int, IUdContext> contexts = new Dictionary<int, IUdContext>();

	private ContextFactory(IRunningPlugins runningPlugins)
	{
		this.runningPlugins = runningPlugins;
	}

	void IContextFactory.Close(IUdContext context)
	{
		lock (contexts)
		{
			foreach (var entry in contexts.Where(entry => entry.Value == context).ToList())
			{
				contexts.Remove(entry.Key);
			}
		}
	}

	IUdContext IContextFactory.Find(int deviceIdentifier)
	{
		lock (contexts) return contexts.TryGetValue(deviceIdentifier, out var context) ? context : null;
	}

	IUdContext IContextFactory.Standard(int deviceIdentifier, Predicate<UdPermissionType> isAuthorized, string operatorName)
	{
		return Open(deviceIdentifier, null, isAuthorized, null);
	}

	IUdContext IContextFactory.Communication(int deviceIdentifier, IUdConnection contextConnection)
	{
		return Open(deviceIdentifier, contextConnection, permission => true, null);
	}

	IUdContext IContextFactory.Service(int deviceIdentifier, string serviceName)
	{
		return Open(deviceIdentifier, null, permission => true, serviceName);
	}

	/// <summary>
	/// A temporary context is read-only, is not attached to the database and is not kept.
	/// </summary>
	IUdContext IContextFactory.Temporary(int deviceIdentifier)
	{
		return new PluginContext(FindPlugin(deviceIdentifier), deviceIdentifier, null, true, permission => false, false, null);
	}

	private IUdContext Open(int deviceIdentifier, IUdConnection connection, Predicate<UdPermissionType> isAuthorized, string applicationSource)
	{
		var context = new PluginContext(FindPlugin(deviceIdentifier), deviceIdentifier, connection, false, isAuthorized, true, applicationSource);
		lock (contexts) contexts[deviceIdentifier] = context;
		return context;
	}

	private PluginData FindPlugin(int deviceIdentifier)
	{
		return runningPlugins.First(plugin => plugin.TryResolve<IUdDeviceExists>(out var devices) && devices.Test(deviceIdentifier));
	}
}
