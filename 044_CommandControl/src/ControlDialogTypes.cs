using System;
using System.Collections.Generic;
using System.Windows.Forms;
using IXRIREL.Utilities;
using UdPluginApi.Events;

// The small types the command dialogs, the dialog router and the command & control view share;
// none was in the tree, so each is written from its callers (only the members they use).

/// <summary>
/// The operation a command dialog sends when a button is clicked: the panel, device type and
/// command it was configured for (IAsyncControlView.ConfigureAction), and the host's handler. A
/// value: before ConfigureAction a dialog holds the default, whose Action is null.
/// </summary>
internal struct OperationRequest
{
    internal OperationRequest(int deviceIdentifier, int deviceType, int commandIdentifier, EventHandler<EventUdDevicePerformOperationParameters> action)
    {
        DeviceIdentifier = deviceIdentifier;
        DeviceType = deviceType;
        CommandIdentifier = commandIdentifier;
        Action = action;
    }

    internal int DeviceIdentifier { get; }

    internal int DeviceType { get; }

    internal int CommandIdentifier { get; }

    internal EventHandler<EventUdDevicePerformOperationParameters> Action { get; }
}

/// <summary>
/// The owner window a command dialog's list items are shown in (each dialog makes one for itself).
/// </summary>
internal sealed class ItemProvider
{
    internal ItemProvider(Control owner)
    {
        Owner = owner;
    }

    internal Control Owner { get; }
}

/// <summary>
/// The state of one zone in the walk-test progress list (the panel's number); only a passed zone
/// is marked. The walk test (WalkTestController) names a zone not yet walked Pending, a walked
/// one Tested, and one still in alarm when the test ends Failed.
/// </summary>
internal enum AlarmWalkState
{
    none,
    pass,
    Failed,
    Pending = none,
    Tested = pass
}

/// <summary>
/// One row of the walk-test progress list: the zone, its event type and text, and its state.
/// </summary>
internal sealed class AlarmWalkEntry
{
    internal readonly short Identifier;
    internal readonly EventType EventType;
    private readonly string text;
    private AlarmWalkState state;

    internal AlarmWalkEntry(short identifier, EventType eventType, string text)
    {
        Identifier = identifier;
        EventType = eventType;
        this.text = text;
    }

    /// <summary>
    /// Sets the row's state.
    /// </summary>
    internal void SetState(AlarmWalkState value)
    {
        state = value;
    }

    /// <summary>
    /// The row's state.
    /// </summary>
    internal AlarmWalkState GetState()
    {
        return state;
    }

    /// <summary>
    /// Whether the row has passed.
    /// </summary>
    internal bool Passed => state == AlarmWalkState.pass;

    public override string ToString() => text;
}

/// <summary>
/// The key of a command dialog in CommandRouter: a device type and a command identifier.
/// </summary>
internal sealed class DeviceCommandKey
{
    private readonly ATSDevices deviceType;
    private readonly int commandIdentifier;

    internal DeviceCommandKey(ATSDevices deviceType, int commandIdentifier)
    {
        this.deviceType = deviceType;
        this.commandIdentifier = commandIdentifier;
    }

    internal ATSDevices GetDeviceType() => deviceType;

    internal int GetCommandIdentifier() => commandIdentifier;
}

/// <summary>
/// The operation state a command dialog is put in (IAsyncControlView.SetOperationState gives it as
/// a number) and the panel's diagnostics options the view filters its commands by: a set of flags,
/// one per named option.
/// </summary>
[Flags]
internal enum IDeviceStatusSource
{
    None = 0
}

/// <summary>
/// Builds the view's operation-state flags from the diagnostics options of the panel's control
/// definition: each option that names a flag sets it; the others are ignored.
/// </summary>
internal static class DiagnosticsFilter
{
    internal static IDeviceStatusSource Create(ICollection<string> diagnosticsItems)
    {
        IDeviceStatusSource result = IDeviceStatusSource.None;
        if (diagnosticsItems != null)
        {
            foreach (string item in diagnosticsItems)
            {
                IDeviceStatusSource flag;
                if (item != null && Enum.TryParse(item, true, out flag))
                {
                    result |= flag;
                }
            }
        }
        return result;
    }
}
