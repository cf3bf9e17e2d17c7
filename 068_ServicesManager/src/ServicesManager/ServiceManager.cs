/*
 * Tracks a set of remote communication-service connections, keyed by endpoint address, and moves
 * each one through a status cycle of checking, registering, working and unregistering for the
 * current application session. UpdateServices starts background work per connection:
 * Service_UpdaterInit rebuilds broken proxies, then RequestRegistryAsync reads the service
 * parameters and calls Service_ClientRegisterAsync when the session is not yet registered.
 * UnregisterAsync, GetPreferedServiceAsync and GetAvailableModemNetworkIdentifiersAsync query
 * every connection in parallel, gather results in concurrent collections and finish once all
 * per-service tasks end. Status and ServiceId on each ServiceConnection are shared state written
 * from these background tasks; failed remote calls are caught, mapped to NotFound or Faulted
 * (usually with ServiceId reset to 0) and logged. UpdaterInit wires channel faults to
 * Service_StatusChanged, so it must run after the connections exist for those faults to be
 * noticed.
 */
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.Threading.Tasks;
using RalroLin.Api;
using ServicesManager.CommunicationService;
using UdPluginApi.Utilities.Dbg;

namespace ServicesManager
{
    public sealed partial class ServiceManager : IServiceManager, IEnumerable
    {
        /// <summary>
        /// Connections keyed by endpoint Uri; ReCreateClientProxy swaps the value under the same
        /// key, and GetPreferedServiceAsync maps a reply back to its connection through this key.
        /// </summary>
        private readonly ConcurrentDictionary<Uri, ServiceConnection> services;
        private readonly ITraceStats traceStatistic;
        /// <summary>
        /// Sent to the service on registration; when it is Monitor, RequestRegistryAsync also asks
        /// for device info once a service is Working.
        /// </summary>
        private readonly RalroLin.Contract.CommunicationManager.ClientType clientType;
        /// <summary>
        /// May be null; when set, it is subscribed to the StatusChanged event of every connection
        /// rebuilt by ReCreateClientProxy.
        /// </summary>
        private readonly EventHandler<StatusEventArgs> statusChangedHandler;
        /// <summary>
        /// Handed to ServiceConnection.WithClient when a proxy is rebuilt, so the new client is
        /// created with this callback object.
        /// </summary>
        private readonly RalroLin.Contract.CommunicationManager.ICommunicationClient callback;
        /// <summary>
        /// Optional; GetPreferedServiceAsync calls it with the service name just before querying
        /// that service, so a caller can show progress.
        /// </summary>
        private readonly Action<string> progressUpdateAction;
        private readonly IApplicationEnvironmentInfo environmentInfo;
        private readonly IApplicationSession session;
        private readonly UdPluginApi.Utilities.IUdFailureLog failureLog;
        private readonly UdPluginApi.Framework.IUdDbConnectionFactory dbConnectionFactory;
        private readonly ILog log;

        public ServiceManager(ITraceFactory traceFactory, IApplicationEnvironmentInfo appEnvironment, IApplicationSession appSession,
            UdPluginApi.Framework.IUdDbConnectionFactory appDbFactory, UdPluginApi.Utilities.IUdFailureLog failureLog,
            ILog log, RalroLin.Contract.CommunicationManager.ClientType clientType, EventHandler<StatusEventArgs> statusChanged,
            RalroLin.Contract.CommunicationManager.ICommunicationClient callback, Action<string> progressUpdateAction)
        {
            // The statistic is created here, but no member in this class reads the field
            // afterwards.
            this.traceStatistic = traceFactory.CreateStat("UD:178932");
            this.services = new ConcurrentDictionary<Uri, ServiceConnection>();
            this.environmentInfo = appEnvironment;
            this.session = appSession;
            this.dbConnectionFactory = appDbFactory;
            this.failureLog = failureLog;
            this.log = log;
            this.clientType = clientType;
            this.statusChangedHandler = statusChanged;
            this.callback = callback;
            this.progressUpdateAction = progressUpdateAction;
        }

        /// <summary>
        /// These accessors only return the dependencies stored by the constructor; the methods
        /// below go through them rather than the fields.
        /// </summary>
        private IApplicationEnvironmentInfo AppEnvironment()
        {
            return this.environmentInfo;
        }

        private IApplicationSession AppSession()
        {
            return this.session;
        }

        private UdPluginApi.Utilities.IUdFailureLog FailureLog()
        {
            return this.failureLog;
        }

        private UdPluginApi.Framework.IUdDbConnectionFactory AppDbFactory()
        {
            return this.dbConnectionFactory;
        }

