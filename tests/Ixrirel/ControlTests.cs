extern alias Ixrirel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Threading;
using System.Windows.Forms;
using Ixrirel::IXRIREL.CommandControl;
using IXRIREL.Utilities;
using IXRIREL.Utilities.common;
using UdPluginApi.Data;
using UdPluginApi.Events;
using UdPluginApi.Utilities;
using Xunit;

namespace IXRIREL.Tests
{
    // IXRIREL's global-namespace types, by the assemblies' alias (EvteTix's of the same names are visible too).
    using ActivationState = Ixrirel::ActivationState;
    using AreaControl = Ixrirel::AreaControl;
    using AreaEvent = Ixrirel::AreaEvent;
    using AreaPhase = Ixrirel::AreaPhase;
    using CameraOperationMode = Ixrirel::CameraOperationMode;
    using FullSetAreaControl = Ixrirel::FullSetAreaControl;
    using IFailureCarrier = Ixrirel::IFailureCarrier;
    using InvertedWalkTestArgs = Ixrirel::InvertedWalkTestArgs;
    using OutputTrigger = Ixrirel::OutputTrigger;
    using OutputTriggerControl = Ixrirel::OutputTriggerControl;
    using SmsAction = Ixrirel::SmsAction;
    using TestKind = Ixrirel::TestKind;
    using WalkTestPhase = Ixrirel::WalkTestPhase;
    using ControlMode = Ixrirel::ControlMode;
    using TestCallControl = Ixrirel::TestCallControl;
    using PirCamCommand = Ixrirel::PirCamCommand;
    using CommandRouter = Ixrirel::CommandRouter;
    using DeviceCommandKey = Ixrirel::DeviceCommandKey;
    using IAsyncControlView = Ixrirel::IAsyncControlView;
    using PirCamDlg = Ixrirel::IXRIREL.CommandControl.PirCam.PirCamDlg;
    using CallResultDialog = Ixrirel::CallResultDialog;

    // IXRIREL's own, not the global-namespace one SYTELOR 020's assembly shows the tests.
    using ClassID = IXRIREL.Utilities.ClassID;

    /// <summary>
    /// IXRIREL's command &amp; control controls (044) as the controller starts them for an operation
    /// (CommandControlController.PerformOperation → ControlOperations.Create, then the control's
    /// start, IFailureCarrier.GetException), each on a panel control that answers with the state the
    /// test sets: the control polls it and does its step. The controller itself can't be built here
    /// (its constructor stops at the hidden firmware pattern, ConfigurationEditorTests), so its
    /// callback fields are set on an instance made without it.
    /// </summary>
    public sealed class ControlTests : IUdFailureLog
    {
        private readonly CommandControlController controller = (CommandControlController)FormatterServices.GetUninitializedObject(typeof(CommandControlController));
        private readonly List<EventUdDeviceControlViewChangedParameters> views = new List<EventUdDeviceControlViewChangedParameters>();
        private readonly List<EventUdDeviceControlProgressChangedParameters> progress = new List<EventUdDeviceControlProgressChangedParameters>();

        public ControlTests()
        {
            controller.DeviceControlViewActionCallback = (sender, e) => { lock (views) views.Add(e); };
            controller.DeviceControlProgressChangedCallback = (sender, e) => { lock (progress) progress.Add(e); };
        }

        bool IUdFailureLog.LogOn => false;

        void IUdFailureLog.Write(string message)
        {
        }

        /// <summary>
        /// The panel's command &amp; control session: every control opened gets the test's panel control.
        /// </summary>
        private sealed class Session : IActiveSystemControl
        {
            internal readonly FakeControl Control;
            internal readonly List<Type> Opened = new List<Type>();
            internal int[] Areas;
            internal string[] Privileges;

            internal Session(FakeControl control)
            {
                Control = control;
            }

