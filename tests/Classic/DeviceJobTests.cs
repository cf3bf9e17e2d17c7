extern alias Classic;
using System;
using System.Data;
using System.Data.Common;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using System.Xml.XPath;
using Ace.Communication;
using AcePanel;
using UdPluginApi;
using UdPluginApi.Data;
using UdPluginApi.Framework;
using UdPluginApi.Framework.Context;
using UdPluginApi.Plugin;
using UdPluginApi.Utilities;
using Xunit;

namespace Classic.Tests
{
    /// <summary>
    /// The Classic plug-in's device jobs as the host calls them through the services of its plug-in class
    /// (029 ClassicPlugin), on the SQL Server stand-in with the tables of its setup script (058 Scripts).
    /// </summary>
    // A modal dialog disables every open form under Mono, so the other class's clicks would be lost: not in parallel.
    [Collection("Classic dialogs")]
    public sealed class DeviceJobTests : IDisposable
    {
        private readonly string folder = Path.Combine(Path.GetTempPath(), "ClassicDevice" + Guid.NewGuid().ToString("N"));
        private readonly string database;
        private readonly IServiceProvider plugin;

        private sealed class Services : IServiceProvider, IUdContext, IUdContextInfo, IUdFailureLog, IUdDbConnectionFactory, IUdEnvironmentInfo, IUdScrambler, IUdConnection, IUdSysConfig, IUdContextLog, IUdPocketCipher, IUdDeviceExists
        {
            private readonly string database;
            // One key for the plug-in's and the devices' contexts, as the host's one scrambler.
            private static readonly Aes aes = Aes.Create();

            internal Services(string database, int deviceId)
            {
                this.database = database;
                DeviceIdentifier = deviceId;
            }

            public int DeviceIdentifier { get; }

            /// <summary>
            /// The errors the device logged for the host.
            /// </summary>
            public readonly System.Collections.Generic.List<string> Errors = new System.Collections.Generic.List<string>();

            public object Channel { get; set; }

            /// <summary>
            /// The plug-in's own services, which a device context of the host (069 PluginContext) hands on.
            /// </summary>
            public IServiceProvider Plugin { get; set; }

            public string GetDeviceDescription(bool full) => "panel";

            public bool LogOn => false;

            public void Write(string message)
            {
            }

            public IDbConnection CreateConnection()
            {
                DbConnection connection = DbProviderFactories.GetFactory("SqlServerStub").CreateConnection();
                connection.ConnectionString = "Data Source=" + database + ";Initial Catalog=Classic";
                connection.Open();
                return connection;
            }

            public bool IsStandalone => true;
            public bool IsMultiuser => false;
            public bool IsClient => true;
            public bool IsScheduler => false;
            public bool IsService => false;
            public string SettingsLocation => Path.GetDirectoryName(database);
            public DateTime GetCurrentTime() => DateTime.Now;

            public ICryptoTransform CreateDecryptor() => aes.CreateDecryptor();
            public ICryptoTransform CreateEncryptor() => aes.CreateEncryptor();

            public IUdDeviceInfo ProbeInfo => null;
            public string Parameters => string.Empty;
            public UdConnectionType Type => default(UdConnectionType);
            public UdConnectionMode Mode => default(UdConnectionMode);
            public bool IsReliable => true;
            public int Speed => 0;
            public int Delay => 0;

            public void Disconnect()
            {
            }

            public string GetString(string key) => string.Empty;
            public int GetInt(string key, int defaultValue) => defaultValue;
            public bool GetBool(string key, int defaultValue) => defaultValue == 1;
            public void SetString(string key, string value) { }
            public void SetBool(string key, bool value) { }
            public void SetInt(string key, int value) { }

            public void Log(UdLogSeverity severity, int code, string message)
            {
                if (severity == UdLogSeverity.Error)
                    lock (Errors) Errors.Add(message);
            }

            public bool Test(int deviceIdentifier) => true;
            public byte[] EncryptData(string plaintext) => System.Text.Encoding.UTF8.GetBytes(plaintext);
            public string DecryptData(byte[] encryptedData) => System.Text.Encoding.UTF8.GetString(encryptedData);

