using System;
using System.Data;
using System.Data.Common;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using System.Xml.Linq;
using UdPluginApi.Data;
using UdPluginApi.Framework;
using UdPluginApi.Framework.Context;
using UdPluginApi.Plugin;
using UdPluginApi.Utilities;
using Xunit;
using ZalvaRel.IoC;
using ZENBEZA.PanelManager;
using ZENBEZA.Panel.Connection;
using ZENBEZA.Utilities;

namespace Tests.Zenbeza
{
    /// <summary>
    /// The ZENBEZA plug-in's (040) manager, import manager and probe over one device, with the
    /// panel manager's and utilities' registrations the plug-in's container makes, on the SQL
    /// Server stand-in with the family's setup script (059 Scripts/1.0.sql). Its parts are made
    /// directly.
    /// </summary>
    public sealed class PluginTests : IDisposable
    {
        private readonly string folder = Path.Combine(Path.GetTempPath(), "ZenbezaPlugin" + Guid.NewGuid().ToString("N"));
        private readonly Device device;

        private sealed class Device : IUdContext, IUdContextInfo, IUdFailureLog, IUdDbConnectionFactory, IUdScrambler, IUdConnection
        {
            private readonly string database;
            private readonly Aes aes = Aes.Create();
            private readonly IServiceProvider plugin;

            internal Device(string database)
            {
                this.database = database;
                plugin = IocBuilder.Create(new Host(this)).RegisterUtils().RegisterPanelManager().ToServiceProvider();
            }

            private sealed class Host : IServiceProvider
            {
                private readonly Device device;
                internal Host(Device device) => this.device = device;
                public object GetService(Type serviceType) => serviceType.IsInstanceOfType(device) ? device : null;
            }

            public int DeviceIdentifier => 7;
            public string GetDeviceDescription(bool full) => "device";
            public bool LogOn => false;
            public void Write(string message) { }
            public ICryptoTransform CreateEncryptor() => aes.CreateEncryptor();
            public ICryptoTransform CreateDecryptor() => aes.CreateDecryptor();

            public IUdDeviceInfo ProbeInfo { get; set; }
            public UdConnectionMode Mode { get; set; }
            public object Channel => null;
            public string Parameters => string.Empty;
            public UdConnectionType Type => UdConnectionType.None;
            public bool IsReliable => true;
            public int Speed => 0;
            public int Delay => 0;
            public void Disconnect() { }

            public IDbConnection CreateConnection()
            {
                DbConnection connection = DbProviderFactories.GetFactory("SqlServerStub").CreateConnection();
                connection.ConnectionString = "Data Source=" + database + ";Initial Catalog=ZENBEZA";
                connection.Open();
                return connection;
            }

            // The plug-in's command registry, as its container gives it.
            internal object Registry { get; set; }

            public object GetService(Type serviceType) =>
                serviceType.IsInstanceOfType(this) ? this : Registry != null && serviceType == Registry.GetType() ? Registry : plugin.GetService(serviceType);

            internal object Scalar(string sql)
            {
                using (IDbConnection connection = CreateConnection())
                using (IDbCommand command = connection.CreateCommand())
                {
                    command.CommandText = sql;
                    return command.ExecuteScalar();
                }
            }
        }

        public PluginTests()
        {
            Directory.CreateDirectory(folder);
            string database = Path.Combine(folder, "Zenbeza.db");
            string script = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "..", "059_ZENBEZA", "Scripts", "1.0.sql");
            global::Tests.ConfigurationConfig.ApplicationDatabase.CreateStandIn(database, script);
            device = new Device(database);
        }

        public void Dispose() => Directory.Delete(folder, true);

        private static T Create<T>(string typeName, params object[] arguments) =>
            (T)Activator.CreateInstance(Assembly.Load("ZENBEZA.Plugin").GetType(typeName, true),
                BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public, null, arguments, null);

        private static DeviceDiscoveryData Panel() =>
            new DeviceDiscoveryData("ZB", new PanelVersion("RTM_4.1.10"), "123", 0, "Panel", null, 0, null, 0);

        /// <summary>
        /// The manager's device creation stops at the type maker's hidden XPath (070 XmlConfigLoader,
        /// StringTable -649232767), behind the family's definition file; behind it the panel manager creates the
        /// device from the panel its connection was probed for, and the manager reads its backup
        /// version and removes it. An offline device has no panel to create from.
        /// </summary>
        [Fact]
        public void DeviceLifecycleThroughTheManager()
        {
            var manager = Create<IUdManager>("ZENBEZA.Plugin.UdManagerAdapter", (IServiceProvider)device);
            device.Scalar("INSERT INTO [Region.Panel] (panelName, regionIndex, regionId) VALUES ('Panel', 1, 7)");
            Assert.Throws<System.Xml.XPath.XPathException>(() => manager.CreateDevice(device));

            var panelManager = new PanelManager(device);
            Assert.False(panelManager.CreateDevice(null, null, null));
            Assert.True(panelManager.CreateDevice(null, null, Panel()));
            Assert.Equal("123", device.Scalar("SELECT panelSerialNumber FROM [panel] WHERE panelid = 7"));
            Assert.Equal("V4_1", manager.GetBackupVersion(device));
            Assert.Throws<ArgumentException>(() => manager.GenerateCompareReport(device, UdReportType.Xml, "a", new MemoryStream(), "b", new MemoryStream(), new MemoryStream(), (UdComparisonFlags)1));

            manager.RemoveDevice(device);
            Assert.Equal(0L, Convert.ToInt64(device.Scalar("SELECT COUNT(*) FROM [panel] WHERE panelid = 7")));
        }

