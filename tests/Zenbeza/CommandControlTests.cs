using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.IO;
using System.Linq;
using System.ComponentModel;
using System.Reflection;
using System.Runtime.Serialization;
using Ace;
using Ace.Communication;
using AcePanel;
using UdPluginApi;
using UdPluginApi.Data;
using UdPluginApi.Events;
using UdPluginApi.Framework;
using UdPluginApi.Framework.Context;
using UdPluginApi.Plugin;
using UdPluginApi.Utilities;
using Xunit;
using ZENBEZA.CommandControl;
using ZENBEZA.Utilities;
using ZENBEZA.Utilities.common;

namespace Tests.Zenbeza
{
    /// <summary>
    /// The device tests write the family's driver file (ZENBEZA\ZENBEZA.Panel.Connection.dll beside the
    /// assembly), which ConnectionTests writes and deletes too: they run alone.
    /// </summary>
    [CollectionDefinition("ZENBEZA driver file, alone", DisableParallelization = true)]
    public sealed class ZenbezaDriverFileCollection
    {
    }

    /// <summary>
    /// The ZENBEZA device's command and control jobs (040 DatabaseQueries, as the host runs its commands) on
    /// the SQL Server stand-in with the family's setup script and a stored panel (device 7, ATS1700,
    /// RTM_4.1.0), its connection's channel on the panel stand-in at 127.0.0.1.
    /// </summary>
    [Collection("ZENBEZA driver file, alone")]
    public sealed class CommandControlDeviceTests : IDisposable
    {
        private readonly string folder = Path.Combine(Path.GetTempPath(), "ZenbezaControl" + Guid.NewGuid().ToString("N"));
        private readonly PanelStandIn panel = new PanelStandIn(0);
        private readonly Device device;
        private readonly string familyDriver = Path.Combine(Path.GetDirectoryName(new Uri(System.Reflection.Assembly.Load("ZENBEZA.Panel.Connection").EscapedCodeBase).LocalPath), "ZENBEZA", "ZENBEZA.Panel.Connection.dll");

        private sealed class Device : IUdContext, IUdContextInfo, IUdFailureLog, IUdContextAuthorization, IUdDeviceExists, IUdEnvironmentInfo, IUdDbConnectionFactory, IUdConnection, IUdAccountCodeHelper, IUdContextLog
        {
            private readonly IServiceProvider plugin;
            private readonly string database;
            private readonly ICommunicationChannel channel;
            internal readonly List<string> Lines = new List<string>();
            internal readonly List<Tuple<UdLogSeverity, int, string>> Logged = new List<Tuple<UdLogSeverity, int, string>>();
            internal string Parameters = string.Empty;

            internal Device(string database, int port)
            {
                this.database = database;
                channel = new TcpCommunicationChannel("127.0.0.1", port);
                plugin = new ZENBEZA.Plugin.ZENBEZAPanelPlugin(this);
            }

            public int DeviceIdentifier => 7;
            public string GetDeviceDescription(bool full) => "device";
            public bool LogOn => true;
            public void Write(string message) { lock (Lines) Lines.Add(message); }
            public void Log(UdLogSeverity severity, int code, string message) { lock (Logged) Logged.Add(Tuple.Create(severity, code, message)); }
            public bool IsAuthorized(UdPermissionType permissionType) => true;
            public bool Test(int deviceIdentifier) => true;
            public bool IsStandalone => true;
            public bool IsMultiuser => false;
            public string SettingsLocation => Path.GetTempPath();
            public DateTime GetCurrentTime() => DateTime.Now;
            public bool IsClient => true;
            public bool IsScheduler => false;
            public bool IsService => false;
            public string GetPanelAccountCode(int deviceIdentifier) => "1234";
            public string GetPanelName(int deviceIdentifier) => "device";

            public IDbConnection CreateConnection() => Open(database);

            object IUdConnection.Channel => channel;
            IUdDeviceInfo IUdConnection.ProbeInfo => null;
            string IUdConnection.Parameters => Parameters;
            UdConnectionType IUdConnection.Type => UdConnectionType.None;
            UdConnectionMode IUdConnection.Mode => UdConnectionMode.Online;
            bool IUdConnection.IsReliable => true;
            int IUdConnection.Speed => 0;
            int IUdConnection.Delay => 0;
            void IUdConnection.Disconnect() { }

            internal void Close() => (channel as IDisposable)?.Dispose();

            public object GetService(Type serviceType) => serviceType.IsInstanceOfType(this) ? this : plugin?.GetService(serviceType);
        }

        public CommandControlDeviceTests()
        {
            Directory.CreateDirectory(folder);
            string database = Path.Combine(folder, "Zenbeza.db");
            StorePanel(database);
            device = new Device(database, panel.Port);
            Directory.CreateDirectory(Path.GetDirectoryName(familyDriver));
            new DriverImage(global::Ace.Ats.BraleNixPanel.ProtocolType).Add("ProbeResponse", 0x41, 2).Save(familyDriver);
        }

        /// <summary>
        /// The family's database on the SQL Server stand-in (its setup script) with the stored panel.
        /// </summary>
        internal static void StorePanel(string database)
        {
            string script = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "..", "059_ZENBEZA", "Scripts", "1.0.sql");
            global::Tests.ConfigurationConfig.ApplicationDatabase.CreateStandIn(database, script);
            using (IDbConnection connection = Open(database))
            using (IDbCommand command = connection.CreateCommand())
            {
                command.CommandText = "INSERT INTO [Region.Panel] (panelName, regionIndex, regionId) VALUES ('Panel', 1, 7)";
                command.ExecuteNonQuery();
                command.CommandText = "INSERT INTO [panel] (panelid, panelModel, panelFwVersion, panelSerialNumber, panelLanguage, panelZoneScheme, panelWithXtdMode, panelWithOsdpSupport) VALUES (7, 'ATS1700', 'RTM_4.1.0', '123', 0, 0, 0, 0)";
                command.ExecuteNonQuery();
            }
        }

        internal static IDbConnection Open(string database)
        {
            DbConnection connection = DbProviderFactories.GetFactory("SqlServerStub").CreateConnection();
            connection.ConnectionString = "Data Source=" + database + ";Initial Catalog=ZENBEZA";
            connection.Open();
            return connection;
        }

