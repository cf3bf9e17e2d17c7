using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.ServiceModel;
using System.Threading;
using CommunicationManager;
using RalroLin;
using RalroLin.Api;
using RalroLin.Contract.CommunicationManager;
using Tests.ConfigurationConfig;
using UdPluginApi;
using UdPluginApi.Data;
using UdPluginApi.Events;
using UdPluginApi.Framework;
using UdPluginApi.Utilities;
using Xunit;
using ZalvaRel.IoC;

namespace CommService.Tests
{
    /// <summary>
    /// The communication service as CommServiceApplication hosts it (WCFCommService in a ServiceHost,
    /// net.tcp on 127.0.0.1), reached by a duplex client, over an application database on the SQL
    /// Server stand-in; the service's start (database and licence) is not run, and the database
    /// identity comes from a test environment.
    /// </summary>
    public sealed class CommServiceTests : IDisposable
    {
        private const string DatabaseUid = "5D1F3A0C-TEST";

        private readonly ApplicationDatabase database = new ApplicationDatabase();
        private readonly WCFCommService service;
        private readonly ServiceHost host;
        private readonly DuplexChannelFactory<IPanelConnection> factory;
        private readonly IPanelConnection client;
        private readonly CallbackRecorder callbacks = new CallbackRecorder();

        public CommServiceTests()
        {
            IServiceProvider appTools = IocExtensions.RegisterAppTools(IocBuilder.Create(null), DefaultAppType.MINETEC, SessionType.Primary, Guid.Empty)
                .RegisterInstance<IUdDbConnectionFactory>(database)
                .RegisterInstance<IUdEnvironmentInfo>(database)
                .Register<IApplicationEnvironmentInfo>(sp => new TestEnvironment())
                .ToServiceProvider();
            service = new WCFCommService(appTools);
            host = new ServiceHost(service);
            string address = "net.tcp://127.0.0.1:" + FreePort() + "/CommServiceTests/";
            host.AddServiceEndpoint(typeof(IPanelConnection), new NetTcpBinding(), address);
            host.Open();
            factory = new DuplexChannelFactory<IPanelConnection>(new InstanceContext(callbacks), new NetTcpBinding(), new EndpointAddress(address));
            client = factory.CreateChannel();
        }

        public void Dispose()
        {
            // Closing a duplex channel waits for its timeout under Mono; Abort returns at once.
            ((IClientChannel)client).Abort();
            factory.Abort();
            host.Abort();
            database.Dispose();
        }

        [Fact]
        public void RegisteredMonitorGetsStateAndProgressCallbacks()
        {
            client.ClientRegister(11, ClientType.Monitor, null, DatabaseUid);

            object router = Services().Resolve<DeviceEventDispatcher>();
            ((DeviceEventDispatcher)router).NotifyConnectionState(new EventUdConnectionStateChangedParameters(7, UdDeviceState.Online));
            router.GetType().GetMethod("OnProgress", BindingFlags.Instance | BindingFlags.NonPublic)
                .Invoke(router, new object[] { null, new EventUdProgressParameters(true, "upload", "step", 40, 7, UdProgressError.None, 0, false) });

            Assert.True(callbacks.State.Wait(TimeSpan.FromSeconds(10)));
            Assert.Equal(Tuple.Create(7, UdDeviceState.Online), callbacks.LastState);
            Assert.True(callbacks.Progress.Wait(TimeSpan.FromSeconds(10)));
            Assert.Equal(40, callbacks.LastProgress);
        }

        [Fact]
        public void ServiceParamsCountTheRegisteredClient()
        {
            client.ClientRegister(12, ClientType.Monitor, null, DatabaseUid);

            ServiceParams registered = client.GetServiceParams(12);
            ServiceParams unknown = client.GetServiceParams(99);

            Assert.Equal(1, registered.ClientsNumber);
            Assert.True(registered.Registered);
            Assert.False(unknown.Registered);
        }

        [Fact]
        public void MonitorsDeviceListCallAnswers()
        {
            // The service holds no device here: a held device's info is read with hidden SQL
            // (the plug-in GUID), so the list the call replays stays empty.
            client.ClientRegister(13, ClientType.Monitor, null, DatabaseUid);

            client.RequestDeviceInfo(13);

            Assert.True(client.GetServiceParams(13).Registered);
        }

        [Fact]
        public void ServiceControlAnswersAndABadCallFaultsWithItsCode()
        {
            client.ServiceControl(ServiceControlAction.RestartModems);

            // Suspending a modem needs the modem's identifier; without it the call fails. The fault
            // is taken from the service object itself: Mono's duplex client cannot read a SOAP
            // fault (the call waits for its timeout instead).
            var fault = Assert.Throws<FaultException<ErrorHandling>>(() => service.ServiceControl(ServiceControlAction.SuspendModem));
            Assert.Equal(ErrorCode.Unspecified, fault.Detail.Code);
        }

