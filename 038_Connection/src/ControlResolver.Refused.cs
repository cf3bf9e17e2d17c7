// The handlers ControlResolver names for the control kinds that no family holds in any version
// (BraleNix's PanelStatusSync names the same missing set): each refuses its kind, as the resolver
// refuses a kind absent from its table.
using System;
using ZENBEZA.Utilities;

internal static class SetAreaHandlers
{
	internal static IPanelControl CreateFullSet(PanelDeviceCache cache, int[] indexes) => throw ControlRefusal.Of<IControlFullSetArea>();
	internal static IPanelControl CreatePartSet(PanelDeviceCache cache, int[] indexes) => throw ControlRefusal.Of<IControlPartSetArea>();
	internal static IPanelControl CreateSecondPartSet(PanelDeviceCache cache, int[] indexes) => throw ControlRefusal.Of<IControlSecondPartSetArea>();
}

internal static class WalkTestHandlers { internal static IPanelControl Create(PanelDeviceCache cache, int[] indexes) => throw ControlRefusal.Of<IControlWalkTest>(); }
internal static class UnsetAreaHandlers { internal static IPanelControl Create(PanelDeviceCache cache, int[] indexes) => throw ControlRefusal.Of<IControlUnsetArea>(); }
internal static class PendingEventHandlers { internal static IPanelControl Create(PanelDeviceCache cache, int[] indexes) => throw ControlRefusal.Of<IControlConfirmPendingEvents>(); }
internal static class ZoneHandlers { internal static IPanelControl Create(PanelDeviceCache cache, int[] indexes) => throw ControlRefusal.Of<IControlZone>(); }
internal static class DeviceHandlers { internal static IPanelControl Create(PanelDeviceCache cache, int[] indexes) => throw ControlRefusal.Of<IControlDevice>(); }
internal static class OutputTriggerHandlers { internal static IPanelControl Create(PanelDeviceCache cache, int[] indexes) => throw ControlRefusal.Of<IControlOutputTrigger>(); }
internal static class EngineerResetHandlers { internal static IPanelControl Create(PanelDeviceCache cache, int[] indexes) => throw ControlRefusal.Of<IControlEngineerReset>(); }
internal static class RemotePcHandlers { internal static IPanelControl Create(PanelDeviceCache cache, int[] indexes) => throw ControlRefusal.Of<IControlRemotePCConnection>(); }
internal static class OutputTestHandlers { internal static IPanelControl Create(PanelDeviceCache cache, int[] indexes) => throw ControlRefusal.Of<IControlOutputTest>(); }
internal static class LearnCardHandlers { internal static IPanelControl Create(PanelDeviceCache cache, int[] indexes) => throw ControlRefusal.Of<IControlLearnCard>(); }
internal static class TestCallHandlers { internal static IPanelControl Create(PanelDeviceCache cache, int[] indexes) => throw ControlRefusal.Of<IControlTestCall>(); }
internal static class SensorHandlers { internal static IPanelControl Create(PanelDeviceCache cache, int[] indexes) => throw ControlRefusal.Of<ISensorStateCheck>(); }
internal static class CameraHandlers { internal static IPanelControl Create(PanelDeviceCache cache, int[] indexes) => throw ControlRefusal.Of<IControlCamera>(); }
internal static class RangeTestHandlers { internal static IPanelControl Create(PanelDeviceCache cache, int[] indexes) => throw ControlRefusal.Of<IControlRangeTest>(); }
internal static class InvertedWalkTestHandlers { internal static IPanelControl Create(PanelDeviceCache cache, int[] indexes) => throw ControlRefusal.Of<IControlInvertedWalktest>(); }
internal static class WalkTestModeHandlers { internal static IPanelControl Create(PanelDeviceCache cache, int[] indexes) => throw ControlRefusal.Of<IControlWalkTestMode>(); }
internal static class DoorHandlers { internal static IPanelControl Create(PanelDeviceCache cache, int[] indexes) => throw ControlRefusal.Of<IControlDoor>(); }
internal static class SecureDataHandlers { internal static IPanelControl Create(PanelDeviceCache cache, int[] indexes) => throw ControlRefusal.Of<IControlSecureData>(); }
internal static class FirmwareHandlers { internal static IPanelControl Create(PanelDeviceCache cache, int[] indexes) => throw ControlRefusal.Of<IControlFirmwareUpgrade>(); }
internal static class CdcDoorHandlers { internal static IPanelControl Create(PanelDeviceCache cache, int[] indexes) => throw ControlRefusal.Of<IControlCDCDoor>(); }
internal static class ResetAreaHandlers { internal static IPanelControl Create(PanelDeviceCache cache, int[] indexes) => throw ControlRefusal.Of<IControlResetArea>(); }
internal static class CdcLiftHandlers { internal static IPanelControl Create(PanelDeviceCache cache, int[] indexes) => throw ControlRefusal.Of<IControlCDCLift>(); }
internal static class CdcFloorHandlers { internal static IPanelControl Create(PanelDeviceCache cache, int[] indexes) => throw ControlRefusal.Of<IControlCDCFloor>(); }

internal static class ControlRefusal
{
	internal static NotSupportedException Of<T>() where T : IPanelControl
	{
		return new NotSupportedException(typeof(T).Name + ": no family holds this panel control.");
	}
}
