/*
 * Drives the desktop client's whole lifetime. Main installs global exception handlers, TLS and
 * connection-type registrations, then runs Initialize, and runs the main form only if Initialize
 * returns true; the handler hooks are always removed afterward. Initialize resolves services from
 * the provider in a fixed order, probes the database, runs the batch stages before and after
 * login, checks configuration permission and writes status files on failure. Run shows the panel
 * explorer and keeps it in a weak reference, which the unhandled-exception handlers and
 * IWorkingMainForm read to reach the live window. Failures end in message boxes, failure-log
 * entries and status files rather than propagating.
 */
using System;
using System.Configuration;
using System.Data;
using System.Net;
using System.Threading;
using System.Windows.Forms;
using GUIClient.Extensions;
using RalroLin.Api;
using RalroLin.Connection.Data;
using RalroLin.Errors;
using UdPluginApi.Framework;
using UdPluginApi.Utilities;
using ZalvaRel;
using ZalvaRel.Extensions;
using ZalvaRel.IoC;

namespace GUIClient.Services
{
    internal sealed class GuiClientApp : Api.IGuiClientApp, Api.IWorkingMainForm
    {
        #region fields

        /// <summary>
        /// Set in Run and cleared before the form is disposed, so TryGetPanelExplorer reports false
        /// both before the window exists and after it is gone, instead of handing out a disposed
        /// form.
        /// </summary>
        readonly WeakReference workingMainForm = new WeakReference(null);

        #endregion

        #region internals

        internal GuiClientApp()
        {
            /* Empty. */
        }

        #endregion

        #region privates

        #region fields
        #endregion
        #region properties
        #endregion
        #region methods
        #endregion

        #endregion

        #region Api.IWorkingMainForm

        /// <summary>
        /// Other services get false here whenever no main form is running.
        /// </summary>
        bool Api.IWorkingMainForm.TryGetPanelExplorer(out Api.IPanelExplorer panelExplorer)
        {
            return TryGetPanelExplorer(out panelExplorer);
        }

        #endregion

        #region Api.IGuiClientApp

        /// <summary>
        /// Cleanup sits in finally so the handlers added in Setup are removed even if Initialize or
        /// Run throws; Run is skipped whenever any Initialize check fails.
        /// </summary>
        void Api.IGuiClientApp.Main(IServiceProvider serviceProvider)
        {
            try
            {
                this.Setup();

                if (Initialize(serviceProvider))
                {
                    this.Run(serviceProvider);
                }
            }
            finally
            {
                this.Cleanup();
            }
        }

        #endregion

        #region privates

        #region methods

