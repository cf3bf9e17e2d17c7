/*
 * Reads special-day and calendar rows for a point and writes back a changed calendar, all through
 * one caller-supplied command. Each method clears the parameters and replaces the command text
 * before use, so one command can serve the calls one after another. SyncCalendarDays compares the
 * stored and new day lists with GetModifiedIgnoreRecurrence. It then replaces all stored days of
 * the point with the new list and deletes device records for every day that changed.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using UdPluginApi;
using UdPluginApi.Utilities;
using BraleNix.ConfigurationControl.ExternalCalendar;
using BraleNix.ConfigurationControl.Helpers.Schedule;
using BraleNix.Utilities;
using ZalvaRel.Configuration;
using ZalvaRel.Extensions;

/// <summary>Special day lookup, calendar day collections and their save.</summary>
internal static class CalendarDataAccess
{
    /// <summary>Special day id for a month and a day</summary>
    internal static int GetSpecialDayId(IUdFailureLog pLog, IDbCommand pComm, int pMonthIndex, int pDayIndex)
    {
        pComm.Parameters.Clear();
        pComm.CommandText = Sql.PREPARE_EXTERNAL_DAY;
        pComm.AddParameter(Base.DB_PARAM_MONTHIDX, DbType.Int32).Value = pMonthIndex;
        pComm.AddParameter(Base.DB_PARAM_DAYIDX, DbType.Int32).Value = pDayIndex;
        return DBMgr.GetSingle<ScheSpecialDay>(pLog, pComm).IdSpecialDay;
    }

    /// <summary>Calendar days of a point</summary>
    internal static List<RecurrenceRule> LoadCalendarDays(IDbCommand pComm, int pIdPoint)
    {
        var e = new List<RecurrenceRule>();
        pComm.Parameters.Clear();
        pComm.CommandText = Sql.GET_SPECIAL_DAYS2;
        pComm.AddParameter(Base.DB_PARAM_IDPOINT, DbType.Int32).Value = pIdPoint;
        pComm.Prepare();
        using (var dr = pComm.ExecuteReader())
            while (dr.Read())
            {
                // Rows with a null date or recurrence flag are skipped; column 0 holds the integer
                // date that Date2016 is built from.
                if (!dr.IsDBNull(0) && !dr.IsDBNull(1))
                    e.Add(new RecurrenceRule(new Date2016(dr.GetInt32(0)), dr.GetBoolean(1)));
            }
        return e;
    }
    /// <summary>Schedule days of a point</summary>
    internal static List<RecurrenceRule> LoadScheduleDays(IDbCommand pComm, int pIdPoint, int pDayType)
    {
        var e = new List<RecurrenceRule>();
        pComm.Parameters.Clear();
        pComm.CommandText = Sql.GET_SPECIAL_DAYFORPOINT;
        pComm.AddParameter(Base.DB_PARAM_IDPOINT, DbType.Int32).Value = pIdPoint;
        pComm.AddParameter(Base.DB_PARAM_DAYTYPE, DbType.Int32).Value = pDayType;
        pComm.Prepare();
        using (var dr = pComm.ExecuteReader())
            while (dr.Read())
            {
                // Only the date and flag columns are null-checked; columns 0 and 1 are read as an
                // int and a string as they are.
                if (!dr.IsDBNull(2) && !dr.IsDBNull(3))
                    e.Add(new RecurrenceRule(dr.GetInt32(0), dr.GetString(1), new Date2016(dr.GetInt32(2)), dr.GetBoolean(3)));
            }
        return e;
    }
    /// <summary>Saves the calendar days when they differ from the stored ones</summary>
    internal static bool SyncCalendarDays(IDbCommand pComm, int pUserId, int pIdPoint, List<RecurrenceRule> pListDb, List<RecurrenceRule> pListNew)
    {
        var dayType = 0;
        // ids holds the day-of-year numbers of days that were added, removed or changed
        // recurrence; both caller lists are sorted in place by day and month as a side effect.
        var ids = GetModifiedIgnoreRecurrence(pListDb, pListNew);
        // With no difference nothing is written and false is returned.
        if (!ids.Any()) return false;

        pComm.Parameters.Clear();
        // All stored days of the point are cleared before the full new list is inserted, so the
        // stored rows end up matching pListNew.
        pComm.CommandText = Sql.RESET_SPECIAL_DAYFORPOINT;
        pComm.AddParameter(Base.DB_PARAM_IDPOINT, DbType.Int32).Value = pIdPoint;
        pComm.ExecuteNonQuery();

        // Every row gets day type 0, and the recurrence flag is stored as byte 1 or 0.
        var sheList = pListNew
            .Select(cal => new ScheCalendar(pIdPoint, dayType, cal.DayMonth, (byte)(cal.IsRecurring ? 1 : 0)))
            .ToList();
        DBMgr.InsertList(pComm, sheList);

        // Device records are removed only for the changed days, keyed by day of year.
        foreach (var id in ids)
            DeviceDataCleaner.DeleteDeviceRecords(pUserId, ATSDevices.PointCalendar, id, pComm);

        return true;
    }
    /// <summary>
    /// Walks both sorted lists like a merge, advancing the side with the smaller day. Example:
    /// stored {Jan 1 recurring, Mar 5} and new {Jan 1 not recurring, Apr 2} give the day of year of
    /// Jan 1, then Mar 5, then Apr 2.
    /// </summary>
    private static IList<int> GetModifiedIgnoreRecurrence(List<RecurrenceRule> pDbPlanWeekDays, List<RecurrenceRule> pListNew)
    {
        var changed = new List<int>();

        // Sort both lists by day/month so we can walk them in a single pass
        pDbPlanWeekDays.Sort(CompareByDayMonth);
        pListNew.Sort(CompareByDayMonth);
        var countDbDays = pDbPlanWeekDays.Count;
        var countNewDays = pListNew.Count;
        int dbIndex, newIndex;
        for (dbIndex = 0, newIndex = 0; dbIndex < countDbDays || newIndex < countNewDays;)
        {
            // Once one list is used up, each remaining day of the other list counts as a change.
            if (dbIndex >= countDbDays)
                changed.Add(pListNew[newIndex++].DayMonth.GetDayOfYear());
            else if (newIndex >= countNewDays)
                changed.Add(pDbPlanWeekDays[dbIndex++].DayMonth.GetDayOfYear());
            else
            {
                var dbWeekDay = pDbPlanWeekDays[dbIndex];
                var newWeekDay = pListNew[newIndex];

                // Use CompareByDayMonth so we can find the smallest
                var compareValue = CompareByDayMonth(dbWeekDay, newWeekDay);

                if (compareValue < 0)
                {
                    // The db has the day and new doesn't
                    changed.Add(dbWeekDay.DayMonth.GetDayOfYear());
                    dbIndex++;
                }
                else if (compareValue > 0)
                {
                    // The new has the day and db does not: add to get a notification
                    changed.Add(newWeekDay.DayMonth.GetDayOfYear());
                    newIndex++;
                }
                else
                {
                    // Both have the day; the recurrence might differ.
                    dbIndex++;
                    newIndex++;

                    if (dbWeekDay.IsRecurring != newWeekDay.IsRecurring)
                    {
                        changed.Add(dbWeekDay.DayMonth.GetDayOfYear());
                    }
                }
            }
        }
        return changed;
    }
    /// <summary>Like the C strcmp</summary>
    private static int CompareByDayMonth(RecurrenceRule a, RecurrenceRule b) => a.DayMonth.CompareTo(b.DayMonth);
}