        public void Dispose()
        {
            device.Close();
            panel.Dispose();
            Directory.Delete(folder, true);
            Directory.Delete(Path.GetDirectoryName(familyDriver), true);
        }

        private IUdDeviceEvents CreateDevice() => ((IUdActivator)device.GetService(typeof(IUdActivator))).CreateInstance(device);

        /// <summary>
        /// The event log (ViewCommand, id 1) is 037's LogControl, shown for the stored panel: it reads the
        /// panel's model and firmware and stops at the log's type maker, whose definition XPath is hidden
        /// (070 XmlConfigLoader, StringTable -649232767), as the configuration editor does.
        /// </summary>
        [Fact]
        public void EventLogJobShowsTheLogControlWhichStopsAtTheTypeMaker()
        {
            IUdDeviceEvents instance = CreateDevice();

            var error = Assert.Throws<System.Xml.XPath.XPathException>(() => instance.ExecuteCommand(1));
            Assert.Contains("PanelModelData.GetTypeMaker", error.StackTrace);
            Assert.Contains("ZENBEZA.Log.LogControl.InitializeLog", error.StackTrace);
            Assert.Contains("DatabaseQueries.ShowLogControl", error.StackTrace);
        }

        /// <summary>
        /// The command and control view (IconCommand2, id 13) is 035's CommandControlView: its designer
        /// stops at the help provider's navigator, a form resource under a hidden name (ResourceDecoder
        /// 1527007679) that the view's resources, in no part, would hold; no view is left shown.
        /// </summary>
        [Fact]
        public void CommandControlJobBuildsTheViewWhichStopsAtItsHiddenFormResource()
        {
            IUdDeviceEvents instance = CreateDevice();

            var error = Assert.Throws<NullReferenceException>(() => instance.ExecuteCommand(13));
            Assert.Contains("ZENBEZA.CommandControl.CommandControlView.InitializeComponent", error.StackTrace);
            Assert.Contains("DatabaseQueries.ShowCommandControlView", error.StackTrace);
        }

        /// <summary>
        /// The diagnostic report's sections (DiagnosticReportCommand, id 14) are chosen in 040's
        /// DiagnosticsView, which lists the panel's report devices from its control definition: the
        /// stored panel's model names Control.xml, which is in no part.
        /// </summary>
        [Fact]
        public void DiagnosticsJobListsTheReportDevicesFromTheControlDefinition()
        {
            IUdDeviceEvents instance = CreateDevice();

            var error = Assert.Throws<FileNotFoundException>(() => instance.ExecuteCommand(14));
            Assert.Contains("Control.xml", error.Message);
            Assert.Contains("ZENBEZA.Plugin.Forms.DiagnosticsView..ctor", error.StackTrace);
            Assert.Contains("CommandControlReporter.GetReportDevices", error.StackTrace);
        }

        /// <summary>
        /// The scheduler's report (SyncCommand, id 100) is made by 035's CommandControlReporter, whose reads
        /// need command and control: the device starts it for the report (its device cache stops at its
        /// first request's hidden message name) and stops it again, before the reporter; no file is sent.
        /// </summary>
        [Fact]
        public void ScheduledReportStartsCommandAndControlForItsReads()
        {
            IUdDeviceEvents instance = CreateDevice();
            int files = 0;
            instance.OnFile += (sender, e) => files++;

            var error = Assert.Throws<System.Resources.MissingManifestResourceException>(() => instance.ExecuteCommand(100));
            Assert.Contains("PanelDeviceCache..ctor", error.StackTrace);
            Assert.Contains("IUdCommandAndControl.PerformCommandReport", error.StackTrace);
            Assert.DoesNotContain("CommandControlReporter.GetReport", error.StackTrace);
            Assert.Equal(0, files);
            Assert.Empty(panel.Requests);
        }

        /// <summary>
        /// An operation passed on by the host (PassThroughCommand, id 3141: device type, command, devices,
        /// action) makes the controller start the control on the panel connection: the full set of area 1
        /// asks 038's PanelConnection to begin the set-area control, which refuses it while no command and
        /// control session runs (ControlModeCheck; its texts are hidden names). The error goes to the
        /// host's log as the device log's error and is passed on; nothing is sent.
        /// </summary>
        [Fact]
        public void PassedOnOperationStartsItsControlOnThePanelConnection()
        {
            IUdDeviceEvents instance = CreateDevice();

            var error = Assert.Throws<ArgumentNullException>(() => instance.ExecuteCommand(3141, (int)ZENBEZA.Utilities.ZENBEZADevices.AreasDev, (int)ZENBEZA.CommandControl.AreaCommand.Set, new[] { 1 }, 0));
            Assert.Contains("PanelConnection.ControlModeCheck", error.StackTrace);
            Assert.Contains("IActiveSystemControl.BeginControl", error.StackTrace);
            Assert.Contains("CommandControlController.StartControl", error.StackTrace);
            Assert.Contains(device.Lines, line => line.StartsWith("#1698627428", StringComparison.Ordinal));
            Assert.Contains(Tuple.Create(UdLogSeverity.Error, 0, error.Message), device.Logged);
            Assert.Empty(panel.Requests);
        }

        /// <summary>
        /// Starting command and control (IUdCommandAndControl, as the service does before the operations)
        /// gives the panel connection the controller as its status observer: 038's device cache stops at
        /// its first request's hidden message name (StringResolver), which the driver has no message for,
        /// so it never reaches the control factory; nothing is sent.
        /// </summary>
        [Fact]
        public void StartingCommandAndControlStopsAtTheDeviceCachesHiddenMessageName()
        {
            var instance = (IUdCommandAndControl)CreateDevice();

            var error = Assert.Throws<System.Resources.MissingManifestResourceException>(() => instance.StartCommandAndControl());
            Assert.Contains("PanelDeviceCache..ctor", error.StackTrace);
            Assert.Empty(panel.Requests);
        }

        private static T Field<T>(object owner, string name) =>
            (T)owner.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(owner);

        private static void SetField(object owner, string name, object value) =>
            owner.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(owner, value);

