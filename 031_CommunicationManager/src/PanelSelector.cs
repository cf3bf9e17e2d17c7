/*
 * Handles a client's request to take access to a device, or to set its name when the device id is
 * 0. NotifyAccess logs the request, calls ApplyPanelAccess, and logs any exception instead of
 * rethrowing it. ApplyPanelAccess finds the client and refuses a device the client already has.
 * For read access it refuses a device held by a live session and releases it from a dead one. It
 * then grants the access and either reuses the registered connection handle or loads, registers
 * and announces a new one.
 */
using System;
using CommunicationManager.Properties;
using RalroLin.Api;
using RalroLin.Contract.CommunicationManager;
using UdPluginApi.Utilities;

internal sealed class PanelSelector : IPanelSelector
{
    private readonly ActivityLog logger;
    private readonly IUdFailureLog logFailure;
    private readonly ILog log;
    private readonly IApplicationSession applicationSession;
    private readonly ClientRegistry clientRegistry;
    private readonly DeviceSelector deviceSelector;
    private readonly DeviceHandleRegistry deviceRegistry;
    private readonly IDeviceStateNotifier stateNotifier;
    private readonly DeviceInfoSender deviceRemover;
    private readonly DeviceFactory deviceFactory;

    internal PanelSelector(ActivityLog logger, IUdFailureLog logFailure, ILog log, IApplicationSession applicationSession, ClientRegistry clientRegistry, DeviceSelector deviceSelector, DeviceHandleRegistry deviceRegistry, IDeviceStateNotifier stateNotifier, DeviceInfoSender deviceRemover, DeviceFactory deviceFactory)
    {
        this.logger = logger;
        this.logFailure = logFailure;
        this.log = log;
        this.applicationSession = applicationSession;
        this.clientRegistry = clientRegistry;
        this.deviceSelector = deviceSelector;
        this.deviceRegistry = deviceRegistry;
        this.stateNotifier = stateNotifier;
        this.deviceRemover = deviceRemover;
        this.deviceFactory = deviceFactory;
    }
    /// <summary>
    /// Nothing is returned and no exception leaves this method; failures show up only in the logs.
    /// </summary>
    void IPanelSelector.NotifyAccess(int clientIdentifier, int deviceIdentifier, AccessType accessType, object[] arguments)
    {
        try
        {
            logger.LogEvent(LogCategory.Request, StringLookup.GetString(282919171), new object[] { clientIdentifier, deviceIdentifier, accessType.ToString() });

            ApplyPanelAccess(clientIdentifier, deviceIdentifier, accessType, arguments);
        }
        catch (Exception ex)
        {
            if (logFailure.LogOn)
            {
                logFailure.Write(string.Format(StringLookup.GetString(282919285), new object[] { clientIdentifier, deviceIdentifier, accessType, arguments, ex }));
            }

            logger.LogException(ex, Resources.FailedSelectDevice + StringLookup.GetString(282950750) + ex.Message);
        }
    }

    public void ApplyPanelAccess(int clientIdentifier, int deviceIdentifier, AccessType accessType, object[] arguments)
    {
        // get a reference to the client which contacted the service
        // if client = null, return exception
        IClientSession client;
        // An unknown client id throws, which NotifyAccess logs.
        if (!clientRegistry.TryGetClient(clientIdentifier, out client))
        {
            throw new Exception(Resources.ExceptionClientDoesNotExists);
        }

        // Device id 0 means the client is setting its name rather than selecting a device;
        // arguments must then hold at least one element.
        if (deviceIdentifier == 0)
        {
            string serverModeConfiguration = Convert.ToString(arguments[0]);
            if (serverModeConfiguration == null)
                {throw new Exception(Resources.ErrorWaitMode);}

            client.SetClientName(serverModeConfiguration);
        }
        else
        {
            // check if connection already exists
            if (client.GetAccess().HasDevice(deviceIdentifier))
            {
                throw new Exception(Resources.ExceptionPanelAlreadyExists);
            }

            // make sure no other live session holds the same access
            if (accessType == AccessType.ReadAccess)
            {
                int? existingSessionId;

                existingSessionId = null;
                foreach (IClientSession client2Enum in clientRegistry.GetClients())
                {
                    // The first client holding read access decides: if its session is alive the
                    // request fails, otherwise its id is kept and the scan stops.
                    if (client2Enum.GetAccess().HasAccess(deviceIdentifier, AccessType.ReadAccess))
                    {
                        // check if session is alive
                        if (applicationSession.IsSessionAlive(client2Enum.ClientId()))
                        {
                            throw new Exception(Resources.ExceptionPanelAlreadyInUse);
                        }

                        existingSessionId = client2Enum.ClientId();
                        break;
                    }
                }

                if (existingSessionId != null)
                {
                    // Example: if client 7 holds read access to the device but its session is no
                    // longer alive, GiveUpDevice(7, deviceIdentifier) releases it before this
                    // client's access is added.
                    deviceSelector.GiveUpDevice(existingSessionId.Value, deviceIdentifier);
                }
            }

            //add this panel to current session
            client.GetAccess().AddCurrentTenantAccess(deviceIdentifier, accessType);

            ConnectionHandle panel;
            // An already registered handle is reused and only ApplySelection is called; otherwise
            // the device is loaded from the factory.
            if (deviceRegistry.TryGetDevice(deviceIdentifier, out panel))
            {
                stateNotifier.ApplySelection(deviceIdentifier);
            }
            else
            {
                panel = deviceFactory.LoadDevice(deviceIdentifier);

                if (panel == null)
                {
                    throw new Exception(Resources.ExceptionPanelDoesNotExistInDatabase);
                }

                // The new handle is registered before SendDeviceInfo, so the registry already
                // holds it when the device info is sent.
                deviceRegistry.SetDevice(deviceIdentifier, panel);
                deviceRemover.SendDeviceInfo(deviceIdentifier);
            }
        }
    }
}
