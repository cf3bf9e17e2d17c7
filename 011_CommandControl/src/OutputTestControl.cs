/*
 * A command control for the output test device that maps service actions to running, stopping and
 * clearing the test, and gates test runs on activationState. It starts in OutputTestCommand.Ready
 * with no channels and no progress handler. The first OnControlState reports
 * ActivationMode.Enabled. After that, RunTest proceeds only while the state is 1; it reports
 * ActivationMode.None and hands the captured request to FireAndForget.
 */
using System;
using System.Threading;
using EvteTix.CommandControl;
using EvteTix.Utilities;
using UdPluginApi.Events;
using UdPluginApi.Utilities;
using Utilities = ZalvaRel.Utilities;

internal sealed partial class OutputTestControl : ControlCommandBase<IControlOutputTest, OutputTestCommand, ActivationMode, OutputTestCode>
{
	/// <summary>
	/// Holds 0 until the first OnControlState and 1 after it. RunTest replaces 1 with the numeric
	/// value of its mode, so later RunTest calls are dropped until the state is 1 again, unless
	/// that mode's value is itself 1.
	/// </summary>
	private int activationState;

	internal OutputTestControl(IUdFailureLog failureLog, IActiveSystemControl systemControl, int deviceId, int[] channels, EventHandler<EventUdDeviceLog> deviceLog, EventHandler<EventUdDeviceControlViewChangedParameters> viewChanged)
		: base(failureLog, systemControl, deviceId, OutputTestCommand.Ready, new int[0], viewChanged, deviceLog, null, ControlMode.Standard)
	{
		Device = ATSDevices.OutputTest;
	}

	protected internal override string[] GetArguments(OutputTestCommand state)
	{
		return new string[1] { StringResolver.GetString(1527018491) };
	}

	protected internal override void HandleServiceAction(ServiceActions action, params object[] parameters)
	{
		// Any action other than these three is ignored.
		switch (action)
		{
		case ServiceActions.Activate:
			// parameters[0] must be a boxed short. Any other boxed type, such as int, throws
			// InvalidCastException on unboxing.
			RunTest((short)parameters[0]);
			break;
		case ServiceActions.Deactivate:
			StopTest((short)parameters[0]);
			break;
		case ServiceActions.Close:
			((IErrorHolder)this).ClearError();
			break;
		}
	}

	protected internal override void OnControlState(ControlState state)
	{
		// The compare-and-swap makes only the first call, the one that finds 0, raise Enabled.
		// Later calls do nothing.
		if (Interlocked.CompareExchange(ref activationState, 1, 0) == 0)
		{
			RaiseValueEvent(ActivationMode.Enabled);
		}
	}

	protected internal override void OnControlStateFailed(ControlState state)
	{
	}

	private void RunTest(ActivationMode mode, short address, Predicate<short> callback, string text)
	{
		ActionClosure closure = new ActionClosure();
		closure.owner = this;
		closure.callback = callback;
		closure.address = address;
		closure.text = text;
		closure.state = mode;
		WaitCallback waitCallback = new WaitCallback(closure.Run);
		// The closure is built before this check, but Run is scheduled only when the state was
		// exactly 1.
		if (Interlocked.CompareExchange(ref activationState, (int)closure.state, 1) == 1)
		{
			RaiseValueEvent(ActivationMode.None);
			Utilities.FireAndForget(GetFailureLog(), StringResolver.GetString(1527018381), waitCallback, null);
		}
	}

	private sealed partial class ActionClosure
	{
		public OutputTestControl owner;

		public Predicate<short> callback;

		public short address;

		public string text;

		public ActivationMode state;
	}

	private sealed class PendingActionState
	{
		public bool completed;

		public ActionClosure pending;
	}
}
