/*
 * Saves and loads schedules together with their time frames, actions and special days, all through
 * one shared IDbCommand. SaveSchedule inserts the schedule row first and then writes each child
 * with the generated id. Loading reads the schedule rows and then, for each schedule, queries its
 * children slot by slot from 1 up to the ScheduleInfoBuilder maxima. The FillActions overloads pad
 * a list out to those maxima with inactive defaults, ordered by id. Every step reuses the same
 * command, so each one clears the parameters and sets the command text before running.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;
using BraleNix.ConfigurationControl.DoorGroupsSchedules.Entities;
using BraleNix.ConfigurationControl.Functions;
using BraleNix.ConfigurationControl.Schedules.Entities;
using UdPluginApi.Utilities;
using ZalvaRel.Configuration;
using ZalvaRel.Extensions;
using Action = BraleNix.ConfigurationControl.Schedules.Entities.Action;

internal static partial class ScheduleRepository
{
    #region Schedule table CRUD methods

    public static void SaveSchedule(IDbCommand dataCommand, Schedule schedule)
    {
        // InsertSingle returns the new id or null; on null, no child rows are written and
        // IdSchedule keeps its old value.
        int? insertResult = ZalvaRel.Configuration.DBMgr.InsertSingle(dataCommand, schedule);

        if (insertResult.HasValue)
        {
            // This is set before the children are written because each child binds
            // schedule.IdSchedule as @idschedule.
            schedule.IdSchedule = insertResult.Value;

            if (!schedule.TimeFrames.IsNullOrEmpty())
                foreach (var tf in schedule.TimeFrames)
                    SaveSchedule(dataCommand, tf, schedule);

            if (!schedule.Actions.IsNullOrEmpty())
                foreach (var a in schedule.Actions)
                    SaveSchedule(dataCommand, a, schedule);

            if (!schedule.SpecialDays.IsNullOrEmpty())
                foreach (var sd in schedule.SpecialDays)
                    SaveSchedule(dataCommand, sd, schedule);
        }
    }

    private static void SaveSchedule(IDbCommand dataCommand, TimeFrame timeFrame, Schedule schedule)
    {
        // The time frame id is formatted into the command text, and the schedule id and the frame
        // fields are bound as parameters.
        dataCommand.CommandText = string.Format(FIND_TIMEFRAME_QUERY, timeFrame.TimeFrameId);
        // The command is shared with earlier calls, so parameters left over from them are cleared
        // first.
        dataCommand.Parameters.Clear();
        dataCommand.AddParameter("@idschedule", DbType.Int32).Value = schedule.IdSchedule;
        dataCommand.AddParameter("@active", DbType.Boolean).Value = timeFrame.Active;
        dataCommand.AddParameter("@start_time", DbType.Int32).Value = timeFrame.StartTime;
        dataCommand.AddParameter("@end_time", DbType.Int32).Value = timeFrame.EndTime;
        dataCommand.AddParameter("@monday", DbType.Boolean).Value = timeFrame.Monday;
        dataCommand.AddParameter("@tuesday", DbType.Boolean).Value = timeFrame.Tuesday;
        dataCommand.AddParameter("@wednesday", DbType.Boolean).Value = timeFrame.Wednesday;
        dataCommand.AddParameter("@thursday", DbType.Boolean).Value = timeFrame.Thursday;
        dataCommand.AddParameter("@friday", DbType.Boolean).Value = timeFrame.Friday;
        dataCommand.AddParameter("@saturday", DbType.Boolean).Value = timeFrame.Saturday;
        dataCommand.AddParameter("@sunday", DbType.Boolean).Value = timeFrame.Sunday;

        dataCommand.ExecuteNonQuery();
    }

    private static void SaveSchedule(IDbCommand dataCommand, Action action, Schedule schedule)
    {
        dataCommand.CommandText = string.Format(FIND_ACTION_QUERY, action.ActionId);
        dataCommand.Parameters.Clear();
        dataCommand.AddParameter("@idschedule", DbType.Int32).Value = schedule.IdSchedule;
        dataCommand.AddParameter("@active", DbType.Boolean).Value = action.Active;
        dataCommand.AddParameter("@action_name", DbType.String).Value = action.Name;
        // After the action row is written, its function data goes through ActionWriter with the
        // action code mapped from ActionId and the schedule's panel and index.
        dataCommand.ExecuteNonQuery();

        FunctionData funcData = action.GetFunctionData();
        int actionid = ActionCodeMapper.GetActionCode(action.ActionId);
        ActionWriter.InsertFunctionData(funcData, schedule.IdPanel, schedule.IdIndex, actionid, dataCommand);

        var doorGroupsData = action.GetDoorGroupsData();

        if (!doorGroupsData.IsNullOrEmpty())
        {
            // Each door group entry is stamped with the new schedule id before the bulk insert; a
            // null or empty list is skipped.
            foreach (var d in doorGroupsData)
                d.ScheduleId = schedule.IdSchedule;

            ZalvaRel.Configuration.DBMgr.InsertList(dataCommand, doorGroupsData);
        }
    }

    private static void SaveSchedule(IDbCommand dataCommand, SpecialDay specialDay, Schedule schedule)
    {
        dataCommand.CommandText = string.Format(FIND_SPECIAL_DAY_QUERY, specialDay.SpecialDayId);
        dataCommand.Parameters.Clear();
        dataCommand.AddParameter("@idschedule", DbType.Int32).Value = schedule.IdSchedule;
        dataCommand.AddParameter("@active", DbType.Boolean).Value = specialDay.Active;
        dataCommand.AddParameter("@start_time", DbType.Int32).Value = specialDay.StartTime;
        dataCommand.AddParameter("@end_time", DbType.Int32).Value = specialDay.EndTime;
        dataCommand.ExecuteNonQuery();
    }

    public static List<Schedule> LoadSchedules(IUdFailureLog failureLog, IDbCommand dataCommand, int idIndex)
    {
        dataCommand.Parameters.Clear();
        dataCommand.CommandText = SELECT_ALL_SCHEDULES_QUERY;
        dataCommand.AddParameter("@idindex", DbType.Int32).Value = idIndex;

        var scheduleList = ZalvaRel.Configuration.DBMgr.GetList<Schedule>(failureLog, dataCommand);

        foreach (var schedule in scheduleList)
        {
            schedule.SetTimeFrames(GetTimeFrameList(failureLog, dataCommand, schedule.IdSchedule), false);
            schedule.SetActions(GetActionList(failureLog, dataCommand, schedule.IdSchedule), false);
            schedule.SetSpecialDays(GetSpecialDayList(failureLog, dataCommand, schedule.IdSchedule), false);
        }

        return scheduleList;
    }

    public static Schedule LoadSchedule(IUdFailureLog failureLog, IDbCommand dataCommand, int idSchedule)
    {
        dataCommand.Parameters.Clear();
        dataCommand.CommandText = SELECT_SCHEDULE_BY_ID_QUERY;
        dataCommand.AddParameter("@idschedule", DbType.Int32).Value = idSchedule;
        // The same schedule id is then used for the three child loads, each of which clears and
        // rewrites the shared command.
        var schedule = ZalvaRel.Configuration.DBMgr.GetSingle<Schedule>(failureLog, dataCommand);

        schedule.SetTimeFrames(GetTimeFrameList(failureLog, dataCommand, idSchedule), false);
        schedule.SetActions(GetActionList(failureLog, dataCommand, idSchedule), false);
        schedule.SetSpecialDays(GetSpecialDayList(failureLog, dataCommand, idSchedule), false);

        return schedule;
    }

    private static List<TimeFrame> GetTimeFrameList(IUdFailureLog failureLog, IDbCommand dataCommand, int scheduleId)
    {
        var tfList = new List<TimeFrame>();
        var queryFormat = FIND_TIMEFRAMES_BY_SCHEDULE_ID_QUERY;

        // The slot number i is formatted into the command text. One entry is added per slot,
        // whatever GetSingle returns for it, so the list length always equals MaxTimeFrames.
        for (int i = 1; i <= ScheduleInfoBuilder.MaxTimeFrames; i++)
        {
            dataCommand.Parameters.Clear();
            dataCommand.CommandText = string.Format(queryFormat, i);
            dataCommand.AddParameter("@idschedule", DbType.Int32).Value = scheduleId;

            var tf = ZalvaRel.Configuration.DBMgr.GetSingle<TimeFrame>(failureLog, dataCommand);

            tfList.Add(tf);
        }

        return tfList;
    }

    private static List<Action> GetActionList(IUdFailureLog failureLog, IDbCommand dataCommand, int scheduleId)
    {
        var aList = new List<Action>();
        var queryFormat = SELECT_ACTIONS_BY_SCHEDULE_ID_QUERY;

        // The pattern is the same as for time frames: one query per action slot, and the list
        // length equals MaxActions.
        for (int i = 1; i <= ScheduleInfoBuilder.MaxActions; i++)
        {
            dataCommand.Parameters.Clear();
            dataCommand.CommandText = string.Format(queryFormat, i);
            dataCommand.AddParameter("@idschedule", DbType.Int32).Value = scheduleId;

            Action a = ZalvaRel.Configuration.DBMgr.GetSingle<Action>(failureLog, dataCommand);
            aList.Add(a);
        }

        return aList;
    }

    private static List<SpecialDay> GetSpecialDayList(IUdFailureLog failureLog, IDbCommand dataCommand, int scheduleId)
    {
        var sdList = new List<SpecialDay>();
        var queryFormat = SELECT_SPECIAL_DAYS_BY_SCHEDULE_ID_QUERY;

        // The pattern is the same again: one query per special day slot, and the list length
        // equals MaxSpecialDays.
        for (int i = 1; i <= ScheduleInfoBuilder.MaxSpecialDays; i++)
        {
            dataCommand.Parameters.Clear();
            dataCommand.CommandText = string.Format(queryFormat, i);
            dataCommand.AddParameter("@idschedule", DbType.Int32).Value = scheduleId;

            SpecialDay sd = ZalvaRel.Configuration.DBMgr.GetSingle<SpecialDay>(failureLog, dataCommand);
            sdList.Add(sd);
        }

        return sdList;
    }

    /// <summary>
    /// Returns exactly MaxTimeFrames entries ordered by TimeFrameId from 1 to the maximum. Ids
    /// outside that range are dropped, and SingleOrDefault throws if two frames share an id. For
    /// example, ids {3, 1} with a maximum of 4 give [1, default 2, 3, default 4].
    /// </summary>
    public static List<TimeFrame> FillActions(List<TimeFrame> timeFrames)
    {
        var sortedTf = new List<TimeFrame>();

        for (int i = 1; i <= ScheduleInfoBuilder.MaxTimeFrames; i++)
        {
            var tf = timeFrames.Where(delegate (TimeFrame timeFrame) { return timeFrame.TimeFrameId == i; }).SingleOrDefault();

            if (tf == null)
            {
                // A missing slot gets an inactive frame with StartTime 1440, EndTime 0 and every
                // weekday set to true.
                tf = new TimeFrame()
                {
                    TimeFrameId = i,
                    Active = false,
                    StartTime = 1440,
                    EndTime = 0,
                    Monday = true,
                    Tuesday = true,
                    Wednesday = true,
                    Thursday = true,
                    Friday = true,
                    Saturday = true,
                    Sunday = true
                };
            }

            sortedTf.Add(tf);
        }

        return sortedTf;
    }

    /// <summary>
    /// Returns exactly MaxActions entries ordered by ActionId; a duplicate id makes SingleOrDefault
    /// throw, and ids outside 1 to MaxActions are dropped.
    /// </summary>
    public static List<Action> FillActions(List<Action> actions)
    {
        var sortedA = new List<Action>();

        for (int i = 1; i <= ScheduleInfoBuilder.MaxActions; i++)
        {
            var a = actions.Where(delegate (Action action) { return action.ActionId == i; })
                            .SingleOrDefault();

            if (a == null)
            {
                a = new Action()
                {
                    ActionId = i,
                    Active = false,
                    Name = string.Empty,
                };

                // Each default action gets EventOutput function data with the three other
                // arguments null, so padded slots still carry a function type.
                a.SetFunctionData(BraleNix.Utilities.FunctionType.EventOutput, null, null, null);
            }

            sortedA.Add(a);
        }

        return sortedA;
    }

    /// <summary>
    /// Returns exactly MaxSpecialDays entries ordered by SpecialDayId, padding gaps with inactive
    /// days that have StartTime 1440 and EndTime 0; a duplicate id throws.
    /// </summary>
    public static List<SpecialDay> FillActions(List<SpecialDay> specialDays)
    {
        var sortedSd = new List<SpecialDay>();

        for (int i = 1; i <= ScheduleInfoBuilder.MaxSpecialDays; i++)
        {
            var sp = specialDays.Where(delegate (SpecialDay specialDay) { return specialDay.SpecialDayId == i; })
                            .SingleOrDefault();

            if (sp == null)
            {
                sp = new SpecialDay()
                {
                    SpecialDayId = i,
                    Active = false,
                    StartTime = 1440,
                    EndTime = 0
                };
            }

            sortedSd.Add(sp);
        }

        return sortedSd;
    }

    #endregion
}
