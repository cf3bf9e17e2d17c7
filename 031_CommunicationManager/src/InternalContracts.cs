/*
 * Declares the service's internal contracts: interfaces only, plus two enums and a struct, with no
 * behavior of their own. Many single-method interfaces repeat an IPanelConnection operation with
 * the same parameters. They take a plain object[] where that contract uses params, so an
 * implementation of the service contract can pass each call and its args array on as received.
 * Other interfaces describe lookups keyed by int client or device identifiers, or by Guid physical
 * identifiers. IClientSession ties each client to an IDeviceEventSink for notifications and an
 * IDeviceAccessList for its device rights.
 */
using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Threading.Tasks;
using CommunicationManager;
using RalroLin.Api;
using RalroLin.Contract.CommunicationManager;
using UdPluginApi;
using UdPluginApi.Events;
using UdPluginApi.Framework;
using UdPluginApi.Plugin;
using UdPluginApi.Utilities;

internal interface IBlockTransform
{
    int GetBlockSize();

    int GetOutputSize();

    /// <summary>
    /// The signature matches ICryptoTransform.TransformBlock from System.Security.Cryptography,
    /// with GetBlockSize and GetOutputSize taking the place of its block-size properties; input is
    /// given as inputCount bytes of inputBuffer from inputOffset, so an offset of 16 and a count of
    /// 8 covers bytes 16 to 23.
    /// </summary>
    int TransformBlock(byte[] inputBuffer, int inputOffset, int inputCount, byte[] outputBuffer, int outputOffset);
}

/// <summary>
/// Like many single-method interfaces further down, ICommandControlStarter, IConnectionReadyHandler
/// and IAccountCodeVerifier copy the signature of the IPanelConnection operation of the same name,
/// so a contract method can hand its arguments over unchanged.
/// </summary>
internal interface ICommandControlStarter
{
    void StartCommandAndControl(int clientIdentifier, int deviceIdentifier);
}

internal interface IConnectionReadyHandler
{
    void StopCommandAndControl(int clientIdentifier, int deviceIdentifier);
}

internal interface IAccountCodeVerifier
{
    ServiceDeviceInfo VerifyAccountCode(int clientIdentifier, int deviceIdentifier, Uri connectionString);
}

/// <summary>
/// LogExceptions, LogRequests and LogCallbacks line up with the Exception, Request and Callback
/// members of LogCategory, one switch per category.
/// </summary>
internal interface IDebugSettings
{
    string LogFolder();

    bool CleanupLogOnRestart();

    bool IsLoggingEnabled();

    bool LogCallbacks();

    bool LogExceptions();

    bool LogRequests();
}

/// <summary>
/// Values are set explicitly, so a category passed as an int maps back the same way: (LogCategory)2
/// is Request, and a field never assigned reads as None because None is 0.
/// </summary>
internal enum LogCategory
{
    None = 0,
    Exception = 1,
    Request = 2,
    Callback = 3,
}

/// <summary>
/// Parity and StopBits are the System.IO.Ports enums used to configure a SerialPort, and Names
/// returns a sequence, so one entry can carry several names.
/// </summary>
internal interface ModemInfo
{
    string PortName();

    string Description();

    Guid Identifier();

    string Provider();

    int Index();

    IEnumerable<string> Names();

    Parity Parity();

    string Label();

    StopBits StopBits();
}

internal interface IActionNotifier : IEnumerable<ModemInfo>
{
    void ReloadServers();
}

internal interface IAwaitableSource
{
    ITaskState GetSession();
}

internal interface ITaskState
{
    bool IsOpen();

    /// <summary>
    /// Value is typed as object, so the caller must cast it to the type it expects.
    /// </summary>
    object Value();

    void Close();
}

internal interface IThreadBound
{
    void Reset();
}

internal interface OhServerItemBase
{
    string Title();

    string Summary();
}

internal interface ConfigSource
{
    string Host();

    int Port();

    string Certificate();

    string Login();

    string Password();

