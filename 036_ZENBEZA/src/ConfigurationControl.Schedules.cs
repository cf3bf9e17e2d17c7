/*
 * Saves and reloads a panel's schedules, each made of fixed numbered slots: four time frames,
 * twenty actions and eight special days. SaveSchedule inserts the schedule row through DBMgr and
 * copies the returned key onto the entity. It then upserts each child row, keyed by that schedule
 * id and its slot number; actions also write function data and door-group rows. GetSchedules and
 * GetSchedule read schedule rows, query every slot number one at a time and attach the results
 * through the Set methods. The Create methods pad a partial list out to the full slot count with
 * inactive defaults, and the database methods all run on the caller's single IDbCommand.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using ZENBEZA.ConfigurationControl.DoorGroupsSchedules.Entities;
using ZENBEZA.Config;
using ZENBEZA.ConfigurationControl.Schedules;
using ZENBEZA.ConfigurationControl.Schedules.Entities;
using ZENBEZA.Utilities;
using ZalvaRel.Extensions;
using UdPluginApi.Utilities;
using ZalvaRel.Configuration;
using Action = ZENBEZA.ConfigurationControl.Schedules.Entities.Action;
using Schedules = ZENBEZA.ConfigurationControl.Schedules;

internal static class ScheduleRepository2
{
    /// <summary>
    /// Save Schedule  
    /// </summary>
    /// <param name="cmd"></param>
    /// <param name="schedule"></param>
    public static void SaveSchedule(IDbCommand cmd, Schedules.Entities.Schedule schedule)
    {
        // InsertSingle yields a nullable key; when it is null the whole block is skipped, so no
        // child rows are written for a schedule that received no key.
        var idSchedule = DBMgr.InsertSingle(cmd, schedule);
        if (idSchedule != null)
        {
            // Every child row below is keyed by this value, so it has to be assigned before any of
            // the three loops runs.
            schedule.IdSchedule = idSchedule.Value;

            // Save time frames
            if (!schedule.TimeFrames.IsNullOrEmpty())
            {
                foreach (var timeFrame in schedule.TimeFrames)
                {
                    // Overload resolution picks the time-frame version from the element type; the
                    // actions and special days below reach their own overloads the same way.
                    SaveSchedule(cmd, timeFrame, schedule);
                }
            }

            // Save Actions
            if (!schedule.Actions.IsNullOrEmpty())
            {
                foreach (var action in schedule.Actions)
                {
                    SaveSchedule(cmd, action, schedule);
                }
            }

            // Save special days
            if (!schedule.SpecialDays.IsNullOrEmpty())
            {
                foreach (var specialDay in schedule.SpecialDays)
                {
                    SaveSchedule(cmd, specialDay, schedule);
                }
            }
        }
    }

    /// <summary>
    /// Save Schedule
    /// </summary>
    /// <param name="cmd"></param>
    /// <param name="timeFrame"></param>
    /// <param name="schedule"></param>
    private static void SaveSchedule(IDbCommand cmd, Schedules.Entities.TimeFrame timeFrame, Schedules.Entities.Schedule schedule)
    {
        // Firebird's UPDATE OR INSERT ... MATCHING updates the row whose IdSchedule and IdType
        // match, or inserts one when none does. Saving a schedule again therefore rewrites its
        // slots instead of adding duplicates. The slot number is placed in the statement text, and
        // the other values are bound as parameters.
        cmd.CommandText = $"UPDATE OR INSERT INTO [TimeFrame] ([IdSchedule], [IdType], [Active], [Start], [End], [Monday], [Tuesday], [Wednesday], [Thursday], [Friday], [Saturday], [Sunday]) VALUES (@IdSchedule, {timeFrame.TimeFrameId}, @Active, @Start, @End, @Monday, @Tuesday, @Wednesday, @Thursday, @Friday, @Saturday, @Sunday) MATCHING(IdSchedule, IdType)";

        // The command still carries the parameters of whatever statement last ran on it, so they
        // are cleared before the new set is bound.
        cmd.Parameters.Clear();
        cmd.AddParameter("@IdSchedule", DbType.Int32).Value = schedule.IdSchedule;
        cmd.AddParameter("@Active", DbType.Boolean).Value = timeFrame.Active;
        cmd.AddParameter("@Start", DbType.Int32).Value = timeFrame.StartTime;
        cmd.AddParameter("@End", DbType.Int32).Value = timeFrame.EndTime;
        cmd.AddParameter("@Monday", DbType.Boolean).Value = timeFrame.Monday;
        cmd.AddParameter("@Tuesday", DbType.Boolean).Value = timeFrame.Tuesday;
        cmd.AddParameter("@Wednesday", DbType.Boolean).Value = timeFrame.Wednesday;
        cmd.AddParameter("@Thursday", DbType.Boolean).Value = timeFrame.Thursday;
        cmd.AddParameter("@Friday", DbType.Boolean).Value = timeFrame.Friday;
        cmd.AddParameter("@Saturday", DbType.Boolean).Value = timeFrame.Saturday;
        cmd.AddParameter("@Sunday", DbType.Boolean).Value = timeFrame.Sunday;

        cmd.ExecuteNonQuery();
    }

    /// <summary>
    /// Save Schedule  
    /// </summary>
    /// <param name="cmd"></param>
    /// <param name="action"></param>
    /// <param name="schedule"></param>
    private static void SaveSchedule(IDbCommand cmd, Action action, Schedules.Entities.Schedule schedule)
    {
        cmd.CommandText = $"UPDATE OR INSERT INTO [Action] ([IdSchedule], [IdType], [Active], [Name]) VALUES (@IdSchedule, {action.ActionId}, @Active, @Name) MATCHING(IdSchedule, IdType)";

        cmd.Parameters.Clear();
        cmd.AddParameter("@IdSchedule", DbType.Int32).Value = schedule.IdSchedule;
        cmd.AddParameter("@Active", DbType.Boolean).Value = action.Active;
        cmd.AddParameter("@Name", DbType.String).Value = action.Name;

        // The action row is written first; the function-data and door-group steps that follow
        // reuse the same command, replacing its text and parameters.
        cmd.ExecuteNonQuery();

        // IDFunctions
        var functionData = action.GetFunctionData();
        // The function slot is derived from the action's number, and the data is stored under the
        // schedule's panel and index.
        var idFunctions = FunctionSlot.EncodeSlot(action.ActionId);
        FunctionDataQueries.SaveFunctionData(functionData, schedule.IdPanel, schedule.IdIndex, idFunctions, cmd);

        //DoorGroup
        var doorGroups = action.GetDoorGroupsData();
        // Door groups are written only when the action has some. Each one is first stamped with
        // the schedule key, so the inserted rows point at this schedule.
        if (!doorGroups.IsNullOrEmpty())
        {
            foreach (DoorGroupsData doorGroup in doorGroups)
            {
                doorGroup.ScheduleId = schedule.IdSchedule;
            }
            DBMgr.InsertList(cmd, doorGroups);
        }
       
    }

    /// <summary>
    /// Save Schedule
    /// </summary>
    /// <param name="cmd"></param>
    /// <param name="specialDay"></param>
    /// <param name="schedule"></param>
    private static void SaveSchedule(IDbCommand cmd, SpecialDay specialDay, Schedules.Entities.Schedule schedule)
    {
        // The same upsert rule as for time frames, keyed on IdSchedule and IdType, but a special
        // day stores only Active, Start and End.
        cmd.CommandText = $"UPDATE OR INSERT INTO [SpecialDays] ([IdSchedule], [IdType], [Active], [Start], [End]) VALUES (@IdSchedule, {specialDay.SpecialDayId}, @Active, @Start, @End) MATCHING(IdSchedule, IdType)";

        cmd.Parameters.Clear();
        cmd.AddParameter("@IdSchedule", DbType.Int32).Value = schedule.IdSchedule;
        cmd.AddParameter("@Active", DbType.Boolean).Value = specialDay.Active;
        cmd.AddParameter("@Start", DbType.Int32).Value = specialDay.StartTime;
        cmd.AddParameter("@End", DbType.Int32).Value = specialDay.EndTime;

        cmd.ExecuteNonQuery();
    }

    /// <summary>
    /// Get Schedules
    /// </summary>
    /// <param name="log"></param>
    /// <param name="cmd"></param>
    /// <param name="idPanel"></param>
    /// <returns></returns>
    public static List<Schedules.Entities.Schedule> GetSchedules(IUdFailureLog log, IDbCommand cmd, int idPanel)
    {
        cmd.Parameters.Clear();
        // The table name carries the DBBConstants.ModelName prefix, and only the panel id is
        // bound.
        cmd.CommandText = $"SELECT * FROM {DBBConstants.ModelName}_Schedules WHERE IdPanel = @IdPanel";
        cmd.AddParameter("@IdPanel", DbType.Int32).Value = idPanel;
        var schedules = DBMgr.GetList<Schedules.Entities.Schedule>(log, cmd);
        // Each schedule costs 32 more queries (4 time frames + 20 actions + 8 special days). For
        // example, a panel with 3 schedules runs 1 + 3 × 32 = 97 queries in total.
        foreach (var schedule in schedules)
        {
            schedule.SetTimeFrames(GetTimeFrames(log, cmd, schedule.IdSchedule), false);
            schedule.SetActions(GetAction(log, cmd, schedule.IdSchedule), false);
            schedule.SetSpecialDays(GetSpecialDays(log, cmd, schedule.IdSchedule), false);
        }

        return schedules;
    }

    /// <summary>
    /// Get Schedule  
    /// </summary>
    /// <param name="log"></param>
    /// <param name="cmd"></param>
    /// <param name="idSchedule"></param>
    /// <returns></returns>
    public static Schedules.Entities.Schedule GetSchedule(IUdFailureLog log, IDbCommand cmd, int idSchedule)
    {
        cmd.Parameters.Clear();
        cmd.CommandText = $"SELECT * FROM {DBBConstants.ModelName}_Schedules WHERE IdSchedule = @IdSchedule";
        cmd.AddParameter("@IdSchedule", DbType.Int32).Value = idSchedule;
        var schedule = DBMgr.GetSingle<Schedules.Entities.Schedule>(log, cmd);
        // Children are loaded with the requested idSchedule rather than a key read back from the
        // row; for a matching row the two values are equal.
        schedule.SetTimeFrames(GetTimeFrames(log, cmd, idSchedule), false);
        schedule.SetActions(GetAction(log, cmd, idSchedule), false);
        schedule.SetSpecialDays(GetSpecialDays(log, cmd, idSchedule), false);

        return schedule;
    }

    /// <summary>
    /// Get Time Frames
    /// </summary>
    /// <param name="log"></param>
    /// <param name="cmd"></param>
    /// <param name="scheduleId"></param>
    /// <returns></returns>
    private static List<Schedules.Entities.TimeFrame> GetTimeFrames(IUdFailureLog log, IDbCommand cmd, Int32 scheduleId)
    {
        var timeFrames = new List<Schedules.Entities.TimeFrame>();

        // The doubled braces leave a literal {0} in the interpolated string, and string.Format
        // fills it with the slot number on each pass.
        var query = $"SELECT * FROM {DBBConstants.ModelName}_TimeFrame WHERE IdSchedule = @IdSchedule AND IdType = {{0}}";
        // Slots 1 to 4 are fetched with one query each. Every result is appended in slot order, so
        // the list always holds four entries, with position i-1 holding slot i.
        for (var i = 1; i <= 4; i++)
        {
            cmd.Parameters.Clear();
            cmd.CommandText = string.Format(query, i);
            cmd.AddParameter("@IdSchedule", DbType.Int32).Value = scheduleId;
            var timeFrame = DBMgr.GetSingle<Schedules.Entities.TimeFrame>(log, cmd);
            timeFrames.Add(timeFrame);
        }

        return timeFrames;
    }

    /// <summary>
    /// Get Action
    /// </summary>
    /// <param name="log"></param>
    /// <param name="cmd"></param>
    /// <param name="scheduleId"></param>
    /// <returns></returns>
    private static List<Action> GetAction(IUdFailureLog log, IDbCommand cmd, Int32 scheduleId)
    {
        var actions = new List<Action>();

        var query = $"SELECT * FROM {DBBConstants.ModelName}_Action WHERE IdSchedule = @IdSchedule AND IdType = {{0}}";
        // The same one-query-per-slot pattern runs over twenty action slots, so the list always
        // has twenty entries in slot order.
        for (var i = 1; i <= 20; i++)
        {
            cmd.Parameters.Clear();
            cmd.CommandText = string.Format(query, i);
            cmd.AddParameter("@IdSchedule", DbType.Int32).Value = scheduleId;
            var action = DBMgr.GetSingle<Action>(log, cmd);
            actions.Add(action);
        }

        return actions;
    }

    /// <summary>
    /// Get Special Days  
    /// </summary>
    /// <param name="log"></param>
    /// <param name="cmd"></param>
    /// <param name="scheduleId"></param>
    /// <returns></returns>
    private static List<SpecialDay> GetSpecialDays(IUdFailureLog log, IDbCommand cmd, Int32 scheduleId)
    {
        var result = new List<SpecialDay>();

        var query = $"SELECT * FROM {DBBConstants.ModelName}_SpecialDays WHERE IdSchedule = @IdSchedule AND IdType = {{0}}";
        // Eight special-day slots are read the same way, giving an eight-entry list in slot order.
        for (var i = 1; i <= 8; i++)
        {
            cmd.Parameters.Clear();
            cmd.CommandText = string.Format(query, i);
            cmd.AddParameter("@IdSchedule", DbType.Int32).Value = scheduleId;
            var specialDay = DBMgr.GetSingle<SpecialDay>(log, cmd);
            result.Add(specialDay);
        }

        return result;
    }

    /// <summary>
    /// Create List for TimeFrame
    /// </summary>
    /// <param name="source"></param>
    /// <returns></returns>
    public static List<Schedules.Entities.TimeFrame> CreateTimeFrames(List<Schedules.Entities.TimeFrame> source)
    {
        var result = new List<Schedules.Entities.TimeFrame>();
        // Builds exactly four entries in order 1 to 4. A source item with a matching id is kept as
        // it is, and a missing slot gets an inactive default. For example, a source holding ids 2
        // and 4 yields default 1, source 2, default 3, source 4. SingleOrDefault throws when the
        // source has two items with the same id, and a null source throws as well.
        for (var i = 1; i <= 4; i++)
        {
            var timeFrame = source.Where(x => x.TimeFrameId == i).SingleOrDefault();
            if (timeFrame == null)
            {
                // The default slot is inactive with all seven days set, StartTime 1440 and EndTime
                // 0.
                timeFrame = new Schedules.Entities.TimeFrame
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
                    Sunday = true,
                };
            }

            result.Add(timeFrame);
        }

        return result;
    }

    /// <summary>
    /// Create List for Action
    /// </summary>
    /// <param name="source"></param>
    /// <returns></returns>
    public static List<Action> CreateActions(List<Action> source)
    {
        var result = new List<Action>();

        // Twenty slots are filled in order, using the same keep-or-default rule as
        // CreateTimeFrames; duplicate ActionIds in the source make SingleOrDefault throw.
        for (var i = 1; i <= 20; i++)
        {
            var action = source.Where(x => x.ActionId == i).SingleOrDefault();
            if (action == null)
            {
                action = new Action
                {
                    ActionId = i,
                    Active = false,
                    Name = string.Empty,
                };
                // A default action also gets function type NONE with no data, so it carries
                // function data like any other action when it is later saved.
                action.SetFunctionData(FunctionType.NONE, null);
            }

            result.Add(action);
        }

        return result;
    }

    /// <summary>
    /// Create List for SpecialDays
    /// </summary>
    /// <param name="source"></param>
    /// <returns></returns>
    public static List<SpecialDay> CreateSpecialDays(List<SpecialDay> source)
    {
        var result = new List<SpecialDay>();

        // Eight special-day slots are filled in order; a missing slot becomes inactive with
        // StartTime 1440 and EndTime 0, the same pair the time-frame defaults use.
        for (var i = 1; i <= 8; i++)
        {
            var specialDay = source.Where(x => x.SpecialDayId == i).SingleOrDefault();
            if (specialDay == null)
            {
                specialDay = new SpecialDay
                {
                    SpecialDayId = i,
                    Active = false,
                    StartTime = 1440,
                    EndTime = 0,
                };
            }

            result.Add(specialDay);
        }

        return result;
    }

}
