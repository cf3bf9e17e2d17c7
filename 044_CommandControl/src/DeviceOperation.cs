using System;
using UdPluginApi.Events;
using UdPluginApi.Utilities;
using IXRIREL.Utilities;

internal sealed class DeviceOperation :
	IteratedControl<IControlDevice,
		OperationKind>
{
	/// <summary>
	/// Fixed for the object's lifetime; every bound channel action targets this slot.
	/// </summary>
	private readonly short slotNumber;

	internal DeviceOperation(
		IUdFailureLog failureLog,
		IActiveSystemControl activeSystemControl,
		int deviceIdentifier,
		OperationKind deviceCommand,
		short slotNumber,
		int[] options,
		EventHandler<EventUdDeviceControlProgressChangedParameters>
		progressChangedHandler,
		EventHandler<EventUdDeviceLog> logHandler)
		: base(
			failureLog,
			activeSystemControl,
			deviceIdentifier,
			deviceCommand,
			options,
			progressChangedHandler,
			logHandler,
			ControlMode2.Instrument,
			ControlState.LoadControl
		)
	{
		this.slotNumber = slotNumber;
	}

	/// <summary>
	/// Returns null for kinds not listed, so callers must handle a missing operation name.
	/// </summary>
	protected internal override string GetLabel(OperationKind deviceCommand)
	{
		switch (deviceCommand)
		{
			case OperationKind.Isolate:
				return UiResources.ResourceText12();

			case OperationKind.Unisolate:
				return UiResources.ResourceText14();

			case OperationKind.BatteryTest:
				return UiResources.ResourceText13();

			case OperationKind.CancelBatteryTest:
				return UiResources.ResourceText11();

			default:
				return null;
		}
	}

	protected internal override string[] GetStatusKeys(OperationKind deviceCommand)
	{
		// The same single target resource name is used for every operation kind.
		return new string[] { Resources.ControlDeviceUppercaseTargetSensor };
	}

	/// <summary>
	/// ChannelAction stays unset for unlisted kinds, so no channel call is made for them.
	/// </summary>
	protected internal override void BindHandler(OperationKind deviceCommand)
	{
		switch (deviceCommand)
		{
			case OperationKind.Isolate:
				// The lambdas resolve the active system control on each call instead of capturing
				// it now, so they always use the current control.
				ChannelAction =
					(slot) => GetDevice().Isolate(slotNumber, slot);
				break;
			case OperationKind.Unisolate:
				ChannelAction =
					(slot) => GetDevice().UnIsolate(slotNumber, slot);
				break;
			case OperationKind.BatteryTest:
				ChannelAction =
					(slot) => GetDevice().StartBatteryTest(
						slotNumber,
						slot);
				break;
			case OperationKind.CancelBatteryTest:
				ChannelAction =
					(slot) => GetDevice().CancelBatteryTest(
						slotNumber,
						slot);
				break;
			default:
				break;
		}
	}
}