        private ILog Log()
        {
            return this.log;
        }

        /// <summary>
        /// Counts every stored connection whatever its status, so NotFound and Faulted ones are
        /// included.
        /// </summary>
        int IServiceManager.NumberOfDefinedServices
        {
            get { return this.services.Count; }
        }

        /// <summary>
        /// Subscribes Service_StatusChanged to the fault notification of each connection present
        /// now; a connection added or rebuilt later does not get this subscription from here.
        /// </summary>
        void IServiceManager.UpdaterInit()
        {
            foreach (var currentService in this.services.Values)
            {
                currentService.AddFaultedHandler(new EventHandler(this.Service_StatusChanged));
            }
        }

        /// <summary>
        /// Runs on a pool thread per connection (see UpdateServices); it first repairs a broken
        /// proxy, then marks the connection as being checked and starts RequestRegistryAsync
        /// without awaiting it.
        /// </summary>
        private void Service_UpdaterInit(ServiceConnection service)
        {
            try
            {
                // NotFound, Invalid and Faulted connections get a fresh proxy; the reassignment
                // matters because ReCreateClientProxy may return a different ServiceConnection
                // object, and the rest of the method, including the local function, must use that
                // one.
                switch (service.Status)
                {
                    case ServiceStatus.NotFound:
                    case ServiceStatus.Invalid:
                    case ServiceStatus.Faulted:
                        service = this.ReCreateClientProxy(service);
                        break;
                    default: break;
                }

                // If recreation failed, ReCreateClientProxy has set NotFound or Faulted, which
                // still falls in the first group here, so a registry check is attempted anyway.
                // Statuses not listed, such as Checking or CheckingWorking set by an earlier call,
                // are left alone, so a check already in progress is not started twice.
                switch (service.Status)
                {
                    case ServiceStatus.None:
                    case ServiceStatus.Ready:
                    case ServiceStatus.NotFound:
                    case ServiceStatus.Invalid:
                    case ServiceStatus.Faulted:
                        service.SetStatus(ServiceStatus.Checking);
                        // Task.Run is not awaited, so exceptions from RequestRegistryAsync never
                        // reach the catch blocks below; that method handles its own failures. The
                        // catches here cover recreation and status changes only.
                        Task.Run((Func<Task>) CheckRegistryTaks);
                        break;
                    // A Working service keeps its registration but is marked CheckingWorking so
                    // the check can tell it was working before.
                    case ServiceStatus.Working:
                        service.SetStatus(ServiceStatus.CheckingWorking);
                        Task.Run((Func<Task>)CheckRegistryTaks);
                        break;
                    default:
                        break;
                }
            }
            catch (EndpointNotFoundException exception) // service is not defined in configuration
            {
                service.SetStatus(ServiceStatus.NotFound);
                this.Log().Add(new LogEvent(987139, this.Log().DefaultComponent, UdPluginApi.UdLogSeverity.Information,
                    string.Format(LocalizedStrings.GetFourthText(), service.ServiceName)));
                if (this.FailureLog().LogOn)
                    this.FailureLog().Write(string.Format(@"Service Update Error for {0}", exception));
            }
            catch (CommunicationException exception) // service configured but not avaliable
            {
                service.SetStatus(ServiceStatus.Faulted);
                this.Log().Add(new LogEvent(987140, this.Log().DefaultComponent, UdPluginApi.UdLogSeverity.Information,
                    string.Format(LocalizedStrings.GetFourthText(), service.ServiceName)));
                if (this.FailureLog().LogOn)
                    this.FailureLog().Write(string.Format("Service Update Error for {0}", exception));
            }
            catch (Exception exception) // other non handled exceptions comming from services
            {
                service.SetStatus(ServiceStatus.Faulted);
                this.Log().Add(new LogEvent(987141, this.Log().DefaultComponent, UdPluginApi.UdLogSeverity.Information,
                    string.Format(LocalizedStrings.GetFourthText(), service.ServiceName)));
                if (this.FailureLog().LogOn)
                    this.FailureLog().Write(string.Format("Service Update Error for {0}", exception));
            }

            return;

            // Local function capturing the service variable; because it is started after the
            // reassignment above, it always checks the current connection.
            async Task CheckRegistryTaks()
            {
                await this.RequestRegistryAsync(service);
            }
        }

