using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using Ace;
using AcePanel;
using UdPluginApi;
using UdPluginApi.Data;
using UdPluginApi.Framework;
using UdPluginApi.Framework.Context;
using UdPluginApi.Plugin;
using UdPluginApi.Utilities;
using Xunit;
using ZalvaRel.IoC;

namespace Tests.Sytelor
{
    /// <summary>
    /// The host's services as the CDC4 plug-in class asks them of the program (environment, system
    /// configuration, database connections).
    /// </summary>
    internal sealed class Cdc4Host : IServiceProvider, IUdEnvironmentInfo, IUdSysConfig
    {
        private readonly IUdDbConnectionFactory connections;
        private readonly string folder;

        internal Cdc4Host(IUdDbConnectionFactory connections, string folder)
        {
            this.connections = connections;
            this.folder = folder;
        }

        public object GetService(Type serviceType)
        {
            if (serviceType == typeof(IUdEnvironmentInfo) || serviceType == typeof(IUdSysConfig)) return this;
            if (serviceType == typeof(IUdDbConnectionFactory)) return connections;
            if (serviceType == typeof(IUdFailureLog)) return new SytelorTests.NoLog();
            return null;
        }

        bool IUdEnvironmentInfo.IsStandalone => true;
        bool IUdEnvironmentInfo.IsMultiuser => false;
        string IUdEnvironmentInfo.SettingsLocation => folder;
        DateTime IUdEnvironmentInfo.GetCurrentTime() => DateTime.Now;
        bool IUdEnvironmentInfo.IsClient => true;
        bool IUdEnvironmentInfo.IsScheduler => false;
        bool IUdEnvironmentInfo.IsService => false;

        string IUdSysConfig.GetString(string key) => null;
        int IUdSysConfig.GetInt(string key, int defaultValue) => defaultValue;
        bool IUdSysConfig.GetBool(string key, int defaultValue) => defaultValue != 0;
        void IUdSysConfig.SetString(string key, string value) { }
        void IUdSysConfig.SetBool(string key, bool value) { }
        void IUdSysConfig.SetInt(string key, int value) { }
    }

    /// <summary>
    /// The device instance the plug-in's activator creates (PanelDevice), in the context the host gives one
    /// device, linked to the panel stand-in on 127.0.0.1, and the manager's create on that link. Activator and
    /// manager are made as the plug-in class makes them, with a message factory from a written driver, since the
    /// plug-in's own driver file name is hidden.
    /// </summary>
    public sealed class Cdc4DeviceTests : IUdContext, IUdContextInfo, IUdContextLog, IUdConnection, IUdDeviceExists, IDisposable
    {
        private readonly string folder = Path.Combine(Path.GetTempPath(), "cdc4dev_" + Guid.NewGuid().ToString("N"));
        private readonly PanelStandIn panel = new PanelStandIn(0);
        private readonly Cdc4PluginTests database = new Cdc4PluginTests();
        private readonly IServiceProvider plugin;
        private readonly IUdActivator activator;
        private readonly IUdManager manager;
        private ICommunicationChannel channel;

        public Cdc4DeviceTests()
        {
            Directory.CreateDirectory(folder);
            var host = new Cdc4Host(database, folder);
            plugin = new global::CDC4Plugin.CDC4Plugin(host);
            activator = new global::CDC4Plugin.PluginActivator(host, host, Cdc4ProbeTests.CreateFactory);
            manager = new PluginManager(host, host, null, Cdc4ProbeTests.CreateFactory);
        }

        public void Dispose()
        {
            (channel as IDisposable)?.Dispose();
            panel.Dispose();
            ((IDisposable)plugin).Dispose();
            database.Dispose();
            try { Directory.Delete(folder, true); } catch (IOException) { }
        }

        /// <summary>
        /// The commands the host lists and enables per device state: each command has its own
        /// identifier, upload log (3) runs on an active device only, and a code no command has is
        /// simply disabled.
        /// </summary>
        [Fact]
        public void CommandsAreListedAndEnabledByDeviceState()
        {
            IUdCommandInfo[] commands = activator.GetCommandsInfo();

            Assert.Equal(12, commands.Select(command => command.Identifier).Distinct().Count());
            Assert.True(activator.IsCommandEnabled(3, UdDeviceState.Active));
            Assert.False(activator.IsCommandEnabled(3, UdDeviceState.Disconnected));
            Assert.False(activator.IsCommandEnabled(99, UdDeviceState.Active));
        }

