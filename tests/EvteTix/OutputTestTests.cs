using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Threading;
using EvteTix.CommandControl;
using EvteTix.CommandControl.PirCam;
using EvteTix.Utilities;
using EvteTix.Utilities.common;
using UdPluginApi.Controls;
using UdPluginApi.Data;
using UdPluginApi.Events;
using UdPluginApi.Utilities;
using Xunit;

namespace Tests.EvteTix
{
    /// <summary>
    /// 011's device controls: the output test (OutputTestControl on ControlCommandBase and the
    /// control base joined from ZENBEZA 035) and the PIR camera's picture deletion (PirCamController
    /// joined from IXRIREL 044, with DeletePebPicturesOperation), through the controller's
    /// PerformOperation. The panel side is EvteTix's connection (014), which has no output test or
    /// camera control, and, for the controls' own rules, a panel that grants them.
    /// </summary>
    [Collection("EvteTix panel link")]
    public sealed class OutputTestTests : IUdFailureLog
    {
        bool IUdFailureLog.LogOn => false;
        void IUdFailureLog.Write(string message) { }

        /// <summary>
        /// A panel that grants the controls it is asked for and records what they do; its camera
        /// holds one board (1, Hall) with one camera (10, Door cam), whose directory lists picture 21
        /// (900 bytes); a picture asked for is never sent.
        /// </summary>
        internal sealed class GrantingPanel : IActiveSystemControl, IControlOutputTest, IControlCamera, IControlEngineerReset
        {
            internal readonly List<string> Calls = new List<string>();
            internal bool Accept = true;
            public bool IsActive => true;
            public T BeginControl<T>(string[] commands) where T : IPanelControl { Calls.Add("begin " + typeof(T).Name); return (T)(object)this; }
            public T BeginControl<T>(int[] onOff) where T : IPanelControl { Calls.Add("begin " + typeof(T).Name); return (T)(object)this; }
            public bool Activate(short outputId) { Calls.Add("on " + outputId); return Accept; }
            public bool Deactivate(short outputId) { Calls.Add("off " + outputId); return Accept; }
            public event Action ConnectionLost { add { } remove { } }
            public ControlState Status() => ControlState.Created;
            public BitArray GetValidObjects(ATSDevices deviceType) => null;
            public string GetObjectName(ATSDevices deviceType, int index) => null;
            public void Dispose() { Calls.Add("released"); }
            public event PictureChunkDelegate OnPictureChunk { add { } remove { } }
            public event DirectoryChunkDelegate OnDirectoryChunk;
            public event SessionCompletedDelegate OnSessionCompleted;
            public event PebMemoryStatusDelegate OnPebMemoryStatus { add { } remove { } }
            public event PebDeletionProgressDelegate OnDeletionProgress;
            public event LogEventDelegate OnLogEvent { add { } remove { } }
            public int RequestPictureBegin(int cameraId, int pictureId, DateTime dateTime) { Calls.Add("picture " + cameraId + " " + pictureId); return 7; }
            public int RequestDirectoryBegin(int camerId) => 0;
            public bool CancelOperation(int sessionId) => false;
            public int TakePictureBegin(int camerId) => 0;
            public void OperationStart(int sessionId) { Calls.Add("start " + sessionId); if (sessionId == 7) return; OnDirectoryChunk?.Invoke(sessionId, 21, 900, new DateTime(2026, 1, 5), 10, 0, 0); OnDeletionProgress?.Invoke(sessionId, 0, 40); OnDeletionProgress?.Invoke(sessionId + 1, 0, 90); OnSessionCompleted?.Invoke(sessionId, 0); }
            public int DeleteAllPEBPicturesBegin(int PEBId) { Calls.Add("delete " + PEBId); return 5; }
            public int GetMemoryStatusBegin(int PEBid) => 0;
            public PEBData[] GetPebs() { Calls.Add("boards"); return new[] { new PEBData(1, "Hall") }; }
            public CameraData[] GetCameras(int PEBId) { Calls.Add("cameras " + PEBId); return new[] { new CameraData(10, "Door cam") }; }
            public void RequestStatus(int outputType, int[] outputAddresses) { }
            public void StartCommandAndControl(IPanelStatusObserver observer) { }
            public void StopCommandAndControl() { }
            public IDictionary<string, bool> UpdateDeviceStatus(int outputType, int outputAddress) => null;
            public IList<IDictionary<string, bool>> UpdateDeviceStatuses(KeyValuePair<int, int>[] outputs) => null;
            public DateTime GetPanelDateTime() => DateTime.Now;
            public int GetResetCode() { Calls.Add("code"); return 4711; }
            public void DoReset(int engineerResetCode) { Calls.Add("reset " + engineerResetCode); }
            public bool GetResetResult() { Calls.Add("result"); return true; }
        }