        /// <summary>
        /// The export manager's native export stops at the format's hidden GUID; behind it an
        /// exported native file loads back through the import manager, whose probe stops at the
        /// type maker's hidden XPath (070 XmlConfigLoader).
        /// </summary>
        [Fact]
        public void NativeFileExportedLoadsBackThroughTheImportManager()
        {
            var import = Create<IUdImportManager>("ImportManager", (IServiceProvider)device);
            var export = Create<IUdExportManager>("ExportManager", new Func<IUdScrambler>(() => device));
            byte[] backup = System.Text.Encoding.UTF8.GetBytes("<panel/>");
            Assert.Throws<FormatException>(() => export.ExportBackup(new MemoryStream(backup), new MemoryStream(), Guid.Empty));

            var exported = new MemoryStream();
            PanelManager.ExportBackup(device, new MemoryStream(backup), exported);

            var loaded = new MemoryStream();
            Assert.True(import.Load(device, new MemoryStream(exported.ToArray()), loaded));
            Assert.Equal(backup, loaded.ToArray());
            Assert.Throws<System.Xml.XPath.XPathException>(() => import.Probe(new MemoryStream(exported.ToArray())));
        }

        /// <summary>
        /// The activator lists the registry's configurable commands and makes the device, which
        /// runs a command by its identifier: an unknown one is refused (the known ones on 038's panel
        /// session: ConnectionTests).
        /// </summary>
        [Fact]
        public void ActivatorMakesTheDeviceThatRunsTheRegistrysCommands()
        {
            device.Registry = Create<object>("CommandRegistry", device, device);
            var activator = Create<IUdActivator>("PluginActivator", (IServiceProvider)device);

            Assert.Equal(14, activator.GetCommandsInfo().Length);
            IUdDeviceEvents instance = activator.CreateInstance(device);
            Assert.Equal(7, instance.DeviceIdentifier);
            Assert.False(instance.ExecuteCommand(4242));
        }

        /// <summary>
        /// Every command the activator lists for the host's menus and the scheduler names the right
        /// it needs: the scheduled evaluation (19) the right to execute commands, as the scheduled
        /// write (16) does.
        /// </summary>
        [Fact]
        public void EveryListedCommandNamesTheRightItNeeds()
        {
            device.Registry = Create<object>("CommandRegistry", device, device);
            var activator = Create<IUdActivator>("PluginActivator", (IServiceProvider)device);

            IUdCommandInfo[] commands = activator.GetCommandsInfo();
            Assert.DoesNotContain(commands, command => command.Permission == UdPermissionType.None);
            Assert.Equal(commands.Single(command => command.Identifier == 16).Permission, commands.Single(command => command.Identifier == 19).Permission);
        }

        /// <summary>
        /// The probe finds the stored device by the panel's system identifier (model#serial@mac);
        /// a connection without a panel channel detects nothing (the probe against the panel
        /// stand-in: ConnectionTests).
        /// </summary>
        [Fact]
        public void ProbeFindsTheDeviceByItsSerial()
        {
            var probe = Create<IUdProbe>("DeviceProbe", (IServiceProvider)device);
            device.Scalar("INSERT INTO [panel] (panelid, panelModel, panelSerialNumber) VALUES (7, 'ZB', '123')");

            Assert.Equal(new[] { 7 }, probe.Find("ZB#123@001122334455"));
            Assert.Empty(probe.Find("ZB#999"));
            Assert.Null(probe.Detect(device, null));
        }

        /// <summary>
        /// The C4 users of a device are read from its backup, so they stop where the manager's
        /// backup stops (the family's definition file).
        /// </summary>
        [Fact]
        public void C4UsersStopWhereTheBackupStops()
        {
            var users = Create<UdPluginApi.Utilities.C4.IUdC4UsersProvider>("C4UserSource");
            var manager = Create<IUdManager>("ZENBEZA.Plugin.UdManagerAdapter", (IServiceProvider)device);
            device.Scalar("INSERT INTO [panel] (panelid, panelModel, panelSerialNumber) VALUES (7, 'ZB', '123')");

            Exception backup = Record.Exception(() => manager.BackupDevice(device, new MemoryStream()));
            Exception c4 = Record.Exception(() => users.GetC4Users(device));
            Assert.NotNull(backup);
            Assert.IsType(backup.GetType(), c4);
            Assert.Equal(backup.Message, c4.Message);
        }

