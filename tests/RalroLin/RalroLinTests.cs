using System;
using System.IO.Ports;
using ConfigurationConfig;
using ConfigurationConfig.Api;
using RalroLin;
using RalroLin.Api;
using RalroLin.Connection;
using RalroLin.Connection.Data;
using UdPluginApi.Framework;
using UdPluginApi.Utilities;
using UdPluginApi.Utilities.Dbg;
using Xunit;
using ZalvaRel.IoC;

namespace Tests.RalroLin
{
    public sealed class AppToolsTests
    {
        private static readonly Guid ApplicationPlugin = new Guid("afff4abe-bc41-43f8-bd27-60bbd039f467");

        /// <summary>
        /// Every core service GUIClient's Bootstrap resolves comes from RegisterAppTools and
        /// RegisterConfigurationConfig.
        /// </summary>
        [Fact]
        public void RegisterAppToolsResolvesTheServicesOfTheGuiClient()
        {
            IServiceProvider provider = IocBuilder.Create()
                .RegisterAppTools(DefaultAppType.GuiClient, SessionType.NormalLogging, ApplicationPlugin)
                .RegisterConfigurationConfig()
                .ToServiceProvider();

            Type[] services =
            {
                typeof(IUdFailureLog), typeof(ISettingsLocations), typeof(IRunningPlugins), typeof(IAppLog), typeof(IUdDbConnectionFactory),
                typeof(IContextFactory), typeof(IApplicationSession), typeof(ILog), typeof(IUdEnvironmentInfo), typeof(ISupportedUILanguages),
                typeof(IAppType), typeof(ITraceFactory), typeof(IApplicationEnvironmentInfo), typeof(IDeviceLocker), typeof(IActivityLogger),
                typeof(IUdAuthorizationParametersHelper), typeof(IPluginComponents), typeof(IUdQuery), typeof(IPluginLoader),
                typeof(IAuthorizationManager), typeof(ICustomerSitePresenter), typeof(IAuthorizationTimerFactory)
            };
            foreach (Type service in services)
            {
                Assert.True(service.IsInstanceOfType(provider.GetService(service)), service.Name);
            }
            Assert.Same(provider.GetService(typeof(IAppLog)), provider.GetService(typeof(ILog)));
        }

        /// <summary>
        /// The multiuser programs log their operators in; the communication service runs without.
        /// </summary>
        [Theory]
        [InlineData(DefaultAppType.GuiClient, SessionType.NormalLogging, true)]
        [InlineData(DefaultAppType.MINETEC, SessionType.Primary, false)]
        public void AuthorizationFollowsTheApplicationType(DefaultAppType appType, SessionType sessionType, bool enforced)
        {
            IServiceProvider provider = IocBuilder.Create().RegisterAppTools(appType, sessionType, Guid.Empty).RegisterConfigurationConfig().ToServiceProvider();

            Assert.Equal(enforced, provider.Resolve<IAuthorizationManager>().IsAuthorizationEnabled);
        }
    }

    public sealed class ConnectionUriTests
    {
        static ConnectionUriTests()
        {
            TcpIpClientConnectionData.Register();
            UdpIpClientConnectionData.Register();
            SerialClientConnectionData.Register();
            ModemClientConnectionData.Register();
            UCClientConnectionData.Register();
            SafetelClientConnectionData.Register();
        }

        public static TheoryData<ClientConnectionData> Connections => new TheoryData<ClientConnectionData>
        {
            new TcpIpClientConnectionData("127.0.0.1", 9004),
            new UdpIpClientConnectionData("127.0.0.1", 9004, 9005),
            new SerialClientConnectionData("COM1", 9600, 8, Parity.None, StopBits.One),
            new ModemClientConnectionData(ModemClientMode.Dial, null, "0123456", 10, 2, true),
            new UCClientConnectionData("12345", "1234", 9004),
        };

        /// <summary>
        /// A connection written as a URI parses back to the same connection.
        /// </summary>
        [Theory]
        [MemberData(nameof(Connections))]
        public void ConnectionUriParsesAndPrintsBack(ClientConnectionData connection)
        {
            Uri uri = connection.Uri;

            ClientConnectionData parsed = ClientConnectionData.ValueOf(uri);

            Assert.IsType(connection.GetType(), parsed);
            Assert.Equal(uri, parsed.Uri);
        }