        /// <summary>
        /// The service's pushes, as the client gives them to the device, reach the open command and
        /// control view: a flags push of a record of the shown entity (zone 5) sets its status in the
        /// view's grid, a live-log push adds the event to its live log. The view's designer stops at its
        /// hidden form resource (above), so the open view here holds only the parts the pushes change.
        /// </summary>
        [Fact]
        public void PushesReachTheOpenCommandControlView()
        {
            IUdDeviceEvents instance = CreateDevice();
            var view = (CommandControlView)FormatterServices.GetUninitializedObject(typeof(CommandControlView));
            var liveLog = new BindingList<LiveEventLogItem>();
            var grid = (System.Windows.Forms.DataGridView)typeof(CommandControlView).Assembly.GetType("ContextStatusControl", true)
                .GetMethod("CreateControl", BindingFlags.Static | BindingFlags.NonPublic).Invoke(null, new object[] { null, null });
            var set = new System.Drawing.Bitmap(1, 1);
            grid.GetType().GetMethod("SetStatusImages").Invoke(grid, new object[] { set, null, null });
            grid.Columns.Add(new System.Windows.Forms.DataGridViewImageColumn { Name = "Fire" });
            grid.Rows[grid.Rows.Add()].Tag = 5;
            SetField(view, "liveLogItems", liveLog);
            SetField(view, "currentEntity", ZENBEZADevices.ZonesDev);
            SetField(view, "currentDataGrid", grid);
            SetField(instance, "commandControlView", view);

            instance.UpdateDeviceFlags(null, new EventUdDeviceFlagsChangedParameters(7, (int)ZENBEZADevices.ZonesDev, 5, new Dictionary<string, bool> { { "Fire", true } }));
            instance.UpdateDeviceLiveLog(null, new EventUdDeviceLiveLogChangedParameters(7, DateTime.UtcNow, 1, 2, 41, 3, 5, null, 1, 0));

            Assert.Same(set, grid.Rows[0].Cells["Fire"].Value);
            Assert.Equal(41, Assert.Single(liveLog).EventId);
        }

        /// <summary>
        /// An encrypted panel's login asks the device for the master key of the panel's mode: it is made
        /// from the keys the activator's Configure stored (token and PIN, lines 3 and 4 of the connection);
        /// a plain link has none.
        /// </summary>
        [Fact]
        public void MasterKeyIsMadeFromTheStoredKeys()
        {
            device.Parameters = "user\npassword\nToken1\nPin22\n1234";
            var events = (ZENBEZA.Panel.Connection.IPanelConnectionEvents)CreateDevice();

            Assert.Equal(global::Ace.Ats.AdvancedControlPanel.MakeEncryptionKey(1, new[] { "Token1", "Pin22" }), events.GetMasterEncryptionKey(EncryptionMode.Aes128));
            Assert.Null(events.GetMasterEncryptionKey(EncryptionMode.None));
        }

        /// <summary>
        /// The scheduler's panel command (SchedulerCommand2, id 17) gets its settings bytes from the host:
        /// the panel message they hold, as the family's message factory stores it, is sent to the panel.
        /// </summary>
        [Fact]
        public void ScheduledPanelCommandSendsTheMessageItsSettingsHold()
        {
            IMessageFactory factory = ((IMessageFactoryProvider)new ZENBEZA.Panel.Connection.MessageFactoryProvider()).GetMessageFactory();
            var stored = new MemoryStream();
            factory.StoreMessage(stored, factory.CreateMessage("ProbeResponse"));

            // No connection was accepted (the probe's message name is hidden), so the link waits no time
            // for the panel's reply: the command ends in the connection's timeout once it has sent.
            Assert.Throws<Exception>(() => CreateDevice().ExecuteCommand(17, stored.ToArray()));

            Assert.True(System.Threading.SpinWait.SpinUntil(() => panel.Requests.Count > 0, 5000));
            Assert.Equal(new byte[] { 0x41, 0 }, Assert.Single(panel.Requests));
        }

        /// <summary>
        /// Read and verify (command 18) hands the session's synchronisation report to the host as its file.
        /// The session's login stops at its hidden message name (SessionTests), so the report here is the
        /// one the session would give for a panel that differs: group 3, whose record 2 the panel changed,
        /// and group 4, unchanged.
        /// </summary>
        [Fact]
        public void ReadAndVerifySendsTheSynchronisationReportToTheHost()
        {
            IUdDeviceEvents instance = CreateDevice();
            EventUdFileParameters file = null;
            instance.OnFile += (sender, e) => file = e;
            var changed = new RangeArray<ZENBEZA.Panel.Connection.Synchronization.RecordChangedStatus>(1, 2, ZENBEZA.Panel.Connection.Synchronization.RecordChangedStatus.Normal);
            changed[2] = ZENBEZA.Panel.Connection.Synchronization.RecordChangedStatus.Panel;
            var reports = new List<ZENBEZA.Panel.Connection.Synchronization.SynchronizeReport> { new ZENBEZA.Panel.Connection.Synchronization.SynchronizeReport(3, changed), new ZENBEZA.Panel.Connection.Synchronization.SynchronizeReport(4, null) };

            instance.GetType().GetMethod("SendSynchronizationReport", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(instance, new object[] { reports });

            Assert.Equal(DocumentType.SynchronizationReport, file.DocumentType);
            Assert.Equal(7, file.DeviceIdentifier);
            var record = Assert.Single(System.Xml.Linq.XDocument.Parse(System.Text.Encoding.UTF8.GetString(file.Content)).Descendants("record"));
            Assert.Equal("3", record.Parent.Attribute("index").Value);
            Assert.Equal("2", record.Attribute("index").Value);
            Assert.Equal("Panel", record.Attribute("status").Value);
        }

        /// <summary>
        /// The session has the device check the panel it reached against the device's [panel] row (ATS1700,
        /// serial 123, RTM_4.1.0): another model and serial number are warned, and a panel whose firmware
        /// protocol is older than the stored one's is refused as another panel.
        /// </summary>
        [Fact]
        public void DifferentPanelIsReported()
        {
            var events = (ZENBEZA.Panel.Connection.IPanelConnectionEvents)CreateDevice();
            var warnings = new List<Exception>();
            var reached = new ZENBEZA.Panel.Connection.DeviceDiscoveryData("ATS4500", new PanelVersion("RTM_4.0.5"), "999", 0, "panel", null, 0, null, 0);

            var refused = Assert.Throws<ZENBEZA.Panel.Connection.IncorrectPanelException>(() => events.VerifyConfiguration(reached, warnings.Add, false, true));

            Assert.Equal("999", refused.SerialNumber);
            Assert.Equal(2, warnings.Count);
            Assert.All(warnings, warning => Assert.IsType<WarningException>(warning));
        }

        /// <summary>
        /// The event log (037's LogControl) reads the stored panel's time zone from its row in 059's panel
        /// table, once the type maker's hidden XPath (where the log stops, above) is passed.
        /// </summary>
        [Fact]
        public void EventLogReadsThePanelsTimeZoneFromItsRow()
        {
            using (IDbConnection connection = device.CreateConnection())
            using (IDbCommand command = connection.CreateCommand())
            {
                command.CommandText = "UPDATE [panel] SET TimeOffset = 13, DstStartMonth = 2, DstStartWeek = 5, DstEndMonth = 9, DstEndWeek = 4, IsUtc = 1 WHERE panelid = 7";
                command.ExecuteNonQuery();
            }
            IUdDeviceEvents instance = CreateDevice();
            Assert.Throws<System.Xml.XPath.XPathException>(() => instance.ExecuteCommand(1));

            var log = Field<ZENBEZA.Log.LogControl>(instance, "logControl");
            log.CreateTimeZoneInfo();

            var zone = Field<AtsTimeZoneInfo>(log, "deviceTzInfo");
            Assert.Equal(new[] { 13, 3, 5, 10, 4 }, new[] { zone.Utc, zone.StartDaylightMonth, zone.StartDaylightWeek, zone.EndDaylightMonth, zone.EndDaylightWeek });
        }
    }

