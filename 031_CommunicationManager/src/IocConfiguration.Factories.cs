using System;
using RalroLin.Api;
using UdPluginApi.Framework;
using UdPluginApi.Utilities;
using ZalvaRel.IoC;

/// <summary>
/// The factories of the registrations in BuildServiceProvider: each builds its implementation from
/// the services it needs.
/// </summary>
internal static partial class IocConfiguration
{
    private sealed partial class DelegateCache
    {
        private static IUdFailureLog FailureLog(IServiceProvider sp) => sp.Resolve<IUdFailureLog>();

        private static ILog Log(IServiceProvider sp) => sp.Resolve<ILog>();

        private static ActivityLog Activity(IServiceProvider sp) => sp.Resolve<ActivityLog>();

        internal ServiceComponentFactory CreateServiceComponentFactory(IServiceProvider sp) => new ServiceComponentFactory(FailureLog(sp), sp.Resolve<ISettingsLocations>());

        internal IUiLanguageSettings CreateUiLanguageSettings(IServiceProvider sp) => sp.Resolve<ServiceComponentFactory>().CreateUiLanguageSettings();

        internal ConfigSource CreateConfigSource(IServiceProvider sp) => sp.Resolve<ServiceComponentFactory>().CreateConfigSource();

        internal IDebugSettings CreateDebugSettings(IServiceProvider sp) => sp.Resolve<ServiceComponentFactory>().CreateDebugSettings();

        internal IActionNotifier CreateActionNotifier(IServiceProvider sp) => sp.Resolve<ServiceComponentFactory>().CreateModemServers();

        internal TcpServerCollectionBase CreateTcpServerCollection(IServiceProvider sp) => sp.Resolve<ServiceComponentFactory>().CreateTcpServers();

        internal OhServerCollectionBase CreateOhServerCollection(IServiceProvider sp) => sp.Resolve<ServiceComponentFactory>().CreateOhServers();

        internal ActivityLog CreateActivityLog(IServiceProvider sp) => new FileLogger(sp.Resolve<IDebugSettings>());

        internal DeviceFinder CreateDeviceFinder(IServiceProvider sp) => new ConnectionFactory(FailureLog(sp), Log(sp), sp.Resolve<IConnectionControl>(), sp.Resolve<ConfigSource>());

        internal ServiceSession CreateServiceSession(IServiceProvider sp) => new ServiceStartSession();

        internal CommServiceLimits CreateCommServiceLimits(IServiceProvider sp) => new LicensedDeviceLimits(sp.Resolve<IAppType>(), sp.Resolve<IApplicationEnvironmentInfo>(), sp.Resolve<IUdDbConnectionFactory>());

        internal DeviceRegistry CreateDeviceRegistry(IServiceProvider sp) => new DeviceConnectionManager(FailureLog(sp), Log(sp), sp.Resolve<IUdDbConnectionFactory>(), sp.Resolve<IUdAuthorizationParametersHelper>());

        internal ClientRegistry CreateClientRegistry(IServiceProvider sp) => new ClientTable();

        internal DeviceHandleRegistry CreateDeviceHandleRegistry(IServiceProvider sp) => new DeviceTable();

        internal NullArrivalSource CreateNullArrivalSource(IServiceProvider sp) => new NullArrivalSource();

        internal ModemService CreateModemService(IServiceProvider sp) => new ModemService(FailureLog(sp), sp.Resolve<IActionNotifier>());

        internal PluginHostWorker CreatePluginHostWorker(IServiceProvider sp) => new PluginHostWorker(sp.Resolve<IUdEnvironmentInfo>(), sp.Resolve<IRunningPlugins>(), FailureLog(sp), Log(sp));

        internal DeviceCache CreateDeviceCache(IServiceProvider sp) => new DeviceArrivalRouter(FailureLog(sp), Log(sp), sp.Resolve<IUdEnvironmentInfo>(), sp.Resolve<IUdDbConnectionFactory>(), sp.Resolve<DeviceRegistry>(), sp.Resolve<DeviceActivationTracker>(), sp.Resolve<ConnectionReleaser>(), sp.Resolve<EventPublisher>(), sp.Resolve<PluginHostWorker>(), sp.Resolve<NullArrivalSource>(), sp.Resolve<NullArrivalSource>());

        internal DeviceEventDispatcher CreateDeviceEventDispatcher(IServiceProvider sp) => new DeviceEventRouter(Activity(sp), FailureLog(sp), Log(sp), sp.Resolve<ClientRegistry>());

        internal PhysicalDeviceEvents CreatePhysicalDeviceEvents(IServiceProvider sp) => new PhysicalDeviceNotifier(sp.Resolve<DeviceInfoSender>());