        /// <summary>
        /// Only connections whose status is Working are unregistered; the others finish their task
        /// at once. Each call runs in its own task and every exception is caught inside it, setting
        /// Faulted, so the returned task does not fault because of one service. With no connections
        /// it completes immediately.
        /// </summary>
        Task IServiceManager.UnregisterAsync()
        {
            var setInitTasks = new List<Task>();
            using(IEnumerator<ServiceConnection> servicesEnum = this.services.Values.GetEnumerator())
            {
                while(servicesEnum.MoveNext())
                {
                    var currentService = servicesEnum.Current;
                    setInitTasks.Add(Task.Run(async () =>
                    {
                        if (currentService.Status == ServiceStatus.Working)
                        {
                            try
                            {
                                this.Log().Add(new LogEvent(987138, this.Log().DefaultComponent,
                                    UdPluginApi.UdLogSeverity.Information, @"Unregistering " + currentService.ServiceName));
                                // The connection is cast to the service contract so the remote
                                // unregister runs over its channel, using this session's
                                // identifier.
                                await ((RalroLin.Contract.CommunicationManager.ICommunicationService)currentService).ClientUnregisterAsync(this.AppSession().SessionIdentifier);
                                // Ready means the channel is usable but this session is no longer
                                // registered, which is the state Service_ClientRegisterAsync
                                // expects before registering again.
                                currentService.SetStatus(ServiceStatus.Ready);
                            }
                            catch (AggregateException axe)
                            {
                                currentService.SetStatus(ServiceStatus.Faulted);

                                // Flatten merges nested aggregates; InnerException is the first
                                // inner exception, and the FirstOrDefault fallback only matters if
                                // it is null. Both branches below set Faulted and write the same
                                // log text.
                                var combinedException = axe.Flatten();
                                var excp = combinedException.InnerException ?? combinedException.InnerExceptions.FirstOrDefault();
                                var communicationException = excp as CommunicationException;
                                if(communicationException != null)
                                {
                                    if(this.FailureLog().LogOn)
                                    this.FailureLog().Write(string.Format(@"Unregister Error {0} ", communicationException));
                                }
                                else
                                {
                                    if(this.FailureLog().LogOn)
                                    this.FailureLog().Write(string.Format(@"Unregister Error {0} ", excp));
                                }
                            }
                            catch(CommunicationException exception)
                            {
                                currentService.SetStatus(ServiceStatus.Faulted);
                                if(this.FailureLog().LogOn)
                                this.FailureLog().Write(string.Format(@"Unregister Error {0} ", exception));
                            }
                            catch(Exception exception)
                            {
                                currentService.SetStatus(ServiceStatus.Faulted);
                                if(this.FailureLog().LogOn)
                                this.FailureLog().Write(string.Format(@"Unregister Error {0} ", exception));
                            }
                        }
                    }));
                }
            }
            return Task.WhenAll(setInitTasks);
        }