    /// <summary>
    /// 035's CommandControlController on a panel connection that gives it controls (IActiveSystemControl,
    /// as 038's PanelConnection does once its session runs): it starts the control of each operation the
    /// view asks for, and the control framework (ControlBase, GenericControlBase, IndexedProgressControl)
    /// runs it on the panel's control states.
    /// </summary>
    public sealed class CommandControlControllerTests : IDisposable, IServiceProvider
    {
        private readonly List<EventUdDeviceLog> log = new List<EventUdDeviceLog>();
        private readonly List<EventUdDeviceControlProgressChangedParameters> progress = new List<EventUdDeviceControlProgressChangedParameters>();
        private readonly List<EventUdDeviceControlViewChangedParameters> views = new List<EventUdDeviceControlViewChangedParameters>();
        private readonly Panel panel = new Panel();
        private readonly FailureLog failureLog = new FailureLog();
        private readonly Database database = new Database();
        private readonly ZENBEZA.CommandControl.CommandControlController controller;
        private JoinedView joined;

        private sealed class FailureLog : IUdFailureLog
        {
            internal readonly List<string> Lines = new List<string>();
            public bool LogOn => true;
            public void Write(string message) { lock (Lines) Lines.Add(message); }
        }

        /// <summary>
        /// The family's database with the stored panel (the device tests' set-up), made when the
        /// controller first asks for it.
        /// </summary>
        internal sealed class Database : IUdDbConnectionFactory
        {
            internal readonly string Folder = Path.Combine(Path.GetTempPath(), "ZenbezaController" + Guid.NewGuid().ToString("N"));

            public IDbConnection CreateConnection()
            {
                string file = Path.Combine(Folder, "Zenbeza.db");
                if (!File.Exists(file))
                {
                    Directory.CreateDirectory(Folder);
                    CommandControlDeviceTests.StorePanel(file);
                }

                return CommandControlDeviceTests.Open(file);
            }
        }

        /// <summary>
        /// A panel control of every kind these tests start: it records its calls and reports the state
        /// the test sets.
        /// </summary>
        private sealed class Control : IControlFullSetArea, IControlDoor, IControlOutputTrigger, IControlWalkTest, IControlRangeTest, IControlCamera, IControlEngineerReset
        {
            internal readonly List<string> Calls = new List<string>();
            internal volatile bool Disposed;
            internal Func<ControlState> State = () => ControlState.Unknown;
            internal bool SetResult = true;

            private void Call(string call)
            {
                lock (Calls)
                    Calls.Add(call);
            }

            internal string[] CallList()
            {
                lock (Calls)
                    return Calls.ToArray();
            }

            public event Action ConnectionLost { add { } remove { } }
            public ControlState Status() => State();
            public System.Collections.BitArray GetValidObjects(ZENBEZADevices deviceType) => new System.Collections.BitArray(0);
            public string GetObjectName(ZENBEZADevices deviceType, int index) => string.Empty;
            public void Dispose() => Disposed = true;
            public bool SetAreas() { Call("SetAreas"); return SetResult; }
            public ControlAreaAlarm GetFault(bool getFirst) => null;
            public ControlAreaAlarm GetActive(bool getFirst) => null;
            public ControlAreaAlarm GetInhibited(bool getFirst) => null;
            public bool InhibitFault(short eventId) => true;
            public bool InhibitActive(short eventId) => true;
            public bool ForcedSetAreas() { Call("ForcedSetAreas"); return true; }
            public bool Open(short doorId) { Call("Open " + doorId); return true; }
            public bool TimeOpen(short doorId, byte timeOpen) { Call("TimeOpen " + doorId + " " + timeOpen); return true; }
            public bool Lock(short doorId) { Call("Lock " + doorId); return true; }
            public bool Unlock(short doorId) { Call("Unlock " + doorId); return true; }
            public bool Disable(short doorId) { Call("Disable " + doorId); return true; }
            public bool Enable(short doorId) { Call("Enable " + doorId); return true; }
            public bool Activate(short outputId) { Call("Activate " + outputId); return true; }
            public bool Deactivate(short outputId) { Call("Deactivate " + outputId); return true; }
            public bool SheduleActivate(short outputId) { Call("SheduleActivate " + outputId); return true; }
            public bool SheduleDeactivate(short outputId) { Call("SheduleDeactivate " + outputId); return true; }
            public int GetResetCode() => 4321;
            public void DoReset(int engineerResetCode) => Call("DoReset " + engineerResetCode);
            public bool GetResetResult() => true;

            internal ControlAreaAlarm[] WalkList = new ControlAreaAlarm[0], WalkEvents = new ControlAreaAlarm[0], WalkResult = new ControlAreaAlarm[0];
            private int walkList, walkEvents, walkResult;

