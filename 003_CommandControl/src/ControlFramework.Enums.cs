// The commands, phases and view values of BraleNix's controls (the classes on DeviceControlBase<,>),
// which no part holds: written from the controls' uses (plainest form, only the members they name).
// The command of a control is the command identifier of its view changes, which the view router
// (ControlViewRouter) keys its views by; where the router names the view, the number is the router's.

namespace BraleNix.CommandControl
{
    /// <summary>
    /// The area commands (the panel's views 1 to 3 list the areas' events, 5 is the walk test's
    /// sensor list); the device's arm all and disarm all (DevicePlugin.PerformArmAll/PerformDisarmAll)
    /// are the family's scheduler set and unset (035/044 AreaCommand).
    /// </summary>
    public enum AreaCommand { None = 0, Unset = 1, Set = 2, Partset1 = 3, Walktest = 5, SchedulerArm = 9, SchedulerDisarm = 10 }
}

/// <summary>
/// How a control asks the panel for its control (DeviceControlBase): NoFilters with no features, the
/// others with the command's descriptors or the control's features.
/// </summary>
[System.Flags]
internal enum ControlFlags
{
    Undefined = 0,
    Default = Undefined,
    NoFilters = 0x01,
    System = 0x02,
    Area = 0x04,
    Indicators = 0x08,
    ControlUnsetArea = 0x10,
    ControlCDCFloor = 0x20
}

/// <summary>
/// The state of a set or part-set of areas (CommandHandlerBase): the Can* bits say what the operator
/// may do next, the bits 8 to 11 that an action runs (its busy mask).
/// </summary>
[System.Flags]
internal enum SetAreasStatus
{
    None = 0,
    CanCancel = 0x001,
    CanConfirm = 0x002,
    CanForce = 0x004,
    CanRetry = 0x008,
    Cancelling = 0x100,
    Confirming = 0x200,
    Forcing = 0x400,
    Retrying = 0x800
}

/// <summary>
/// The phases a set of areas shows: its faults, active zones and inhibited zones, then closing.
/// </summary>
internal enum SetAreasPhase { None = 0, Faults, ActiveStates, Inhibited, Setting, Closing, Closed }

/// <summary>
/// The confirmation worker of an unset (AreaCommandControl): Running (1) is the only state a
/// broadcast starts from.
/// </summary>
internal enum RunMode { Stopped = 0, Running = 1, Broadcasting = 2 }

/// <summary>
/// The phases of an unset.
/// </summary>
internal enum ControlPhase { None = 0, Starting, Stopping, Confirming, Completing, Final }

/// <summary>
/// The walk test's view: waiting or walking.
/// </summary>
internal enum WalkTestView { Inactive = 0, Active }

internal enum WalkTestPhase { None = 0, Collecting, Ready, Walking }

/// <summary>
/// The walk test's options: test every area the user controls, report (bypass) the zones walked.
/// </summary>
[System.Flags]
internal enum WalktestParam { None = 0, AllControlledAreas = 1, Bypass = 2 }

/// <summary>
/// The camera controls' commands: the PIR cameras (the camera view is the router's command 1) and
/// the range test (Idle; its status window is the router's command 2).
/// </summary>
internal enum CommandGroup { Idle = 2, PirCam = 1 }

internal enum ProcessState { None = 0, ActionOk, ActionFailed }

internal enum ControlView { None = 0, Ready, Active }

/// <summary>
/// The test call (its dialog is the router's command 1 of the device operations).
/// </summary>
internal enum TestKind { None = 0, Test = 1 }

internal enum TestState { None = 0 }

internal enum TestResult { None = 0 }

/// <summary>
/// The columns of the user edit view: PhoneNumber hides the phone number column when cleared.
/// </summary>
[System.Flags]
internal enum ColumnFilter { None = 0, PhoneNumber = 1, Pin = 2 }

internal enum PhoneViewState { None = 0 }

/// <summary>
/// The secure-data card reader's view: reading, read, writing.
/// </summary>
internal enum OperationState { None = 0, Occupied, Connected, Saving }

/// <summary>
/// The remote PC connection commands.
/// </summary>
internal enum PcConnectionCommand { None = 0, Connect = 1, Disconnect = 2 }

/// <summary>
/// The inverted walk test report (ReportSource).
/// </summary>
internal enum TestMode { None = 0, InvertedWalkTest = 1 }

/// <summary>
/// The PIR camera commands and their answers; numbered as IXRIREL's (044 PirCamCommand.cs), with the
/// answers only BraleNix's handler names after them.
/// </summary>
internal enum PirCamCommand
{
    None = 0,
    Enabled = 1,
    Start = 2,
    GetPEPs = 3,
    GetCameras = 4,
    GetPicture = 5,
    GetPictureComplete = 6,
    TakePicture = 7,
    GetPictureList = 8,
    GetPictureListCompleted = 9,
    GetPictureListProgress = 10,
    GetPictureProgress = 11,
    CanacelOperation = 12,
    TakeAndGetPicture = 13,
    TakeAndGetPictureProgress = 14,
    GetPebStatus = 15,
    ClearPebMemory = 16,
    ClearPebMemoryProgress = 17,
    ClearPebMemoryCompleted = 18,
    CommandError = 19,
    DeviceLog = 20,
    Stop = 21,
    Cancelled = 22,
    PictureReceived = 23,
    PebMemoryStatus = 24
}

/// <summary>
/// The camera handler's state value (its view is told only Enabled).
/// </summary>
internal enum PirCamResponse { None = 0 }

/// <summary>
/// The card reader data the secure data control (SecureDataControl) reads and writes: the reader's
/// data, or the extended card data.
/// </summary>
internal enum ControlStatus { None = 0, AccessCardReader = 1, AccessCardData = 2 }

/// <summary>
/// The learn card of the card user view (CardUserForm, the router's AsyncControl command 8).
/// </summary>
internal enum LearnCardCommand { None = 0, LearnCard = 8 }
