using System;
using System.Threading;
using UdPluginApi;
using UdPluginApi.Data;
using UdPluginApi.Events;
using UdPluginApi.Utilities;
using ZalvaRel;
using ZENBEZA.Utilities;
using ZENBEZA.CommandControl;

/// <summary>
/// Radio range test. runState is 0 before preparation, 3 while preparing, 1 when prepared, and 2 while
/// a run has been started.
/// </summary>
internal sealed class RangeTestControl : GenericControlBase<IControlRangeTest, ControlKind, TestMode, TestState>
{
    private readonly int[] cameraIds;

    private readonly IDeviceInfoProvider deviceInfoProvider;

    private int runState;

    private bool testAvailable;

    private bool activated;

    internal RangeTestControl(IUdFailureLog failureLog, IActiveSystemControl systemControl, int id, int[] cameraIds, EventHandler<EventUdDeviceLog> logHandler, EventHandler<EventUdDeviceControlViewChangedParameters> viewChangedHandler, IDeviceInfoProvider deviceInfoProvider) :
        base(failureLog, systemControl, id, ControlKind.RangeTest, new int[0], viewChangedHandler, logHandler, null, ControlMode.Test)
    {
        // A sorted copy, so later changes to the caller's array have no effect.
        this.cameraIds = (int[])cameraIds.Clone();
        Array.Sort<int>(this.cameraIds);
        Device = ZENBEZADevices.PowerpackLink;
        this.deviceInfoProvider = deviceInfoProvider;
    }

    protected internal override void HandleServiceAction(ServiceActions action, params object[] args)
    {
        if (action != ServiceActions.Start)
        {
            if (action == ServiceActions.Activate)
            {
                // Preparation needs both activation and the Ready state, which can arrive in
                // either order, so each one calls TryPrepare.
                this.activated = true;
                this.TryPrepare();
                return;
            }
        }
        else
        {
            this.StartTest();
        }
    }

    protected internal override void OnControlState(ControlState state)
    {
        switch (state)
        {
            case ControlState.RangeTestReady:
                this.testAvailable = true;
                this.TryPrepare();
                return;
            case ControlState.RangeTestIdle:
                this.SendViewAction(TestMode.Off);
                return;
            case ControlState.RangeTestClosed:
                this.StopTest();
                return;
            default:
                return;
        }
    }

    protected internal override void OnControlStateFailed(ControlState state)
    {
        switch (state)
        {
            case ControlState.RangeTestReady:
                return;
            case ControlState.RangeTestIdle:
                return;
            case ControlState.RangeTestClosed:
                return;
            default:
                return;
        }
    }

    private void StartTest()
    {
        // Starts only from the prepared state, which prevents a double start. Start is ignored
        // before preparation finishes.
        if (Interlocked.CompareExchange(ref this.runState, 2, 1) == 1)
        {
            this.SendViewAction(TestMode.On);
            ZalvaRel.Utilities.FireAndForget(this.GetFailureLog(), ResourceDecoder.GetString(1698626836), new WaitCallback(this.RunTest), null);
        }
    }

    private void TryPrepare()
    {
        if (this.testAvailable && this.activated)
        {
            ZalvaRel.Utilities.FireAndForget(this.GetFailureLog(), ResourceDecoder.GetString(1698626916), new WaitCallback(this.PrepareTestRun), null);
        }
    }

    private void StopTest()
    {
        // Removes the OnTested handler added in PrepareTestRun, while the control is still attached.
        this.GetControl().OnTested -= new Action<IControlRangeTestStatus>(this.OnTested);
        this.StartRetry();
        this.ReportViewChange(ControlViewAction.Close);
    }

    private bool SetupAllCameras()
    {
        int[] foundCameraIds = new int[0];
        try
        {
            if (!this.RunGuarded(new Action(() => { foundCameraIds = this.GetControl().GetCameras(); })))
            {
                return false;
            }
        }
        catch (Exception)
        {
            return false;
        }
        // No cameras found counts as a failed setup, so Ready is not sent.
        if (foundCameraIds.Length == 0)
        {
            return false;
        }
        Array.Sort<int>(foundCameraIds, (left, right) => left.CompareTo(right));
        return this.SetupCameras(foundCameraIds);
    }

    private bool SetupCameras(int[] ids)
    {
        for (int index = 0; index < ids.Length; index++)
        {
            int cameraId = ids[index];
            IDeviceInfo deviceInfo = this.deviceInfoProvider.GetDeviceInfo(cameraId);
            try
            {
                if (!this.RunGuarded(new Action(() => this.GetControl().AddCamera(deviceInfo.GetDeviceId()))))
                {
                    // Stops at the first camera that fails, so cameras already started stay
                    // started.
                    return false;
                }
            }
            catch (Exception)
            {
                return false;
            }
        }
        return true;
    }

    private void OnTested(IControlRangeTestStatus status)
    {
        // Null statuses are skipped.
        if (status == null)
        {
            return;
        }
        this.SendViewUpdate(2, new object[]
        {
            status.Camera,
            status.Status,
            status.Rssi,
            status.HdrQI
        });
    }

    private void RunTest(object state)
    {
        this.ReportViewChange(ControlViewAction.Busy);
        if (this.RunGuarded(new Action(this.StartControl)))
        {
            this.SendViewCode(TestState.Running);
            this.ReportViewChange(ControlViewAction.None);
        }
    }

    private void StartControl()
    {
        this.GetControl().Start();
    }

    private void PrepareTestRun(object state)
    {
        // Subscribes and sets up the cameras only until a preparation succeeds.
        if (Interlocked.CompareExchange(ref this.runState, 3, 0) == 0)
        {
            this.GetControl().OnTested += new Action<IControlRangeTestStatus>(this.OnTested);
            // An empty id list means every camera the device provider reports.
            if (this.cameraIds.Length != 0 ? this.SetupCameras(this.cameraIds) : this.SetupAllCameras())
            {
                Interlocked.Exchange(ref this.runState, 1);
                this.SendViewCode(TestState.Ready);
                this.SendViewAction(TestMode.On);
            }
            else
            {
                this.GetControl().OnTested -= new Action<IControlRangeTestStatus>(this.OnTested);
                Interlocked.Exchange(ref this.runState, 0);
            }
        }
        // If a run was started, preparing again puts the state back to prepared so the test can be
        // started again.
        if (Thread.VolatileRead(ref this.runState) == 2)
        {
            this.runState = 1;
            this.SendViewCode(TestState.Ready);
            this.SendViewAction(TestMode.On);
        }
    }
}
