/// <summary>
/// The schedule query ScheduleEditor's command callback sets up: the door group's schedule entities, at most as many
/// as the count it read before. Written here: the tree gives this SQL nowhere (the editor's other queries are hidden
/// strings); it takes the limit as a parameter, from tblSchedule, the schedule table 036's DevicePropertyDialog updates.
/// </summary>
internal static class SqlQueries
{
    internal const string LimitParameterName = "@Limit";

    internal const string SelectScheduleEntitiesLimitSql = "SELECT TOP (@Limit) * FROM tblSchedule";
}