        /// <summary>
        /// Connecting the device opens its panel connection, whose live-event index loads its definition
        /// file by a hidden name: the connect stops there, before any message goes to the panel.
        /// </summary>
        [Fact]
        public void ConnectStopsAtTheHiddenEventDefinitionName()
        {
            channel = new global::Ace.Communication.TcpCommunicationChannel("127.0.0.1", panel.Port);
            var device = (IUdDevice)activator.CreateInstance(this);

            FileNotFoundException error = Assert.Throws<FileNotFoundException>(() => device.ConnectionStateChanged());

            Assert.Equal("#-1149629777", error.FileName);
            Assert.Empty(panel.Requests);
        }

        /// <summary>
        /// Creating a device on a live link probes the panel, then looks its model and firmware up in the
        /// family's firmware list, which is empty here (PanelModelData.xml: the lists are not in the sources): the create
        /// is refused.
        /// </summary>
        [Fact]
        public void CreateDeviceProbesThePanelThenRefusesTheUnlistedFirmware()
        {
            Cdc4ProbeTests.AnswerProbe(panel);
            channel = new global::Ace.Communication.TcpCommunicationChannel("127.0.0.1", panel.Port);

            NotSupportedException error = Assert.Throws<NotSupportedException>(() => manager.CreateDevice(this));

            Assert.Equal("Panel model ProNic7 with firmware 10.4.75296 is not supported.", error.Message);

            Assert.Equal(new byte[] { 0x31, 0x32, 0x31, 0x33, 0x34, 0x35 }, panel.Requests.Select(request => request[0]));
        }

        /// <summary>
        /// The host runs a device's command and shows the view the plug-in's GUI provider gives for it: the event
        /// log (command 1) opens as the device's content.
        /// </summary>
        [Fact]
        public void EventLogViewOpensFromItsCommand()
        {
            var device = (IUdDevice)activator.CreateInstance(this);

            Assert.True(device.ExecuteCommand(1, new object[0]));

            var view = (System.Windows.Forms.Control)plugin.Resolve<IUdGuiProvider>().GetView(device, UdGuiType.Gui);
            Assert.IsType<global::SYTELOR.Log.LogControl>(Assert.Single(view.Controls.Cast<System.Windows.Forms.Control>()));
        }

        /// <summary>
        /// The event log view's HTML report (LogHtmlReport, as the view's report button runs it on the grid's rows)
        /// writes a well-formed page with each row's cells (its header cell once opened a stream at an empty
        /// path).
        /// </summary>
        [Fact]
        public void EventLogHtmlReportWritesTheRows()
        {
            var report = new global::SYTELOR.Log.LogHtmlReport();
            report.Data = new global::SYTELOR.Log.LogReportData { FileName = Path.Combine(folder, "log.html"), PanelName = "P1", StartDate = "", EndDate = "", EventType = "", EventSrc = "", EventBufferType = "" };
            report.Lst.Add(new global::SYTELOR.Log.LogReportItem { UploadDate = new DateTime(2024, 1, 2), LogType = "Alarm", EventType = "Zone", EventDate = new DateTime(2024, 1, 1), EventData = "Door 1" });

            report.Generate();

            Assert.Contains(System.Xml.Linq.XDocument.Load(report.Data.FileName).Descendants("td"), cell => cell.Value == "Door 1");
        }

        /// <summary>
        /// The configuration editor (command 0) builds the family's type maker, whose loader (070's XmlConfigLoader)
        /// selects its nodes by a hidden XPath (StringTable -649232767): the command reports failure, and the view
        /// stops there.
        /// </summary>
        [Fact]
        public void ConfigurationViewStopsAtTheTypeMakersHiddenXPath()
        {
            var device = (IUdDevice)activator.CreateInstance(this);

            Assert.False(device.ExecuteCommand(0, new object[0]));
            Assert.Throws<System.Xml.XPath.XPathException>(() => ((ICommandSink)device).ShowNewConfigurationView());
        }

        /// <summary>
        /// Backup, its C4B export and restore (which first removes the device's rows) go through 070's template manager,
        /// whose template provider takes the family's value translator, built on a type maker whose loader (070's
        /// XmlConfigLoader) selects its nodes by a hidden XPath (StringTable -649232767): all stop there.
        /// </summary>
        [Fact]
        public void BackupExportAndRestoreStopAtTheTypeMakersHiddenXPath()
        {
            database.Execute("INSERT INTO [fragments] ([device_id]) VALUES (@p0)", DeviceIdentifier);
            var export = plugin.Resolve<IUdExportManager>();

            Assert.Throws<System.Xml.XPath.XPathException>(() => manager.BackupDevice(this, new MemoryStream()));
            Assert.Throws<System.Xml.XPath.XPathException>(() => export.Export(this, new MemoryStream(), new MemoryStream(), export.GetExportFileFilters().Last().FormatIdentifier));
            Assert.Throws<System.Xml.XPath.XPathException>(() => manager.RestoreDevice(this, new MemoryStream()));
            Assert.Equal(0, database.Count("fragments"));
        }

