extern alias BraleNixParts;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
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
using UdPluginApi.Data;
using UdPluginApi.Events;
using UdPluginApi.Framework;
using UdPluginApi.Framework.Context;
using UdPluginApi.Utilities;
using Xunit;

namespace BraleNix.Tests
{
    // BraleNix's global-namespace types, by the assemblies' alias (other families' of the same names are visible too).
    using ItemIndex = BraleNixParts::ItemIndex;
    using IDeviceControl = BraleNixParts::IDeviceControl;
    using ControlViewRouter = BraleNixParts::ControlViewRouter;
    using ColumnSettings = BraleNixParts::ColumnSettings;
    using DeviceOperationDialog = BraleNixParts::DeviceOperationDialog;
    using CdcDeviceCommandHandler = BraleNixParts::CdcDeviceCommandHandler;
    using PirCamCommand = BraleNixParts::PirCamCommand;

    /// <summary>
    /// BraleNix's command and control as the device class runs it: the controller's PerformOperation
    /// starts the control of each operation (003) on the panel connection, whose command and control
    /// session (006 ControlRegistry) opens BraleNix's own session (PanelStatusSync: the panel's message
    /// table, its time) on the first control and takes the control from it; the panel is
    /// stubs/AcePanel. The controller's constructor stops at the view's hidden resource keys
    /// (CommandControlTests), so the tests take it from behind that stop, and the view as the router's host
    /// (its context is the device's, this class).
    /// </summary>
    [Collection("BraleNix panel link")]
    public sealed class CommandControlJobTests : IPanelConnectionEvents, IPanelStatusObserver, IUdFailureLog, IUdContext, IUdContextInfo, IUdDbConnectionFactory, IDisposable
    {
        private readonly PanelStandIn panel = new PanelStandIn(0);
        private readonly string driver = Path.Combine(Path.GetDirectoryName(typeof(Ace.Messages.MessageDriverLoader).Assembly.Location), MessageFactories.DriverFileName);
        private readonly List<KeyValuePair<UdPluginApi.UdLogSeverity, string>> deviceLog = new List<KeyValuePair<UdPluginApi.UdLogSeverity, string>>();
        private readonly List<TimeSpan> panelTimes = new List<TimeSpan>();
        private readonly List<EventUdDeviceControlViewChangedParameters> views = new List<EventUdDeviceControlViewChangedParameters>();
        private readonly string databaseFile = Path.Combine(Path.GetTempPath(), "BraleNixControl" + Guid.NewGuid().ToString("N") + ".db");
        private ICommunicationChannel channel;
        private PanelConnection connection;
        private ControlViewRouter router;

        public CommandControlJobTests()
        {
            // The link's messages, and the session's: the message definitions (one hardware message,
            // a factory constant), the message table's entries (each names a "Line"), the panel time, the
            // learn card's request and result.
            ConnectionTests.LinkDriver(16).With("GetMessageDefinitions_NumHardwareMessages", DriverValue.Unsigned, 15, 1).Bytes(15, 1)
                .Add("GetMessageDefinitions", 0x80, 2)
                .Add("GetMessage", 0x82, 4).With("GetMessage_MessageId", DriverValue.Unsigned, 2, 2)
                .Add("MessageEntry", 0x83, 3).With("Line", DriverValue.Unsigned, 2, 1)
                .Add("GetPanelTime", 0x84, 2)
                .Add("PanelTime", 0x85, 4).With("GetPanelTime_PanelTimeInUTC", DriverValue.PackedDate, 2, 2)
                .Add("LearnCardForUser", 0x86, 2)
                .Add("LearnCardForUserResult", 0x87, 2)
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
            File.Delete(databaseFile);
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
            Set(controller, "controls", new List<KeyValuePair<KeyValuePair<ATSDevices, int>, IDeviceControl>>());
            controller.DeviceLogCallback = (sender, e) => { lock (deviceLog) deviceLog.Add(new KeyValuePair<UdPluginApi.UdLogSeverity, string>(e.Severity, e.Message)); };
            controller.DeviceControlViewActionCallback = (sender, e) => { lock (views) views.Add(e); };
            return controller;
        }

        /// <summary>
        /// An action of the control's view, which the view sends under the device type and command
        /// the control reported it under (the router hands the view those of the change it opened it for).
        /// </summary>
        private void SendFromView(CommandControlController controller, IActiveSystemControl control, ServiceActions action, params object[] args)
        {
            EventUdDeviceControlViewChangedParameters opened;
            lock (views)
                opened = views.First();
            controller.PerformOperation((ATSDevices)opened.DeviceType, opened.CommandIdentifier, null, control, action, args);
        }

