/*
 * Reads and writes special-day calendar rows through a shared IDbCommand, and each method that
 * uses the command clears its parameters first. The readers turn TB_CALENDAR rows into
 * RecurrenceRule items. SyncSpecialDays compares stored rules with the device's rules through
 * FindChanges. Only when they differ does it rewrite the calendar rows and delete the
 * time-schedule device entry of every changed day.
 */
using EvteTix.Config;
using EvteTix.ConfigurationControl.ExternalCalendar;
using EvteTix.ConfigurationControl.Helpers;
using EvteTix.ConfigurationControl.Helpers.Schedule;
using EvteTix.Utilities;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using UPX = UdPluginApi.Utilities;
using ZalvaRel.Extensions;
using ZalvaRel.Configuration;

internal static class SpecialDayRepository
{
    static internal int GetSpecialDayId(UPX.IUdFailureLog failureLog, IDbCommand Command, int idAlarmsPriority, int idPriority)
    {
        Command.Parameters.Clear();
        Command.CommandText = @"SELECT IdSpecialDay, TotEvtPriority FROM TB_AlarmsPriority WHERE IdPriority = @IdPriority";
        Command.AddParameter("@IdSpecialDay", System.Data.DbType.Int32).Value = idAlarmsPriority;
        Command.AddParameter("@IdPriority", System.Data.DbType.Int32).Value = idPriority;
        // The matching row is mapped into a ScheSpecialDay, and only its IdSpecialDay is returned.
        var Res = DBMgr.GetSingle<ScheSpecialDay>(failureLog, Command);

        return Res.IdSpecialDay;
    }

    static internal List<RecurrenceRule> GetSpecialDays(System.Data.IDbCommand Command, int idAlarmsPriority)
    {
        List<RecurrenceRule> Res = new List<RecurrenceRule>();
        Command.Parameters.Clear();
        Command.CommandText = @"SELECT  DayMonth, IsRecurring " +
                                "FROM TB_CALENDAR " +
                                "WHERE IdCalendar= @IdCalendar";
        Command.AddParameter("@IdCalendar", System.Data.DbType.Int32).Value = idAlarmsPriority;
        Command.Prepare();

        using (IDataReader Reader = Command.ExecuteReader())
        {
            while (Reader.Read())
            {
                // Rows with a null day or a null recurrence flag are skipped; the stored day
                // integer is wrapped in a YearDate.
                if (!Reader.IsDBNull(0) && !Reader.IsDBNull(1))
                {
                    Res.Add(new RecurrenceRule(new YearDate(Reader.GetInt32(0)), Reader.GetBoolean(1)));
                }
            }
        }

        return Res;
    }

    static internal List<RecurrenceRule> GetSpecialDaysFiltered(System.Data.IDbCommand Command, int idAlarmsPriority, int specialDay)
    {
        List<RecurrenceRule> Res = new List<RecurrenceRule>();
        Command.Parameters.Clear();
        Command.CommandText = @"SELECT IdCalendar, DayWeek, DayMonth, IsRecurring " +
                                "FROM TB_CALENDAR " +
                                "WHERE IdCalendar= @IdCalendar AND IdSpecialDay = @IdSpecialDay";
        Command.AddParameter("@IdCalendar", System.Data.DbType.Int32).Value = idAlarmsPriority;
        Command.AddParameter("@IdSpecialDay", System.Data.DbType.Int32).Value = specialDay;
        Command.Prepare();

        using (IDataReader Reader = Command.ExecuteReader())
        {
            while (Reader.Read())
            {
                // Only day and recurrence are checked for null; a null DayWeek gives no label.
                if (!Reader.IsDBNull(2) && !Reader.IsDBNull(3))
                {
                    Res.Add(new RecurrenceRule(new int?(Reader.GetInt32(0)), Reader.IsDBNull(1) ? null : Reader.GetString(1), 
                                           new YearDate(Reader.GetInt32(2)), Reader.GetBoolean(3)));
                }
            }
        }

        return Res;  
    }

    static internal bool SyncSpecialDays(IDbCommand Command, int idSpecialDay, int idCalendar, List<RecurrenceRule> DbData, List<RecurrenceRule> devData)
    {
        // FindChanges sorts both lists in place by day, so callers see them reordered after this
        // call.
        IList<int> SendChange = FindChanges(DbData, devData);

        // With no differences nothing is written and false is returned.
        if(SendChange.Any() == false)
        {
            return false;
        }
      
        Command.Parameters.Clear();
        // All calendar rows of the id are removed and then rebuilt from devData, so the table ends
        // up holding exactly the device list.
        Command.CommandText = @"DELETE FROM TB_CALENDAR WHERE IdSpecialDay = @IdSpecialDay";
        Command.AddParameter("@IdSpecialDay", System.Data.DbType.Int32).Value = idCalendar;
        Command.ExecuteNonQuery();

        // Each device rule becomes one row, with its day stored as DayOfYear together with its
        // recurrence flag.
        List<ScheCalendar> newData = devData.Select(s => new ScheCalendar { IdSpecialDay = idCalendar, ActiveDay = s.DayMonth.DayOfYear(), Recurring = s.IsRecurring }).ToList();

        DBMgr.InsertList<ScheCalendar>(Command, newData);

        // Each changed day also drops its time-schedule device entry, keyed by the day number
        // FindChanges reported.
        foreach (int id in SendChange)
            DeviceDataAccess.DeleteDevice(idSpecialDay, ATSDevices.TimeSchedule, id, Command);

        return true;
    }

    /// <summary>
    /// Merge walk over both lists sorted by day: a day present in only one list is reported, and a
    /// day in both is reported only when IsRecurring differs. Example with days A&lt;B&lt;C: stored
    /// [A, B recurring] and device [B not recurring, C] give A, then B for the flag mismatch, then
    /// C. Duplicate days pair off one by one, so an extra copy counts as a change.
    /// </summary>
    private static IList<int> FindChanges(List<RecurrenceRule> DbData, List<RecurrenceRule> devData)
    {
        List<int> changes = new List<int>();
        DbData.Sort(CompareByDay);
        devData.Sort(CompareByDay);

        int dbCount = DbData.Count;
        int devCount = devData.Count;
        int i = 0;
        int j = 0;

        while (i < dbCount || j < devCount)
        {
            if (i >= dbCount)
            {
                changes.Add(devData[j++].DayMonth.DayOfYear());
            }
            else if (j >= devCount)
            {
                changes.Add(DbData[i++].DayMonth.DayOfYear());
            }
            else
            {
                RecurrenceRule dbItem = DbData[i];
                RecurrenceRule devItem = devData[j];
                int cmp = CompareByDay(dbItem, devItem);
                if (cmp < 0)
                {
                    changes.Add(dbItem.DayMonth.DayOfYear());
                    i++;
                }
                else if (cmp > 0)
                {
                    changes.Add(devItem.DayMonth.DayOfYear());
                    j++;
                }
                else
                {
                    i++;
                    j++;
                    if (dbItem.IsRecurring != devItem.IsRecurring)
                    {
                        changes.Add(dbItem.DayMonth.DayOfYear());
                    }
                }
            }
        }

        return changes;
    }

    /// <summary>
    /// Orders by DayMonth's own CompareTo; both the sort and the merge walk rely on this single
    /// ordering.
    /// </summary>
    private static int CompareByDay(RecurrenceRule first, RecurrenceRule second)
    {
        return first.DayMonth.CompareTo(second.DayMonth);
    }
}
