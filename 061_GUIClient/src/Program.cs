/*
 * Starts the Windows Forms GUI client: Main builds a service provider from an IocBuilder, resolves
 * the IGuiClientApp and passes the provider to its Main. Register sets up the services in one
 * fluent chain on the builder. Most entries are factory lambdas that take their constructor
 * arguments from the provider through sp.Resolve. ResolveCommandArgs picks one of two command-line
 * argument implementations from the application type value. UpdateCommonUser handles a common-user
 * property change by looking up the device's panel and handing the change to a CommonUserService
 * tied to that panel's customer.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using GUIClient.CommonUsers;
using GUIClient.Services;
using RalroLin;
using ZalvaRel.IoC;
using RalroLin.Api;
using UdPluginApi.Utilities;
using UdPluginApi.Utilities.CommonUsers;
using GUIClient.Api;
using GUIClient.Query;
using GUIClient.SmartNotifications;
using ConfigurationConfig;
using ConfigurationConfig.Api;
using ConfigurationConfig.Customers;
using LicensingModels;

namespace GUIClient
{
    static partial class Program
    {
        /// <summary>
        /// Main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main()
        {
            // Bootstrap has to finish before anything is resolved, because the app object comes
            // from the provider it returns. The same provider is then passed to app.Main, so the
            // application can resolve further services itself instead of building them.
            var serviceProvider = Bootstrap();
            var app = serviceProvider.Resolve<IGuiClientApp>();
            app.Main(serviceProvider);
        }

        /// <summary>
        /// Fixed identifier that Register passes to RegisterAppTools together with the GuiClient
        /// app type and normal session logging. Because it is static readonly, every call to
        /// Register uses the same value.
        /// </summary>
        internal static readonly Guid ApplicationPlugin = new Guid("afff4abe-bc41-43f8-bd27-60bbd039f467");

        /// <summary>
        /// Normal startup runs Register on a brand-new builder and adds nothing after it. A caller
        /// that wants different services can call Register on its own builder and register more on
        /// top.
        /// </summary>
        static IServiceProvider Bootstrap()
        {
            return Register(IocBuilder.Create()).ToServiceProvider();
        }

        /// <summary>
        /// The application's services; later registrations on the same builder replace these.
        /// </summary>
        internal static IIocBuilder Register(IIocBuilder builder)
        {
            // GuiClientApp is registered once as a concrete type and then also exposed as
            // IGuiClientApp and IWorkingMainForm, which ApplicationQuery takes as its
            // workingMainForm. UserSettingsManager is exposed the same way as IUserSettingsManager
            // and IUserSettings. PanelExplorer is exposed as IPanelExplorer and
            // ISmartMessageReader. Each factory gets the provider as sp and pulls its dependencies
            // from it by interface. For example, WaitMode, StatusFileMaker, LoginOperator,
            // ProgramBatch and PanelExplorer all take ICommandLineArgs, which ResolveCommandArgs
            // below chooses.
            return builder
                .RegisterSingle(sp => new GuiClientApp())
                .RegisterCast<IGuiClientApp, GuiClientApp>()
                .RegisterCast<IWorkingMainForm, GuiClientApp>()
                .RegisterAppTools(DefaultAppType.GuiClient, SessionType.NormalLogging, ApplicationPlugin)
                .RegisterConfigurationConfig()
                .RegisterSingle<IApplicationTypeId>(sp => new ApplicationTypeId(sp.Resolve<UdPluginApi.Framework.IUdDbConnectionFactory>()))
                .RegisterSingle(sp => new UserSettingsManager(
                    failureLog: sp.Resolve<IUdFailureLog>(),
                    settingsLocations: sp.Resolve<ISettingsLocations>()))
                .RegisterCast<IUserSettingsManager, UserSettingsManager>()
                .RegisterCast<IUserSettings, UserSettingsManager>()
                .RegisterSingle<IServiceSettings>(sp => new ServiceSettingsManager(
                    failureLog: sp.Resolve<IUdFailureLog>(),
                    settingsLocations: sp.Resolve<ISettingsLocations>(),
                    plugins: sp.Resolve<IRunningPlugins>()))

                .Register<CommandLineArgsMultiuser>(sp => new CommandLineArgsMultiuser(sp.Resolve<IAppLog>(), Environment.GetCommandLineArgs()))
                .Register<CommandLineArgsFake>(sp => new CommandLineArgsFake())
                .RegisterSingle<ICommandLineArgs>(ResolveCommandArgs)

                .Register<IWaitMode>(sp=> new WaitMode(
                        log: sp.Resolve<IAppLog>(),
                        appDbFactory: sp.Resolve<UdPluginApi.Framework.IUdDbConnectionFactory>(), 
                        args: sp.Resolve<ICommandLineArgs>()))
                .RegisterSingle<IStatusFileMaker>(sp => new StatusFileMaker(
                                args: sp.Resolve<ICommandLineArgs>()))
                .Register<IApplicationQuery>(sp => new ApplicationQuery(
                                plugins: sp.Resolve<IRunningPlugins>(),
                                appDbFactory: sp.Resolve<UdPluginApi.Framework.IUdDbConnectionFactory>(),
                                workingMainForm: sp.Resolve<IWorkingMainForm>()))
                .Register<ICommonUserUpdate>(sp => new UpdateCommonUser(
                                applicationTypeId: sp.Resolve<IApplicationTypeId>(),
                                appDbFactory: sp.Resolve<UdPluginApi.Framework.IUdDbConnectionFactory>(),
                                contextFactory: sp.Resolve<IContextFactory>(),
                                plugins: sp.Resolve<IRunningPlugins>(),
                                appSession: sp.Resolve<IApplicationSession>(),
                                failureLog: sp.Resolve<IUdFailureLog>(),
                                authorizationManager: sp.Resolve<IAuthorizationManager>(),
                                environmentInfo: sp.Resolve<UdPluginApi.Framework.IUdEnvironmentInfo>(),
                                log: sp.Resolve<ILog>()))

                .Register<IHelpFile>(sp => new HelpFile())

                .Register<ICommServiceFactory>(sp => new CommServiceFactory(
                    failureLog: sp.Resolve<IUdFailureLog>(),
                    userSettings: sp.Resolve<IUserSettings>()))

                .Register<ICultureInitializer>(sp => new CultureInitializer(
                    failureLog: sp.Resolve<IUdFailureLog>(),
                    supportedUILanguages: sp.Resolve<ISupportedUILanguages>(),
                    log: sp.Resolve<IAppLog>(),
                    userSettings: sp.Resolve<IUserSettings>()))

                .Register<ILoginOperator>(sp => new LoginOperator(
                    authorizationManager: sp.Resolve<IAuthorizationManager>(),
                    appType: sp.Resolve<IAppType>(),
                    appDbFactory: sp.Resolve<UdPluginApi.Framework.IUdDbConnectionFactory>(),
                    cmdArgs: sp.Resolve<ICommandLineArgs>()))

                .RegisterWeak<IModelLimits>(ResolveLicenseLimits)

                .RegisterWeak<IApplicationSettings>(sp => new ApplicationSettings(
                    appDbFactory: sp.Resolve<UdPluginApi.Framework.IUdDbConnectionFactory>()))

                .RegisterWeak<IApplicationIdleService>(sp => new ApplicationIdleService(
                    applicationSettings: sp.Resolve<IApplicationSettings>()))
                .RegisterCast<IIdleDetector, IApplicationIdleService>()

                .Register<IAnonymizer>(sp => new Anonymizer(
                    plugins: sp.Resolve<IRunningPlugins>(),
                    failureLog: sp.Resolve<IUdFailureLog>(),
                    applicationSettings: sp.Resolve<IApplicationSettings>()))

                .Register<ISmartNotificationEngine>(sp => new SmartNotificationEngine(
                    settings: sp.Resolve<IUserSettings>(),
                    dbFactory: sp.Resolve<UdPluginApi.Framework.IUdDbConnectionFactory>(),
                    plugins: sp.Resolve<IRunningPlugins>(),
                    appType: sp.Resolve<IAppType>(),
                    env: sp.Resolve<UdPluginApi.Framework.IUdEnvironmentInfo>()))

                .Register<IProgramBatch>(sp => new ProgramBatch(
                    appDbFactory: sp.Resolve<UdPluginApi.Framework.IUdDbConnectionFactory>(),
                    contextFactory: sp.Resolve<IContextFactory>(),
                    plugins: sp.Resolve<IRunningPlugins>(),
                    failureLog: sp.Resolve<IUdFailureLog>(),
                    authorizationManager: sp.Resolve<IAuthorizationManager>(),
                    enviromentInfo: sp.Resolve<UdPluginApi.Framework.IUdEnvironmentInfo>(),
                    log: sp.Resolve<ILog>(),
                    args: sp.Resolve<ICommandLineArgs>(),
                    statusFileMaker: sp.Resolve<IStatusFileMaker>()))

                .RegisterSingle<PanelExplorer>(sp=> new PanelExplorer(
                            traceFactory: sp.Resolve<UdPluginApi.Utilities.Dbg.ITraceFactory>(),
                            commServiceFactory: sp.Resolve<ICommServiceFactory>(),
                            userSettings: sp.Resolve<IUserSettings>(),
                            serviceSettings: sp.Resolve<IServiceSettings>(),
                            helpFile: sp.Resolve<IHelpFile>(),
                            customerSitePresenter: sp.Resolve<ICustomerSitePresenter>(),
                            appEnvironment: sp.Resolve<IApplicationEnvironmentInfo>(),
                            contextFactory: sp.Resolve<IContextFactory>(),
                            plugins: sp.Resolve<IRunningPlugins>(),
                            appSession: sp.Resolve<IApplicationSession>(),
                            deviceLocker: sp.Resolve<IDeviceLocker>(),
                            appDbFactory: sp.Resolve<UdPluginApi.Framework.IUdDbConnectionFactory>(),
                            failureLog: sp.Resolve<IUdFailureLog>(),
                            authorizationManager: sp.Resolve<IAuthorizationManager>(),
                            environmentInfo: sp.Resolve<UdPluginApi.Framework.IUdEnvironmentInfo>(),
                            appType: sp.Resolve<IAppType>(),
                            settingsLocations:sp.Resolve<ISettingsLocations>(),
                            activityLogger: sp.Resolve<IActivityLogger>(),
                            authorizationHelper: sp.Resolve<UdPluginApi.Framework.IUdAuthorizationParametersHelper>(),
                            commandLineArgs: sp.Resolve<ICommandLineArgs>(),
                            supportedUILanguages: sp.Resolve<ISupportedUILanguages>(),
                            appLog: sp.Resolve<IAppLog>(),
                            pluginComponents: sp.Resolve<IPluginComponents>(),
                            udQuery: sp.Resolve<IUdQuery>(),
                            authorizationTimerFactory: sp.Resolve<IAuthorizationTimerFactory>(),
                            applicationTypeId: sp.Resolve<IApplicationTypeId>(),
                            licenseLimits: sp.Resolve<IModelLimits>(),
                            waitMode: sp.Resolve<IWaitMode>(),
                            statusFileMaker: sp.Resolve<IStatusFileMaker>(),
                            idleDetector: sp.Resolve<IIdleDetector>(),
                            applicationSettings: sp.Resolve<IApplicationSettings>()))
                .RegisterCast<IPanelExplorer, PanelExplorer>()
                .RegisterCast<ISmartMessageReader, PanelExplorer>();
        }

        /// <summary>
        /// Picks the ICommandLineArgs implementation from the string in IAppType.Value. The value
        /// must match exactly: "2" or "3" selects CommandLineArgsMultiuser, which is built from the
        /// process's Environment.GetCommandLineArgs and the app log. Every other value, including
        /// null, an empty string or " 2" with a space, falls to default and gets
        /// CommandLineArgsFake. So a Value of "3" leads to the real arguments, while "1" leads to
        /// the fake ones.
        /// </summary>
        static ICommandLineArgs ResolveCommandArgs(IServiceProvider sp)
        {
            var v = sp.Resolve<IAppType>().Value;
            switch (v)
            {
                case "2":
                case "3":
                    // Both concrete types are registered by class in Register, so they are
                    // resolved here through the provider rather than constructed directly.
                    return sp.Resolve<CommandLineArgsMultiuser>();
                default:
                    return sp.Resolve<CommandLineArgsFake>();
            }
        }
    }

    /// <summary>
    /// Plain data holder with a numeric Id, a Location and free-text Notes. All three are settable
    /// with no checks.
    /// </summary>
    public class SecuritySystemData
    {
        public int Id { get; set; }

        public string Location { get; set; }

        public string Notes { get; set; }
        private IList<TagData> tags = new List<TagData>();

        /// <summary>
        /// Returns a one-element array that holds only Location; Id and Notes are left out. If
        /// Location is null, the result is an array containing a single null, not an empty array.
        /// </summary>
        public string[] ToStringArray()
        {
            return new[] {Location};
        }
    }

    /// <summary>
    /// Adapter that keeps the dependencies a CommonUserService needs and forwards them to a new
    /// service on each call. It keeps no per-call state of its own.
    /// </summary>
    class UpdateCommonUser : UdPluginApi.Utilities.CommonUsers.ICommonUserUpdate
    {
        /// <summary>
        /// Each field is assigned once from the constructor and never changed. None is checked for
        /// null here, so a missing dependency only shows up when SetProperty uses it.
        /// </summary>
        readonly GUIClient.CommonUsers.IApplicationTypeId applicationTypeId;
        readonly UdPluginApi.Framework.IUdDbConnectionFactory appDbFactory;
        readonly IContextFactory contextFactory;
        readonly IRunningPlugins plugins;
        readonly IApplicationSession appSession;
        readonly UdPluginApi.Utilities.IUdFailureLog failureLog;
        readonly IAuthorizationManager authorizationManager;
        readonly UdPluginApi.Framework.IUdEnvironmentInfo environmentInfo;
        readonly ILog log;

        /// <summary>
        /// Internal constructor, called from the ICommonUserUpdate factory in Register with each
        /// argument resolved from the provider.
        /// </summary>
        internal UpdateCommonUser(
            GUIClient.CommonUsers.IApplicationTypeId applicationTypeId,
            UdPluginApi.Framework.IUdDbConnectionFactory appDbFactory,
            IContextFactory contextFactory,
            IRunningPlugins plugins,
            IApplicationSession appSession,
            IUdFailureLog failureLog,
            IAuthorizationManager authorizationManager,
            UdPluginApi.Framework.IUdEnvironmentInfo environmentInfo,
            ILog log)
        {
            this.applicationTypeId = applicationTypeId;
            this.appDbFactory = appDbFactory;
            this.contextFactory = contextFactory;
            this.plugins = plugins;
            this.appSession = appSession;
            this.failureLog = failureLog;
            this.authorizationManager = authorizationManager;
            this.environmentInfo = environmentInfo;
            this.log = log;
        }

        /// <summary>
        /// Explicit interface implementation, so it can only be called through an ICommonUserUpdate
        /// reference, not through UpdateCommonUser directly.
        /// </summary>
        void ICommonUserUpdate.SetProperty(int deviceIdentifier, int userIndex, bool custom, int dataId, object value)
        {
            // Loads the panel data for the device through the database factory and the running
            // plugins. The customer and plugin identifier needed below both come from this lookup.
            var panelData = SysPanelData.GetPanelData(appDbFactory, plugins, deviceIdentifier);
            // An unknown device and a panel with no customer both lead to the same
            // ArgumentException, whose message is the parameter name. The check has to come before
            // the lines below, which read panelData.PluginData and panelData.Customer.Id.
            if (panelData == null || panelData.Customer == null)
                throw new ArgumentException(@"deviceIdentifier");

            // Pairs the device identifier with the panel's plugin identifier as key and value. For
            // example, device 12 on a panel whose plugin identifier is 5 gives the pair (12, 5).
            var panelId = new KeyValuePair<int, int>(deviceIdentifier, panelData.PluginData.PluginIdentifier);
            // A new service is built on every call, scoped to the panel's customer Id. Two calls
            // for devices of different customers therefore work against different customers, even
            // though they share this object's dependencies.
            var svc = new CommonUsers.CommonUserService(applicationTypeId, appDbFactory, contextFactory, plugins,
                appSession, failureLog, authorizationManager, environmentInfo, log, panelData.Customer.Id);
            // Passes userIndex, custom, dataId and value through unchanged. Any checks on those
            // values happen inside CommonUserService, not here.
            svc.ActionUpdateCommonUser(panelId, userIndex, custom, dataId, value);
        }
    }
}
