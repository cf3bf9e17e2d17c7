/*
 * Runs a test call on one keypad sub-device and reports its progress to the view. Entering
 * StartToIdleTest starts the test. Entering or leaving the started and finished states refreshes
 * the view. Leaving IdleTestFinished, or a Close action, ends the control.
 */
using System;
using BraleNix.CommandControl;
using BraleNix.Utilities;
using UdPluginApi.Data;
using UdPluginApi.Events;
using UdPluginApi.Utilities;
using ZalvaRel;

internal sealed class TestCallControl : ControlViewBase<IControlTestCall, TestKind, TestState, TestResult>
{
	readonly int device;
	CSInfo csInfo; // In memory buffer
	TestCallState lastState = TestCallState.Undefined;

	internal TestCallControl(IUdFailureLog log, IActiveSystemControl control, int deviceId, int[] subDevices, EventHandler<EventUdDeviceLog> logHandler, EventHandler<EventUdDeviceControlViewChangedParameters> viewHandler)
		: base(log, control, deviceId, TestKind.Test, subDevices, viewHandler, logHandler, null, ControlFlags.NoFilters)
	{
		this.DeviceType = ATSDevices.Keypad;
		// subDevices must hold at least one id, and only the first is tested.
		this.device = subDevices[0];
	}


	#region implementation
	protected internal override sealed void ExecuteServiceAction(ServiceActions action, params object[] arguments)
	{
		switch (action)
		{
			case ServiceActions.Close:
				EndControl();
				break;
		}
	}

	protected internal override sealed void OnControlStateEnter(ControlState newState)
	{
		switch (newState)
		{
			case ControlState.StartToIdleTest:
				Control().StartTest(this.device);
				break;

			case ControlState.IdleTestStarted:
				Display(true);
				break;

			case ControlState.IdleTestFinished:
				Display(false);
				break;
		}
	}

	protected internal override sealed void OnControlStateExit(ControlState expectableState)
	{
		switch (expectableState )
		{
			case ControlState.IdleTestStarted:
				Display(true);
				break;

			case ControlState.IdleTestFinished:
				Display(false);
				EndControl();
				break;
		}
	}

	void Display(Boolean status)
	{
		// CSInfo is fetched again only when the test state has changed since the last refresh.
		// Otherwise the buffered copy is reused.
		var currentState = (TestCallState)Control().GetTestState();
		if (this.lastState != currentState)
		{
			// Get current control info
			this.csInfo = Control().GetCSInfo(this.device);
		}
		// Sends a fixed leading 0, the test state, the started flag and the CSInfo fields, with
		// the auth code appearing twice.
		RaiseRefresh(new object[] { (short)0, (int)currentState, status, this.csInfo.Receiver, this.csInfo.Line, this.csInfo.Account, this.csInfo.AuthCode, this.csInfo.AuthCode });
		this.lastState = currentState;
	}
	#endregion
}
