/*
 * Builds the service container: BuildServiceProvider seeds an IocBuilder from the given provider,
 * chains registrations in three stages held in coreBuilder, deviceBuilder and the final chain, and
 * ends with ToServiceProvider. Each entry passes a Func<IServiceProvider, T> that is cached in a
 * static field of DelegateCache and bound to the shared DelegateCache.Instance, so later builds
 * reuse delegates made by the first. Entries differ by call: RegisterSingle, Register,
 * RegisterWeak or RegisterCast. ServiceGuid exposes a Guid parsed lazily from a looked-up string.
 */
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

    /// <summary>
    /// Once this initializer has thrown, the runtime keeps the failure, so each later read of
    /// ServiceGuid throws the same TypeInitializationException instead of parsing again.
    /// </summary>
    private static class ServiceGuidHolder
    {
        /// <summary>
        /// new Guid(string) accepts forms such as 32 hex digits, bare, hyphenated, or in braces or
        /// parentheses. It throws FormatException for any other text and ArgumentNullException for
        /// null.
        /// </summary>
        internal static readonly Guid Value = new Guid(StringLookup.GetString(282946769));
    }

    /// <summary>
    /// The serviceProvider argument is used only as the seed handed to IocBuilder.Create; what the
    /// returned provider resolves comes from the entries chained below.
    /// </summary>
    internal
    static
    IServiceProvider
    BuildServiceProvider(IServiceProvider serviceProvider)
    {
        // Every entry uses one idiom: Field ?? (Field = new
        // Func<...>(DelegateCache.Instance.CreateX)). On the first build
        // ServiceComponentFactoryFactory is null, so the right side creates the delegate, stores
        // it, and the assignment's value goes to RegisterSingle. On a second build the field is
        // non-null and the stored delegate is passed as is. The check and the store are not
        // locked, so concurrent first builds can each create one, and all of them target the same
        // Instance method.
        IIocBuilder coreBuilder = IocBuilder.Create(serviceProvider)
            .RegisterSingle<ServiceComponentFactory>(DelegateCache.ServiceComponentFactoryFactory ?? (DelegateCache.ServiceComponentFactoryFactory = new Func<IServiceProvider, ServiceComponentFactory>(DelegateCache.Instance.CreateServiceComponentFactory)))
            .Register<IUiLanguageSettings>(DelegateCache.UiLanguageSettingsFactory ?? (DelegateCache.UiLanguageSettingsFactory = new Func<IServiceProvider, IUiLanguageSettings>(DelegateCache.Instance.CreateUiLanguageSettings)))
            .Register<ConfigSource>(DelegateCache.ConfigSourceFactory ?? (DelegateCache.ConfigSourceFactory = new Func<IServiceProvider, ConfigSource>(DelegateCache.Instance.CreateConfigSource)))
            .Register<IDebugSettings>(DelegateCache.DebugSettingsFactory ?? (DelegateCache.DebugSettingsFactory = new Func<IServiceProvider, IDebugSettings>(DelegateCache.Instance.CreateDebugSettings)))
            .Register<IActionNotifier>(DelegateCache.ActionNotifierFactory ?? (DelegateCache.ActionNotifierFactory = new Func<IServiceProvider, IActionNotifier>(DelegateCache.Instance.CreateActionNotifier)))
            .Register<TcpServerCollectionBase>(DelegateCache.TcpServerCollectionBaseFactory ?? (DelegateCache.TcpServerCollectionBaseFactory = new Func<IServiceProvider, TcpServerCollectionBase>(DelegateCache.Instance.CreateTcpServerCollection)))
            .Register<OhServerCollectionBase>(DelegateCache.OhServerCollectionBaseFactory ?? (DelegateCache.OhServerCollectionBaseFactory = new Func<IServiceProvider, OhServerCollectionBase>(DelegateCache.Instance.CreateOhServerCollection)))
            .RegisterSingle<ActivityLog>(DelegateCache.ActivityLogFactory ?? (DelegateCache.ActivityLogFactory = new Func<IServiceProvider, ActivityLog>(DelegateCache.Instance.CreateActivityLog)))
            .RegisterSingle<DeviceFinder>(DelegateCache.DeviceFinderFactory ?? (DelegateCache.DeviceFinderFactory = new Func<IServiceProvider, DeviceFinder>(DelegateCache.Instance.CreateDeviceFinder)))
            .RegisterSingle<ServiceSession>(DelegateCache.ServiceSessionFactory ?? (DelegateCache.ServiceSessionFactory = new Func<IServiceProvider, ServiceSession>(DelegateCache.Instance.CreateServiceSession)))
            .RegisterSingle<CommServiceLimits>(DelegateCache.CommServiceLimitsFactory ?? (DelegateCache.CommServiceLimitsFactory = new Func<IServiceProvider, CommServiceLimits>(DelegateCache.Instance.CreateCommServiceLimits)))
            .RegisterSingle<DeviceRegistry>(DelegateCache.DeviceRegistryFactory ?? (DelegateCache.DeviceRegistryFactory = new Func<IServiceProvider, DeviceRegistry>(DelegateCache.Instance.CreateDeviceRegistry)))
            .RegisterSingle<ClientRegistry>(DelegateCache.ClientRegistryFactory ?? (DelegateCache.ClientRegistryFactory = new Func<IServiceProvider, ClientRegistry>(DelegateCache.Instance.CreateClientRegistry)))
            .RegisterSingle<DeviceHandleRegistry>(DelegateCache.DeviceHandleRegistryFactory ?? (DelegateCache.DeviceHandleRegistryFactory = new Func<IServiceProvider, DeviceHandleRegistry>(DelegateCache.Instance.CreateDeviceHandleRegistry)))
            .RegisterSingle<NullArrivalSource>(DelegateCache.NullArrivalSourceFactory ?? (DelegateCache.NullArrivalSourceFactory = new Func<IServiceProvider, NullArrivalSource>(DelegateCache.Instance.CreateNullArrivalSource)))
            .RegisterSingle<ModemService>(DelegateCache.ModemServiceFactory ?? (DelegateCache.ModemServiceFactory = new Func<IServiceProvider, ModemService>(DelegateCache.Instance.CreateModemService)))
            .RegisterSingle<PluginHostWorker>(DelegateCache.PluginHostWorkerFactory ?? (DelegateCache.PluginHostWorkerFactory = new Func<IServiceProvider, PluginHostWorker>(DelegateCache.Instance.CreatePluginHostWorker)))
            .RegisterCast<IModemService, ModemService>()
            .RegisterCast<IConnectionControl, ModemService>()
            .RegisterSingle<DeviceCache>(DelegateCache.DeviceCacheFactory ?? (DelegateCache.DeviceCacheFactory = new Func<IServiceProvider, DeviceCache>(DelegateCache.Instance.CreateDeviceCache)))
            .RegisterWeak<DeviceEventDispatcher>(DelegateCache.DeviceEventDispatcherFactory ?? (DelegateCache.DeviceEventDispatcherFactory = new Func<IServiceProvider, DeviceEventDispatcher>(DelegateCache.Instance.CreateDeviceEventDispatcher)))
            .RegisterWeak<PhysicalDeviceEvents>(DelegateCache.PhysicalDeviceEventsFactory ?? (DelegateCache.PhysicalDeviceEventsFactory = new Func<IServiceProvider, PhysicalDeviceEvents>(DelegateCache.Instance.CreatePhysicalDeviceEvents)))
            .RegisterWeak<EventPublisher>(DelegateCache.EventPublisherFactory ?? (DelegateCache.EventPublisherFactory = new Func<IServiceProvider, EventPublisher>(DelegateCache.Instance.CreateEventPublisher)))
            .RegisterWeak<ConnectionReleaser>(DelegateCache.ConnectionReleaserFactory ?? (DelegateCache.ConnectionReleaserFactory = new Func<IServiceProvider, ConnectionReleaser>(DelegateCache.Instance.CreateConnectionReleaser)));

        // Continues the one fluent chain from the builder that the last first-stage call returned.
        // Splitting it into variables leaves the registration order as written.
        IIocBuilder deviceBuilder = coreBuilder
            .RegisterWeak<DeviceActivationTracker>(DelegateCache.DeviceActivationTrackerFactory ?? (DelegateCache.DeviceActivationTrackerFactory = new Func<IServiceProvider, DeviceActivationTracker>(DelegateCache.Instance.CreateDeviceActivationTracker)))
            .RegisterWeak<DeviceStateTracker>(DelegateCache.DeviceStateTrackerFactory ?? (DelegateCache.DeviceStateTrackerFactory = new Func<IServiceProvider, DeviceStateTracker>(DelegateCache.Instance.CreateDeviceStateTracker)))
            .Register<ApplicationSettings>(DelegateCache.ApplicationSettingsFactory ?? (DelegateCache.ApplicationSettingsFactory = new Func<IServiceProvider, ApplicationSettings>(DelegateCache.Instance.CreateApplicationSettings)))
            .Register<IDeviceInfoStore>(DelegateCache.DeviceInfoStoreFactory ?? (DelegateCache.DeviceInfoStoreFactory = new Func<IServiceProvider, IDeviceInfoStore>(DelegateCache.Instance.CreateDeviceInfoStore)))
            .Register<DeviceStateStore>(DelegateCache.DeviceStateStoreFactory ?? (DelegateCache.DeviceStateStoreFactory = new Func<IServiceProvider, DeviceStateStore>(DelegateCache.Instance.CreateDeviceStateStore)))
            .Register<DeviceInfoSender>(DelegateCache.DeviceInfoSenderFactory ?? (DelegateCache.DeviceInfoSenderFactory = new Func<IServiceProvider, DeviceInfoSender>(DelegateCache.Instance.CreateDeviceInfoSender)))
            .Register<DeviceSelector>(DelegateCache.DeviceSelectorFactory ?? (DelegateCache.DeviceSelectorFactory = new Func<IServiceProvider, DeviceSelector>(DelegateCache.Instance.CreateDeviceSelector)))
            .Register<IReportSender>(DelegateCache.ReportSenderFactory ?? (DelegateCache.ReportSenderFactory = new Func<IServiceProvider, IReportSender>(DelegateCache.Instance.CreateReportSender)))
            .Register<IDeviceReporter>(DelegateCache.DeviceReporterFactory ?? (DelegateCache.DeviceReporterFactory = new Func<IServiceProvider, IDeviceReporter>(DelegateCache.Instance.CreateDeviceReporter)))
            .RegisterWeak<ClientMonitor>(DelegateCache.ClientMonitorFactory ?? (DelegateCache.ClientMonitorFactory = new Func<IServiceProvider, ClientMonitor>(DelegateCache.Instance.CreateClientMonitor)))
            .RegisterWeak<IDeviceVerificationHandler>(DelegateCache.DeviceVerificationHandlerFactory ?? (DelegateCache.DeviceVerificationHandlerFactory = new Func<IServiceProvider, IDeviceVerificationHandler>(DelegateCache.Instance.CreateDeviceVerificationHandler)))
            .RegisterWeak<IDeviceStateNotifier>(DelegateCache.DeviceStateNotifierFactory ?? (DelegateCache.DeviceStateNotifierFactory = new Func<IServiceProvider, IDeviceStateNotifier>(DelegateCache.Instance.CreateDeviceStateNotifier)))
            .Register<IServiceStarter>(DelegateCache.ServiceStarterFactory ?? (DelegateCache.ServiceStarterFactory = new Func<IServiceProvider, IServiceStarter>(DelegateCache.Instance.CreateServiceStarter)))
            .Register<IJob>(DelegateCache.JobFactory ?? (DelegateCache.JobFactory = new Func<IServiceProvider, IJob>(DelegateCache.Instance.CreateJob)))
            .Register<IClientFactory>(DelegateCache.ClientFactoryFactory ?? (DelegateCache.ClientFactoryFactory = new Func<IServiceProvider, IClientFactory>(DelegateCache.Instance.CreateClientFactory)))
            .RegisterWeak<DeviceFactory>(DelegateCache.DeviceFactoryFactory ?? (DelegateCache.DeviceFactoryFactory = new Func<IServiceProvider, DeviceFactory>(DelegateCache.Instance.CreateDeviceFactory)))
            .Register<IDeviceInfoRequestHandler>(DelegateCache.DeviceInfoRequestHandlerFactory ?? (DelegateCache.DeviceInfoRequestHandlerFactory = new Func<IServiceProvider, IDeviceInfoRequestHandler>(DelegateCache.Instance.CreateDeviceInfoRequestHandler)))
            .Register<DiscoveryListenerBase>(DelegateCache.DiscoveryListenerBaseFactory ?? (DelegateCache.DiscoveryListenerBaseFactory = new Func<IServiceProvider, DiscoveryListenerBase>(DelegateCache.Instance.CreateDiscoveryListener)))
            .Register<IDiscoveryCallback>(DelegateCache.DiscoveryCallbackFactory ?? (DelegateCache.DiscoveryCallbackFactory = new Func<IServiceProvider, IDiscoveryCallback>(DelegateCache.Instance.CreateDiscoveryCallback)))
            .Register<IDeviceDiscovery>(DelegateCache.DeviceDiscoveryFactory ?? (DelegateCache.DeviceDiscoveryFactory = new Func<IServiceProvider, IDeviceDiscovery>(DelegateCache.Instance.CreateDeviceDiscovery)))
            .Register<IDeviceImporter>(DelegateCache.DeviceImporterFactory ?? (DelegateCache.DeviceImporterFactory = new Func<IServiceProvider, IDeviceImporter>(DelegateCache.Instance.CreateDeviceImporter)))
            .Register<IAccountCodeVerifier>(DelegateCache.AccountCodeVerifierFactory ?? (DelegateCache.AccountCodeVerifierFactory = new Func<IServiceProvider, IAccountCodeVerifier>(DelegateCache.Instance.CreateAccountCodeVerifier)));

        // The last stage is all plain Register entries and ends with ToServiceProvider, whose
        // result is returned. A new type needs an entry here and a matching static field in
        // DelegateCache, with both sides of the ?? naming that same field.
        return deviceBuilder
            .Register<IClientRegistry>(DelegateCache.IClientRegistryFactory ?? (DelegateCache.IClientRegistryFactory = new Func<IServiceProvider, IClientRegistry>(DelegateCache.Instance.CreateClientRegistryApi)))
            .Register<IServiceParamsProvider>(DelegateCache.ServiceParamsProviderFactory ?? (DelegateCache.ServiceParamsProviderFactory = new Func<IServiceProvider, IServiceParamsProvider>(DelegateCache.Instance.CreateServiceParamsProvider)))
            .Register<IImportDeviceHandler>(DelegateCache.ImportDeviceHandlerFactory ?? (DelegateCache.ImportDeviceHandlerFactory = new Func<IServiceProvider, IImportDeviceHandler>(DelegateCache.Instance.CreateImportDeviceHandler)))
            .Register<IPanelService>(DelegateCache.PanelServiceFactory ?? (DelegateCache.PanelServiceFactory = new Func<IServiceProvider, IPanelService>(DelegateCache.Instance.CreatePanelService)))
            .Register<IReconnectHandler>(DelegateCache.ReconnectHandlerFactory ?? (DelegateCache.ReconnectHandlerFactory = new Func<IServiceProvider, IReconnectHandler>(DelegateCache.Instance.CreateReconnectHandler)))
            .Register<IStateChangeHandler>(DelegateCache.StateChangeHandlerFactory ?? (DelegateCache.StateChangeHandlerFactory = new Func<IServiceProvider, IStateChangeHandler>(DelegateCache.Instance.CreateStateChangeHandler)))
            .Register<IConnectionReadyHandler>(DelegateCache.ConnectionReadyHandlerFactory ?? (DelegateCache.ConnectionReadyHandlerFactory = new Func<IServiceProvider, IConnectionReadyHandler>(DelegateCache.Instance.CreateConnectionReadyHandler)))
            .Register<IFullUploadHandler>(DelegateCache.FullUploadHandlerFactory ?? (DelegateCache.FullUploadHandlerFactory = new Func<IServiceProvider, IFullUploadHandler>(DelegateCache.Instance.CreateFullUploadHandler)))
            .Register<ICcOperationReceiver>(DelegateCache.CcOperationReceiverFactory ?? (DelegateCache.CcOperationReceiverFactory = new Func<IServiceProvider, ICcOperationReceiver>(DelegateCache.Instance.CreateCcOperationReceiver)))
            .Register<IProcessEventHandler>(DelegateCache.ProcessEventHandlerFactory ?? (DelegateCache.ProcessEventHandlerFactory = new Func<IServiceProvider, IProcessEventHandler>(DelegateCache.Instance.CreateProcessEventHandler)))
            .Register<IResetCodeProvider>(DelegateCache.ResetCodeProviderFactory ?? (DelegateCache.ResetCodeProviderFactory = new Func<IServiceProvider, IResetCodeProvider>(DelegateCache.Instance.CreateResetCodeProvider)))
            .Register<ICommandRunner>(DelegateCache.CommandRunnerFactory ?? (DelegateCache.CommandRunnerFactory = new Func<IServiceProvider, ICommandRunner>(DelegateCache.Instance.CreateCommandRunner)))
            .Register<ICommandControlStarter>(DelegateCache.CommandControlStarterFactory ?? (DelegateCache.CommandControlStarterFactory = new Func<IServiceProvider, ICommandControlStarter>(DelegateCache.Instance.CreateCommandControlStarter)))
            .Register<IDeviceUnselectHandler>(DelegateCache.DeviceUnselectHandlerFactory ?? (DelegateCache.DeviceUnselectHandlerFactory = new Func<IServiceProvider, IDeviceUnselectHandler>(DelegateCache.Instance.CreateDeviceUnselectHandler)))
            .Register<IDisconnectHandler>(DelegateCache.DisconnectHandlerFactory ?? (DelegateCache.DisconnectHandlerFactory = new Func<IServiceProvider, IDisconnectHandler>(DelegateCache.Instance.CreateDisconnectHandler)))
            .Register<IRequestHandler>(DelegateCache.RequestHandlerFactory ?? (DelegateCache.RequestHandlerFactory = new Func<IServiceProvider, IRequestHandler>(DelegateCache.Instance.CreateRequestHandler)))
            .Register<IOhRequestSender>(DelegateCache.OhRequestSenderFactory ?? (DelegateCache.OhRequestSenderFactory = new Func<IServiceProvider, IOhRequestSender>(DelegateCache.Instance.CreateOhRequestSender)))
            .Register<IDeviceInfoResolver>(DelegateCache.DeviceInfoResolverFactory ?? (DelegateCache.DeviceInfoResolverFactory = new Func<IServiceProvider, IDeviceInfoResolver>(DelegateCache.Instance.CreateDeviceInfoResolver)))
            .Register<IDeviceCloser>(DelegateCache.DeviceCloserFactory ?? (DelegateCache.DeviceCloserFactory = new Func<IServiceProvider, IDeviceCloser>(DelegateCache.Instance.CreateDeviceCloser)))
            .Register<IPanelSelector>(DelegateCache.PanelSelectorFactory ?? (DelegateCache.PanelSelectorFactory = new Func<IServiceProvider, IPanelSelector>(DelegateCache.Instance.CreatePanelSelector)))
            .Register<IDeviceAccessVerifier>(DelegateCache.DeviceAccessVerifierFactory ?? (DelegateCache.DeviceAccessVerifierFactory = new Func<IServiceProvider, IDeviceAccessVerifier>(DelegateCache.Instance.CreateDeviceAccessVerifier)))
            .Register<IServiceControl>(DelegateCache.ServiceControlFactory ?? (DelegateCache.ServiceControlFactory = new Func<IServiceProvider, IServiceControl>(DelegateCache.Instance.CreateServiceControl)))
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
        /// Every cached delegate targets a method on this one object, which DelegateCache's static
        /// field initializer creates.
        /// </summary>
        public
            static
            readonly
            DelegateCache
            Instance = new DelegateCache();

        /// <summary>
        /// Backs the first entry, RegisterSingle&lt;ServiceComponentFactory&gt;. Like each field
        /// here, it is both the ?? operand and the assignment target in its entry, so a rename must
        /// change both.
        /// </summary>
        public
            static
            Func<IServiceProvider, ServiceComponentFactory>
            ServiceComponentFactoryFactory;

        /// <summary>
        /// Read by Register&lt;IUiLanguageSettings&gt;; the cached delegate points to
        /// Instance.CreateUiLanguageSettings.
        /// </summary>
        public
            static
            Func<IServiceProvider, IUiLanguageSettings>
            UiLanguageSettingsFactory;

        public
            static
            Func<IServiceProvider, ConfigSource>
            ConfigSourceFactory;

        public
            static
            Func<IServiceProvider, IDebugSettings>
            DebugSettingsFactory;

        public
            static
            Func<IServiceProvider, IActionNotifier>
            ActionNotifierFactory;

        /// <summary>
        /// Named after TcpServerCollectionBase, the registered type, while its delegate targets
        /// CreateTcpServerCollection; the entry uses Register, not RegisterSingle.
        /// </summary>
        public
            static
            Func<IServiceProvider, TcpServerCollectionBase>
            TcpServerCollectionBaseFactory;

        /// <summary>
        /// Pairs OhServerCollectionBase with CreateOhServerCollection in the same way as the Tcp
        /// field above, also through Register.
        /// </summary>
        public
            static
            Func<IServiceProvider, OhServerCollectionBase>
            OhServerCollectionBaseFactory;

        /// <summary>
        /// Opens the first stage's RegisterSingle run, which goes on through DeviceHandleRegistry,
        /// NullArrivalSource, ModemService and PluginHostWorker.
        /// </summary>
        public
            static
            Func<IServiceProvider, ActivityLog>
            ActivityLogFactory;

        public
            static
            Func<IServiceProvider, DeviceFinder>
            DeviceFinderFactory;

        public
            static
            Func<IServiceProvider, ServiceSession>
            ServiceSessionFactory;

        /// <summary>
        /// Backs RegisterSingle&lt;CommServiceLimits&gt;, with the delegate bound to
        /// Instance.CreateCommServiceLimits.
        /// </summary>
        public
            static
            Func<IServiceProvider, CommServiceLimits>
            CommServiceLimitsFactory;

        public
            static
            Func<IServiceProvider, DeviceRegistry>
            DeviceRegistryFactory;

        /// <summary>
        /// Backs RegisterSingle&lt;ClientRegistry&gt; through CreateClientRegistry. It is kept
        /// apart from IClientRegistryFactory, which backs Register&lt;IClientRegistry&gt; through
        /// CreateClientRegistryApi.
        /// </summary>
        public
            static
            Func<IServiceProvider, ClientRegistry>
            ClientRegistryFactory;

        public
            static
            Func<IServiceProvider, DeviceHandleRegistry>
            DeviceHandleRegistryFactory;

        /// <summary>
        /// Holds the delegate for the type NullArrivalSource, used by the RegisterSingle&lt;NullArrivalSource&gt; entry.
        /// </summary>
        public
            static
            Func<IServiceProvider, NullArrivalSource>
            NullArrivalSourceFactory;

        /// <summary>
        /// The only delegate given for ModemService. The RegisterCast&lt;IModemService,
        /// ModemService&gt; and RegisterCast&lt;IConnectionControl, ModemService&gt; entries that
        /// follow pass no delegate and use no DelegateCache field.
        /// </summary>
        public
            static
            Func<IServiceProvider, ModemService>
            ModemServiceFactory;

        /// <summary>
        /// PluginHostWorker is the last RegisterSingle before the two RegisterCast entries.
        /// </summary>
        public
            static
            Func<IServiceProvider, PluginHostWorker>
            PluginHostWorkerFactory;

        /// <summary>
        /// DeviceCache comes after the RegisterCast entries and is the last RegisterSingle anywhere
        /// in the chain.
        /// </summary>
        public
            static
            Func<IServiceProvider, DeviceCache>
            DeviceCacheFactory;

        /// <summary>
        /// Begins the RegisterWeak run that closes the first stage: DeviceEventDispatcher,
        /// PhysicalDeviceEvents, EventPublisher and ConnectionReleaser.
        /// </summary>
        public
            static
            Func<IServiceProvider, DeviceEventDispatcher>
            DeviceEventDispatcherFactory;

        public
            static
            Func<IServiceProvider, PhysicalDeviceEvents>
            PhysicalDeviceEventsFactory;

        public
            static
            Func<IServiceProvider, EventPublisher>
            EventPublisherFactory;

        /// <summary>
        /// ConnectionReleaser's entry is the last of the first stage, so the builder it returns
        /// becomes coreBuilder.
        /// </summary>
        public
            static
            Func<IServiceProvider, ConnectionReleaser>
            ConnectionReleaserFactory;

        /// <summary>
        /// Backs the first entry of the second stage, chained onto coreBuilder with RegisterWeak,
        /// as is DeviceStateTracker next.
        /// </summary>
        public
            static
            Func<IServiceProvider, DeviceActivationTracker>
            DeviceActivationTrackerFactory;

        public
            static
            Func<IServiceProvider, DeviceStateTracker>
            DeviceStateTrackerFactory;

        /// <summary>
        /// ApplicationSettings uses plain Register, as do most second-stage entries. The
        /// RegisterWeak ones there are the two trackers, ClientMonitor, IDeviceVerificationHandler,
        /// IDeviceStateNotifier and DeviceFactory.
        /// </summary>
        public
            static
            Func<IServiceProvider, ApplicationSettings>
            ApplicationSettingsFactory;

        /// <summary>
        /// The field name drops the interface's leading I: DeviceInfoStoreFactory holds the
        /// delegate for IDeviceInfoStore, and CreateDeviceInfoStore is its target.
        /// </summary>
        public
            static
            Func<IServiceProvider, IDeviceInfoStore>
            DeviceInfoStoreFactory;

        public
            static
            Func<IServiceProvider, DeviceStateStore>
            DeviceStateStoreFactory;

        public
            static
            Func<IServiceProvider, DeviceInfoSender>
            DeviceInfoSenderFactory;

        public
            static
            Func<IServiceProvider, DeviceSelector>
            DeviceSelectorFactory;

        public
            static
            Func<IServiceProvider, IReportSender>
            ReportSenderFactory;

        public
            static
            Func<IServiceProvider, IDeviceReporter>
            DeviceReporterFactory;

        /// <summary>
        /// Backs RegisterWeak&lt;ClientMonitor&gt;, which sits between the Register entry for
        /// IDeviceReporter and the weak IDeviceVerificationHandler entry.
        /// </summary>
        public
            static
            Func<IServiceProvider, ClientMonitor>
            ClientMonitorFactory;

        public
            static
            Func<IServiceProvider, IDeviceVerificationHandler>
            DeviceVerificationHandlerFactory;

        /// <summary>
        /// IDeviceStateNotifier is registered with RegisterWeak, and its target is
        /// CreateDeviceStateNotifier.
        /// </summary>
        public
            static
            Func<IServiceProvider, IDeviceStateNotifier>
            DeviceStateNotifierFactory;

        public
            static
            Func<IServiceProvider, IServiceStarter>
            ServiceStarterFactory;

        /// <summary>
        /// Backs Register&lt;IJob&gt;, with the delegate Instance.CreateJob.
        /// </summary>
        public
            static
            Func<IServiceProvider, IJob>
            JobFactory;

        /// <summary>
        /// The doubled word comes from appending Factory to the type name, the same rule the other
        /// fields follow. This field caches the delegate for IClientFactory.
        /// </summary>
        public
            static
            Func<IServiceProvider, IClientFactory>
            ClientFactoryFactory;

        /// <summary>
        /// Named by the same rule, it backs RegisterWeak&lt;DeviceFactory&gt;, the last
        /// RegisterWeak in the chain.
        /// </summary>
        public
            static
            Func<IServiceProvider, DeviceFactory>
            DeviceFactoryFactory;

        public
            static
            Func<IServiceProvider, IDeviceInfoRequestHandler>
            DeviceInfoRequestHandlerFactory;

        /// <summary>
        /// Named for DiscoveryListenerBase, the registered type, while its delegate targets
        /// CreateDiscoveryListener.
        /// </summary>
        public
            static
            Func<IServiceProvider, DiscoveryListenerBase>
            DiscoveryListenerBaseFactory;

        public
            static
            Func<IServiceProvider, IDiscoveryCallback>
            DiscoveryCallbackFactory;

        public
            static
            Func<IServiceProvider, IDeviceDiscovery>
            DeviceDiscoveryFactory;

        public
            static
            Func<IServiceProvider, IDeviceImporter>
            DeviceImporterFactory;

        /// <summary>
        /// AccountCodeVerifier's entry ends the second stage, so the builder it returns becomes
        /// deviceBuilder.
        /// </summary>
        public
            static
            Func<IServiceProvider, IAccountCodeVerifier>
            AccountCodeVerifierFactory;

        public
            static
            Func<IServiceProvider, IClientRegistry>
            IClientRegistryFactory;

        /// <summary>
        /// This entry and every other final-stage entry use plain Register; none of them is single,
        /// weak or cast.
        /// </summary>
        public
            static
            Func<IServiceProvider, IServiceParamsProvider>
            ServiceParamsProviderFactory;

        public
            static
            Func<IServiceProvider, IImportDeviceHandler>
            ImportDeviceHandlerFactory;

        public
            static
            Func<IServiceProvider, IPanelService>
            PanelServiceFactory;

        public
            static
            Func<IServiceProvider, IReconnectHandler>
            ReconnectHandlerFactory;

        public
            static
            Func<IServiceProvider, IStateChangeHandler>
            StateChangeHandlerFactory;

        public
            static
            Func<IServiceProvider, IConnectionReadyHandler>
            ConnectionReadyHandlerFactory;

        /// <summary>
        /// Backs Register&lt;IFullUploadHandler&gt;, with Instance.CreateFullUploadHandler as the
        /// cached target.
        /// </summary>
        public
            static
            Func<IServiceProvider, IFullUploadHandler>
            FullUploadHandlerFactory;

        public
            static
            Func<IServiceProvider, ICcOperationReceiver>
            CcOperationReceiverFactory;

        public
            static
            Func<IServiceProvider, IProcessEventHandler>
            ProcessEventHandlerFactory;

        public
            static
            Func<IServiceProvider, IResetCodeProvider>
            ResetCodeProviderFactory;

        /// <summary>
        /// Backs Register&lt;ICommandRunner&gt;, the entry just before the
        /// CommandControlStarterFactory entry.
        /// </summary>
        public
            static
            Func<IServiceProvider, ICommandRunner>
            CommandRunnerFactory;

        /// <summary>
        /// Holds the delegate for ICommandControlStarter, read and filled by the CommandControlStarterFactory entry in
        /// the final stage.
        /// </summary>
        public
            static
            Func<IServiceProvider, ICommandControlStarter>
            CommandControlStarterFactory;

        public
            static
            Func<IServiceProvider, IDeviceUnselectHandler>
            DeviceUnselectHandlerFactory;

        public
            static
            Func<IServiceProvider, IDisconnectHandler>
            DisconnectHandlerFactory;

        public
            static
            Func<IServiceProvider, IRequestHandler>
            RequestHandlerFactory;

        /// <summary>
        /// Backs Register&lt;IOhRequestSender&gt;, with the delegate bound to
        /// Instance.CreateOhRequestSender.
        /// </summary>
        public
            static
            Func<IServiceProvider, IOhRequestSender>
            OhRequestSenderFactory;

        public
            static
            Func<IServiceProvider, IDeviceInfoResolver>
            DeviceInfoResolverFactory;

        public
            static
            Func<IServiceProvider, IDeviceCloser>
            DeviceCloserFactory;

        public
            static
            Func<IServiceProvider, IPanelSelector>
            PanelSelectorFactory;

        /// <summary>
        /// Backs Register&lt;IDeviceAccessVerifier&gt;, the second-to-last entry of the chain.
        /// </summary>
        public
            static
            Func<IServiceProvider, IDeviceAccessVerifier>
            DeviceAccessVerifierFactory;

        /// <summary>
        /// Register&lt;IServiceControl&gt; is the final entry before ToServiceProvider builds the
        /// returned provider.
        /// </summary>
        public
            static
            Func<IServiceProvider, IServiceControl>
            ServiceControlFactory;
    }
}
