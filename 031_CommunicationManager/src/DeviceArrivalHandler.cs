/*
 * Resolves an incoming device change event to a local device number and decides which connected
 * clients, if any, are told about the device. Dispatch looks the event's Guid up in the database
 * and passes the number, or 0 when no row exists, to HandleDevice; devices found in the database
 * but absent from the handle registry are ignored. In multiuser mode HandleDevice may first
 * release the device. It then fills a ServiceDeviceInfo and branches on the verification status to
 * send arrival or discovery notices, call OnDeviceArrived on chosen clients, mark the device
 * offline, or adjust its panel code. A DispatchContext carries the event and the built info to the
 * two notify delegates.
 */
using System;
using System.Data;
using System.Linq;

using RalroLin.Api;
using RalroLin.Contract.CommunicationManager;
using UdPluginApi;
using UdPluginApi.Framework;
using UdPluginApi.Plugin;
using ZalvaRel.Extensions;

internal sealed partial class DeviceArrivalHandler : EventPublisher
{
    
    /// <summary>
    /// Receives the callback trace entries written just before a client is sent OnDeviceArrived.
    /// </summary>
    private readonly ActivityLog activityLog;
    
    private readonly RalroLin.Api.ILog log;
    
    private readonly UdPluginApi.Framework.IUdEnvironmentInfo environmentInfo;
    
    private readonly RalroLin.Api.IApplicationSession applicationSession;
    
    /// <summary>
    /// Wraps the factory's CreateConnection so each Dispatch opens a fresh connection and disposes
    /// it when the lookup ends.
    /// </summary>
    private readonly System.Func<System.Data.IDbConnection> createConnection;
    
    /// <summary>
    /// Registry of live connection handles; a device counts as online only if TryGetDevice finds
    /// it, and that test gates much of the routing below.
    /// </summary>
    private readonly DeviceHandleRegistry deviceRegistry;
    
    private readonly ClientRegistry clientRegistry;
    
    private readonly ConnectionReleaser connectionReleaser;
    
    private readonly ClientMonitor clientMonitor;
    
    /// <summary>
    /// Finds an existing device either by number or by custom identifier; a null result is what
    /// marks a device as new.
    /// </summary>
    private readonly DeviceFactory deviceFactory;
    
    
    internal DeviceArrivalHandler(ActivityLog activityLog, ILog log, IUdEnvironmentInfo environmentInfo, IApplicationSession applicationSession, IUdDbConnectionFactory connectionFactory, DeviceHandleRegistry deviceRegistry, ClientRegistry clientRegistry, ConnectionReleaser connectionReleaser, ClientMonitor clientMonitor, DeviceFactory deviceFactory)
    {
        this.activityLog = activityLog;
        this.log = log;
        this.environmentInfo = environmentInfo;
        this.applicationSession = applicationSession;
        // Binding the method group keeps a reference to the factory, so the factory must stay
        // usable for the handler's lifetime.
        createConnection = new System.Func<System.Data.IDbConnection>(connectionFactory.CreateConnection);
        this.deviceRegistry = deviceRegistry;
        this.clientRegistry = clientRegistry;
        this.connectionReleaser = connectionReleaser;
        this.clientMonitor = clientMonitor;
        this.deviceFactory = deviceFactory;
    }
    
    /// <summary>
    /// Example: an event whose Guid has no row runs HandleDevice with 0, while a Guid mapping to 42
    /// runs it only if handle 42 is registered; otherwise the event is dropped.
    /// </summary>
    void EventPublisher.Dispatch(object sender, DeviceChangedEventArgs e)
    {
        // Stays 0 when the Guid is not in the database; HandleDevice treats 0 as an unknown
        // device, for example in the failure branch that sets it offline.
        int deviceId = 0;
        using (System.Data.IDbConnection connection = createConnection.Invoke())
        {
            using (System.Data.IDbCommand command = connection.CreateCommand())
            {
                // The query text and parameter name come from StringLookup by numeric key; the
                // query must yield one scalar that converts to int.
                command.CommandText = StringLookup.GetString(282951319);
                ZalvaRel.Extensions.IDbCommandExtensions.AddParameter(command, StringLookup.GetString(282951382), System.Data.DbType.Guid).Value = e.DeviceIdentifier;
                object result = command.ExecuteScalar();
                // ExecuteScalar gives null when no row comes back and DBNull when the column is
                // NULL; both mean the device is unknown.
                if (System.DBNull.Value == result || result == null)
                {
                    // Runs inside the using blocks, so the connection and command stay open until
                    // handling finishes and are disposed on return.
                    HandleDevice(deviceId, e);
                    return;
                }
                // Convert.ToInt32 throws if the scalar cannot be turned into an int.
                deviceId = System.Convert.ToInt32(result);
            }
        }
        ConnectionHandle handle;
        if (deviceRegistry.TryGetDevice(deviceId, out handle))
        {
            HandleDevice(deviceId, e);
        }
    }
    