        /// <summary>
        /// The query activator runs the device-name query by its id, which stops at the query's
        /// hidden SQL (ResourceStringDecoder -523756549); an unknown id gives no runner, and a key
        /// longer than the query's 30-character parameter is refused before any SQL.
        /// </summary>
        [Fact]
        public void QueryActivatorRunsTheDeviceNameQueryToItsHiddenSql()
        {
            var activator = Create<IUdQueryActivator>("QueryActivator", Create<object>("QueryFactory", (IUdDbConnectionFactory)device));
            var deviceName = (Guid)Assembly.Load("ZENBEZA.Plugin").GetType("QueryFactory", true).GetField("DeviceNameQueryId", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);

            Assert.Null(activator.Activate(Guid.NewGuid(), "\"Panel\""));
            Exception error = Record.Exception(() => activator.Activate(deviceName, "\"Panel\"").Execute(null, null));
            Assert.Contains("unrecognized token: \"#\"", error.Message);
            var lookup = (Guid)Assembly.Load("ZENBEZA.Plugin").GetType("QueryFactory", true).GetField("LookupQueryId", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
            Assert.Throws<ArgumentException>(() => activator.Activate(lookup, "\"" + new string('x', 31) + "\""));
        }

        /// <summary>
        /// The host's data anonymization removes the panel events older than its date: the raw events and
        /// the uploaded log's EVENT rows, which the event log view reads.
        /// </summary>
        [Fact]
        public void AnonymizationRemovesTheLogsOlderEvents()
        {
            var manager = Create<IUdManager>("ZENBEZA.Plugin.UdManagerAdapter", (IServiceProvider)device);
            device.Scalar("INSERT INTO [EVENT] ([PanelId], [LogIndex], [Time]) VALUES (7, 1, '2020-01-01 00:00:00')");
            device.Scalar("INSERT INTO [EVENT] ([PanelId], [LogIndex], [Time]) VALUES (7, 2, '2024-01-01 00:00:00')");

            manager.RunDataAnonymization(null, new DateTime(2022, 1, 1));

            Assert.Equal(2L, Convert.ToInt64(device.Scalar("SELECT [LogIndex] FROM [EVENT]")));
            Assert.Equal(1L, Convert.ToInt64(device.Scalar("SELECT COUNT(*) FROM [EVENT]")));
        }

        /// <summary>
        /// Without the firmware update address in the settings (ZENBEZA.FirmwareUpdateUrl), the smart
        /// notifications list no channel and format no message. With it (a domain whose configuration
        /// file sets it), the address is the channel while the database holds a panel, and a notification
        /// on it is the panel's version text.
        /// </summary>
        [Fact]
        public void NotificationChannelsNeedTheUpdateAddressSetting()
        {
            var channels = Create<IUdSmartNotyficationChannels>("NotificationChannels", (IUdDbConnectionFactory)device);
            device.Scalar("INSERT INTO [panel] (panelid, panelModel, panelSerialNumber) VALUES (7, 'ZB', '123')");

            Assert.Empty(channels.GetChannels(null));
            Assert.Null(channels.FormatMessage(new Uri(UpdateAddress), "RTM_4.1.10"));

            XDocument configuration = XDocument.Load(AppDomain.CurrentDomain.SetupInformation.ConfigurationFile);
            configuration.Root.Add(new XElement("appSettings", new XElement("add", new XAttribute("key", "ZENBEZA.FirmwareUpdateUrl"), new XAttribute("value", UpdateAddress))));
            configuration.Save(Path.Combine(folder, "Tests.config"));
            AppDomain domain = AppDomain.CreateDomain("ZenbezaSettings", null, new AppDomainSetup { ApplicationBase = AppDomain.CurrentDomain.BaseDirectory, ConfigurationFile = Path.Combine(folder, "Tests.config") });
            try
            {
                domain.SetData("database", Path.Combine(folder, "Zenbeza.db"));
                domain.DoCallBack(NotifyWithTheUpdateAddress);
                Assert.Equal(new[] { UpdateAddress }, (string[])domain.GetData("channels"));
                Assert.Equal(new[] { "RTM_4.1.10", null }, (string[])domain.GetData("messages"));
            }
            finally
            {
                AppDomain.Unload(domain);
            }
        }

        private const string UpdateAddress = "http://127.0.0.1/update/";

        /// <summary>
        /// In the domain with the update address set: the channels, and the messages on the update
        /// address and on another.
        /// </summary>
        private static void NotifyWithTheUpdateAddress()
        {
            AppDomain domain = AppDomain.CurrentDomain;
            var channels = Create<IUdSmartNotyficationChannels>("NotificationChannels", (IUdDbConnectionFactory)new Device((string)domain.GetData("database")));
            domain.SetData("channels", channels.GetChannels(null).Select(channel => channel.ToString()).ToArray());
            domain.SetData("messages", new[] { channels.FormatMessage(new Uri(UpdateAddress), "RTM_4.1.10"), channels.FormatMessage(new Uri("http://127.0.0.1/"), "RTM_4.1.10") });
        }
    }
}
