/*
 * Carries the connection, plugin data and device info of one connection event, stored as given
 * without null checks and exposed read-only inside the assembly.
 */
using System;
using RalroLin.Api;
using UdPluginApi.Framework;
using UdPluginApi.Plugin;

sealed class ConnectionEventArgs : EventArgs
{
	private readonly IUdConnection connection;
	private readonly PluginData pluginData;
	private readonly IUdDeviceInfo deviceInfo;

	internal ConnectionEventArgs(IUdConnection connection, PluginData pluginData, IUdDeviceInfo deviceInfo)
	{
		this.connection = connection;
		this.pluginData = pluginData;
		this.deviceInfo = deviceInfo;
	}

	internal IUdConnection Connection
	{
		get { return connection; }
	}

	internal PluginData PluginData
	{
		get { return pluginData; }
	}

	internal IUdDeviceInfo DeviceInfo
	{
		get { return deviceInfo; }
	}
}
