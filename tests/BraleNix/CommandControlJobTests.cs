extern alias BraleNixParts;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using Ace;
using Ace.Communication;
using AcePanel;
using BraleNixParts::BraleNix.CommandControl;
using BraleNixParts::BraleNix.Panel.Connection;
using global::BraleNix.Utilities;
using UdPluginApi.Utilities;
using Xunit;

namespace BraleNix.Tests
{
    // BraleNix's global-namespace types, by the assemblies' alias (other families' of the same names are visible too).
    using ItemIndex = BraleNixParts::ItemIndex;
    using IDeviceControl = BraleNixParts::IDeviceControl;

    /// <summary>
    /// BraleNix's command and control as the device class runs it: the controller's PerformOperation
    /// starts the control of each operation (003) on the panel connection, whose command and control
    /// session (006 ControlRegistry) opens BraleNix's own session (PanelStatusSync: the panel's message
    /// table, its time) on the first control and takes the control from it; the panel is
    /// stubs/AcePanel. The controller's constructor stops at the view's hidden resource keys
    /// (CommandControlTests), so the tests take it from behind that stop.
    /// </summary>
    [Collection("BraleNix panel link")]
    public sealed class CommandControlJobTests : IPanelConnectionEvents, IPanelStatusObserver, IUdFailureLog, IDisposable
    {
        private readonly PanelStandIn panel = new PanelStandIn(0);
        private readonly string driver = Path.Combine(Path.GetDirectoryName(typeof(Ace.Messages.MessageDriverLoader).Assembly.Location), MessageFactories.DriverFileName);
        private readonly List<KeyValuePair<UdPluginApi.UdLogSeverity, string>> deviceLog = new List<KeyValuePair<UdPluginApi.UdLogSeverity, string>>();
        private readonly List<TimeSpan> panelTimes = new List<TimeSpan>();
        private ICommunicationChannel channel;
        private PanelConnection connection;

        public CommandControlJobTests()
        {
            // The link's messages, and the session's: the message definitions (one hardware message,
            // a factory constant), the message table's entries (each names a "Line"), the panel time.
            ConnectionTests.LinkDriver(16).With("GetMessageDefinitions_NumHardwareMessages", DriverValue.Unsigned, 15, 1).Bytes(15, 1)
                .Add("GetMessageDefinitions", 0x80, 2)
                .Add("GetMessage", 0x82, 4).With("GetMessage_MessageId", DriverValue.Unsigned, 2, 2)
                .Add("MessageEntry", 0x83, 3).With("Line", DriverValue.Unsigned, 2, 1)
                .Add("GetPanelTime", 0x84, 2)
                .Add("PanelTime", 0x85, 4).With("GetPanelTime_PanelTimeInUTC", DriverValue.PackedDate, 2, 2)
                .Save(driver);
            // The loader keeps a driver it loaded while it is in use: this file's replaces it.
            Ace.Messages.MessageDriverLoader.LoadDriver(driver, true);
        }

        public void Dispose()
        {
            connection?.Dispose();
            (channel as IDisposable)?.Dispose();
            panel.Dispose();
            File.Delete(driver);
        }

        /// <summary>
        /// The panel accepted, command and control started with control, monitor and download
        /// access granted, the session's requests answered.
        /// </summary>
        private PanelConnection Started()
        {
            ConnectionTests.AnswerProbe(panel);
            panel.Answer(0x61, new byte[] { 0x62, 0 });
            panel.Answer(0x63, new byte[] { 0x64, 2, 0x0F, 0xA4 });
            panel.Answer(0x65, new byte[] { 0x66, 6, 0, 1, 0, 1, 0, 1 });
            panel.Answer(0x82, new byte[] { 0x83, 1, 1 });
            panel.Answer(0x84, new byte[] { 0x85, 2, 0x30, 0x41 });
            channel = new TcpCommunicationChannel("127.0.0.1", panel.Port);
            connection = new PanelConnection(this, null, null, 1, this);
            connection.BindConnection(channel);
            connection.EndAcceptConnection(connection.BeginAcceptConnection(5000, 0, PanelConnection.ConnectionFlags.None, data => { }, null, null));
            ((IActiveSystemControl)connection).StartCommandAndControl(this);
            return connection;
        }