    int LoginTimeout();

    int ConnectTimeout();

    int QuitTimeout();

    int Ping();

    int Pong();
}

/// <summary>
/// These empty interfaces only fix the element type, so a foreach over a TcpServerCollectionBase
/// yields TcpServerItemBase items, and one over an OhServerCollectionBase yields OhServerItemBase
/// items.
/// </summary>
internal interface TcpServerCollectionBase : IEnumerable<TcpServerItemBase>
{
}

internal interface OhServerCollectionBase : IEnumerable<OhServerItemBase>
{
}

/// <summary>
/// Marks a connection that runs over a local USB device.
/// </summary>
internal interface IIsUsb
{
}

internal interface TcpServerItemBase
{
    string Name();

    Guid Identifier();

    int Index();
}

internal interface IUiLanguageSettings
{
    string UserCulture();
}

internal interface DeviceFinder
{
    bool IsAvailable();

    /// <summary>
    /// The connection is built asynchronously; IsAvailable reports whether the relay (TDA75)
    /// connection settings are valid.
    /// </summary>
    Task<DeviceConnection> ConnectAsync(Uri connectionString);
}

/// <summary>
/// Combines the plug-in connection and default-parameter contracts with IDisposable, so a
/// connection from DeviceFinder.ConnectAsync can be released with using or Dispose; state changes
/// are reached through explicit subscribe and unsubscribe methods rather than an event.
/// </summary>
internal interface DeviceConnection : IUdConnection, IUdDefaultParameters, IDisposable
{
    void SubscribeStateChanged(EventHandler handler);

    void UnsubscribeStateChanged(EventHandler handler);

    void SetProbeInfo(IUdDeviceInfo deviceInfo);
}

/// <summary>
/// HasConnection answers, as a bool, the same int-keyed lookup that GetConnection resolves to a
/// connection, so a caller can test before fetching.
/// </summary>
internal interface IConnectionProvider
{
    IUdConnection GetConnection(int deviceIdentifier);

    bool HasConnection(int deviceIdentifier);
}

/// <summary>
/// Keys devices by Guid physical identifier, where IConnectionProvider keys them by int device
/// identifier; SetDeviceIndex and HasDeviceIndex relate the two.
/// </summary>
internal interface ConnectionService
{
    void SubscribeDeviceChanged(EventHandler<PhysicalDeviceChangeEventArgs> handler);

    void UnsubscribeDeviceChanged(EventHandler<PhysicalDeviceChangeEventArgs> handler);

    void RegisterDevice(Guid physicalIdentifier, IUdConnection connection, PluginData plugin, IUdDeviceInfo deviceInfo, bool isNew);

    DeviceSession GetDeviceSink(Guid physicalIdentifier);

    bool IsDeviceRegistered(Guid physicalIdentifier, IUdConnection connection);

    /// <summary>
    /// The nullable int lets a caller pass no device index at all, as DeviceSession.SetIndex also
    /// allows.
    /// </summary>
    void SetDeviceIndex(Guid physicalIdentifier, int? deviceIdentifier);

    bool HasDeviceIndex(Guid physicalIdentifier, int deviceIdentifier);

    bool IsDeviceAvailable(Guid physicalIdentifier);
}

/// <summary>
/// Joins the int-keyed and Guid-keyed views, so its own methods take both identifiers together.
/// </summary>
internal interface DeviceRegistry : IConnectionProvider, ConnectionService
{
    void SetConnectionState(int deviceIdentifier, Guid physicalIdentifier, bool connected);

    bool ContainsConnection(int deviceIdentifier, Guid physicalIdentifier);

    void UpdateConnectionState(int deviceIdentifier, Guid physicalIdentifier, bool connected);
}

internal interface IBackgroundWorker
{
    void AddStatusChanged(EventHandler<ConnectionEventArgs> handler);

    void RemoveStatusChanged(EventHandler<ConnectionEventArgs> handler);

    void AddProgressChanged(EventHandler<ConnectionEventArgs> handler);

