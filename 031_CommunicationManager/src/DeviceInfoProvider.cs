/*
 * Builds a ServiceDeviceInfo for a registered device by combining its connection handle, a plugin
 * repository lookup, the running-plugin list and the session identifier. A device missing from the
 * registry, or whose handle carries no device, yields null.
 */
using System;
using System.Collections.Generic;
using System.Data;
using RalroLin.Api;
using UdPluginApi.Framework;
using UdPluginApi.Plugin;
using RalroLin.Contract.CommunicationManager;

internal sealed class DeviceInfoProvider : IDeviceInfoStore {

	private readonly IApplicationSession session;
	private readonly IRunningPlugins runningPlugins;
	private readonly Func<IDbConnection> connectionFactory;

	private readonly DeviceHandleRegistry devices;
	internal DeviceInfoProvider( IApplicationSession session , IRunningPlugins runningPlugins ,
	 IUdDbConnectionFactory factory , DeviceHandleRegistry devices ) {
		this.session = session;
		this.runningPlugins = runningPlugins;
		// The repository lookup receives the factory as a delegate rather than an open connection.
		this.connectionFactory = new Func<IDbConnection>( factory.CreateConnection );
		this.devices = devices;
	}

	ServiceDeviceInfo IDeviceInfoStore.GetDeviceInfo( int deviceId ) {
		ConnectionHandle handle;
		// Null is returned both for an unregistered id and for a null handle or device; the lines
		// below rely on both being non-null.
		if( !this.devices.TryGetDevice( deviceId , out handle ) || ( handle !=
		 null ? handle.Device() : null ) == null )
			return null;
		// RequestingClientIdentifier is always 0 here; PanelType is the display name of the
		// handle's plugin type among the running plugins.
		var result = new ServiceDeviceInfo() {
			DeviceIdentifier = deviceId , PluginType = handle.Plugin().PluginType , DeviceSystemIdentifier = PluginRepositoryExtensions.GetPluginGuid( this.connectionFactory , deviceId ) , RequestingClientIdentifier = 0 , DeviceState = handle.State() , ServiceIdentifier = this.session.SessionIdentifier , ChannelType = handle.Description() , ConnectionString = handle.Address() , PanelType = RalroLin.Api.PluginDataExtensions.GetDisplayName( ( IEnumerable<PluginData> )this.runningPlugins , handle.Plugin().PluginType )
		};
		// The cast throws InvalidCastException if Device() is not an IUdDevice, and nothing here
		// catches it.
		IUdDeviceInfo info = ( ( IUdDevice )handle.Device() ).Info;
		if( info != null ) {
			result.DisplayIdentifier = ( object )info != null ? info.DisplayIdentifier : null;
			result.Model = ( object )info != null ? info.Model : null;
			result.SystemIdentifier = ( object )info != null ? info.SystemIdentifier : null;
			result.Version = ( object )info != null ? info.Version : null;
			// CustomIdentifier stays null unless Info also implements IUdCustomDeviceInfo.
			result.CustomIdentifier = ( info as IUdCustomDeviceInfo )?.CustomIdentifier;
		}
		return result;
	}
}
