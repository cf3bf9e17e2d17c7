using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.ServiceModel;
using System.Threading;
using CommunicationManager;
using RalroLin;
using RalroLin.Api;
using RalroLin.Connection.Data;
using RalroLin.Contract.CommunicationManager;
using Tests.ConfigurationConfig;
using UdPluginApi;
using UdPluginApi.Data;
using UdPluginApi.Events;
using UdPluginApi.Framework;
using UdPluginApi.Plugin;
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
        private readonly List<string> failures = new List<string>();

        public CommServiceTests()
        {
            IServiceProvider appTools = IocExtensions.RegisterAppTools(IocBuilder.Create(null), DefaultAppType.MINETEC, SessionType.Primary, Guid.Empty)
                .RegisterInstance<IUdDbConnectionFactory>(database)
                .RegisterInstance<IUdEnvironmentInfo>(database)
                .RegisterInstance<IUdFailureLog>(new FailureLines(failures))
                .Register<IApplicationEnvironmentInfo>(sp => new TestEnvironment())
                .ToServiceProvider();
            service = new WCFCommService(appTools);
            database.Execute("INSERT INTO [UD].[DEVICES] ([TYPE], [DISPLAYED_NAME]) VALUES (1, N'Panel 1')");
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

        /// <summary>
        /// The monitor's device list replays the info of each device the service holds: the info of a
        /// held device is read with hidden SQL (its plug-in GUID, PluginRepositoryExtensions), so the
        /// replay stops there, is logged, and sends the monitor nothing.
        /// </summary>
        [Fact]
        public void MonitorsDeviceListStopsAtTheDevicesHiddenPluginQuery()
        {
            client.ClientRegister(13, ClientType.Monitor, null, DatabaseUid);
            var plugin = new PluginData(new global::Tests.RalroLin.CompletePlugin(), Guid.NewGuid(), UdCommunicationType.Direct, Guid.Empty, 1, "AlarmSuite");
            var device = new DeviceHandle(1, plugin, null, "Panel 1");
            device.SetDeviceEvents((IUdDeviceEvents)global::Tests.RalroLin.ServiceProxy.Create(typeof(IUdDeviceEvents)));
            Services().Resolve<DeviceHandleRegistry>().SetDevice(1, device);

            client.RequestDeviceInfo(13);

            Assert.Contains(LoggedFailures(), line => line == "#282932604");
            Assert.Equal(0, callbacks.DeviceInfos);
        }

        /// <summary>
        /// Restarting the modems reloads the service's settings, whose file name is hidden
        /// (StringLookup -1350917777): the file isn't found and nothing is restarted.
        /// </summary>
        [Fact]
        public void RestartModemsStopsAtTheHiddenSettingsFileName()
        {
            client.ServiceControl(ServiceControlAction.RestartModems);

            Assert.Contains(LoggedFailures(), line => line.Contains("#-1350917777 could not be loaded"));
        }

        [Fact]
        public void ABadServiceControlFaultsWithItsCode()
        {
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

        /// <summary>
        /// The GUI client registers as the active configurator, which the licence caps (the licensing
        /// stand-in allows no GUI client): it is not registered, where a monitor is. Logging the
        /// refusal stops at 031's hidden resource name, so the call faults, which Mono's duplex
        /// client reads as its timeout.
        /// </summary>
        [Fact]
        public void GuiClientRegistrationIsRefusedByTheLicence()
        {
            // Mono's net.tcp service takes one session at a time: each client's channel goes before
            // the next one connects.
            ((IClientChannel)client).Abort();
            Assert.Throws<TimeoutException>(() => Connect(TimeSpan.FromSeconds(3), gui => gui.ClientRegister(11, ClientType.ConfiguratorActive, null, DatabaseUid)));

            Connect(TimeSpan.FromMinutes(1), monitor =>
            {
                monitor.ClientRegister(12, ClientType.Monitor, null, DatabaseUid);
                Assert.False(monitor.GetServiceParams(11).Registered);
                Assert.True(monitor.GetServiceParams(12).Registered);
            });
        }

        /// <summary>
        /// Runs calls on a client channel of its own, with the given timeout, and aborts it.
        /// </summary>
        private void Connect(TimeSpan timeout, Action<IPanelConnection> calls)
        {
            var channels = new DuplexChannelFactory<IPanelConnection>(new InstanceContext(new CallbackRecorder()), new NetTcpBinding { SendTimeout = timeout }, factory.Endpoint.Address);
            IPanelConnection channel = channels.CreateChannel();
            try
            {
                calls(channel);
            }
            finally
            {
                ((IClientChannel)channel).Abort();
                channels.Abort();
            }
        }

        /// <summary>
        /// Connect (VerifyAccountCode with the panel's TCP connection): the service opens the link to
        /// the panel, then the channel's description is a hidden resource (031's resource name,
        /// StringLookup 282946810) and logging that stops at the service's hidden GUID; the verify
        /// fails.
        /// </summary>
        [Fact]
        public void ConnectOpensTheLinkThenStopsAtTheChannelsHiddenDescription()
        {
            var panel = new TcpListener(IPAddress.Loopback, 0);
            panel.Start();
            try
            {
                TcpIpClientConnectionData.Register();
                Uri connection = new TcpIpClientConnectionData("127.0.0.1", ((IPEndPoint)panel.LocalEndpoint).Port).Uri;

                ErrorHandling fault = Fault(() => service.VerifyAccountCode(11, 1, connection));

                Assert.True(panel.Pending());
                Assert.Contains("Resources.get_DeviceAccountCodeVerificationFailed", fault.StackTrace);
            }
            finally
            {
                panel.Stop();
            }
        }

        /// <summary>
        /// Discover and probe: the service probes with the plug-in of the type asked for; it has
        /// loaded none (its plug-in scan needs a hidden file pattern), so the discovery fails.
        /// </summary>
        [Fact]
        public void DiscoverFindsNoPluginOfTheType()
        {
            TcpIpClientConnectionData.Register();

            ErrorHandling fault = Fault(() => service.DiscoverDevice(11, new TcpIpClientConnectionData("127.0.0.1", 9004).Uri, Guid.NewGuid()));

            Assert.Contains("Resources.get_CommServiceReturnDiscovery", fault.StackTrace);
            Assert.Contains("DiscoveryListenerBase.Discover", fault.StackTrace);
        }

        /// <summary>
        /// Import and assign of a connected device end with Error at the hidden SQL that clears the
        /// device's former plug-in record (PluginRepositoryExtensions.DeletePluginRecord); resolving one
        /// stops at its request's hidden log text.
        /// </summary>
        [Fact]
        public void ImportAndAssignEndWithAnErrorAndResolveStops()
        {
            TcpIpClientConnectionData.Register();
            Uri connection = new TcpIpClientConnectionData("127.0.0.1", 9004).Uri;

            Assert.Equal(ImportDeviceStatus.Error, client.ImportNewDevice(11, 1, Guid.NewGuid(), "1234", connection));
            Assert.Equal(ImportDeviceStatus.Error, client.AssignDevice(11, 1, Guid.NewGuid(), Guid.Empty, "1234", connection));
            ErrorHandling fault = Fault(() => service.ResolveDevice(11, new ServiceDeviceInfo { DeviceIdentifier = 1 }, UdAccVerificationAction.ReidentifyDevice));
            Assert.Contains("Resources.get_ImportDeviceResponseFailed", fault.StackTrace);
        }

        /// <summary>
        /// Select: a registered client's panel is loaded from the database, where its plug-in is read
        /// with hidden SQL (PluginRepositoryExtensions.TryGetPluginNameAndId), so the selection fails.
        /// </summary>
        [Fact]
        public void SelectStopsAtThePanelsHiddenPluginQuery()
        {
            client.ClientRegister(11, ClientType.Monitor, null, DatabaseUid);

            ErrorHandling fault = Fault(() => service.DeviceSelected(11, 1, AccessType.ReadAccess));

            Assert.Contains("Resources.get_FailedSelectDevice", fault.StackTrace);
            Assert.Contains("PanelSelector.IPanelSelector.NotifyAccess", fault.StackTrace);
        }

        /// <summary>
        /// Command and control: starting it stops at its request's hidden log text; a command for a
        /// panel the service doesn't hold isn't run.
        /// </summary>
        [Fact]
        public void CommandAndControlStopsAtItsHiddenLogText()
        {
            ErrorHandling fault = Fault(() => service.StartCommandAndControl(11, 1));

            Assert.Contains("Resources.get_FailedStartCommandControl", fault.StackTrace);
            Assert.False(client.ExecuteCommand(11, 1, 2));
        }

        /// <summary>
        /// The connection-test report is made on the service's thread pool, which reads the panel's
        /// connections with hidden SQL: the failure is logged and no report reaches the client.
        /// </summary>
        [Fact]
        public void ConnectionTestReportStopsAtItsHiddenQuery()
        {
            client.ClientRegister(11, ClientType.Monitor, null, DatabaseUid);

            client.RequestReport(11, 1, DocumentType.DeviceConection, ContentType.PlainText);

            DateTime until = DateTime.UtcNow.AddSeconds(10);
            while (!LoggedFailures().Contains("#282924831") && DateTime.UtcNow < until) Thread.Sleep(50);
            Assert.Contains("#282924831", LoggedFailures());
            Assert.Equal(0, callbacks.Files);
        }

        /// <summary>
        /// A full upload and an engineer's reset code are asked of the panel the service holds (held
        /// here as its selection would hold it, which stops earlier, see above): the upload runs on
        /// the panel's device and the device's reset code is answered; for a panel the service
        /// doesn't hold, neither runs.
        /// </summary>
        [Fact]
        public void FullUploadAndResetCodeNeedAHeldPanel()
        {
            var uploaded = new ManualResetEventSlim();
            var calls = new List<string>();
            object device = global::Tests.GUIClient.Fake.Create((method, arguments) =>
            {
                if (method == nameof(IUdDevice.ExecuteFullUpload)) uploaded.Set();
                return method == nameof(IUdCommandAndControl.RequestResetCode) ? (object)4711 : null;
            }, calls, typeof(IUdDeviceEvents), typeof(IUdCommandAndControl));
            var held = new DeviceHandle(1, new PluginData(new global::Tests.RalroLin.CompletePlugin(), Guid.NewGuid(), UdCommunicationType.Direct, Guid.Empty, 1, "AlarmSuite"), null, "Panel 1");
            held.SetDeviceEvents((IUdDeviceEvents)device);
            Services().Resolve<DeviceHandleRegistry>().SetDevice(1, held);

            Assert.True(client.ExecuteFullUpload(11, 1));
            Assert.Equal(4711, client.RequestEngineerResetCode(11, 1));
            Assert.True(uploaded.Wait(TimeSpan.FromSeconds(10)));
            Assert.False(client.ExecuteFullUpload(11, 2));
            Assert.Equal(0, client.RequestEngineerResetCode(11, 2));
        }

        /// <summary>
        /// Connecting a held panel whose device its plug-in can't make (a plug-in serving no activator)
        /// fails on the pool thread; the panel's connection is no longer in progress, so the next
        /// connection is tried again rather than refused.
        /// </summary>
        [Fact]
        public void FailedNewConnectionIsNoLongerInProgress()
        {
            client.ClientRegister(11, ClientType.Monitor, null, DatabaseUid);
            var held = new DeviceHandle(1, new PluginData(new object(), Guid.NewGuid(), UdCommunicationType.Direct, Guid.Empty, 1, "AlarmSuite"), null, "Panel 1");
            Services().Resolve<DeviceHandleRegistry>().SetDevice(1, held);
            var info = new ServiceDeviceInfo { DeviceIdentifier = 1, ConnectionString = new Uri("tcp://127.0.0.1:10001") };

            Assert.True(service.ConnectToDevice(11, info, UdAccVerificationAction.None));

            DateTime until = DateTime.UtcNow.AddSeconds(10);
            while (held.IsEnabled() && DateTime.UtcNow < until) Thread.Sleep(50);
            Assert.False(held.IsEnabled());
            Assert.True(service.ConnectToDevice(11, info, UdAccVerificationAction.None));
        }

        /// <summary>
        /// A modem line that fills the 4096-byte buffer while a run of '+' is under way ends there,
        /// like any other full buffer.
        /// </summary>
        [Fact]
        public void ModemLineFillingTheBufferWithPlusesIsCompleted()
        {
            byte[] data = new byte[4097];
            for (int i = 0; i < 4095; i++) data[i] = (byte)'A';
            data[4095] = data[4096] = (byte)'+';
            var decoder = new Base64LineDecoder();

            Assert.Equal(4096, decoder.Decode(data, 0, data.Length));
            Assert.Equal(4096, decoder.ToArray().Length);
        }

        /// <summary>
        /// A call that fails on the service, made on the service object: Mono's duplex client can't
        /// read the fault it would get.
        /// </summary>
        private static ErrorHandling Fault(Action call)
        {
            ErrorHandling detail = Assert.Throws<FaultException<ErrorHandling>>(call).Detail;
            Assert.Contains("#282946810", detail.Reason);
            return detail;
        }

        private string[] LoggedFailures()
        {
            lock (failures) return failures.ToArray();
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

            public void Write(string message)
            {
                lock (lines) lines.Add(message);
            }
        }

        [CallbackBehavior(ConcurrencyMode = ConcurrencyMode.Multiple, UseSynchronizationContext = false)]
        private sealed class CallbackRecorder : IPanelConnectionCallback
        {
            public readonly ManualResetEventSlim State = new ManualResetEventSlim();
            public readonly ManualResetEventSlim Progress = new ManualResetEventSlim();
            public Tuple<int, UdDeviceState> LastState;
            public int LastProgress;
            public int DeviceInfos;
            public int Files;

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
                Interlocked.Increment(ref Files);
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
                Interlocked.Increment(ref DeviceInfos);
            }
        }
    }
}