            private static ControlAreaAlarm Next(ControlAreaAlarm[] alarms, ref int next, bool getFirst)
            {
                next = getFirst ? 0 : next;
                return next < alarms.Length ? alarms[next++] : null;
            }

            public ControlAreaAlarm GetWalkList(bool getFirst) => Next(WalkList, ref walkList, getFirst);
            public ControlAreaAlarm GetWalkEvent(bool getFirst) => Next(WalkEvents, ref walkEvents, getFirst);
            public ControlAreaAlarm GetWalkResult(bool getFirst) => Next(WalkResult, ref walkResult, getFirst);
            public bool StartWalk(bool reporting) { Call("StartWalk " + reporting); return true; }
            public int GetWalkWarnTime() => 0;
            public bool AddZone(int zoneIndex) { Call("AddZone " + zoneIndex); return true; }

            public event Action<IControlRangeTestStatus> OnTested;
            internal bool Tested => OnTested != null;
            public int[] GetCameras() => new int[0];
            public bool AddCamera(int cameraIndex) { Call("AddCamera " + cameraIndex); return true; }
            public bool Start() { Call("Start"); return true; }

            public event PictureChunkDelegate OnPictureChunk;
            public event SessionCompletedDelegate OnSessionCompleted;
            public event DirectoryChunkDelegate OnDirectoryChunk { add { } remove { } }
            public event PebMemoryStatusDelegate OnPebMemoryStatus { add { } remove { } }
            public event PebDeletionProgressDelegate OnDeletionProgress { add { } remove { } }
            public event LogEventDelegate OnLogEvent { add { } remove { } }
            public int RequestPictureBegin(int cameraId, int pictureId, DateTime dateTime) { Call("RequestPictureBegin " + cameraId + " " + pictureId); return 41; }
            public int RequestDirectoryBegin(int camerId) => 0;
            public bool CancelOperation(int sessionId) => false;
            public int TakePictureBegin(int camerId) => 0;
            public void OperationStart(int sessionId) => Call("OperationStart " + sessionId);
            public int DeleteAllPEBPicturesBegin(int PEBId) => 0;
            public int GetMemoryStatusBegin(int PEBid) => 0;
            public PEBData[] GetPebs() => null;
            public CameraData[] GetCameras(int PEBId) => null;

            /// <summary>
            /// The session's picture in two chunks, then the session's end.
            /// </summary>
            internal void SendPicture(int session, byte[] picture)
            {
                int half = picture.Length / 2;
                OnPictureChunk?.Invoke(session, 0, picture.Take(half).ToArray(), half);
                OnPictureChunk?.Invoke(session, half, picture.Skip(half).ToArray(), picture.Length - half);
                OnSessionCompleted?.Invoke(session, 0);
            }
        }

        /// <summary>
        /// The session's CDC control (IControlCDC): it records its calls; each device's state reads as open, its
        /// version as V2.1, and each command succeeds.
        /// </summary>
        private sealed class CdcControl : System.Runtime.Remoting.Proxies.RealProxy
        {
            internal readonly List<string> Calls = new List<string>();

            internal CdcControl() : base(typeof(IControlCDC))
            {
            }

            public override System.Runtime.Remoting.Messaging.IMessage Invoke(System.Runtime.Remoting.Messaging.IMessage message)
            {
                var call = (System.Runtime.Remoting.Messaging.IMethodCallMessage)message;
                lock (Calls)
                    Calls.Add(call.MethodName + " " + string.Join(" ", call.Args));
                object state = call.MethodName.EndsWith("State", StringComparison.Ordinal) ? new Dictionary<string, bool> { { "Open", true } } : call.MethodName.EndsWith("Version", StringComparison.Ordinal) ? "V2.1" : ((System.Reflection.MethodInfo)call.MethodBase).ReturnType == typeof(bool) ? (object)true : null;
                return new System.Runtime.Remoting.Messaging.ReturnMessage(state, null, 0, call.LogicalCallContext, call);
            }
        }

        /// <summary>
        /// The panel connection: each control begun is the test's control (the CDC control its own),
        /// asked for by its interface and its areas (or privileges).
        /// </summary>
        private sealed class Panel : IActiveSystemControl
        {
            internal readonly Control Control = new Control();
            internal readonly CdcControl Cdc = new CdcControl();
            internal readonly DateTime Time = new DateTime(2019, 6, 1, 8, 30, 0);
            internal readonly List<string> Begun = new List<string>();
            internal Exception Refusal;

            public bool IsActive => true;
            public void StartCommandAndControl(IPanelStatusObserver observer) { }
            public void StopCommandAndControl() { }

            public T BeginControl<T>(params int[] areas) where T : IPanelControl => Begin<T>(string.Join(",", areas));

            public T BeginControl<T>(params string[] privileges) where T : IPanelControl => Begin<T>(string.Join(",", privileges));

            private T Begin<T>(string scope) where T : IPanelControl
            {
                lock (Begun)
                    Begun.Add(typeof(T).Name + " " + scope);
                if (Refusal != null)
                    throw Refusal;
                return typeof(T) == typeof(IControlCDC) ? (T)Cdc.GetTransparentProxy() : (T)(object)Control;
            }

            public void RequestStatus(int deviceType, int[] indexes) { }
            public IDictionary<string, bool> UpdateDeviceStatus(int deviceType, int index) => null;
            public IList<IDictionary<string, bool>> UpdateDeviceStatuses(KeyValuePair<int, int>[] devices) => null;
            public DateTime GetPanelDateTime() => Time;
        }

        public CommandControlControllerTests()
        {
            controller = new ZENBEZA.CommandControl.CommandControlController(failureLog, panel, 7, database)
            {
                DeviceLogCallback = (sender, e) => { lock (log) log.Add(e); },
                DeviceControlProgressChangedCallback = (sender, e) => { lock (progress) progress.Add(e); },
                DeviceControlViewActionCallback = (sender, e) => { lock (views) views.Add(e); },
            };
        }

        // The host's context the router resolves its windows' services from.
        object IServiceProvider.GetService(Type serviceType) => serviceType.IsInstanceOfType(failureLog) ? failureLog : serviceType.IsInstanceOfType(database) ? (object)database : null;

        public void Dispose()
        {
            ((ZalvaRel.Configuration.ICommandController)controller).Stop();
            joined?.Dispose();
            if (Directory.Exists(database.Folder))
                Directory.Delete(database.Folder, true);
        }

