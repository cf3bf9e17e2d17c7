/*
 * Command control that starts a device test call for the first channel and reports the device's
 * test state to the view as states are entered and confirmed.
 */
using System;
using IXRIREL.Utilities;
using UdPluginApi.Events;
using UdPluginApi.Utilities;

internal sealed class TestCallControl : TypedControl<IControlTestCall, TestKind, TestPhase, TestOutcome>
{
    private readonly int enactor;

    internal TestCallControl(IUdFailureLog _failureLog, IActiveSystemControl device, int _cookie, int[] _items, EventHandler<EventUdDeviceLog> _deviceLog, EventHandler<EventUdDeviceControlViewChangedParameters> _viewChanged) : base(_failureLog, device, _cookie, TestKind.Call, _items, _viewChanged, _deviceLog, null, ControlMode2.Command)
    {
        ATSDevice = ATSDevices.ECCSAPPLICATION;
        // Requires at least one item; an empty array throws IndexOutOfRangeException here.
        enactor = _items[0];
    }

    protected internal override void HandleServiceAction(IXRIREL.CommandControl.ServiceActions action, params object[] argument)
    {
        if (action == IXRIREL.CommandControl.ServiceActions.Close)
        {
            UnsafeClose();
        }
    }

    /// <summary>
    /// Entering 1793 starts the test. Entering 1792 or 1794 reports the test state with the flag
    /// true or false.
    /// </summary>
    protected internal override void OnStateEntered(ControlState controlState)
    {
        switch ((int)controlState)
        {
            case 1793:
                GetDevice().StartTest(enactor);
                break;
            case 1792:
                ControlChanged(true);
                break;
            case 1794:
                ControlChanged(false);
                break;
        }
    }

    /// <summary>
    /// Confirming 1792 reports the state with true. Confirming 1794 reports it with false and then
    /// closes the control. Confirming 1793 does nothing.
    /// </summary>
    protected internal override void OnStateConfirmed(ControlState controlState)
    {
        switch ((int)controlState)
        {
            case 1792:
                ControlChanged(true);
                break;
            case 1794:
                ControlChanged(false);
                UnsafeClose();
                break;
            case 1793:
                break;
        }
    }

    /// <summary>
    /// Sends a three-item array: index 0 as a short, the device test state as an int, and the flag.
    /// </summary>
    private void ControlChanged(bool See)
    {
        TestCallState testState = (TestCallState)GetDevice().GetTestState();
        SendView(new object[3]
        {
            (short)0,
            (int)testState,
            See
        });
    }
}