            bool IActiveSystemControl.IsActive => true;
            void IActiveSystemControl.StartCommandAndControl(IPanelStatusObserver observer) { }
            void IActiveSystemControl.StopCommandAndControl() { }
            T IActiveSystemControl.BeginControl<T>(params int[] areas) { Opened.Add(typeof(T)); Areas = areas; return (T)(object)Control; }
            T IActiveSystemControl.BeginControl<T>(params string[] privileges) { Opened.Add(typeof(T)); Privileges = privileges; return (T)(object)Control; }
            void IActiveSystemControl.RequestStatus(int deviceType, int[] indexes) { }
            IDictionary<string, bool> IActiveSystemControl.UpdateDeviceStatus(int deviceType, int index) => new Dictionary<string, bool>();
            DateTime IActiveSystemControl.GetPanelDateTime() => DateTime.Now;
        }

        /// <summary>
        /// A panel control: its state is what the test sets, and each call it gets is recorded.
        /// </summary>
        private abstract class FakeControl : IControlGeneric
        {
            private readonly List<string> calls = new List<string>();
            internal volatile int State;
            internal volatile bool Disposed;

            public event Action ConnectionLost { add { } remove { } }

            internal string[] Calls
            {
                get { lock (calls) return calls.ToArray(); }
            }

            protected bool Call(string call)
            {
                lock (calls) calls.Add(call);
                return true;
            }

            ControlState IControlGeneric.Status() => (ControlState)State;
            string IControlGeneric.GetObjectName(ATSDevices deviceType, int index) => null;
            void IDisposable.Dispose() => Disposed = true;
        }

        private sealed class SetArea : FakeControl, IControlFullSetArea
        {
            public bool SetAreas() => Call("SetAreas");
            public ControlAreaAlarm GetFault(bool getFirst) => null;
            public ControlAreaAlarm GetActive(bool getFirst) => null;
            public ControlAreaAlarm GetInhibited(bool getFirst) => null;
            public bool InhibitFault(short eventId) => Call("InhibitFault " + eventId);
            public bool InhibitActive(short eventId) => Call("InhibitActive " + eventId);
            public bool ForcedSetAreas() => Call("ForcedSetAreas");
        }

        private sealed class UnsetArea : FakeControl, IControlUnsetArea
        {
            public bool UnsetAreas() => Call("UnsetAreas");
            public ControlAreaAlarm GetAlarm(bool getFirst) => getFirst ? new ControlAreaAlarm(new ControlAreaAlarm.Kind(default(EventType), ClassID.Zone, 4), new ControlAreaAlarm.Details(21, new[] { 1 }, default(EventCategory))) : null;
            public bool ConfirmAlarm(short eventId) => Call("ConfirmAlarm " + eventId);
            public ControlAreaAlarm GetFault(bool getFirst) => null;
            public bool ConfirmFault(short eventId) => Call("ConfirmFault " + eventId);
            public void Skip() => Call("Skip");
        }

        private sealed class Walk : FakeControl, IControlWalkTest
        {
            public ControlAreaAlarm GetWalkList(bool getFirst) => Call("GetWalkList") && getFirst ? new ControlAreaAlarm(new ControlAreaAlarm.Kind(default(EventType), ClassID.Zone, 2), new ControlAreaAlarm.Details(5, null, default(EventCategory))) : null;
            public ControlAreaAlarm GetWalkEvent(bool getFirst) => null;
            public ControlAreaAlarm GetWalkResult(bool getFirst) => null;
            public bool StartWalk(bool reporting) => Call("StartWalk " + reporting);
            public int GetWalkWarnTime() => 0;
            public bool AddZone(int zoneIndex) => Call("AddZone " + zoneIndex);
        }

        private sealed class TestCall : FakeControl, IControlTestCall
        {
            public bool StartTest(int index) => Call("StartTest " + index);
            public short GetTestState() => (short)TestCallState.CallSuccess;
        }

        private sealed class Outputs : FakeControl, IControlOutputTrigger, IControlOutputTest
        {
            public bool Activate(short outputId) => Call("Activate " + outputId);
            public bool Deactivate(short outputId) => Call("Deactivate " + outputId);
            public bool SheduleActivate(short outputId) => Call("SheduleActivate " + outputId);
            public bool SheduleDeactivate(short outputId) => Call("SheduleDeactivate " + outputId);
        }