        /// <summary>
        /// Asks the service for its parameters for this session and stores the returned ServiceId.
        /// Registered leads to Working; otherwise the status is set to Ready so that
        /// Service_ClientRegisterAsync, which does nothing unless the status is Ready, will
        /// register. Any failure resets ServiceId to 0 and sets NotFound for an unreachable
        /// endpoint or Faulted for anything else.
        /// </summary>
        private async Task RequestRegistryAsync(ServiceConnection service)
        {
            try
            {
                var serviceParams = await ((RalroLin.Contract.CommunicationManager.ICommunicationService)service).GetServiceParamsAsync(this.AppSession().SessionIdentifier);
                service.ServiceId = serviceParams.ServiceId;

                if(serviceParams.Registered)
                {
                    service.SetStatus(ServiceStatus.Working);
                    this.Log().Add(new LogEvent(987142, this.Log().DefaultComponent, UdPluginApi.UdLogSeverity.Information,
                        $@"{service.ServiceName} Registered with service id={service.ServiceId} and ClientsNumber={serviceParams.ClientsNumber}"));
                }
                else
                {
                    // Setting Ready here is required: without it Service_ClientRegisterAsync would
                    // see Checking or CheckingWorking and return without registering.
                    service.SetStatus(ServiceStatus.Ready);
                    await this.Service_ClientRegisterAsync(service);
                }
                    
                // The Monitor also asks for device info, but only once the service is
                // Working. That can be from the params reply or from a successful registration.
                if(this.clientType == RalroLin.Contract.CommunicationManager.ClientType.Monitor)
                {
                    // The status is read again after a possible registration, so a failed
                    // registration (NotFound, Faulted, Invalid) skips the device-info request. If
                    // that request throws, the catches below still apply and turn a registered
                    // service into Faulted with ServiceId 0.
                    if(service.Status == ServiceStatus.Working)
                        await ((RalroLin.Contract.CommunicationManager.ICommunicationService)service).RequestDeviceInfoAsync(this.AppSession().SessionIdentifier);
                }
            }
            catch (AggregateException axe)
            {
                // An aggregate is unwrapped to its first inner exception and then handled like the
                // matching direct catch further down: endpoint not found gives NotFound, any other
                // exception gives Faulted.
                var combinedException = axe.Flatten();
                var excp = combinedException.InnerException ?? combinedException.InnerExceptions.FirstOrDefault();
                var endpointNotFoundException = excp as EndpointNotFoundException;

                if (endpointNotFoundException != null)
                {
                    service.ServiceId = 0;
                    service.SetStatus(ServiceStatus.NotFound);
                    this.Log().Add(new LogEvent(1576967, this.Log().DefaultComponent, UdPluginApi.UdLogSeverity.Information,
                        string.Format(LocalizedStrings.GetFourthText(), service.ServiceName)));
                    if (this.FailureLog().LogOn)
                        this.FailureLog()
                            .Write(string.Format(@"RequestRegistryAsync EndpointNotFoundException: {0}",
                                service, endpointNotFoundException));
                }
                else
                {
                    var communicationException = excp as CommunicationException;
                    if (communicationException != null)
                    {
                        service.ServiceId = 0;
                        service.SetStatus(ServiceStatus.Faulted);
                        this.Log().Add(new LogEvent(1576968, this.Log().DefaultComponent, UdPluginApi.UdLogSeverity.Information,
                            string.Format(LocalizedStrings.GetFourthText(), service.ServiceName)));
                        if (this.FailureLog().LogOn)
                            this.FailureLog()
                                .Write(string.Format(@"RequestRegistryAsync CommunicationException: {0}", service, communicationException));
                    }
                    else
                    {
                        service.ServiceId = 0;
                        service.SetStatus(ServiceStatus.Faulted);
                        this.Log().Add(new LogEvent(1576969, this.Log().DefaultComponent, UdPluginApi.UdLogSeverity.Information,
                            string.Format(LocalizedStrings.GetFourthText(), service.ServiceName)));
                        if (this.FailureLog().LogOn)
                            this.FailureLog()
                                .Write(string.Format("RequestRegistryAsync {0}: {1}", service, excp));
                    }
                        
                }
            }
            catch (EndpointNotFoundException exception)
            {
                service.ServiceId = 0;
                service.SetStatus(ServiceStatus.NotFound);
                this.Log().Add(new LogEvent(987143, this.Log().DefaultComponent, UdPluginApi.UdLogSeverity.Information,
                    string.Format(LocalizedStrings.GetFourthText(), service.ServiceName)));
                if (this.FailureLog().LogOn)
                    this.FailureLog()
                        .Write(string.Format(@"RequestRegistryAsync EndpointNotFoundException: {0}", service, exception));
            }
            catch (CommunicationException exception)
            {
                service.ServiceId = 0;
                service.SetStatus(ServiceStatus.Faulted);
                this.Log().Add(new LogEvent(987144, this.Log().DefaultComponent, UdPluginApi.UdLogSeverity.Information,
                    string.Format(LocalizedStrings.GetFourthText(), service.ServiceName)));
                if (this.FailureLog().LogOn)
                    this.FailureLog().Write(string.Format(@"RequestRegistryAsync CommunicationException: {0}", service, exception));
            }
            catch (Exception exception)
            {
                service.ServiceId = 0;
                service.SetStatus(ServiceStatus.Faulted);
                this.Log().Add(new LogEvent(987145, this.Log().DefaultComponent, UdPluginApi.UdLogSeverity.Information,
                    string.Format(LocalizedStrings.GetFourthText(), service.ServiceName)));
                if (this.FailureLog().LogOn)
                    this.FailureLog().Write(string.Format("RequestRegistryAsync {0}: {1}", service, exception));
            }
        }

        /// <summary>
        /// Yields the current connection objects one by one; enumerating a ConcurrentDictionary
        /// does not throw when another thread changes it meanwhile.
        /// </summary>
        IEnumerator IEnumerable.GetEnumerator()
        {
            foreach(var service in this.services.Values)
            {
                yield return service;
            }
        }

        /// <summary>
        /// Fire-and-forget: one pool task per connection runs Service_UpdaterInit and nothing is
        /// awaited, so the method returns before any check finishes and callers must watch the
        /// status changes instead.
        /// </summary>
        void IServiceManager.UpdateServices()
        {
            foreach (var currentService in this.services.Values)
            {
                Task.Run(() =>
                {
                    this.Service_UpdaterInit(currentService);
                });
            }
        }

