// The factories PanelStatusSync's control table names for the panel control kinds that no family
// holds in any version (README "Stand-ins"/"Hidden strings": the refused kinds): each refuses its kind.
// The kinds a family holds are built: the learn card, date-time and CDC controls (006's own) and the
// user control (UserControlProxy, joined from ZENBEZA 038).
using System;
using BraleNix.Utilities;
using UdPluginApi.Controls;

internal static class PanelControlRefusal
{
    internal static IPanelControl Refuse(Type kind)
    {
        throw new NotSupportedException(kind.Name);
    }
}

internal static class AreaSetControls
{
    internal static IPanelControl CreateFullSet(PanelStatusSync sync, int[] ids) => PanelControlRefusal.Refuse(typeof(IControlFullSetArea));
    internal static IPanelControl CreatePartSet(PanelStatusSync sync, int[] ids) => PanelControlRefusal.Refuse(typeof(IControlPartSetArea));
    internal static IPanelControl CreateSecondPartSet(PanelStatusSync sync, int[] ids) => PanelControlRefusal.Refuse(typeof(IControlSecondPartSetArea));
}

internal static class WalkTestControls { internal static IPanelControl Create(PanelStatusSync sync, int[] ids) => PanelControlRefusal.Refuse(typeof(IControlWalkTest)); }
internal static class UnsetAreaControls { internal static IPanelControl Create(PanelStatusSync sync, int[] ids) => PanelControlRefusal.Refuse(typeof(IControlUnsetArea)); }
internal static class PendingEventsControls { internal static IPanelControl Create(PanelStatusSync sync, int[] ids) => PanelControlRefusal.Refuse(typeof(IControlConfirmPendingEvents)); }
internal static class ZoneControls { internal static IPanelControl Create(PanelStatusSync sync, int[] ids) => PanelControlRefusal.Refuse(typeof(IControlZone)); }
internal static class DeviceControls { internal static IPanelControl Create(PanelStatusSync sync, int[] ids) => PanelControlRefusal.Refuse(typeof(IControlDevice)); }
internal static class OutputTriggerControls { internal static IPanelControl Create(PanelStatusSync sync, int[] ids) => PanelControlRefusal.Refuse(typeof(IControlOutputTrigger)); }
internal static class EngineerResetControls { internal static IPanelControl Create(PanelStatusSync sync, int[] ids) => PanelControlRefusal.Refuse(typeof(IControlEngineerReset)); }
internal static class RemotePcControls { internal static IPanelControl Create(PanelStatusSync sync, int[] ids) => PanelControlRefusal.Refuse(typeof(IControlRemotePCConnection)); }
internal static class OutputTestControls { internal static IPanelControl Create(PanelStatusSync sync, int[] ids) => PanelControlRefusal.Refuse(typeof(IControlOutputTest)); }
internal static class UserControls { internal static IPanelControl Create(PanelStatusSync sync, int[] ids) => UserControlProxy.Create(sync, ids); }
internal static class TestCallControls { internal static IPanelControl Create(PanelStatusSync sync, int[] ids) => PanelControlRefusal.Refuse(typeof(IControlTestCall)); }
internal static class UserInfoProvider { internal static IPanelControl Create(PanelStatusSync sync, int[] ids) => PanelControlRefusal.Refuse(typeof(IUserInfo)); }
internal static class MonitorControls { internal static IPanelControl Create(PanelStatusSync sync, int[] ids) => PanelControlRefusal.Refuse(typeof(IMonitorControl)); }
internal static class SensorCheckControls { internal static IPanelControl Create(PanelStatusSync sync, int[] ids) => PanelControlRefusal.Refuse(typeof(ISensorStateCheck)); }
internal static class DiagnosticsControls { internal static IPanelControl Create(PanelStatusSync sync, int[] ids) => PanelControlRefusal.Refuse(typeof(IDiagnostics)); }
internal static class CameraControls { internal static IPanelControl Create(PanelStatusSync sync, int[] ids) => PanelControlRefusal.Refuse(typeof(IControlCamera)); }
internal static class RangeTestControls { internal static IPanelControl Create(PanelStatusSync sync, int[] ids) => PanelControlRefusal.Refuse(typeof(IControlRangeTest)); }
internal static class InvertedWalkTestControls { internal static IPanelControl Create(PanelStatusSync sync, int[] ids) => PanelControlRefusal.Refuse(typeof(IControlInvertedWalktest)); }
internal static class WalkTestModeControls { internal static IPanelControl Create(PanelStatusSync sync, int[] ids) => PanelControlRefusal.Refuse(typeof(IControlWalkTestMode)); }
internal static class DoorControls { internal static IPanelControl Create(PanelStatusSync sync, int[] ids) => PanelControlRefusal.Refuse(typeof(IControlDoor)); }
internal static class SecureDataControls { internal static IPanelControl Create(PanelStatusSync sync, int[] ids) => PanelControlRefusal.Refuse(typeof(IControlSecureData)); }
internal static class FirmwareUpgradeControls { internal static IPanelControl Create(PanelStatusSync sync, int[] ids) => PanelControlRefusal.Refuse(typeof(IControlFirmwareUpgrade)); }
internal static class CdcDoorControls { internal static IPanelControl Create(PanelStatusSync sync, int[] ids) => PanelControlRefusal.Refuse(typeof(IControlCDCDoor)); }
internal static class ResetAreaControls { internal static IPanelControl Create(PanelStatusSync sync, int[] ids) => PanelControlRefusal.Refuse(typeof(IControlResetArea)); }
internal static class CdcLiftControls { internal static IPanelControl Create(PanelStatusSync sync, int[] ids) => PanelControlRefusal.Refuse(typeof(IControlCDCLift)); }
internal static class CdcFloorControls { internal static IPanelControl Create(PanelStatusSync sync, int[] ids) => PanelControlRefusal.Refuse(typeof(IControlCDCFloor)); }
