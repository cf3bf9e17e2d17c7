// Joined from EvteTix 012 (ScheduleStore.cs) into the BraleNix family for its calendar service (CalendarEventService):
// the schedules of 004's ScheduleRepository and ScheduleInfoBuilder as the calendar editor shows them. 012's maps are
// BraleNix's (ScheduleInfoBuilder.Maps.cs): the action ids are FunctionTypeMapper's, the swapped lists DeviceMapper.IsSync's,
// the supported actions DeviceMapper's; the function entries are ActionWriter's, the period AdditionalRecord (012's
// ValidityPeriod), and the door-group action is the camera's (012's OpenDoorGroup).
using System.Collections.Generic;
using System.Data;
using System.Linq;
using BraleNix.ConfigurationControl.DoorGroupsSchedules.Entities;
using BraleNix.ConfigurationControl.Functions;
using BraleNix.Utilities;
using Components.Api.Models;
using UdPluginApi.Utilities;
using ZalvaRel.Configuration;
using ZalvaRel.Extensions;
using Action = BraleNix.ConfigurationControl.Schedules.Entities.Action;
using Entities = BraleNix.ConfigurationControl.Schedules.Entities;
using Schedule = Components.Api.Models.Schedule;
using SpecialDay = Components.Api.Models.SpecialDay;
using TimeFrame = Components.Api.Models.TimeFrame;

internal sealed class ScheduleStore
{
    private readonly IUdFailureLog mLog;
    private readonly int mPanelId;
    private readonly IDbConnection mDbConn;
    private readonly ScheduleInfoBuilder mFData;

    public ScheduleStore(IUdFailureLog log, int panelId, IDbConnection dbConn, ScheduleInfoBuilder fData)
    {
        mLog = log;
        mPanelId = panelId;
        mDbConn = dbConn;
        mFData = fData;
    }

    /// <summary>
    /// Database read.
    /// </summary>
    public Dictionary<int, Schedule> LoadSchedules()
    {
        using (var command = mDbConn.CreateCommand())
        {
            var schedulesEntities = ScheduleRepository.LoadSchedules(mLog, command, mPanelId);
            // Throws if two loaded schedules share the same Index, since the dictionary is keyed by it.
            var ret = schedulesEntities.Select(ConvertEntityToClass).ToDictionary(ci => ci.Index);
            var functions = ActionWriter.LoadAssignments(command, mPanelId);

            // Order matters: this pass rewrites each action's FunctionId into the calendar id space, which the support
            // filter and the door-group pass both read back.
            BuildMatrix(ret, functions);
            RemoveActionsThatAreNotSupported(ret);
            BuildMatrix(ret, command);

            return ret;
        }
    }

    /// <summary>
    /// Database write.
    /// </summary>
    public bool WriteData(Schedule schedule)
    {
        using (var command = mDbConn.CreateCommand())
        {
            var panelSchedule = ConvertClassToEntity(schedule);
            ScheduleRepository.SaveSchedule(command, panelSchedule);
        }
        return true;
    }

    /// <summary>
    /// Delete schedule in db along with schedule children.
    /// </summary>
    public bool DeleteSchedule(int id)
    {
        using (var command = mDbConn.CreateCommand())
        {
            command.AddParameter("@ID_PANEL", DbType.Int32).Value = mPanelId;
            command.AddParameter("@INDEX", DbType.Int32).Value = id;

            DBMgr.ModifyData(command, "DELETE FROM SCHEDULES WHERE ID_PANEL = @ID_PANEL AND ID_INDEX = @INDEX;");
        }
        return true;
    }

    /// <summary>
    /// Converts the database schedule functions to SDK function objects.
    /// </summary>
    private void BuildMatrix(Dictionary<int, Schedule> schedules, List<ActionCodeMapper> functions)
    {
        foreach (var pair in from sched in schedules.Values
                             from command in sched.Actions
                             select new { sched, command })
        {
            var command = pair.command;
            // The action's function is saved under the schedule's index and the action's slot code; actions with no
            // matching entry keep their stored id and empty selections.
            var function = functions.SingleOrDefault(func => func.GetPeriod().GetId() == pair.sched.Index && func.GetSlot() == command.FunctionId);

            if (function == null) continue;
            var type = (FunctionType)function.GetFunctionData().Function;
            command.FunctionId = FunctionTypeMapper.ToValue(type);

            // The synchronised relays swap the roles of the two selection lists: mode goes in SelectedParam1 and the
            // devices in SelectedParam2, mirrored on save.
            if (DeviceMapper.IsSync(type))
            {
                command.SelectedParam1 = CreateMatrixSelectionList(function.GetFunctionData());
                command.SelectedParam2 = GetDeviceNumbers(function.GetFunctionData());
                // Removes the value 1 from the mode list, not the element at index 1.
                command.SelectedParam1.Remove((int)ActExpModuleRelayIntervalParams.IntervalStart);
            }
            else
            {
                command.SelectedParam1 = GetDeviceNumbers(function.GetFunctionData());
                command.SelectedParam2 = CreateMatrixSelectionList(function.GetFunctionData());
            }
        }
    }

