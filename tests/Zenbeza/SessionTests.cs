using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.IO;
using System.Reflection;
using System.Resources;
using System.Text;
using Ace;
using Ace.Communication;
using AcePanel;
using UdPluginApi.Data;
using UdPluginApi.Framework;
using UdPluginApi.Framework.Context;
using UdPluginApi.Plugin;
using UdPluginApi.Utilities;
using Xunit;
using ZENBEZA.Panel.Connection;
using ZENBEZA.Utilities;

namespace Tests.Zenbeza
{
    /// <summary>
    /// The ZENBEZA panel session's jobs (038's PanelConnection, as 040's device runs them) against the panel
    /// stand-in on 127.0.0.1, with the family's driver file written as ConnectionTests writes it and the
    /// family's database made from 059's script; the panel services the connection resolves come from the
    /// plug-in class's container, as the device's do. Every job connects first, and the login's message name is
    /// hidden (StringResolver 1061125428): each stops there and nothing reaches the panel.
    /// </summary>
    [Collection("ZENBEZA panel link")]
    public sealed class SessionTests : IUdContext, IUdContextInfo, IPanelConnectionEvents, IUdConnection, IUdFailureLog, IUdDbConnectionFactory, IDisposable
    {
        private readonly PanelStandIn panel = new PanelStandIn(0);
        private readonly string familyDriver = Path.Combine(Path.GetDirectoryName(new Uri(typeof(PanelConnection).Assembly.EscapedCodeBase).LocalPath), "ZENBEZA", "ZENBEZA.Panel.Connection.dll");
        private readonly string folder = Path.Combine(Path.GetTempPath(), "ZenbezaSession" + Guid.NewGuid().ToString("N"));
        private readonly ICommunicationChannel channel;
        private readonly IMessageFactoryProvider factories = new ZENBEZA.Panel.Connection.MessageFactoryProvider();
        private readonly IServiceProvider plugin = new ZENBEZA.Plugin.ZENBEZAPanelPlugin(new Host());
        private object registry;