        internal EventPublisher CreateEventPublisher(IServiceProvider sp) => new DeviceArrivalHandler(Activity(sp), Log(sp), sp.Resolve<IUdEnvironmentInfo>(), sp.Resolve<IApplicationSession>(), sp.Resolve<IUdDbConnectionFactory>(), sp.Resolve<DeviceHandleRegistry>(), sp.Resolve<ClientRegistry>(), sp.Resolve<ConnectionReleaser>(), sp.Resolve<ClientMonitor>(), sp.Resolve<DeviceFactory>());

        internal ConnectionReleaser CreateConnectionReleaser(IServiceProvider sp) => new ItemNotifier(sp.Resolve<ClientMonitor>(), sp.Resolve<DeviceHandleRegistry>(), sp.Resolve<DeviceFactory>());

        internal DeviceActivationTracker CreateDeviceActivationTracker(IServiceProvider sp) => new ActivationTracker();

        internal DeviceStateTracker CreateDeviceStateTracker(IServiceProvider sp) => new DeviceStateNotifier(sp.Resolve<DeviceHandleRegistry>());

        internal ApplicationSettings CreateApplicationSettings(IServiceProvider sp) => new CultureSettings(sp.Resolve<IUiLanguageSettings>());

        internal IDeviceInfoStore CreateDeviceInfoStore(IServiceProvider sp) => new DeviceInfoProvider(sp.Resolve<IApplicationSession>(), sp.Resolve<IRunningPlugins>(), sp.Resolve<IUdDbConnectionFactory>(), sp.Resolve<DeviceHandleRegistry>());

        internal DeviceStateStore CreateDeviceStateStore(IServiceProvider sp) => new DeviceImporter(sp.Resolve<IRunningPlugins>(), Log(sp), sp.Resolve<IUdDbConnectionFactory>(), sp.Resolve<IUdAuthorizationParametersHelper>(), sp.Resolve<DeviceRegistry>(), sp.Resolve<DeviceStateTracker>(), sp.Resolve<DeviceActivationTracker>(), sp.Resolve<EventPublisher>());

        internal DeviceInfoSender CreateDeviceInfoSender(IServiceProvider sp) => new DeviceNotificationSender(Activity(sp), FailureLog(sp), sp.Resolve<IDeviceInfoStore>(), sp.Resolve<ClientRegistry>());

        internal DeviceSelector CreateDeviceSelector(IServiceProvider sp) => new ClientDeviceSelector(sp.Resolve<ClientRegistry>(), sp.Resolve<ConnectionReleaser>());

        internal IReportSender CreateReportSender(IServiceProvider sp) => new DeviceReportService(Activity(sp), FailureLog(sp), Log(sp), sp.Resolve<DeviceHandleRegistry>(), sp.Resolve<ClientRegistry>(), sp.Resolve<IUdDbConnectionFactory>(), sp.Resolve<IRunningPlugins>(), sp.Resolve<IUdAuthorizationParametersHelper>(), sp.Resolve<IContextFactory>(), sp.Resolve<DeviceFinder>(), sp.Resolve<DeviceEventDispatcher>(), sp.Resolve<ConnectionReleaser>(), sp.Resolve<DeviceFactory>());

        internal IDeviceReporter CreateDeviceReporter(IServiceProvider sp) => new DeviceDocumentReporter(sp.Resolve<DeviceHandleRegistry>());

        internal ClientMonitor CreateClientMonitor(IServiceProvider sp) => new DeviceOnlineMonitor(sp.Resolve<DeviceHandleRegistry>(), sp.Resolve<DeviceRegistry>());

        internal IDeviceVerificationHandler CreateDeviceVerificationHandler(IServiceProvider sp) => new DeviceVerificationHandler(sp.Resolve<DeviceRegistry>(), sp.Resolve<IRunningPlugins>(), Log(sp), sp.Resolve<IUdDbConnectionFactory>(), sp.Resolve<DeviceStateStore>(), sp.Resolve<DeviceFactory>());

        internal IDeviceStateNotifier CreateDeviceStateNotifier(IServiceProvider sp) => new DeviceSelectionNotifier(sp.Resolve<DeviceStateTracker>());

        internal IServiceStarter CreateServiceStarter(IServiceProvider sp) => new ApplicationStarter(Activity(sp), FailureLog(sp), Log(sp));

        internal IJob CreateJob(IServiceProvider sp) => new ClientShutdownJob(sp.Resolve<DeviceCache>(), Activity(sp), sp.Resolve<IApplicationSession>(), FailureLog(sp), sp.Resolve<ClientRegistry>(), sp.Resolve<DeviceHandleRegistry>(), sp.Resolve<ConnectionReleaser>(), sp.Resolve<DeviceInfoSender>());