        private sealed class User : FakeControl, IControlUser
        {
            public bool SetSmsControl(int userNumber, bool enable) => Call("SetSmsControl " + userNumber + " " + enable);
            public bool SetSmsReporting(int userNumber, int mode) => Call("SetSmsReporting " + userNumber + " " + mode);
            public string GetPhoneNumber(int userNumber) => null;
            public bool SetPhoneNumber(int userNumber, string phoneNumber) => true;
            public bool SetPin(int userNumber, string pin) => true;
        }

        private sealed class Device : FakeControl, IControlDevice
        {
            public bool Isolate(short deviceClassId, short deviceId) => Call("Isolate " + deviceClassId + " " + deviceId);
            public bool UnIsolate(short deviceClassId, short deviceId) => Call("UnIsolate " + deviceClassId + " " + deviceId);
            public bool StartBatteryTest(short deviceClassId, short deviceId) => true;
            public bool CancelBatteryTest(short deviceClassId, short deviceId) => true;
        }

        private sealed class Range : FakeControl, IControlRangeTest
        {
            public event Action<IControlRangeTestStatus> OnTested { add { } remove { } }
            public int[] GetCameras() => new int[0];
            public bool AddCamera(int cameraIndex) => Call("AddCamera " + cameraIndex);
            public bool Start() => Call("Start");
        }

        private sealed class InvertedWalk : FakeControl, IControlInvertedWalktest
        {
            public event OnInvertedWalkTestData OnData;
            public bool StartReport() => Call("StartReport");
            public bool Reset() => Call("Reset");
            internal void Report(int zone) => OnData?.Invoke(zone, false, 12, "Hall");
        }

        private sealed class Camera : FakeControl, IControlCamera
        {
            public event PictureChunkDelegate OnPictureChunk { add { } remove { } }
            public event DirectoryChunkDelegate OnDirectoryChunk;
            public event SessionCompletedDelegate OnSessionCompleted { add { } remove { } }
            public event PebMemoryStatusDelegate OnPebMemoryStatus { add { } remove { } }
            public event PebDeletionProgressDelegate OnDeletionProgress { add { } remove { } }
            public event LogEventDelegate OnLogEvent { add { } remove { } }
            public int RequestPictureBegin(int cameraId, int pictureId, DateTime dateTime) => Call("RequestPictureBegin " + cameraId + " " + pictureId) ? 1 : 0;
            // The directory of camera 8 holds picture 21 (900 bytes).
            public int RequestDirectoryBegin(int camerId) => 2;
            public bool CancelOperation(int sessionId) => true;
            public int TakePictureBegin(int camerId) => 1;
            public void OperationStart(int sessionId) { if (sessionId == 2) OnDirectoryChunk?.Invoke(2, 21, 900, new DateTime(2026, 1, 5), 8, 0, 0); }
            public int DeleteAllPEBPicturesBegin(int PEBId) => 1;
            public int GetMemoryStatusBegin(int PEBid) => 1;
            public PEBData[] GetPebs() => Call("GetPebs") ? new[] { new PEBData(3, "Hall") } : null;
            public CameraData[] GetCameras(int PEBId) => new[] { new CameraData(8, "Door") };
        }

        private sealed class EngineerReset : FakeControl, IControlEngineerReset
        {
            public int GetResetCode() => Call("GetResetCode") ? 4321 : 0;
            public void DoReset(int engineerResetCode) => Call("DoReset " + engineerResetCode);
            public bool GetResetResult() => true;
        }

        private void Set(string field, object value)
        {
            typeof(CommandControlController).GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(controller, value);
        }

        private ControlOperations.Created Start(ATSDevices device, int operation, int[] indexes, Session session)
        {
            ControlOperations.Created created = ControlOperations.Create(this, 7, controller, device, operation, indexes, session);
            Assert.Null(created.Control.GetException());
            return created;
        }

