namespace CommunicationManager
{
    using System;
    using System.ServiceModel;
    using RalroLin.Api;
    using RalroLin.Contract.CommunicationManager;
    using UdPluginApi;
    using ZalvaRel.IoC;

    /// <summary>
    /// The communication service as its hosts see it: one instance, hosted by a ServiceHost, serves
    /// every client over IPanelConnection and hands each call to the part of the service that does
    /// the job. A failing call reaches the client as a fault carrying ErrorHandling.
    /// </summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, ConcurrencyMode = ConcurrencyMode.Multiple)]
    public class WCFCommService : IPanelConnection
    {
        private readonly IServiceProvider services;

        /// <summary>
        /// Builds the service's parts on top of the host's application tools.
        /// </summary>
        public WCFCommService(IServiceProvider serviceProvider)
        {
            services = IocConfiguration.BuildServiceProvider(serviceProvider);
        }

        /// <summary>
        /// Called before the host opens; the host's endpoints come from its configuration.
        /// </summary>
        public void BeforeInitialize(ServiceHost host)
        {
            services.Resolve<ActivityLog>().LogEvent(LogCategory.Request, "BeforeInitialize({0})", host.Description.Name);
        }

        /// <summary>
        /// Starts the service behind the open host: database, licence, plug-ins and device
        /// watching. False when the service may not run (the licence limits) or failed to start.
        /// </summary>
        public bool ServiceInitialize(string culture, Action<Exception> onError)
        {
            return services.Resolve<IServiceStarter>().Authenticate(services, culture, onError);
        }

        /// <summary>
        /// Called once the service runs; logs the addresses the clients reach it at.
        /// </summary>
        public void AfterInitialize(ServiceHost host)
        {
            foreach (var endpoint in host.Description.Endpoints)
            {
                services.Resolve<ActivityLog>().LogEvent(LogCategory.Request, "AfterInitialize: {0}", endpoint.Address);
            }
        }

        /// <summary>
        /// Releases every client's devices and ends the service's session.
        /// </summary>
        public void ServiceCleanup()
        {
            services.Resolve<IJob>().Refresh();
        }

        private static FaultException<ErrorHandling> Fault(Exception exception)
        {
            return new FaultException<ErrorHandling>(new ErrorHandling(exception, ErrorCode.Unspecified), new FaultReason(exception.Message));
        }

        private static void Call(Action action)
        {
            try
            {
                action();
            }
            catch (FaultException)
            {
                throw;
            }
            catch (Exception exception)
            {
                throw Fault(exception);
            }
        }

        private static T Call<T>(Func<T> function)
        {
            try
            {
                return function();
            }
            catch (FaultException)
            {
                throw;
            }
            catch (Exception exception)
            {
                throw Fault(exception);
            }
        }

        public bool Initialize(string culture)
        {
            return Call(() =>
            {
                services.Resolve<ApplicationSettings>().LogMessage(culture);
                return true;
            });
        }

        public void ServiceControl(ServiceControlAction serviceControlAcion, params object[] args)
        {
            Call(() => services.Resolve<IServiceControl>().SendServiceControl(serviceControlAcion, args));
        }

        /// <summary>
        /// Nothing is held for the calling client between calls, so there is nothing to finish.
        /// </summary>
        public void Done()
        {
        }

        public bool ExecuteFullUpload(int clientIdentifier, int deviceIdentifier)
        {
            return Call(() => services.Resolve<IFullUploadHandler>().ExecuteFullUpload(clientIdentifier, deviceIdentifier));
        }

        public bool ExecuteCommand(int clientIdentifier, int deviceIdentifier, int commandId, params object[] args)
        {
            return Call(() => services.Resolve<ICommandRunner>().ExecuteCommand(clientIdentifier, deviceIdentifier, commandId, args));
        }

        public void StartCommandAndControl(int clientIdentifier, int deviceIdentifier)
        {
            Call(() => services.Resolve<ICommandControlStarter>().StartCommandAndControl(clientIdentifier, deviceIdentifier));
        }

        public void StopCommandAndControl(int clientIdentifier, int deviceIdentifier)
        {
            Call(() => services.Resolve<IConnectionReadyHandler>().StopCommandAndControl(clientIdentifier, deviceIdentifier));
        }

        public void ReconnectCommandAndControl(int clientIdentifier, int deviceIdentifier, string login)
        {
            Call(() => services.Resolve<IReconnectHandler>().ReconnectCommandAndControl(clientIdentifier, deviceIdentifier, login));
        }

        public ServiceDeviceInfo VerifyAccountCode(int clientIdentifier, int deviceIdentifier, Uri connectionString)
        {
            return Call(() => services.Resolve<IAccountCodeVerifier>().VerifyAccountCode(clientIdentifier, deviceIdentifier, connectionString));
        }

        public bool ConnectToDevice(int clientIdentifier, ServiceDeviceInfo info, UdAccVerificationAction action)
        {
            return Call(() => services.Resolve<IDeviceAccessVerifier>().VerifyAccess(clientIdentifier, info, action));
        }

        public void Disconnect(int clientIdentifier, int deviceIdentifier)
        {
            Call(() => services.Resolve<IDisconnectHandler>().CloseDevice(deviceIdentifier));
        }

        public void Cancel(int clientIdentifier, int deviceIdentifier)
        {
            Call(() => services.Resolve<IProcessEventHandler>().Cancel(clientIdentifier, deviceIdentifier));
        }

