// Joined from BraleNix's CalendarDataAccess (004: LoadCalendarDays, LoadScheduleDays, SyncCalendarDays) onto 036's
// SCHE_CALENDAR/SCHE_SPECIALDAYS (as SpecialDayStore uses them): the days of a special day for ListValueEditor2.
using System.Collections.Generic;
using System.Data;
using System.Linq;
using ZENBEZA.ConfigurationControl.Helpers.Schedule;
using ZalvaRel.Configuration;
using ZalvaRel.Extensions;

internal static class ScheduleRepository
{
    /// <summary>The days of one special day</summary>
    internal static List<RecurringDate> GetRecurringDates(IDbCommand command, int specialDayId)
    {
        var dates = new List<RecurringDate>();
        command.Parameters.Clear();
        command.CommandText = "SELECT ACTIVEDAY, RECURRING FROM SCHE_CALENDAR WHERE ID_SPECIALDAY = @IdSpecialDay";
        command.AddParameter("@IdSpecialDay", DbType.Int32).Value = specialDayId;
        using (var reader = command.ExecuteReader())
            while (reader.Read())
            {
                // Rows with a null day or a null recurrence flag are skipped.
                if (!reader.IsDBNull(0) && !reader.IsDBNull(1))
                    dates.Add(new RecurringDate(new CalendarDay(reader.GetInt32(0)), reader.GetBoolean(1)));
            }
        return dates;
    }

    /// <summary>The days of the panel's other special days, each with its special day's id and name</summary>
    internal static List<RecurringDate> GetExistingItems(IDbCommand command, int specialDayId, int panelId)
    {
        var dates = new List<RecurringDate>();
        command.Parameters.Clear();
        command.CommandText = @"
SELECT sd.ID_SPECIALDAY, sd.NAME, c.ACTIVEDAY, c.RECURRING
FROM SCHE_CALENDAR c
INNER JOIN SCHE_SPECIALDAYS sd ON sd.ID_SPECIALDAY = c.ID_SPECIALDAY
WHERE sd.ID_PANEL = @IdPanel AND sd.ID_SPECIALDAY <> @IdSpecialDay";
        command.AddParameter("@IdPanel", DbType.Int32).Value = panelId;
        command.AddParameter("@IdSpecialDay", DbType.Int32).Value = specialDayId;
        using (var reader = command.ExecuteReader())
            while (reader.Read())
            {
                if (!reader.IsDBNull(2) && !reader.IsDBNull(3))
                    dates.Add(new RecurringDate(reader.GetInt32(0), reader.IsDBNull(1) ? null : reader.GetString(1), new CalendarDay(reader.GetInt32(2)), reader.GetBoolean(3)));
            }
        return dates;
    }

    /// <summary>
    /// Saves the special day's days when they differ from the stored ones; false when nothing changed.
    /// </summary>
    internal static bool UpdateRecurringDates(IDbCommand command, int panelId, int specialDayId, List<RecurringDate> storedDates, List<RecurringDate> newDates)
    {
        if (!IsModified(storedDates, newDates)) return false;

        // All stored days of the special day are removed and the whole new list is inserted again.
        command.Parameters.Clear();
        command.CommandText = "DELETE FROM SCHE_CALENDAR WHERE ID_SPECIALDAY = @IdSpecialDay";
        command.AddParameter("@IdSpecialDay", DbType.Int32).Value = specialDayId;
        command.ExecuteNonQuery();
        command.Parameters.Clear();

        DBMgr.InsertList(command, newDates
            .Select(date => new ScheCalendar { IdSpecialDay = specialDayId, ActiveDay = date.Index, Recurring = date.IsRecurring })
            .ToList());
        return true;
    }

    /// <summary>
    /// True when a day was added, removed or changed its recurrence flag.
    /// </summary>
    private static bool IsModified(List<RecurringDate> storedDates, List<RecurringDate> newDates)
    {
        var stored = storedDates.ToDictionary(date => date.Index, date => date.IsRecurring);
        return stored.Count != newDates.Count
            || newDates.Any(date => !stored.ContainsKey(date.Index) || stored[date.Index] != date.IsRecurring);
    }
}