    private void RemoveActionsThatAreNotSupported(Dictionary<int, Schedule> schedules)
    {
        foreach (var command in schedules.Values)
        {
            // Replaces each Actions list with a filtered copy, so only the actions the editor offers survive the load.
            command.Actions = command.Actions.Where(obj => DeviceMapper.GetATSDevice((FunctionType)obj.FunctionId) != null).ToList();
        }
    }

    /// <summary>
    /// The devices Action.SetFunctionData stores: its first device.
    /// </summary>
    private static List<int> GetDeviceNumbers(FunctionData function)
    {
        return new List<int> { function.DeviceIndex };
    }

    /// <summary>
    /// Returns an empty list when the function has no modes or the mode cannot be resolved, otherwise a single mode
    /// index.
    /// </summary>
    private List<int> CreateMatrixSelectionList(FunctionData function)
    {
        var tagListTmp = new List<int>();

        if (!mFData.GetFunctionModes2().GetFunctionModes((FunctionType)function.Function).IsNullOrEmpty())
        {
            var modeIndex = mFData.GetFunctionModes2().GetModeIndex((FunctionType)function.Function, function.Mode, function.DeviceIndex);

            if (modeIndex != null)
            {
                tagListTmp.Add(modeIndex.Value);
            }
        }

        return tagListTmp;
    }

    private void BuildMatrix(Dictionary<int, Schedule> schedules, IDbCommand command)
    {
        foreach (var sched in schedules.Values)
        {
            foreach (var action in sched.Actions)
            {
                // Only the camera's door-group actions get a matrix; all other actions leave Matrix untouched.
                if ((FunctionType)action.FunctionId != FunctionType.ActCameraTakePicture) continue;

                // The ordinal of the period loaded for this schedule index is used both to load cells and to filter them
                // by door group.
                var id = AdditionalRecord.Load(mLog, command, sched.Index).GetStdPointPropLine();
                var doorGplDoorScheduleList = new DoorGroupScheduleCells(mLog, command, id, mPanelId);

                action.Matrix = doorGplDoorScheduleList.LoadDoorGroupSchedules(command, mPanelId, id)
                    .Where(d => d.IdDoorGroup == id)
                    .Select(ConvertEntityToClass).ToList();
            }
        }
    }

    /// <summary>
    /// Inactive time frames, actions and special days are dropped here, so they never reach the caller.
    /// </summary>
    private Schedule ConvertEntityToClass(Entities.Schedule priSchedule)
    {
        return new Schedule
        {
            Index = priSchedule.IdIndex,
            Name = priSchedule.Name,
            Description = priSchedule.Description,
            FilterIndex = priSchedule.Filter,
            Active = priSchedule.Active,
            Start = priSchedule.StartDate,
            End = priSchedule.EndDate,

            TimeFrames = priSchedule.TimeFrames.Where(obj => obj.Active).Select(ConvertEntityToClass).ToList(),
            Actions = priSchedule.Actions.Where(obj => obj.Active).Select(ConvertEntityToClass).ToList(),
            SpecialDays = priSchedule.SpecialDays.Where(obj => obj.Active).Select(ConvertEntityToClass).ToList()
        };
    }

    /// <summary>
    /// Children are written back marked active, because inactive ones were already filtered out on load.
    /// </summary>
    private Entities.Schedule ConvertClassToEntity(Schedule priSchedule)
    {
        var schedule = new Entities.Schedule
        {
            IdPanel = mPanelId,
            IdIndex = priSchedule.Index,
            Name = priSchedule.Name,
            Description = priSchedule.Description,
            Filter = priSchedule.FilterIndex,
            Active = priSchedule.Active,
            StartDate = priSchedule.Start,
            EndDate = priSchedule.End
        };
        schedule.SetTimeFrames(priSchedule.TimeFrames.Select(ConvertClassToEntity).ToList(), true);
        schedule.SetActions(priSchedule.Actions.Select(ConvertClassToEntity).ToList(), true);
        schedule.SetSpecialDays(priSchedule.SpecialDays.Select(ConvertClassToEntity).ToList(), true);

        return schedule;
    }

