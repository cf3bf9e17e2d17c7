/// <summary>
/// The prefix ScheduleRepository2 puts before the schedule tables it reads
/// ({ModelName}_Schedules, _TimeFrame, _Action, _SpecialDays). Written from its callers: the tree
/// names the prefix nowhere, so the family's name stands here.
/// </summary>
internal static class DBBConstants
{
    public const string ModelName = "ZENBEZA";
}