        [Fact]
        public void TcpIpUriWithPathIsRejected()
        {
            Assert.Throws<UriFormatException>(() => new Uri("tcpip://127.0.0.1:9004/panel"));
        }

        [Fact]
        public void UnknownSchemeIsRejected()
        {
            Assert.Throws<ArgumentException>(() => ClientConnectionData.ValueOf(new Uri("http://127.0.0.1/")));
        }

        /// <summary>
        /// A Safetel connection without a preset type has a URI without a query; it parses back.
        /// </summary>
        [Fact]
        public void ConnectionUriWithoutQueryParsesBack()
        {
            Uri uri = new SafetelClientConnectionData("0123456", null).Uri;

            Assert.Equal(uri, ClientConnectionData.ValueOf(uri).Uri);
        }

        [Fact]
        public void ConnectionUriWithAnUnknownParameterIsRejected()
        {
            Uri uri = new Uri(new SafetelClientConnectionData("0123456", "A").Uri + ";colour=red");

            Assert.Throws<UriFormatException>(() => ClientConnectionData.ValueOf(uri));
        }

        /// <summary>
        /// A websocket address with a query prints back with its query, not escaped into the path.
        /// </summary>
        [Fact]
        public void WebSocketUriKeepsItsQuery()
        {
            var uri = new Uri("ws://127.0.0.1:9004/panel?id=7");

            Assert.Equal(uri, new WebSocketClientConnectionData(uri).Uri);
        }
    }
}

namespace Tests.RalroLin
{
    using System.Reflection;
    using System.Runtime.Remoting.Messaging;
    using System.Runtime.Remoting.Proxies;
    using UdPluginApi;
    using UdPluginApi.Plugin;

    /// <summary>
    /// Serves an interface for the scanner's checks: a display name, one command, and empty
    /// results otherwise.
    /// </summary>
    internal sealed class ServiceProxy : RealProxy
    {
        private ServiceProxy(Type service) : base(service)
        {
        }

        internal static object Create(Type service) => new ServiceProxy(service).GetTransparentProxy();

        public override IMessage Invoke(IMessage message)
        {
            var call = (IMethodCallMessage)message;
            Type returnType = ((MethodInfo)call.MethodBase).ReturnType;
            object result = null;
            if (call.MethodName == nameof(IUdPluginInfo.GetDisplayName)) result = "Test plugin";
            else if (returnType == typeof(IUdCommandInfo[])) result = new[] { (IUdCommandInfo)Create(typeof(IUdCommandInfo)) };
            else if (returnType.IsValueType && returnType != typeof(void)) result = Activator.CreateInstance(returnType);
            return new ReturnMessage(result, null, 0, call.LogicalCallContext, call);
        }
    }

    /// <summary>
    /// A plugin serving the services the scanner requires, optionally leaving one out.
    /// </summary>
    public abstract class TestPluginBase : IServiceProvider, IDisposable
    {
        private readonly Type missing;

        protected TestPluginBase(Type missing)
        {
            this.missing = missing;
        }

        public object GetService(Type serviceType)
        {
            Type[] served = { typeof(IUdPluginInfo), typeof(IUdActivator), typeof(IUdManager), typeof(IUdSchedulerInfo), typeof(IUdResourceDataProvider), typeof(IUdGuiProvider) };
            return serviceType != missing && Array.IndexOf(served, serviceType) >= 0 ? ServiceProxy.Create(serviceType) : null;
        }

        public void Dispose()
        {
        }
    }

    [UdPlugin("9f1e5b0c-7c1a-4d53-9a55-0a2f6c3d7e11", "1.0", null, CommunicationType = UdCommunicationType.Direct)]
    public sealed class CompletePlugin : TestPluginBase
    {
        public CompletePlugin() : base(null) { }
    }

    [UdPlugin("9f1e5b0c-7c1a-4d53-9a55-0a2f6c3d7e12", "1.0", null, CommunicationType = UdCommunicationType.Direct)]
    public sealed class PluginWithoutScheduler : TestPluginBase
    {
        public PluginWithoutScheduler() : base(typeof(IUdSchedulerInfo)) { }
    }

    [UdPlugin("9f1e5b0c-7c1a-4d53-9a55-0a2f6c3d7e13", "1.0", null, CommunicationType = UdCommunicationType.Probe)]
    public sealed class ProbePluginWithoutProbe : TestPluginBase
    {
        public ProbePluginWithoutProbe() : base(null) { }
    }