    /// <summary>
    /// Runs a multiuser pre-check, then builds the info record, then routes by verification status;
    /// every case returns, and statuses not listed do nothing.
    /// </summary>
    private void HandleDevice(int deviceId, DeviceChangedEventArgs e)
    {
        DispatchContext context = new DispatchContext();
        context.Owner = this;
        context.Request = e;
        // Only in multiuser environments may the device be released before routing, and routing
        // still continues afterwards.
        if (environmentInfo.IsMultiuser)
        {
            ConnectionHandle knownDevice = deviceFactory.FindDevice(deviceId);
            bool assigned = false;
            // Loops over every client rather than stopping at the first match; the result only
            // says whether any client holds the device.
            foreach (IClientSession client in clientRegistry.GetClients())
            {
                if (client.GetAccess().HasDevice(deviceId))
                {
                    assigned = true;
                }
            }
            // && binds tighter than ||. The device is released when it is unowned, known to the
            // factory, newly arrived and no clients are pending, or whenever
            // HasStandaloneAccessOnly holds, regardless of the other tests.
            if (!assigned && knownDevice != null && context.Request.ChangeKind == DeviceEventKind.DeviceArrived && !clientRegistry.HasPendingClients() || HasStandaloneAccessOnly(deviceId))
            {
                // Flagged requests skip the release and its log entry.
                if (!context.Request.IsFlagged)
                {
                    connectionReleaser.ReportProgress(deviceId);
                    // knownDevice can be null when only HasStandaloneAccessOnly matched, so the
                    // name argument falls back to null.
                    LogExtensions.LogInfoObjectFormat(log, 23400960, deviceId, CommunicationManager.Properties.Resources.PanelDisconnectedAutomaticallyInfo, new object[] {
                                    knownDevice != null ? (object)knownDevice.Name() : null
                                });
                }
            }
        }
        
        IUdDeviceInfo deviceInfo = context.Request.DeviceInfo;
        context.DeviceInfo = new ServiceDeviceInfo();
        ConnectionHandle registeredDevice;
        // Registered handles take the event's address and note before their state is copied;
        // unregistered devices keep ServiceDeviceInfo's default state.
        if (deviceRegistry.TryGetDevice(deviceId, out registeredDevice))
        {
            registeredDevice.SetAddress(context.Request.Address);
            registeredDevice.SetName(context.Request.Note);
            context.DeviceInfo.DeviceState = registeredDevice.State();
        }
        // 0 here means the Guid had no database row.
        context.DeviceInfo.DeviceIdentifier = deviceId;
        context.DeviceInfo.DisplayIdentifier = deviceInfo.DisplayIdentifier;
        context.DeviceInfo.Model = deviceInfo.Model;
        context.DeviceInfo.SystemIdentifier = deviceInfo.SystemIdentifier;
        context.DeviceInfo.Version = deviceInfo.Version;
        context.DeviceInfo.DeviceSystemIdentifier = context.Request.DeviceIdentifier;
        context.DeviceInfo.PluginType = context.Request.PluginType;
        context.DeviceInfo.ConnectionString = context.Request.Address;
        context.DeviceInfo.RequestingClientIdentifier = context.Request.SourceNumber;
        // An event with an address counts as discovered; for a client-requested device this picks
        // a discovery notice over an arrival notice.
        context.DeviceInfo.Discovered = context.Request.Address != null;
        context.DeviceInfo.ServiceIdentifier = applicationSession.SessionIdentifier;
        // For example, no factory device gives true, and so does an import of an existing device;
        // an existing device arriving normally gives false.
        context.DeviceInfo.NewDeviceArrived = deviceFactory.FindDevice(deviceId) == null || context.Request.ChangeKind == DeviceEventKind.DeviceImported;
        // CustomIdentifier stays at its default unless the device info provides it; the client
        // matching and the hardware-mismatch lookup below depend on it.
        if (deviceInfo is IUdCustomDeviceInfo)
        {
            context.DeviceInfo.CustomIdentifier = (deviceInfo as IUdCustomDeviceInfo).CustomIdentifier;
        }
        context.DeviceInfo.PanelCodeStatus = context.Request.VerificationStatus;
        context.DeviceInfo.ChannelType = context.Request.Note;
        // Both delegates are bound to the context object, not to copies of its fields, so changes
        // made to context.DeviceInfo before they are invoked are seen.
        System.Action notifyArrival = new System.Action(context.NotifyArrival);
        System.Action notifyDiscovery = new System.Action(context.NotifyDiscovery);
        
        switch (context.DeviceInfo.PanelCodeStatus)
        {
            // Failed verification: an unknown new device (number 0) is marked offline by its
            // system Guid, and any other device is released through the connection releaser.
            case UdAccVerificationStatus.Invalid:
            case UdAccVerificationStatus.IncompatibleDevice:
            case UdAccVerificationStatus.Error:
            case UdAccVerificationStatus.WrongPanel:
                if (context.DeviceInfo.NewDeviceArrived && context.DeviceInfo.DeviceIdentifier == 0)
                {
                    clientMonitor.SetDeviceOffline(context.DeviceInfo.DeviceSystemIdentifier);
                    return;
                }
                connectionReleaser.ReportProgress(deviceId);
                return;
            // These statuses route the device to clients.
            case UdAccVerificationStatus.OK:
            case UdAccVerificationStatus.NewPanel:
            case UdAccVerificationStatus.AccountCodeDisabled:
            case UdAccVerificationStatus.HardwareIDMismatch:
            case UdAccVerificationStatus.Conflict:
            case UdAccVerificationStatus.ConflictHwId:
            case UdAccVerificationStatus.Mismatch:
            case UdAccVerificationStatus.AccountCodeMismatch:
                // Recomputed with the same rule as above, keeping existingDevice for the
                // hardware-mismatch fallback.
                ConnectionHandle existingDevice = deviceFactory.FindDevice(deviceId);
                context.DeviceInfo.NewDeviceArrived = existingDevice == null || context.Request.ChangeKind == DeviceEventKind.DeviceImported;
                // On a hardware ID mismatch with no device under this number, a device found by
                // custom identifier lends its number to the info. The local deviceId used for the
                // registry lookups below stays unchanged.
                if (context.DeviceInfo.PanelCodeStatus == UdAccVerificationStatus.HardwareIDMismatch && existingDevice == null)
                {
                    existingDevice = deviceFactory.FindDevice(context.DeviceInfo.CustomIdentifier);
                    if (existingDevice != null)
                    {
                        context.DeviceInfo.DeviceIdentifier = existingDevice.DeviceId();
                    }
                }
                // SourceNumber 0 means no client requested this device, so a recipient is chosen
                // here; otherwise the context notifies the requester.
                if (context.Request.SourceNumber == 0)
                {
                    bool delivered = false;
                    foreach (IClientSession client in clientRegistry.GetClients())
                    {
                        // Matches a client's connection string against the custom identifier
                        // without regard to case, so "com3" matches "COM3". Null or empty on
                        // either side never matches, and every matching client is called, not just
                        // the first.
                        if (!string.IsNullOrEmpty(client.ConnectionString()) && !string.IsNullOrEmpty(context.DeviceInfo.CustomIdentifier) && client.ConnectionString().ToUpper().Equals(context.DeviceInfo.CustomIdentifier.ToUpper()))
                        {
                            activityLog.LogEvent(LogCategory.Callback, StringLookup.GetString(282923353), new object[] {
                                        client.ClientId(),
                                        context.Request
                                    });
                            client.GetCallbacks().OnDeviceArrived(context.DeviceInfo);
                            delivered = true;
                        }
                    }
                    // Any direct match ends routing.
                    if (delivered)
                    {
                        return;
                    }
                    // A new device with no matching client goes to the general arrival notice.
                    if (context.DeviceInfo.NewDeviceArrived)
                    {
                        notifyArrival.Invoke();
                        return;
                    }
                    ConnectionHandle onlineDevice;
                    // An existing device that is not online gets no callback.
                    if (!deviceRegistry.TryGetDevice(deviceId, out onlineDevice))
                    {
                        return;
                    }
                    // Fallbacks are tried in order: the first client with full access, then a
                    // fallback client when the request is flagged or the environment is
                    // standalone, then the first scheduler client. If none exists, nothing is
                    // sent.
                    foreach (IClientSession client in clientRegistry.GetClients())
                    {
                        if (client.GetAccess().HasAccess(deviceId, AccessType.FullAccess))
                        {
                            activityLog.LogEvent(LogCategory.Callback, StringLookup.GetString(282923274), new object[] {
                                        client.ClientId(),
                                        context.Request
                                    });
                            client.GetCallbacks().OnDeviceArrived(context.DeviceInfo);
                            return;
                        }
                    }
                    if (context.Request.SourceNumber == 0)
                    {
                        if (context.Request.IsFlagged || environmentInfo.IsStandalone)
                        {
                            // The predicate delegate is created on first use and stored in the
                            // static field, so later calls reuse it.
                            IClientSession fallbackClient = System.Linq.Enumerable.FirstOrDefault<IClientSession>(clientRegistry.GetClients(), ClientPredicateCache.CachedPredicate ?? (ClientPredicateCache.CachedPredicate = new System.Func<IClientSession, bool>(ClientPredicateCache.Instance.IsFallbackClient)));
                            if (fallbackClient != null)
                            {
                                activityLog.LogEvent(LogCategory.Callback, StringLookup.GetString(282923274), new object[] {
                                            fallbackClient.ClientId(),
                                            context.Request
                                        });
                                // Rewritten so the receiving client sees itself as the requester.
                                context.DeviceInfo.RequestingClientIdentifier = fallbackClient.ClientId();
                                fallbackClient.GetCallbacks().OnDeviceArrived(context.DeviceInfo);
                                return;
                            }
                        }
                    }
                    foreach (IClientSession client in clientRegistry.GetClients())
                    {
                        if (client.ClientKind() == ClientType.Scheduler)
                        {
                            client.GetCallbacks().OnDeviceArrived(context.DeviceInfo);
                            return;
                        }
                    }
                    return;
                }
                // A requested device with an address is reported as discovered, and one without an
                // address as arrived.
                if (context.DeviceInfo.Discovered)
                {
                    notifyDiscovery.Invoke();
                    return;
                }
                notifyArrival.Invoke();
                return;
            // The requester's number is copied; if that assignment throws, the status becomes
            // Error but the arrival notice is still sent.
            case UdAccVerificationStatus.AssignAccountCode:
                try
                {
                    context.DeviceInfo.RequestingClientIdentifier = context.Request.SourceNumber;
                }
                catch
                {
                    context.DeviceInfo.PanelCodeStatus = UdAccVerificationStatus.Error;
                }
                notifyArrival.Invoke();
                return;
            // Discovery is notified first, then an online device is told to adjust its panel code;
            // the explicit cast throws InvalidCastException if the handle's device is not an
            // IUdDevice.
            case UdAccVerificationStatus.AccountCodeNeedSync:
                notifyDiscovery.Invoke();
                ConnectionHandle panel;
                if (!deviceRegistry.TryGetDevice(deviceId, out panel))
                {
                    return;
                }
                ((UdPluginApi.Plugin.IUdDevice)panel.GetDevice()).AdjustPanelCode();
                return;
            case UdAccVerificationStatus.Subsequent:
                notifyArrival.Invoke();
                return;
            // Any other status produces no notice.
            default:
                return;
        }
    }
    
