/*
 * Registers incoming clients with the service over a duplex channel. RegisterClient logs the
 * request, compares the client's database id with the service's and calls AddClient with the
 * caller's callback channel. A database mismatch or a reached client limit is only logged, and the
 * call still goes on to start the additional device watcher. AddClient enforces the client limit
 * and unique ids, stores a session built by the client factory and sends device info for every
 * registered device to scheduler clients.
 */
using System;
using System.ServiceModel;
using CommunicationManager;
using CommunicationManager.Properties;
using RalroLin.Api;
using RalroLin.Contract.CommunicationManager;
using UdPluginApi.Utilities;

internal sealed class PanelConnectionService : IPanelService {
    private readonly DeviceCache deviceCache;
    private readonly ClientRegistry clientRegistry;
    private readonly DeviceHandleRegistry deviceRegistry;
    private readonly DeviceInfoSender deviceRemover;
    private readonly CommServiceLimits limits;
    private readonly ActivityLog activityLog;
    private readonly IUdFailureLog failureLog;
    private readonly ILog log;
    private readonly IApplicationEnvironmentInfo environmentInfo;
    private readonly IClientFactory clientFactory;

    internal PanelConnectionService (ActivityLog activityLog, IUdFailureLog failureLog, ILog log, IApplicationEnvironmentInfo environmentInfo, CommServiceLimits limits, DeviceCache deviceCache, ClientRegistry clientRegistry, DeviceHandleRegistry deviceRegistry, DeviceInfoSender deviceRemover, IClientFactory clientFactory) {
        this.activityLog = activityLog;
        this.failureLog = failureLog;
        this.log = log;
        this.environmentInfo = environmentInfo;
        this.limits = limits;
        this.deviceCache = deviceCache;
        this.clientRegistry = clientRegistry;
        this.deviceRegistry = deviceRegistry;
        this.deviceRemover = deviceRemover;
        this.clientFactory = clientFactory;
    }

    void IPanelService.RegisterClient (int clientId, ClientType clientType, string clientName, string databaseUid) {
        try {
            activityLog.LogEvent (LogCategory.Request, StringLookup.GetString (282919844), clientId, clientType.ToString (), clientName, databaseUid);
            if ( false == IsSameDatabase (databaseUid) ) {
                activityLog.LogError (ErrorCode.InvalidClientAndServiceDatabaseError, Resources.ErrorClientAndServiceDatabases);
            }
            // OperationContext.Current is the current WCF operation, so this must run on a service
            // call thread; the callback channel is the client's duplex endpoint.
            ErrorCode errorCode = AddClient (clientId, OperationContext.Current.GetCallbackChannel<IPanelConnectionCallback> (), clientType);
            if ( errorCode != ErrorCode.None ) {
                activityLog.LogError (errorCode, Resources.ClientsLimit);
            }
            deviceCache.StartAdditionalWatcher ();
        } catch ( Exception e ) {
            if ( failureLog.LogOn ) {
                failureLog.Write (string.Format (StringLookup.GetString (282919692), clientId, clientType, clientName, databaseUid, e));
            }
            activityLog.LogException (e, Resources.FailedRegisterClient + StringLookup.GetString (282950750) + e.Message);
        }
    }

    private bool IsSameDatabase (string databaseUid) {
        string serviceDatabaseUid = environmentInfo.DatabaseUID;
        // An unset service id throws instead of returning false. A null databaseUid fails in
        // Equals below, and that exception is also caught by the caller.
        if ( string.IsNullOrEmpty (serviceDatabaseUid) ) {
            throw new Exception (Resources.ExceptionErrorVerifyingDatabases);
        }
        return databaseUid.Equals (serviceDatabaseUid, StringComparison.InvariantCultureIgnoreCase);
    }

    public ErrorCode AddClient (int clientId, IPanelConnectionCallback callback, ClientType clientType) {
        // Only active configurators count against the limit, and this check comes before the
        // duplicate check. If Height() returns 5 and 5 clients are registered, a
        // ConfiguratorActive client gets ClientsLimit even if its id is already present.
        if ( clientType == ClientType.ConfiguratorActive && clientRegistry.Count () >= limits.Height () ) {
            return ErrorCode.ClientsLimit;
        }
        if ( clientRegistry.ContainsClient (clientId) ) {
            throw new Exception (Resources.ExceptionClientAlreadyExists);
        }
        clientRegistry.AddClient (clientId, clientFactory.RegisterClient (clientId, callback, clientType));
        if ( clientType == ClientType.Scheduler ) {
            foreach ( ConnectionHandle device in deviceRegistry.GetDevices () ) {
                deviceRemover.SendDeviceInfo (device.DeviceId ());
            }
        }

        return ErrorCode.None;
    }
}
