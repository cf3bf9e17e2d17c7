/*
 * Starts the communication monitor desktop application. Main builds the service container, hooks
 * unhandled-exception logging and takes a named mutex, then checks that connection strings exist,
 * validates the database, loads user settings and applies the saved UI culture before enforcing a
 * single running instance. After login and a permission check it records the operator, runs
 * MainForm until it closes and saves user settings. Startup failures are written to the failure
 * log and shown in a message box, and the mutex is released only by the instance that created it.
 */
using System;
using System.Configuration;
using System.Threading;
using System.Windows.Forms;
using Minetec;
using CommunicationMonitor.Properties;
using ConfigurationConfig;
using ConfigurationConfig.Api;
using RalroLin;
using RalroLin.Api;
using RalroLin.Errors;
using UdPluginApi.Data;
using UdPluginApi.Framework;
using UdPluginApi.Utilities;
using UdPluginApi.Utilities.Dbg;
using ZalvaRel;
using ZalvaRel.IoC;
using ZalvaRel.Settings;

namespace CommunicationMonitor
{
    /// <summary>
    /// UserSettings is null until LoadMonitorSettings runs, and ConnectionString is unset until
    /// InitializeDatabase succeeds.
    /// </summary>
    internal static class Program
    {
        /// <summary>
        /// Gets or sets the application connection string
        /// </summary>
        internal static string ConnectionString { get; private set; }

        #region AppDomain_UnhandledExceptionHandler(serviceProvider, sender, args)

        /// <summary>
        /// Get information about an unhandled exception
        /// </summary>
        /// <param name="serviceProvider">The service provider</param>
        /// <param name="sender">The source of the event</param>
        /// <param name="args">UnhandledExceptionEventArgs event arguments</param>
        static void AppDomain_UnhandledExceptionHandler(IServiceProvider serviceProvider, object sender, UnhandledExceptionEventArgs args)
        {
            // TryResolve keeps a container that cannot supply a failure log from raising a second
            // exception while the first is being handled.
            if (serviceProvider.TryResolve<IUdFailureLog>(out var failureLog))
            {
                // IsTerminating picks the word, so a fatal exception is logged as "AppDomain
                // terminating exception: " followed by the exception.
                string msg = string.Format("AppDomain {0} exception: {1}", args.IsTerminating ? "terminating" : "unhandled", args.ExceptionObject);
                failureLog.Write(msg);
            }
        }

        #endregion

