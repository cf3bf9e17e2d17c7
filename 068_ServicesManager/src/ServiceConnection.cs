/*
 * Wraps a duplex WCF client (PanelConnectionClient) and turns its Begin/End operation pairs into
 * task-returning ICommunicationService methods, while also tracking a connection status for
 * ServicesManager. A factory builds the client from a callback object wrapped in
 * PanelCallbackRelay and an InstanceContext, and the factory is kept so WithClient can make a
 * fresh connection with another callback. Every operation opens a traceStats scope, creates a
 * TaskCompletionSource, starts the Begin method with a callback from CreateCallback or
 * CreateVoidCallback, and awaits the task, which CompleteCall finishes by running the matching End
 * method. Results and service-side fault details are converted to contract types through
 * ContractMappers. Status is held as an int so it can be swapped atomically, and StatusChanged
 * fires only when SetStatus actually changes it.
 */
using System;
using System.Linq;
using System.Security.Principal;
using System.ServiceModel;
using System.Threading.Tasks;
using ServicesManager;
using ServicesManager.CommunicationService;
using RalroLin.Contract.CommunicationManager;
using UdPluginApi;
using UdPluginApi.Utilities.Dbg;
using Contract = RalroLin.Contract.CommunicationManager;
using Service = ServicesManager.CommunicationService;
using Task = System.Threading.Tasks.Task;

/// <summary>
/// The service operations are explicit interface implementations, so they can be reached only
/// through an ICommunicationService reference, not through a ServiceConnection variable.
/// </summary>
internal sealed class ServiceConnection : ServicesManager.ICommunicationServiceClientData, ICommunicationService
{
    #region Constructor