        /// <summary>
        /// The window ControlHost2 opens for the control's view changes sends its actions under their
        /// device type and command.
        /// </summary>
        private void SendFromWindow(int action, params object[] args)
        {
            EventUdDeviceControlViewChangedParameters opened;
            lock (views)
                opened = views.First();
            controller.PerformOperation(opened.DeviceType, opened.CommandIdentifier, null, action, args);
        }

        private EventUdDeviceControlViewChangedParameters[] Views(ControlViewAction action)
        {
            lock (views)
                return views.Where(v => v.ViewAction == action).ToArray();
        }

        private static void WaitFor(Func<bool> condition)
        {
            DateTime end = DateTime.UtcNow.AddSeconds(20);
            while (!condition() && DateTime.UtcNow < end)
                System.Threading.Thread.Sleep(20);
            Assert.True(condition());
        }

        private int[] Progress()
        {
            lock (progress)
                return progress.Select(p => p.Progress).ToArray();
        }

        private string[] FailureLines()
        {
            lock (failureLog.Lines)
                return failureLog.Lines.ToArray();
        }

        private ControlViewAction[] ViewActions()
        {
            lock (views)
                return views.Select(v => v.ViewAction).ToArray();
        }

        /// <summary>
        /// The full set of areas 1 and 3 begins the full-set control on those areas; the panel's ready
        /// state sets them, and once the panel reports them set the control resets its view, reports 100%
        /// and ends (EndControl), disposing the panel's control.
        /// </summary>
        [Fact]
        public void FullSetOfAreasSetsThemAndEndsWhenThePanelReportsThemSet()
        {
            panel.Control.State = () => panel.Control.CallList().Contains("SetAreas") ? ControlState.FC_Set : ControlState.FC_Ready;

            controller.PerformOperation((int)ZENBEZADevices.AreasDev, (int)AreaCommand.Set, new[] { 1, 3 }, 0);

            WaitFor(() => panel.Control.Disposed && Progress().Contains(100));
            Assert.Equal(new[] { "IControlFullSetArea 1,3" }, panel.Begun);
            Assert.Equal(new[] { "SetAreas" }, panel.Control.CallList());
            ControlViewAction[] actions = ViewActions();
            Assert.Equal(ControlViewAction.StartControl, actions.First());
            Assert.Contains(ControlViewAction.EndControl, actions);
            Assert.All(views, v => Assert.Equal(7, v.DeviceIdentifier));
            Assert.All(views, v => Assert.Equal((int)AreaCommand.Set, v.CommandIdentifier));
        }

        /// <summary>
        /// Closing a running control (ServiceActions.Close, for the device type and command it was
        /// started for) stops it: the panel's control is disposed and no further state is handled.
        /// </summary>
        [Fact]
        public void ClosingARunningControlDisposesThePanelsControl()
        {
            panel.Control.State = () => ControlState.FC_Setting;
            controller.PerformOperation((int)ZENBEZADevices.AreasDev, (int)AreaCommand.Set, new[] { 2 }, 0);
            Assert.False(panel.Control.Disposed);

            controller.PerformOperation((int)ZENBEZADevices.AreasDev, (int)AreaCommand.Set, null, (int)ServiceActions.Close);

            Assert.True(panel.Control.Disposed);
            Assert.Empty(panel.Control.CallList());
        }

        /// <summary>
        /// Opening doors 3 and 5 begins the door control by its privilege (activity.door) and opens each
        /// door in turn, reporting 0, 50 and 100 percent, then ends and disposes the control.
        /// </summary>
        [Fact]
        public void OpeningDoorsOpensEachThenEnds()
        {
            panel.Control.State = () => ControlState.DOORC_Active;

            controller.PerformOperation((int)ZENBEZADevices.DoorDev, 4, new[] { 3, 5 }, 0);

            WaitFor(() => panel.Control.Disposed);
            Assert.Equal(new[] { "IControlDoor activity.door" }, panel.Begun);
            Assert.Equal(new[] { "Open 3", "Open 5" }, panel.Control.CallList());
            Assert.Equal(new[] { 0, 50, 100 }, Progress().Skip(1));
        }

        /// <summary>
        /// Switching the generator on for outputs 2 and 4 begins the output-trigger control on them and
        /// activates each.
        /// </summary>
        [Fact]
        public void GeneratorOnActivatesEachOutput()
        {
            panel.Control.State = () => ControlState.OutputTrigger;

            controller.PerformOperation((int)ZENBEZADevices.OutputDev, 1, new[] { 2, 4 }, 0);

            WaitFor(() => panel.Control.Disposed);
            Assert.Equal(new[] { "IControlOutputTrigger 2,4" }, panel.Begun);
            Assert.Equal(new[] { "Activate 2", "Activate 4" }, panel.Control.CallList());
            Assert.Equal(100, Progress().Last());
        }

        /// <summary>
        /// A walk test of area 1 begins the walk-test control on it: the panel's ready state lists the
        /// zones to walk (zone 5, a line not yet walked), the window's Start starts the walk, the zone
        /// the panel reports walked while the walk runs is shown released, and the panel's finished
        /// state ends the control.
        /// </summary>
        [Fact]
        public void WalkTestListsTheZonesShowsTheWalkedOnesReleasedAndEnds()
        {
            var zone = new ControlAreaAlarm(new ControlAreaAlarm.Kind(EventType.AlarmAction, ZENBEZA.Utilities.ClassID.Zone, 5), new ControlAreaAlarm.Details(12, new[] { 1 }, EventCategory.ActiveZones));
            panel.Control.WalkList = panel.Control.WalkEvents = new[] { zone };
            panel.Control.State = () => ControlState.WC_Ready;

            controller.PerformOperation((int)ZENBEZADevices.AreasDev, (int)AreaCommand.Walktest, new[] { 1 }, 0);
            WaitFor(() => Views(ControlViewAction.SetOperationStep).Any(v => v.OperationStep == 1)); // activated
            SendFromWindow((int)ServiceActions.Start);
            WaitFor(() => panel.Control.CallList().Contains("StartWalk False"));
            panel.Control.State = () => ControlState.WC_Active;
            WaitFor(() => Views(ControlViewAction.SetOperationStepAsIntArray).Length == 2);
            panel.Control.State = () => ControlState.WC_Finished;

            WaitFor(() => panel.Control.Disposed);
            Assert.Equal(new[] { "IControlWalkTest 1" }, panel.Begun);
            object[][] lines = Views(ControlViewAction.SetOperationStepAsIntArray).Select(v => v.ObjectValue).ToArray();
            Assert.All(lines, line => Assert.Equal((short)5, line[0]));
            Assert.Equal(new[] { 2, 4 }, lines.Select(line => (int)line[3])); // Incipient, then Released
            Assert.Contains(ControlViewAction.EndControl, ViewActions());
        }