        /// <summary>
        /// The XML report writes nothing (its body is empty); the HTML comparison converts each side through the same
        /// template manager and stops at the same hidden XPath.
        /// </summary>
        [Fact]
        public void XmlReportWritesNothingAndHtmlCompareStopsAtTheHiddenXPath()
        {
            var output = new MemoryStream();
            manager.GenerateXmlReport(this, new MemoryStream(), output);
            Assert.Equal(0, output.Length);

            Assert.Throws<System.Xml.XPath.XPathException>(() => manager.GenerateCompareReport(this, UdReportType.Html, "a",
                new MemoryStream(System.Text.Encoding.UTF8.GetBytes("<r/>")), "b", new MemoryStream(System.Text.Encoding.UTF8.GetBytes("<r/>")), output, UdComparisonFlags.None));
        }

        /// <summary>
        /// With the device's panel row stored, the event log (command 1) and command &amp; control (command 2) views look
        /// the panel's model up in the family's firmware list, which is empty here (PanelModelData.xml: the firmware
        /// lists are not in the sources): both commands report failure.
        /// </summary>
        [Fact]
        public void ViewsOfAStoredPanelStopAtTheEmptyFirmwareList()
        {
            database.Execute("INSERT INTO [Panel] ([Id], [Caption], [HWId], [FwVersion]) VALUES (@p0, 'panel 7', 'ProNic7', '10.4.75296')", DeviceIdentifier);
            database.Execute("INSERT INTO [PANELEVENTS] ([PANID], [EVT_TIME], [ID], [EVT_TYPE_ID], [EVB_TYPE_ID]) VALUES (@p0, @p1, 1, 1, 1)", DeviceIdentifier, DateTime.Now);
            var device = (IUdDevice)activator.CreateInstance(this);

            Assert.False(device.ExecuteCommand(1, new object[0]));
            Assert.False(device.ExecuteCommand(2, new object[0]));
            Assert.Throws<System.Collections.Generic.KeyNotFoundException>(() => global::SYTELOR.Utilities.Configuration.PanelModelData.ValueOf(global::SYTELOR.Utilities.Configuration.PanelModel.ProNic7));
        }

        /// <summary>
        /// The firmware upgrade (command 9, which command 7 requests with the staged image's blob id) on a device with no
        /// panel link has no firmware target: the staged image is deleted and the configuration view shown instead. The
        /// arguments go as the device requests them (PanelDevice.SelectFirmwareFile), flat.
        /// </summary>
        [Fact]
        public void FirmwareUpgradeWithoutAPanelLinkDeletesTheStagedImage()
        {
            database.Execute("INSERT INTO [Revision] ([Comment], [Data]) VALUES ('fw', @p0)", new byte[] { 1, 2, 3 });
            int blob = Convert.ToInt32(database.Execute("SELECT MAX([Id]) FROM [Revision]"));
            var device = (IUdDevice)activator.CreateInstance(this);

            device.ExecuteCommand(9, new object[] { blob, 1, null });

            Assert.Equal(0, database.Count("Revision"));
        }

        /// <summary>
        /// The firmware image the device stages for its upgrade (PanelDevice: BlobStorage.SaveBlob, its first 200 bytes
        /// in the Revision row and the rest in chunks at their offsets) is what the upgrade loads back (BlobStorage.LoadBlob).
        /// </summary>
        [Fact]
        public void AStagedFirmwareImageLoadsBackWhole()
        {
            Type storage = typeof(global::CDC4Plugin.CDC4Plugin).Assembly.GetType("BlobStorage");
            byte[] image = Enumerable.Range(0, 20000).Select(i => (byte)(i * 7)).ToArray();
            using (System.Data.IDbConnection connection = database.CreateConnection())
            {
                object blob = storage.GetMethod("SaveBlob", BindingFlags.Static | BindingFlags.NonPublic).Invoke(null, new object[] { connection, "fw", image });

                Assert.Equal(image, storage.GetMethod("LoadBlob", BindingFlags.Static | BindingFlags.NonPublic).Invoke(null, new[] { connection, blob }));
            }
        }

        /// <summary>
        /// The panel link the command &amp; control controller sends the areas' commands to, recording each request (the
        /// connection's route table holds no area commands and refuses them, as any command it lacks).
        /// </summary>
        private sealed class AreaLink : global::SYTELOR.Utilities.IPanelConnection
        {
            public readonly System.Collections.Generic.List<string> Requests = new System.Collections.Generic.List<string>();
            public global::SYTELOR.Utilities.IFlagsUpdater CreateFlagsUpdater() => null;
            public void PerformOperation(global::SYTELOR.Utilities.CDC4Devices deviceType, int commandId, int[] deviceList, Action<int, string> info, Action<Exception> warn, object[] args)
                => Requests.Add(deviceType + "/" + commandId + " " + string.Join(",", deviceList));
            public object PerformGetOperation(global::SYTELOR.Utilities.GetOperation operation) => null;
            public T BeginControl<T>(params int[] areas) where T : global::SYTELOR.Utilities.IPanelControl => default(T);
            public System.Threading.Tasks.Task<IMessage> CreateMessage(string id, byte[] data) => null;
        }