    void RemoveProgressChanged(EventHandler<ConnectionEventArgs> handler);

    void ClearStatusHandlers();

    void ClearProgressHandlers();
}

/// <summary>
/// Update and Apply take an untyped object[], the same form as the args of
/// IPanelConnection.ServiceControl. The status and counter arrays use ModemStatus and
/// KeyValuePair&lt;string, int&gt;, both listed as ServiceKnownType on IPanelConnection, so they
/// can cross the service boundary inside object-typed values.
/// </summary>
internal interface IModemService
{
    void Reset();

    void Update(object[] args);

    void Apply(object[] args);

    ModemStatus[] GetModemStatuses();

    KeyValuePair<string, int>[] GetCounters();

    KeyValuePair<string, int>[] GetCounterPairs();
}

internal interface IConnectionControl
{
    /// <summary>
    /// CreateConnection returns the connection, while OpenConnection takes the same settings and
    /// returns nothing; address is a byte, so it holds only 0 to 255.
    /// </summary>
    IUdConnection CreateConnection(string portName, string settings, byte address, int timeout, bool enabled);

    void OpenConnection(string portName, string settings, byte address, int timeout, bool enabled);
}

internal interface DeviceSession
{
    void SetIndex(int? deviceIdentifier);

    int? GetIndex();

    PluginData GetPluginData();

    IUdDeviceInfo GetDeviceInfo();

    Guid GetUniqueId();
}

internal interface ApplicationSettings
{
    void LogMessage(string message);
}

/// <summary>
/// LogEvent takes a LogCategory with format text and its arguments, while LogError and LogException
/// carry an ErrorCode or an Exception instead of a category.
/// </summary>
internal interface ActivityLog
{
    void LogError(ErrorCode errorCode, string message);

    void LogException(Exception exception, string message);

    void LogEvent(LogCategory category, string format, params object[] args);
}

internal interface ServiceSession : IDisposable
{
    void Complete();
}

internal interface CommServiceLimits
{
    int Width();

    int Height();
}

/// <summary>
/// Bundles what is held per client: its id, ClientType and connection string, the IDeviceEventSink
/// used to notify it, and the IDeviceAccessList of devices it may use.
/// </summary>
internal interface IClientSession
{
    int ClientId();

    ClientType ClientKind();

    string ConnectionString();

    void SetClientName(string name);

    IDeviceEventSink GetCallbacks();

    IDeviceAccessList GetAccess();

    void SetClientKind(ClientType clientType);
}

internal enum DeviceEventKind
{
    None = 0,
    DeviceArrived = 1,
    DeviceDiscovered = 2,
    DeviceAssigned = 3,
    DeviceImported = 4,
}

/// <summary>
/// Notify overloads are picked at compile time by argument type; eight of the nine return bool, the
/// EventUdFileParameters one returns nothing, and OnDeviceArrived is a separate void method taking
/// the same ServiceDeviceInfo type as one overload.
/// </summary>
internal interface IDeviceEventSink
{
    bool Notify(EventUdProgressParameters parameters);

    bool Poll();

    bool Notify(ServiceDeviceInfo deviceInfo);

    void OnDeviceArrived(ServiceDeviceInfo deviceInfo);

    void Notify(EventUdFileParameters parameters);

    bool Notify(EventUdDeviceFlagsChangedParameters parameters);

    bool Notify(EventUdDeviceTimeChangedParameters parameters);

    bool Notify(EventUdDeviceLiveLogChangedParameters parameters);

    bool Notify(EventUdDeviceControlProgressChangedParameters parameters);

    bool Notify(EventUdDeviceControlViewChangedParameters parameters);

    bool Notify(EventUdConnectionStateChangedParameters parameters);
}

/// <summary>
/// AddCurrentTenantAccess and Revoke return bool, which tells the caller whether the access list
/// actually changed.
/// </summary>
internal interface IDeviceAccessList
{
    IEnumerable<int> GetDeviceIds();