        internal IClientFactory CreateClientFactory(IServiceProvider sp) => new ClientFactory(FailureLog(sp), sp.Resolve<IApplicationSession>());

        internal DeviceFactory CreateDeviceFactory(IServiceProvider sp) => new DeviceProvider(sp.Resolve<IUdDbConnectionFactory>(), sp.Resolve<IRunningPlugins>(), sp.Resolve<IContextFactory>(), sp.Resolve<DeviceHandleRegistry>(), sp.Resolve<DeviceRegistry>());

        internal IDeviceInfoRequestHandler CreateDeviceInfoRequestHandler(IServiceProvider sp) => new DeviceConnectionHandler(FailureLog(sp), sp.Resolve<ClientRegistry>(), sp.Resolve<DeviceHandleRegistry>(), sp.Resolve<IDeviceInfoStore>());

        internal DiscoveryListenerBase CreateDiscoveryListener(IServiceProvider sp) => new DeviceDiscoveryHandler(Activity(sp), FailureLog(sp), Log(sp), sp.Resolve<IRunningPlugins>(), sp.Resolve<IDeviceLocker>(), sp.Resolve<IUdDbConnectionFactory>(), sp.Resolve<DeviceFinder>(), sp.Resolve<DeviceRegistry>(), sp.Resolve<DeviceActivationTracker>(), sp.Resolve<ConnectionReleaser>(), sp.Resolve<EventPublisher>(), sp.Resolve<DeviceFactory>());

        internal IDiscoveryCallback CreateDiscoveryCallback(IServiceProvider sp) => new DiscoveryCanceller(sp.Resolve<DeviceRegistry>());

        internal IDeviceDiscovery CreateDeviceDiscovery(IServiceProvider sp) => new NewDeviceImporter(Activity(sp), FailureLog(sp), Log(sp), sp.Resolve<IUdDbConnectionFactory>(), sp.Resolve<IUdAuthorizationParametersHelper>(), sp.Resolve<IContextFactory>(), sp.Resolve<DeviceRegistry>(), sp.Resolve<DeviceActivationTracker>(), sp.Resolve<EventPublisher>(), sp.Resolve<DeviceFactory>());

        internal IDeviceImporter CreateDeviceImporter(IServiceProvider sp) => new DeviceAssigner(Activity(sp), FailureLog(sp), Log(sp), sp.Resolve<IUdDbConnectionFactory>(), sp.Resolve<IUdAuthorizationParametersHelper>(), sp.Resolve<IContextFactory>(), sp.Resolve<DeviceRegistry>(), sp.Resolve<DeviceStateTracker>(), sp.Resolve<DeviceActivationTracker>(), sp.Resolve<EventPublisher>());

        internal IAccountCodeVerifier CreateAccountCodeVerifier(IServiceProvider sp) => new AccountCodeVerifier(Activity(sp), FailureLog(sp), Log(sp), sp.Resolve<IRunningPlugins>(), sp.Resolve<IApplicationSession>(), sp.Resolve<IUdAuthorizationParametersHelper>(), sp.Resolve<DeviceFinder>(), sp.Resolve<DeviceRegistry>(), sp.Resolve<ConnectionReleaser>(), sp.Resolve<DeviceFactory>());

        internal IClientRegistry CreateClientRegistryApi(IServiceProvider sp) => new ClientRegistrationCheck(Activity(sp), FailureLog(sp), Log(sp), sp.Resolve<ClientRegistry>());

        internal IServiceParamsProvider CreateServiceParamsProvider(IServiceProvider sp) => new ServiceParamsProvider(Activity(sp), FailureLog(sp), sp.Resolve<IModemService>(), sp.Resolve<ClientRegistry>(), sp.Resolve<DeviceHandleRegistry>(), sp.Resolve<IApplicationSession>(), sp.Resolve<OhServerCollectionBase>(), sp.Resolve<DeviceFinder>());

        internal IImportDeviceHandler CreateImportDeviceHandler(IServiceProvider sp) => new ImportDeviceHandler(Activity(sp), FailureLog(sp), Log(sp), sp.Resolve<DeviceHandleRegistry>(), sp.Resolve<DeviceStateStore>());

        internal IPanelService CreatePanelService(IServiceProvider sp) => new PanelConnectionService(Activity(sp), FailureLog(sp), Log(sp), sp.Resolve<IApplicationEnvironmentInfo>(), sp.Resolve<CommServiceLimits>(), sp.Resolve<DeviceCache>(), sp.Resolve<ClientRegistry>(), sp.Resolve<DeviceHandleRegistry>(), sp.Resolve<DeviceInfoSender>(), sp.Resolve<IClientFactory>());

