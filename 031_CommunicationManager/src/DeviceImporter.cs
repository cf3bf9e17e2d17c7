/*
 * Imports a device into the connection service in two stages. First it applies the requested
 * account verification action, which may finish the import on its own. Then, only when createNew
 * is set, it binds the device to its plugin id, activates it and publishes a DeviceAssigned event.
 * The registry is cast to ConnectionService for index and sink operations. The finally block calls
 * IsDeviceAvailable on every exit, including early returns and exceptions.
 */
using System;
using System.Data;
using RalroLin.Api;
using RalroLin.Connection;
using RalroLin.Connection.Data;
using RalroLin.Contract.CommunicationManager;
using UdPluginApi;
using UdPluginApi.Data;
using UdPluginApi.Framework;
using UdPluginApi.Plugin;
using ZalvaRel.IoC;
using PluginData = RalroLin.Api.PluginData;

internal sealed class DeviceImporter : DeviceStateStore
{
    private readonly IRunningPlugins      plugins;
    private readonly ILog          failureLog;
    private readonly Func<IDbConnection>  connectionFactory;

    private readonly IUdAuthorizationParametersHelper authorizationHelper;
    private readonly DeviceRegistry                 deviceRegistry;
    private readonly DeviceStateTracker             stateTracker;
    private readonly DeviceActivationTracker        activationTracker;
    private readonly EventPublisher                 eventPublisher;

    internal DeviceImporter(
        IRunningPlugins plugins,
        ILog failureLog,
        IUdDbConnectionFactory connectionFactory,
        IUdAuthorizationParametersHelper authorizationHelper,
        DeviceRegistry deviceRegistry,
        DeviceStateTracker stateTracker,
        DeviceActivationTracker activationTracker,
        EventPublisher eventPublisher)
    {
        this.plugins = plugins;
        this.failureLog = failureLog;
        // Stores the factory method as a delegate so the repository helpers can open a connection
        // each time they need one.
        this.connectionFactory = connectionFactory.CreateConnection;
        this.authorizationHelper = authorizationHelper;
        this.deviceRegistry = deviceRegistry;
        this.stateTracker = stateTracker;
        this.activationTracker = activationTracker;
        this.eventPublisher = eventPublisher;
    }

