// The queries and parameter names of CalendarDataAccess (ConfigurationControl.DEVICES.NotRealted.cs),
// which no part holds: written from its calls on the special days of 051 Scripts/1.0.sql
// (SCHE_SPECIALDAYS) and their calendar days (SCHE_CALENDAR: the special day, the day type, the day of
// the 2016 calendar year, whether it recurs). Values are parameters.
internal static class Sql
{
    /// <summary>
    /// The special day whose calendar holds the month's day (month 1 to 12, day of the month).
    /// </summary>
    internal const string PREPARE_EXTERNAL_DAY =
        "SELECT s.ID_SPECIALDAY, s.ID_PANEL, s.ID_INDEX, s.SPECIALDAY_NAME FROM SCHE_SPECIALDAYS s " +
        "JOIN SCHE_CALENDAR c ON c.ID_SPECIALDAY = s.ID_SPECIALDAY " +
        "WHERE c.ACTIVEDAY = (CASE @MonthIdx WHEN 1 THEN 0 WHEN 2 THEN 31 WHEN 3 THEN 60 WHEN 4 THEN 91 WHEN 5 THEN 121 WHEN 6 THEN 152 " +
        "WHEN 7 THEN 182 WHEN 8 THEN 213 WHEN 9 THEN 244 WHEN 10 THEN 274 WHEN 11 THEN 305 ELSE 335 END) + @DayIdx";

    /// <summary>
    /// The calendar days of a special day: the day and whether it recurs.
    /// </summary>
    internal const string GET_SPECIAL_DAYS2 =
        "SELECT ACTIVEDAY, RECURRING FROM SCHE_CALENDAR WHERE ID_SPECIALDAY = @IdPoint ORDER BY ACTIVEDAY";

    /// <summary>
    /// The days of a special day of a day type, with the special day's id and name.
    /// </summary>
    internal const string GET_SPECIAL_DAYFORPOINT =
        "SELECT c.ID_SPECIALDAY, s.SPECIALDAY_NAME, c.ACTIVEDAY, c.RECURRING FROM SCHE_CALENDAR c " +
        "JOIN SCHE_SPECIALDAYS s ON s.ID_SPECIALDAY = c.ID_SPECIALDAY WHERE c.ID_SPECIALDAY = @IdPoint AND c.DAYTYPE = @DayType ORDER BY c.ACTIVEDAY";

    /// <summary>
    /// Removes every calendar day of a special day.
    /// </summary>
    internal const string RESET_SPECIAL_DAYFORPOINT =
        "DELETE FROM SCHE_CALENDAR WHERE ID_SPECIALDAY = @IdPoint";
}

internal static class Base
{
    internal const string DB_PARAM_MONTHIDX = "@MonthIdx";
    internal const string DB_PARAM_DAYIDX = "@DayIdx";
    internal const string DB_PARAM_IDPOINT = "@IdPoint";
    internal const string DB_PARAM_DAYTYPE = "@DayType";
}