        private static void Set(object owner, string field, object value) => owner.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(owner, value);

        /// <summary>
        /// Arm all (the schedulable command 6) on a connected device (its connection as its open leaves it, past its
        /// event index: Cdc4ConnectionTests): building the controller stops at the empty firmware list (above), and the
        /// device leaves command &amp; control; with the controller given past that stop, the panel's areas 1 and 2
        /// configured and 3 not, the areas' arm (1) goes to the panel link for areas 1 and 2, and the device leaves
        /// command &amp; control again.
        /// </summary>
        [Fact]
        public void ArmAllSendsEveryAreasArmAndAFailedControllerLeavesControl()
        {
            database.Execute("INSERT INTO [Panel] ([Id], [Caption], [HWId], [FwVersion]) VALUES (@p0, 'panel 7', 'ProNic7', '10.4.75296')", DeviceIdentifier);
            var device = (IUdDevice)activator.CreateInstance(this);
            var connection = (global::SYTELOR.Panel.Connection.CDC4Connection)FormatterServices.GetUninitializedObject(typeof(global::SYTELOR.Panel.Connection.CDC4Connection));
            Set(connection, "info", new global::SYTELOR.Panel.Connection.DeviceDiscoveryData(4, new global::SYTELOR.Utilities.PanelVersion("10.4.75296"), "12345678", '2', "CDC4"));
            Set(connection, "liveEventListener", FormatterServices.GetUninitializedObject(connection.GetType().GetNestedType("EventListener", BindingFlags.NonPublic)));
            Set(device, "m_panelConnection", connection);
            Set(device, "m_panelConnectionState", UdDeviceState.Connected);

            device.ExecuteCommand(6, new object[0]);
            Assert.Equal(UdDeviceState.Connected, device.DeviceState);

            var controller = (global::SYTELOR.CommandControl.CommandControlController)FormatterServices.GetUninitializedObject(typeof(global::SYTELOR.CommandControl.CommandControlController));
            var link = new AreaLink();
            Set(controller, "panelConnection", link);
            object loader = FormatterServices.GetUninitializedObject(controller.GetType().GetField("controlLoader", BindingFlags.Instance | BindingFlags.NonPublic).FieldType);
            Set(loader, "tmpDevice", new System.Collections.Generic.List<global::SYTELOR.Utilities.StatusDeviceData> { new global::SYTELOR.Utilities.StatusDeviceData
            {
                Id = (int)global::SYTELOR.Utilities.CDC4Devices.AreasDev,
                DeviceList = new[] { 1, 2, 3 }.Select(area => new global::SYTELOR.Utilities.RecordData { Index = area, Enable = area < 3 }).ToList()
            } });
            Set(controller, "controlLoader", loader);
            Set(device, "m_commandControlController", controller);

            device.ExecuteCommand(6, new object[0]);

            Assert.Equal("AreasDev/1 1,2", Assert.Single(link.Requests));
            Assert.Equal(UdDeviceState.Connected, device.DeviceState);
        }

        public object GetService(Type serviceType)
        {
            if (serviceType == typeof(IUdContextInfo) || serviceType == typeof(IUdContextLog) || serviceType == typeof(IUdConnection) || serviceType == typeof(IUdDeviceExists)) return this;
            if (serviceType == typeof(IUdFailureLog)) return new SytelorTests.NoLog();
            return plugin.GetService(serviceType);
        }

        public int DeviceIdentifier => 7;

        public string GetDeviceDescription(bool full) => "panel 7";

        public void Log(UdLogSeverity severity, int code, string message) { }

        public bool Test(int deviceIdentifier) => deviceIdentifier == DeviceIdentifier;

        object IUdConnection.Channel => channel;
        IUdDeviceInfo IUdConnection.ProbeInfo => null;
        string IUdConnection.Parameters => "1234\n0\n\n";
        UdConnectionType IUdConnection.Type => UdConnectionType.Client;
        UdConnectionMode IUdConnection.Mode => UdConnectionMode.Stream;
        bool IUdConnection.IsReliable => true;
        int IUdConnection.Speed => 0;
        int IUdConnection.Delay => 0;
        void IUdConnection.Disconnect() { }
    }
}