        /// <summary>
        /// The main entry point for the Communication monitor
        /// </summary>
        [STAThread]
        static void Main()
        {
            // Built before the try block so the exception handler, the database check and every
            // later Resolve share it; an exception thrown here is not shown in a message box.
            var serviceProvider = Bootstrap();

            AppDomain.CurrentDomain.UnhandledException += (s, a) => AppDomain_UnhandledExceptionHandler(serviceProvider, s, a);

            // Local function used only by the catch below to show the exception message to the
            // user.
            static void StartupFailed(Exception exception)
            {
                MessageBox.Show(
                    exception.Message,
                    Resources.ErrorTitle,
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Error);
            }

            // Created owned; createdNew is true only in the first process using that name, and
            // only then does this thread own it. The check comes later, so a second instance still
            // validates the database and loads settings before it exits.
            var mutex = new Mutex(true, Resources.MonitorProductTitle, out bool createdNew);
            LogCapture log = null;

            try
            {
                Application.EnableVisualStyles();
                Application.SetCompatibleTextRenderingDefault(false);

                // With no connection string at all the app exits with a message; this also
                // guarantees index 0 exists for the fallback in LoadMonitorSettings, and the
                // return still runs the finally block.
                if (ConfigurationManager.ConnectionStrings.Count <= 0)
                {
                    MessageBox.Show(
                        Resources.ErrorDatabaseSetup,
                        Resources.ErrorTitle,
                        MessageBoxButtons.OK,
                        MessageBoxIcon.Error);
                    return;
                }

                // Database errors surface as exceptions with localized text, which the catch below
                // shows to the user.
                InitializeDatabase(serviceProvider);

                var failureLog = serviceProvider.Resolve<IUdFailureLog>();
                var settingsLocations = serviceProvider.Resolve<ISettingsLocations>();
                var commonACL = serviceProvider.Resolve<IAuthorizationManager>();

                // Settings load before the culture is applied because the culture comes from them,
                // and both happen before the warning below so resource strings appear in the
                // user's chosen language.
                LoadMonitorSettings(failureLog, settingsLocations);
                SetupActiveCulture();

                if (createdNew == false)
                {
                    MessageBox.Show(
                        Resources.AlreadyRunningWarning,
                        Resources.WarningTitle,
                        MessageBoxButtons.OK,
                        MessageBoxIcon.Warning);
                    return;
                }

                if (commonACL.Login(Resources.MonitorProductTitle, new CommonCommandLineArgs()) == false)
                {
                    /// User rejected login OR an error has occurred
                    return;
                }

                if (commonACL.IsAuthorized(UdPermissionType.RunMonitorAccess, true, null) == false)
                {
                    /// User has no access
                    return;
                }

                // A null operator name becomes empty text in the app log, and the activity event
                // is stored only for a non-empty name.
                string operatorName = commonACL.GetUserName();
                var appLog = serviceProvider.Resolve<IAppLog>();
                appLog.Operator = operatorName ?? string.Empty;
                var activityLogger = serviceProvider.Resolve<IActivityLogger>();
                if (string.IsNullOrEmpty(operatorName) == false)
                {
                    activityLogger.StoreEvent(new ActivityEvent(
                        commonACL.GetUserName(),
                        Environment.MachineName,
                        3));
                }

                // Created only after authorization, so on every earlier return it stays null,
                // which is why the finally block disposes it with ?.
                log = new LogCapture();

                // A missing key or any other value gives false; "TRUE" or "true" gives true
                // because the comparison ignores case.
                bool debug = StringComparer.OrdinalIgnoreCase.Equals(ConfigurationManager.AppSettings["Monitor/Debug/Log"], "true");

                MainForm.RegisterChannels();
                // Application.Run blocks until the main form closes, so SaveSettings runs only
                // after a normal close and is skipped when an exception escapes the form.
                Application.Run(new MainForm(
                    serviceProvider.Resolve<ITraceFactory>(),
                    serviceProvider.Resolve<IApplicationEnvironmentInfo>(),
                    serviceProvider.Resolve<IApplicationSession>(),
                    serviceProvider.Resolve<IUdDbConnectionFactory>(),
                    serviceProvider.Resolve<IDeviceLocker>(),
                    serviceProvider.Resolve<IFailureLogReader>(),
                    failureLog,
                    serviceProvider.Resolve<IUdSysConfig>(),
                    serviceProvider.Resolve<IAppType>(),
                    activityLogger,
                    serviceProvider.Resolve<ISupportedUILanguages>(),
                    debug,
                    appLog,
                    serviceProvider.Resolve<IUserService>(),
                    serviceProvider.Resolve<IAuthorizationTimerFactory>(),
                    commonACL));

                SaveSettings(failureLog, settingsLocations);
            }
            catch (Exception ex)
            {
                // The message box is shown whether or not the failure could be logged.
                if (serviceProvider.TryResolve<IUdFailureLog>(out var failureLog) && failureLog.LogOn)
                {
                    failureLog.Write($"{typeof(Program)}.{nameof(Main)}() FAILED. Exception: {ex}");
                }
                StartupFailed(ex);
            }
            finally
            {
                log?.Dispose();
                // Only the owning thread may release a mutex; when another instance created it
                // this process never owned it, and ReleaseMutex would throw ApplicationException.
                if (createdNew)
                {
                    mutex.ReleaseMutex();
                }
            }
        }

