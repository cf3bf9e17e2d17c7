// The query half of ScheduleRepository (its eight query texts), written from its callers on the schedule tables of
// 051 Scripts/1.0.sql (EvteTix's, 050 Scripts/1.0.sql); {0} is the slot number the callers format in, values are parameters.
internal static partial class ScheduleRepository
{
    #region Schedule queries

    /// <summary>
    /// Writes one time frame slot ({0}) of a schedule.
    /// </summary>
    private const string FIND_TIMEFRAME_QUERY =
        "INSERT INTO SCHEDULE_TIMEFRAMES (ID_SCHEDULE, TIMEFRAMEID, ACTIVE, STARTTIME, ENDTIME, MONDAY, TUESDAY, WEDNESDAY, THURSDAY, FRIDAY, SATURDAY, SUNDAY) " +
        "VALUES (@idschedule, {0}, @active, @start_time, @end_time, @monday, @tuesday, @wednesday, @thursday, @friday, @saturday, @sunday)";

    /// <summary>
    /// Writes one action slot ({0}) of a schedule.
    /// </summary>
    private const string FIND_ACTION_QUERY =
        "INSERT INTO SCHEDULE_ACTIONS (ID_SCHEDULE, ACTIONID, ACTIVE, NAME) VALUES (@idschedule, {0}, @active, @action_name)";

    /// <summary>
    /// Writes one special day slot ({0}) of a schedule.
    /// </summary>
    private const string FIND_SPECIAL_DAY_QUERY =
        "INSERT INTO SCHEDULE_SPECIALDAYS (ID_SCHEDULE, SPECIALDAYID, ACTIVE, STARTTIME, ENDTIME) VALUES (@idschedule, {0}, @active, @start_time, @end_time)";

    /// <summary>
    /// The schedules of a panel (its one caller, the calendar service's ScheduleStore, passes the panel's id as 012's does).
    /// </summary>
    private const string SELECT_ALL_SCHEDULES_QUERY =
        "SELECT ID_SCHEDULE, ID_PANEL, ID_INDEX, SCHEDULE_NAME, EXTRA_INFO, FILTER, STARTDT, ENDDT, ACTIVE FROM SCHEDULES WHERE ID_PANEL = @idindex ORDER BY ID_SCHEDULE";

    /// <summary>
    /// One schedule by its id.
    /// </summary>
    private const string SELECT_SCHEDULE_BY_ID_QUERY =
        "SELECT ID_SCHEDULE, ID_PANEL, ID_INDEX, SCHEDULE_NAME, EXTRA_INFO, FILTER, STARTDT, ENDDT, ACTIVE FROM SCHEDULES WHERE ID_SCHEDULE = @idschedule";

    /// <summary>
    /// One time frame slot ({0}) of a schedule.
    /// </summary>
    private const string FIND_TIMEFRAMES_BY_SCHEDULE_ID_QUERY =
        "SELECT TIMEFRAMEID, ACTIVE, STARTTIME, ENDTIME, MONDAY, TUESDAY, WEDNESDAY, THURSDAY, FRIDAY, SATURDAY, SUNDAY FROM SCHEDULE_TIMEFRAMES WHERE ID_SCHEDULE = @idschedule AND TIMEFRAMEID = {0}";

    /// <summary>
    /// One action slot ({0}) of a schedule.
    /// </summary>
    private const string SELECT_ACTIONS_BY_SCHEDULE_ID_QUERY =
        "SELECT ACTIONID, ACTIVE, NAME FROM SCHEDULE_ACTIONS WHERE ID_SCHEDULE = @idschedule AND ACTIONID = {0}";

    /// <summary>
    /// One special day slot ({0}) of a schedule.
    /// </summary>
    private const string SELECT_SPECIAL_DAYS_BY_SCHEDULE_ID_QUERY =
        "SELECT SPECIALDAYID, ACTIVE, STARTTIME, ENDTIME FROM SCHEDULE_SPECIALDAYS WHERE ID_SCHEDULE = @idschedule AND SPECIALDAYID = {0}";

    #endregion
}