    /// <summary>
    /// True only for a registered device where no client has full access and at least one client
    /// has AccessType.None. A full-access client returns false at once, even after a None client,
    /// so [None, Full] gives false. An empty client list or an unregistered device also gives
    /// false.
    /// </summary>
    private bool HasStandaloneAccessOnly(int deviceId)
    {
        bool standalone = false;
        ConnectionHandle handle;
        if (deviceRegistry.TryGetDevice(deviceId, out handle))
        {
            foreach (IClientSession client in clientRegistry.GetClients())
            {
                if (client.GetAccess().HasAccess(deviceId, AccessType.FullAccess))
                {
                    return false;
                }
                if (client.GetAccess().HasAccess(deviceId, AccessType.None))
                {
                    standalone = true;
                }
            }
        }
        return standalone;
    }
    
    [System.Serializable]
    private sealed partial class ClientPredicateCache
    {
        
        /// <summary>
        /// Filled lazily at its single use site and shared by all handler instances.
        /// </summary>
        public static System.Func<IClientSession, bool> CachedPredicate;
        
        /// <summary>
        /// Single shared instance that supplies the target of the cached predicate.
        /// </summary>
        public static readonly ClientPredicateCache Instance = new ClientPredicateCache();
        
        public ClientPredicateCache()
        {
        }
    }
    
    private sealed partial class DispatchContext
    {
        
        public DeviceArrivalHandler Owner;
        
        public DeviceChangedEventArgs Request;
        
        /// <summary>
        /// Filled by HandleDevice before either notify delegate runs.
        /// </summary>
        public ServiceDeviceInfo DeviceInfo;
        
        public DispatchContext()
        {
        }
    }
}