    /// <summary>
    /// Initializes a new instance of the <see cref="ServiceConnection"/> class.
    /// </summary>
    internal ServiceConnection(ICommunicationClient serviceCallback, string endpointAddress, ITraceStats traceStats) :
        this(CreateFunc(endpointAddress), serviceCallback, traceStats)
    {
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="ServiceConnection"/> class.
    /// </summary>
    internal ServiceConnection(
        ICommunicationClient serviceCallback,
        System.ServiceModel.Channels.Binding binding,
        EndpointAddress remoteAddress,
        ITraceStats traceStats) : this(
        CreateFunc(binding, remoteAddress), serviceCallback, traceStats)
    {
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="ServiceConnection"/> class.
    /// </summary>
    private ServiceConnection(
        Func<ICommunicationClient, PanelConnectionClient> connectionFactory,
        ICommunicationClient serviceCallback,
        ITraceStats traceStats)
    {
        // Stored so that WithClient can later build another client with the same binding and
        // address.
        this.connectionFactory = connectionFactory;
        // The client, and with it its channel, is created once here and never replaced, since the
        // field is readonly; recovering from a broken channel means building a new
        // ServiceConnection, for example through WithClient.
        client = connectionFactory(serviceCallback);
        // Goes through SetStatus so the value is written with Interlocked; no StatusChanged
        // handler can be attached yet, so no event is observed from the constructor.
        SetStatus(ServicesManager.ServiceStatus.None);
        // Every new connection, including those made by WithClient, starts with ServiceId 0.
        ServiceId = 0;
        this.traceStats = traceStats;
    }

    #endregion

    #region Properties

    /// <summary>
    /// Gets the client URL address.
    /// </summary>
    public Uri Address => GetClient().Endpoint.Address.Uri;

    /// <summary>
    /// Returns true if the service client is considered as alive.
    /// </summary>
    public bool Alive
    {
        get
        {
            // Only Opened counts as alive; Created, Opening, Closing, Closed and Faulted all give
            // false, so a client whose channel has not been opened yet is reported as not alive.
            if (GetClient().InnerChannel.State == CommunicationState.Opened) { return true; }

            return false;
        }
    }

    /// <summary>
    /// Gets/sets the service identifier.
    /// </summary>
    public int ServiceId
    {
        // Plain field access with no Interlocked or volatile read, unlike Status.
        get => serviceId;
        set => serviceId = value;
    }

    /// <summary>
    /// Gets the service name.
    /// </summary>
    public string ServiceName => Address.GetComponents(
        UriComponents.Fragment | UriComponents.Host | UriComponents.Scheme | UriComponents.UserInfo,
        UriFormat.Unescaped);

    /// <summary>
    /// Gets the internal service status
    /// </summary>
    public ServicesManager.ServiceStatus Status => (ServicesManager.ServiceStatus)System.Threading.Thread.VolatileRead(ref status);

    #endregion

    #region Methods

    /// <summary>
    /// Sets the service status
    /// </summary>
    internal void SetStatus(ServicesManager.ServiceStatus value)
    {
        // Exchange stores the new value and returns the one it replaced in a single atomic step,
        // so the comparison below is against the value actually overwritten even when threads
        // race. Example: with Working stored, SetStatus(Working) raises nothing, while
        // SetStatus(CheckingWorking) raises an event carrying (Working, CheckingWorking).
        var oldValue = (ServicesManager.ServiceStatus)System.Threading.Interlocked.Exchange(ref status, (int)value);

        // Once set, notify if necessary
        if (value != oldValue)
        {
            ServicesManager.StatusEventArgs objArgs = new ServicesManager.StatusEventArgs(oldValue, value);
            // Handlers run synchronously on the thread that called SetStatus, after the new value
            // is stored, so a handler reading Status already sees the new value; with no
            // subscribers the call is skipped.
            StatusChanged?.Invoke(this, objArgs);
        }
    }

    /// <summary>
    /// Attaches to the channel of this connection's single client; because the client is never
    /// replaced, the handler stays on this channel until removed.
    /// </summary>
    internal void AddFaultedHandler(EventHandler faultHandler) =>
        GetClient().InnerChannel.Faulted += faultHandler;
    /// <summary>
    /// Removal needs the same delegate instance that was passed to AddFaultedHandler.
    /// </summary>
    internal void RemoveFaultedHandler(EventHandler faultHandler) =>
        GetClient().InnerChannel.Faulted -= faultHandler;

    internal PanelConnectionClient GetClient() => client;

    /// <summary>
    /// Builds a completely new connection with a new client and channel; status returns to None,
    /// ServiceId to 0, and neither StatusChanged subscribers nor Faulted handlers are carried over,
    /// so callers must attach them again.
    /// </summary>
    internal ServiceConnection WithClient(ICommunicationClient serviceCallback) => new ServiceConnection(connectionFactory, serviceCallback, traceStats);

    /// <summary>
    /// Abort tears the channel down at once without a graceful close; the null-conditional skips
    /// the call when there is no inner channel.
    /// </summary>
    internal void AbortChannel() => GetClient().InnerChannel?.Abort();

    /// <summary>
    /// Lets a caller check whether an object, such as the sender passed to a Faulted handler, is
    /// this connection's channel.
    /// </summary>
    internal bool IsSameChannel(object obj) => GetClient().InnerChannel.Equals(obj);

    /// <summary>
    /// Returns true if the service seems to be available
    /// </summary>
    public bool IsServiceAvailable()
    {
        // Reads through Status, so the value comes from a volatile read of the int field.
        switch (Status)
        {
            case ServicesManager.ServiceStatus.Working:
            case ServicesManager.ServiceStatus.CheckingWorking:
            // None counts as available, so a freshly built connection reports available before any
            // status has been set on it.
            case ServicesManager.ServiceStatus.None:
                return true;
            // Every other status value reports the service as unavailable.
            default:
                return false;
        }
    }

    /// <summary>
    /// Event that is triggered when the service status is changing.
    /// If there is no status change, the event is not triggered.
    /// </summary>
    public event EventHandler<ServicesManager.StatusEventArgs> StatusChanged;

    #endregion

    #region Private members

    /// <summary>
    /// Held as an int rather than the enum because Interlocked.Exchange and Thread.VolatileRead
    /// work on int; Status and SetStatus cast in each direction.
    /// </summary>
    private int status;

    /// <summary>
    /// Same factory is handed on to every connection made by WithClient.
    /// </summary>
    private readonly Func<ICommunicationClient, PanelConnectionClient> connectionFactory;
    private int serviceId;

    /// <summary>
    /// Shared with connections made by WithClient; each operation opens a scope on it for the whole
    /// round trip.
    /// </summary>
    private readonly ITraceStats traceStats;

    private readonly PanelConnectionClient client;

    #endregion

    #region Static methods

    /// <summary>
    /// The returned factory creates a new binding and EndpointAddress each time it runs, so every
    /// client it builds gets its own binding instance.
    /// </summary>
    private static Func<ICommunicationClient, PanelConnectionClient> CreateFunc(string endpointAddress)
    {
        return client =>
        {
            var netTcpBinding = CommunicationServiceObject.CreateNetTcpBinding();
            // Addresses beginning with TimedStreamedSecurityNetTcpBinding.SchemaName get ordered
            // reliable-session delivery; every other address keeps the binding's default.
            if (endpointAddress.StartsWith(TimedStreamedSecurityNetTcpBinding.SchemaName))
                netTcpBinding.ReliableSession.Ordered = true;
            // A malformed address string throws here, which surfaces from the constructor because
            // the constructor calls the factory immediately.
            var remoteAddress = new EndpointAddress(endpointAddress);
            // Service callbacks arrive through the InstanceContext and are passed on by
            // PanelCallbackRelay to the supplied ICommunicationClient.
            return new PanelConnectionClient(new InstanceContext(new PanelCallbackRelay(client)), netTcpBinding, remoteAddress);
        };
    }

    private static Func<ICommunicationClient, PanelConnectionClient> CreateFunc(
        System.ServiceModel.Channels.Binding binding, EndpointAddress remoteAddress)
    {
        // Unlike the string overload, the same binding and address objects are shared by every
        // client this factory builds.
        return client => new PanelConnectionClient(new InstanceContext(new PanelCallbackRelay(client)), binding, remoteAddress);
    }

    private static AsyncCallback CreateCallback<T>(TaskCompletionSource<T> completion, Func<IAsyncResult, T> endCall)
    {
        // Handed to a Begin method; WCF invokes it once the operation finishes, which can be on
        // the calling thread if the operation completes synchronously.
        return ar => CompleteCall(completion, endCall, ar);
    }

    private static AsyncCallback CreateVoidCallback<T>(TaskCompletionSource<T> completion, Action<IAsyncResult> endCall)
    {
        return ar => CompleteCall(completion, result =>
        {
            // End is still called so that any failure of the operation is rethrown and reaches
            // CompleteCall.
            endCall(result);
            // Void operations complete with default(T); for the DBNull completions used below that
            // is null, and callers ignore it.
            return default(T);
        }, ar);
    }

    private static void CompleteCall<T>(TaskCompletionSource<T> completion, Func<IAsyncResult, T> endCall, IAsyncResult ar)
    {
        try
        {
            // End rethrows whatever failed during the operation, so each outcome is sorted by the
            // catch blocks below.
            T result = endCall(ar);
            completion.TrySetResult(result);
        }
        catch (FaultException<Service.ErrorHandling> fault)
        {
            // The service-side fault detail is mapped to the contract ErrorHandling type while
            // reason, code and action are kept, so callers only ever catch the contract fault
            // type; this catch must stay above the general Exception catch or it would never be
            // reached.
            completion.TrySetException(new FaultException<Contract.ErrorHandling>(
                ContractMappers.ToContractErrorHandling(fault.Detail), fault.Reason, fault.Code, fault.Action));
        }
        catch (OperationCanceledException)
        {
            // Cancellation becomes a canceled task, so awaiting callers see a
            // TaskCanceledException rather than the original exception.
            completion.TrySetCanceled();
        }
        catch (Exception ex)
        {
            // Try methods are used throughout so that an already completed task is left as is
            // instead of throwing.
            completion.TrySetException(ex);
        }
    }

    #endregion

    #region Result mapping

    /// <summary>
    /// Mapping runs inside CompleteCall, so an exception thrown while mapping also ends up as the
    /// task's exception.
    /// </summary>
    private Contract.ServiceDeviceInfo EndVerifyAccountCodeResult(IAsyncResult ar) =>
        ContractMappers.ToContractDeviceInfo(GetClient().EndVerifyAccountCode(ar));

    private Contract.ServiceDeviceInfo EndGetPhysicalDeviceInfoResult(IAsyncResult ar) =>
        ContractMappers.ToContractDeviceInfo(GetClient().EndGetPhysicalDeviceInfo(ar));

    private Contract.OHRequestResult EndOHRequestResult(IAsyncResult ar) =>
        ContractMappers.ToContractOhRequestResult(GetClient().EndOHRequest(ar));

    private Contract.ImportDeviceStatus EndImportNewDeviceResult(IAsyncResult ar) =>
        ContractMappers.ToContractImportDeviceStatus(GetClient().EndImportNewDevice(ar));

    private Contract.ImportDeviceStatus EndAssignDeviceResult(IAsyncResult ar) =>
        ContractMappers.ToContractImportDeviceStatus(GetClient().EndAssignDevice(ar));

    private Contract.ImportDeviceStatus EndResolveDeviceResult(IAsyncResult ar) =>
        ContractMappers.ToContractImportDeviceStatus(GetClient().EndResolveDevice(ar));

    /// <summary>
    /// Each element is mapped separately; a null array from EndGetModemStatus makes Select throw,
    /// which CompleteCall turns into a faulted task.
    /// </summary>
    private Contract.ModemStatus[] EndGetModemStatusResult(IAsyncResult ar) =>
        GetClient().EndGetModemStatus(ar)
            .Select(x => ContractMappers.ToContractModemStatus(x))
            .ToArray();

    private Contract.ServiceParams EndGetServiceParamsResult(IAsyncResult ar) =>
        ContractMappers.ToContractServiceParams(GetClient().EndGetServiceParams(ar));

    #endregion

    #region Platform specific implementation for ICommunicationService

    async Task ICommunicationService.ServiceControlAsync(
        Contract.ServiceControlAction action,
        object[] parameters)
    {
        // The using scope stays open across the await, so it covers the whole remote call and is
        // disposed whether the call succeeds, fails or is canceled.
        using (traceStats.Enter(StringDecoder.LookupString(631894882), 16))
        {
            // DBNull only serves as a placeholder result type for an operation with no value.
            // RunContinuationsAsynchronously stops the awaiting code from resuming inline on the
            // WCF callback thread that completes the task.
            var completion = new TaskCompletionSource<DBNull>(TaskCreationOptions.RunContinuationsAsynchronously);
            // If BeginServiceControl itself throws, the callback never runs and the exception
            // comes straight out of this async method as a faulted task.
            GetClient().BeginServiceControl(ContractMappers.ToServiceControlAction(action), parameters,
                CreateVoidCallback(completion, GetClient().EndServiceControl), null);
            // ConfigureAwait(false) avoids returning to the caller's synchronization context after
            // the remote call.
            await completion.Task.ConfigureAwait(false);
        }
    }

    async Task<bool> ICommunicationService.ExecuteFullUploadAsync(int flags, int timeout)
    {
        using (traceStats.Enter(StringDecoder.LookupString(631894505), 26))
        {
            var completion = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
            // The bool from EndExecuteFullUpload is returned directly with no mapping.
            GetClient().BeginExecuteFullUpload(flags, timeout,
                CreateCallback(completion, GetClient().EndExecuteFullUpload), null);
            return await completion.Task.ConfigureAwait(false);
        }
    }

    async Task<bool> ICommunicationService.ExecuteCommandAsync(int flags, int timeout, int serviceId, object[] parameters)
    {
        using (traceStats.Enter(StringDecoder.LookupString(631894515), 36))
        {
            var completion = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
            // The serviceId argument is sent as given; this connection's ServiceId property is not
            // used.
            GetClient().BeginExecuteCommand(flags, timeout, serviceId, parameters,
                CreateCallback(completion, GetClient().EndExecuteCommand), null);
            return await completion.Task.ConfigureAwait(false);
        }
    }

    /// <summary>
    /// Starts Command and Control service
    /// </summary>
    async Task ICommunicationService.StartCommandAndControlAsync(int flags, int timeout)
    {
        using (traceStats.Enter(StringDecoder.LookupString(631894872), 46))
        {
            var completion = new TaskCompletionSource<DBNull>(TaskCreationOptions.RunContinuationsAsynchronously);
            // The same completion pattern as the other void operations; only the Begin/End pair
            // differs.
            GetClient().BeginStartCommandAndControl(flags, timeout,
                CreateVoidCallback(completion, GetClient().EndStartCommandAndControl), null);
            await completion.Task.ConfigureAwait(false);
        }
    }

    /// <summary>
    /// Stops Command and Control service
    /// </summary>
    async Task ICommunicationService.StopCommandAndControlAsync(int flags, int timeout)
    {
        using (traceStats.Enter(StringDecoder.LookupString(631894950), 56))
        {
            var completion = new TaskCompletionSource<DBNull>(TaskCreationOptions.RunContinuationsAsynchronously);
            // Completes when the service has acknowledged the stop request through
            // EndStopCommandAndControl.
            GetClient().BeginStopCommandAndControl(flags, timeout,
                CreateVoidCallback(completion, GetClient().EndStopCommandAndControl), null);
            await completion.Task.ConfigureAwait(false);
        }
    }

    /// <summary>
    /// Reconnects the Command and Control service
    /// </summary>
    /// <param name="flags">The flags.</param>
    /// <param name="timeOut">The timeout.</param>
    /// <param name="url">The URL.</param>
    async Task ICommunicationService.ReconnectCommandAndControlAsync(int flags, int timeOut, string url)
    {
        using (traceStats.Enter(StringDecoder.LookupString(631894185), 66))
        {
            var completion = new TaskCompletionSource<DBNull>(TaskCreationOptions.RunContinuationsAsynchronously);
            // The url is forwarded as a string, whereas VerifyAccountCodeAsync takes a Uri.
            GetClient().BeginReconnectCommandAndControl(flags, timeOut, url,
                CreateVoidCallback(completion, GetClient().EndReconnectCommandAndControl), null);
            await completion.Task.ConfigureAwait(false);
        }
    }

    async Task<Contract.ServiceDeviceInfo> ICommunicationService.VerifyAccountCodeAsync(int flags, int timeout, Uri url)
    {
        using (traceStats.Enter(StringDecoder.LookupString(631894917), 76))
        {
            var completion = new TaskCompletionSource<Contract.ServiceDeviceInfo>(TaskCreationOptions.RunContinuationsAsynchronously);
            // EndVerifyAccountCodeResult maps the returned device info to the contract type before
            // the task completes.
            GetClient().BeginVerifyAccountCode(flags, timeout, url,
                CreateCallback(completion, EndVerifyAccountCodeResult), null);
            return await completion.Task.ConfigureAwait(false);
        }
    }

    async Task<bool> ICommunicationService.ConnectToDeviceAsync(
        int flags,
        Contract.ServiceDeviceInfo deviceInfo,
        UdPluginApi.UdAccVerificationAction accessMethod)
    {
        using (traceStats.Enter(StringDecoder.LookupString(631894388), 86))
        {
            var completion = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
            // deviceInfo goes through ContractMappers.ToContractDeviceInfo before sending, while
            // accessMethod is passed unchanged.
            GetClient().BeginConnectToDevice(flags, ContractMappers.ToContractDeviceInfo(deviceInfo), accessMethod,
                CreateCallback(completion, GetClient().EndConnectToDevice), null);
            return await completion.Task.ConfigureAwait(false);
        }
    }

    async Task ICommunicationService.DisconnectAsync(int flags, int retryCount)
    {
        using (traceStats.Enter(StringDecoder.LookupString(631894435), 96))
        {
            var completion = new TaskCompletionSource<DBNull>(TaskCreationOptions.RunContinuationsAsynchronously);
            // retryCount is passed in the position where most other operations take a timeout.
            GetClient().BeginDisconnect(flags, retryCount,
                CreateVoidCallback(completion, GetClient().EndDisconnect), null);
            await completion.Task.ConfigureAwait(false);
        }
    }

    async Task ICommunicationService.CancelAsync(int flags, int timeout)
    {
        using (traceStats.Enter(StringDecoder.LookupString(631895688), 106))
        {
            var completion = new TaskCompletionSource<DBNull>(TaskCreationOptions.RunContinuationsAsynchronously);
            // This is a remote call of its own; it does not cancel any pending task here, and
            // those tasks complete only when their own End calls return.
            GetClient().BeginCancel(flags, timeout,
                CreateVoidCallback(completion, GetClient().EndCancel), null);
            await completion.Task.ConfigureAwait(false);
        }
    }

    async Task ICommunicationService.DeviceSelectedAsync(int flags, int timeout, Contract.AccessType accessType, object[] parameters)
    {
        using (traceStats.Enter(StringDecoder.LookupString(631894377), 116))
        {
            var completion = new TaskCompletionSource<DBNull>(TaskCreationOptions.RunContinuationsAsynchronously);
            // accessType is mapped with ContractMappers.ToAccessType; parameters are forwarded
            // unchanged.
            GetClient().BeginDeviceSelected(flags, timeout, ContractMappers.ToAccessType(accessType), parameters,
                CreateVoidCallback(completion, GetClient().EndDeviceSelected), null);
            await completion.Task.ConfigureAwait(false);
        }
    }

    async Task ICommunicationService.DeviceUnselectedAsync(int flags, int timeout)
    {
        using (traceStats.Enter(StringDecoder.LookupString(631894351), 126))
        {
            var completion = new TaskCompletionSource<DBNull>(TaskCreationOptions.RunContinuationsAsynchronously);
            // Completes once EndDeviceUnselected returns without throwing.
            GetClient().BeginDeviceUnselected(flags, timeout,
                CreateVoidCallback(completion, GetClient().EndDeviceUnselected), null);
            await completion.Task.ConfigureAwait(false);
        }
    }

    async Task ICommunicationService.ClientRegisterAsync(int flags, Contract.ClientType clientType, string clientName,
        string communicationServiceClientAddress)
    {
        using (traceStats.Enter(StringDecoder.LookupString(631894330), 136))
        {
            var completion = new TaskCompletionSource<DBNull>(TaskCreationOptions.RunContinuationsAsynchronously);
            // clientType is mapped with ContractMappers.ToClientType; the name and address strings
            // are forwarded unchanged.
            GetClient().BeginClientRegister(flags, ContractMappers.ToClientType(clientType), clientName,
                communicationServiceClientAddress,
                CreateVoidCallback(completion, GetClient().EndClientRegister), null);
            await completion.Task.ConfigureAwait(false);
        }
    }

    async Task ICommunicationService.ClientUnregisterAsync(int flags)
    {
        using (traceStats.Enter(StringDecoder.LookupString(631894288), 146))
        {
            var completion = new TaskCompletionSource<DBNull>(TaskCreationOptions.RunContinuationsAsynchronously);
            // Takes only flags; the remaining arguments are the callback and a null state object.
            GetClient().BeginClientUnregister(flags,
                CreateVoidCallback(completion, GetClient().EndClientUnregister), null);
            await completion.Task.ConfigureAwait(false);
        }
    }

    async Task<Contract.ServiceDeviceInfo> ICommunicationService.GetPhysicalDeviceInfoAsync(int flags, int timeout)
    {
        using (traceStats.Enter(StringDecoder.LookupString(631894050), 156))
        {
            var completion = new TaskCompletionSource<Contract.ServiceDeviceInfo>(TaskCreationOptions.RunContinuationsAsynchronously);
            // Result mapped through EndGetPhysicalDeviceInfoResult before the task completes.
            GetClient().BeginGetPhysicalDeviceInfo(flags, timeout,
                CreateCallback(completion, EndGetPhysicalDeviceInfoResult), null);
            return await completion.Task.ConfigureAwait(false);
        }
    }

    async Task<Contract.OHRequestResult> ICommunicationService.OHRequestAsync(int flags, int timeout, string ohModem)
    {
        using (traceStats.Enter(StringDecoder.LookupString(631894106), 167))
        {
            var completion = new TaskCompletionSource<Contract.OHRequestResult>(TaskCreationOptions.RunContinuationsAsynchronously);
            // ohModem is forwarded unchanged; the result is mapped through EndOHRequestResult.
            GetClient().BeginOHRequest(flags, timeout, ohModem,
                CreateCallback(completion, EndOHRequestResult), null);
            return await completion.Task.ConfigureAwait(false);
        }
    }

    async Task ICommunicationService.DiscoverDeviceAsync(int flags, Uri searchUri, Guid operationId)
    {
        using (traceStats.Enter(StringDecoder.LookupString(631894429), 177))
        {
            var completion = new TaskCompletionSource<DBNull>(TaskCreationOptions.RunContinuationsAsynchronously);
            // Arguments go in the order searchUri, then operationId.
            GetClient().BeginDiscoverDevice(flags, searchUri, operationId,
                CreateVoidCallback(completion, GetClient().EndDiscoverDevice), null);
            await completion.Task.ConfigureAwait(false);
        }
    }

    async Task ICommunicationService.CancelDiscoverDeviceAsync(int flags, Guid operationId, Uri searchUri)
    {
        using (traceStats.Enter(StringDecoder.LookupString(631895782), 187))
        {
            var completion = new TaskCompletionSource<DBNull>(TaskCreationOptions.RunContinuationsAsynchronously);
            // The order here is operationId, then searchUri, the reverse of DiscoverDeviceAsync,
            // so the two calls must not be swapped by position.
            GetClient().BeginCancelDiscoverDevice(flags, operationId, searchUri,
                CreateVoidCallback(completion, GetClient().EndCancelDiscoverDevice), null);
            await completion.Task.ConfigureAwait(false);
        }
    }

    async Task<Contract.ImportDeviceStatus> ICommunicationService.ImportNewDeviceAsync(
        int flags,
        int timeout,
        Guid operationId,
        string deviceName,
        Uri ipAddressUri)
    {
        using (traceStats.Enter(StringDecoder.LookupString(631894117), 197))
        {
            var completion = new TaskCompletionSource<Contract.ImportDeviceStatus>(TaskCreationOptions.RunContinuationsAsynchronously);
            // The returned status is mapped through EndImportNewDeviceResult to the contract
            // ImportDeviceStatus.
            GetClient().BeginImportNewDevice(flags, timeout, operationId, deviceName, ipAddressUri,
                CreateCallback(completion, EndImportNewDeviceResult), null);
            return await completion.Task.ConfigureAwait(false);
        }
    }

    async Task<Contract.ImportDeviceStatus> ICommunicationService.AssignDeviceAsync(
        int flags,
        int timeout,
        Guid operationId,
        Guid dsProjectID,
        string deviceName,
        Uri ipAddressUri)
    {
        using (traceStats.Enter(StringDecoder.LookupString(631895696), 207))
        {
            var completion = new TaskCompletionSource<Contract.ImportDeviceStatus>(TaskCreationOptions.RunContinuationsAsynchronously);
            // Same arguments as ImportNewDeviceAsync plus dsProjectID, which goes after
            // operationId.
            GetClient().BeginAssignDevice(flags, timeout, operationId, dsProjectID, deviceName, ipAddressUri,
                CreateCallback(completion, EndAssignDeviceResult), null);
            return await completion.Task.ConfigureAwait(false);
        }
    }

    async Task<Contract.ImportDeviceStatus> ICommunicationService.ResolveDeviceAsync(
        int flags,
        Contract.ServiceDeviceInfo deviceInfo,
        UdPluginApi.UdAccVerificationAction accessMethod)
    {
        using (traceStats.Enter(StringDecoder.LookupString(631894795), 217))
        {
            var completion = new TaskCompletionSource<Contract.ImportDeviceStatus>(TaskCreationOptions.RunContinuationsAsynchronously);
            // Mirrors ConnectToDeviceAsync in how deviceInfo and accessMethod are passed, but
            // returns a mapped ImportDeviceStatus instead of a bool.
            GetClient().BeginResolveDevice(flags, ContractMappers.ToContractDeviceInfo(deviceInfo), accessMethod,
                CreateCallback(completion, EndResolveDeviceResult), null);
            return await completion.Task.ConfigureAwait(false);
        }
    }

    async Task ICommunicationService.PerformOperationAsync(
        int flags,
        int timeout,
        int operation,
        int lid,
        int[] gids,
        int readingGid,
        object[] parameters)
    {
        using (traceStats.Enter(StringDecoder.LookupString(631894197), 227))
        {
            var completion = new TaskCompletionSource<DBNull>(TaskCreationOptions.RunContinuationsAsynchronously);
            // All arguments, including the gids array and parameters, are forwarded unchanged.
            GetClient().BeginPerformOperation(flags, timeout, operation, lid, gids, readingGid, parameters,
                CreateVoidCallback(completion, GetClient().EndPerformOperation), null);
            await completion.Task.ConfigureAwait(false);
        }
    }

    async Task ICommunicationService.RequestDeviceFlagsAsync(int flags, int timeout, int deviceFlags)
    {
        using (traceStats.Enter(StringDecoder.LookupString(631894259), 237))
        {
            var completion = new TaskCompletionSource<DBNull>(TaskCreationOptions.RunContinuationsAsynchronously);
            // deviceFlags is a separate argument from the flags value passed first.
            GetClient().BeginRequestDeviceFlags(flags, timeout, deviceFlags,
                CreateVoidCallback(completion, GetClient().EndRequestDeviceFlags), null);
            await completion.Task.ConfigureAwait(false);
        }
    }

    async Task<int> ICommunicationService.RequestEngineerResetCodeAsync(int flags, int timeout)
    {
        using (traceStats.Enter(StringDecoder.LookupString(631894216), 247))
        {
            var completion = new TaskCompletionSource<int>(TaskCreationOptions.RunContinuationsAsynchronously);
            // The int from EndRequestEngineerResetCode is returned directly with no mapping.
            GetClient().BeginRequestEngineerResetCode(flags, timeout,
                CreateCallback(completion, GetClient().EndRequestEngineerResetCode), null);
            return await completion.Task.ConfigureAwait(false);
        }
    }

    /// <summary>
    /// Requests the report generation.
    /// </summary>
    async Task ICommunicationService.RequestReportAsync(int flags, int timeout, UdPluginApi.DocumentType documentType,
        UdPluginApi.ContentType contentType, object[] parameters)
    {
        using (traceStats.Enter(StringDecoder.LookupString(631894804), 257))
        {
            var completion = new TaskCompletionSource<DBNull>(TaskCreationOptions.RunContinuationsAsynchronously);
            // documentType and contentType are passed unchanged.
            GetClient().BeginRequestReport(flags, timeout, documentType, contentType, parameters,
                CreateVoidCallback(completion, GetClient().EndRequestReport), null);
            await completion.Task.ConfigureAwait(false);
        }
    }

    /// <summary>
    /// Gets the modem status.
    /// </summary>
    /// <returns>The modem status.</returns>
    async Task<Contract.ModemStatus[]> ICommunicationService.GetModemStatusAsync()
    {
        using (traceStats.Enter(StringDecoder.LookupString(631894476), 267))
        {
            var completion = new TaskCompletionSource<Contract.ModemStatus[]>(TaskCreationOptions.RunContinuationsAsynchronously);
            // The only operation here without flags; it passes just the callback and a null state
            // object.
            GetClient().BeginGetModemStatus(
                CreateCallback(completion, EndGetModemStatusResult), null);
            return await completion.Task.ConfigureAwait(false);
        }
    }

    /// <summary>
    /// Gets the service params.
    /// </summary>
    /// <returns>The service params.</returns>
    async Task<Contract.ServiceParams> ICommunicationService.GetServiceParamsAsync(int flags)
    {
        using (traceStats.Enter(StringDecoder.LookupString(631894017), 277))
        {
            var completion = new TaskCompletionSource<Contract.ServiceParams>(TaskCreationOptions.RunContinuationsAsynchronously);
            // Result mapped through EndGetServiceParamsResult before the task completes.
            GetClient().BeginGetServiceParams(flags,
                CreateCallback(completion, EndGetServiceParamsResult), null);
            return await completion.Task.ConfigureAwait(false);
        }
    }

    async Task ICommunicationService.RequestDeviceInfoAsync(int flags)
    {
        using (traceStats.Enter(StringDecoder.LookupString(631894229), 287))
        {
            var completion = new TaskCompletionSource<DBNull>(TaskCreationOptions.RunContinuationsAsynchronously);
            // Completes once EndRequestDeviceInfo returns without throwing.
            GetClient().BeginRequestDeviceInfo(flags,
                CreateVoidCallback(completion, GetClient().EndRequestDeviceInfo), null);
            await completion.Task.ConfigureAwait(false);
        }
    }

    async Task<bool> ICommunicationService.ChangeClientTypeAsync(int flags, Contract.ClientType clientType)
    {
        using (traceStats.Enter(StringDecoder.LookupString(631895750), 297))
        {
            var completion = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
            // clientType is mapped as in ClientRegisterAsync; the bool result is returned
            // directly.
            GetClient().BeginChangeClientType(flags, ContractMappers.ToClientType(clientType),
                CreateCallback(completion, GetClient().EndChangeClientType), null);
            return await completion.Task.ConfigureAwait(false);
        }
    }

    #endregion
}