        private static void WaitFor(Func<bool> condition)
        {
            for (int i = 0; i < 100 && !condition(); i++)
                Thread.Sleep(50);
            Assert.True(condition());
        }

        /// <summary>
        /// The controller behind its constructor's stop (the panel's control definition, Versions.xml),
        /// with what the constructor sets and the view's handler of the controls' view changes.
        /// </summary>
        internal static CommandControlController Controller(IUdFailureLog log, IActiveSystemControl panel, EventHandler<EventUdDeviceControlViewChangedParameters> view)
        {
            var controller = (CommandControlController)FormatterServices.GetUninitializedObject(typeof(CommandControlController));
            foreach (var field in new Dictionary<string, object> { ["failureLog"] = log, ["panelConnection"] = panel, ["deviceIdentifier"] = 7, ["runningControls"] = Activator.CreateInstance(typeof(CommandControlController).GetField("runningControls", BindingFlags.Instance | BindingFlags.NonPublic).FieldType) })
                typeof(CommandControlController).GetField(field.Key, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(controller, field.Value);
            controller.DeviceControlViewActionCallback = view;
            return controller;
        }

        /// <summary>
        /// The view's start begins the output test on the panel, which shows the outputs enabled
        /// once the panel's control reports its state; activating an output runs the
        /// panel's command on a worker and shows the output as activated; closing releases the
        /// panel's control.
        /// </summary>
        [Fact]
        public void OutputTestActivatesTheOutputAndShowsItsMode()
        {
            var panel = new GrantingPanel();
            var shown = new List<object>();
            CommandControlController controller = Controller(this, panel, (s, e) => { lock (shown) shown.Add(e.ObjectValue?.FirstOrDefault()); });
            controller.PerformOperation(ATSDevices.OutputTest, 1, new int[0], panel, ServiceActions.None, null);
            WaitFor(() => { lock (shown) return shown.Contains((int)ActivationMode.Enabled); });

            controller.PerformOperation(ATSDevices.OutputTest, 1, new int[0], panel, ServiceActions.Activate, new object[] { (short)3 });
            WaitFor(() => { lock (shown) return shown.Contains((int)ActivationMode.Activate); });
            controller.PerformOperation(ATSDevices.OutputTest, 1, new int[0], panel, ServiceActions.Close, null);

            Assert.Equal(new[] { "begin IControlOutputTest", "on 3", "released" }, panel.Calls);
            lock (shown)
                Assert.Equal(new object[] { null, (int)ActivationMode.None, (int)ActivationMode.Activate }, shown.Where(value => !(value is int) || (int)value != (int)ActivationMode.Enabled).ToArray());
        }

        /// <summary>
        /// An output the panel won't switch goes back to enabled, not activated.
        /// </summary>
        [Fact]
        public void OutputTestThePanelRefusesShowsTheOutputEnabledAgain()
        {
            var panel = new GrantingPanel { Accept = false };
            var shown = new List<object>();
            CommandControlController controller = Controller(this, panel, (s, e) => { lock (shown) shown.Add(e.ObjectValue?.FirstOrDefault()); });
            controller.PerformOperation(ATSDevices.OutputTest, 1, new int[0], panel, ServiceActions.None, null);
            WaitFor(() => { lock (shown) return shown.Contains((int)ActivationMode.Enabled); });

            controller.PerformOperation(ATSDevices.OutputTest, 1, new int[0], panel, ServiceActions.Deactivate, new object[] { (short)2 });
            WaitFor(() => { lock (shown) return shown.Count(value => value is int && (int)value == (int)ActivationMode.Enabled) >= 2; });
            controller.PerformOperation(ATSDevices.OutputTest, 1, new int[0], panel, ServiceActions.Close, null);

            Assert.Contains("off 2", panel.Calls);
            lock (shown)
                Assert.DoesNotContain((int)ActivationMode.Deactivate, shown);
        }

        /// <summary>
        /// The camera window's request to clear a board's pictures (16) starts the deletion on the
        /// panel's camera and passes on its progress for that session only (17), then its end
        /// (18), under the key the router opens the window for (PIRCam, 1).
        /// </summary>
        [Fact]
        public void ClearingABoardsPicturesReportsProgressAndDoneToTheCameraWindow()
        {
            var panel = new GrantingPanel();
            var shown = new List<EventUdDeviceControlViewChangedParameters>();
            CommandControlController controller = Controller(this, panel, (s, e) => { lock (shown) shown.Add(e); });

            controller.PerformOperation(ATSDevices.PIRCam, 1, new int[0], panel, (ServiceActions)PirCamCommand.ClearPebMemory, new object[] { 2 });
            WaitFor(() => { lock (shown) return shown.Any(e => e.OperationStep == (int)PirCamCommand.ClearPebMemoryComplete); });
            controller.PerformOperation(ATSDevices.PIRCam, 1, new int[0], panel, ServiceActions.Close, null);

            lock (shown)
                Assert.Equal(new[] { "PIRCam 1 17 40", "PIRCam 1 18 0" }, shown.Where(e => e.ViewAction == ControlViewAction.TwoStepOperation).Select(e => string.Join(" ", (ATSDevices)e.DeviceType, e.CommandIdentifier, e.OperationStep, e.ObjectValue.Single())));
            Assert.Equal(new[] { "begin IControlCamera", "delete 2", "start 5", "released" }, panel.Calls);
        }

        /// <summary>
        /// The view's engineer reset runs on the session's engineer-reset control: the code the
        /// view shows is the control's, the code then entered is the reset done on it (its result
        /// read); powering down without waiting resets with the control's own code. EvteTix's own
        /// session refuses the control: the refusal is the code's result.
        /// </summary>
        [Fact]
        public void ResetCodeAndPowerDownRunOnTheEngineerResetControl()
        {
            var panel = new GrantingPanel();
            CommandControlController controller = Controller(this, panel, null);

            Assert.Equal(4711, controller.GetResetCode());
            controller.PerformOperation(CommandControlView.NoneDevice, 5, new int[0], panel, ServiceActions.None, new object[] { 1234 });
            controller.PerformOperation(ATSDevices.General, 4, new int[0], panel, ServiceActions.None, new object[0]);

            Assert.Equal(new[] { "begin IControlEngineerReset", "code", "reset 1234", "result", "released", "begin IControlEngineerReset", "code", "reset 4711", "released" }, panel.Calls);
            using (var link = new PanelLink(driver => driver))
            {
                IActiveSystemControl control = link.Connection;
                control.StartCommandAndControl(new CommandControlObserver());
                Assert.Equal("IControlEngineerReset", Assert.Throws<NotSupportedException>(() => Controller(this, control, null).GetResetCode()).Message);
            }
        }

        /// <summary>
        /// On EvteTix's own connection neither control exists panel-side: the output test's begin
        /// names the hidden status line (StringResolver 1527018491), which matches no device, and the
        /// camera control is refused; each refusal reaches the caller.
        /// </summary>
        [Fact]
        public void OnTheEvteTixConnectionOutputTestAndCameraStopAtThePanel()
        {
            using (var link = new PanelLink(driver => driver))
            {
                IActiveSystemControl control = link.Connection;
                control.StartCommandAndControl(new CommandControlObserver());
                CommandControlController controller = Controller(this, control, null);

                Assert.IsType<UnauthorizedAccessException>(Record.Exception(() => controller.PerformOperation(ATSDevices.OutputTest, 1, new int[0], control, ServiceActions.None, null)));
                Assert.Equal("IControlCamera", Assert.IsType<NotSupportedException>(Record.Exception(() => controller.PerformOperation(ATSDevices.PIRCam, 1, new int[0], control, ServiceActions.None, null))).Message);
            }
        }

        private sealed class CommandControlObserver : IPanelStatusObserver
        {
            public void UpdateDeviceFlags(int deviceType, int deviceIndex, IDictionary<string, bool> deviceFlags) { }
            public void UpdateAlarms(PanelStatusEvent[] alarms) { }
            public void UpdateTime(TimeSpan timeSpan, int startMonth, int startWeek, int endMonth, int endWeek, int utc) { }
            public bool LogEvent(DateTime timeStamp, int uniqueId, int type, int eventId, int eventSource, int sourceId, string eventText, int? area, long? details) => true;
            public void Cancelled(Exception reason) { }
            public void Warn(Exception warning) { }
            public void Restarted() { }
        }
    }
}