        /// <summary>
        /// Each stage shows its own message and returns false on its first failure, so later stages
        /// never run against a half-built provider. Order matters: connection strings, a version
        /// check through resolving the environment and connection factory, a probe query, the
        /// failure log, then the remaining services and plugins, then batch work, login and
        /// permission.
        /// </summary>
        static bool Initialize(IServiceProvider serviceProvider)
        {
            // With no connection string configured nothing can reach a database, so the setup
            // error is shown before any service is resolved.
            if (ConfigurationManager.ConnectionStrings.Count <= 0)
            {
                MessageBox.Show(Properties.Resources.ErrorDatabaseSetup, Properties.Resources.ErrorTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }

            try
            {
                // Resolved only for the side effect; if either resolution throws
                // VersionMismatchException, the message shows the current and expected versions
                // taken from the exception.
                serviceProvider.Resolve<IApplicationEnvironmentInfo>();
                serviceProvider.Resolve<IUdDbConnectionFactory>();
            }
            catch (VersionMismatchException versionException)
            {
                var text = string.Format(Properties.Resources.SelectedDatabaseHasIncorrectVersion,
                    versionException.CurrentVersion, versionException.ExpectedVersion);

                MessageBox.Show(text, Properties.Resources.ErrorTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }

            try
            {
                // A one-row read from SYS_LOG proves the connection opens and the table exists;
                // any exception, whatever its type, is reported as the same database setup error.
                using (IDbConnection connection = serviceProvider.Resolve<IUdDbConnectionFactory>().CreateConnection())
                    using (IDbCommand command = connection.CreateCommand())
                    {
                        command.CommandText = "SELECT TOP 1 * FROM SYS_LOG;";
                        command.CommandType = CommandType.Text;

                        command.ExecuteScalar();
                    }
            }
            catch (Exception)
            {
                MessageBox.Show(Properties.Resources.ErrorDatabaseSetup, Properties.Resources.ErrorTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }

            try
            {
                // The failure log must resolve here because the next catch block writes to it.
                serviceProvider.Resolve<IUdFailureLog>();
            }
            catch (Exception e)
            {
                e.ShowError();
                return false;
            }

            // Declared outside the try so the catch can decide whether to write a status file;
            // statusFileMaker stays null if resolution failed before reaching it, and then no
            // status file is attempted.
            IUdEnvironmentInfo environmentInfo = null;
            Api.IStatusFileMaker statusFileMaker = null;
            try
            {
                environmentInfo = serviceProvider.Resolve<IUdEnvironmentInfo>();

                serviceProvider.Resolve<IAppType>();
                serviceProvider.Resolve<ISettingsLocations>();

                /* Load user settings on application start. */
                serviceProvider.Resolve<Api.IUserSettingsManager>().Load();

                serviceProvider.Resolve<IAppLog>();
                serviceProvider.Resolve<Api.ICultureInitializer>().SetupActiveCulture();
                serviceProvider.Resolve<IActivityLogger>();
                serviceProvider.Resolve<IAppLog>();

                serviceProvider.Resolve<Api.ICommandLineArgs>();
                serviceProvider.Resolve<Api.IWaitMode>();

                statusFileMaker = serviceProvider.Resolve<Api.IStatusFileMaker>();

                serviceProvider.Resolve<IPluginLoader>().LoadPlugins(serviceProvider);

                serviceProvider.Resolve<IContextFactory>();
                serviceProvider.Resolve<IRunningPlugins>();

                serviceProvider.Resolve<IUdAuthorizationParametersHelper>();
            }
            catch (Exception e)
            {
                // The OFC status file with the exception message is written only in multiuser
                // environments and only when the status-file maker was already resolved.
                if ((statusFileMaker != null) && environmentInfo.IsMultiuser)
                    statusFileMaker.MakeStatusFile("OFC", e.Message);

                var failureLog = serviceProvider.Resolve<IUdFailureLog>();
                if (failureLog.LogOn) failureLog.Write(string.Format("GUIClient.Program.Main() FAILED. Exception: {0}", e));
                e.ShowError();
                return false;
            }

            try
            {
                // Batch stage one runs before login: when RunAnonymous performs a job it sets
                // WantExit, and the process exits at once with the suggested code, skipping login
                // and the main form.
                var outputController = serviceProvider.Resolve<Api.IProgramBatch>();
                outputController.RunAnonymous();
                if (outputController.WantExit)
                    System.Environment.Exit(outputController.SuggestedExitCode);

                var commandLineArgs = serviceProvider.Resolve<Api.ICommandLineArgs>();

                IAppLog appLog = serviceProvider.Resolve<IAppLog>();
                // With arguments present, offline or read-only mode limits the application log to
                // printing and any other mode logs to the database; without arguments LogLimit is
                // left as IAppLog set it.
                if (commandLineArgs.Enabled)
                    appLog.LogLimit = (commandLineArgs.OfflineMode || commandLineArgs.ReadOnlyMode) ? LogLimitationType.OnlyPrinting : LogLimitationType.Database;

                // A failed login writes an OFC status file and stops startup.
                if (!serviceProvider.Resolve<Api.ILoginOperator>().Login())
                {
                    serviceProvider.Resolve<Api.IStatusFileMaker>().MakeStatusFile("OFC", null);
                    return false;
                }

                // Batch stage two runs only after login, so status-file imports and device exports
                // run with the logged-in user's rights; it too may end the process.
                outputController.RunAuthorized();
                if (outputController.WantExit)
                    System.Environment.Exit(outputController.SuggestedExitCode);

                var authorizationManager = serviceProvider.Resolve<ConfigurationConfig.Api.IAuthorizationManager>();
                var permissionResult = authorizationManager.IsAuthorized(UdPluginApi.Data.UdPermissionType.Config, true);
                // Without Config permission startup stops with an OFC status file.
                if (!permissionResult)
                {
                    serviceProvider.Resolve<Api.IStatusFileMaker>().MakeStatusFile("OFC", null);
                    return false;
                }

                int? panelId;

                // A panel code that resolves to no panel id only produces an ONP status file;
                // startup continues.
                if (commandLineArgs.Enabled && !string.IsNullOrEmpty(commandLineArgs.PanelCode))
                {
                    panelId = commandLineArgs.GetPanelId(serviceProvider.Resolve<IUdDbConnectionFactory>());
                    if (panelId == null)
                        serviceProvider.Resolve<Api.IStatusFileMaker>().MakeStatusFile("ONP", null);
                }

                string userName = authorizationManager.GetUserName();
                // The log operator never becomes null; an empty or missing user name also skips
                // the activity event.
                appLog.Operator = userName ?? string.Empty;
                if (!string.IsNullOrEmpty(userName))
                    serviceProvider.Resolve<IActivityLogger>().StoreEvent(
                        new ActivityEvent(userName, Environment.MachineName, 1));

                // Only standalone installations load service settings and start the communication
                // service here.
                if (serviceProvider.Resolve<IUdEnvironmentInfo>().IsStandalone)
                {
                    serviceProvider.Resolve<Api.IServiceSettings>().Load();
                    serviceProvider.Resolve<Api.ICommServiceFactory>().Start();
                }
            }
            catch (Exception e)
            {
                // Any exception in this last stage goes through the shared error path and stops
                // startup.
                HandleApplicationError(serviceProvider, e);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Shared failure path for Initialize's last stage and for Run: it may write an OFC status
        /// file with the message, writes to the failure log if it is on, adds an error event to the
        /// application log, then shows the error.
        /// </summary>
        static void HandleApplicationError(
            IServiceProvider serviceProvider,
            Exception exception)
        {
            // Avoid checking OFC status for systems without Safetel module (that tem field INTERNAL_STATUS in Tasks)
            // and multiuser task (because Controller handle this case) 
            var args = serviceProvider.Resolve<Api.ICommandLineArgs>();
            // Example: arguments enabled with no TaskPath always write the status file; with a
            // TaskPath set it is written only if the panel code resolves and OnlineMode is true.
            // Disabled arguments never write it.
            if (args.Enabled &&
                (string.IsNullOrEmpty(args.TaskPath) ||  // Without Task with status
                    (args.GetPanelId(serviceProvider.Resolve<IUdDbConnectionFactory>()) != null && args.OnlineMode)))  //Multiuser task with Status
                serviceProvider.Resolve<Api.IStatusFileMaker>().MakeStatusFile("OFC", exception.Message);

            IUdFailureLog failureLog = serviceProvider.Resolve<IUdFailureLog>();
            if (failureLog.LogOn) failureLog.Write(string.Format("GUIClient.Program.Run() FAILED. Exception: {0}", exception));

            serviceProvider.Resolve<IAppLog>().Add(new LogEvent(11798527, Program.ApplicationPlugin, UdPluginApi.UdLogSeverity.Error, exception));

            exception.ShowError();
        }

        /// <summary>
        /// PlatformID values 0 to 3 are the Windows family (Win32S, Win32Windows, Win32NT, WinCE),
        /// so this returns true for Windows with a major version below 10 and false for any other
        /// platform.
        /// </summary>
        static bool IsWindowsBelow10()
        {
            var os = System.Environment.OSVersion;
            var platform = os.Platform;

            // See: https://msdn.microsoft.com/en-us/library/system.environment.osversion.aspx
            return ((uint)platform <= 3) && (os.Version.Major < 10);
        }

        /// <summary>
        /// Must run before Initialize: the handlers then cover the rest of startup, visual-style
        /// settings are applied before any window is created, and the connection data types are
        /// registered before plugins load.
        /// </summary>
        void Setup()
        {
            // The assignment replaces the set of allowed protocols with TLS 1.2 alone.
            if (IsWindowsBelow10())
                ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;

            AppDomain.CurrentDomain.UnhandledException += AppDomain_UnhandledExceptionHandler;
            Application.ThreadException += Application_UnhandledExceptionHandler;
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            SerialClientConnectionData.Register();
            ModemClientConnectionData.Register();
            TcpIpClientConnectionData.Register();
            UdpIpClientConnectionData.Register();
            SafetelClientConnectionData.Register();
            UCClientConnectionData.Register();
            WebSocketClientConnectionData.Register();
            UCx40ClientConnectionData.Register();

            // We release langugage resources when we call UdPanic methods.
            // Therefore we must be sure that language resources are initialized.
            // We can do this, because we see that Panic methods are 
            // heavy used in code that happen only in GUIClient. When GUIClient
            // use LibraryCore, where UdPanic methods are heavily used, LibraryCore 
            // hangs when it use UdPanic.
            UdPanic.Initialize(true);
        }

        /// <summary>
        /// Removes exactly the handlers Setup added; both are instance methods of this object, so
        /// the same delegates unsubscribe.
        /// </summary>
        void Cleanup()
        {
            AppDomain.CurrentDomain.UnhandledException -= AppDomain_UnhandledExceptionHandler;
            Application.ThreadException -= Application_UnhandledExceptionHandler;
        }

        /// <summary>
        /// The idle service and anonymizer are resolved first so the finally block can undo them
        /// even if a later step throws. Application.Run blocks until the panel explorer closes, and
        /// user settings are stored only after a normal close.
        /// </summary>
        void Run(IServiceProvider serviceProvider)
        {
            Api.IApplicationIdleService applicationIdleService = null;
            Api.IAnonymizer anonymizer = null;

            try
            {
                applicationIdleService = serviceProvider.Resolve<Api.IApplicationIdleService>();
                anonymizer = serviceProvider.Resolve<Api.IAnonymizer>();

                applicationIdleService.Setup();
                anonymizer.Start();

                PanelExplorer panelExplorer = serviceProvider.Resolve<PanelExplorer>();
                // Publishing the form here lets the unhandled-exception handlers route errors to
                // it while the message loop runs.
                this.workingMainForm.Target = panelExplorer;

                applicationIdleService.Attach(serviceProvider.Resolve<Api.IPanelExplorer>());

                // Start smart notification engine, after PanelExplore is setuped,
                // to avoid nullreference exception if it start too early (very rarely).
                var smartNotificationEngine = serviceProvider.Resolve<Api.ISmartNotificationEngine>();
                smartNotificationEngine.SetMessageReader(serviceProvider.Resolve<Api.ISmartMessageReader>());
                smartNotificationEngine.Start();

                Application.Run(panelExplorer);

                serviceProvider.Resolve<Api.IUserSettingsManager>().Store();
            }
            catch (Exception e)
            {
                HandleApplicationError(serviceProvider, e);
            }
            finally
            {
                // Teardown order: the weak reference is cleared first so handlers stop reaching
                // the form, then the form is detached from the idle service and disposed, then the
                // idle service is cleaned up; the anonymizer closes last if it was resolved.
                if (applicationIdleService != null)
                {
                    if (this.TryGetPanelExplorer(out var panelExplorer))
                    {
                        workingMainForm.Target = null;
                        applicationIdleService.Detach(panelExplorer);
                        (panelExplorer as IDisposable)?.Dispose();
                    }

                    applicationIdleService.Cleanup();
                }

                if (anonymizer != null)
                    anonymizer.Close();
            }
        }



        /// <summary>
        /// Always logs a critical entry; ExceptionObject may not be an Exception, and then the cast
        /// yields null and nothing is shown.
        /// </summary>
        void AppDomain_UnhandledExceptionHandler(object sender, UnhandledExceptionEventArgs args)
        {
            Log.Crit(Log.Pluginless, Log.NoTask, string.Format("AppDomain {0} exception: {1}", (args.IsTerminating) ? "terminating" : "unhandled", args.ExceptionObject));
            this.ShowUnhandledException(args.ExceptionObject as Exception, args.IsTerminating);
        }

        /// <summary>
        /// UI-thread exceptions are reported as non-terminating, so false is passed.
        /// </summary>
        void Application_UnhandledExceptionHandler(object sender, ThreadExceptionEventArgs args)
        {
            Log.Crit(Log.Pluginless, Log.NoTask, string.Format("Application thread exception: {0}", args.Exception));
            this.ShowUnhandledException(args.Exception, false);
        }

        /// <summary>
        /// A null exception or the absence of a running main form both mean nothing is shown.
        /// </summary>
        void ShowUnhandledException(Exception e, bool isTerminating)
        {
            if ((e != null) && this.TryGetPanelExplorer(out var panelExplorer))
                panelExplorer.ShowUnhandledException(e, isTerminating);
        }

        /// <summary>
        /// The pattern match also fails for a cleared or collected target, since Target is then
        /// null.
        /// </summary>
        bool TryGetPanelExplorer(out Api.IPanelExplorer panelExplorer)
        {
            if (this.workingMainForm.Target is Api.IPanelExplorer value)
            {
                panelExplorer = value;
                return true;
            }
            else
            {
                panelExplorer = null;
                return false;
            }
        }

        #endregion

        #endregion
    }
}