        private static void WaitFor(Func<bool> condition)
        {
            for (int tries = 0; tries < 100 && !condition(); tries++)
            {
                Thread.Sleep(50);
            }

            Assert.True(condition());
        }

        /// <summary>
        /// A result the control showed (TypedControl.SendResultView: view action 0, the result as the step).
        /// </summary>
        private bool ShownResult(int value)
        {
            lock (views) return views.Any(view => view.ViewAction == ControlViewAction.None && view.OperationStep == value);
        }

        /// <summary>
        /// A mode the control showed (TypedControl.SendModeView: view action 6, the mode as its value).
        /// </summary>
        private bool ShownMode(int value)
        {
            lock (views) return views.Any(view => view.ViewAction == ControlViewAction.EnableActions && (int)view.ObjectValue[0] == value);
        }

        /// <summary>
        /// Arm all (001: PerformOperation(1, 9, areas)): a full set of the areas; the panel's ready
        /// state sets them, and once they are set the control resets its list and closes.
        /// </summary>
        [Fact]
        public void ArmAllSetsTheAreasAndClosesOnceSet()
        {
            var session = new Session(new SetArea());
            ControlOperations.Created created = Start(ATSDevices.AreasDev, 9, new[] { 1, 2 }, session);

            Assert.IsType<FullSetAreaControl>(created.Control);
            Assert.Equal(new[] { typeof(IControlFullSetArea) }, session.Opened);
            Assert.Equal(new[] { 1, 2 }, session.Areas);
            session.Control.State = (int)ControlState.ReadAreaCapability;
            WaitFor(() => session.Control.Calls.Contains("SetAreas"));
            session.Control.State = (int)ControlState.Initializing;
            WaitFor(() => session.Control.Disposed);
            Assert.True(ShownResult((int)AreaPhase.Completed));
        }

        /// <summary>
        /// Disarm all (001: PerformOperation(1, 10, areas)): the unset control unsets the areas, shows
        /// the alarms the panel asks to confirm, confirms them on the view's Confirm and closes once
        /// the areas are unset.
        /// </summary>
        [Fact]
        public void DisarmAllUnsetsConfirmsTheShownAlarmsAndCloses()
        {
            var session = new Session(new UnsetArea());
            ControlOperations.Created created = Start(ATSDevices.AreasDev, 10, new[] { 1 }, session);

            Assert.IsType<AreaControl>(created.Control);
            session.Control.State = (int)ControlState.UC_Ready;
            WaitFor(() => session.Control.Calls.Contains("UnsetAreas"));
            session.Control.State = (int)ControlState.UC_CnfAlarms;
            WaitFor(() => { lock (views) return views.Any(view => view.ViewAction == ControlViewAction.AddObject && (short)((object[])view.ObjectValue)[0] == 21); });
            created.Actions(ServiceActions.Confirm, new object[0]);
            WaitFor(() => session.Control.Calls.Contains("ConfirmAlarm 21"));
            session.Control.State = (int)ControlState.UC_Unset;
            WaitFor(() => session.Control.Disposed);
            Assert.True(ShownResult((int)AreaEvent.Closed));
        }

        [Fact]
        public void WalkTestListsTheZonesToWalkThenStartsOnTheViewsStart()
        {
            var session = new Session(new Walk());
            ControlOperations.Created created = Start(ATSDevices.AreasDev, (int)AreaCommand.Walktest, new[] { 1 }, session);

            session.Control.State = (int)ControlState.WalkTestPreparing;
            WaitFor(() => ShownMode((int)WalkTestPhase.Active));
            created.Actions(ServiceActions.Start, new object[0]);
            WaitFor(() => session.Control.Calls.Contains("StartWalk False"));
        }

