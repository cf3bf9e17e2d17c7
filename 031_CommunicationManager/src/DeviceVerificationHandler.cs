/*
 * Decides how a discovered device is bound to its stored record, depending on the verification
 * action. Panel-side actions only query the registry. Database actions, and actions that come with
 * a custom identifier, are queued for import. For a device the factory knows, the stored GUID and
 * hardware id are compared with the reported ones, which leads to reusing the existing binding,
 * refusing it or creating one through the plugin.
 */
using System;
using System.Data;
using System.ComponentModel;
using RalroLin.Api;
using RalroLin.Contract.CommunicationManager;
using UdPluginApi;
using UdPluginApi.Framework;
using UdPluginApi.Plugin;
using ZalvaRel.IoC;
using CommunicationManager.Properties;

sealed class DeviceVerificationHandler : IDeviceVerificationHandler
{
	readonly DeviceRegistry _deviceManager;
	readonly IRunningPlugins _plugins;
	readonly ILog _log;
	readonly Func<IDbConnection> _dataConnection;
	readonly DeviceStateStore _accountValidationQueue;
	readonly DeviceFactory _connectionRegistry;

	internal DeviceVerificationHandler(DeviceRegistry deviceManager, IRunningPlugins plugins,
		ILog log, IUdDbConnectionFactory sqlServerVersion,
		DeviceStateStore accountValidationQueue, DeviceFactory connectionRegistry)
	{
		_deviceManager = deviceManager;
		_plugins = plugins;
		_log = log;
		_dataConnection = sqlServerVersion.CreateConnection;
		_accountValidationQueue = accountValidationQueue;
		_connectionRegistry = connectionRegistry;
	}

	void IDeviceVerificationHandler.HandleDiscovery(
		int communicationManagerInstanceId, ServiceDeviceInfo deviceProperties,
		IUdDeviceEvents events, UdAccVerificationAction verificationAction)
	{
		try
		{
			// Panel actions return after the two registry calls, so they never reach the import or
			// the database checks below.
			if (verificationAction == UdAccVerificationAction.AccountCodeToPanel ||
				verificationAction == UdAccVerificationAction.AccountCodeToBoth)
			{
				_deviceManager.ContainsConnection(
					deviceProperties.DeviceIdentifier,
					deviceProperties.DeviceSystemIdentifier);
				
				_deviceManager.HasConnection(deviceProperties.DeviceIdentifier);
				
				return;
			}

			// Import is queued for any action other than None that has a non-empty custom
			// identifier, and for AccountCodeToDatabase even without one.
			if ((verificationAction != UdAccVerificationAction.None &&
				!string.IsNullOrEmpty(deviceProperties.CustomIdentifier)) ||
				verificationAction == UdAccVerificationAction.AccountCodeToDatabase)
			{
				_accountValidationQueue.ImportDevice(
					communicationManagerInstanceId, events, deviceProperties.PluginType,
					deviceProperties.DeviceSystemIdentifier, deviceProperties.CustomIdentifier,
					deviceProperties.DeviceIdentifier, deviceProperties.ConnectionString,
					false, verificationAction);
			}

			// Devices unknown to the factory stop here, after any import has been queued.
			if (_connectionRegistry.FindDevice(deviceProperties.DeviceIdentifier) == null)
				return;

			// GUID stored for this hardware id; Guid.Empty falls through to the reverse lookup
			// below rather than being refused.
			Guid currentSystemId = PluginRepositoryExtensions.GetPluginGuid(_dataConnection, deviceProperties.DeviceIdentifier);

			if (verificationAction == UdAccVerificationAction.AccountCodeToDatabase)
			{
				((ConnectionService)_deviceManager).SetDeviceIndex(deviceProperties.DeviceSystemIdentifier, deviceProperties.DeviceIdentifier);
				
				return;
			}

			// The stored GUID matches, so the binding exists and the index is set only if the
			// registry holds the connection.
			if (currentSystemId == deviceProperties.DeviceSystemIdentifier)
			{
				if (_deviceManager.ContainsConnection(
						deviceProperties.DeviceIdentifier,
						deviceProperties.DeviceSystemIdentifier))
				{
					((ConnectionService)_deviceManager).SetDeviceIndex(
						deviceProperties.DeviceSystemIdentifier,
						deviceProperties.DeviceIdentifier);
				}

				return;
			}

			// A different non-empty GUID means another instance owns this hardware id; this
			// ArgumentException passes through the general catch, so it is logged and rethrown.
			if (currentSystemId != Guid.Empty)
			{
				throw new ArgumentException(Resources.ErrorConnectedToOtherDeviceInstance);
			}

			int? currentHwid = PluginRepositoryExtensions.FindPluginIdByGuid(_dataConnection, deviceProperties.DeviceSystemIdentifier);

			// Same check from the GUID side: if the reported GUID already maps to this hardware
			// id, the binding is reused.
			if (currentHwid == deviceProperties.DeviceIdentifier)
			{
				if (_deviceManager.ContainsConnection(
						deviceProperties.DeviceIdentifier,
						deviceProperties.DeviceSystemIdentifier))
				{
					((ConnectionService)_deviceManager).SetDeviceIndex(
						deviceProperties.DeviceSystemIdentifier,
						deviceProperties.DeviceIdentifier);
				}

				return;
			}

			// The GUID maps to a different hardware id, for example stored 7 against reported 5,
			// so it is refused like the case above.
			if (currentHwid != null)
			{
				throw new ArgumentException(Resources.ErrorConnectedToOtherDeviceInstance);
			}

			// Neither side is bound: the plugin for this type binds the hardware id to the
			// reported GUID, and then the index is set unconditionally.
			_plugins.GetPlugin(deviceProperties.PluginType)
				.Resolve<IUdAccountValidatorHelper>()
				.AdjustHwID(deviceProperties.DeviceIdentifier, deviceProperties.DeviceSystemIdentifier);

			_deviceManager.ContainsConnection(
				deviceProperties.DeviceIdentifier,
				deviceProperties.DeviceSystemIdentifier);

			((ConnectionService)_deviceManager).SetDeviceIndex(
				deviceProperties.DeviceSystemIdentifier,
				deviceProperties.DeviceIdentifier);
		}
		catch (WarningException ex)
		{
			// Warnings are logged and swallowed, so the caller sees a normal return.
			LogExtensions.LogWarningFormat(
				_log,
				12651008,
				ex.Message,
				Array.Empty<object>());
		}
		catch (Exception ex)
		{
			// Any other failure, including the ArgumentExceptions above and an
			// InvalidCastException from the ConnectionService casts, is logged as an error.
			LogExtensions.LogErrorFormat(
				_log,
				11798016,
				ex.Message,
				Array.Empty<object>());

			// A bare rethrow keeps the original stack trace.
			throw;
		}
	}
}