    bool HasAccess(int deviceIdentifier, AccessType accessType);

    bool HasDevice(int deviceIdentifier);

    bool AddCurrentTenantAccess(int deviceIdentifier, AccessType accessType);

    void Clear();

    bool Revoke(int deviceIdentifier);
}

/// <summary>
/// Takes the IPanelConnectionCallback, the callback contract declared on IPanelConnection, so the
/// returned session can be built around the channel back to that client.
/// </summary>
internal interface IClientFactory
{
    IClientSession RegisterClient(int clientIdentifier, IPanelConnectionCallback callback, ClientType clientType);
}

internal interface ClientRegistry
{
    IEnumerable<IClientSession> GetClients();

    int Count();

    bool ContainsClient(int clientIdentifier);

    /// <summary>
    /// TryGetClient follows the Try pattern, where the bool tells whether the out parameter holds a
    /// client; AddClient and ReplaceClient are separate, so adding a new id and overwriting an
    /// existing one are different calls.
    /// </summary>
    bool TryGetClient(int clientIdentifier, out IClientSession client);

    void AddClient(int clientIdentifier, IClientSession client);

    void ReplaceClient(int clientIdentifier, IClientSession client);

    bool RemoveClient(int clientIdentifier);

    bool IsRegistered(int clientIdentifier);

    /// <summary>
    /// Gives a registered client the new kind; false when the client is not registered.
    /// </summary>
    bool IsRegistered(int clientIdentifier, ClientType clientType);

    bool IsSchedulerAvailable();

    /// <summary>
    /// True while a client waits for a panel (it named one when it selected device 0).
    /// </summary>
    bool HasPendingClients();
}

/// <summary>
/// Device and GetDevice both return IUdDevice, and Events and GetDeviceEvents both return
/// IUdDeviceEvents; Address, Name and IsEnabled each pair with a setter.
/// </summary>
internal interface ConnectionHandle
{
    int DeviceId();

    PluginData Plugin();

    string Name();

    UdDeviceState State();

    IUdDeviceEvents Events();

    IUdContext Context();

    Uri Address();

    void SetAddress(Uri address);

    string Description();

    void SetName(string name);

    bool IsEnabled();

    void SetEnabled(bool enabled);

    bool IsBusy();

    bool IsConnected();

    IUdDeviceEvents GetDeviceEvents();

    IUdProcess GetProcess();

    IUdDevice GetDevice();

    IUdDevice Device();

    bool IsRunning();
}

internal interface DeviceHandleRegistry
{
    IEnumerable<ConnectionHandle> GetDevices();

    int Count();

    bool TryGetDevice(int deviceIdentifier, out ConnectionHandle device);

    void SetDevice(int deviceIdentifier, ConnectionHandle device);

    void AddDevice(int deviceIdentifier, ConnectionHandle device);

    /// <summary>
    /// Removes the entry only while it is still the given handle.
    /// </summary>
    bool RemoveDevice(int deviceIdentifier, ConnectionHandle device);
}

internal interface DeviceFactory
{
    /// <summary>
    /// A new handle for a device of the database, not yet activated nor registered.
    /// </summary>
    ConnectionHandle CreateDevice(int deviceIdentifier);

    /// <summary>
    /// The registered handle of the device, or null.
    /// </summary>
    ConnectionHandle FindDevice(int deviceIdentifier);

    ConnectionHandle FindDevice(string customIdentifier);

    ConnectionHandle GetIoDevice(int deviceIdentifier);

    /// <summary>
    /// A new handle whose device has been activated through its plug-in.
    /// </summary>
    ConnectionHandle LoadDevice(int deviceIdentifier);

    ConnectionHandle LoadDevice(string displayIdentifier, PluginData plugin);

    ConnectionHandle NewConnectedDevice(int deviceIdentifier);

    void InitializeDevice(ConnectionHandle device);

    void CloseTransferDataChannel(ConnectionHandle device);

    void AddDevice(ConnectionHandle device);
}

