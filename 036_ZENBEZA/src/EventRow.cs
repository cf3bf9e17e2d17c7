/// <summary>
/// One mapping row: four ids, with -1 meaning unset, and an active flag.
/// </summary>
internal sealed class EventRow
{
    public int PrimaryId;

    public int SecondaryId;

    public int TertiaryId;

    public int QuaternaryId;

    public bool IsActive;
}
