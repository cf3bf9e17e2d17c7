/// <summary>
/// Plain record of a special day: id, month, day, kind, active flag.
/// </summary>
internal sealed class SpecialDayRecord
{
    public int Id;
    public int Month;
    public int Day;
    public int Kind;
    public bool IsActive;
}