        /// <summary>
        /// A walk test the panel activates again after deactivating it (ready, active, ready) lists the
        /// same zone again and is activated a second time, without ending.
        /// </summary>
        [Fact]
        public void WalkTestActivatedAgainListsTheSameZoneAgain()
        {
            var zone = new ControlAreaAlarm(new ControlAreaAlarm.Kind(EventType.AlarmAction, ZENBEZA.Utilities.ClassID.Zone, 5), new ControlAreaAlarm.Details(12, new[] { 1 }, EventCategory.ActiveZones));
            panel.Control.WalkList = new[] { zone };
            panel.Control.State = () => ControlState.WC_Ready;

            controller.PerformOperation((int)ZENBEZADevices.AreasDev, (int)AreaCommand.Walktest, new[] { 1 }, 0);
            WaitFor(() => Views(ControlViewAction.SetOperationStep).Any(v => v.OperationStep == 1)); // activated
            panel.Control.State = () => ControlState.WC_Active;
            WaitFor(() => Views(ControlViewAction.SetOperationStep).Any(v => v.OperationStep == 3)); // stopped
            panel.Control.State = () => ControlState.WC_Ready;

            WaitFor(() => Views(ControlViewAction.SetOperationStep).Count(v => v.OperationStep == 1) == 2);
            Assert.DoesNotContain(ControlViewAction.EndControl, ViewActions());
        }

        /// <summary>
        /// A walk test with reporting reports to its window under the walk test's command, and the
        /// window's Start, sent under that command, starts the walk with reporting.
        /// </summary>
        [Fact]
        public void WalkTestWithReportingIsStartedFromItsWindow()
        {
            panel.Control.State = () => ControlState.WC_Ready;

            controller.PerformOperation((int)ZENBEZADevices.AreasDev, (int)AreaCommand.WalktestWithReporting, new[] { 1 }, 0);
            WaitFor(() => Views(ControlViewAction.SetOperationStep).Any(v => v.OperationStep == 1)); // activated
            SendFromWindow((int)ServiceActions.Start);

            WaitFor(() => panel.Control.CallList().Contains("StartWalk True"));
            Assert.All(views, v => Assert.Equal((int)AreaCommand.Walktest, v.CommandIdentifier));
        }

        /// <summary>
        /// A range test of camera 2 begins the range-test control with no indexes; once the panel is
        /// ready and the window activates it, it listens for the results and asks for the camera's
        /// record among the status devices, whose control definition (Control.xml) is in no part: no
        /// camera is added and the window is not told that the test is ready.
        /// </summary>
        [Fact]
        public void RangeTestStopsAtTheCameraRecordFromTheControlDefinition()
        {
            panel.Control.State = () => ControlState.RangeTestReady;

            controller.PerformOperation((int)ZENBEZADevices.CameraDev, 2, new[] { 2 }, 0); // ControlKind.RangeTest
            SendFromWindow((int)ServiceActions.Activate);

            WaitFor(() => FailureLines().Any(line => line.Contains("Control.xml")));
            string stop = FailureLines().First(line => line.Contains("Control.xml"));
            Assert.Contains("FileNotFoundException", stop);
            Assert.Contains("CommandControlController.LoadStatusDevices", stop);
            Assert.Contains("RangeTestControl.SetupCameras", stop);
            Assert.Equal(new[] { "IControlRangeTest " }, panel.Begun);
            Assert.True(panel.Control.Tested);
            Assert.Empty(panel.Control.CallList());
            Assert.Empty(Views(ControlViewAction.SetOperationStep));
        }

        /// <summary>
        /// The cameras' pictures begin the camera control with no indexes and enable its window; the
        /// window's GetPicture (unit 1, camera 3, picture 12) downloads the picture in the panel's
        /// session: each chunk reports the progress, and the whole picture goes to the window.
        /// </summary>
        [Fact]
        public void CameraPictureIsDownloadedInChunksAndPassedToTheWindow()
        {
            byte[] picture;
            using (var image = new System.Drawing.Bitmap(4, 4))
            using (var stream = new MemoryStream())
            {
                image.Save(stream, System.Drawing.Imaging.ImageFormat.Png);
                picture = stream.ToArray();
            }
            panel.Control.State = () => ControlState.PIC_Ready;

            controller.PerformOperation((int)ZENBEZADevices.CameraDev, 1, new int[0], 0); // ControlKind.PirCam
            WaitFor(() => Views(ControlViewAction.SetOperationStepAsInteger).Any());
            SendFromWindow(5, 1, 3, 12, picture.Length, new DateTime(2024, 3, 5, 14, 7, 9)); // PirCamCommand.GetPicture
            WaitFor(() => panel.Control.CallList().Contains("OperationStart 41"));
            panel.Control.SendPicture(41, picture);

            Assert.Equal(new[] { "IControlCamera " }, panel.Begun);
            Assert.Equal(new[] { "RequestPictureBegin 3 12", "OperationStart 41" }, panel.Control.CallList());
            Assert.Equal(1, Views(ControlViewAction.SetOperationStepAsInteger).First().ObjectValue[0]); // PirCamCommand.Enabled
            int[] percent = Views(ControlViewAction.SetOperationStepAsStringIntByteArray).Where(v => v.OperationStep == 11).Select(v => (int)v.ObjectValue[0]).ToArray(); // GetPictureProgress
            Assert.Equal(new[] { picture.Length / 2 * 100 / picture.Length, 100 }, percent);
            var result = Assert.Single(Views(ControlViewAction.DataManipulationResult));
            Assert.Equal(6, result.ResultType);
            Assert.Equal(picture, result.File);
        }

