// The control framework's states and modes and the controls' command, state and view enums, written from
// their callers (ControlBase, ControlHost, the controls, ControlHost2 and the command and control
// controller) where no family holds them; AreaCommand is IXRIREL's (044, the same values) with ZENBEZA's
// area reset, DoorCommand SYTELOR's (022) and DeviceCommand BraleNix's device actions (003) under
// ZENBEZA's names. The command enums' values are the command identifiers the view sends the controller.
using System;

/// <summary>
/// A control's life (ControlBase, and ControlHost's HostState in the same order): started once, the
/// control attached, then Ready and Busy in turn while an action or the status poll uses it; Failed
/// refuses every later action.
/// </summary>
internal enum RunState2
{
    Created = 0,
    Started = 1,
    Attached = 2,
    Ready = 3,
    Busy = 4,
    Failed = 5,
}

/// <summary>
/// What a control begins its panel control with (ControlBase's constructor): no indexes, its own
/// indexes (areas, devices, users), or its command's arguments (the panel's names of the rights it
/// needs). The controls' names say which one each uses.
/// </summary>
internal enum ControlMode
{
    NoFeatures = 0,
    Silent = 1,
    ControlledByAs = 2,
    Area = Silent,
    Closed = Silent,
    Indexed = Silent,
    AuthLvl2 = Silent,
    Immediate = Silent,
    StatusAsProgress = Silent,
    AuthLvl1 = ControlledByAs,
    Control = ControlledByAs,
    Door = ControlledByAs,
    Deferred = ControlledByAs,
    GetData = NoFeatures,
    Test = NoFeatures,
}

namespace ZENBEZA.CommandControl
{
    /// <summary>
    /// The area commands (IXRIREL 044's AreaCommand), with ZENBEZA's area reset.
    /// </summary>
    public enum AreaCommand
    {
        None = 0,
        Set,
        Partset1,
        Partset2,
        Unset,
        Walktest,
        ConfirmAlarms,
        WalktestWithReporting,
        SetAreasWithZones,
        SchedulerArm,
        SchedulerDisarm,
        Reset,
    }
}

/// <summary>
/// The door commands (SYTELOR 022's DoorCommand, the same values).
/// </summary>
internal enum DoorCommand { None = 0, Lock = 1, Unlock = 2, TimeOpen = 3, Open = 4, Disable = 5, Enable = 6, OpenExtended = 7, TimeOpenExtended = 8 }

/// <summary>
/// The CDC door commands: the door commands' values, but for the timed opening, which the CDC view sends as 2
/// (CDCCommandControlView's TimedCommandId, the command it adds the time to), and the unlock, which takes its 3.
/// </summary>
internal enum CDCDoorCommand { None = 0, Lock = 1, Unlock = 3, TimeOpen = 2, Open = 4, Disable = 5, Enable = 6 }

internal enum CDCFloorCommand { None = 0, Access, Secure }

internal enum CDCLiftCommand { None = 0, Disable, Enable }

/// <summary>
/// The device actions (BraleNix 003's, under ZENBEZA's names).
/// </summary>
internal enum DeviceCommand { None = 0, ModeVerbose, BatteryTestStart, BatteryTestCancel, GetCdcData, ForceActivate, ForceCancel, ForceDeactivate, Isolate, Unisolate, SensorReset }

internal enum TriggerKind { None = 0, GeneratorOn, GeneratorOff, VentilationOn, VentilationOff }

internal enum RemotePcConnectionCommand { None = 0, Start, Stop }

/// <summary>
/// The user commands (SMS control and reporting, phone and PIN, region), and the lift's button
/// states the CDC view names.
/// </summary>
internal enum DeviceKind
{
    Off = 0,
    SmsDisable,
    SmsEnable,
    SdReportingDisable,
    SdReportingOn,
    SdReportingOff,
    TestCallUser,
    Region,
    ElevatorInsideBtnIndicating,
    ElevatorOutsideBtnIndicating,
    DisabledElevatorInsideAll,
    DisabledElevatorInsideClosedBtnIndicating,
    DisabledElevatorOutsideBtnIndicating,
    DisabledAllElevatorBtnIndicating,
    DisabledPanel1InsideAll,
}

internal enum DeviceTestKind2 { None = 0, Start }

internal enum ControlKind { None = 0, PirCam, RangeTest }

internal enum ControlKind2 { None = 0, TestCallHardware }

/// <summary>
/// The firmware upgrade's device type (the panel's device class the upgrade names).
/// </summary>
internal enum UpgradeModel { None = 0 }

/// <summary>
/// The area controls' state: the WaitFor bits say which service action may start, the bits in
/// 0x0F00 that one is running (AreaControlBase stops its scans while one is).
/// </summary>
[Flags]
internal enum AreaState
{
    None = 0,
    ConfirmEventsWaitFor = 0x01,
    ForcedSetWaitFor = 0x02,
    PreparationWaitFor = 0x04,
    ClearWaitFor = 0x08,
    ConfirmEvents = 0x0100,
    ForcedSet = 0x0200,
    Preparation = 0x0400,
    Clear = 0x0800,
}

/// <summary>
/// What an area control shows: the step it listed (faults, active states, inhibited), then aborted
/// or finished.
/// </summary>
internal enum AreaAction { None = 0, Faults, ActiveStates, Inhibited, AbortProcess, Finished }

internal enum ConfirmValue { None = 0, Required, NotConfirmed, Confirmed }

internal enum ActionKind { None = 0, Started, Completed }

internal enum ControlViewState { None = 0, Ready, Running, Resetting }

internal enum WalkMode { Inactive = 0, Active }

internal enum ControlEvent { None = 0, Activated, Started, Stopped }

[Flags]
internal enum WalkOptions { None = 0, NotDependZoneLogic = 1, InverseTestPassed = 2 }

internal enum ControlStatus2 { None = 0, Clear, UnitDeviceFirmwareReadyMsg, UnitDeviceFirmwarePgrsMsg, UnitDeviceFirmwareFailMsg }

internal enum UpgradeViewState { None = 0 }

internal enum TestMode { Off = 0, On }

internal enum TestState { None = 0, Ready, Running }

internal enum ControlCommand { None = 0 }

internal enum ControlOptions { None = 0 }

/// <summary>
/// The user's columns the phone and PIN dialog shows (ControlFlagResolver reads the SMS ones).
/// </summary>
[Flags]
internal enum ColumnState { None = 0, Control = 1, Disabled = 2, MoCCAvailable = 4 }

internal enum ControlSettings { None = 0 }

internal enum ControlMode2 { Disabled = 0, Enabled }

internal enum ViewState { None = 0, Ready, Running, Terminated }

internal enum ControlStatus { None = 0 }

/// <summary>
/// A walk-test or reset line's state (AlarmRecord).
/// </summary>
internal enum AlarmStatus { Unknown = 0, Undefined, Incipient, Simulation, Released, Success }

/// <summary>
/// The signal and battery levels; a level's value less one is its row in the strip image.
/// </summary>
internal enum SignalLevel { None = 0, Excellent, Good, NotBad, Poor, Bad, Terrible }

/// <summary>
/// Which devices the CDC view lists (BraleNix 003's ViewMode2, with the mode that lists the devices
/// outside the range).
/// </summary>
internal enum DeviceInfo { None = 0, All, Enabled, MatchingRange, NotMatchingCheckBox }