    public sealed class PluginScannerTests
    {
        private static bool Check(string method, object argument)
        {
            Type scanner = typeof(global::RalroLin.IocExtensions).Assembly.GetType("PluginScanner");
            return (bool)scanner.GetMethod(method, BindingFlags.Static | BindingFlags.NonPublic).Invoke(null, new[] { argument });
        }

        /// <summary>
        /// The scanner takes a [UdPlugin] class that serves every required service and refuses
        /// one that lacks one, or a probe plugin without a probe.
        /// </summary>
        [Fact]
        public void ScannerAcceptsCompletePluginsOnly()
        {
            Assert.True(Check("IsPluginType", typeof(CompletePlugin)));
            Assert.False(Check("IsPluginType", typeof(TestPluginBase)));
            Assert.True(Check("IsValidPlugin", new CompletePlugin()));
            Assert.False(Check("IsValidPlugin", new PluginWithoutScheduler()));
            Assert.False(Check("IsValidPlugin", new ProbePluginWithoutProbe()));
        }
    }
}

namespace Tests.RalroLin
{
    public sealed class EventLogTests : IDisposable
    {
        private readonly Tests.ConfigurationConfig.ApplicationDatabase database = new Tests.ConfigurationConfig.ApplicationDatabase();

        public void Dispose() => database.Dispose();

        /// <summary>
        /// An event added to the application's log is stored in the database and read back into the
        /// log's list.
        /// </summary>
        [Fact]
        public void LogEventIsStoredAndReadBack()
        {
            IServiceProvider services = database.Services();
            Guid component = Guid.NewGuid();
            services.Resolve<ILog>().Add(new LogEvent(7, component, UdPluginApi.UdLogSeverity.Warning, "door open") { Operator = "op" });
            IAppLog log = services.Resolve<IAppLog>();
            log.UpdateEventList();

            LogEvent read = Assert.Single(log.LogList);
            Assert.Equal(new object[] { 7, component, UdPluginApi.UdLogSeverity.Warning, "door open", "op" },
                new object[] { read.Code, read.Component, read.Severity, read.Message, read.Operator });
        }
    }
}

namespace Tests.RalroLin
{
    /// <summary>
    /// Panel locks held by sessions that have gone without ending (their process stopped), in the
    /// application database two programs share.
    /// </summary>
    public sealed class DeviceLockTests : IDisposable
    {
        private readonly Tests.ConfigurationConfig.ApplicationDatabase database = new Tests.ConfigurationConfig.ApplicationDatabase();
        private readonly IServiceProvider services;

        public DeviceLockTests()
        {
            services = database.Services();
            // A client on this computer whose process has stopped, holding panels 1 and 2.
            database.Execute(
                "INSERT INTO [SYS_SESSION] ([TYPE], [PC_ID], [PROCESS_ID]) VALUES (1, '" + Environment.MachineName + "', " + int.MaxValue + ")",
                "INSERT INTO [SYS_DEVICE_WRITER] ([DEVICE_ID], [LEVEL], [OWNER_ID], [OWNER_NAME]) VALUES (1, 4, 1, N'gone')",
                "INSERT INTO [SYS_DEVICE_WRITER] ([DEVICE_ID], [LEVEL], [OWNER_ID], [OWNER_NAME]) VALUES (2, 4, 1, N'gone')");
        }

        public void Dispose() => database.Dispose();

        /// <summary>
        /// The stopped session is not alive: its panel is available and a live session takes its
        /// lock over; the monitor's Release frees its other panel at once, as no holder is left to
        /// release it.
        /// </summary>
        [Fact]
        public void LocksOfAStoppedSessionAreTakenOverOrReleased()
        {
            IApplicationSession session = services.Resolve<IApplicationSession>();
            IDeviceLocker locker = services.Resolve<IDeviceLocker>();

            Assert.False(session.IsSessionAlive(1));
            Assert.True(locker.IsDeviceAvailable(1, session.SessionIdentifier));
            Assert.True(locker.LockDevice(session, EditLevel.Instance, 1, "op", "PC1"));
            Assert.Equal("op", locker.GetOperatorName(1));

            locker.MarkDeviceToBeReleased(2);
            Assert.False(locker.IsDeviceLocked(2));
        }
    }
}
