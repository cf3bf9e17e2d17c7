/*
 * Wraps a ServiceManager created as a Monitor client and exposes it to the monitor UI through
 * IMonitorServiceManager. The constructor builds it, initializes it, starts its updater and then
 * subscribes the status handler to each service it lists; failures in those steps are logged
 * instead of thrown. Cancel, disconnect and both restart operations reach their target services by
 * enumerating the same manager, write an info log entry and then call the service, logging
 * failures to the failure log without rethrowing. Enumerating this object yields the manager's
 * services lazily.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Configuration;
using System.ServiceModel;
using System.ServiceProcess;
using System.Threading.Tasks;
using CommunicationMonitor.Properties;
using ServicesManager;
using RalroLin.Api;
using RalroLin.Contract.CommunicationManager;
using UdPluginApi;
using UdPluginApi.Framework;
using UdPluginApi.Utilities;
using UdPluginApi.Utilities.Dbg;
using static ServicesManager.ServiceManager_Extensions;

namespace CommunicationMonitor
{
    /// <summary>
    /// Interface members are implemented explicitly, so they are reachable only through an
    /// IMonitorServiceManager reference, not through a MonitorServiceManager variable.
    /// </summary>
    internal sealed class MonitorServiceManager : IMonitorServiceManager
    {
        /// <summary>
        /// Total budget in milliseconds shared by the stop wait and the start wait in
        /// RestartServiceAsync, not a limit for each step.
        /// </summary>
        const int WindowsServiceTimeoutMilliseconds = 20000;

        /// <summary>
        /// Assigned before the try block in the constructor, so it is set even when initialization
        /// fails; every lookup in this class enumerates it.
        /// </summary>
        IServiceManager ServiceManager { get; }
        IUdFailureLog FailureLog { get; }
        ILog Log { get; }
        /// <summary>
        /// Supplies the session identifier sent with every cancel and disconnect request.
        /// </summary>
        IApplicationSession AppSession { get; }

        #region Constructors

        /// <summary>
        /// Creates a new instance of the <see cref="MonitorServiceManager"/> class.
        /// </summary>
        /// <param name="traceFactory">The trace factory</param>
        /// <param name="appEnvironment">The application environment</param>
        /// <param name="appSession">The application session</param>
        /// <param name="appDatabase">The application database</param>
        /// <param name="failureLog">The UdFailureLog pointer</param>
        /// <param name="appType">The application information access</param>
        /// <param name="callback">The callback for communication clients</param>
        /// <param name="log">The RXD log pointer</param>
        /// <param name="statusHandler">Status handler event delegate</param> 
        internal MonitorServiceManager(
            ITraceFactory traceFactory,
            IApplicationEnvironmentInfo appEnvironment,
            IApplicationSession appSession,
            IUdDbConnectionFactory appDatabase,
            IUdFailureLog failureLog,
            IAppType appType,
            ICommunicationClient callback,
            ILog log,
            EventHandler<StatusEventArgs> statusHandler)
        {
            // Built outside the try block, so an exception from this constructor reaches the
            // caller, while failures in the initialization steps below are only logged.
            ServiceManager = new ServiceManager(
                traceFactory,
                appEnvironment,
                appSession,
                appDatabase,
                failureLog,
                log,
                ClientType.Monitor,
                statusHandler,
                callback,
                null);
            FailureLog = failureLog;
            Log = log;
            AppSession = appSession;

            try
            {
                // Init receives this executable's own configuration, opened with
                // ConfigurationUserLevel.None, and runs before UpdaterInit and before the services
                // are enumerated.
                ServiceManager.Init(
                    appType,
                    ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None),
                    null);

                ServiceManager.UpdaterInit();

                // Only services present at this point get the handler attached; a failure part-way
                // through leaves the earlier services subscribed and the later ones not.
                foreach(ICommunicationServiceClientData service in ServiceManager)
                {
                    service.StatusChanged += new EventHandler<StatusEventArgs>(statusHandler);
                }
            }
            catch (Exception ex)
            {
                // The exception is swallowed, so the caller still gets an object whose service
                // list may be empty or partial; the failure log receives the full exception, the
                // regular log only its message.
                if (FailureLog.LogOn)
                {
                    FailureLog.Write($"CommMonitor.{nameof(MonitorServiceManager)}.{nameof(MonitorServiceManager)}( {callback}, {log}, {statusHandler} ) FAILED. Exception: {ex}");
                }
                Log.Add(new LogEvent(987157, Log.DefaultComponent, UdLogSeverity.Error, $"{Resources.ErrorReadingConfigFile}: {ex.Message}"));
            }
        }
        #endregion Constructors

        #region IMonitorServiceManager

        /// <summary>
        /// Pass-through members that forward to ServiceManager with no logging or error handling,
        /// unlike the operations below.
        /// </summary>
        ICommunicationService IMonitorServiceManager.GetCommunicationServiceById(int serviceId) { return ServiceManager.GetCommunicationServiceById(serviceId); }

        void IMonitorServiceManager.UpdateServices() { ServiceManager.UpdateServices(); }

        Task IMonitorServiceManager.UnregisterAsync() { return ServiceManager.UnregisterAsync(); }

        string IMonitorServiceManager.GetServiceDisplayName(int id) { return GetServiceDisplayName(id); }

        /// <summary>
        /// Starts one cancel task per matching service and returns a task that completes when all
        /// of them have finished; each task catches every exception, so a failed cancel does not
        /// fault the returned task.
        /// </summary>
        Task IMonitorServiceManager.CancelAsync(ServiceDeviceInfo info)
        {
            // The display name is looked up before any work and is empty text when no service has
            // the given id.
            Log.Add(new LogEvent(987158, Log.DefaultComponent, UdLogSeverity.Info, string.Format(Resources.CancelOperation, info.DisplayIdentifier, GetServiceDisplayName(info.ServiceIdentifier))));

            var tasks = new List<Task>();
            // Several services may share the id and each gets its own cancel request; with no
            // match the list stays empty and Task.WhenAll returns an already completed task.
            foreach (ICommunicationServiceClientData serviceToCheck in ServiceManager)
            {
                if (serviceToCheck.ServiceId == info.ServiceIdentifier)
                {
                    // Task.Run moves each call off the caller's thread, so the cancel requests run
                    // concurrently rather than one after another.
                    tasks.Add(Task.Run(async () =>
                    {
                        try { await serviceToCheck.CancelAsync(AppSession.SessionIdentifier, info.DeviceIdentifier); }
                        catch (AggregateException ex)
                        {
                            // Flatten merges nested AggregateExceptions into one, so the log entry
                            // lists every inner exception.
                            var flatEx = ex.Flatten();
                            if (FailureLog.LogOn)
                            {
                                FailureLog.Write($"CommMonitor.{nameof(MonitorServiceManager)}.Cancel( {info} ) FAILED. {nameof(AggregateException)}: {flatEx}");
                            }
                        }
                        catch (EndpointNotFoundException ex)
                        {
                            // EndpointNotFoundException derives from CommunicationException, so
                            // its handler has to precede the CommunicationException handler to be
                            // reached; every branch only logs.
                            if (FailureLog.LogOn)
                            {
                                FailureLog.Write($"CommMonitor.{nameof(MonitorServiceManager)}.Cancel( {info} ) FAILED. {nameof(EndpointNotFoundException)}: {ex}");
                            }
                        }
                        catch (CommunicationException ex)
                        {
                            if (FailureLog.LogOn)
                            {
                                FailureLog.Write($"CommMonitor.{nameof(MonitorServiceManager)}.Cancel( {info} ) FAILED. {nameof(CommunicationException)}: {ex}");
                            }
                        }
                        catch (Exception ex)
                        {
                            if (FailureLog.LogOn)
                            {
                                FailureLog.Write($"CommMonitor.{nameof(MonitorServiceManager)}.Cancel( {info} ) FAILED. {nameof(Exception)}: {ex}");
                            }
                        }
                    }));
                }
            }

            return Task.WhenAll(tasks);
        }

        /// <summary>
        /// Declared async void to match the void interface member, so the caller regains control at
        /// the first await and cannot observe completion or errors; exceptions from each disconnect
        /// are caught inside the loop.
        /// </summary>
        async void IMonitorServiceManager.Disconnect(ServiceDeviceInfo info)
        {
            Log.Add(new LogEvent(987159, Log.DefaultComponent, UdLogSeverity.Info, string.Format(Resources.DisconnectOperation, info.DisplayIdentifier, GetServiceDisplayName(info.ServiceIdentifier))));

            foreach (ICommunicationServiceClientData serviceToCheck in ServiceManager)
            {
                if (serviceToCheck.ServiceId == info.ServiceIdentifier)
                {
                    // Matching services are disconnected one after another, each awaited before
                    // the next; a failure on one is logged and the loop moves on.
                    try { await serviceToCheck.DisconnectAsync(AppSession.SessionIdentifier, info.DeviceIdentifier); }
                    catch (Exception ex)
                    {
                        if (FailureLog.LogOn)
                        {
                            FailureLog.Write($"CommMonitor.{nameof(MonitorServiceManager)}.Disconnect( {info} ) FAILED. Exception: {ex}");
                        }
                    }
                }
            }
        }

        /// <summary>
        /// For the recognised communication-service endpoint it first restarts the Windows service
        /// through the Service Control Manager and returns on success; if that fails, or for any
        /// other address, it asks the service itself to restart through ServiceControlAsync.
        /// </summary>
        async Task IMonitorServiceManager.RestartServiceAsync(ICommunicationServiceClientData service)
        {
            // An empty name means no Windows service is targeted and control goes straight to the
            // ServiceControlAsync request.
            string serviceName = string.Empty;
            if (IsCommunicationService(service.Address))
            {
                serviceName = "ATS8550CommService";
            }

            if (string.IsNullOrEmpty(serviceName) == false)
            {
                // Loopback addresses map to ".", the local machine; otherwise the URI host names
                // the machine whose Service Control Manager is used.
                using (var sc = new ServiceController(serviceName, service.Address.IsLoopback ? "." : service.Address.Host))
                {
                    try
                    {
                        // TickCount counts milliseconds; in the default unchecked context the int
                        // subtraction below stays correct across its wrap-around.
                        int start = Environment.TickCount;
                        var timeout = TimeSpan.FromMilliseconds(WindowsServiceTimeoutMilliseconds);

                        // Stop only sends the request; WaitForStatus throws
                        // System.ServiceProcess.TimeoutException if the state is not reached in
                        // time, which lands in the catch below.
                        sc.Stop();
                        sc.WaitForStatus(ServiceControllerStatus.Stopped, timeout);

                        int end = Environment.TickCount;

                        // The start wait gets what the stop wait left of the shared budget: if
                        // stopping took 6000 ms, starting may take up to 14000 ms.
                        timeout = TimeSpan.FromMilliseconds(WindowsServiceTimeoutMilliseconds - (end - start));

                        sc.Start();
                        sc.WaitForStatus(ServiceControllerStatus.Running, timeout);
                        // Returning here skips the ServiceControlAsync request, so that request is
                        // sent only when the Windows restart failed or was not attempted.
                        return;
                    }
                    catch (Exception ex)
                    {
                        if (FailureLog.LogOn)
                        {
                            FailureLog.Write($"CommMonitor.{nameof(MonitorServiceManager)}.RestartService ( {service.Address} ) FAILED. Exception: {ex}");
                        }
                        /// Don't rethrow
                    }
                }
            }

            // The info log entry is written only on this path, not when the Windows service
            // restart above succeeded.
            try
            {
                Log.Add(new LogEvent(987160, Log.DefaultComponent, UdLogSeverity.Info, string.Format(Resources.RestartOperation, service.ServiceName)));

                await service.ServiceControlAsync(ServiceControlAction.RestartService, null);
            }
            catch(Exception ex)
            {
                if (FailureLog.LogOn)
                {
                    FailureLog.Write($"CommMonitor.{nameof(MonitorServiceManager)}.RestartService ITSELF ( {service.Address} ) FAILED. Exception: {ex}");
                }
            }
        }

        /// <summary>
        /// Sends the RestartModems action to the given service, logging with the same
        /// RestartOperation text as a service restart and swallowing failures the same way.
        /// </summary>
        async Task IMonitorServiceManager.RestartModemsAsync(ICommunicationServiceClientData service)
        {
            try
            {
                Log.Add(new LogEvent(987161, Log.DefaultComponent, UdLogSeverity.Info, string.Format(Resources.RestartOperation, service.ServiceName)));

                await service.ServiceControlAsync(ServiceControlAction.RestartModems, null);
            }
            catch (Exception ex)
            {
                if (FailureLog.LogOn)
                {
                    FailureLog.Write($"CommMonitor.{nameof(MonitorServiceManager)}.RestartModems( {service} ) FAILED. Exception: {ex}");
                }
            }
        }

        /// <summary>
        /// Both enumerators come from the same iterator, so generic and non-generic enumeration
        /// yield identical sequences.
        /// </summary>
        IEnumerator<ICommunicationServiceClientData> IEnumerable<ICommunicationServiceClientData>.GetEnumerator() { return GetCommunicationServiceEnumerator(); }

        IEnumerator IEnumerable.GetEnumerator() { return GetCommunicationServiceEnumerator(); }

        #endregion

        #region Helpers

        static bool IsCommunicationService(Uri address)
        {
            // IsAbsoluteUri comes first because Scheme and AbsolutePath throw
            // InvalidOperationException on a relative Uri, and && stops before they are read.
            return address.IsAbsoluteUri &&
                StringComparer.OrdinalIgnoreCase.Equals("net.tcp", address.Scheme) &&
                StringComparer.OrdinalIgnoreCase.Equals("/ATS8550/CommunicationService/", address.AbsolutePath) &&
                StringComparer.OrdinalIgnoreCase.Equals(string.Empty, address.Query);
        }

        /// <summary>
        /// Linear search returning the name of the first service with that id, or an empty string
        /// when none matches; it backs the interface method and the operation log messages.
        /// </summary>
        string GetServiceDisplayName(int id)
        {
            foreach (ICommunicationServiceClientData service in ServiceManager)
            {
                if (service.ServiceId == id)
                {
                    return service.ServiceName;
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// Iterator that walks ServiceManager only as the caller advances, so each enumeration sees
        /// the services present at that moment and callers get the items without a reference to
        /// ServiceManager.
        /// </summary>
        IEnumerator<ICommunicationServiceClientData> GetCommunicationServiceEnumerator()
        {
            foreach (ICommunicationServiceClientData service in ServiceManager)
            {
                yield return service;
            }
        }
        #endregion Helpers
    }
}
