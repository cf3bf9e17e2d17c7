// Joined from EvteTix 012 (DoorGroupScheduleCells.cs) into the BraleNix family with the members ScheduleSlotUpdater's
// period check calls (Initialize, BuildAccessStatus) and the calendar service's DeleteSchedule: the door groups and doors are DoorDataSource's, the period is
// AdditionalRecord (012's ValidityPeriod); its query and parameter names are the part's named string-table entries
// (012's Literals), named here as markers.
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

using ZalvaRel.Configuration;
using ZalvaRel.Extensions;

using BraleNix.ConfigurationControl.DoorGroupsSchedules;
using BraleNix.ConfigurationControl.DoorGroupsSchedules.Entities;

using Door = BraleNix.ConfigurationControl.DoorGroupsSchedules.Entities.Door;
using UdPluginApi.Utilities;

/// <summary>
/// Grid model pairing door groups (rows) with doors (columns) for one validity period; Initialize
/// must run before any other member.
/// </summary>
internal sealed class DoorGroupScheduleCells
{
    // Named string-table entries (012's Literals): the door groups' schedule view and its parameters.
    private const string SelectFromDoorGroupsVW = "#SelectFromDoorGroupsVW";
    private const string IdCommandParameter = "#IdCommand";
    private const string ScheduleIdParameter = "#ScheduleId";
    private const string UpdateCommandRevalidateDoorGroups = "#UpdateCommandRevalidateDoorGroups";

    private readonly IUdFailureLog logger;
    private readonly IDbCommand command;

    private readonly int companyId;
    private readonly int idCommand;

    private List<DoorGroupDoorSchedule> doorGroupsSchedules;
    private List<Door> doors;
    private List<DoorGroup> doorGroups;

    private AdditionalRecord schedule;
    private DoorDataSource doorRepository;

    private Dictionary<CellKey, CellValue> checkboxArrayValues;

    public DoorGroupScheduleCells(IUdFailureLog logger, IDbCommand command, int companyId, int idCommand)
    {
        this.logger = logger;
        this.command = command;

        this.companyId = companyId;
        this.idCommand = idCommand;
    }

    public void Initialize(AdditionalRecord schedule)
    {
        // With no period given, the period is loaded by companyId, which then also serves as the
        // schedule id in every query below.
        this.schedule = schedule == null ? AdditionalRecord.Load(logger, command, companyId) : schedule;

        doorGroupsSchedules = LoadDoorGroupSchedules(command, idCommand, companyId);

        doorRepository = new DoorDataSource(logger, command, idCommand);
        doors = doorRepository.GetDoors();
        doorGroups = doorRepository.GetDoorGroups();

        // Must come after the door and group lists load, since the cell dictionary is built from
        // them.
        checkboxArrayValues = FillCheckboxArrayValues(companyId);
    }

    public TextRecordPair BuildAccessStatus()
    {
        var validation = new TextRecordPair();
        validation.SetFlag(true);

        foreach (var cell in checkboxArrayValues)
        {
            // A checked cell that is disabled is claimed by another period; only the first one met
            // is reported.
            if (!cell.Value.Enabled && cell.Value.Value)
            {
                validation.SetFlag(false);

                // Single throws if the door or group id is missing or repeated in its list.
                validation.SetSecondText(doors.Where(d => d.IdDoor == cell.Key.IdDoor).Single().Name);
                validation.SetFirstText(doorGroups.Where(dg => dg.IdDoorGroup == cell.Key.IdDoorGroup).Single().Name);

                var innerListOfSchedules = doorGroupsSchedules.Where(dls => dls.IdDoorGroup == cell.Key.IdDoorGroup && dls.IdDoor == cell.Key.IdDoor).ToList();
                // One other assignment names its owning period; several mean a conflict; none
                // leaves the schedule and owner unset.
                if (innerListOfSchedules.Count == 1)
                {
                    validation.SetSchedule(AccessState.ValidDLS);
                    validation.SetOwner(AdditionalRecord.Load(logger, command, innerListOfSchedules[0].ScheduleId));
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

    private Dictionary<CellKey, CellValue> FillCheckboxArrayValues(int companyId)
    {
        var rawCheckboxDictionaryValues = RawCheckboxDictionaryValues(doorGroups, doors);

        rawCheckboxDictionaryValues = FillCheckboxValuesDictionaryByEnables(rawCheckboxDictionaryValues, doorGroupsSchedules, companyId);

        return rawCheckboxDictionaryValues;
    }

    private Dictionary<CellKey, CellValue> RawCheckboxDictionaryValues(List<DoorGroup> doorGroups, List<Door> doors)
    {
        var checkboxDictionaryValues = new Dictionary<CellKey, CellValue>();

        foreach (var doorGroup in doorGroups)
        {
            foreach (var door in doors)
            {
                // Every pair starts unchecked; the default Enabled state comes from CellValue.
                checkboxDictionaryValues.Add(new CellKey(doorGroup.IdDoorGroup, door.IdDoor), new CellValue());
            }
        }

        return checkboxDictionaryValues;
    }

    private Dictionary<CellKey, CellValue> FillCheckboxValuesDictionaryByEnables(Dictionary<CellKey, CellValue> checkboxDictionaryValues, List<DoorGroupDoorSchedule> doorGroupsSchedules, int companyId)
    {
        foreach (var doorGroupSchedule in doorGroupsSchedules)
        {
            if (doorGroupSchedule.ScheduleId == companyId)
            {
                // Throws if the assignment names a door or group missing from the loaded lists.
                checkboxDictionaryValues[new CellKey(doorGroupSchedule.IdDoorGroup, doorGroupSchedule.IdDoor)].Value = true;
            }
        }

        // Pairs held by more than one other period; these cells are also disabled by the loop
        // below, which covers every other-period pair.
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

        // Any pair held by another period becomes read-only, whether or not this period also
        // checks it.
        var disabledValues = doorGroupsSchedules.Where(dls => dls.ScheduleId != companyId).ToList();

        foreach (var disabledValue in disabledValues)
        {
            checkboxDictionaryValues[new CellKey(disabledValue.IdDoorGroup, disabledValue.IdDoor)].Enabled = false;
        }

        return checkboxDictionaryValues;
    }

    public List<DoorGroupDoorSchedule> LoadDoorGroupSchedules(IDbCommand command, int idCommand, int companyId)
    {
        // The shared command is reused by every query here, so parameters are cleared before each
        // use.
        command.Parameters.Clear();
        command.CommandText = SelectFromDoorGroupsVW;
        command.AddParameter(IdCommandParameter, DbType.Int32).Value = idCommand;
        command.AddParameter(ScheduleIdParameter, DbType.Int32).Value = companyId;

        return DBMgr.GetList<DoorGroupDoorSchedule>(logger, command);
    }

    /// <summary>
    /// Touches only the command's door groups and needs no loaded grid state (012's DeleteSchedule, for the calendar
    /// service's commit).
    /// </summary>
    public static void DeleteSchedule(IDbCommand command, int idCommand)
    {
        var queryText = UpdateCommandRevalidateDoorGroups;

        command.Parameters.Clear();
        command.AddParameter(IdCommandParameter, DbType.Int32).Value = idCommand;

        DBMgr.ModifyData(command, queryText);
    }
}
