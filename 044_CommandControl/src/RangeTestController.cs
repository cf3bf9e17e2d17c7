/*
 * Runs a range test on a device by adding each camera id to it, while per-camera results from
 * OnTested are forwarded to the view. Testing starts only after the control has entered
 * CompleteSuccess and an Activate service action has arrived, in either order. The camera ids come
 * from the constructor or, when that list is empty, from the lookup. The integer testState
 * coordinates these steps by compare-exchange: 0 untested, 3 testing, 1 tested, 2 start requested,
 * and a Start action is accepted only after a successful test.
 */
using System;
using System.Threading;

using IXRIREL.CommandControl;
using IXRIREL.Utilities;

using UdPluginApi.Data;
using UdPluginApi.Events;
using UdPluginApi.Utilities;

internal sealed class RangeTestController : TypedControl<IControlRangeTest, CameraOperationMode, TestAction, ControlCommand>
{
    /// <summary>
    /// A sorted copy; an empty array means the ids are fetched from deviceInfoLookup.
    /// </summary>
    private readonly int[] cameraIds;
    private readonly IDeviceInfoLookup deviceInfoLookup;
    private int testState;
    /// <summary>
    /// This class only ever sets controlReady and activated to true, so once both hold, every later
    /// BeginTesting call goes on.
    /// </summary>
    private bool controlReady;
    private bool activated;

    internal RangeTestController(IUdFailureLog failureLog, IActiveSystemControl activeSystem, int deviceId, int[] cameraIds, EventHandler<EventUdDeviceLog?> deviceLog, EventHandler<EventUdDeviceControlViewChangedParameters?> viewChanged, IDeviceInfoLookup deviceInfoLookup)
        : base(failureLog, activeSystem, deviceId, CameraOperationMode.RangeTest, new int[0], viewChanged, deviceLog, null, ControlMode2.RangeTest)
    {
        this.cameraIds = (int[])cameraIds.Clone();
        Array.Sort(this.cameraIds);
        ATSDevice = ATSDevices.LRUDP;
        this.deviceInfoLookup = deviceInfoLookup;
    }

    #region Overrides

    /// <summary>
    /// Service actions other than Start and Activate are ignored.
    /// </summary>
    protected internal override void HandleServiceAction(ServiceActions someValue, params object[] args)
    {
        switch (someValue)
        {
            case ServiceActions.Start:
                OnStartRequested();
                break;

            case ServiceActions.Activate:
                activated = true;
                BeginTesting();
                break;
        }
    }

    protected internal override void OnStateEntered(ControlState controlState)
    {
        switch (controlState)
        {
            case ControlState.CompleteSuccess:
                controlReady = true;
                BeginTesting();
                break;

            case ControlState.Failure:
                SendModeView(TestAction.Idle);
                break;

            case ControlState.UserCanceled:
                OnUserCanceled();
                break;

            default:
                return;
        }
    }

    protected internal override void OnStateConfirmed(ControlState controlState)
    {
    }

    #endregion

    #region Delegates and Event Handlers

    private void OnStartRequested()
    {
        // Only the tested state 1 moves to 2; a repeated Start, or one that arrives before the
        // tests finish, returns here.
        if (Interlocked.CompareExchange(ref testState, 2, 1) != 1)
        {
            return;
        }

        SendModeView(TestAction.Ready);

        ZalvaRel.Utilities.FireAndForget(GetFailureLog(), ManifestStringTable.ResolveString(-1378802615), RunStart, null);
    }

    private void BeginTesting()
    {
        // Example: an Activate that arrives first sets activated but returns here; the later
        // CompleteSuccess sets controlReady and the test starts.
        if (!controlReady || !activated)
        {
            return;
        }

        ZalvaRel.Utilities.FireAndForget(GetFailureLog(), ManifestStringTable.ResolveString(-1378802631), RunTests, null);
    }

    private void OnUserCanceled()
    {
        // Closes the control, reports CompleteSuccess to the view and stops forwarding test
        // results.
        UnsafeClose();
        NotifyView( ControlViewAction.Control_CompleteSuccess );
        GetDevice().OnTested -= OnRangeTested;
    }

    #endregion

    #region Range Test

    private bool TestDiscoveredDevices()
    {
        var ranges = new int[0];

        try
        {
            // A false result from TryExecute, an exception or an empty id list each end the test
            // as failed.
            if (!TryExecute(() => ranges = deviceInfoLookup.GetCameraIds()))
            {
                return false;
            }
        }
        catch (Exception)
        {
            return false;
        }

        if (ranges.Length == 0)
        {
            return false;
        }

        // Orders by absolute value, so {-5, 2, -1} becomes {-1, 2, -5}.
        Array.Sort(ranges, static (left, right) => Math.Abs(left).CompareTo(Math.Abs(right)));

        return TestRanges(ranges);
    }

    private bool TestRanges(int[] ranges)
    {
        // Stops at the first camera that fails to be added; cameras added before it stay.
        foreach (int range in ranges)
        {
            var rangeValue = range;
            var rangeStatus = deviceInfoLookup.GetInfo(rangeValue);
            try
            {
                if (!TryExecute(() => GetDevice().AddCamera(rangeValue)))
                {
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

    #endregion

    #region Event Handlers

    private void OnRangeTested(IControlRangeTestStatus? status)
    {
        if (status is null)
        {
            return;
        }

        // Sends parameter view 2 with camera, status, Rssi and HdrQI in that order.
        SendParameterView(2, new object[] { status.Camera, status.Status, status.Rssi, status.HdrQI });
    }

    private void RunStart(object state)
    {
        NotifyView( ControlViewAction.Control_Active );

        // An exception from Start is swallowed, which leaves testState at 2 and sends neither
        // Started nor the default view action.
        try
        {
            if (TryExecute(() => GetDevice().Start()))
            {
                SendResultView(ControlCommand.Started);
                NotifyView( default(ControlViewAction) );
            }
        }
        catch
        {
            // ignore
        }
    }

    private void RunTests(object state)
    {
        // Only the untested state 0 claims the run, so overlapping or repeated calls skip it;
        // subscribing before adding cameras catches the result for the first one.
        if (Interlocked.CompareExchange(ref testState, 3, 0) == 0)
        {
            GetDevice().OnTested += OnRangeTested;

            if (cameraIds.Length > 0 ? TestRanges(cameraIds) : TestDiscoveredDevices())
            {
                Interlocked.Exchange(ref testState, 1);
                SendResultView(ControlCommand.Tested);
                SendModeView(TestAction.Ready);
            }
            else
            {
                GetDevice().OnTested -= OnRangeTested;
                // Unsubscribing and returning to 0 lets a later BeginTesting retry the whole test.
                Interlocked.Exchange(ref testState, 0);
            }
        }

        // If a start was requested (2), the state goes back to 1 and Tested and Ready are sent
        // again.
        if (Thread.VolatileRead(ref testState) == 2)
        {
            testState = 1;
            SendResultView(ControlCommand.Tested);
            SendModeView(TestAction.Ready);
        }
    }

    #endregion
}