        /// <summary>
        /// The controller behind its constructor's stop, with what the constructor sets: the panel
        /// connection, the device, no status devices and the controls it runs.
        /// </summary>
        private CommandControlController Controller(IActiveSystemControl control)
        {
            var controller = (CommandControlController)FormatterServices.GetUninitializedObject(typeof(CommandControlController));
            Set(controller, "failureLog", this);
            Set(controller, "panelConnection", control);
            Set(controller, "deviceIdentifier", 7);
            Set(controller, "statusDevices", new List<StatusDeviceData>());
            Set(controller, "controls", new Dictionary<KeyValuePair<ATSDevices, int>, IDeviceControl>());
            controller.DeviceLogCallback = (sender, e) => { lock (deviceLog) deviceLog.Add(new KeyValuePair<UdPluginApi.UdLogSeverity, string>(e.Severity, e.Message)); };
            return controller;
        }

        private static void Set(object target, string field, object value)
        {
            typeof(CommandControlController).GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(target, value);
        }

        /// <summary>
        /// Setting the panel's time (the view's operation 4) opens the session: it asks the panel for
        /// download access, reads the panel's message table (one entry per hardware message and the
        /// panel's own) and the panel's time, and tells the observer the offset; the date-time control
        /// it then begins stops at its message's hidden name (StringTable -305076114).
        /// </summary>
        [Fact]
        public void SettingTheTimeOpensTheSessionThenStopsAtTheControlsHiddenMessage()
        {
            PanelConnection control = Started();
            int accessBefore = panel.Requests.Count(request => request[0] == 0x61);

            Exception stop = Record.Exception(() => Controller(control).PerformOperation(CommandControlView.NoneDevice, 4, new int[0], control, ServiceActions.None, new object[] { new DateTime(2024, 3, 5, 14, 7, 9) }));

            Assert.NotNull(stop);
            Assert.Equal(accessBefore + 1, panel.Requests.Count(request => request[0] == 0x61));
            Assert.Equal(new byte[] { 0, 1 }, panel.Requests.Where(request => request[0] == 0x82).Select(request => request[3]));
            Assert.Single(panel.Requests, request => request[0] == 0x84);
            Assert.Single(panelTimes);
            Assert.DoesNotContain(panel.Requests, request => request[0] > 0x85);
        }

        /// <summary>
        /// Each control the controller starts asks the session for its panel control: the kinds no
        /// family holds are refused by name, and the refusal reaches the device log (the control's
        /// error and the controller's warning); the session was opened for them.
        /// </summary>
        [Theory]
        [InlineData(ATSDevices.AreasDev, (int)AreaCommand.Unset, "IControlUnsetArea")]
        [InlineData(ATSDevices.AreasDev, (int)AreaCommand.Partset1, "IControlPartSetArea")]
        [InlineData(ATSDevices.AreasDev, (int)AreaCommand.Walktest, "IControlWalkTest")]
        [InlineData(ATSDevices.Keypad, 1, "IControlTestCall")]
        [InlineData(ATSDevices.Complex, 0, "IControlRangeTest")]
        [InlineData(ATSDevices.AccessControllerLocal, 1, "IControlSecureData")]
        [InlineData(ATSDevices.PCConnDev, 1, "IControlRemotePCConnection")]
        [InlineData(ATSDevices.PIRCamera, 1, "IControlCamera")]
        [InlineData(ATSDevices.Display, 8, "IControlDevice")]
        public void EachControlIsStartedAndItsRefusedKindReachesTheDeviceLog(ATSDevices device, int operation, string kind)
        {
            PanelConnection control = Started();

            Controller(control).PerformOperation(device, operation, new[] { 2 }, control, ServiceActions.None, null);

            Assert.Equal(new[] { UdPluginApi.UdLogSeverity.Error, UdPluginApi.UdLogSeverity.Warning }, deviceLog.Where(entry => entry.Value == kind).Select(entry => entry.Key).ToArray());
            Assert.Contains(panel.Requests, request => request[0] == 0x82);
        }

        /// <summary>
        /// The CDC lift and floor controls ask for their control by a hidden name (ResourceStrings
        /// 366772367), which the panel's message table holds nowhere: the session refuses the access.
        /// </summary>
        [Theory]
        [InlineData(ATSDevices.Lift)]
        [InlineData(ATSDevices.Floor)]
        public void CdcLiftAndFloorAreRefusedTheirHiddenlyNamedControl(ATSDevices device)
        {
            PanelConnection control = Started();

            Controller(control).PerformOperation(device, 1, new[] { 2 }, control, ServiceActions.None, new object[] { (short)1 });

            Assert.Equal(new[] { UdPluginApi.UdLogSeverity.Error, UdPluginApi.UdLogSeverity.Warning }, deviceLog.Where(entry => entry.Value == new UnauthorizedAccessException().Message).Select(entry => entry.Key).ToArray());
        }

