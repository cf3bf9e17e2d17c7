/// <summary>
/// The schedule query ScheduleEditor's command callback sets up: the door group's schedule entities, at most as many
/// as the count it read before. Written here: the tree gives this SQL nowhere (the editor's other queries are hidden
/// strings); it takes the limit as a parameter, from the family's own schedule entities: the schedules' time frames
/// (TimeFrame, the setup script's table ScheduleRepository2 saves them in).
/// </summary>
internal static class SqlQueries
{
    internal const string LimitParameterName = "@Limit";

    internal const string SelectScheduleEntitiesLimitSql = "SELECT TOP (@Limit) * FROM [TimeFrame]";
}