        public SessionTests()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(familyDriver));
            new DriverImage(global::Ace.Ats.BraleNixPanel.ProtocolType).Add("ProbeResponse", 0x41, 2).Save(familyDriver);
            channel = new TcpCommunicationChannel("127.0.0.1", panel.Port);
            Directory.CreateDirectory(folder);
            string script = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "..", "059_ZENBEZA", "Scripts", "1.0.sql");
            global::Tests.ConfigurationConfig.ApplicationDatabase.CreateStandIn(Path.Combine(folder, "Zenbeza.db"), script);
        }

        public void Dispose()
        {
            (channel as IDisposable)?.Dispose();
            panel.Dispose();
            Directory.Delete(Path.GetDirectoryName(familyDriver), true);
            Directory.Delete(folder, true);
        }

        private PanelConnection Connect()
        {
            var connection = new PanelConnection(this, this);
            connection.BindConnection(channel);
            return connection;
        }

        /// <summary>
        /// The device's read (6), write (9), read and verify, that is the synchronisation report (18),
        /// evaluation, that is the panel-master synchronisation (5004), and event data, that is the log
        /// upload (11), run from the plug-in class's device on the session, each with its database connection.
        /// </summary>
        [Theory]
        [InlineData(6)]
        [InlineData(9)]
        [InlineData(18)]
        [InlineData(5004)]
        [InlineData(11)]
        public void DeviceJobsStopAtTheHiddenLoginMessageName(int command)
        {
            Assembly plugin = Assembly.Load("ZENBEZA.Plugin");
            registry = Activator.CreateInstance(plugin.GetType("CommandRegistry", true), BindingFlags.Instance | BindingFlags.NonPublic, null, new object[] { this, null }, null);
            var activator = (IUdActivator)Activator.CreateInstance(plugin.GetType("PluginActivator", true), BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public, null, new object[] { this }, null);

            Assert.Throws<MissingManifestResourceException>(() => activator.CreateInstance(this).ExecuteCommand(command));
            Assert.Empty(panel.Requests);
        }

        /// <summary>
        /// The session's other jobs (master key, firmware, device and controller upgrades, controller reads and
        /// writes) connect the same way and stop at the same name.
        /// </summary>
        [Theory]
        [InlineData("ChangeMasterEncryptionKey")]
        [InlineData("FirmwareUpgrade")]
        [InlineData("DeviceUpgrade")]
        [InlineData("CDCUpgrade")]
        [InlineData("CDCRead")]
        [InlineData("CDCWrite")]
        public void SessionJobsStopAtTheHiddenLoginMessageName(string job)
        {
            PanelConnection connection = Connect();
            var image = new byte[300];
            using (IDbConnection database = ((IUdDbConnectionFactory)this).CreateConnection())
            {
                var jobs = new Dictionary<string, Action>
                {
                    { "ChangeMasterEncryptionKey", () => connection.ChangeMasterEncryptionKey(null, null, EncryptionMode.Aes128, "key") },
                    { "FirmwareUpgrade", () => connection.FirmwareUpgrade(null, new RfuDetails("{\"HW\":\"Model\"}"), image, "rfu", "1234") },
                    { "DeviceUpgrade", () => connection.DeviceUpgrade(null, image, "installer", "1234") },
                    { "CDCUpgrade", () => connection.CDCUpgrade(null, image, 2, "PCB", "installer", "1234") },
                    { "CDCRead", () => connection.CDCRead(database, null, new[] { 1 }) },
                    { "CDCWrite", () => connection.CDCWrite(database, null, new[] { 1 }) },
                };

                Assert.Throws<MissingManifestResourceException>(jobs[job]);
            }
            Assert.Empty(panel.Requests);
        }

        /// <summary>
        /// Command and control, as the family's controllers start it, makes its device cache and stops at the
        /// hidden name of the device-count message (StringResolver 1061047416); no control can then be asked for.
        /// </summary>
        [Fact]
        public void CommandAndControlStopsAtTheHiddenDeviceCountMessageName()
        {
            IActiveSystemControl control = Connect();

            Assert.Throws<MissingManifestResourceException>(() => control.StartCommandAndControl(new NoObserver()));
            Assert.False(control.IsActive);
            Assert.Throws<ArgumentNullException>(() => control.BeginControl<IControlUser>(new int[0]));
        }

        /// <summary>
        /// The plug-in class's container gives the panel controls' factory (ControlResolver): it makes the
        /// kinds the family holds (the user, date/time, diagnostics and monitor controls) and refuses the kinds no family
        /// holds, naming them.
        /// </summary>
        [Fact]
        public void ControlFactoryMakesTheHeldKindsAndRefusesTheOthers()
        {
            var factory = (IControlFactory)plugin.GetService(typeof(IControlFactory));

            Assert.IsType<ControlResolver>(factory);
            Assert.IsType<UserControlProxy>(factory.CreateControl2<IControlUser>(null, new int[0]));
            Assert.IsType<DateTimeHandlers>(factory.CreateControl2<IControlChangeDateTime>(null, new int[0]));
            Assert.IsType<DiagnosticsHandlers>(factory.CreateControl2<IDiagnostics>(null, new int[0]));
            Assert.IsType<MonitorHandlers>(factory.CreateControl2<IMonitorControl>((PanelDeviceCache)System.Runtime.Serialization.FormatterServices.GetUninitializedObject(typeof(PanelDeviceCache)), new int[0]));
            Assert.Contains("IControlZone", Assert.Throws<NotSupportedException>(() => factory.CreateControl2<IControlZone>(null, new int[0])).Message);
        }

        /// <summary>
        /// A controller's polling session reads its licence tier from the device password through the licensing
        /// stand-in, which finds no licence: the session is refused.
        /// </summary>
        [Fact]
        public void PollingSessionIsRefusedByItsLicence()
        {
            PanelConnection connection = Connect();

            Assert.Throws<UnauthorizedAccessException>(() => new PanelPollingSession(error => { }, null, 1, connection, connection.CreateDgpDeviceInternal(1), "1234"));
        }

        /// <summary>
        /// A synchronisation definition of version 1.00 is read with its groups and ranges; the synchronizer
        /// keeps a group's ranges whose condition holds and whose count is above zero. A definition of another
        /// version is not read.
        /// </summary>
        [Fact]
        public void DefinitionRangesKeepTheMatchingNonEmptyOnes()
        {
            const string definition = "<Synchronization UDIVersion=\"1.00\" version=\"Checksums\">"
                + "<message name=\"ZoneRead\"><property name=\"Index\" value=\"index\"/></message>"
                + "<messages name=\"zones\"><use message=\"ZoneRead\"/></messages>"
                + "<group index=\"3\" title=\"ZoneTree\" label=\"Zones\" target=\"zones\">"
                + "<range start=\"1\" count=\"8\"/><range start=\"20\" count=\"0\"/><range start=\"30\" count=\"4\" when=\"0\"/><range start=\"40\" count=\"2\" when=\"1\"/>"
                + "</group></Synchronization>";

            ConfigDocument document = ConfigDocument.ReadFrom(new MemoryStream(Encoding.UTF8.GetBytes(definition)));
            ConfigGroup group = Assert.Single(document.GetGroups());

            Assert.Equal("Checksums", document.GetTitle());
            Assert.Equal(3, group.GetIndex());
            Assert.Equal("ZoneRead", Assert.Single(group.GetTarget().GetGroups()).GetName());
            Assert.Equal(new[] { new KeyValuePair<int, int>(1, 8), new KeyValuePair<int, int>(40, 2) }, RecordSynchronizer.CollectPairs(new SyncContext(null, null), group.GetEntries()));
            Assert.Null(ConfigDocument.ReadFrom(new MemoryStream(Encoding.UTF8.GetBytes(definition.Replace("1.00", "2.00")))));
        }

        /// <summary>
        /// A definition whose formats section is laid out on several lines, read with the reader's default
        /// settings, is read to its end: the whitespace between the formats moves the reader on.
        /// </summary>
        [Fact]
        public void FormatsSectionOnSeveralLinesIsReadToTheEnd()
        {
            const string definition = "<Synchronization UDIVersion=\"1.00\">\n<formats>\n<format name=\"f\"><item key=\"1\" value=\"a\"/></format>\n</formats>\n</Synchronization>";
            var reader = new WrappedXmlReader(new MemoryStream(Encoding.UTF8.GetBytes(definition)), null);

            Assert.True(System.Threading.Tasks.Task.Run(() => { while (reader.Read()) { } }).Wait(5000));
        }

        private sealed class NoObserver : IPanelStatusObserver
        {
            public void UpdateDeviceFlags(int deviceType, int deviceIndex, IDictionary<string, bool> deviceFlags) { }
            public void UpdateAlarms(PanelStatusEvent[] alarms) { }
            public void UpdateTime(TimeSpan timeSpan, int startMonth, int startWeek, int endMonth, int endWeek, int utc) { }
            public bool LogEvent(DateTime timeStamp, int uniqueId, int type, int eventId, int eventSource, int sourceId, string eventText, int? area, long? details) => false;
            public void Cancelled(Exception reason) { }
            public void Warn(Exception warning) { }
            public void Restarted() { }
        }

        // The plug-in class's host: the environment only.
        private sealed class Host : IServiceProvider, IUdEnvironmentInfo
        {
            public object GetService(Type serviceType) => serviceType.IsInstanceOfType(this) ? this : null;
            public bool IsStandalone => true;
            public bool IsMultiuser => false;
            public string SettingsLocation => Path.GetTempPath();
            public DateTime GetCurrentTime() => DateTime.Now;
            public bool IsClient => false;
            public bool IsScheduler => false;
            public bool IsService => false;
        }

        IDbConnection IUdDbConnectionFactory.CreateConnection()
        {
            DbConnection connection = DbProviderFactories.GetFactory("SqlServerStub").CreateConnection();
            connection.ConnectionString = "Data Source=" + Path.Combine(folder, "Zenbeza.db") + ";Initial Catalog=ZENBEZA";
            connection.Open();
            return connection;
        }

        object IServiceProvider.GetService(Type serviceType) =>
            serviceType.IsInstanceOfType(factories) ? factories : serviceType.IsInstanceOfType(this) ? this : registry != null && serviceType == registry.GetType() ? registry : plugin.GetService(serviceType);

        object IUdConnection.Channel => channel;
        IUdDeviceInfo IUdConnection.ProbeInfo => null;
        string IUdConnection.Parameters => string.Empty;
        UdConnectionType IUdConnection.Type => UdConnectionType.None;
        UdConnectionMode IUdConnection.Mode => UdConnectionMode.Online;
        bool IUdConnection.IsReliable => true;
        int IUdConnection.Speed => 0;
        int IUdConnection.Delay => 0;
        void IUdConnection.Disconnect() { }
        int IUdContextInfo.DeviceIdentifier => 1;
        string IUdContextInfo.GetDeviceDescription(bool full) => "ZENBEZA";
        void IPanelConnectionEvents.CommunicationTimeout(string message) { }
        byte[] IPanelConnectionEvents.GetMasterEncryptionKey(EncryptionMode mode) => null;
        KeyValuePair<string, string> IPanelConnectionEvents.GetLoginCredentials(Action<Exception> warn) => new KeyValuePair<string, string>("installer", "1234");
        void IPanelConnectionEvents.VerifyConfiguration(IDeviceDiscoveryData onlineInfo, Action<Exception> warn, bool upload, bool download) { }
        int IPanelConnectionEvents.ReadConfigurationSetting(string name, int defaultValue) => defaultValue;
        void IPanelConnectionEvents.ChangeSystemIdentifier(DeviceDiscoveryData deviceInfo) { }
        bool IPanelConnectionEvents.CommonUsers() => false;
        string IPanelConnectionEvents.ReadConfigurationSetting(string name) => null;
        void IPanelConnectionEvents.AppLogInfo(string message) { }
        bool IUdFailureLog.LogOn => false;
        void IUdFailureLog.Write(string message) { }
    }
}