        /// <summary>
        /// A control the panel connection refuses is passed on to the caller and logged to the device as
        /// an error; it is not kept running, so a later Close finds nothing.
        /// </summary>
        [Fact]
        public void RefusedControlIsLoggedAndPassedOn()
        {
            panel.Refusal = new InvalidOperationException("refused");

            var error = Assert.Throws<InvalidOperationException>(() => controller.PerformOperation((int)ZENBEZADevices.DoorDev, 4, new[] { 3 }, 0));

            Assert.Equal("refused", error.Message);
            Assert.Contains(log, e => e.Severity == UdLogSeverity.Error && e.Message == "refused");
            controller.PerformOperation((int)ZENBEZADevices.DoorDev, 4, null, (int)ServiceActions.Close);
            Assert.False(panel.Control.Disposed);
        }

        /// <summary>
        /// A device type that runs no control (the panel's calendars here) begins nothing; the device
        /// log gets a warning.
        /// </summary>
        [Fact]
        public void DeviceTypeWithoutAControlBeginsNothing()
        {
            controller.PerformOperation((int)ZENBEZADevices.CalendarDev, 1, new[] { 1 }, 0);

            Assert.Empty(panel.Begun);
            Assert.Contains(log, e => e.Severity == UdLogSeverity.Warning);
        }

        /// <summary>
        /// The reports' panel date (CommandControlReporter's header) is the panel's, read from the session.
        /// </summary>
        [Fact]
        public void ReportsPanelDateIsReadFromTheSession()
        {
            Assert.Equal(panel.Time, controller.GetPanelDateTime());
        }

        /// <summary>
        /// The engineer reset code the view's reset item asks for is the session's engineer-reset
        /// control's, which is let go after the read.
        /// </summary>
        [Fact]
        public void ResetCodeIsReadFromTheEngineerResetControl()
        {
            Assert.Equal(4321, controller.GetResetCode());
            Assert.Equal(new[] { "IControlEngineerReset " }, panel.Begun);
            Assert.True(panel.Control.Disposed);
        }

        /// <summary>
        /// The controller's view changes go through the view and its router (ControlHost2, over the host's
        /// context), as the host joins them, and are kept; the CDC window the router registers (CdcDevicePanel) is made.
        /// </summary>
        private object RouteToCdcWindow()
        {
            joined = new JoinedView(this, null);
            controller.DeviceControlViewActionCallback = (sender, e) => { lock (views) views.Add(e); joined.View.UpdateDeviceControlView(sender, e); };
            return joined.Window(ZENBEZADevices.Clock, 1);
        }

        private static object Field(object owner, string name) => owner.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(owner);

        /// <summary>
        /// The CDC view's state request (the none device's 7: a device kind of its list and the indexes it
        /// shows) runs the CDC device controller on the session's CDC control: each listed device's state
        /// is read and passed on under the CDC device type (44), through the router to the CDC window, which
        /// hands it to its CDC view's device flags (the view's device list has no items here: they stop at
        /// their hidden image-list resource name).
        /// </summary>
        [Fact]
        public void CdcViewsStateRequestReadsEachListedDeviceOnTheCdcControl()
        {
            RouteToCdcWindow();

            controller.PerformOperation(-1, 7, new int[0], 0, (int)ZENBEZADevices.Readers, "12;14;");

            Assert.Equal(new[] { "IControlCDC #1698622548" }, panel.Begun);
            Assert.Equal(new[] { "ReadCDCState 0 12", "ReadCDCState 0 14" }, panel.Cdc.Calls);
            EventUdDeviceControlViewChangedParameters[] states = Views(ControlViewAction.DeviceAction);
            Assert.Equal(new[] { 12, 14 }, states.Select(v => (int)v.ObjectValue[1]));
            Assert.All(states, v => Assert.Equal(44, v.DeviceType));
            Assert.Equal(new object[] { "Open", true }, (object[])states[0].ObjectValue[2]);
        }

        /// <summary>
        /// The CDC view's version request runs the CDC device controller, whose reply goes through the router
        /// to the CDC window it registers: the window's device button of that device number shows the version
        /// read.
        /// </summary>
        [Fact]
        public void CdcVersionReplyReachesTheOpenCdcWindow()
        {
            object window = RouteToCdcWindow();
            var button = new ZENBEZA.CommandControl.CDC.CDCDeviceButton { Tag = new List<int> { 1, 0 } };
            ((List<ZENBEZA.CommandControl.CDC.CDCDeviceButton>)Field(window, "listbutton")).Add(button);

            controller.PerformOperation((int)ZENBEZADevices.Exit, 1, new int[0], 0, (int)ZENBEZADevices.Exit, true);

            Assert.Equal(new[] { "ReadCDCVersion 0" }, panel.Cdc.Calls);
            Assert.Equal("V2.1", button.DeviceVersion);
        }

        /// <summary>
        /// A command of the CDC view's door menu (its timed opening, 2, with the menu's time, 30, on doors 5 and 6)
        /// runs on the CDC device controller's door kind: the session's CDC control is begun for the doors and
        /// opens each for that time; the request starts no control of its own, and nothing is warned.
        /// </summary>
        [Fact]
        public void CdcViewsTimedDoorCommandOpensTheDoorsForItsTimeOnTheCdcControl()
        {
            controller.PerformOperation((int)ZENBEZADevices.AZ, 3, new[] { 5, 6 }, 0, (int)ZENBEZADevices.Doors, 2, false, (byte)30);

            Assert.Equal(new[] { "IControlCDC #1698622584" }, panel.Begun);
            Assert.Equal(new[] { "TimeOpen 5 30", "TimeOpen 6 30" }, panel.Cdc.Calls);
            Assert.DoesNotContain(log, e => e.Severity == UdLogSeverity.Warning);
        }

        /// <summary>
        /// The view's engineer reset (the none device's 5, with the code entered) asks the session for its
        /// engineer-reset control; a session that refuses it has the refusal logged to the device log as an
        /// error and passed on.
        /// </summary>
        [Fact]
        public void EngineerResetAsksTheSessionAndItsRefusalIsLogged()
        {
            panel.Refusal = new NotSupportedException("IControlEngineerReset");

            var error = Assert.Throws<NotSupportedException>(() => controller.PerformOperation(-1, 5, new int[0], 0, 1234));

            Assert.Equal(new[] { "IControlEngineerReset " }, panel.Begun);
            Assert.Contains(log, e => e.Severity == UdLogSeverity.Error && e.Message == error.Message);
        }
    }
}