        public void DeviceSelected(int clientIdentifier, int deviceIdentifier, AccessType accessType, params object[] args)
        {
            Call(() => services.Resolve<IPanelSelector>().NotifyAccess(clientIdentifier, deviceIdentifier, accessType, args));
        }

        public void DeviceUnselected(int clientIdentifier, int deviceIdentifier)
        {
            Call(() => services.Resolve<IDeviceUnselectHandler>().DeviceUnselected(clientIdentifier, deviceIdentifier));
        }

        public void ClientRegister(int clientIdentifier, ClientType clientType, string connectionString, string databaseUid)
        {
            Call(() => services.Resolve<IPanelService>().RegisterClient(clientIdentifier, clientType, connectionString, databaseUid));
        }

        /// <summary>
        /// The client gives up every device it holds and leaves the registry.
        /// </summary>
        public void ClientUnregister(int clientIdentifier)
        {
            Call(() =>
            {
                ClientRegistry clients = services.Resolve<ClientRegistry>();
                if (clients.TryGetClient(clientIdentifier, out IClientSession client))
                {
                    DeviceSelector selector = services.Resolve<DeviceSelector>();
                    foreach (int deviceIdentifier in client.GetAccess().GetDeviceIds())
                    {
                        selector.GiveUpDevice(clientIdentifier, deviceIdentifier);
                    }
                    clients.RemoveClient(clientIdentifier);
                }
            });
        }

        public ServiceDeviceInfo GetPhysicalDeviceInfo(int clientIdentifier, int deviceIdentifier)
        {
            return Call(() => services.Resolve<IDeviceInfoResolver>().FetchServiceDevice(clientIdentifier, deviceIdentifier));
        }

        public OHRequestResult OHRequest(int clientIdentifier, int deviceIdentifier, string OHRequest)
        {
            return Call(() => services.Resolve<IOhRequestSender>().SendOHRequest(clientIdentifier, deviceIdentifier, OHRequest));
        }

        public void DiscoverDevice(int clientIdentifier, Uri connectionString, Guid pluginIdentifier)
        {
            Call(() => services.Resolve<DiscoveryListenerBase>().Discover(clientIdentifier, connectionString, pluginIdentifier));
        }

        public void CancelDiscoverDevice(int clientIdentifier, Guid deviceIdentifier, Uri connectionString)
        {
            Call(() => services.Resolve<IDiscoveryCallback>().CancelDiscoverDevice(clientIdentifier, deviceIdentifier, connectionString));
        }

        public ImportDeviceStatus ImportNewDevice(int clientIdentifier, int deviceIdentifier, Guid pluginIdentifier, string authorizationParameters, Uri connectionString)
        {
            return Call(() => services.Resolve<IDeviceDiscovery>().ImportNewDevice(clientIdentifier, deviceIdentifier, pluginIdentifier, authorizationParameters, connectionString));
        }

        public ImportDeviceStatus AssignDevice(int clientIdentifier, int deviceIdentifier, Guid currentPhysicalIdentifier, Guid oldPhysicalIdentifier, string authorizationParameters, Uri connectionString)
        {
            return Call(() => services.Resolve<IDeviceImporter>().AssignDevice(clientIdentifier, deviceIdentifier, currentPhysicalIdentifier, oldPhysicalIdentifier, authorizationParameters, connectionString));
        }

        public ImportDeviceStatus ResolveDevice(int clientIdentifier, ServiceDeviceInfo deviceInfo, UdAccVerificationAction action)
        {
            return Call(() => services.Resolve<IImportDeviceHandler>().ImportDevice(clientIdentifier, deviceInfo, action));
        }

        public void PerformOperation(int clientIdentifier, int deviceIdentifier, int deviceType, int commandId, int[] deviceList, int actionType, params object[] args)
        {
            Call(() => services.Resolve<ICcOperationReceiver>().PerformOperation(clientIdentifier, deviceIdentifier, deviceType, commandId, deviceList, actionType, args));
        }

        public void RequestDeviceFlags(int clientIdentifier, int deviceIdentifier, int deviceType)
        {
            Call(() => services.Resolve<IStateChangeHandler>().RequestDeviceFlags(clientIdentifier, deviceIdentifier, deviceType));
        }

        public int RequestEngineerResetCode(int clientIdentifier, int deviceIdentifier)
        {
            return Call(() => services.Resolve<IResetCodeProvider>().RequestEngineerResetCode(clientIdentifier, deviceIdentifier));
        }

        public void RequestReport(int clientIdentifier, int deviceIdentifier, DocumentType documentType, ContentType contentType, params object[] args)
        {
            Call(() => services.Resolve<IRequestHandler>().RequestReport(clientIdentifier, deviceIdentifier, documentType, contentType, args));
        }

        public ModemStatus[] GetModemStatus()
        {
            return Call(() => services.Resolve<IModemService>().GetModemStatuses());
        }

        public ServiceParams GetServiceParams(int clientIdentifier)
        {
            return Call(() => services.Resolve<IServiceParamsProvider>().GetServiceParams(clientIdentifier));
        }

        public void RequestDeviceInfo(int clientIdentifier)
        {
            Call(() => services.Resolve<IDeviceInfoRequestHandler>().RequestDeviceInfo(clientIdentifier));
        }

        public bool ChangeClientType(int clientIdentifier, ClientType clientType)
        {
            return Call(() => services.Resolve<IClientRegistry>().ChangeClientType(clientIdentifier, clientType));
        }
    }
}
