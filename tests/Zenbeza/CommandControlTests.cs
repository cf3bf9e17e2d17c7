using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.IO;
using System.Linq;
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

        private sealed class Device : IUdContext, IUdContextInfo, IUdFailureLog, IUdContextAuthorization, IUdDeviceExists, IUdEnvironmentInfo, IUdDbConnectionFactory, IUdConnection, IUdAccountCodeHelper
        {
            private readonly IServiceProvider plugin;
            private readonly string database;
            private readonly ICommunicationChannel channel;
            internal readonly List<string> Lines = new List<string>();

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

            public IDbConnection CreateConnection()
            {
                DbConnection connection = DbProviderFactories.GetFactory("SqlServerStub").CreateConnection();
                connection.ConnectionString = "Data Source=" + database + ";Initial Catalog=ZENBEZA";
                connection.Open();
                return connection;
            }

            object IUdConnection.Channel => channel;
            IUdDeviceInfo IUdConnection.ProbeInfo => null;
            string IUdConnection.Parameters => string.Empty;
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
            string script = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "..", "059_ZENBEZA", "Scripts", "1.0.sql");
            global::Tests.ConfigurationConfig.ApplicationDatabase.CreateStandIn(database, script);
            device = new Device(database, panel.Port);
            using (IDbConnection connection = device.CreateConnection())
            using (IDbCommand command = connection.CreateCommand())
            {
                command.CommandText = "INSERT INTO [Region.Panel] (panelName, regionIndex, regionId) VALUES ('Panel', 1, 7)";
                command.ExecuteNonQuery();
                command.CommandText = "INSERT INTO [panel] (panelid, panelModel, panelFwVersion, panelSerialNumber, panelLanguage, panelZoneScheme, panelWithXtdMode, panelWithOsdpSupport) VALUES (7, 'ATS1700', 'RTM_4.1.0', '123', 0, 0, 0, 0)";
                command.ExecuteNonQuery();
            }
            Directory.CreateDirectory(Path.GetDirectoryName(familyDriver));
            new DriverImage(global::Ace.Ats.BraleNixPanel.ProtocolType).Add("ProbeResponse", 0x41, 2).Save(familyDriver);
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
        /// The scheduler's report (SyncCommand, id 100) is made by 035's CommandControlReporter on the
        /// panel connection: it reads the device states through the controller, whose status devices
        /// come from the same Control.xml; no file is sent.
        /// </summary>
        [Fact]
        public void ScheduledReportReadsTheStatusDevicesFromTheControlDefinition()
        {
            IUdDeviceEvents instance = CreateDevice();
            int files = 0;
            instance.OnFile += (sender, e) => files++;

            var error = Assert.Throws<FileNotFoundException>(() => instance.ExecuteCommand(100));
            Assert.Contains("Control.xml", error.Message);
            Assert.Contains("CommandControlController.LoadStatusDevices", error.StackTrace);
            Assert.Contains("CommandControlReporter.GetReport", error.StackTrace);
            Assert.Equal(0, files);
            Assert.Empty(panel.Requests);
        }

        /// <summary>
        /// An operation passed on by the host (PassThroughCommand, id 3141: device type, command, devices,
        /// action) makes the controller start the control on the panel connection: the full set of area 1
        /// asks 038's PanelConnection to begin the set-area control, which refuses it while no command and
        /// control session runs (ControlModeCheck; its texts are hidden names). The error is the device
        /// log's and is passed on; nothing is sent.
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
    }

    /// <summary>
    /// 035's CommandControlController on a panel connection that gives it controls (IActiveSystemControl,
    /// as 038's PanelConnection does once its session runs): it starts the control of each operation the
    /// view asks for, and the control framework (ControlBase, GenericControlBase, IndexedProgressControl)
    /// runs it on the panel's control states.
    /// </summary>
    public sealed class CommandControlControllerTests
    {
        private readonly List<EventUdDeviceLog> log = new List<EventUdDeviceLog>();
        private readonly List<EventUdDeviceControlProgressChangedParameters> progress = new List<EventUdDeviceControlProgressChangedParameters>();
        private readonly List<EventUdDeviceControlViewChangedParameters> views = new List<EventUdDeviceControlViewChangedParameters>();
        private readonly Panel panel = new Panel();
        private readonly ZENBEZA.CommandControl.CommandControlController controller;

        private sealed class FailureLog : IUdFailureLog
        {
            public bool LogOn => false;
            public void Write(string message) { }
        }

        /// <summary>
        /// A panel control of every kind these tests start: it records its calls and reports the state
        /// the test sets.
        /// </summary>
        private sealed class Control : IControlFullSetArea, IControlDoor, IControlOutputTrigger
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
        }

        /// <summary>
        /// The panel connection: each control begun is the test's control, asked for by its interface and
        /// its areas (or privileges).
        /// </summary>
        private sealed class Panel : IActiveSystemControl
        {
            internal readonly Control Control = new Control();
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
                return (T)(object)Control;
            }

            public void RequestStatus(int deviceType, int[] indexes) { }
            public IDictionary<string, bool> UpdateDeviceStatus(int deviceType, int index) => null;
            public IList<IDictionary<string, bool>> UpdateDeviceStatuses(KeyValuePair<int, int>[] devices) => null;
            public DateTime GetPanelDateTime() => DateTime.Now;
        }

        public CommandControlControllerTests()
        {
            controller = new ZENBEZA.CommandControl.CommandControlController(new FailureLog(), panel, 7, null)
            {
                DeviceLogCallback = (sender, e) => { lock (log) log.Add(e); },
                DeviceControlProgressChangedCallback = (sender, e) => { lock (progress) progress.Add(e); },
                DeviceControlViewActionCallback = (sender, e) => { lock (views) views.Add(e); },
            };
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
    }
}