        /// <summary>
        /// Initialize the database and the <see cref="System.Configuration"/> settings to use with it.
        /// </summary>
        public static void InitializeDatabase(IServiceProvider serviceProvider)
        {
            try
            {
                // The resolved object is discarded; resolving it is what checks the database, and
                // the two known failures are rewrapped with localized messages, the version case
                // naming current and expected versions. Any other exception passes through
                // unchanged.
                _ = serviceProvider.Resolve<IApplicationEnvironmentInfo>();
            }
            catch (MissingDatabaseConnectionStringException ex)
            {
                throw new Exception(Resources.NoConnectionSettingsError, ex);
            }
            catch (VersionMismatchException ex)
            {
                throw new Exception(string.Format(Resources.SelectedDatabaseHasIncorrectVersion, ex.CurrentVersion, ex.ExpectedVersion), ex);
            }

            // Read only after the check succeeded, so ConnectionString stays unset when validation
            // throws.
            ConnectionString = serviceProvider.Resolve<IDbApiConnectionString>().Value;
        }

        /// <summary>
        /// The Monitor application GUID
        /// </summary>
        static internal readonly  Guid MonitorPlugin = new Guid(UdPlugin.Class);

        /// <summary>
        /// The Monitor help file path
        /// </summary>
        internal static string HelpFilePath { get { return help.Location; } }

        /// <summary>
        /// Created during static initialization; HelpFilePath just returns its Location.
        /// </summary>
        static UdHelp help = new UdHelp("ATS8550main.chm");

        // Setting instances
        internal static UserSettings UserSettings { get; set; }
        internal static MonitorSettings Settings { get; set; }

        #region Methods

        private static void LoadMonitorSettings(IUdFailureLog failureLog, ISettingsLocations settingsLocations)
        {
            var settingsFilePath = settingsLocations.User;

            // Loads from the per-user settings path and takes Value straight from the load result.
            UserSettings = BaseSettings<UserSettings>.LoadFromFile(failureLog, settingsFilePath).Value;

            // When the saved connection name is absent from the configuration, the first
            // configured connection string's name replaces it; Main has already ensured at least
            // one exists.
            if (ConfigurationManager.ConnectionStrings[UserSettings.DatabaseConnection] == null)
                UserSettings.DatabaseConnection = ConfigurationManager.ConnectionStrings[0].Name;
        }

        /// <summary>
        /// Save user settings immediately
        /// </summary>
        public static void SaveSettings(IUdFailureLog failureLog, ISettingsLocations settingsLocations)
        {
            var settingsFilePath = settingsLocations.User;

            // Saves only the culture and last login to the per-user file; UserSettings is set only
            // by LoadMonitorSettings, which Main calls earlier.
            UserSettings.SaveCulture(failureLog, settingsFilePath);
            UserSettings.SaveLastLogin(failureLog, settingsFilePath);
        }

        static void SetupActiveCulture()
        {
            string userDefinedCultureName = UserSettings.UserCulture;
            // Nothing changes for a blank name or one equal, by ordinal comparison, to the current
            // UI culture; a saved "de-DE" while running as "en-US" switches the culture.
            if (string.IsNullOrWhiteSpace(userDefinedCultureName) == false &&
                string.Equals(userDefinedCultureName, Thread.CurrentThread.CurrentUICulture.Name, StringComparison.Ordinal) == false)
            {
                try
                {
                    // An unknown culture name throws CultureNotFoundException, which the empty
                    // catch ignores, leaving the current culture in place.
                    var ci = new System.Globalization.CultureInfo(userDefinedCultureName);
                    Thread.CurrentThread.CurrentUICulture = ci;
                    // Setting the default as well makes threads created later, not just this one,
                    // use the chosen culture.
                    System.Globalization.CultureInfo.DefaultThreadCurrentUICulture = ci;
                }
                catch (Exception) { }
            }
        }

        /// <summary>
        /// Bootstrap the application in order to register those
        /// services used by the <see cref="Main"/> method.
        /// </summary>
        /// <returns>The <see cref="IServiceProvider"/> instance.</returns>
        static IServiceProvider Bootstrap()
        {
            // Registers the shared application tools under the CommMonitor app type, a client-app
            // session and the plugin GUID, then the configuration services, and builds the
            // provider Main resolves everything from.
            return IocBuilder.Create()
                .RegisterAppTools(DefaultAppType.CommMonitor, SessionType.ClientApp, MonitorPlugin)
                .RegisterConfigurationConfig()
                .ToServiceProvider();
        }

        #endregion // Methods
    }
}
