// Written from its callers (WalkTestControl, ProgressLogForm, DeviceItemComparer) after BraleNix 003's
// NamedEvent, the same line under another name: a walk-test or reset line, its object and event type,
// its text and its state.
using ZENBEZA.Utilities;

internal sealed class AlarmRecord
{
    private readonly string text;
    // A new line is not walked yet: the walk test releases only the lines still Incipient.
    private AlarmStatus state = AlarmStatus.Incipient;

    internal AlarmRecord(short id, EventType eventType, string text)
    {
        // The text is fixed at construction and is what ToString returns for display.
        ObjectNumber = id;
        EventType = eventType;
        this.text = text;
    }

    /// <summary>
    /// The line's object (zone, area or control).
    /// </summary>
    internal short ObjectNumber { get; }

    internal short ControlId => ObjectNumber;

    internal short Id => ObjectNumber;

    internal EventType EventType { get; }

    internal AlarmStatus GetState() => state;

    internal void SetState(AlarmStatus value) => state = value;

    /// <summary>
    /// A later status of the line replaces the one it had.
    /// </summary>
    internal void AddStatus(AlarmStatus value) => state = value;

    public override string ToString() => text;
}