        internal IReconnectHandler CreateReconnectHandler(IServiceProvider sp) => new ReconnectHandler(Activity(sp), FailureLog(sp), Log(sp), sp.Resolve<DeviceHandleRegistry>());

        internal IStateChangeHandler CreateStateChangeHandler(IServiceProvider sp) => new StateChangeHandler(Activity(sp), FailureLog(sp), Log(sp), sp.Resolve<DeviceHandleRegistry>());

        internal IConnectionReadyHandler CreateConnectionReadyHandler(IServiceProvider sp) => new ConnectionReadyHandler(Activity(sp), FailureLog(sp), Log(sp), sp.Resolve<DeviceHandleRegistry>());

        internal IFullUploadHandler CreateFullUploadHandler(IServiceProvider sp) => new FullUploadHandler(Activity(sp), FailureLog(sp), Log(sp), sp.Resolve<DeviceHandleRegistry>());

        internal ICcOperationReceiver CreateCcOperationReceiver(IServiceProvider sp) => new CcOperationReceiver(Activity(sp), FailureLog(sp), Log(sp), sp.Resolve<DeviceHandleRegistry>());

        internal IProcessEventHandler CreateProcessEventHandler(IServiceProvider sp) => new ProcessCancelHandler(Activity(sp), FailureLog(sp), Log(sp), sp.Resolve<DeviceHandleRegistry>());

        internal IResetCodeProvider CreateResetCodeProvider(IServiceProvider sp) => new ResetCodeRequest(Activity(sp), FailureLog(sp), Log(sp), sp.Resolve<DeviceHandleRegistry>());

        internal ICommandRunner CreateCommandRunner(IServiceProvider sp) => new CommandExecutor(Activity(sp), FailureLog(sp), sp.Resolve<ClientRegistry>(), sp.Resolve<DeviceHandleRegistry>());

        internal ICommandControlStarter CreateCommandControlStarter(IServiceProvider sp) => new CommandControlStarter(Activity(sp), FailureLog(sp), Log(sp), sp.Resolve<ClientRegistry>(), sp.Resolve<DeviceHandleRegistry>());

        internal IDeviceUnselectHandler CreateDeviceUnselectHandler(IServiceProvider sp) => new DeviceUnselectHandler(Activity(sp), FailureLog(sp), Log(sp), sp.Resolve<DeviceSelector>());

        internal IDisconnectHandler CreateDisconnectHandler(IServiceProvider sp) => new RequestHandler(Activity(sp), FailureLog(sp), Log(sp), sp.Resolve<DeviceSelector>());

        internal IRequestHandler CreateRequestHandler(IServiceProvider sp) => new RequestForwarder(Activity(sp), FailureLog(sp), Log(sp), () => sp.Resolve<IReportSender>(), () => sp.Resolve<IDeviceReporter>());

        internal IOhRequestSender CreateOhRequestSender(IServiceProvider sp) => new OhRequestSender(sp.Resolve<OhServerCollectionBase>());

        internal IDeviceInfoResolver CreateDeviceInfoResolver(IServiceProvider sp) => new DeviceInfoResolver(Activity(sp), FailureLog(sp), sp.Resolve<IDeviceInfoStore>());

        internal IDeviceCloser CreateDeviceCloser(IServiceProvider sp) => new DeviceCloser(sp.Resolve<DeviceSelector>());

        internal IPanelSelector CreatePanelSelector(IServiceProvider sp) => new PanelSelector(Activity(sp), FailureLog(sp), Log(sp), sp.Resolve<IApplicationSession>(), sp.Resolve<ClientRegistry>(), sp.Resolve<DeviceSelector>(), sp.Resolve<DeviceHandleRegistry>(), sp.Resolve<IDeviceStateNotifier>(), sp.Resolve<DeviceInfoSender>(), sp.Resolve<DeviceFactory>());

        internal IDeviceAccessVerifier CreateDeviceAccessVerifier(IServiceProvider sp) => new DeviceAccessVerifier(Activity(sp), FailureLog(sp), Log(sp), sp.Resolve<ClientRegistry>(), sp.Resolve<ConnectionReleaser>(), sp.Resolve<DeviceHandleRegistry>(), sp.Resolve<DeviceEventDispatcher>(), sp.Resolve<IDeviceVerificationHandler>(), sp.Resolve<IDeviceStateNotifier>(), sp.Resolve<DeviceFactory>());

        internal IServiceControl CreateServiceControl(IServiceProvider sp) => new ServiceControlReceiver(Activity(sp), FailureLog(sp), sp.Resolve<IActionNotifier>(), sp.Resolve<IModemService>());
    }
}