        /// <summary>
        /// The service's start (ServiceInitialize, as CommServiceApplication's OnStart calls it) on a
        /// multi-user application database with one communication service: the licence refuses it
        /// (the licensing stand-in allows no service), without an error. Replaced are only what the
        /// start reaches through hidden strings before the check: 069's database start (plug-in id)
        /// and the location of the service's settings.
        /// </summary>
        [Fact]
        public void StartIsRefusedByTheLicence()
        {
            using (var database = new ApplicationDatabase())
            {
                var failures = new List<string>();
                var environment = new TestEnvironment();
                var settings = new SettingsFile(System.IO.Path.Combine(database.Folder, "ServiceSettings.xml"));
                new ZalvaRel.Settings.ServiceSettings().SaveToFile(settings.Service);
                IServiceProvider appTools = IocExtensions.RegisterAppTools(IocBuilder.Create(null), DefaultAppType.MINETEC, SessionType.Primary, Guid.Empty)
                    .RegisterInstance<IUdDbConnectionFactory>(database)
                    .RegisterInstance<IUdEnvironmentInfo>(database)
                    .RegisterInstance<ISettingsLocations>(settings)
                    .RegisterInstance<IUdFailureLog>(new FailureLines(failures))
                    .RegisterInstance<IApplicationDatabaseInitializer>(new InitializedDatabase())
                    .RegisterInstance<IApplicationEnvironmentInfo>(environment)
                    .ToServiceProvider();

                Assert.False(new WCFCommService(appTools).ServiceInitialize(null, null));
                Assert.True(environment.ServicesCounted);
                Assert.Empty(failures);
            }
        }

        private IServiceProvider Services()
        {
            return (IServiceProvider)typeof(WCFCommService).GetField("services", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(service);
        }

        private static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        private sealed class TestEnvironment : IApplicationEnvironmentInfo
        {
            public string DatabaseUID => DatabaseUid;

            public int DownloaderTypeDB => 0;

            internal bool ServicesCounted { get; private set; }

            public int GetCommServicesNumber()
            {
                ServicesCounted = true;
                return 1;
            }

            public int GetDevicesNumber() => 0;

            public string GetInformativeConnectionString(string connectionString) => connectionString;
        }

        /// <summary>
        /// The application database, set up by the test (069's start reads its plug-in id from a
        /// hidden string).
        /// </summary>
        private sealed class InitializedDatabase : IApplicationDatabaseInitializer
        {
            public void EnsureInitialized(Action<Exception> waitProgress)
            {
            }

            public void WhenDbInitialized(Action action) => action();
        }

        private sealed class SettingsFile : ISettingsLocations
        {
            internal SettingsFile(string path) => Service = path;

            public string User => Service;

            public string Service { get; }
        }

        private sealed class FailureLines : IUdFailureLog
        {
            private readonly List<string> lines;

            internal FailureLines(List<string> lines) => this.lines = lines;

            public bool LogOn => true;

            public void Write(string message) => lines.Add(message);
        }

        [CallbackBehavior(ConcurrencyMode = ConcurrencyMode.Multiple, UseSynchronizationContext = false)]
        private sealed class CallbackRecorder : IPanelConnectionCallback
        {
            public readonly ManualResetEventSlim State = new ManualResetEventSlim();
            public readonly ManualResetEventSlim Progress = new ManualResetEventSlim();
            public Tuple<int, UdDeviceState> LastState;
            public int LastProgress;

            public void DeviceStateChanged(int deviceIdentifier, UdDeviceState deviceState, int commServiceId)
            {
                LastState = Tuple.Create(deviceIdentifier, deviceState);
                State.Set();
            }

            public void DeviceProgressChanged(int deviceIdentifier, bool active, string name, int progress, string message, UdProgressError errorState, int completeCommandId, int commServiceId, bool canceled)
            {
                LastProgress = progress;
                Progress.Set();
            }

            public void DeviceFlagsChanged(int deviceIdentifier, int deviceType, int deviceIndex, IDictionary<string, bool> deviceFlags)
            {
            }

            public void DeviceTimeChanged(int deviceIdentifier, TimeSpan timeSpan, int startMonth, int startWeek, int endMonth, int endWeek, int utc)
            {
            }

            public void DeviceLiveLogChanged(int deviceIdentifier, DateTime timeStamp, int uniqueId, int category, int eventId, int eventSource, int sourceId, string sourceName, int? area, long? details)
            {
            }

            public void FileInfo(int deviceIdentifier, byte[] content, ContentType type, DocumentType docType)
            {
            }

            public void TestCall()
            {
            }

            public void DeviceArrived(ServiceDeviceInfo info)
            {
            }

            public void DeviceControlProgressChanged(int deviceIdentifier, int progress, string message, UdLogSeverity severity)
            {
            }

            public void DeviceControlViewChanged(int deviceIdentifier, int deviceType, int command, int action, int step, object[] objectValue, int resultType, byte[] file)
            {
            }

            public void PhysicalDeviceInfo(ServiceDeviceInfo info)
            {
            }
        }
    }
}