    private TimeFrame ConvertEntityToClass(Entities.TimeFrame objTimeFrame)
    {
        var timeFrame = new TimeFrame();
        timeFrame.Index = objTimeFrame.TimeFrameId;
        timeFrame.StartTime = objTimeFrame.StartTime;
        timeFrame.EndTime = objTimeFrame.EndTime;
        timeFrame.Days = new List<int>();

        // Day numbers run 0 for Monday to 6 for Sunday, unlike System.DayOfWeek where Sunday is 0.
        if (objTimeFrame.Monday) timeFrame.Days.Add(0);
        if (objTimeFrame.Tuesday) timeFrame.Days.Add(1);
        if (objTimeFrame.Wednesday) timeFrame.Days.Add(2);
        if (objTimeFrame.Thursday) timeFrame.Days.Add(3);
        if (objTimeFrame.Friday) timeFrame.Days.Add(4);
        if (objTimeFrame.Saturday) timeFrame.Days.Add(5);
        if (objTimeFrame.Sunday) timeFrame.Days.Add(6);

        return timeFrame;
    }

    private Entities.TimeFrame ConvertClassToEntity(TimeFrame objTimeFrame)
    {
        var timeFrame = new Entities.TimeFrame
        {
            Active = true,
            TimeFrameId = objTimeFrame.Index,
            StartTime = objTimeFrame.StartTime,
            EndTime = objTimeFrame.EndTime
        };

        //From day list convert to an array of booleans.
        foreach (var day in objTimeFrame.Days)
        {
            // Values outside 0 to 6 are ignored and set no day.
            switch (day)
            {
                case 0:
                    timeFrame.Monday = true;
                    break;
                case 1:
                    timeFrame.Tuesday = true;
                    break;
                case 2:
                    timeFrame.Wednesday = true;
                    break;
                case 3:
                    timeFrame.Thursday = true;
                    break;
                case 4:
                    timeFrame.Friday = true;
                    break;
                case 5:
                    timeFrame.Saturday = true;
                    break;
                case 6:
                    timeFrame.Sunday = true;
                    break;
            }
        }

        return timeFrame;
    }

    private Components.Api.Models.Action ConvertEntityToClass(Action action)
    {
        return new Components.Api.Models.Action
        {
            Index = action.ActionId,
            Name = action.Name,
            FunctionId = ActionCodeMapper.GetActionCode(action.ActionId)
        };
    }

    private Action ConvertClassToEntity(Components.Api.Models.Action action)
    {
        var sdkAction = new Action();
        sdkAction.Active = true;
        sdkAction.ActionId = action.Index;
        sdkAction.Name = action.Name;
        // The calendar id set by BuildMatrix is the function type saved.
        var type = (FunctionType)action.FunctionId;
        List<int> selParam;
        int? mode;

        if (DeviceMapper.IsSync(type))
        {
            selParam = action.SelectedParam2;
            // Only the first entry of the mode list is stored; an empty or null list saves no mode.
            mode = action.SelectedParam1.IsNullOrEmpty() ? (int?)null : action.SelectedParam1[0];
        }
        else
        {
            selParam = action.SelectedParam1;
            mode = action.SelectedParam2.IsNullOrEmpty() ? (int?)null : action.SelectedParam2[0];
        }

        sdkAction.SetFunctionData(type, selParam, mode, mFData.GetFunctionModes2());

        // Door-group data is set only when a matrix is present, so a null or empty matrix writes none.
        if (!action.Matrix.IsNullOrEmpty())
        {
            sdkAction.SetDoorGroupsData(action.Matrix.Select(ConvertClassToEntity).ToList());
        }

        return sdkAction;
    }

    private DoorGroupsData ConvertClassToEntity(IntPair intPair)
    {
        return new DoorGroupsData()
        {
            IdDoor = mFData.GetDoorData().GetDoors().Where(d => d.IdIndex == intPair.SelectedParam2).Single().IdDoor,
            IdDoorGroup = mFData.GetDoorData().GetDoorGroups().Where(d => d.IdIndex == intPair.SelectedParam1).Single().IdDoorGroup
        };
    }

    private SpecialDay ConvertEntityToClass(Entities.SpecialDay timeFrame)
    {
        return new SpecialDay
        {
            Index = timeFrame.SpecialDayId,
            StartTime = timeFrame.StartTime,
            EndTime = timeFrame.EndTime
        };
    }

    private Entities.SpecialDay ConvertClassToEntity(SpecialDay oSpecialDay)
    {
        return new Entities.SpecialDay
        {
            Active = true,
            SpecialDayId = oSpecialDay.Index,
            StartTime = oSpecialDay.StartTime,
            EndTime = oSpecialDay.EndTime
        };
    }

    /// <summary>
    /// SelectedParam1 holds the door-group index and SelectedParam2 the door index, matching the reverse conversion on
    /// save.
    /// </summary>
    private IntPair ConvertEntityToClass(DoorGroupDoorSchedule dgSchedule)
    {
        return new IntPair()
        {
            SelectedParam1 = dgSchedule.DoorGroupIdIndex,
            SelectedParam2 = dgSchedule.DoorIdIndex
        };
    }
}