internal interface DeviceSelector
{
    void ReleaseConnection(int deviceIdentifier);

    void GiveUpDevice(int clientIdentifier, int deviceIdentifier);
}

internal interface IReportSender
{
    void CreateReport(int clientIdentifier, int deviceIdentifier);
}

internal interface DeviceActivationTracker
{
    void Track(Guid physicalIdentifier);

    void Activate(Guid physicalIdentifier);

    void Activate(int deviceIdentifier);
}

internal interface EventPublisher
{
    void Dispatch(object sender, DeviceChangedEventArgs args);
}

/// <summary>
/// Takes in one call what IPanelConnection.AssignDevice and ImportNewDevice pass, plus the device
/// events, an isNew flag and a UdAccVerificationAction.
/// </summary>
internal interface DeviceStateStore
{
    ImportDeviceStatus ImportDevice(int clientIdentifier, IUdDeviceEvents deviceEvents, Guid currentPhysicalIdentifier, Guid oldPhysicalIdentifier, string authorizationParameters, int deviceIdentifier, Uri connectionString, bool isNew, UdAccVerificationAction verificationAction);
}

internal interface IDeviceStateNotifier
{
    void ApplySelection(int deviceIdentifier);
}

internal interface DeviceInfoSender
{
    void SendDeviceInfo(int deviceIdentifier);
}

internal interface DeviceStateTracker
{
    void ResendConnectionState(int deviceIdentifier);
}

internal interface ConnectionReleaser
{
    void ReportProgress(int deviceIdentifier);

    void ReportProgressFor(int deviceIdentifier, Guid physicalIdentifier);
}

/// <summary>
/// ReadByte fills an out byte, so the caller's variable needs no value beforehand; ReadByteInto
/// takes ref, so the variable must be assigned before the call.
/// </summary>
internal interface IByteStore : IDisposable
{
    void ReadByte(int index, out byte value);

    void ReadByteInto(int index, ref byte value);
}

internal interface DeviceEventDispatcher
{
    void BindEvents(IUdDeviceEvents deviceEvents);

    void NotifyConnectionState(EventUdConnectionStateChangedParameters parameters);
}

internal interface IDeviceReporter
{
    void SendDocument(int deviceIdentifier, DocumentType documentType, object[] args);
}

internal interface PhysicalDeviceEvents
{
    void OnPhysicalDeviceChanged(object sender, PhysicalDeviceChangeEventArgs args);
}

internal interface ClientMonitor
{
    bool IsDeviceOnline(int deviceIdentifier);

    void SetDeviceOffline(Guid physicalIdentifier);
}

internal interface IDeviceVerificationHandler
{
    void HandleDiscovery(int clientIdentifier, ServiceDeviceInfo deviceInfo, IUdDeviceEvents deviceEvents, UdAccVerificationAction verificationAction);
}

internal interface DeviceCache
{
    void StartPrimaryWatchers();

    void Start();

    void StartAdditionalWatcher();
}

internal interface IJob
{
    void Refresh();
}

internal interface IDeviceInfoStore
{
    ServiceDeviceInfo GetDeviceInfo(int deviceIdentifier);
}

/// <summary>
/// Has the culture parameter and bool result of IPanelConnection.Initialize, plus an
/// IServiceProvider to resolve services from and an Action&lt;Exception&gt; that receives errors.
/// </summary>
internal interface IServiceStarter
{
    bool Authenticate(IServiceProvider serviceProvider, string culture, Action<Exception> onError);
}

internal interface IProcessEventHandler
{
    void Cancel(int clientIdentifier, int deviceIdentifier);
}

internal interface IDeviceImporter
{
    ImportDeviceStatus AssignDevice(int clientIdentifier, int deviceIdentifier, Guid currentPhysicalIdentifier, Guid oldPhysicalIdentifier, string authorizationParameters, Uri connectionString);
}

internal interface IDiscoveryCallback
{
    void CancelDiscoverDevice(int clientIdentifier, Guid physicalIdentifier, Uri connectionString);
}

