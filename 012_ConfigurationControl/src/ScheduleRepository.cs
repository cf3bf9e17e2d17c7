/*
 * Reads and writes schedules together with their numbered time frames, actions and special days
 * through one shared IDbCommand. Saving inserts the schedule row first, takes the generated id,
 * and then writes each child under that id; actions also save their function data and door-group
 * links. Loading runs one query per slot number, so every loaded child list has exactly the slot
 * count from ScheduleBuilder2. The FillMissingActions overloads turn a sparse child list into a
 * full, slot-ordered list by adding inactive placeholders. The load and insert helpers clear and
 * refill the command's text and parameters, so calls must not overlap on one command.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using ZalvaRel.Configuration;
using EvteTix.ConfigurationControl.Schedules.Entities;
using EvteTix.ConfigurationControl.Functions;
using Action = EvteTix.ConfigurationControl.Schedules.Entities.Action;
using EvteTix.ConfigurationControl.DoorGroupsSchedules.Entities;
using ZalvaRel.Extensions;
using UdPluginApi.Utilities;
using EvteTix.Utilities;
using EvteTix.Config;

internal static class ScheduleRepository
{
    public static void SaveSchedule(IDbCommand cmd, Schedule schedule)
    {
        // The result of InsertSingle is read as the new schedule id; when it is null, none of the
        // children are written.
        int? newScheduleId = (int?)DBMgr.InsertSingle(cmd, schedule);

        if (newScheduleId != null)
        {
            // The id is stored on the schedule before any child insert, because every child helper
            // binds schedule.IdSchedule as the parent id.
            schedule.IdSchedule = (int)newScheduleId;

            if (!schedule.TimeFrames.IsNullOrEmpty())
            {
                foreach (var item in schedule.TimeFrames)
                {
                    InsertTimeFrame(cmd, item, schedule);
                }
            }

            if (!schedule.Actions.IsNullOrEmpty())
            {
                foreach (var action in schedule.Actions)
                {
                    InsertAction(cmd, action, schedule);
                }
            }

            if (!schedule.SpecialDays.IsNullOrEmpty())
            {
                foreach (var item in schedule.SpecialDays)
                {
                    InsertSpecialDay(cmd, item, schedule);
                }
            }
        }
    }

    public static List<Schedule> LoadSchedules(IUdFailureLog log, IDbCommand cmd, int idPane)
    {
        cmd.Parameters.Clear();

        // Query 0 of the ScheduleDbMgr.cs.sql resource reads the schedules for the panel bound to
        // @idPanel.
        cmd.CommandText = CultureResources.GetFormatedSql("ScheduleDbMgr.cs.sql", 0x00000000);
        cmd.AddParameter(CultureResources.GetString("@idPanel"), DbType.Int32).Value = idPane;

        List<Schedule> schedules = DBMgr.GetList<Schedule>(log, cmd);
        // The child loaders rewrite the command's text and parameters on each call. The loop still
        // works because GetList has already produced the complete schedule list.
        foreach (Schedule schedule in schedules)
        {
            schedule.SetTimeFrames(getTimeFrames(log, cmd, schedule.IdSchedule),false);
            schedule.SetActions(getActions(log, cmd, schedule.IdSchedule),false);
            schedule.SetSpecialDays(getScheduleSpecialDays(log, cmd, schedule.IdSchedule),false);
        }

        return schedules;
    }

    public static Schedule LoadSchedule(IUdFailureLog log, IDbCommand cmd, int idRule)
    {
        cmd.Parameters.Clear();

        cmd.CommandText = CultureResources.GetFormatedSql("ScheduleDbMgr.cs.sql", 0x00000001);
        // The idRule argument is bound as @idSchedule and is also the schedule id for all three
        // child loads.
        cmd.AddParameter(CultureResources.GetString("@idSchedule"), DbType.Int32).Value = idRule;

        Schedule schedule = DBMgr.GetSingle<Schedule>(log, cmd);
        schedule.SetTimeFrames(getTimeFrames(log, cmd, idRule), false);
        schedule.SetActions(getActions(log, cmd, idRule), false);
        schedule.SetSpecialDays(getScheduleSpecialDays(log, cmd, idRule), false);
        return schedule;
    }

    private static List<TimeFrame> getTimeFrames(IUdFailureLog log, IDbCommand cmd, int idRule)
    {
        List<TimeFrame> result = new List<TimeFrame>();
        // The query text has a placeholder that is filled with the slot number, so each slot from
        // 1 to MaxTimeFrames is fetched by its own query.
        string commandText = CultureResources.GetFormatedSql("ScheduleDbMgr.cs.sql", 0x00000002);
        for (int index = 1; index <= ScheduleBuilder2.MaxTimeFrames; index++)
        {
            // Parameters are cleared and re-added for each slot because the text changes each
            // time. Whatever GetSingle returns is added, which keeps the list at exactly
            // MaxTimeFrames entries in slot order.
            cmd.Parameters.Clear();
            cmd.CommandText = String.Format(commandText, index);
            cmd.AddParameter(CultureResources.GetString("@idSchedule"), DbType.Int32).Value = idRule;

            TimeFrame tr = DBMgr.GetSingle<TimeFrame>(log, cmd);
            result.Add(tr);
        }
        return result;
    }

    private static List<Action> getActions(IUdFailureLog log, IDbCommand cmd, int idRule)
    {
        List<Action> result = new List<Action>();
        // This follows the same per-slot pattern as getTimeFrames, using query 3 and slots 1 to
        // MaxActions.
        string commandText = CultureResources.GetFormatedSql("ScheduleDbMgr.cs.sql", 0x00000003);
        for (int index = 1; index <= ScheduleBuilder2.MaxActions; index++)
        {
            cmd.Parameters.Clear();
            cmd.CommandText = String.Format(commandText, index);
            cmd.AddParameter(CultureResources.GetString("@idSchedule"), DbType.Int32).Value = idRule;

            Action action = DBMgr.GetSingle<Action>(log, cmd);
            result.Add(action);
        }
        return result;
    }

    private static List<SpecialDay> getScheduleSpecialDays(IUdFailureLog log, IDbCommand cmd, int idRule)
    {
        List<SpecialDay> result = new List<SpecialDay>();
        string commandText = CultureResources.GetFormatedSql("ScheduleDbMgr.cs.sql", 0x00000004);
        for (int index = 1; index <= ScheduleBuilder2.MaxSpecialDays; index++)
        {
            cmd.Parameters.Clear();
            cmd.CommandText = String.Format(commandText, index);
            cmd.AddParameter(CultureResources.GetString("@idSchedule"), DbType.Int32).Value = idRule;

            SpecialDay spDay = DBMgr.GetSingle<SpecialDay>(log, cmd);
            result.Add(spDay);
        }
        return result;
    }

    /// <summary>
    /// Returns exactly MaxTimeFrames entries, ordered by TimeFrameId. For example, with a maximum
    /// of 4 and input ids 2 and 9, the result is placeholder 1, the input's item 2, then
    /// placeholders 3 and 4; id 9 is dropped. The input must not be null, and two items sharing an
    /// id make SingleOrDefault throw.
    /// </summary>
    public static List<TimeFrame> FillMissingActions(List<TimeFrame> timeFrames)
    {
        List<TimeFrame> result = new List<TimeFrame>();
        for (int index = 1; index <= ScheduleBuilder2.MaxTimeFrames; index++)
        {
            var timeFrame = timeFrames.Where(tf => tf.TimeFrameId == index).SingleOrDefault();
            if (timeFrame == null)
            {
                // Placeholder frames are inactive, start at 1 * 24 * 60 = 1440, end at 0, and are
                // marked for all seven days.
                timeFrame = new TimeFrame
                {
                    TimeFrameId = index,
                    Active = false,
                    StartTime = 1 * 24 * 60,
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

            result.Add(timeFrame);
        }

        return result;
    }

    /// <summary>
    /// This is the action counterpart of the time frame overload: one entry per slot from 1 to
    /// MaxActions, with missing slots filled by inactive, unnamed actions.
    /// </summary>
    public static List<Action> FillMissingActions(List<Action> actions)
    {
        List<Action> result = new List<Action>();
        for (int index = 1; index <= ScheduleBuilder2.MaxActions; index++)
        {
            var action = actions.Where(tf => tf.ActionId == index).SingleOrDefault();
            if (action == null)
            {
                action = new Action
                {
                    ActionId = index,
                    Active = false,
                    Name = string.Empty,                        
                };
                
                
                // Placeholders carry the default FunctionType, with null for the other three
                // arguments of SetFunctionData.
                action.SetFunctionData(default(FunctionType), null, null, null);
            }

            result.Add(action);
        }

        return result;
    }

    /// <summary>
    /// This is the special-day counterpart: one entry per slot from 1 to MaxSpecialDays. Missing
    /// slots are inactive and get the same 1440 start and 0 end as placeholder time frames.
    /// </summary>
    public static List<SpecialDay> FillMissingActions(List<SpecialDay> specialDays)
    {
        List<SpecialDay> result = new List<SpecialDay>();
        for (int index = 1; index <= ScheduleBuilder2.MaxSpecialDays; index++)
        {
            var specialDay = specialDays.Where(spDay => spDay.SpecialDayId == index).SingleOrDefault();
            if (specialDay == null)
            {
                specialDay = new SpecialDay
                {
                    SpecialDayId = index,
                    Active = false,
                    StartTime = 1 * 24 * 60,
                    EndTime = 0
                };
            }

            result.Add(specialDay);
        }

        return result;
    }

    private static void InsertTimeFrame(IDbCommand cmd, TimeFrame timeFrame, Schedule schedule)
    {
        // TimeFrameId fills the placeholder in query 5, the same slot scheme that getTimeFrames
        // reads with.
        cmd.CommandText = String.Format(CultureResources.GetFormatedSql("ScheduleDbMgr.cs.sql", 0x00000005), timeFrame.TimeFrameId);

        cmd.Parameters.Clear();
        // Eleven values are bound: the parent schedule id, the active flag, the start and end
        // times as integers, and one flag per weekday.
        cmd.AddParameter(CultureResources.GetString("@idSchedule"), DbType.Int32).Value = schedule.IdSchedule;
        cmd.AddParameter(CultureResources.GetString("@active"), DbType.Boolean).Value = timeFrame.Active;
        cmd.AddParameter(CultureResources.GetString("@startTime"), DbType.Int32).Value = timeFrame.StartTime;
        cmd.AddParameter(CultureResources.GetString("@endTime"), DbType.Int32).Value = timeFrame.EndTime;
        cmd.AddParameter(CultureResources.GetString("@monday"), DbType.Boolean).Value = timeFrame.Monday;
        cmd.AddParameter(CultureResources.GetString("@tuesday"), DbType.Boolean).Value = timeFrame.Tuesday;
        cmd.AddParameter(CultureResources.GetString("@wednesday"), DbType.Boolean).Value = timeFrame.Wednesday;
        cmd.AddParameter(CultureResources.GetString("@thursday"), DbType.Boolean).Value = timeFrame.Thursday;
        cmd.AddParameter(CultureResources.GetString("@friday"), DbType.Boolean).Value = timeFrame.Friday;
        cmd.AddParameter(CultureResources.GetString("@saturday"), DbType.Boolean).Value = timeFrame.Saturday;
        cmd.AddParameter(CultureResources.GetString("@sunday"), DbType.Boolean).Value = timeFrame.Sunday;

        cmd.ExecuteNonQuery();
    }

    private static void InsertAction(IDbCommand cmd, Action action, Schedule schedule)
    {
        // Query 6 takes the ActionId the same way; only the parent id, active flag and name go
        // into this row.
        cmd.CommandText = String.Format(CultureResources.GetFormatedSql("ScheduleDbMgr.cs.sql", 0x00000006), action.ActionId);

        cmd.Parameters.Clear();
        cmd.AddParameter(CultureResources.GetString("@idSchedule"), DbType.Int32).Value = schedule.IdSchedule;
        cmd.AddParameter(CultureResources.GetString("@active"), DbType.Boolean).Value = action.Active;
        cmd.AddParameter(CultureResources.GetString("@name"), DbType.String).Value = action.Name;

        // The action row is written before the command is passed to SaveFunction, which receives
        // the same command object.
        cmd.ExecuteNonQuery();

        FunctionData actionAsFunction = action.GetFunctionData();

        // The function is saved under a type number derived from the action's slot id by
        // FunctionAssignment.OffsetIndex, together with the schedule's panel and index.
        int actionType = FunctionAssignment.OffsetIndex(action.ActionId);

        FunctionRepository.SaveFunction(actionAsFunction, schedule.IdPanel, schedule.IdIndex, actionType, cmd);

        List<DoorGroupsData> doorGroupsData = action.GetDoorGroupsData();            

        if (doorGroupsData.IsNullOrEmpty() == false)
        {
            // Each door-group entry is stamped with the new schedule id before InsertList, so
            // SaveSchedule must have set IdSchedule first.
            foreach (var item in doorGroupsData)
            {
                item.ScheduleId = schedule.IdSchedule;
            }
            DBMgr.InsertList<EvteTix.ConfigurationControl.DoorGroupsSchedules.Entities.DoorGroupsData>(cmd, doorGroupsData);
        }
    }

    private static void InsertSpecialDay(IDbCommand cmd, SpecialDay specialDay, Schedule schedule)
    {
        // Query 7 takes the SpecialDayId as its slot, and start and end are bound as integers like
        // those of a time frame.
        cmd.CommandText = String.Format(CultureResources.GetFormatedSql("ScheduleDbMgr.cs.sql", 0x00000007), specialDay.SpecialDayId);

        cmd.Parameters.Clear();
        cmd.AddParameter(CultureResources.GetString("@idSchedule"), DbType.Int32).Value = schedule.IdSchedule;
        cmd.AddParameter(CultureResources.GetString("@active"), DbType.Boolean).Value = specialDay.Active;
        cmd.AddParameter(CultureResources.GetString("@startTime"), DbType.Int32).Value = specialDay.StartTime;
        cmd.AddParameter(CultureResources.GetString("@endTime"), DbType.Int32).Value = specialDay.EndTime;

        cmd.ExecuteNonQuery();
    }
}