            public object GetService(Type serviceType) =>
                serviceType == typeof(IUdConnection) && Channel == null ? null : serviceType.IsInstanceOfType(this) ? this :
                serviceType == typeof(IUdAccountValidatorHelper) || serviceType == typeof(IUdAuthorizationParametersHelper) ? new HostHelper(serviceType).GetTransparentProxy() :
                Plugin?.GetService(serviceType);
        }

        /// <summary>
        /// The host's account-code helpers, which a device's panel link holds for its open: none of these tests opens a
        /// link, so none is called.
        /// </summary>
        private sealed class HostHelper : System.Runtime.Remoting.Proxies.RealProxy
        {
            internal HostHelper(Type type) : base(type)
            {
            }

            public override System.Runtime.Remoting.Messaging.IMessage Invoke(System.Runtime.Remoting.Messaging.IMessage message) => throw new NotSupportedException();
        }

        public DeviceJobTests()
        {
            Directory.CreateDirectory(folder);
            database = Path.Combine(folder, "Classic.db");
            string scripts = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "..", "058_AtsClassic", "Scripts");
            var chain = new[] { "ClassicCreateTables.sql", "04_11_01.sql", "04_11_09.sql", "04_11_11.sql", "04_11_11_1.sql", "04_11_11_2.sql" };
            global::Tests.ConfigurationConfig.ApplicationDatabase.CreateStandIn(database, chain.Select(file => Path.Combine(scripts, file)).ToArray());
            plugin = new Classic::ClassicPlugin.ClassicPlugin(new Services(database, 0));
        }

        public void Dispose()
        {
            ((IDisposable)plugin).Dispose();
            Directory.Delete(folder, true);
        }

        private Services Device(int id) => new Services(database, id) { Plugin = plugin };

        private T Service<T>() => (T)plugin.GetService(typeof(T));