internal interface IClientRegistry
{
    bool ChangeClientType(int clientIdentifier, ClientType clientType);
}

/// <summary>
/// A mutable value type: assignment copies both ints, so changing First or Second on a copy leaves
/// the original unchanged.
/// </summary>
internal struct TypeModifier
{
    public int First;
    public int Second;
}

internal interface IPanelService
{
    void RegisterClient(int clientIdentifier, ClientType clientType, string connectionString, string databaseUid);
}

internal interface IDisconnectHandler
{
    void CloseDevice(int deviceIdentifier);
}

internal interface IDeviceAccessVerifier
{
    bool VerifyAccess(int clientIdentifier, ServiceDeviceInfo deviceInfo, UdAccVerificationAction verificationAction);
}

internal interface IDeviceUnselectHandler
{
    void DeviceUnselected(int clientIdentifier, int deviceIdentifier);
}

internal interface IPanelSelector
{
    void NotifyAccess(int clientIdentifier, int deviceIdentifier, AccessType accessType, object[] args);
}

internal interface IDeviceCloser
{
    void GiveUpDevice(int clientIdentifier, int deviceIdentifier);
}

internal interface DiscoveryListenerBase
{
    void Discover(int clientIdentifier, Uri connectionString, Guid pluginIdentifier);
}

/// <summary>
/// Takes the args of IPanelConnection.ExecuteCommand as a plain object[], so the params array the
/// contract receives can be passed on as it is.
/// </summary>
internal interface ICommandRunner
{
    bool ExecuteCommand(int clientIdentifier, int deviceIdentifier, int commandId, object[] args);
}

internal interface IFullUploadHandler
{
    bool ExecuteFullUpload(int clientIdentifier, int deviceIdentifier);
}

internal interface IDeviceInfoResolver
{
    ServiceDeviceInfo FetchServiceDevice(int clientIdentifier, int deviceIdentifier);
}

internal interface IDeviceDiscovery
{
    ImportDeviceStatus ImportNewDevice(int clientIdentifier, int deviceIdentifier, Guid pluginIdentifier, string authorizationParameters, Uri connectionString);
}

internal interface IServiceParamsProvider
{
    ServiceParams GetServiceParams(int deviceIdentifier);
}

/// <summary>
/// Has the parameters and OHRequestResult result of IPanelConnection.OHRequest under a different
/// method name.
/// </summary>
internal interface IOhRequestSender
{
    OHRequestResult SendOHRequest(int clientIdentifier, int deviceIdentifier, string request);
}

internal interface ICcOperationReceiver
{
    void PerformOperation(int clientIdentifier, int deviceIdentifier, int deviceType, int commandId, int[] deviceList, int actionType, object[] args);
}

internal interface IReconnectHandler
{
    void ReconnectCommandAndControl(int clientIdentifier, int deviceIdentifier, string text);
}

internal interface IStateChangeHandler
{
    void RequestDeviceFlags(int clientIdentifier, int deviceIdentifier, int value);
}

internal interface IDeviceInfoRequestHandler
{
    void RequestDeviceInfo(int clientIdentifier);
}

internal interface IRequestHandler
{
    void RequestReport(int clientIdentifier, int deviceIdentifier, DocumentType documentType, ContentType contentType, object[] args);
}

internal interface IResetCodeProvider
{
    int RequestEngineerResetCode(int clientIdentifier, int deviceIdentifier);
}

/// <summary>
/// Same parameters and ImportDeviceStatus result as IPanelConnection.ResolveDevice.
/// </summary>
internal interface IImportDeviceHandler
{
    ImportDeviceStatus ImportDevice(int clientIdentifier, ServiceDeviceInfo deviceInfo, UdAccVerificationAction verificationAction);
}

/// <summary>
/// Has the parameters of IPanelConnection.ServiceControl, with args as a plain array.
/// </summary>
internal interface IServiceControl
{
    void SendServiceControl(ServiceControlAction action, object[] args);
}