        /// <summary>
        /// Queries every available service in parallel. It prefers one where this session is
        /// registered and otherwise takes any service that answered. The result is null
        /// when no service answered. The id in the tuple is the one stored when that service
        /// replied.
        /// </summary>
        Task<Tuple<RalroLin.Contract.CommunicationManager.ICommunicationService, int>> IServiceManager.GetPreferedServiceAsync()
        {
            // RunContinuationsAsynchronously keeps a caller's await continuation from running
            // inline on the thread that completes the result inside ContinueWith.
            var completionSource = new TaskCompletionSource<Tuple<RalroLin.Contract.CommunicationManager.ICommunicationService, int>>(TaskCreationOptions.RunContinuationsAsynchronously);
            var availableServices = new ConcurrentBag<ServiceParamsContext>();
            var notAvailableServices = new ConcurrentBag<ServiceConnection>();

            var taskList = new List<Task>();
            using(IEnumerator<KeyValuePair<Uri, ServiceConnection>> servicesEnum = this.services.GetEnumerator())
            {
                while(servicesEnum.MoveNext())
                {
                    var currentService = servicesEnum.Current;
                    taskList.Add(Task.Run(async () =>
                    {
                        try
                        {
                            // Connections that report themselves unavailable are skipped entirely:
                            // they are not queried, not reported to the progress action and not
                            // put into either bag.
                            if(currentService.Value.IsServiceAvailable())
                            {
                                this.progressUpdateAction?.Invoke(currentService.Value.ServiceName);
                                var serviceParams = await ((RalroLin.Contract.CommunicationManager.ICommunicationService)currentService.Value).GetServiceParamsAsync(this.AppSession().SessionIdentifier);
                                // The id is written back onto the connection, so the tuple built
                                // later and GetServiceId both see the value from this reply.
                                currentService.Value.ServiceId = serviceParams.ServiceId;
                                // The reply is paired with the dictionary key so the continuation
                                // can find the connection again by endpoint.
                                var prioritizedService = new ServiceParamsContext(serviceParams, currentService.Key);
                                availableServices.Add(prioritizedService);
                            }
                        }
                        catch(AggregateException axe)
                        {
                            var combinedException = axe.Flatten();
                            var excp = combinedException.InnerException ?? combinedException.InnerExceptions.FirstOrDefault();
                            var endpointNotFoundException = excp as EndpointNotFoundException;
                            if(endpointNotFoundException != null)
                            {
                                // Endpoint and communication failures put the connection into
                                // notAvailableServices; other exception types are only logged.
                                // Either way the service is absent from availableServices and
                                // cannot be chosen.
                                notAvailableServices.Add(currentService.Value);
                                if (this.FailureLog().LogOn)
                                    this.FailureLog().Write(string.Format(@"GetServiceParams {0}: {1}", currentService.Key, endpointNotFoundException));
                            }
                            else
                            {
                                var communicationException = excp as CommunicationException;
                                if(communicationException != null)
                                {
                                    notAvailableServices.Add(currentService.Value);
                                    if (this.FailureLog().LogOn)
                                        this.FailureLog().Write(string.Format(@"GetServiceParams {0}: {1}", currentService.Key, communicationException));
                                }
                                else
                                {
                                    if (this.FailureLog().LogOn)
                                        this.FailureLog().Write(string.Format(@"GetServiceParams {0}: {1}", currentService.Key, axe));
                                }
                            }
                        }
                        catch(EndpointNotFoundException exception)
                        {
                            notAvailableServices.Add(currentService.Value);
                            if (this.FailureLog().LogOn)
                                this.FailureLog().Write(string.Format(@"GetServiceParams {0}: {1}", currentService.Key, exception));
                        }
                        catch(CommunicationException exception)
                        {
                            notAvailableServices.Add(currentService.Value);
                            if (this.FailureLog().LogOn)
                                this.FailureLog().Write(string.Format(@"GetServiceParams {0}: {1}", currentService.Key, exception));
                        }
                        catch(Exception exception)
                        {
                            if (this.FailureLog().LogOn)
                                this.FailureLog().Write(string.Format(@"GetServiceParams {0}: {1}", currentService.Key, exception));
                        }
                    }));
                }
            }

            // ContinueWith runs whether or not the per-service tasks faulted, and each task
            // catches its own exceptions, so the completion source always gets a result.
            Task.WhenAll(taskList).ContinueWith(x =>
            {
                try
                {
                    // A registered reply wins; otherwise any reply. ConcurrentBag has no defined
                    // order, so among several equal candidates the pick is arbitrary. Example: A
                    // answered unregistered, B answered registered, C threw, so B is chosen; if
                    // only A answered, A is chosen; if none answered, null.
                    var preferedService = availableServices.FirstOrDefault(s => s.GetServiceParams().Registered) ?? availableServices.FirstOrDefault();
                    ServiceConnection service = null;
                    if(preferedService != null)
                        this.services.TryGetValue(preferedService.GetEndpoint(), out service);

                    // The id is read from the connection at this moment, so an update made after
                    // its reply also shows up in the tuple.
                    completionSource.TrySetResult(service != null
                        ? Tuple.Create<RalroLin.Contract.CommunicationManager.ICommunicationService, int>(service, service.ServiceId)
                        : null);
                }
                catch(Exception exception)
                {
                    if(this.FailureLog().LogOn)
                        this.FailureLog().Write(string.Format("(Inside Continue With) GetPreferedServiceAsync {0}", exception));
                    // Any failure in the selection still completes the task, with null, so an
                    // awaiting caller is never left waiting.
                    completionSource.TrySetResult(null);
                }
            });

            return completionSource.Task;
        }