	ImportDeviceStatus DeviceStateStore.ImportDevice(
		int sourceNumber,
		IUdDeviceEvents deviceEvents,
		Guid pluginIdentifier,
		Guid deviceIdentifier,
		string resolvedAccount,
		int workstationIndex,
		Uri connectionUri,
		bool createNew,
		UdAccVerificationAction verificationAction)
	{
		try
		{
			// Every action except AccountCodeToPanelSync requires HasDeviceIndex to be true for
			// this identifier and source number. Otherwise the import stops with AlreadyInUse
			// before any plugin work is done.
			if (verificationAction != UdAccVerificationAction.AccountCodeToPanelSync && !((ConnectionService)deviceRegistry).HasDeviceIndex(deviceIdentifier, sourceNumber))
				return ImportDeviceStatus.AlreadyInUse;

			var pluginData = plugins.GetPlugin(pluginIdentifier);
			IUdConfigurationParameters configurationParams;
			// Stays OK unless the action is AccountCodeToPanel, which sets Conflict. Whatever the
			// value, it is carried into the DeviceAssigned event.
			var status = UdAccVerificationStatus.OK;
			switch (verificationAction)
			{
				case UdAccVerificationAction.AccountCodeToDatabase:
					{
						try
						{
							// A read-modify-write of the workstation's authorization parameters:
							// the resolved account replaces the account code, the activator
							// returns the parameters to store, and they are written back. Any
							// failure logs ErrorResolveAcc and returns Error.
							configurationParams = authorizationHelper.Read(workstationIndex);
							configurationParams.AccountCode = resolvedAccount;
							configurationParams = pluginData.Resolve<IUdActivator>().Configure(configurationParams);
							authorizationHelper.Write(configurationParams, workstationIndex);
						}
						catch (Exception)
						{
							LogExtensions.LogErrorFormat(failureLog, 0, CommunicationManager.Properties.Resources.ErrorResolveAcc);
							return ImportDeviceStatus.Error;
						}
						break;
					}

				case UdAccVerificationAction.AccountCodeToPanel:
					{
						status = UdAccVerificationStatus.Conflict;
						break;
					}

				case UdAccVerificationAction.AccountCodeToPanelSync:
					{
						// With event hooks present, this action finishes after adjusting the panel
						// code and never reaches the createNew stage. With null hooks it falls
						// through to that stage.
						if (deviceEvents != null)
						{
							try
							{
								deviceEvents.AdjustPanelCode();
								return ImportDeviceStatus.Success;
							}
							catch (Exception)
							{
								LogExtensions.LogErrorFormat(failureLog, 0, CommunicationManager.Properties.Resources.ErrorResolveAcc);
								return ImportDeviceStatus.Error;
							}
						}

						break;
					}

				case UdAccVerificationAction.AccountCodeToBoth:
					{
						if (deviceEvents != null)
						{
							try
							{
								// The hardware id read from the repository becomes both the
								// plugin's custom identifier and the new account code. The steps
								// run in sequence, and the device index is set to the workstation
								// index only after all of them succeed.
								var hardwareId = PluginRepositoryExtensions.GetPluginValueText(connectionFactory, workstationIndex);
								deviceRegistry.ContainsConnection(workstationIndex, deviceIdentifier);
								deviceEvents.ConnectionStateChanged();
								pluginData.Resolve<IUdManager>().UpdateCustomIdentifier(workstationIndex, hardwareId);
								deviceEvents.AdjustPanelCode();
								configurationParams = authorizationHelper.Read(workstationIndex);
								configurationParams.AccountCode = hardwareId;
								configurationParams = pluginData.Resolve<IUdActivator>().Configure(configurationParams);
								authorizationHelper.Write(configurationParams, workstationIndex);
								PluginRepositoryExtensions.GetPluginGuid(connectionFactory, workstationIndex);

								((ConnectionService)deviceRegistry).SetDeviceIndex(deviceIdentifier, workstationIndex);
								return ImportDeviceStatus.Success;
							}
							catch (Exception)
							{
								LogExtensions.LogErrorFormat(failureLog, 0, CommunicationManager.Properties.Resources.ErrorResolveAcc);
								return ImportDeviceStatus.Error;
							}
						}

						break;
					}

				case UdAccVerificationAction.HardwareIdToDatabase:
					{
						// Not wrapped in its own try, so an exception here leaves the method
						// through the finally block without being logged.
						pluginData.Resolve<IUdAccountValidatorHelper>().HardwareIDToDatabase(deviceIdentifier, resolvedAccount);
						break;
					}
			}

			// Without createNew the verification step alone counts as Success.
			if (!createNew)
				return ImportDeviceStatus.Success;

			// NotConnected means no sink is registered for this identifier, so there is no device
			// info to publish.
			var device = ((ConnectionService)deviceRegistry).GetDeviceSink(deviceIdentifier);
			if (device == null)
				return ImportDeviceStatus.NotConnected;

			var pluginId = PluginRepositoryExtensions.FindPluginIdByGuid(connectionFactory, deviceIdentifier);
			// The connection is logged only when both a URI and a plugin id exist; a missing
			// plugin id then ends the import with Error.
			if (connectionUri != null && pluginId.HasValue)
			{
				var desc = ClientConnectionData.ValueOf(connectionUri);
				PluginRepositoryExtensions.LogPluginEvent(connectionFactory, failureLog, desc.Uri, desc.TypeDescription, pluginId.Value);
			}

			// Without a plugin id the import stops here; the finally block still runs.
			if (!pluginId.HasValue)
				return ImportDeviceStatus.Error;
			deviceRegistry.ContainsConnection(pluginId.Value, deviceIdentifier);
			activationTracker.Activate(deviceIdentifier);
			// HardwareIdToDatabase resends connection state for the plugin id, while every other
			// action stores the plugin id as the device index.
			if (verificationAction == UdAccVerificationAction.HardwareIdToDatabase)
			{
				stateTracker.ResendConnectionState(pluginId.Value);
			}
			else
			{
				((ConnectionService)deviceRegistry).SetDeviceIndex(deviceIdentifier, pluginId);
			}

			var deviceInfo = device.GetDeviceInfo();
			// A failure while publishing is logged but does not change the Success result.
			try
			{
				eventPublisher.Dispatch(null, new DeviceChangedEventArgs(deviceInfo, deviceIdentifier, pluginData.PluginType, connectionUri, sourceNumber,
					DeviceEventKind.DeviceAssigned, status));
			}
			catch (Exception ex)
			{
				LogExtensions.LogException(failureLog, 12125972, ex);
			}

			return ImportDeviceStatus.Success;
		}
		finally
		{
			// Runs on every path out of the method, including thrown exceptions.
			deviceRegistry.IsDeviceAvailable(deviceIdentifier);
		}
	}
}
