/*
 * Carries out context updates with services handed to its private constructor; PluginContext
 * registers it with these four arguments in this order.
 */
using System;
using RalroLin.Api;
using UdPluginApi.Data;
using UdPluginApi.Framework;
using UdPluginApi.Framework.Context;
using UdPluginApi.Plugin;

internal sealed class ContextUpdater : IUdContextUpdate
{
	private readonly IUdAuthorizationParametersHelper authorizationParametersHelper;

	private readonly IUdContextInfo contextInfo;

	private readonly IUdConnection connection;

	private readonly PluginData pluginData;

	private ContextUpdater(IUdAuthorizationParametersHelper authorizationParametersHelper, IUdContextInfo contextInfo, IUdConnection connection, PluginData pluginData)
	{
		this.authorizationParametersHelper = authorizationParametersHelper;
		this.contextInfo = contextInfo;
		this.connection = connection;
		this.pluginData = pluginData;
	}

	IUdConfigurationParameters IUdContextUpdate.ChangeConnectionParameters(IUdConfigurationParameters parameters)
	{
		// The parameters object is filled in place for the current device, and the same instance
		// is returned.
		authorizationParametersHelper.Write(parameters, contextInfo.DeviceIdentifier);
		return parameters;
	}

	bool IUdContextUpdate.ChangeSystemIdentifier(IUdDeviceInfo device)
	{
		if (device == null)
		{
			throw new ArgumentNullException();
		}
		string systemIdentifier = device.SystemIdentifier;
		if (string.IsNullOrEmpty(systemIdentifier))
		{
			throw new ArgumentException();
		}
		// Input is validated first, so a null device or an empty SystemIdentifier throws even when
		// the connection lacks IUdUpdateSystemIdentifier; otherwise that case returns false.
		if (!(connection is IUdUpdateSystemIdentifier udUpdateSystemIdentifier))
		{
			return false;
		}
		return udUpdateSystemIdentifier.UpdateSystemIdentifier(contextInfo.DeviceIdentifier, pluginData, device);
	}
}