        /// <summary>
        /// Runs an action on the device the activator creates in the context, past the hidden file name of the plug-in's
        /// message driver (StringLookup 2076192300: a driver is written here) and, with texts, past the hidden resource
        /// name of its texts (LocalizedStrings, StringLookup 2076193546: each text answers its name), which a command's
        /// caption is read from before it runs.
        /// </summary>
        private void OnDevice(IUdContext context, bool texts, Action<IUdDevice> action)
        {
            Ace.IMessageDriver driver = Ace.Messages.MessageDriverLoader.LoadDriver(new MemoryStream(new DriverImage(0x41545334).Add("Ats:Test", 0x21, 7).ToArray()));
            var drivers = (WeakReference)typeof(Classic::ClassicDevice).GetField("messageDriverReference", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
            FieldInfo resources = typeof(Classic::LocalizedStrings).GetField("resourceManager", BindingFlags.Static | BindingFlags.NonPublic);
            drivers.Target = driver;
            resources.SetValue(null, texts ? new WalkTestTests.NamedTexts() : null);
            try
            {
                action((IUdDevice)Service<IUdActivator>().CreateInstance(context));
            }
            finally
            {
                drivers.Target = null;
                resources.SetValue(null, null);
                GC.KeepAlive(driver);
            }
        }

        /// <summary>
        /// The error a hidden XPath (its string's number in its place) gives.
        /// </summary>
        private static string HiddenXPathError(string xpath) => Assert.Throws<XPathException>(() => new System.Xml.XmlDocument().SelectNodes(xpath)).Message;

        private static T Field<T>(object owner, string name) => (T)owner.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(owner);

        private void Execute(string sql)
        {
            using (IDbConnection connection = new Services(database, 0).CreateConnection())
            using (IDbCommand command = connection.CreateCommand())
            {
                command.CommandText = sql;
                command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// A device context as the host opens one (069 ContextFactory: a PluginContext over the plug-in's PluginData,
        /// the plug-in made over the application's services as PluginDataLoader.Load makes it) serves the host's
        /// account-code helper (069 AccountValidatorHelper): the Classic device made in it gets past its panel link's
        /// lookup (past the host's pocket cipher, which it takes first) and holds the helper.
        /// </summary>
        [Fact]
        public void DeviceInTheHostsContextHoldsTheHostsAccountHelper()
        {
            using (var application = new global::Tests.ConfigurationConfig.ApplicationDatabase())
            {
                Assembly host = typeof(RalroLin.Api.IAppType).Assembly;
                IServiceProvider services = application.Services();
                Type providerType = host.GetType("RalroLin.Tools.PluginServiceProvider", true);
                object provider = Activator.CreateInstance(providerType, BindingFlags.Instance | BindingFlags.NonPublic, null, new object[] { services, "AlarmSuite" }, null);
                var data = new RalroLin.Api.PluginData(new Classic::ClassicPlugin.ClassicPlugin((IServiceProvider)provider), new Guid("28630D7E-A20B-4a99-9DD7-181B4C4217C9"), UdCommunicationType.Test, Guid.Empty, 4, "AlarmSuite");
                providerType.GetMethod("SetPluginData", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(provider, new object[] { data });
                var context = (IUdContext)Activator.CreateInstance(host.GetType("PluginContext", true), BindingFlags.Instance | BindingFlags.NonPublic, null,
                    new object[] { data, 7, null, false, new Predicate<UdPermissionType>(permission => true), true, null }, null);

                OnDevice(context, false, device => Assert.Same(host, Field<object>(Field<object>(device, "connection"), "accountValidatorHelper").GetType().Assembly));
            }
        }

        /// <summary>
        /// Removing a device deletes its panel row and no other.
        /// </summary>
        [Fact]
        public void RemoveDeviceDeletesOnlyItsPanelRow()
        {
            Execute("INSERT INTO PNLDATA (ID, defined_model) VALUES (7, '4.21'); INSERT INTO PNLDATA (ID, defined_model) VALUES (8, '4.21')");

            Assert.Equal("1", Service<IUdManager>().GetBackupVersion(Device(7)));
            Service<IUdManager>().RemoveDevice(Device(7));

            using (IDbConnection connection = new Services(database, 0).CreateConnection())
            using (IDbCommand command = connection.CreateCommand())
            {
                command.CommandText = "SELECT ID FROM PNLDATA";
                Assert.Equal(8, Convert.ToInt32(command.ExecuteScalar()));
            }
        }

        /// <summary>
        /// The probe's search finds the panels whose bell model row carries the first four characters of the
        /// account code; no code is refused.
        /// </summary>
        [Fact]
        public void FindGivesThePanelsOfTheAccountCode()
        {
            Execute("INSERT INTO CSM_BELL_MODELS (MODEL, ACC_CD) VALUES (12, '1234'); INSERT INTO CSM_BELL_MODELS (MODEL, ACC_CD) VALUES (13, '9999')");

            Assert.Equal(new[] { 12 }, Service<IUdProbe>().Find("123456"));
            Assert.Throws<ArgumentNullException>(() => Service<IUdProbe>().Find(null));
        }

        /// <summary>
        /// The commands the plug-in offers the scheduler (its activator's schedulable commands) are named by its
        /// scheduler info, and each name reads back as its command.
        /// </summary>
        [Fact]
        public void SchedulableCommandsAreNamedAndReadBack()
        {
            IUdSchedulerInfo scheduler = Service<IUdSchedulerInfo>();
            int[] schedulable = Service<IUdActivator>().GetCommandsInfo().Where(command => command.SchedulerEnabled).Select(command => command.Identifier).ToArray();

            Assert.Equal(6, schedulable.Length);
            Assert.All(schedulable, id => Assert.Equal(id, scheduler.GetCommandIdentifier(scheduler.GetCommandName(id))));
        }

        /// <summary>
        /// Connection settings as the activator builds them without its dialog: the stored settings are read back
        /// in their order and carried over to a new configuration, the connection password from the plug-in's
        /// settings (none saved: their default), and an account code of the wrong form is refused.
        /// </summary>
        [Fact]
        public void ConnectionSettingsCarryOverAndRefuseABadAccountCode()
        {
            IUdConfigurationParameters stored = Service<IUdActivator>().Configure("0123456789\n5\n\n\n\n9876543210");
            stored.AccountCode = "1A2B-42";

            IUdConfigurationParameters copy = Service<IUdActivator>().Configure(stored);

            Assert.Equal(Classic.PanelManager.PluginSettingsData.ConectionPasswordDefault + "\n5\n\n\n1A2B-42\n9876543210", copy.ConnectionString);
            Assert.Throws<ArgumentException>(() => copy.AccountCode = "1A2B");
        }

        /// <summary>
        /// The XML report and the XML comparison are written as no-ops (the host's output stays empty); an XML
        /// comparison with flags and a report type other than XML and HTML are refused; the HTML comparison stops at
        /// the report translator ConfigTranslation.xslt, which is not in the tree.
        /// </summary>
        [Fact]
        public void ReportsThroughTheManager()
        {
            IUdManager manager = Service<IUdManager>();
            var output = new MemoryStream();

            manager.GenerateXmlReport(Device(7), new MemoryStream(), output);
            manager.GenerateCompareReport(Device(7), UdReportType.Xml, null, new MemoryStream(), null, new MemoryStream(), output, UdComparisonFlags.NONE);

            Assert.Equal(0, output.Length);
            Assert.Throws<ArgumentException>(() => manager.GenerateCompareReport(Device(7), UdReportType.Xml, null, new MemoryStream(), null, new MemoryStream(), output, UdComparisonFlags.ShowAll));
            Assert.Throws<ArgumentException>(() => manager.GenerateCompareReport(Device(7), UdReportType.Edit, null, new MemoryStream(), null, new MemoryStream(), output, UdComparisonFlags.NONE));
            FileNotFoundException error = Assert.Throws<FileNotFoundException>(() => manager.GenerateCompareReport(Device(7), UdReportType.Html, null,
                new MemoryStream(Encoding.UTF8.GetBytes("<Panel/>")), null, new MemoryStream(Encoding.UTF8.GetBytes("<Panel/>")), output, UdComparisonFlags.NONE));
            Assert.Equal("ConfigTranslation.xslt", error.FileName);
        }

        /// <summary>
        /// Importing through the plug-in: its probe refuses a file that is not native (a C4B file: C4B is an export
        /// format here) and, for a native file, stops at the native format's GUID, which is hidden (NativeManagerInfo,
        /// StringLookup 2076192041); the import asks for the panel the file names and, answered, stops at the template
        /// program TemplateProgram.xslt, which is not in the tree.
        /// </summary>
        [Fact]
        public void ImportAsksForThePanelThenStopsAtTheTemplateProgram()
        {
            var native = new MemoryStream();
            Classic.PanelManager.PanelManager.ExportBackup(Device(7), new MemoryStream(Encoding.UTF8.GetBytes(
                "<Panel><Version><FileVersion>1111</FileVersion><UIVersion>4.21</UIVersion></Version><System><DeviceName>ATS4000</DeviceName></System></Panel>")), native);
            IUdImportManager import = Service<IUdImportManager>();

            Assert.Null(import.Probe(new MemoryStream(Encoding.UTF8.GetBytes("C4B"))));
            Assert.Throws<FormatException>(() => import.Probe(new MemoryStream(native.ToArray())));
            string asked = null;
            FileNotFoundException error = Assert.Throws<FileNotFoundException>(() => Answering(dialog => asked = ((Label)dialog.GetType().GetField("ignoreLabelName", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(dialog)).Text,
                () => import.Import(Device(7), new MemoryStream(native.ToArray()))));
            Assert.Equal("ATS4000", asked);
            Assert.Equal("TemplateProgram.xslt", error.FileName);
        }

        /// <summary>
        /// The configuration editor and the event log view as the device's commands open them (1: ShowConfigurationView;
        /// 4: ShowLogView, LogControl.Show with the device's id), for a panel with its PANEL row: both build the family's
        /// type maker, whose loader selects its nodes by a hidden XPath (070 XmlConfigLoader, StringTable -649232767);
        /// the editor, and the log's list, filters and reports, stop there, and each command fails with it.
        /// </summary>
        [Fact]
        public void ConfigurationEditorAndEventLogStopAtTheTypeMakersHiddenXPath()
        {
            Execute("INSERT INTO PANEL (PANEL_ID, PANEL_NAME, PANEL_MODEL, FIRMWARE_VERSION) VALUES (7, 'panel', 'ATS4000', '4.21')");
            Services context = Device(7);

            OnDevice(context, true, device =>
            {
                Assert.False(device.ExecuteCommand(1, null));
                Assert.False(device.ExecuteCommand(4, null));
            });

            Assert.Equal(new[] { HiddenXPathError("#-649232767"), HiddenXPathError("#-649232767") }, context.Errors);
        }

        /// <summary>
        /// The configuration view opened again by its command (1) opens on the tree node its last view had selected.
        /// Its view is built before the editor stops at the type maker's hidden XPath (above), so the tree is filled
        /// here, as the editor would fill it.
        /// </summary>
        [Fact]
        public void ConfigurationViewReopensOnTheSelectedNode()
        {
            Execute("INSERT INTO PANEL (PANEL_ID, PANEL_NAME, PANEL_MODEL, FIRMWARE_VERSION) VALUES (7, 'panel', 'ATS4000', '4.21')");

            OnDevice(Device(7), true, device =>
            {
                device.ExecuteCommand(1, null);
                var view = Field<ZalvaRel.Configuration.ConfigurationControl>(device, "configurationControl");
                view.EntityTree = new[] { new TreeNode("areas"), new TreeNode("zones") };
                TreeView tree = Field<TreeView>(view, "deviceListing");
                IntPtr handle = tree.Handle;
                tree.SelectedNode = tree.Nodes[1];

                device.ExecuteCommand(1, null);

                Assert.Equal(1, Field<ZalvaRel.Configuration.ConfigurationControl>(device, "configurationControl").SelectedTreeNode);
            });
        }

        /// <summary>
        /// The configuration editor finds the panel's entry of its firmware helper by the panel's row of the family's
        /// own PNLDATA (ConfigService.ReadSelectedAddress, which adding devices runs first); the editor is built past
        /// its stop at the type maker's hidden XPath (above), on the device's database.
        /// </summary>
        [Fact]
        public void ConfigurationEditorReadsThePanelFromItsOwnTable()
        {
            Execute("INSERT INTO PNLDATA (ID, defined_model) VALUES (7, '4.21')");
            var editor = (Classic.ConfigurationControl.GUI.ConfigService)System.Runtime.Serialization.FormatterServices.GetUninitializedObject(typeof(Classic.ConfigurationControl.GUI.ConfigService));
            typeof(Classic.ConfigurationControl.GUI.ConfigService).GetField("panelId", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(editor, 7);
            typeof(Classic.ConfigurationControl.GUI.ConfigService).GetField("connection", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(editor, Device(7).CreateConnection());

            Assert.Equal("4.21", typeof(Classic.ConfigurationControl.GUI.ConfigService).GetMethod("ReadSelectedAddress", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(editor, null));
        }

        /// <summary>
        /// Command and control as the device starts it for the host (its controller on the panel link and a database
        /// connection), on a connected device (its link's open, whose probe names its messages by hidden strings, is
        /// passed by giving the link the panel's information), stops at the device list of the panel's control
        /// definition, which is selected by a hidden XPath (024 DeviceConfigReader, StringResources 492847481): the
        /// device logs it and stays connected.
        /// </summary>
        [Fact]
        public void CommandAndControlStopsAtTheDeviceListsHiddenXPath()
        {
            Execute("INSERT INTO PANEL (PANEL_ID, PANEL_NAME, PANEL_MODEL, FIRMWARE_VERSION) VALUES (7, 'panel', 'ATS4000', '4.21')");
            Services context = Device(7);

            OnDevice(context, true, device =>
            {
                typeof(Classic.Panel.Connection.ClassicConnection).GetField("info", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(Field<object>(device, "connection"), "ATS4000 4.21");
                device.GetType().GetField("deviceState", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(device, (UdDeviceState)2);

                ((IUdCommandAndControl)device).StartCommandAndControl();

                Assert.Equal((UdDeviceState)2, device.DeviceState);
            });

            Assert.Equal(HiddenXPathError("#492847481"), Assert.Single(context.Errors));
        }

        /// <summary>
        /// Command and control's operations as its controller hands them to the panel link (026 ClassicConnection, as
        /// its open leaves it: the panel and its settings): the view's live-log switch (device kind Log, 8: the set
        /// operation of that number) and its menu's enable live log (5) turn the link's live log on, its stop live log
        /// (4) off; its copy log (7), which no set operation is, and arm all (areas, 1, as the device sends it), which
        /// no panel command handles, reach the user as refusals. The controller is built past its hidden stop (above).
        /// </summary>
        [Fact]
        public void CommandAndControlOperationsReachTheirHandlersOrAreRefused()
        {
            byte[] driver = new DriverImage(0x41545334).Add("Ats:Test", 0x21, 7).ToArray();
            var link = new Classic.Panel.Connection.ClassicConnection(Device(7), null, Ace.Messages.MessageDriverLoader.LoadDriver(new MemoryStream(driver)), 7, new PanelTests.Events());
            typeof(Classic.Panel.Connection.ClassicConnection).GetField("panel", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(link, new Ace.Ats.AtsClassicPanel(Ace.Ats.ClassicAddressingMode.Stand_alone, 0));
            typeof(Classic.Panel.Connection.ClassicConnection).GetField("probeData", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(link,
                System.Runtime.Serialization.FormatterServices.GetUninitializedObject(typeof(Classic.Panel.Connection.ClassicConnection.UdProbeData)));
            var controller = (Classic.CommandControl.CommandControlController)System.Runtime.Serialization.FormatterServices.GetUninitializedObject(typeof(Classic.CommandControl.CommandControlController));
            typeof(Classic.CommandControl.CommandControlController).GetField("panelConnection", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(controller, link);
            var warnings = new System.Collections.Generic.List<string>();
            controller.DeviceLogCallback = (sender, e) => warnings.Add(e.Message);

            controller.PerformOperation((int)Classic.Utilities.ATSDevices.Log, 5, new int[0], 0, 0);
            Assert.True(link.EnabledLiveLog);
            controller.PerformOperation((int)Classic.Utilities.ATSDevices.Log, 4, new int[0], 0, 0);
            Assert.False(link.EnabledLiveLog);
            controller.PerformOperation((int)Classic.Utilities.ATSDevices.Log, 8, new int[0], 0, 0);
            Assert.True(link.EnabledLiveLog);
            Assert.Empty(warnings);

            controller.PerformOperation((int)Classic.Utilities.ATSDevices.Log, 7, new int[0], 0, 0);
            controller.PerformOperation((int)Classic.Utilities.ATSDevices.AreasDev, 1, new[] { 1, 2 }, 0, null);
            Assert.Equal(new[] { "Log/7", "AreasDev/1" }, warnings);
        }

        /// <summary>
        /// The event log upload (026 Program.RunMaintenance's StatusRecorder) stores the events of the panel's event buffer
        /// in PANELEVENTS, oldest first, decoded by the link's event definitions as live events are: the slot as ID, the
        /// definition's priority as type, the first value and its kind; an event without a definition is passed over.
        /// The buffer (ClassicPanelSource) is given past its snapshot's and items' hidden names, the definition past the
        /// definitions' hidden resource name.
        /// </summary>
        [Fact]
        public void LogUploadStoresTheBuffersEventsInPanelEvents()
        {
            Ace.IMessageFactory messages = Ace.Messages.MessageDriverLoader.LoadDriver(new MemoryStream(new DriverImage(0x41545334)
                .Add("Ats:Event", 0x22, 4).With("Zone", DriverValue.Unsigned, 2, 2).Add("Ats:Other", 0x23, 2).ToArray())).CreateFactory();
            Ace.IMessage Event(int zone)
            {
                Ace.IMessage message = messages.CreateMessage("Ats:Event");
                message.SetProperty("Zone", 0, zone);
                return message;
            }
            var link = new Classic.Panel.Connection.ClassicConnection(Device(7), null, Ace.Messages.MessageDriverLoader.LoadDriver(new MemoryStream(new DriverImage(0x41545334).Add("Ats:Test", 0x21, 7).ToArray())), 7, new PanelTests.Events());
            var zone = (FieldDescriptor)System.Runtime.Serialization.FormatterServices.GetUninitializedObject(typeof(FieldDescriptor));
            zone.Name = "ZONE";
            zone.Title = "Zone";
            zone.Size = 2;
            zone.ValueType = typeof(int);
            var definition = (GroupDefinition)System.Runtime.Serialization.FormatterServices.GetUninitializedObject(typeof(GroupDefinition));
            definition.Priority = 5;
            definition.Members = new System.Collections.Generic.Dictionary<string, FieldDescriptor> { { "Zone", zone } };
            Field<ResourceDefinitionLoader>(link, "definitionLoader").definitions.Add("Ats:Event", definition);
            var buffer = (ClassicPanelSource)System.Runtime.Serialization.FormatterServices.GetUninitializedObject(typeof(ClassicPanelSource));
            foreach (var field in new (string, object)[] { ("slotCount", 3), ("lastIndex", 0), ("slotsFilled", new System.Collections.BitArray(3, true)),
                ("messages", new[] { Event(4), messages.CreateMessage("Ats:Other"), Event(3) }) })
                typeof(MessageBuffer).GetField(field.Item1, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(buffer, field.Item2);

            using (IDbConnection connection = Device(7).CreateConnection())
            {
                new StatusRecorder(link, 7, connection, null).Record(buffer);

                using (IDbCommand command = connection.CreateCommand())
                {
                    command.CommandText = "SELECT PANID, ID, EVT_TYPE_ID, EVT_ID1, EVT_DATA1 FROM PANELEVENTS";
                    var rows = new DataTable();
                    rows.Load(command.ExecuteReader());
                    Assert.Equal(new[] { "7 2 5 2 3", "7 0 5 2 4" }, rows.Rows.Cast<DataRow>().Select(row => string.Join(" ", row.ItemArray)));
                }
            }
        }

        /// <summary>
        /// Removing log entries in the event log view (open, for a panel without its PANEL row, with no type maker):
        /// the entries of the panel up to the chosen day (today, answered) go, no other panel's.
        /// </summary>
        [Fact]
        public void EventLogPurgeRemovesOnlyThisPanelsEntries()
        {
            Execute("INSERT INTO PANELEVENTS (ID, PANID, EVT_TIME) VALUES (1, 7, '2020-01-01 10:00:00'); INSERT INTO PANELEVENTS (ID, PANID, EVT_TIME) VALUES (2, 7, '2021-05-01 10:00:00');" +
                " INSERT INTO PANELEVENTS (ID, PANID, EVT_TIME) VALUES (3, 8, '2020-01-01 10:00:00')");

            using (var view = new Classic::Classic.Log.LogControl(Device(7), Device(7)))
            {
                view.Show(7, null);
                Answering(dialog => { }, () =>
                    typeof(Classic::Classic.Log.LogControl).GetMethod("OnRemoveEntriesClick", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(view, new object[] { null, EventArgs.Empty }));
            }

            using (IDbConnection connection = new Services(database, 0).CreateConnection())
            using (IDbCommand command = connection.CreateCommand())
            {
                command.CommandText = "SELECT ID FROM PANELEVENTS";
                Assert.Equal(3, Convert.ToInt32(command.ExecuteScalar()));
            }
        }

        /// <summary>
        /// The event log view's HTML report (LogHtmlReport, as the view's report button runs it on the grid's rows)
        /// writes a well-formed page with each row's cells (its header cell once opened a stream at an empty
        /// path).
        /// </summary>
        [Fact]
        public void EventLogHtmlReportWritesTheRows()
        {
            var report = new Classic::Classic.Log.LogHtmlReport();
            report.Data = new Classic::Classic.Log.LogReportData { FileName = Path.Combine(folder, "log.html"), PanelName = "P1", StartDate = "", EndDate = "", EventType = "", EventSrc = "", EventBufferType = "" };
            report.Lst.Add(new Classic::Classic.Log.LogReportItem { UploadDate = new DateTime(2024, 1, 2), LogType = "Alarm", EventType = "Zone", EventDate = new DateTime(2024, 1, 1), EventData = "Door 1" });

            report.Generate();

            Assert.Contains(System.Xml.Linq.XDocument.Load(report.Data.FileName).Descendants("td"), cell => cell.Value == "Door 1");
        }

        /// <summary>
        /// The diagnostics view, as the device's command (0) opens it, stops at the plug-in's texts, whose resource is
        /// named by a hidden string (LocalizedStrings, StringLookup 2076193546): the command's caption is read from them
        /// before the view's own captions.
        /// </summary>
        [Fact]
        public void DiagnosticsViewStopsAtTheHiddenResourceName()
        {
            OnDevice(Device(7), false, device =>
                Assert.Contains("#2076193546", Assert.Throws<System.Resources.MissingManifestResourceException>(() => device.ExecuteCommand(0, null)).Message));
        }

        /// <summary>
        /// Runs an action while a timer answers each modal dialog it opens with OK, after looking at it.
        /// </summary>
        private static void Answering(Action<Form> answer, Action action)
        {
            using (var timer = new Timer { Interval = 50 })
            {
                timer.Tick += (sender, e) =>
                {
                    Form dialog = Application.OpenForms.Cast<Form>().LastOrDefault(form => form.Modal);
                    if (dialog != null)
                    {
                        answer(dialog);
                        dialog.DialogResult = DialogResult.OK;
                    }
                };
                timer.Start();
                try
                {
                    action();
                }
                catch (TargetInvocationException error)
                {
                    System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(error.InnerException).Throw();
                }
            }
        }

        /// <summary>
        /// Where the jobs stop here: the template catalogue's resource name (create) is hidden, the template program
        /// TemplateProgram.xslt (backup, restore) is not in the tree, and the native format's GUID (export, which tests
        /// it before the C4B formats) and the message driver's file name (device) are hidden.
        /// </summary>
        [Fact]
        public void JobsStopAtTheirHiddenNames()
        {
            Execute("INSERT INTO PNLDATA (ID, defined_model) VALUES (7, '4.21')");
            var device = Device(7);

            Assert.Throws<FileNotFoundException>(() => Service<IUdManager>().CreateDevice(device));
            Assert.Equal("TemplateProgram.xslt", Assert.Throws<FileNotFoundException>(() => Service<IUdManager>().BackupDevice(device, new MemoryStream())).FileName);
            Assert.Equal("TemplateProgram.xslt", Assert.Throws<FileNotFoundException>(() => Service<IUdManager>().RestoreDevice(device, new MemoryStream(Encoding.UTF8.GetBytes("<Panel/>")))).FileName);
            Assert.Throws<FormatException>(() => Service<IUdExportManager>().Export(device, new MemoryStream(), new MemoryStream(), Guid.Empty));
            FileLoadException error = Assert.Throws<FileLoadException>(() => Service<IUdActivator>().CreateInstance(device));
            Assert.Equal("Error loading message driver", error.Message);
        }

        /// <summary>
        /// Probing a panel on 127.0.0.1 opens the link and stops at the message driver, whose file name is hidden.
        /// </summary>
        [Fact]
        public void ProbeOpensTheLinkAndStopsAtTheDriverFile()
        {
            using (var panel = new PanelStandIn(0))
            using (var channel = new TcpCommunicationChannel("127.0.0.1", panel.Port))
            {
                var connection = new Services(database, 0) { Channel = channel };

                Exception error = Assert.Throws<Ace.Ats.AtsFaultException>(() => Service<IUdProbe>().Detect(connection, string.Empty));
                Assert.Equal("Error loading message driver", error.Message);
            }
        }
    }
}
