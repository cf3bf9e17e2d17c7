/*
 * Maps each requested control interface type to a factory delegate and builds the control for a
 * caller-chosen type parameter. The table is filled once per resolver in the constructor.
 * CreateControl2 looks up typeof(T), passes the connection cache and int array straight through to
 * the factory, and casts the result back to T.
 */
using System;
using System.Collections.Generic;

using ZENBEZA.Utilities;

internal sealed class ControlResolver : IControlFactory
{
	public ControlResolver()
	{
		// Lookup is by exact type, so an interface that derives from a listed one is not found.
		// IControlSecureData and IControlConfigureSecureData share one factory, so the object it
		// returns must implement both for the cast in CreateControl2 to succeed.
		factories = new System.Collections.Generic.Dictionary<Type, ControlFactory>()
		{
			[typeof(IControlFullSetArea)] = SetAreaHandlers.CreateFullSet,
			[typeof(IControlPartSetArea)] = SetAreaHandlers.CreatePartSet,
			[typeof(IControlSecondPartSetArea)] = SetAreaHandlers.CreateSecondPartSet,
			[typeof(IControlWalkTest)] = WalkTestHandlers.Create,
			[typeof(IControlUnsetArea)] = UnsetAreaHandlers.Create,
			[typeof(IControlConfirmPendingEvents)] = PendingEventHandlers.Create,
			[typeof(IControlZone)] = ZoneHandlers.Create,
			[typeof(IControlDevice)] = DeviceHandlers.Create,
			[typeof(IControlOutputTrigger)] = OutputTriggerHandlers.Create,
			[typeof(IControlEngineerReset)] = EngineerResetHandlers.Create,
			[typeof(IControlChangeDateTime)] = DateTimeHandlers.Create,
			[typeof(IControlRemotePCConnection)] = RemotePcHandlers.Create,
			[typeof(IControlOutputTest)] = OutputTestHandlers.Create,
			[typeof(IControlUser)] = UserControlProxy.Create,
			[typeof(IControlLearnCard)] = LearnCardHandlers.Create,
			[typeof(IControlTestCall)] = TestCallHandlers.Create,
			[typeof(IUserInfo)] = UserInfoAdapter.Create,
			[typeof(IMonitorControl)] = MonitorHandlers.Create,
			[typeof(ISensorStateCheck)] = SensorHandlers.Create,
			[typeof(IDiagnostics)] = DiagnosticsHandlers.Create,
			[typeof(IControlCamera)] = CameraHandlers.Create,
			[typeof(IControlRangeTest)] = RangeTestHandlers.Create,
			[typeof(IControlInvertedWalktest)] = InvertedWalkTestHandlers.Create,
			[typeof(IControlWalkTestMode)] = WalkTestModeHandlers.Create,
			[typeof(IControlDoor)] = DoorHandlers.Create,
			[typeof(IControlSecureData)] = SecureDataHandlers.Create,
			[typeof(IControlConfigureSecureData)] = SecureDataHandlers.Create,
			[typeof(IControlFirmwareUpgrade)] = FirmwareHandlers.Create,
			[typeof(IControlCDCDoor)] = CdcDoorHandlers.Create,
			[typeof(IControlCDC)] = DgpCdcControlAdapter.Create,
			[typeof(IControlResetArea)] = ResetAreaHandlers.Create,
			[typeof(IControlCDCLift)] = CdcLiftHandlers.Create,
			[typeof(IControlCDCFloor)] = CdcFloorHandlers.Create,
		};
	}

	private readonly System.Collections.Generic.IDictionary<Type, ControlFactory> factories;

	T IControlFactory.CreateControl2<T>(PanelDeviceCache connection, int[] disposale)
	{
		if (!this.factories.TryGetValue(typeof(T), out var factory))
		{
			// Any T not registered in the table fails here rather than returning null.
			throw new NotSupportedException();
		}

		var @interface = (factory(connection, disposale));
		// Going through object lets the conversion compile for an unconstrained T; if the
		// factory's result does not implement T, this throws InvalidCastException.
		return (T)(object)@interface;
	}
}
