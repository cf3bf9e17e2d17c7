/// <summary>
/// How a schedule repeats: by days of the week or by days of the month.
/// </summary>
internal enum ScheduleMode
{
    Weekly,
    Monthly
}
