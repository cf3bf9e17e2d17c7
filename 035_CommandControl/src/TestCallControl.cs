/*
 * Runs a hardware test call for the first system in systemIds and reports its progress to the
 * view. Start begins the test, Ready and Suspend send the current test state and connection data,
 * and a failed Suspend or a Close action completes the operation.
 */
using System;
using System.Windows.Forms;
using ZENBEZA.CommandControl;
using ZENBEZA.Utilities;

internal sealed class TestCallControl :
    GenericControlBase<IControlTestCall, ControlKind2, ControlCommand, ControlOptions>
{
    /// <summary>
    /// Taken from systemIds[0], so the array needs at least one entry.
    /// </summary>
    private readonly int systemId;
    private CSInfo csInfo;
    /// <summary>
    /// Last state sent; OnReady compares against it to decide whether to fetch CS info again.
    /// </summary>
    private TestCallState testCallState = TestCallState.None;

    internal TestCallControl(UdPluginApi.Utilities.IUdFailureLog log, IActiveSystemControl activeSystemControl, int deviceId,
                             int[] systemIds, EventHandler<UdPluginApi.Events.EventUdDeviceLog> onEventDeviceLog,
                             EventHandler<UdPluginApi.Events.EventUdDeviceControlViewChangedParameters> onDeviceControlViewChanged) :
        base(log,
             activeSystemControl,
             deviceId,
             ControlKind2.TestCallHardware,
             systemIds,
             onDeviceControlViewChanged,
             onEventDeviceLog,
             null,
             ControlMode.Immediate)
    {
        Device = ZENBEZADevices.TestCall;
        systemId = systemIds[0];
    }

    protected internal override void HandleServiceAction(ServiceActions serviceAction, params object[] args)
    {
        if (serviceAction == ServiceActions.Close)
        {
            CompleteOperation();
        }
    }

    protected internal override void OnControlState(ControlState controlState)
    {
        switch (controlState)
        {
            case ControlState.Start:
                GetControl().StartTest(systemId);
                break;
            case ControlState.Ready:
                OnReady(true);
                break;
            case ControlState.Suspend:
                OnReady(false);
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// A failed Ready is reported like a successful one; a failed Suspend also ends the operation.
    /// </summary>
    protected internal override void OnControlStateFailed(ControlState controlState)
    {
        switch (controlState)
        {
            case ControlState.Ready:
                OnReady(true);
                break;
            case ControlState.Suspend:
                OnReady(false);
                CompleteOperation();
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// CS info is fetched again only when the state differs from the last one sent; otherwise the
    /// cached info is reused. The update holds 0, the state, the start flag, receiver, line,
    /// account, and AuthCode in both of the last two positions.
    /// </summary>
    private void OnReady(bool start)
    {
        TestCallState currentTestCallState = (TestCallState) GetControl().GetTestState();

        if (testCallState != currentTestCallState)
        {
            csInfo = GetControl().GetCSInfo(systemId);
        }

        SendViewUpdate((short) 0, (int) currentTestCallState, start, csInfo.Receiver, csInfo.Line, csInfo.Account, csInfo.AuthCode, csInfo.AuthCode);

        testCallState = currentTestCallState;
    }
}