        /// <summary>
        /// Returns the id of the first connection whose channel matches the given object; 0 means
        /// no match, which is also the value stored after failed calls, so 0 cannot tell the two
        /// cases apart.
        /// </summary>
        int IServiceManager.GetServiceId(object service)
        {
            foreach(var currentService in this.services.Values)
            {
                if(currentService.IsSameChannel(service))
                    return currentService.ServiceId;
            }

            return 0;
        }

        /// <summary>
        /// Queries every connection, whatever its status, and gathers the keys of
        /// PSTNChannelsDefined from each reply into one array. Keys are not de-duplicated and their
        /// order is not defined: if service 1 reports n1 and n2 and service 2 reports n2, the array
        /// holds three entries with n2 twice. A failing service adds nothing, and with none the
        /// result is an empty array.
        /// </summary>
        Task<string[]> IServiceManager.GetAvailableModemNetworkIdentifiersAsync()
        {
            var availablePstn = new ConcurrentBag<string>();
            var taskList = new List<Task>();

            using(IEnumerator<ServiceConnection> servicesEnum = this.services.Values.GetEnumerator())
            {
                while (servicesEnum.MoveNext())
                {
                    RalroLin.Contract.CommunicationManager.ICommunicationService currentService = servicesEnum.Current;
                    taskList.Add(Task.Run(async () =>
                    {
                        try
                        {
                            if(currentService != null)
                            {
                                var serviceParams = await currentService.GetServiceParamsAsync(this.AppSession().SessionIdentifier);
                                // A reply without a PSTN channel map adds nothing instead of
                                // throwing.
                                if(serviceParams.PSTNChannelsDefined != null)
                                {
                                    foreach(var pstnNetworkId in serviceParams.PSTNChannelsDefined.Select(pstnIdWithChCount => pstnIdWithChCount.Key))
                                    {
                                        availablePstn.Add(pstnNetworkId);
                                    }
                                }
                            }
                        }
                        catch(AggregateException axe)
                        {
                            var combinedException = axe.Flatten();
                            var excp = combinedException.InnerException ?? combinedException.InnerExceptions.FirstOrDefault();
                            if(this.FailureLog().LogOn)
                                this.FailureLog().Write(string.Format("GetAvailablePstnIdsAsync {0}", excp));
                        }
                        catch(Exception exception)
                        {
                            if(this.FailureLog().LogOn)
                                this.FailureLog().Write(string.Format("GetAvailablePstnIdsAsync {0}", exception));
                        }
                    }));
                }
            }

            var completion = new TaskCompletionSource<string[]>(TaskCreationOptions.RunContinuationsAsynchronously);
            // Each task catches its own exceptions, so the continuation always runs SetResult once
            // with whatever the bag holds.
            Task.WhenAll(taskList).ContinueWith(t =>
            {
                var pstnsArray = availablePstn.ToArray();
                completion.SetResult(pstnsArray);
            });

            return completion.Task;
        }

        /// <summary>
        /// Only the channels are aborted; status and ServiceId are not changed here, and an
        /// exception from one abort stops the loop for the connections after it.
        /// </summary>
        void IServiceManager.AbortAllServices()
        {
            foreach(var currentService in this.services.Values)
            {
                currentService.AbortChannel();
            }
        }

