using System.Collections.Generic;
using ZENBEZA.Utilities;

/// <summary>
/// The kind of object a function controls (FunctionData.IsContainsTheSameObject compares functions
/// of one kind; the calendar's actions take it as their group). Written from its callers: which
/// function controls which kind is read from the functions' names. (FunctionStates.CardAccessKinds.cs holds
/// another class of this name, for another product's function list; it stays out.)
/// </summary>
internal static class FunctionStates
{
    internal enum State
    {
        RelayControl,
        SounderControl,
        LightsControl,
        KeypadControl,
        AreaControl,
        DoorReleaseDuress,
        DirectDoorControlDuress,
        DoorDetectorControlDuress,
        DoorSecurityStatusDuress,
        DoorLockDuress,
        DoorUnlockDuress
    }

    private static readonly Dictionary<FunctionType, State> states = new Dictionary<FunctionType, State>
    {
        { FunctionType.Trigger, State.RelayControl },
        { FunctionType.SetOutput, State.RelayControl },
        { FunctionType.PiRelay, State.RelayControl },
        { FunctionType.PanelRelay, State.RelayControl },
        { FunctionType.DoorBell, State.SounderControl },
        { FunctionType.RasControl, State.KeypadControl },
        { FunctionType.Set, State.AreaControl },
        { FunctionType.Unset, State.AreaControl },
        { FunctionType.Partset, State.AreaControl },
        { FunctionType.SecondPartset, State.AreaControl },
        { FunctionType.SetWithoutExitTimer, State.AreaControl },
        { FunctionType.ProhibitUnset, State.AreaControl },
        { FunctionType.Shunt, State.AreaControl },
        { FunctionType.UserGroupControl, State.AreaControl },
        { FunctionType.UGAreaAccess, State.AreaControl },
        { FunctionType.SetArea, State.AreaControl },
        { FunctionType.SetArmed, State.AreaControl },
        { FunctionType.ReleaseDoor, State.DoorReleaseDuress },
        { FunctionType.OpenDoor, State.DirectDoorControlDuress },
        { FunctionType.PiDoor, State.DirectDoorControlDuress },
        { FunctionType.PanelDoor, State.DirectDoorControlDuress },
        { FunctionType.DGAccess, State.DirectDoorControlDuress },
        { FunctionType.DoorRTE, State.DoorDetectorControlDuress },
        { FunctionType.PiMonitorBypass, State.DoorDetectorControlDuress },
        { FunctionType.PiMonitorBPS, State.DoorDetectorControlDuress },
        { FunctionType.DoorLS, State.DoorSecurityStatusDuress },
        { FunctionType.LockDoor, State.DoorLockDuress },
        { FunctionType.UnlockDoor, State.DoorUnlockDuress },
        { FunctionType.DoorUnlocked, State.DoorUnlockDuress },
    };

    /// <summary>
    /// The kind of the function, or null for a function that controls none of them.
    /// </summary>
    public static State? FindState(FunctionType function)
    {
        State state;
        if (states.TryGetValue(function, out state))
            return state;
        return null;
    }
}

/// <summary>
/// The group of the calendar's fixed actions (FunctionScheduleBuilder): relay control, as
/// FunctionStates gives it.
/// </summary>
internal enum FunctionTypeGroup
{
    Relays = (int)FunctionStates.State.RelayControl
}
