/// <summary>
/// Period shown by the schedule grid; the period combo's item order (week, month) follows these
/// values, and MonthCalendar asks for the whole month's calendar range.
/// </summary>
public enum PeriodMode
{
    Weekly = 0,
    Monthly = 1,
    MonthCalendar = 2
}