        /// <summary>
        /// Returns false when no connection has the given id, when the remote call fails, or when
        /// the predicate throws, since the predicate runs inside the try; otherwise it returns
        /// whatever the predicate returns for the fresh parameters.
        /// </summary>
        async Task<bool> IServiceManager.TestServiceParams(int serviceId, Predicate<RalroLin.Contract.CommunicationManager.ServiceParams> valuesTest)
        {
            var comSvc = this.GetCommunicationServiceById(serviceId);
            if(comSvc == null)
                return false;

            try
            {
                var serviceParams = await comSvc.GetServiceParamsAsync(this.AppSession().SessionIdentifier);
                return valuesTest(serviceParams);
            }
            catch(Exception exception)
            {
                if(this.FailureLog().LogOn)
                    this.FailureLog().Write(string.Format("TestServiceParams for {0}; {1}", serviceId, exception));
                return false;
            }  
        }

        /// <summary>
        /// Aborts the old channel and builds a client from the same connection with the stored
        /// callback. Only the constructor's status handler is attached to the result, and the
        /// dictionary entry is replaced only if the address is already a key, so this never adds a
        /// new entry. The returned object is what callers must keep using.
        /// </summary>
        private ServiceConnection ReCreateClientProxy(ServiceConnection service)
        {
            try
            {
                service.AbortChannel();
                service = service.WithClient(this.callback);
                // Warning 618 flags use of an obsolete member; it is silenced only around this
                // subscription.
                if(this.statusChangedHandler != null)
#pragma warning disable 618
                    service.StatusChanged += this.statusChangedHandler.Invoke;
#pragma warning restore 618

                if(this.services.ContainsKey(service.Address))
                    this.services[service.Address] = service;

                this.Log().Add(new LogEvent(987152, this.Log().DefaultComponent, UdPluginApi.UdLogSeverity.Information,
                    string.Format(LocalizedStrings.GetFirstText(), service.ServiceName)));
            }
            catch(EndpointNotFoundException exception) // service is not defined in configuration
            {
                // On failure the status is set on whichever object the variable holds at that
                // point: the original connection if WithClient threw, the new one if a later step
                // threw.
                service.SetStatus(ServiceStatus.NotFound);
                this.Log().Add(new LogEvent(987153, this.Log().DefaultComponent, UdPluginApi.UdLogSeverity.Information,
                    string.Format(LocalizedStrings.GetFourthText(), service.ServiceName)));
                if(this.FailureLog().LogOn)
                    this.FailureLog().Write(string.Format(@"ReCreateClientProxyAsync EndpointNotFoundException for {0}; {1}", service, exception));
            }
            catch(Exception exception)
            {
                service.SetStatus(ServiceStatus.Faulted);
                this.Log().Add(new LogEvent(987154, this.Log().DefaultComponent, UdPluginApi.UdLogSeverity.Information,
                    string.Format(LocalizedStrings.GetFourthText(), service.ServiceName)));
                if(this.FailureLog().LogOn)
                    this.FailureLog().Write(string.Format(@"ReCreateClientProxyAsync Exception for {0}; {1}", service, exception));
            }

            return service;
        }

