using System;
using ZalvaRel.IoC;

internal
static
partial
class
IocConfiguration
{
    /// <summary>
    /// Parsed once, at the first read, so an invalid or malformed string fails that read with a
    /// type initialization error. Mono runs a type initializer when the type is first used, so
    /// keeping the field in IocConfiguration itself would fail BuildServiceProvider instead.
    /// </summary>
    internal
    static
    Guid
    ServiceGuid => ServiceGuidHolder.Value;

    private static class ServiceGuidHolder
    {
        internal static readonly Guid Value = new Guid(StringLookup.GetString(282946769));
    }

    /// <summary>
    /// Builds the container on top of the given provider. Registration runs as one fluent chain in
    /// three stages, and the result is only usable after ToServiceProvider at the end.
    /// </summary>
    internal
    static
    IServiceProvider
    BuildServiceProvider(IServiceProvider serviceProvider)
    {
        // Each factory delegate is created on first use and cached in a static field, so later
        // builds reuse the same delegate instead of allocating a new one. The ?? check is not
        // locked, so two threads building at once may each create a delegate; whichever store
        // lands last wins and both are equivalent.
        IIocBuilder coreBuilder = IocBuilder.Create(serviceProvider)
            .RegisterSingle<ServiceComponentFactory>(DelegateCache.KpFactory ?? (DelegateCache.KpFactory = new Func<IServiceProvider, ServiceComponentFactory>(DelegateCache.Instance.CreateServiceComponentFactory)))
            .Register<IUiLanguageSettings>(DelegateCache.MgFactory ?? (DelegateCache.MgFactory = new Func<IServiceProvider, IUiLanguageSettings>(DelegateCache.Instance.CreateUiLanguageSettings)))
            .Register<ConfigSource>(DelegateCache.FsFactory ?? (DelegateCache.FsFactory = new Func<IServiceProvider, ConfigSource>(DelegateCache.Instance.CreateConfigSource)))
            .Register<IDebugSettings>(DelegateCache.HrFactory ?? (DelegateCache.HrFactory = new Func<IServiceProvider, IDebugSettings>(DelegateCache.Instance.CreateDebugSettings)))
            .Register<IActionNotifier>(DelegateCache.OfFactory ?? (DelegateCache.OfFactory = new Func<IServiceProvider, IActionNotifier>(DelegateCache.Instance.CreateActionNotifier)))
            .Register<TcpServerCollectionBase>(DelegateCache.HvFactory ?? (DelegateCache.HvFactory = new Func<IServiceProvider, TcpServerCollectionBase>(DelegateCache.Instance.CreateTcpServerCollection)))
            .Register<OhServerCollectionBase>(DelegateCache.DjFactory ?? (DelegateCache.DjFactory = new Func<IServiceProvider, OhServerCollectionBase>(DelegateCache.Instance.CreateOhServerCollection)))
            .RegisterSingle<ActivityLog>(DelegateCache.AgFactory ?? (DelegateCache.AgFactory = new Func<IServiceProvider, ActivityLog>(DelegateCache.Instance.CreateActivityLog)))
            .RegisterSingle<DeviceFinder>(DelegateCache.HyFactory ?? (DelegateCache.HyFactory = new Func<IServiceProvider, DeviceFinder>(DelegateCache.Instance.CreateDeviceFinder)))
            .RegisterSingle<ServiceSession>(DelegateCache.EcFactory ?? (DelegateCache.EcFactory = new Func<IServiceProvider, ServiceSession>(DelegateCache.Instance.CreateServiceSession)))
            .RegisterSingle<CommServiceLimits>(DelegateCache.GhFactory ?? (DelegateCache.GhFactory = new Func<IServiceProvider, CommServiceLimits>(DelegateCache.Instance.CreateCommServiceLimits)))
            .RegisterSingle<DeviceRegistry>(DelegateCache.DxFactory ?? (DelegateCache.DxFactory = new Func<IServiceProvider, DeviceRegistry>(DelegateCache.Instance.CreateDeviceRegistry)))
            .RegisterSingle<ClientRegistry>(DelegateCache.EoFactory ?? (DelegateCache.EoFactory = new Func<IServiceProvider, ClientRegistry>(DelegateCache.Instance.CreateClientRegistry)))
            .RegisterSingle<DeviceRegistry2>(DelegateCache.IqFactory ?? (DelegateCache.IqFactory = new Func<IServiceProvider, DeviceRegistry2>(DelegateCache.Instance.CreateDeviceRegistry2)))
            .RegisterSingle<NullArrivalSource>(DelegateCache.MwFactory ?? (DelegateCache.MwFactory = new Func<IServiceProvider, NullArrivalSource>(DelegateCache.Instance.CreateNullArrivalSource)))
            .RegisterSingle<ModemService>(DelegateCache.IrFactory ?? (DelegateCache.IrFactory = new Func<IServiceProvider, ModemService>(DelegateCache.Instance.CreateModemService)))
            .RegisterSingle<PluginHostWorker>(DelegateCache.AxFactory ?? (DelegateCache.AxFactory = new Func<IServiceProvider, PluginHostWorker>(DelegateCache.Instance.CreatePluginHostWorker)))
            .RegisterCast<IModemService, ModemService>()
            .RegisterCast<IConnectionControl, ModemService>()
            .RegisterSingle<DeviceCache>(DelegateCache.NjFactory ?? (DelegateCache.NjFactory = new Func<IServiceProvider, DeviceCache>(DelegateCache.Instance.CreateDeviceCache)))
            .RegisterWeak<DeviceEventDispatcher>(DelegateCache.ChFactory ?? (DelegateCache.ChFactory = new Func<IServiceProvider, DeviceEventDispatcher>(DelegateCache.Instance.CreateDeviceEventDispatcher)))
            .RegisterWeak<PhysicalDeviceEvents>(DelegateCache.HaFactory ?? (DelegateCache.HaFactory = new Func<IServiceProvider, PhysicalDeviceEvents>(DelegateCache.Instance.CreatePhysicalDeviceEvents)))
            .RegisterWeak<EventPublisher>(DelegateCache.ErFactory ?? (DelegateCache.ErFactory = new Func<IServiceProvider, EventPublisher>(DelegateCache.Instance.CreateEventPublisher)))
            .RegisterWeak<ConnectionReleaser>(DelegateCache.PnFactory ?? (DelegateCache.PnFactory = new Func<IServiceProvider, ConnectionReleaser>(DelegateCache.Instance.CreateConnectionReleaser)));

        // The second stage continues the same builder instance returned by the first stage;
        // splitting into variables only groups the registrations and does not create a separate
        // scope.
        IIocBuilder deviceBuilder = coreBuilder
            .RegisterWeak<DeviceActivationTracker>(DelegateCache.AwFactory ?? (DelegateCache.AwFactory = new Func<IServiceProvider, DeviceActivationTracker>(DelegateCache.Instance.CreateDeviceActivationTracker)))
            .RegisterWeak<DeviceStateTracker>(DelegateCache.NgFactory ?? (DelegateCache.NgFactory = new Func<IServiceProvider, DeviceStateTracker>(DelegateCache.Instance.CreateDeviceStateTracker)))
            .Register<ApplicationSettings>(DelegateCache.OsFactory ?? (DelegateCache.OsFactory = new Func<IServiceProvider, ApplicationSettings>(DelegateCache.Instance.CreateApplicationSettings)))
            .Register<IDeviceInfoStore>(DelegateCache.CkFactory ?? (DelegateCache.CkFactory = new Func<IServiceProvider, IDeviceInfoStore>(DelegateCache.Instance.CreateDeviceInfoStore)))
            .Register<DeviceStateStore>(DelegateCache.GxFactory ?? (DelegateCache.GxFactory = new Func<IServiceProvider, DeviceStateStore>(DelegateCache.Instance.CreateDeviceStateStore)))
            .Register<ClientDeviceRemover>(DelegateCache.KyFactory ?? (DelegateCache.KyFactory = new Func<IServiceProvider, ClientDeviceRemover>(DelegateCache.Instance.CreateClientDeviceRemover)))
            .Register<DeviceSelector>(DelegateCache.MvFactory ?? (DelegateCache.MvFactory = new Func<IServiceProvider, DeviceSelector>(DelegateCache.Instance.CreateDeviceSelector)))
            .Register<IReportSender>(DelegateCache.PbFactory ?? (DelegateCache.PbFactory = new Func<IServiceProvider, IReportSender>(DelegateCache.Instance.CreateReportSender)))
            .Register<IDeviceReporter>(DelegateCache.EuFactory ?? (DelegateCache.EuFactory = new Func<IServiceProvider, IDeviceReporter>(DelegateCache.Instance.CreateDeviceReporter)))
            .RegisterWeak<ClientMonitor>(DelegateCache.JhFactory ?? (DelegateCache.JhFactory = new Func<IServiceProvider, ClientMonitor>(DelegateCache.Instance.CreateClientMonitor)))
            .RegisterWeak<IDeviceVerificationHandler>(DelegateCache.LcFactory ?? (DelegateCache.LcFactory = new Func<IServiceProvider, IDeviceVerificationHandler>(DelegateCache.Instance.CreateDeviceVerificationHandler)))
            .RegisterWeak<IDeviceStateNotifier>(DelegateCache.JeFactory ?? (DelegateCache.JeFactory = new Func<IServiceProvider, IDeviceStateNotifier>(DelegateCache.Instance.CreateDeviceStateNotifier)))
            .Register<IServiceStarter>(DelegateCache.ExFactory ?? (DelegateCache.ExFactory = new Func<IServiceProvider, IServiceStarter>(DelegateCache.Instance.CreateServiceStarter)))
            .Register<IJob>(DelegateCache.PqFactory ?? (DelegateCache.PqFactory = new Func<IServiceProvider, IJob>(DelegateCache.Instance.CreateJob)))
            .Register<IClientFactory>(DelegateCache.AkFactory ?? (DelegateCache.AkFactory = new Func<IServiceProvider, IClientFactory>(DelegateCache.Instance.CreateClientFactory)))
            .RegisterWeak<DeviceFactory>(DelegateCache.KuFactory ?? (DelegateCache.KuFactory = new Func<IServiceProvider, DeviceFactory>(DelegateCache.Instance.CreateDeviceFactory)))
            .Register<IDeviceInfoRequestHandler>(DelegateCache.HmFactory ?? (DelegateCache.HmFactory = new Func<IServiceProvider, IDeviceInfoRequestHandler>(DelegateCache.Instance.CreateDeviceInfoRequestHandler)))
            .Register<DiscoveryListenerBase>(DelegateCache.QfFactory ?? (DelegateCache.QfFactory = new Func<IServiceProvider, DiscoveryListenerBase>(DelegateCache.Instance.CreateDiscoveryListener)))
            .Register<IDiscoveryCallback>(DelegateCache.NoFactory ?? (DelegateCache.NoFactory = new Func<IServiceProvider, IDiscoveryCallback>(DelegateCache.Instance.CreateDiscoveryCallback)))
            .Register<IDeviceDiscovery>(DelegateCache.JqFactory ?? (DelegateCache.JqFactory = new Func<IServiceProvider, IDeviceDiscovery>(DelegateCache.Instance.CreateDeviceDiscovery)))
            .Register<IDeviceImporter>(DelegateCache.LfFactory ?? (DelegateCache.LfFactory = new Func<IServiceProvider, IDeviceImporter>(DelegateCache.Instance.CreateDeviceImporter)))
            .Register<IAccountCodeVerifier>(DelegateCache.FnFactory ?? (DelegateCache.FnFactory = new Func<IServiceProvider, IAccountCodeVerifier>(DelegateCache.Instance.CreateAccountCodeVerifier)));

        // The final stage adds the request, command and panel handling entries and turns the whole
        // chain into the provider the caller receives.
        return deviceBuilder
            .Register<IClientRegistry>(DelegateCache.QaFactory ?? (DelegateCache.QaFactory = new Func<IServiceProvider, IClientRegistry>(DelegateCache.Instance.CreateClientRegistryApi)))
            .Register<IServiceParamsProvider>(DelegateCache.LuFactory ?? (DelegateCache.LuFactory = new Func<IServiceProvider, IServiceParamsProvider>(DelegateCache.Instance.CreateServiceParamsProvider)))
            .Register<IDeviceImporter2>(DelegateCache.OaFactory ?? (DelegateCache.OaFactory = new Func<IServiceProvider, IDeviceImporter2>(DelegateCache.Instance.CreateDeviceImporter2)))
            .Register<IPanelService>(DelegateCache.CnFactory ?? (DelegateCache.CnFactory = new Func<IServiceProvider, IPanelService>(DelegateCache.Instance.CreatePanelService)))
            .Register<IReconnectHandler>(DelegateCache.CtFactory ?? (DelegateCache.CtFactory = new Func<IServiceProvider, IReconnectHandler>(DelegateCache.Instance.CreateReconnectHandler)))
            .Register<IStateChangeHandler>(DelegateCache.FiFactory ?? (DelegateCache.FiFactory = new Func<IServiceProvider, IStateChangeHandler>(DelegateCache.Instance.CreateStateChangeHandler)))
            .Register<IConnectionReadyHandler>(DelegateCache.CyFactory ?? (DelegateCache.CyFactory = new Func<IServiceProvider, IConnectionReadyHandler>(DelegateCache.Instance.CreateConnectionReadyHandler)))
            .Register<IFullUploadHandler>(DelegateCache.FfFactory ?? (DelegateCache.FfFactory = new Func<IServiceProvider, IFullUploadHandler>(DelegateCache.Instance.CreateFullUploadHandler)))
            .Register<ICcOperationReceiver>(DelegateCache.QiFactory ?? (DelegateCache.QiFactory = new Func<IServiceProvider, ICcOperationReceiver>(DelegateCache.Instance.CreateCcOperationReceiver)))
            .Register<IProcessEventHandler>(DelegateCache.JkFactory ?? (DelegateCache.JkFactory = new Func<IServiceProvider, IProcessEventHandler>(DelegateCache.Instance.CreateProcessEventHandler)))
            .Register<IResetCodeProvider>(DelegateCache.LxFactory ?? (DelegateCache.LxFactory = new Func<IServiceProvider, IResetCodeProvider>(DelegateCache.Instance.CreateResetCodeProvider)))
            .Register<ICommandRunner>(DelegateCache.CqFactory ?? (DelegateCache.CqFactory = new Func<IServiceProvider, ICommandRunner>(DelegateCache.Instance.CreateCommandRunner)))
            .Register<ICommandControlStarter>(DelegateCache.GFactory ?? (DelegateCache.GFactory = new Func<IServiceProvider, ICommandControlStarter>(DelegateCache.Instance.CreateCommandControlStarter)))
            .Register<IDeviceUnselectHandler>(DelegateCache.JnFactory ?? (DelegateCache.JnFactory = new Func<IServiceProvider, IDeviceUnselectHandler>(DelegateCache.Instance.CreateDeviceUnselectHandler)))
            .Register<IDisconnectHandler>(DelegateCache.FcFactory ?? (DelegateCache.FcFactory = new Func<IServiceProvider, IDisconnectHandler>(DelegateCache.Instance.CreateDisconnectHandler)))
            .Register<IRequestHandler>(DelegateCache.JtFactory ?? (DelegateCache.JtFactory = new Func<IServiceProvider, IRequestHandler>(DelegateCache.Instance.CreateRequestHandler)))
            .Register<IOhRequestSender>(DelegateCache.NxFactory ?? (DelegateCache.NxFactory = new Func<IServiceProvider, IOhRequestSender>(DelegateCache.Instance.CreateOhRequestSender)))
            .Register<IDeviceInfoResolver>(DelegateCache.HjFactory ?? (DelegateCache.HjFactory = new Func<IServiceProvider, IDeviceInfoResolver>(DelegateCache.Instance.CreateDeviceInfoResolver)))
            .Register<IDeviceCloser>(DelegateCache.NsFactory ?? (DelegateCache.NsFactory = new Func<IServiceProvider, IDeviceCloser>(DelegateCache.Instance.CreateDeviceCloser)))
            .Register<IPanelSelector>(DelegateCache.LjFactory ?? (DelegateCache.LjFactory = new Func<IServiceProvider, IPanelSelector>(DelegateCache.Instance.CreatePanelSelector)))
            .Register<IDeviceAccessVerifier>(DelegateCache.HgFactory ?? (DelegateCache.HgFactory = new Func<IServiceProvider, IDeviceAccessVerifier>(DelegateCache.Instance.CreateDeviceAccessVerifier)))
            .Register<IServiceControl>(DelegateCache.QlFactory ?? (DelegateCache.QlFactory = new Func<IServiceProvider, IServiceControl>(DelegateCache.Instance.CreateServiceControl)))
            .ToServiceProvider();
    }


    [Serializable]
    private
    sealed
    partial
    class
    DelegateCache
    {
        /// <summary>
        /// One shared instance supplies the target for every cached delegate, so all factory
        /// delegates are bound to this same object.
        /// </summary>
        public
            static
            readonly
            DelegateCache
            Instance = new DelegateCache();

        /// <summary>
        /// Each static field below is a lazily filled delegate cache read by BuildServiceProvider.
        /// A null field only means it has not been created yet; the field is never cleared here.
        /// </summary>
        public
            static
            Func<IServiceProvider, ServiceComponentFactory>
            KpFactory;

        public
            static
            Func<IServiceProvider, IUiLanguageSettings>
            MgFactory;

        public
            static
            Func<IServiceProvider, ConfigSource>
            FsFactory;

        public
            static
            Func<IServiceProvider, IDebugSettings>
            HrFactory;

        public
            static
            Func<IServiceProvider, IActionNotifier>
            OfFactory;

        public
            static
            Func<IServiceProvider, TcpServerCollectionBase>
            HvFactory;

        public
            static
            Func<IServiceProvider, OhServerCollectionBase>
            DjFactory;

        public
            static
            Func<IServiceProvider, ActivityLog>
            AgFactory;

        public
            static
            Func<IServiceProvider, DeviceFinder>
            HyFactory;

        public
            static
            Func<IServiceProvider, ServiceSession>
            EcFactory;

        public
            static
            Func<IServiceProvider, CommServiceLimits>
            GhFactory;

        public
            static
            Func<IServiceProvider, DeviceRegistry>
            DxFactory;

        public
            static
            Func<IServiceProvider, ClientRegistry>
            EoFactory;

        public
            static
            Func<IServiceProvider, DeviceRegistry2>
            IqFactory;

        /// <summary>
        /// Holds the delegate for the type NullArrivalSource, used by the RegisterSingle&lt;NullArrivalSource&gt; entry.
        /// </summary>
        public
            static
            Func<IServiceProvider, NullArrivalSource>
            MwFactory;

        public
            static
            Func<IServiceProvider, ModemService>
            IrFactory;

        public
            static
            Func<IServiceProvider, PluginHostWorker>
            AxFactory;

        public
            static
            Func<IServiceProvider, DeviceCache>
            NjFactory;

        public
            static
            Func<IServiceProvider, DeviceEventDispatcher>
            ChFactory;

        public
            static
            Func<IServiceProvider, PhysicalDeviceEvents>
            HaFactory;

        public
            static
            Func<IServiceProvider, EventPublisher>
            ErFactory;

        public
            static
            Func<IServiceProvider, ConnectionReleaser>
            PnFactory;

        public
            static
            Func<IServiceProvider, DeviceActivationTracker>
            AwFactory;

        public
            static
            Func<IServiceProvider, DeviceStateTracker>
            NgFactory;

        public
            static
            Func<IServiceProvider, ApplicationSettings>
            OsFactory;

        public
            static
            Func<IServiceProvider, IDeviceInfoStore>
            CkFactory;

        public
            static
            Func<IServiceProvider, DeviceStateStore>
            GxFactory;

        public
            static
            Func<IServiceProvider, ClientDeviceRemover>
            KyFactory;

        public
            static
            Func<IServiceProvider, DeviceSelector>
            MvFactory;

        public
            static
            Func<IServiceProvider, IReportSender>
            PbFactory;

        public
            static
            Func<IServiceProvider, IDeviceReporter>
            EuFactory;

        public
            static
            Func<IServiceProvider, ClientMonitor>
            JhFactory;

        public
            static
            Func<IServiceProvider, IDeviceVerificationHandler>
            LcFactory;

        public
            static
            Func<IServiceProvider, IDeviceStateNotifier>
            JeFactory;

        public
            static
            Func<IServiceProvider, IServiceStarter>
            ExFactory;

        public
            static
            Func<IServiceProvider, IJob>
            PqFactory;

        public
            static
            Func<IServiceProvider, IClientFactory>
            AkFactory;

        public
            static
            Func<IServiceProvider, DeviceFactory>
            KuFactory;

        public
            static
            Func<IServiceProvider, IDeviceInfoRequestHandler>
            HmFactory;

        public
            static
            Func<IServiceProvider, DiscoveryListenerBase>
            QfFactory;

        public
            static
            Func<IServiceProvider, IDiscoveryCallback>
            NoFactory;

        public
            static
            Func<IServiceProvider, IDeviceDiscovery>
            JqFactory;

        public
            static
            Func<IServiceProvider, IDeviceImporter>
            LfFactory;

        public
            static
            Func<IServiceProvider, IAccountCodeVerifier>
            FnFactory;

        public
            static
            Func<IServiceProvider, IClientRegistry>
            QaFactory;

        public
            static
            Func<IServiceProvider, IServiceParamsProvider>
            LuFactory;

        public
            static
            Func<IServiceProvider, IDeviceImporter2>
            OaFactory;

        public
            static
            Func<IServiceProvider, IPanelService>
            CnFactory;

        public
            static
            Func<IServiceProvider, IReconnectHandler>
            CtFactory;

        public
            static
            Func<IServiceProvider, IStateChangeHandler>
            FiFactory;

        public
            static
            Func<IServiceProvider, IConnectionReadyHandler>
            CyFactory;

        public
            static
            Func<IServiceProvider, IFullUploadHandler>
            FfFactory;

        public
            static
            Func<IServiceProvider, ICcOperationReceiver>
            QiFactory;

        public
            static
            Func<IServiceProvider, IProcessEventHandler>
            JkFactory;

        public
            static
            Func<IServiceProvider, IResetCodeProvider>
            LxFactory;

        public
            static
            Func<IServiceProvider, ICommandRunner>
            CqFactory;

        /// <summary>
        /// Holds the delegate for ICommandControlStarter, read and filled by the GFactory entry in
        /// the final stage.
        /// </summary>
        public
            static
            Func<IServiceProvider, ICommandControlStarter>
            GFactory;

        public
            static
            Func<IServiceProvider, IDeviceUnselectHandler>
            JnFactory;

        public
            static
            Func<IServiceProvider, IDisconnectHandler>
            FcFactory;

        public
            static
            Func<IServiceProvider, IRequestHandler>
            JtFactory;

        public
            static
            Func<IServiceProvider, IOhRequestSender>
            NxFactory;

        public
            static
            Func<IServiceProvider, IDeviceInfoResolver>
            HjFactory;

        public
            static
            Func<IServiceProvider, IDeviceCloser>
            NsFactory;

        public
            static
            Func<IServiceProvider, IPanelSelector>
            LjFactory;

        public
            static
            Func<IServiceProvider, IDeviceAccessVerifier>
            HgFactory;

        public
            static
            Func<IServiceProvider, IServiceControl>
            QlFactory;
    }
}