        /// <summary>
        /// A test call on the first selected path: started in the ready state, closed once the panel
        /// confirms it has finished.
        /// </summary>
        [Fact]
        public void TestCallStartsOnTheFirstItemAndClosesWhenFinished()
        {
            var session = new Session(new TestCall());
            ControlOperations.Created created = Start(ATSDevices.CSDev, (int)TestKind.Call, new[] { 3, 4 }, session);

            Assert.IsType<TestCallControl>(created.Control);
            session.Control.State = (int)ControlState.CTS_Ready;
            WaitFor(() => session.Control.Calls.Contains("StartTest 3"));
            session.Control.State = (int)ControlState.CTS_Finished;
            WaitFor(() => session.Control.Disposed);
        }

        [Fact]
        public void OutputTriggerSwitchesEachOutputThenCloses()
        {
            var session = new Session(new Outputs());
            ControlOperations.Created created = Start(ATSDevices.TriggerDev, (int)OutputTrigger.Activate, new[] { 4, 5 }, session);

            Assert.IsType<OutputTriggerControl>(created.Control);
            session.Control.State = (int)ControlState.OC_Active;
            WaitFor(() => session.Control.Disposed);
            Assert.Equal(new[] { "Activate 4", "Activate 5" }, session.Control.Calls);
            lock (progress) Assert.Equal(100, progress.Last().Progress);
        }

        [Fact]
        public void SmsControlEnablesEachUser()
        {
            var session = new Session(new User());
            Start(ATSDevices.UserDev, (int)SmsAction.EnableAlarmControl, new[] { 2, 9 }, session);

            session.Control.State = (int)ControlState.UC_Active;
            WaitFor(() => session.Control.Disposed);
            Assert.Equal(new[] { "SetSmsControl 2 True", "SetSmsControl 9 True" }, session.Control.Calls);
        }

        /// <summary>
        /// Isolating devices of a type no other control serves: the device type is the class the
        /// panel control isolates them in.
        /// </summary>
        [Fact]
        public void DeviceOperationIsolatesEachDeviceOfItsType()
        {
            var session = new Session(new Device());
            // OperationKind.Isolate (0); DeviceOperation and OperationKind stand in BraleNix.CommandControl too.
            ControlOperations.Created created = Start(ATSDevices.DgpDev, 0, new[] { 6 }, session);

            Assert.Equal("DeviceOperation", created.Control.GetType().Name);
            Assert.Equal(new[] { "ControlDeviceUppercaseTargetSensor" }, session.Privileges);
            session.Control.State = (int)ControlState.DIC_Active;
            WaitFor(() => session.Control.Disposed);
            Assert.Equal(new[] { "Isolate 3 6" }, session.Control.Calls);
        }

        /// <summary>
        /// The startup device control opens its panel control by its (hidden) privilege and is ready
        /// once the panel is; switching the output the view's Activate names stops at the action's
        /// label, a text of the part's UI resources, whose resource file name is hidden
        /// (ManifestStringTable -1378809079).
        /// </summary>
        [Fact]
        public void StartupDeviceActivationStopsAtItsHiddenLabel()
        {
            var session = new Session(new Outputs());
            ControlOperations.Created created = Start(ATSDevices.OutputDev, (int)ControlMode.Start, new int[0], session);

            Assert.Equal(new[] { "#-1378811426" }, session.Privileges);
            session.Control.State = (int)ControlState.Out_Active;
            WaitFor(() => ShownMode((int)ActivationState.Ready));
            var stop = Assert.Throws<System.Resources.MissingManifestResourceException>(() => created.Actions(ServiceActions.Activate, new object[] { (short)4 }));
            Assert.Contains("#-1378809079", stop.Message);
            Assert.Empty(session.Control.Calls);
        }