        /// <summary>
        /// The view's router (ControlViewRouter) given each view change the controller's controls report, as the
        /// view passes them on (CommandControlView.UpdateDeviceControlView, the view holding the device's context);
        /// the operations its views perform go to the controller as the host passes them to the device
        /// (IUdCommandAndControl.PerformOperation: type, command, devices, action, arguments); what it logs.
        /// </summary>
        private List<string> Routed(CommandControlController controller, IActiveSystemControl control)
        {
            var routerLog = new List<string>();
            var view = (CommandControlView)FormatterServices.GetUninitializedObject(typeof(CommandControlView));
            typeof(CommandControlView).GetField("optionalContext", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(view, this);
            router = new ControlViewRouter(this, null);
            router.Initialize((sender, e) => routerLog.Add(e.Message), (sender, e) => controller.PerformOperation((ATSDevices)e.DeviceType, e.CommandId, e.DeviceList, control, (ServiceActions)e.ActionType, e.Args), null);
            controller.DeviceControlViewActionCallback += (sender, e) => router.HandleViewChanged(view, e);
            return routerLog;
        }

        /// <summary>
        /// The view the router holds for a device type and command.
        /// </summary>
        private ColumnSettings RoutedView(ATSDevices device, int command)
        {
            return (ColumnSettings)typeof(ControlViewRouter).GetMethod("GetView", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(router, new object[] { device, command });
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
        [InlineData(ATSDevices.AreasDev, (int)AreaCommand.SchedulerArm, "IControlFullSetArea")]
        [InlineData(ATSDevices.AreasDev, (int)AreaCommand.SchedulerDisarm, "IControlUnsetArea")]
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
        /// from ZENBEZA) and report their view under the router's key of the user edit view (AsyncControl 6),
        /// which is made, told the columns and displayed; the view's Start, sent back under that key, sets both,
        /// each stopping at the control's hidden message name (the user control's names are ZENBEZA's hidden
        /// ones), reported as an error, and ends the control, which hides the view.
        /// </summary>
        [Fact]
        public void PhoneAndPinReachTheUserControlAndStopAtItsHiddenMessages()
        {
            PanelConnection control = Started();
            CommandControlController controller = Controller(control);
            List<string> routerLog = Routed(controller, control);

            controller.PerformOperation(ATSDevices.UserDev, (int)ItemIndex.PhoneNumber, new[] { 5 }, control, ServiceActions.None, null);
            SendFromView(controller, control, ServiceActions.Start, null, "0123456", "1234");

            Assert.Equal(new[] { "DebugMessageViewChangedRefresh", "DebugMessageViewChangedDisplayedView", "MessageViewChangedHiddenView" }, routerLog);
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
        /// The CDC view's device commands run their handler, which displays its window under the CDC's device
        /// number (44, the router's CardDataCrossCheck; a door command that needs no CDC control, so none is
        /// asked for): the router hands the CDC diagnostics window the view's context, with which it reads its
        /// stations, and stops at 070's hidden SQL keywords (SqlCommandBuilder). The handler's list items and
        /// captions (a controller's states, its version) go to the window's list and version handlers; the
        /// list has no station panel to show them in, as the stations stay unread.
        /// </summary>
        [Fact]
        public void CdcHandlersWindowGetsTheViewsContextAndItsListItemsAndCaptions()
        {
            PanelConnection control = Started();
            CommandControlController controller = Controller(control);
            List<string> routerLog = Routed(controller, control);
            var states = new Dictionary<string, bool> { { "Open", true } };

            Exception stop = Record.Exception(() => controller.PerformOperation((ATSDevices)44, 3, new[] { 1 }, control, ServiceActions.None, new object[] { (int)ATSDevices.Door, 0 }));
            Exception listed = Record.Exception(() => controller.DeviceControlViewActionCallback(null, new EventUdDeviceControlViewChangedParameters(7, 44, 1, ControlViewAction.AddListItem, 0, new object[] { (int)ATSDevices.Door, 2, CdcDeviceCommandHandler.FlattenStates(states) })));
            controller.DeviceControlViewActionCallback(null, new EventUdDeviceControlViewChangedParameters(7, 44, 1, ControlViewAction.AddCaption, 0, new object[] { 2, 0, new object[] { "GetStatusComplete", "1.2", "2" } }));

            Assert.Contains("\"#\"", Assert.IsAssignableFrom<DbException>(stop).Message);
            Assert.Equal(new[] { "DebugMessageViewChangedDisplayedView", "MessageViewChangedForwardedObjectValue", "MessageViewChangedByteStream" }, routerLog);
            Assert.Equal(7, RoutedView((ATSDevices)44, 1).Data.DeviceIdentifier);
            Assert.IsType<NullReferenceException>(listed);
        }

        /// <summary>
        /// Each control reports its view under the device type and command the router keys the view by (one number
        /// each for the names control and router give the device): the router finds it (the PIR camera window, the
        /// test call's dialog, the area views of the unset and of the full set of arm all, the range test's status
        /// window) and displays it as the control starts; the view's Close, sent back under them, stops the control,
        /// whose end hides the view; a later action finds no control and is logged.
        /// </summary>
        [Theory]
        [InlineData(ATSDevices.PIRCamera, 1, ATSDevices.CameraControl, 1)]
        [InlineData(ATSDevices.Keypad, 1, ATSDevices.DeviceOperation, 1)]
        [InlineData(ATSDevices.AreasDev, (int)AreaCommand.Unset, ATSDevices.Panel, 1)]
        [InlineData(ATSDevices.AreasDev, (int)AreaCommand.SchedulerArm, ATSDevices.Panel, 2)]
        [InlineData(ATSDevices.Complex, 0, ATSDevices.CameraControl, 2)]
        public void ActionsGoToTheRunningControlAndCloseStopsIt(ATSDevices device, int operation, ATSDevices viewDevice, int viewCommand)
        {
            PanelConnection control = Started();
            CommandControlController controller = Controller(control);
            List<string> routerLog = Routed(controller, control);
            controller.PerformOperation(device, operation, new[] { 2 }, control, ServiceActions.None, null);

            SendFromView(controller, control, ServiceActions.Close);
            SendFromView(controller, control, ServiceActions.Start);

            Assert.Equal(new[] { "DebugMessageViewChangedDisplayedView", "MessageViewChangedHiddenView" }, routerLog);
            Assert.Equal(new[] { ControlViewAction.StartControl, ControlViewAction.EndControl }, views.Select(v => v.ViewAction).ToArray());
            Assert.Equal(viewDevice + " " + viewCommand + " Start", deviceLog.Last().Value);
        }

        /// <summary>
        /// The PIR camera view's cancel before it asked for any picture list or picture: the camera's handler answers
        /// that it cancelled.
        /// </summary>
        [Fact]
        public void PirCameraCancelBeforeAnyRequestIsAnswered()
        {
            PanelConnection control = Started();
            CommandControlController controller = Controller(control);
            controller.PerformOperation(ATSDevices.PIRCamera, 1, new[] { 2 }, control, ServiceActions.None, null);

            SendFromView(controller, control, (ServiceActions)PirCamCommand.CanacelOperation);

            lock (views)
                Assert.Contains(views, v => v.ViewAction == ControlViewAction.Line_IndicatorsData && v.OperationStep == (int)PirCamCommand.Cancelled);
        }

        /// <summary>
        /// The test call started through command and control displays its dialog through the router, which hands it
        /// the device's context and the view's operation handler: the dialog's OK, performed through that handler
        /// as the host passes it back, reaches the control and stops it, and its end closes the dialog.
        /// </summary>
        [Fact]
        public void ViewsActionReachesTheControlThatDisplayedIt()
        {
            PanelConnection control = Started();
            CommandControlController controller = Controller(control);
            List<string> routerLog = Routed(controller, control);
            controller.PerformOperation(ATSDevices.Keypad, 1, new[] { 2 }, control, ServiceActions.None, null);
            var dialog = (DeviceOperationDialog)RoutedView(ATSDevices.DeviceOperation, 1);

            ((ColumnSettings)dialog).RunAction(typeof(DeviceOperationDialog).GetField("_BtnOk", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(dialog), EventArgs.Empty);

            Assert.Equal(new[] { ControlViewAction.StartControl, ControlViewAction.EndControl }, views.Select(v => v.ViewAction).ToArray());
            Assert.Equal(new[] { "DebugMessageViewChangedDisplayedView", "MessageViewChangedHiddenView" }, routerLog);
            Assert.True(dialog.IsDisposed);
        }

        /// <summary>
        /// Disarming all areas starts an unset of its own, reported under the unset's view (Panel 1): with the
        /// unset still running, the view's actions go to the control started last for the view, disarm all.
        /// </summary>
        [Fact]
        public void ViewsActionGoesToTheControlStartedLastForTheView()
        {
            PanelConnection control = Started();
            CommandControlController controller = Controller(control);
            var senders = new List<KeyValuePair<object, ControlViewAction>>();
            controller.DeviceControlViewActionCallback += (sender, e) => { lock (senders) senders.Add(new KeyValuePair<object, ControlViewAction>(sender, e.ViewAction)); };
            controller.PerformOperation(ATSDevices.Keypad, 1, new[] { 2 }, control, ServiceActions.None, null);
            controller.PerformOperation(ATSDevices.AreasDev, (int)AreaCommand.Unset, new[] { 2 }, control, ServiceActions.None, null);
            controller.PerformOperation(ATSDevices.DeviceOperation, 1, null, control, ServiceActions.Close, null);
            controller.PerformOperation(ATSDevices.AreasDev, (int)AreaCommand.SchedulerDisarm, new[] { 2 }, control, ServiceActions.None, null);

            controller.PerformOperation(ATSDevices.Panel, 1, null, control, ServiceActions.Close, null);

            Assert.Same(senders.Last(entry => entry.Value == ControlViewAction.StartControl).Key, senders.Last().Key);
            Assert.Equal(ControlViewAction.EndControl, senders.Last().Value);
        }

        /// <summary>
        /// The view's own panel commands ask the session for their panel control: the walk-test mode,
        /// the engineer reset (the code the view sends) and the configuration card switch, each refused
        /// by its factory (no family holds them panel-side).
        /// </summary>
        [Theory]
        [InlineData(3, 1, "IControlWalkTestMode")]
        [InlineData(5, 4321, "IControlEngineerReset")]
        [InlineData(10, true, "IControlSecureData")]
        public void ViewsPanelCommandsAskForTheirControl(int operation, object argument, string kind)
        {
            PanelConnection control = Started();

            Exception refused = Record.Exception(() => Controller(control).PerformOperation(CommandControlView.NoneDevice, operation, new int[0], control, ServiceActions.None, new[] { argument }));

            Assert.IsType<NotSupportedException>(refused);
            Assert.Equal(kind, refused.Message);
        }

        /// <summary>
        /// The reset code the view offers is asked of the session's engineer reset control (refused).
        /// </summary>
        [Fact]
        public void ResetCodeIsAskedOfTheEngineerResetControl()
        {
            PanelConnection control = Started();

            Exception refused = Record.Exception(() => Controller(control).GetResetCode());

            Assert.Equal("IControlEngineerReset", refused?.Message);
        }

        /// <summary>
        /// The card user view's operation starts the learn card control on the panel's (006): the view
        /// is told the user (kind 1: number, name) and the readers (kind 2) and is set reading; the card
        /// it sends is learned for the user, which stops at the panel control's hidden property names
        /// (StringTable -305082095), and the error reaches the view (kind 5).
        /// </summary>
        [Fact]
        public void CardUserViewsCardIsLearnedOnThePanelsLearnCardControl()
        {
            PanelConnection control = Started();
            CommandControlController controller = Controller(control);

            controller.PerformOperation(ATSDevices.AsyncControl, 8, new[] { 5 }, control, ServiceActions.None, null);
            WaitFor(() => Views(ControlViewAction.SelectedIndicators).Any());
            SendFromView(controller, control, ServiceActions.Activate, new byte[] { 1, 2, 3 });
            WaitFor(() => Views(ControlViewAction.IndicatorsData).Length == 3);

            Assert.Equal(new[] { 1, 2, 5 }, Views(ControlViewAction.IndicatorsData).Select(v => (int)v.ObjectValue[0]));
            Assert.Equal(new object[] { 1, 5, null }, Views(ControlViewAction.IndicatorsData)[0].ObjectValue);
        }

        private EventUdDeviceControlViewChangedParameters[] Views(ControlViewAction action)
        {
            lock (views)
                return views.Where(v => v.ViewAction == action).ToArray();
        }

        private static void WaitFor(Func<bool> condition)
        {
            DateTime end = DateTime.UtcNow.AddSeconds(10);
            while (!condition() && DateTime.UtcNow < end)
                System.Threading.Thread.Sleep(20);
            Assert.True(condition());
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
        object IServiceProvider.GetService(Type serviceType) => serviceType.IsInstanceOfType(this) ? this : null;
        int IUdContextInfo.DeviceIdentifier => 7;
        string IUdContextInfo.GetDeviceDescription(bool full) => "panel 7";

        IDbConnection IUdDbConnectionFactory.CreateConnection()
        {
            DbConnection database = DbProviderFactories.GetFactory("SqlServerStub").CreateConnection();
            database.ConnectionString = "Data Source=" + databaseFile;
            database.Open();
            return database;
        }
    }
}
