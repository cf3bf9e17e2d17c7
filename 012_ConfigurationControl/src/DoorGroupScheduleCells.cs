/*
 * Builds a grid of checkbox cells, one per door group and door pair, from door-group/door/schedule
 * rows loaded for a command, and writes the user's edits back to the database. Initialize must run
 * first: it resolves the schedule, loads the rows, doors and groups, and builds the cell
 * dictionary that GetCellValues, SaveCellValues and BuildAccessStatus all read. A cell is checked
 * when a row carries companyId as its schedule id, and it is disabled when any row carries another
 * schedule id. Saving compares the edited array to that dictionary, inserts rows for newly checked
 * cells, deletes rows for unchecked ones and raises the command's operation count for each
 * affected group.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

using ZalvaRel;
using ZalvaRel.Configuration;
using ZalvaRel.Extensions;

using EvteTix.ConfigurationControl.DoorGroupsSchedules;
using EvteTix.ConfigurationControl.DoorGroupsSchedules.Entities;

using Door = EvteTix.ConfigurationControl.DoorGroupsSchedules.Entities.Door;
using UdPluginApi.Utilities;

internal sealed class DoorGroupScheduleCells
{
    private readonly IUdFailureLog logger;
    private readonly IDbCommand command;

    private readonly int companyId;
    private readonly int idCommand;

    private List<DoorGroupDoorSchedule> doorGroupsSchedules;
    private List<Door> doors;
    private List<DoorGroup> doorGroups;

    private ValidityPeriod schedule;
    private DoorRepository doorRepository;

    /// <summary>
    /// Keyed by (door group id, door id), with one entry for every pair in doorGroups × doors. It
    /// is built in Initialize and is not refreshed after SaveCellValues.
    /// </summary>
    private Dictionary<CellKey, CellValue> checkboxArrayValues;

    public DoorGroupScheduleCells(IUdFailureLog logger, IDbCommand command, int companyId, int idCommand)
    {
        this.logger = logger;
        this.command = command;

        this.companyId = companyId;
        this.idCommand = idCommand;
    }

    private DateTime StartDate => schedule.GetStartDate();

    private DateTime EndDate => schedule.GetEndDate();

    public string[] GetDoorNames()
    {
        return doors.OrderBy(door => door.IdDoor)
            .Select(door => door.Name)
            .ToArray();
    }

    public string[] GetDoorGroupNames()
    {
        return doorGroups.OrderBy(doorGroup => doorGroup.IdDoorGroup)
            .Select(doorGroup => doorGroup.Name)
            .ToArray();
    }

    /// <summary>
    /// With a null argument, the period whose id is companyId is loaded instead. Every other public
    /// member except the static DeleteSchedule reads fields set here.
    /// </summary>
    public void Initialize(ValidityPeriod schedule)
    {
        this.schedule = schedule == null ? ValidityPeriod.LoadById(logger, command, companyId) : schedule;

        doorGroupsSchedules = LoadDoorGroupSchedules(command, idCommand, companyId);

        doorRepository = new DoorRepository(logger, command, idCommand);
        doors = doorRepository.GetDoors();
        doorGroups = doorRepository.GetDoorGroups();

        // Must come after doors and doorGroups are loaded, because the dictionary is built from
        // those lists.
        checkboxArrayValues = FillCheckboxArrayValues(companyId);
    }

    public CellValue[,] GetCellValues()
    {
        return FillArrayValues(checkboxArrayValues);
    }

    /// <summary>
    /// The array must have the shape and order of GetCellValues, because ConvertArrayToDictionary
    /// maps positions back to ids through the same doorGroups and doors lists. Inserts run before
    /// deletes.
    /// </summary>
    public void SaveCellValues(CellValue[,] arrayValues)
    {
        List<CellKey> enablesToBeDone;
        List<CellKey> enablesToBeUndone;

        var innerArrayInitialValues = ConvertArrayToDictionary(arrayValues);

        GetEnables(checkboxArrayValues, innerArrayInitialValues, out enablesToBeDone, out enablesToBeUndone);

        ExecuteEnables(companyId, idCommand, enablesToBeDone);
        ExecuteDisables(companyId, idCommand, enablesToBeUndone);
    }

    /// <summary>
    /// The flag stays true unless some cell is checked but disabled. The first such cell stops the
    /// scan: its group and door names are set, and so is its state. With exactly one other-schedule
    /// row, the state is ValidDLS and that schedule is loaded as owner. With two or more rows, the
    /// state is Conflict. Single() throws unless each id appears exactly once in its list.
    /// </summary>
    public TextRecordPair BuildAccessStatus()
    {
        var validation = new TextRecordPair();
        validation.SetFlag(true);

        foreach (var cell in checkboxArrayValues)
        {
            if (!cell.Value.Enabled && cell.Value.Value)
            {
                validation.SetFlag(false);

                validation.SetSecondText(doors.Where(d => d.IdDoor == cell.Key.IdDoor).Single().Name);
                validation.SetFirstText(doorGroups.Where(dg => dg.IdDoorGroup == cell.Key.IdDoorGroup).Single().Name);

                var innerListOfSchedules = doorGroupsSchedules.Where(dls => dls.IdDoorGroup == cell.Key.IdDoorGroup && dls.IdDoor == cell.Key.IdDoor && dls.ScheduleId != companyId).ToList();
                if (innerListOfSchedules.Count == 1)
                {
                    validation.SetSchedule(AccessState.ValidDLS);
                    validation.SetOwner(ValidityPeriod.LoadById(logger, command, innerListOfSchedules[0].ScheduleId));
                }
                else if (innerListOfSchedules.Count > 1)
                {
                    validation.SetSchedule(AccessState.Conflict);
                }

                return validation;
            }
        }

        return validation;
    }

    /// <summary>
    /// Only keys of the stored dictionary are compared. For example, stored true and edited false
    /// goes to enablesToBeUndone, and stored false and edited true goes to enablesToBeDone. Equal
    /// values add nothing.
    /// </summary>
    private void GetEnables(Dictionary<CellKey, CellValue> outerArrayInitialValues, Dictionary<CellKey, CellValue> innerArrayInitialValues, out List<CellKey> enablesToBeDone, out List<CellKey> enablesToBeUndone)
    {
        enablesToBeDone = new List<CellKey>();
        enablesToBeUndone = new List<CellKey>();

        foreach (var pair in outerArrayInitialValues)
        {
            innerArrayInitialValues.TryGetValue(pair.Key, out var innerValue);
            if (pair.Value.Value != innerValue.Value)
            {
                if (pair.Value.Value)
                {
                    enablesToBeUndone.Add(pair.Key);
                }
                else
                {
                    enablesToBeDone.Add(pair.Key);
                }
            }
        }
    }

    /// <summary>
    /// Rows follow doorGroups and columns follow doors in list order. The indexer lookup cannot
    /// miss, because RawCheckboxDictionaryValues adds every pair.
    /// </summary>
    private CellValue[,] FillArrayValues(Dictionary<CellKey, CellValue> checkboxArrayValues)
    {
        var arrayValues = new CellValue[doorGroups.Count(), doors.Count()];

        var outerCounter = 0;
        foreach (var doorGroup in doorGroups)
        {
            var innerCounter = 0;
            foreach (var door in doors)
            {
                var value = checkboxArrayValues[new CellKey(doorGroup.IdDoorGroup, door.IdDoor)];
                arrayValues[outerCounter, innerCounter] = value;
                innerCounter++;
            }
            outerCounter++;
        }

        return arrayValues;
    }

    /// <summary>
    /// Reverses FillArrayValues by position. Add throws if a list repeats an id.
    /// </summary>
    private Dictionary<CellKey, CellValue> ConvertArrayToDictionary(CellValue[,] arrayValues)
    {
        var checkboxDictionaryValues = new Dictionary<CellKey, CellValue>();

        for (var arrayOuter = 0; arrayOuter < doorGroups.Count(); arrayOuter++)
        {
            var idDoorGroup = doorGroups[arrayOuter].IdDoorGroup;

            for (var arrayInner = 0; arrayInner < doors.Count(); arrayInner++)
            {
                var idDoor = doors[arrayInner].IdDoor;
                var value = arrayValues[arrayOuter, arrayInner];

                checkboxDictionaryValues.Add(new CellKey(idDoorGroup, idDoor), value);
            }
        }

        return checkboxDictionaryValues;
    }

    private Dictionary<CellKey, CellValue> FillCheckboxArrayValues(int companyId)
    {
        var rawCheckboxDictionaryValues = RawCheckboxDictionaryValues(doorGroups, doors);

        rawCheckboxDictionaryValues = FillCheckboxValuesDictionaryByEnables(rawCheckboxDictionaryValues, doorGroupsSchedules, companyId);

        return rawCheckboxDictionaryValues;
    }

    /// <summary>
    /// Every cell starts from a default CellValue, which is then adjusted by
    /// FillCheckboxValuesDictionaryByEnables.
    /// </summary>
    private Dictionary<CellKey, CellValue> RawCheckboxDictionaryValues(List<DoorGroup> doorGroups, List<Door> doors)
    {
        var checkboxDictionaryValues = new Dictionary<CellKey, CellValue>();

        foreach (var doorGroup in doorGroups)
        {
            foreach (var door in doors)
            {
                checkboxDictionaryValues.Add(new CellKey(doorGroup.IdDoorGroup, door.IdDoor), new CellValue());
            }
        }

        return checkboxDictionaryValues;
    }

    /// <summary>
    /// Checking runs before disabling, so a cell holding rows for both this schedule and another
    /// one ends checked and disabled. BuildAccessStatus reports exactly that state. Any row whose
    /// group or door is missing from the lists makes the indexer throw.
    /// </summary>
    private Dictionary<CellKey, CellValue> FillCheckboxValuesDictionaryByEnables(Dictionary<CellKey, CellValue> checkboxDictionaryValues, List<DoorGroupDoorSchedule> doorGroupsSchedules, int companyId)
    {
        foreach (var doorGroupSchedule in doorGroupsSchedules)
        {
            if (doorGroupSchedule.ScheduleId == companyId)
            {
                checkboxDictionaryValues[new CellKey(doorGroupSchedule.IdDoorGroup, doorGroupSchedule.IdDoor)].Value = true;
            }
        }

        var confictDLS = doorGroupsSchedules
            .Where(dls => dls.ScheduleId != companyId)
            .GroupBy(dls => new { IdDoorGroup = dls.IdDoorGroup, IdDoor = dls.IdDoor })
            .Select(group => new { Key = group.Key, Count = group.Count() })
            .Where(group => group.Count > 1)
            .ToList();

        foreach (var conflict in confictDLS)
        {
            checkboxDictionaryValues[new CellKey(conflict.Key.IdDoorGroup, conflict.Key.IdDoor)].Enabled = false;
        }

        // Disables every cell with any other-schedule row, which also covers the conflict cells
        // handled above.
        var disabledValues = doorGroupsSchedules.Where(dls => dls.ScheduleId != companyId).ToList();

        foreach (var disabledValue in disabledValues)
        {
            checkboxDictionaryValues[new CellKey(disabledValue.IdDoorGroup, disabledValue.IdDoor)].Enabled = false;
        }

        return checkboxDictionaryValues;
    }

    /// <summary>
    /// Binds idCommand and companyId, the latter as the schedule id parameter, to the shared
    /// command before running the view query.
    /// </summary>
    public List<DoorGroupDoorSchedule> LoadDoorGroupSchedules(IDbCommand command, int idCommand, int companyId)
    {
        command.Parameters.Clear();
        command.CommandText = Literals.DbQuery.SelectFromDoorGroupsVW;
        command.AddParameter(Literals.DbParameter.IdCommand, DbType.Int32).Value = idCommand;
        command.AddParameter(Literals.Param.ScheduleId, DbType.Int32).Value = companyId;

        return DBMgr.GetList<DoorGroupDoorSchedule>(logger, command);
    }

    /// <summary>
    /// Inserts one row per key with ScheduleId set to companyId. The count is then raised once per
    /// distinct group. For example, keys (1,5), (1,6) and (2,5) give groups 1 and 2, so two updates
    /// run.
    /// </summary>
    private void ExecuteEnables(int companyId, int idCommand, List<CellKey> keys)
    {
        if (keys.IsNullOrEmpty())
        {
            return;
        }

        var data = keys.Select(k => new DoorGroupsData
        {
            IdDoorGroup = k.IdDoorGroup,
            IdDoor = k.IdDoor,
            ScheduleId = companyId
        }).ToList();
        DBMgr.InsertList(command, data);

        IncreaseCommandOperationsCount(idCommand, keys.Select(k => k.IdDoorGroup).Distinct().ToList());
    }

    private void ExecuteDisables(int companyId, int idCommand, List<CellKey> keys)
    {
        if (keys.IsNullOrEmpty())
        {
            return;
        }

        var queryText = Literals.Query.DeleteDoorGroupDoorsSchedules;

        // Parameters are cleared on each pass because the same command object carries every query
        // in this class.
        foreach (var key in keys)
        {
            command.Parameters.Clear();
            command.AddParameter(Literals.Param.IdDoorGroup, DbType.Int32).Value = key.IdDoorGroup;
            command.AddParameter(Literals.Param.IdDoor, DbType.Int32).Value = key.IdDoor;
            command.AddParameter(Literals.Param.ScheduleId, DbType.Int32).Value = companyId;

            // One delete runs per key, matched on group, door and schedule id.
            DBMgr.ModifyData(command, queryText);
        }

        IncreaseCommandOperationsCount(idCommand, keys.Select(k => k.IdDoorGroup).Distinct().ToList());
    }

    /// <summary>
    /// Runs one update per group id in the list, reusing the shared command with freshly bound
    /// parameters.
    /// </summary>
    private void IncreaseCommandOperationsCount(int idCommand, List<int> doorGroups)
    {
        var queryText = Literals.Query.UpdateCommandTotalOperations;

        foreach (var doorGroup in doorGroups)
        {
            command.Parameters.Clear();
            command.AddParameter(Literals.DbParameter.IdCommand, DbType.Int32).Value = idCommand;
            command.AddParameter(Literals.Param.IdDoorGroup, DbType.Int32).Value = doorGroup;

            DBMgr.ModifyData(command, queryText);
        }
    }

    /// <summary>
    /// Static, so it needs no Initialize call. It runs the revalidate-door-groups update for the
    /// given command id.
    /// </summary>
    public static void DeleteSchedule(IDbCommand command, int idCommand)
    {
        var queryText = Literals.Query.UpdateCommandRevalidateDoorGroups;

        command.Parameters.Clear();
        command.AddParameter(Literals.DbParameter.IdCommand, DbType.Int32).Value = idCommand;

        DBMgr.ModifyData(command, queryText);
    }
}