        /// <summary>
        /// The camera range test adds the chosen cameras once the panel is ready and the view has
        /// activated it, in either order.
        /// </summary>
        [Fact]
        public void RangeTestAddsTheCamerasOnceReadyAndActivated()
        {
            typeof(CommandControlController).GetField("statusDevices", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(controller, new List<StatusDeviceData>());
            var session = new Session(new Range());
            ControlOperations.Created created = Start(ATSDevices.LRUDP, (int)CameraOperationMode.RangeTest, new[] { 9, 8 }, session);

            created.Actions(ServiceActions.Activate, new object[0]);
            session.Control.State = (int)ControlState.CompleteSuccess;
            WaitFor(() => session.Control.Calls.Length == 2);
            Assert.Equal(new[] { "AddCamera 8", "AddCamera 9" }, session.Control.Calls);
        }

        [Fact]
        public void PirCameraListsTheUnitsAndTheirCameras()
        {
            var session = new Session(new Camera());
            ControlOperations.Created created = Start(ATSDevices.Pir, (int)CameraOperationMode.Standard, new int[0], session);

            session.Control.State = (int)ControlState.PIC_Ready;
            WaitFor(() => ShownMode((int)PirCamCommand.Enabled));
            created.Actions((ServiceActions)PirCamCommand.GetPEPs, new object[0]);
            lock (views)
            {
                var units = views.Single(view => view.ViewAction == ControlViewAction.GetResult && view.ResultType == 3);
                Assert.Equal(new object[] { "#-1378811322", 3, "Hall", 8, "Door" }, (object[])units.ObjectValue);
            }
        }

        /// <summary>
        /// The router as the view joins it, the controller's views going to it and its operations back to the
        /// controller on the session, with the window the router keys under the device and command: its
        /// registration (RegisterHandlers) stops at another window's hidden image-list name
        /// (OperationProgressForm, ManifestStringTable -1378807925), so the window is entered as it enters it.
        /// </summary>
        private void Route(Session session, DeviceCommandKey key, IAsyncControlView window)
        {
            Set("runningControls", new Dictionary<KeyValuePair<int, int>, Action<ServiceActions, object[]>>());
            Set("failureLog", this);
            var router = new CommandRouter { OperationRequested = (sender, e) => controller.PerformOperation((ATSDevices)e.DeviceType, e.CommandId, e.DeviceList, session, (ServiceActions)e.ActionType, e.Args) };
            ((Dictionary<DeviceCommandKey, IAsyncControlView>)typeof(CommandRouter).GetField("handlers", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(router)).Add(key, window);
            controller.DeviceControlViewActionCallback = (sender, e) => { router.DispatchControlViewChange(this, null, e); lock (views) views.Add(e); };
        }

        /// <summary>
        /// The camera window (PirCamDlg), shown, with the camera control of the PIR camera's command 1 started
        /// and ready: the window asks for the boards and lists them with their cameras. Gives its lists.
        /// </summary>
        private Func<ListBox[]> OpenCameraWindow(Session session, PirCamDlg dialog)
        {
            Route(session, new DeviceCommandKey(ATSDevices.PIRCAM, 1), dialog);
            dialog.Show();
            controller.PerformOperation(ATSDevices.PIRCAM, 1, new int[0], session, ServiceActions.None, null);
            session.Control.State = (int)ControlState.PIC_Ready;
            Func<ListBox[]> lists = () => dialog.Controls.Cast<Control>().SelectMany(c => c.Controls.OfType<ListBox>()).ToArray();
            Pump(() => lists().Sum(list => list.Items.Count) >= 2);
            return lists;
        }

        private static void Pump(Func<bool> condition)
        {
            for (int i = 0; i < 100 && !condition(); i++)
            {
                Application.DoEvents();
                Thread.Sleep(50);
            }
        }

        /// <summary>
        /// A camera operation from the view (the PIR camera's command 1, PerformOperation) starts the camera
        /// control, whose views reach the window the router keys under that device and command (PirCamDlg): the
        /// window is set up on them, the control's ready mode makes it ask for the boards, which go back through
        /// PerformOperation to the control, are read from the panel's camera and listed in the window.
        /// </summary>
        [Fact]
        public void CameraOperationOpensThePirCameraWindowThroughTheRouter()
        {
            var session = new Session(new Camera());
            string[] listed;
            using (var dialog = new PirCamDlg(this, null))
            {
                listed = OpenCameraWindow(session, dialog)().SelectMany(list => list.Items.Cast<object>()).Select(item => item.ToString()).OrderBy(item => item).ToArray();
                dialog.Close();
            }

            Assert.Equal(new[] { "Door", "Hall" }, listed);
        }

        /// <summary>
        /// A camera's pictures (the window's Image button asks the control for the camera's directory, 8):
        /// each entry the control reports is listed in the window once, however often it comes; the entry
        /// chosen there is fetched (the Video button asks for the picture, 5), which reaches the camera.
        /// The fetch's progress window is modal: it is closed once the camera has the request.
        /// </summary>
        [Fact]
        public void APictureEntryFromTheControllerIsListedAndFetched()
        {
            var session = new Session(new Camera());
            using (var dialog = new PirCamDlg(this, null))
            {
                ListBox[] lists = OpenCameraWindow(session, dialog)();
                lists.First(list => list.Items.Cast<object>().Any(item => item.ToString() == "Door")).SelectedIndex = 0;
                for (int i = 0; i < 2; i++)
                {
                    controller.PerformOperation(ATSDevices.PIRCAM, 1, null, session, (ServiceActions)PirCamCommand.GetPictureList, new object[] { 3, 8 });
                }

                Pump(() => { lock (views) return views.Count(view => view.ViewAction == ControlViewAction.OperationComplete && view.OperationStep == 8) >= 2; });
                ListBox pictures = lists.Single(list => list.Items.OfType<PictureData>().Any());
                Assert.Equal(1, pictures.Items.Count);
                pictures.SelectedIndex = 0;

                var progress = new System.Windows.Forms.Timer { Interval = 50 };
                progress.Tick += (sender, e) =>
                {
                    var shown = typeof(PirCamDlg).GetField("activeDownloadProgressDlg", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(dialog) as Form;
                    if (shown != null && shown.Visible && session.Control.Calls.Contains("RequestPictureBegin 8 21"))
                    {
                        progress.Stop();
                        shown.Close();
                    }
                };
                progress.Start();
                dialog.Controls.Cast<Control>().SelectMany(c => c.Controls.Cast<Control>()).SelectMany(c => c.Controls.OfType<Button>()).Single(button => button.Text == "Video").PerformClick();
                Pump(() => !progress.Enabled);
                dialog.Close();
            }

            Assert.Contains("RequestPictureBegin 8 21", session.Control.Calls);
        }

        /// <summary>
        /// The engineer reset code the view's reset items ask for (001's RequestResetCode) is read from the panel
        /// through the session's engineer-reset control, which is closed again.
        /// </summary>
        [Fact]
        public void ResetCodeIsReadThroughTheEngineerResetControl()
        {
            var session = new Session(new EngineerReset());
            Set("panelConnection", session);

            Assert.Equal(4321, controller.GetResetCode());
            Assert.Equal(new[] { typeof(IControlEngineerReset) }, session.Opened);
            Assert.True(session.Control.Disposed);
        }

        /// <summary>
        /// The view's engineer reset (its reset items: the whole panel's command 5, with the reset code) runs on
        /// the session's engineer-reset control with that code, which is closed again.
        /// </summary>
        [Fact]
        public void EngineerResetReachesTheControlWithItsCode()
        {
            var session = new Session(new EngineerReset());

            controller.PerformOperation(CommandControlView.NoneDevice, 5, new int[0], session, ServiceActions.None, new object[] { 1234 });

            Assert.Equal(new[] { typeof(IControlEngineerReset) }, session.Opened);
            Assert.Equal(new[] { "DoReset 1234" }, session.Control.Calls);
            Assert.True(session.Control.Disposed);
        }

        /// <summary>
        /// A test call's result (the control's array of the panel's test state) reaches the window the router
        /// keys under the central-station device's command 1 (CallResultDialog), which shows the state. The
        /// window's images are read by hidden resource names (ManifestStringTable -1378785530…), so it is made
        /// without its constructor, with its message, picture and close button.
        /// </summary>
        [Fact]
        public void TestCallResultReachesTheCallResultDialog()
        {
            var dialog = (CallResultDialog)FormatterServices.GetUninitializedObject(typeof(CallResultDialog));
            var message = new Label();
            foreach (var part in new object[] { message, new PictureBox(), new Button() })
            {
                typeof(CallResultDialog).GetFields(BindingFlags.NonPublic | BindingFlags.Instance).Single(field => field.FieldType == part.GetType()).SetValue(dialog, part);
            }

            var session = new Session(new TestCall());
            Route(session, new DeviceCommandKey(ATSDevices.ECCSAPPLICATION, 1), dialog);
            controller.PerformOperation(ATSDevices.CSDev, (int)TestKind.Call, new[] { 3 }, session, ServiceActions.None, null);
            session.Control.State = (int)ControlState.CTS_Ready;
            WaitFor(() => session.Control.Calls.Contains("StartTest 3"));
            session.Control.State = (int)ControlState.CTS_Finished;

            WaitFor(() => message.Text == TestCallState.CallSuccess.ToString());
        }

        /// <summary>
        /// The controller's device list asks the entities definition (XmlBasicPropertyParser) for a status device's
        /// table and limit by the device type's name as the runtime prints it: an aliased type (the PIR camera, Pir
        /// and PIRCAM) is found under either name. The definition file is in no part: the parser is given the
        /// entry it would read, naming the camera by the name the runtime doesn't print.
        /// </summary>
        [Fact]
        public void AnAliasedDeviceTypesEntitiesAreFound()
        {
            var parser = (XmlBasicPropertyParser)FormatterServices.GetUninitializedObject(typeof(XmlBasicPropertyParser));
            string printed = Enum.GetName(typeof(ATSDevices), ATSDevices.Pir);
            typeof(XmlBasicPropertyParser).GetField("devicesData", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(parser, new[] { new ZalvaRel.Configuration.TDeviceData { DeviceName = printed == "Pir" ? "PIRCAM" : "Pir", TableName = "PirCams", MaxRecordsLimit = 4 } });

            parser.GetDeviceData(printed, out string table, out int limit);

            Assert.Equal("PirCams", table);
            Assert.Equal(4, limit);
        }

        /// <summary>
        /// The inverted walk test from the view resets the panel's test and ends; the view is then
        /// asked to show the test.
        /// </summary>
        [Fact]
        public void InvertedWalkTestResetsThePanelsTestAndShowsIt()
        {
            var session = new Session(new InvertedWalk());
            Start(ATSDevices.PanelDev, (int)InvertedWalkTestArgs.Reset, new int[0], session);

            session.Control.State = (int)ControlState.InvertedWalktest;
            WaitFor(() => session.Control.Disposed);
            Assert.Equal(new[] { "Reset" }, session.Control.Calls);
        }

        /// <summary>
        /// The diagnostic report's inverted walk test (CommandControlReporter) starts the report on
        /// the panel and collects its rows; its report file stops at the report's hidden root
        /// element name (ManifestStringTable -1378802469), which the error progress carries.
        /// </summary>
        [Fact]
        public void InvertedWalkTestReportStopsAtItsHiddenRootElement()
        {
            var control = new InvertedWalk();
            var test = new InvertedWalkTest(this, new Session(control), 7, InvertedWalkTestArgs.GetInvertedWalkTestReport, (sender, e) => { lock (progress) progress.Add(e); }, null, null);
            Assert.Null(((IFailureCarrier)test).GetException());

            control.State = (int)ControlState.InvertedWalkTestStarting;
            WaitFor(() => control.Calls.Contains("StartReport"));
            control.Report(5);
            control.State = (int)ControlState.InvertedWalkTestDone;
            WaitFor(() => { lock (progress) return progress.Any(p => p.Severity == UdPluginApi.UdLogSeverity.Error); });
            Assert.True(test.HasFinished());
            lock (progress) Assert.Contains("#-1378802469", progress.Last().Message);
        }
    }
}