        /// <summary>
        /// Registers this session with the service, but only when the status is Ready; callers such
        /// as RequestRegistryAsync set Ready first. Status goes Ready to Registering, then Working
        /// on success, NotFound, Faulted or Invalid on failure.
        /// </summary>
        private async Task Service_ClientRegisterAsync(ServiceConnection service)
        {
            if (service.Status != ServiceStatus.Ready)
                return;

            this.Log().Add(new LogEvent(987155, this.Log().DefaultComponent, UdPluginApi.UdLogSeverity.Information,
                @"Attempt to ClientRegister the service again while it is working " + service.ServiceName));

            try
            {
                service.SetStatus(ServiceStatus.Registering);
                // Sends the session identifier, the client type and the database UID of the
                // application environment; the third argument is always null here.
                await ((RalroLin.Contract.CommunicationManager.ICommunicationService)service).ClientRegisterAsync(this.AppSession().SessionIdentifier, this.clientType, null, this.AppEnvironment().DatabaseUID);
                service.SetStatus(ServiceStatus.Working);
                this.Log().Add(new LogEvent(987146, this.Log().DefaultComponent, UdPluginApi.UdLogSeverity.Information,
                    string.Format(LocalizedStrings.GetThirdText(), service.ServiceName)));
            }
            catch (AggregateException axe)
            {
                var combinedException = axe.Flatten();
                var excp = combinedException.InnerException ?? combinedException.InnerExceptions.FirstOrDefault();
                var endpointNotFoundException = excp as EndpointNotFoundException;

                if (endpointNotFoundException != null)
                {
                    service.ServiceId = 0;
                    service.SetStatus(ServiceStatus.NotFound);
                    this.Log().Add(new LogEvent(987147, this.Log().DefaultComponent, UdPluginApi.UdLogSeverity.Information,
                        string.Format(LocalizedStrings.GetFourthText(), service.ServiceName)));
                    if (this.FailureLog().LogOn)
                        this.FailureLog().Write(string.Format(@"Service_ClientRegisterAsync Aggregated EndpointNotFoundException: {0}",
                            endpointNotFoundException));
                }
                else
                {
                    // FaultException<ErrorHandling> is a CommunicationException too, so it is
                    // tested before the generic communication case.
                    var faultException = excp as FaultException<ErrorHandling>;
                    if (faultException != null)
                    {
                        service.SetStatus(ServiceStatus.Faulted);
                        // Faulted is set first and then replaced by Invalid for this error code;
                        // in that case ServiceId is kept, while any other fault code resets it to
                        // 0.
                        if (faultException.Detail.Code == ErrorCode.InvalidClientAndServiceDatabaseError)
                        {
                            service.SetStatus(ServiceStatus.Invalid);
                            this.Log().Add(new LogEvent(987148, this.Log().DefaultComponent,
                                UdPluginApi.UdLogSeverity.Information,
                                string.Format(LocalizedStrings.GetFourthText() + @" (Reason: {1})",
                                    service.ServiceName,faultException.Reason)));
                        }
                        else
                        {
                            service.ServiceId = 0;
                            this.Log().Add(new LogEvent(987149, this.Log().DefaultComponent,
                                UdPluginApi.UdLogSeverity.Information,
                                string.Format(LocalizedStrings.GetFourthText(), service.ServiceName)));
                        }

                        if (this.FailureLog().LogOn)
                            this.FailureLog().Write(string.Format(@"Service_ClientRegisterAsync FaultException: {0}", faultException));
                    }
                    else
                    {
                        // An inner exception that is neither endpoint-not-found, fault nor
                        // communication is not logged and changes nothing, so the status stays
                        // Registering.
                        var communicationException = excp as CommunicationException;
                        if (communicationException != null)
                        {
                            service.ServiceId = 0;
                            service.SetStatus(ServiceStatus.Faulted);
                            this.Log().Add(new LogEvent(987150, this.Log().DefaultComponent, UdPluginApi.UdLogSeverity.Information,
                                string.Format(LocalizedStrings.GetFourthText(), service.ServiceName)));
                            if (this.FailureLog().LogOn)
                                this.FailureLog().Write(string.Format(@"Service_ClientRegisterAsync CommunicationException: {0}", communicationException));
                        }
                    }
                }
            }
            catch (EndpointNotFoundException exception)
            {
                // Direct exceptions only update the status and the failure log; unlike the
                // aggregate path they write no LogEvent and do not reset ServiceId.
                service.SetStatus(ServiceStatus.NotFound);
                if (this.FailureLog().LogOn)
                    this.FailureLog()
                        .Write(string.Format(@"Service_ClientRegisterAsync EndpointNotFoundException: {0}", service, exception));
            }
            catch (CommunicationException exception)
            {
                service.SetStatus(ServiceStatus.Faulted);
                if (this.FailureLog().LogOn)
                    this.FailureLog().Write(string.Format(@"Service_ClientRegisterAsync CommunicationException: {0}", service, exception));
            }
            catch (Exception exception)
            {
                service.SetStatus(ServiceStatus.Faulted);
                if (this.FailureLog().LogOn)
                    this.FailureLog().Write(string.Format(@"Service_ClientRegisterAsync Exception: {0}", service, exception));
            }
        }

        /// <summary>
        /// Fault handler attached by UpdaterInit: every connection whose channel is the sender is
        /// set to Faulted and aborted, so the next UpdateServices pass will rebuild its proxy.
        /// Exceptions are only logged, since nothing above an event handler would catch them.
        /// </summary>
        private void Service_StatusChanged(object sender, EventArgs e)
        {
            try
            {
                // ReSharper disable once LoopCanBeConvertedToQuery
                foreach(var service in this.services.Values)
                {
                    if(service.IsSameChannel(sender))
                    {
                        this.Log().Add(new LogEvent(987156, this.Log().DefaultComponent, UdPluginApi.UdLogSeverity.Information,
                            @"Status has changed to NotFound, for service " + service.ServiceName));
                        service.SetStatus(ServiceStatus.Faulted);
                        service.AbortChannel();
                    }
                }
            }
            catch(Exception exception)
            {
                if(this.FailureLog().LogOn)
                    this.FailureLog().Write(string.Format("Service_StatusChanged {0}:{1}; Exception: {2}",
                        sender, e, exception));
            }
        }
    }
}
