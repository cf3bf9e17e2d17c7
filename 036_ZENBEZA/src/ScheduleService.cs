/*
 * Loads, saves and deletes the schedules of one panel, converting between stored schedule entities
 * and the API models. Loading maps repository entities, then fills each action's function data
 * from the panel's function slots, drops null actions, and finally attaches door-group matrices to
 * door-group actions. Saving maps the API model back to an entity, including the function data and
 * matrix. The panel id, connection and FunctionScheduleBuilder are shared by all these steps; the
 * builder supplies function modes and the door provider.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Components.Api.Models;
using ZENBEZA.ConfigurationControl.DoorGroupsSchedules.Entities;
using ZENBEZA.ConfigurationControl.ExternalCalendar.Enums;
using ZENBEZA.ConfigurationControl.Functions;
using ZENBEZA.Utilities;
using UdPluginApi.Utilities;
using ZalvaRel.Configuration;
using ZalvaRel.Extensions;
using EntityAction = ZENBEZA.ConfigurationControl.Schedules.Entities.Action;
using EntityTimeFrame = ZENBEZA.ConfigurationControl.Schedules.Entities.TimeFrame;
using Entities = ZENBEZA.ConfigurationControl.Schedules.Entities;
using System.Data;

internal sealed class ScheduleService
{
    private readonly IUdFailureLog _failureLog;
    private int _panelId;
    private IDbConnection _connection;
    /// <summary>
    /// Supplies the function-mode lookup used when mapping actions in both directions and the door
    /// provider that resolves matrix entries on save.
    /// </summary>
    private FunctionScheduleBuilder _sdmT;

    public ScheduleService(IUdFailureLog failureLog, int panelId, IDbConnection connection, FunctionScheduleBuilder sdmT)
    {
        _failureLog = failureLog;
        _panelId = panelId;
        _connection = connection;
        _sdmT = sdmT;
    }


    /// <summary>
    /// The steps must run in this order: the second Associate reads the FunctionId that the first
    /// Associate sets from the function slots. ToDictionary throws if two schedules share an Index.
    /// </summary>
    public Dictionary<int, Schedule> LoadSchedules()
    {
        try
        {
            using (var command = _connection.CreateCommand())
            {
                var dictionary = ScheduleRepository2.GetSchedules(_failureLog, command, _panelId).Select(Map)
                        .ToDictionary(x => x.Index);

                var functionSlots = FunctionDataQueries.LoadFunctionEntries(command, _panelId);
                Associate(dictionary, functionSlots);
                Require(dictionary);
                Associate(dictionary, command);
                return dictionary;
            }
        }
        catch (Exception)
        {
            throw;
        }
    }

    /// <summary>
    /// Returns true once the repository save completes; any failure propagates as an exception
    /// rather than false.
    /// </summary>
    public bool Save(Schedule e)
    {
        try
        {
            using (var command = _connection.CreateCommand())
            {
                var schedule = Map(e);
                ScheduleRepository2.SaveSchedule(command, schedule);
                return true;
            }
        }
        catch (Exception)
        {
            throw;
        }
    }

    /// <summary>
    /// The statement is parameterised by this service's panel id and the given index, and runs
    /// through DBMgr.ModifyData.
    /// </summary>
    public bool DeleteSchedule(int scheduleIndex)
    {
        try
        {
            using (var command = _connection.CreateCommand())
            {
                var query = StringTable.GetString2(908879402);
                command.AddParameter(StringTable.GetString2(908890857), DbType.Int32).Value = _panelId;
                command.AddParameter(StringTable.GetString2(908913337), DbType.Int32).Value = scheduleIndex;
                DBMgr.ModifyData(command, query);
                return true;
            }
        }
        catch (Exception)
        {
            throw;
        }
    }
    /// <summary>
    /// An action with no matching slot keeps the function data it had after mapping.
    /// SingleOrDefault throws if more than one slot matches the same schedule and action.
    /// </summary>
    private void Associate(Dictionary<int, Schedule> dictionary, List<FunctionSlot> functionSlots)
    {
        foreach (var schedule in dictionary.Values)
        {
            foreach (var action in schedule.Actions)
            {
                var dds = functionSlots.Where(x => x.ScheduleId == schedule.Index && x.ActionId == action.Index).SingleOrDefault();
                if (dds != null)
                {
                    action.FunctionId = (int)CalendarEnumMapper.ToCalendarFunctionType((FunctionType)dds.GetFunction().Function);
                    // For functions that use a secondary device, the mode list goes in
                    // SelectedParam1 and the area indexes in SelectedParam2; otherwise the
                    // positions are reversed. Map(Action) undoes this so that areas always reach
                    // param1.
                    if (FunctionDeviceMap.UsesSecondaryDevice((FunctionType)dds.GetFunction().Function))
                    {
                        action.SelectedParam1 = MapFunctionModes(dds.GetFunction());
                        action.SelectedParam2 = FunctionMapping.GetAreaIndexes(dds.GetFunction());
                        // List.Remove deletes the first element equal to 1, not the element at
                        // position 1. Because the mode list has at most one entry, a mode index of
                        // 1 leaves it empty.
                        action.SelectedParam1.Remove(1);
                    }
                    else
                    {
                        action.SelectedParam1 = FunctionMapping.GetAreaIndexes(dds.GetFunction());
                        action.SelectedParam2 = MapFunctionModes(dds.GetFunction());
                    }
                }
            }
        }
    }

    private void Require(Dictionary<int, Schedule> dictionary)
    {
        foreach (Schedule schedule in dictionary.Values)
        {
            schedule.Actions = schedule.Actions.Where(x => x != null).ToList();
        }
    }
    /// <summary>
    /// Returns an empty list when the function type has no modes or no mode index matches the
    /// function, mode and device index; otherwise it returns that single index.
    /// </summary>
    private List<int> MapFunctionModes(FunctionData functionData)
    {
        var returnList = new List<int>();
        if (!_sdmT.GetFunctionModes2().GetFunctionModes((FunctionType)functionData.Function).IsNullOrEmpty())
        {
            var p2 = _sdmT.GetFunctionModes2().GetModeIndex((FunctionType)functionData.Function, functionData.Mode, functionData.DeviceIndex);
            if (p2 != null)
            {
                returnList.Add(p2.Value);
            }
        }
        return returnList;
    }

    private void Associate(Dictionary<int, Schedule> dictionary, IDbCommand command)
    {
        foreach (var schedule in dictionary.Values)
        {
            foreach (var action in schedule.Actions)
            {
                if (CalendarEnumMapper.ToFunctionType((CalendarFunctionType)action.FunctionId) == FunctionType.DoorGroup)
                {
                    // The door group is looked up again for every door-group action, keyed by the
                    // schedule's index, and only matrix rows for that group are kept.
                    var doorGroupId = AccessRecord.GetDoorGroupId(_failureLog, command, _panelId, schedule.Index).ToIndex();
                    var doorGroupsDoorSchedules = new DoorScheduleMatrix(_failureLog, command, doorGroupId, _panelId);
                    action.Matrix = doorGroupsDoorSchedules.LoadSchedules(command, _panelId, doorGroupId)
                        .Where(x => x.DoorGroupIdIndex == doorGroupId)
                        .Select(MapPair).ToList();
                }
            }
        }
    }
    //Mappers
    private Schedule Map(Entities.Schedule e)
    {
        return new Schedule
        {
            Index = e.IdIndex,
            Name = e.Name,
            Description = e.Description,
            FilterIndex = e.Filter,
            Active = e.Active,
            Start = e.StartDate,
            End = e.EndDate,
            TimeFrames = e.TimeFrames.Where(x => x != null).Select(Map).ToList(),
            Actions = e.Actions.Where(x => x != null).Select(Map).ToList(),
            SpecialDays = e.SpecialDays.Where(x => x != null).Select(Map).ToList(),
        };

    }

    /// <summary>
    /// Time frames, actions and special days are mapped here without the null filtering applied on
    /// load.
    /// </summary>
    private Entities.Schedule Map(Schedule e)
    {
        var sched = new Entities.Schedule
        {
            IdPanel = _panelId,
            IdIndex = e.Index,
            Name = e.Name,
            Description = e.Description,
            Filter = e.FilterIndex,
            Active = e.Active,
            StartDate = e.Start,
            EndDate = e.End
        };
        sched.SetTimeFrames(e.TimeFrames.Select(Map).ToList(), true);
        sched.SetActions(e.Actions.Select(Map).ToList(), true);
        sched.SetSpecialDays(e.SpecialDays.Select(Map).ToList(), true);
        return sched;
    }

    /// <summary>
    /// Days are numbered from Monday as 0 to Sunday as 6. Example: a frame active Monday and Friday
    /// yields [0, 4].
    /// </summary>
    private TimeFrame Map(EntityTimeFrame e)
    {
        var x = new TimeFrame()
        {
            Index = e.TimeFrameId,
            StartTime = e.StartTime,
            EndTime = e.EndTime,
            Days = new List<int>()
        };
        if (e.Monday)
            x.Days.Add(0);
        if (e.Tuesday)
            x.Days.Add(1);
        if (e.Wednesday)
            x.Days.Add(2);
        if (e.Thursday)
            x.Days.Add(3);
        if (e.Friday)
            x.Days.Add(4);
        if (e.Saturday)
            x.Days.Add(5);
        if (e.Sunday)
            x.Days.Add(6);
        return x;
    }

    /// <summary>
    /// Reverses the day numbering, so values outside 0 to 6 set no day and repeated values have no
    /// extra effect. The entity is always marked active.
    /// </summary>
    private EntityTimeFrame Map(TimeFrame e)
    {
        var t = new EntityTimeFrame();
        t.Active = true;
        t.TimeFrameId = e.Index;
        t.StartTime = e.StartTime;
        t.EndTime = e.EndTime;
        foreach (var day in e.Days)
        {
            switch (day)
            {
                case 0:
                    t.Monday = true;
                    break;
                case 1:
                    t.Tuesday = true;
                    break;
                case 2:
                    t.Wednesday = true;
                    break;
                case 3:
                    t.Thursday = true;
                    break;
                case 4:
                    t.Friday = true;
                    break;
                case 5:
                    t.Saturday = true;
                    break;
                case 6:
                    t.Sunday = true;
                    break;
            }
        }

        return t;
    }

    /// <summary>
    /// Only the index and name are copied; the function fields are filled later by Associate when
    /// loading.
    /// </summary>
    private Components.Api.Models.Action Map(EntityAction e)
    {
        return new Components.Api.Models.Action()
        {
            Index = e.ActionId,
            Name = e.Name,
        };

    }

    /// <summary>
    /// Whichever list holds the area indexes becomes param1, and the first entry of the other list
    /// becomes the mode index, or null if that list is empty. Example: a secondary-device action
    /// with SelectedParam1 [2] and SelectedParam2 [4, 5] gives param1 [4, 5] and param2 2.
    /// </summary>
    private EntityAction Map(Components.Api.Models.Action e)
    {
        var a = new EntityAction();
        a.Active = true;
        a.ActionId = e.Index;
        a.Name = e.Name;
        var t = CalendarEnumMapper.ToFunctionType((CalendarFunctionType)e.FunctionId);
        List<int> param1;
        int? param2;
        if (FunctionDeviceMap.UsesSecondaryDevice(t))
        {
            param1 = e.SelectedParam2;
            if (!e.SelectedParam1.IsNullOrEmpty())
            {
                param2 = e.SelectedParam1[0];
            }
            else
            {
                param2 = null;
            }

        }
        else
        {
            param1 = e.SelectedParam1;
            if (!e.SelectedParam2.IsNullOrEmpty())
            {
                param2 = e.SelectedParam2[0];
            }
            else
            {
                param2 = null;
            }

        }
        a.SetFunctionData(t, param1, param2, _sdmT.GetFunctionModes2());
        if (!e.Matrix.IsNullOrEmpty())
        {
            a.SetDoorGroupsData(e.Matrix.Select(Map).ToList());
        }

        return a;
    }

    /// <summary>
    /// Single throws unless exactly one door and exactly one door group in the provider match the
    /// pair's ids.
    /// </summary>
    private DoorGroupsData Map(IntPair e)
    {
        var x = new DoorGroupsData();
        x.IdDoor = _sdmT.GetDoorProvider().GetDoors().Where(a => a.IdDoor == e.SelectedParam2).Single().IdDoor;
        x.IdDoorGroup = _sdmT.GetDoorProvider().GetDoorGroups().Where(a => a.IdDoorGroup == e.SelectedParam1).Single().IdDoorGroup;
        return x;
    }

    private SpecialDay Map(Entities.SpecialDay e)
    {
        return new SpecialDay()
        {
            Index = e.SpecialDayId,
            StartTime = e.StartTime,
            EndTime = e.EndTime,
        };
    }

    private Entities.SpecialDay Map(SpecialDay e)
    {
        return new Entities.SpecialDay()
        {
            Active = true,
            SpecialDayId = e.Index,
            StartTime = e.StartTime,
            EndTime = e.EndTime
        };
    }

    /// <summary>
    /// The door group index goes in SelectedParam1 and the door index in SelectedParam2, matching
    /// how Map(IntPair) reads them on save.
    /// </summary>
    private IntPair MapPair(DoorGroupDoorSchedule e)
    {
        return new IntPair()
        {
            SelectedParam1 = e.DoorGroupIdIndex,
            SelectedParam2 = e.DoorIdIndex,
        };
    }
}
