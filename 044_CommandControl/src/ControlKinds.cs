using System;

// The commands, modes and results of the command & control controls (ControlBase's subclasses), which
// no part holds: written from their callers, with only the members they name. A control sends its mode
// (SendModeView) and result (SendResultView) to the view as numbers, so each enum keeps the order its
// control goes through. The command a control is created for is the operation the view or 001 sends
// (CommandControlController.PerformOperation), as 001's arm and disarm send AreaCommand's numbers.

/// <summary>
/// The unset control's wait loop (AreaControl): 1 collects the panel's alarms; a background pass
/// (skip, confirm alarms, confirm faults) holds its own value while it runs.
/// </summary>
internal enum AreaTransition
{
    Idle = 0,
    Active = 1,
    Skipping,
    AlarmWaiting,
    ImpulseWaiting
}

/// <summary>
/// The unset control's steps as the view shows them.
/// </summary>
internal enum AreaEvent
{
    Started,
    Waiting,
    Alarms,
    Closing,
    Closed
}

/// <summary>
/// The set control's state (ControlAreaBase): the low bits say which user action the listed items
/// allow, the Busy bits which action runs now.
/// </summary>
[Flags]
internal enum AreaState
{
    Idle = 0,
    SetAllowed = 0x01,
    UnsetAllowed = 0x02,
    ForceAllowed = 0x04,
    ConfirmAllowed = 0x08,
    Faults = SetAllowed | ForceAllowed,
    ActiveStates = UnsetAllowed | ForceAllowed,
    Inhibited = ConfirmAllowed,
    Forcing = 0x100,
    Setting = 0x200,
    Unsetting = 0x400,
    Confirming = 0x800,
    Busy = Forcing | Setting | Unsetting | Confirming
}

/// <summary>
/// The set control's steps as the view shows them: the list it shows, then resetting and done.
/// </summary>
internal enum AreaPhase
{
    Faults,
    ActiveStates,
    Inhibited,
    Resetting,
    Completed
}

/// <summary>
/// How a walk test runs: without the outer blocks (areas are added one by one), without front alarms.
/// </summary>
[Flags]
internal enum WalkTestOptions
{
    None = 0,
    OmitOuterBlocksFromTest = 1,
    WithoutFrontAlarms = 2
}

internal enum WalkTestPhase
{
    Idle,
    Active
}

internal enum WalkTestStep
{
    Ready,
    Started,
    Finished
}

/// <summary>
/// The inverted walk test: reset from the view (InvertedWalktestControl) or its report
/// (InvertedWalkTest, the diagnostic report's section).
/// </summary>
internal enum InvertedWalkTestArgs
{
    Reset,
    GetInvertedWalkTestReport
}

/// <summary>
/// The test call is the central-station device's command 1, the command the router keys
/// CallResultDialog under.
/// </summary>
internal enum TestKind
{
    Call = 1
}

internal enum TestPhase
{
}

internal enum TestOutcome
{
}

/// <summary>
/// The camera controls: pictures (PirCamController) and the range test (RangeTestController).
/// The pictures are the camera's command 1, the command the router keys PirCamDlg under (as
/// ZENBEZA 035's ControlKind.PirCam).
/// </summary>
internal enum CameraOperationMode
{
    Standard = 1,
    RangeTest
}

internal enum TestAction
{
    Idle,
    Ready
}

internal enum ControlCommand
{
    Started,
    Tested
}

/// <summary>
/// The SMS control of a user (SmsControl).
/// </summary>
internal enum SmsAction
{
    EnableAlarmControl,
    DisableAlarmControl,
    MuteProhibited,
    AreaToAlarm,
    UserLogout
}

/// <summary>
/// The startup device control (StartupDeviceControl): started, then outputs activated and
/// deactivated one at a time.
/// </summary>
internal enum ControlMode
{
    Start
}

internal enum ActivationState
{
    Ready = 1,
    Working,
    Activating,
    Deactivating
}

internal enum OperationContext
{
}

internal enum OutputTrigger
{
    Activate,
    Deactivate,
    SheduleActivate,
    SheduleDeactivate
}

/// <summary>
/// A device operation (DeviceOperation) on the selected devices of one type.
/// </summary>
internal enum OperationKind
{
    Isolate,
    Unisolate,
    BatteryTest,
    CancelBatteryTest
}

/// <summary>
/// The privileges a control asks its panel control for (ControlBase.GetStatusKeys): the names
/// serve as markers, as no resource of the part gives their text.
/// </summary>
internal static class Resources
{
    internal const string ControlDeviceUppercaseTargetSensor = "ControlDeviceUppercaseTargetSensor";
}
