using CommunicationManager;
using System;
using System.Diagnostics;
using System.ServiceModel;
using System.Threading;
using System.Threading.Tasks;
using RalroLin;
using RalroLin.Api;
using UdPluginApi.Utilities;
using ZalvaRel.IoC;

namespace CommServiceApplication
{
    class Program
    {
        internal static ServiceHost? host;
        internal static WCFCommService? wcfObj;
        internal static string? culture = null;
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        static void Main(string[] args)
        {
            IServiceProvider serviceProvider = Bootstrap();

            foreach (var arg in args)
            {
                var subArgs = arg.Split(':');
                if (subArgs[0].ToLowerInvariant() == "/culture")
                {
                    culture = subArgs[1];
                }
            }

            Run(serviceProvider);
        }

        static void Run(IServiceProvider serviceProvider)
        {

#if !DEBUG
            // As we do not "run" this routine, but WaitOne Exit/control C/etc, AppContext.OnProcessExit, AppDomain.ProcessExit, and AppDomain.DomainUnload are never called.
#endif
            {
                TaskScheduler.UnobservedTaskException +=
                    (s, o) =>
                    {
                        void logIt(string details) { if (serviceProvider.TryResolve<IUdFailureLog>(out var failureLog)) failureLog.Write(details); };
                        logIt($"!!!!! CommServiceApplication::UnobservedTaskException FROM {s} ERROR {o.Exception}");
                        o.SetObserved();
                    };
                AppDomain.CurrentDomain.UnhandledException +=
                    (s, o) =>
                    {
                        void logIt(string details) { if (serviceProvider.TryResolve<IUdFailureLog>(out var failureLog)) failureLog.Write(details); };
                        logIt($"!!!!! CommServiceApplication::UnhandledException {(o.IsTerminating ? "TERMINATING" : "nonterminating")} FROM {s} ERROR {o.ExceptionObject}");
                    };
            }

            try
            {
                OnStart(serviceProvider, culture != null ? new string[] { culture } : Array.Empty<string>());

                // OnStart returns before completing its work, so we have to wait for our own terminator else we'll just exit prematurely.
                new EventWaitHandle(false, EventResetMode.AutoReset, "CommServiceApplicationEvent").WaitOne();

                OnStop(serviceProvider);
            }
            catch (Exception ex)
            {
                IUdFailureLog log = serviceProvider.Resolve<IUdFailureLog>();
                if (log.LogOn)
                    log.Write($"{nameof(CommServiceApplication)}.{nameof(Run)}( {serviceProvider} ) FAILED. Exception: {ex}");
                Environment.Exit(0);
            }
        }

        internal static string LogSource = "MINETEC";

        static void OnStart(IServiceProvider serviceProvider, string[] args)
        {
            try
            {
                string? port = null;        // kludge
                if (args != null && args.Length > 0)
                {
                    port = args[0];
                }
                using (EventLog eventLog = new EventLog("Application"))
                {
                    eventLog.Source = LogSource;
                    eventLog.WriteEntry($"Initializing MINETEC communication application: {nameof(CommServiceApplication)}", EventLogEntryType.Information);
                    // Service wcfObj is initialized here
                    wcfObj = new WCFCommService(serviceProvider);
                    host = new ServiceHost(wcfObj);
                    wcfObj.BeforeInitialize(host);
                    host.Open();
                    if (!wcfObj.ServiceInitialize(port, null))
                    {
                        throw new Exception("Service initialization failed, because of the licensing limitations");
                    }
                    wcfObj.AfterInitialize(host);
                    eventLog.WriteEntry($"Completed initialization of MINETEC communication application: {nameof(CommServiceApplication)} ", EventLogEntryType.Information);
                }
            }
            catch (Exception ex)
            {
                IUdFailureLog log = serviceProvider.Resolve<IUdFailureLog>();
                if (log.LogOn)
                    log.Write($"{nameof(CommServiceApplication)}.{nameof(OnStart)}( {args} ) FAILED. Exception: {ex}");

                using (EventLog eventLog = new EventLog("Application"))
                {
                    eventLog.Source = LogSource;
                    eventLog.WriteEntry($"Error occured while starting MINETEC communication application: {ex.Message}", EventLogEntryType.Error);
                }
                throw ex;
            }
        }

        static void OnStop(IServiceProvider serviceProvider)
        {
            try
            {
                using (EventLog eventLog = new EventLog("Application"))
                {
                    eventLog.Source = LogSource;
                    eventLog.WriteEntry($"Stopping MINETEC communication application: {nameof(CommServiceApplication)} ", EventLogEntryType.Information);
                }
                wcfObj.ServiceCleanup();
                host.Abort();
            }
            catch (Exception ex)
            {
                IUdFailureLog log = serviceProvider.Resolve<IUdFailureLog>();
                if (log.LogOn)
                    log.Write($"{nameof(CommServiceApplication)}.{nameof(OnStop)}() FAILED. Exception: {ex}");
                using (EventLog eventLog = new EventLog("Application"))
                {
                    eventLog.Source = LogSource;
                    eventLog.WriteEntry($"Error occured while stoping MINETEC communication application: {ex.Message}", EventLogEntryType.Error);
                }
            }
        }

        private static IServiceProvider Bootstrap()
        {
            return IocExtensions.RegisterAppTools(IocBuilder.Create(null), DefaultAppType.MINETEC, SessionType.Primary, Guid.Empty).ToServiceProvider();
        }
    }
}