        /// <summary>
        /// The user's phone number and PIN (PhoneAndPinControl) get the panel's user control (joined
        /// from ZENBEZA); the view's Start sets both, and each stops at the control's hidden message
        /// name (the user control's names are ZENBEZA's hidden ones), reported as an error.
        /// </summary>
        [Fact]
        public void PhoneAndPinReachTheUserControlAndStopAtItsHiddenMessages()
        {
            PanelConnection control = Started();
            CommandControlController controller = Controller(control);

            controller.PerformOperation(ATSDevices.UserDev, (int)ItemIndex.PhoneNumber, new[] { 5 }, control, ServiceActions.None, null);
            controller.PerformOperation(ATSDevices.UserDev, (int)ItemIndex.PhoneNumber, new[] { 5 }, control, ServiceActions.Start, new object[] { null, "0123456", "1234" });

            Assert.Equal(new[] { "PhoneNumberError", "PinError" }, deviceLog.Where(entry => entry.Key == UdPluginApi.UdLogSeverity.Error).Select(entry => entry.Value));
        }

        /// <summary>
        /// The CDC view's device commands (device 44) run their handler, which asks for the CDC
        /// control by its hidden name: the access is refused before anything is sent to a DGP.
        /// </summary>
        [Fact]
        public void CdcCommandsAskForTheCdcControlByItsHiddenName()
        {
            PanelConnection control = Started();

            Exception stop = Record.Exception(() => Controller(control).PerformOperation((ATSDevices)44, 3, new[] { 1 }, control, ServiceActions.None, new object[] { (int)ATSDevices.Door, 4, 2 }));

            Assert.IsType<UnauthorizedAccessException>(stop);
        }

        /// <summary>
        /// A view's action goes to the control running for its device and command; Close stops it,
        /// and a later action finds none and is logged.
        /// </summary>
        [Fact]
        public void ActionsGoToTheRunningControlAndCloseStopsIt()
        {
            PanelConnection control = Started();
            CommandControlController controller = Controller(control);
            controller.PerformOperation(ATSDevices.AreasDev, (int)AreaCommand.Unset, new[] { 1 }, control, ServiceActions.None, null);

            controller.PerformOperation(ATSDevices.AreasDev, (int)AreaCommand.Unset, new[] { 1 }, control, ServiceActions.Close, null);
            controller.PerformOperation(ATSDevices.AreasDev, (int)AreaCommand.Unset, new[] { 1 }, control, ServiceActions.Confirm, null);

            Assert.Equal("AreasDev 1 Confirm", deviceLog.Last().Value);
        }

        void IPanelStatusObserver.UpdateDeviceFlags(int deviceType, int deviceIndex, IDictionary<string, bool> deviceFlags) { }
        void IPanelStatusObserver.UpdateAlarms(PanelStatusEvent[] alarms) { }
        void IPanelStatusObserver.UpdateTime(TimeSpan timeSpan, int startMonth, int startWeek, int endMonth, int endWeek, int utc) { panelTimes.Add(timeSpan); }
        bool IPanelStatusObserver.LogEvent(DateTime timeStamp, int uniqueId, int type, int eventId, int eventSource, int sourceId, string eventText, int? area, long? details) => true;
        void IPanelStatusObserver.Cancelled(Exception reason) { }
        void IPanelStatusObserver.Warn(Exception warning) { }
        void IPanelStatusObserver.Restarted() { }

        void IPanelConnectionEvents.VerifyConfiguration(IDeviceDiscoveryData onlineInfo, Action<Exception> warn, bool upload, bool download) { }
        void IPanelConnectionEvents.CommunicationTimeout(string message) { }
        void IPanelConnectionEvents.AppLogInfo(string message) { }
        string IPanelConnectionEvents.ReadConfigurationSetting(string name) => null;
        int IPanelConnectionEvents.ReadConfigurationSetting(string name, int defaultValue) => defaultValue;
        byte[] IPanelConnectionEvents.GetMasterEncryptionKey(EncryptionMode mode) => null;
        KeyValuePair<string, string> IPanelConnectionEvents.GetCredentials(Action<Exception> warn) => new KeyValuePair<string, string>("1234", "installer");
        bool IPanelConnectionEvents.CommonUsers() => false;
        void IPanelConnectionEvents.ChangeSystemIdentifier(DeviceDiscoveryData deviceInfo) { }
        bool IUdFailureLog.LogOn => false;
        void IUdFailureLog.Write(string message) { }
    }
}
