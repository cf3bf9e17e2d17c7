// Joined from EvteTix 012 (FunctionValidator.cs, FunctionValidator.Filters.cs) into the BraleNix family as
// ScheduleSlotUpdater, the name AtsDeviceConfigurator's schedule checks give it: CanApply, CanStore and Apply are 012's
// ValidateDate, ValidateLinkedSlot and ApplyLinkedSetting, with the members they call. 012's FunctionRepository and
// FunctionAssignment are BraleNix's ActionWriter and ActionCodeMapper, its ValidityPeriod is AdditionalRecord, its
// FunctionGroupMap is FunctionKindMap; the hidden patterns, table names and messages stay StringLookup calls. 012's
// per-function list lookups of a conflicting object's name name EvteTix functions BraleNix has none of, so the name is
// 012's default (the object's number).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using BraleNix.Config;
using BraleNix.ConfigurationControl.Functions;
using BraleNix.Utilities;
using UdPluginApi.Utilities;
using ZalvaRel.Configuration;

/// <summary>
/// Checks and applies the edits of a schedule's period dates and linked slots.
/// </summary>
internal sealed class ScheduleSlotUpdater
{
    private readonly IUdFailureLog failureLog;
    private IDbCommand cmd;
    private PropertySpecDescriptor propSpec;
    private TypeMaker typeMaker;
    private int id;

    public ScheduleSlotUpdater(IUdFailureLog failureLog, IDbCommand cmd, PropertySpecDescriptor propSpec, TypeMaker typeMaker, int id)
    {
        this.failureLog = failureLog;
        this.cmd = cmd;
        this.propSpec = propSpec;
        this.typeMaker = typeMaker;
        this.id = id;
    }

    /// <summary>
    /// A change of the period's start or end date: refused when a function of the period takes an object that a
    /// function of an overlapping period holds, or when a door group's door is held by another period.
    /// </summary>
    public bool CanApply(int propId, object propValue)
    {
        string propName = propSpec.GetPropId;
        var startRegex = new Regex(StringLookup.Lookup(653532814), RegexOptions.IgnoreCase);
        var endRegex = new Regex(StringLookup.Lookup(653532830), RegexOptions.IgnoreCase);
        if (!startRegex.IsMatch(propName) && !endRegex.IsMatch(propName))
        {
            return true;
        }
        var period = AdditionalRecord.Load(failureLog, cmd, propId);
        DateTime startDate = period.GetFirstDay();
        DateTime endDate = period.GetLastDay();
        if (startRegex.IsMatch(propName))
        {
            startDate = (DateTime) propValue;
        }
        else
        {
            endDate = (DateTime) propValue;
        }
        // A copy of the period holding the proposed date is built, so the conflict checks see the
        // new range before anything is saved.
        var newPeriod = new AdditionalRecord(period.GetId(), period.GetStdPointPropLine(), period.GetStdCardName(), startDate, endDate);
        var sourceList = ActionWriter.LoadListFunctions(cmd, id, newPeriod.GetId(), 0);
        var destList = ActionWriter.LoadAssignments(cmd, id);
        if (destList.Count > 0 && sourceList.Count > 0)
        {
            foreach (var sourceData in sourceList)
            {
                var result = FindSameObjectConflict(destList, newPeriod, sourceData, (FunctionType) sourceData.Function);
                if (!result.GetFlag())
                {
                    var errorMessage = BuildFunctionMessage(result, (FunctionType) sourceData.Function);
                    MessageBox.Show(errorMessage, CultureResources.GetString("DataGrid_Value_Error_Caption"),
                        MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return false;
                }
            }
        }
        var cells = new DoorGroupScheduleCells(failureLog, cmd, propId, id);
        // The schedule cells are built from the proposed period, not from the stored one.
        cells.Initialize(newPeriod);
        var status = cells.BuildAccessStatus();
        if (!status.GetFlag())
        {
            var errorMessage = BuildMessage(status);
            MessageBox.Show(errorMessage, CultureResources.GetString("DataGrid_Value_Error_Caption"),
                MessageBoxButtons.OK, MessageBoxIcon.Error);
            return false;
        }
        return true;
    }

    /// <summary>
    /// A slot linked to a function: refused when that function takes an object that a function of the same kind of
    /// the period, or of an overlapping period, holds.
    /// </summary>
    public bool CanStore(int propId, object propValue)
    {
        string propName = propSpec.GetPropId;
        // The pattern has no anchor, so the name only has to contain Function_0_InputNo.
        var regex = new Regex("Function_0_InputNo", RegexOptions.IgnoreCase);
        if (!regex.IsMatch(propName))
        {
            return true;
        }

        if ((int) propValue == 0)
        {
            return true;
        }

        int outputNo;
        // Everything after the first 12 characters is read as the output number; if parsing fails,
        // TryParse leaves outputNo at 0.
        int.TryParse(propName.Substring(12), out outputNo);

        var period = AdditionalRecord.Load(failureLog, cmd, propId);
        var selectedFunction = ActionWriter.FindFunction(cmd, id, period.GetId(),
            ActionCodeMapper.GetActionCode(outputNo));

        // If no function is stored at this slot, there is nothing to check and the edit is
        // accepted.
        if (selectedFunction != null)
        {
            var destList = ActionWriter.LoadListFunctions(cmd, id, period.GetId(), 0);
            var destPrevList = ActionWriter.LoadAssignments(cmd, id);
            if (destList != null && destList.Count > 0)
            {
                // First check: the same object must not be taken twice by functions of the same
                // kind within this period.
                var selectTypeErrorCheckResult = FindFunctionConflict(destList, selectedFunction, (FunctionType) selectedFunction.Function);
                if (!selectTypeErrorCheckResult.GetFlag())
                {
                    var errorMessage = BuildErrorMessage(selectTypeErrorCheckResult,
                        (FunctionType)selectedFunction.Function);
                    MessageBox.Show(errorMessage, CultureResources.GetString("DataGrid_Value_Error_Caption"),
                        MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return false;
                }
            }

            // Second check: the object must not be used by an assignment of an overlapping period,
            // and group limits must hold.
            if (destPrevList != null && destPrevList.Count > 0)
            {
                var selectTypeErrorCheckResult = FindSameObjectConflict(destPrevList, period, selectedFunction,
                    (FunctionType) selectedFunction.Function);
                if (!selectTypeErrorCheckResult.GetFlag())
                {
                    var errorMessage = BuildErrorMessage(selectTypeErrorCheckResult,
                        (FunctionType) selectedFunction.Function);
                    MessageBox.Show(errorMessage, CultureResources.GetString("DataGrid_Value_Error_Caption"),
                        MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return false;
                }
            }
        }

        return true;
    }

    private RecurrenceSettings FindFunctionConflict(List<FunctionData> destList, FunctionData sourceData,
        FunctionType functionType)
    {
        var filter = new TypeFilter();
        filter.FunctionKind = functionType;
        var result = new RecurrenceSettings();
        result.SetFlag(true);
        var connectedDevices = destList.Where(filter.IsSameKind);
        if (connectedDevices.Any())
        {
            foreach (var fData in connectedDevices)
            {
                int? selectedPropId;
                BitArray selectedPropIds;
                if (sourceData.IsContainsTheSameObject(fData, out selectedPropId, out selectedPropIds))
                {
                    result.SetSchedule(AccessState.SelectSelfType);
                    result.SetFlag(false);
                    result.SetRuleId(selectedPropId);
                    result.SetWeekdayMask(selectedPropIds);
                    return result;
                }
            }
        }
        return result;
    }

    private RecurrenceSettings FindSameObjectConflict(List<ActionCodeMapper> destList, AdditionalRecord period,
        FunctionData sourceData, FunctionType functionType)
    {
        var filter = new ArgumentFilter();
        filter.Context = period;
        filter.FunctionKind = functionType;
        var result = new RecurrenceSettings();
        result.SetFlag(true);
        var destLists = destList.Where(filter.Matches);

        if (!destLists.Any())
        {
            return result;
        }
        var keyHolder = new KeyHolder();
        // Value throws if the function kind has no category, so each kind that reaches this point
        // must be mapped in FunctionKindMap.
        keyHolder.Key = FunctionKindMap.FindKind(filter.FunctionKind).Value;
        var addedPortType = new List<KeyValuePair<FunctionKindMap.FunctionCategory, int>>();
        var collectionBitArray = new Dictionary<FunctionKindMap.FunctionCategory, BitArray>();
        foreach (var fData in destLists)
        {
            var holder = new ResultHolder();
            holder.Key = keyHolder;
            BitArray oldPropIds;
            if (!sourceData.IsContainsTheSameObject(fData.GetFunctionData(), out holder.Value, out oldPropIds))
            {
                continue;
            }
            // An overlapping validity period is reported before the limit checks, and the owner is
            // recorded for the message.
            if (fData.GetPeriod().Overlaps(filter.Context))
            {
                result.SetSchedule(AccessState.DoesNotMatchSelectedType);
                result.SetFlag(false);
                result.SetRuleId(holder.Value);
                result.SetWeekdayMask(oldPropIds);
                result.SetOwner(fData.GetPeriod());
                return result;
            }

            if (holder.Value.HasValue)
            {
                // Every entry carries the same group key, so any id recorded earlier is enough to
                // trigger the limit error, even if its value differs.
                if (addedPortType.Where(holder.HasKey).Any())
                {
                    result.SetSchedule(AccessState.ExceededLimit);
                    result.SetFlag(false);
                    result.SetRuleId(holder.Value);
                    return result;
                }
                addedPortType.Add(new KeyValuePair<FunctionKindMap.FunctionCategory, int>(holder.Key.Key, holder.Value.Value));
            }

            if (oldPropIds != null)
            {
                BitArray oldBitArray;
                if (collectionBitArray.TryGetValue(holder.Key.Key, out oldBitArray))
                {
                    // The stored mask is copied first, because BitArray.And works in place and
                    // would otherwise damage the stored mask.
                    var newBitArray = new BitArray(oldBitArray);
                    newBitArray = newBitArray.And(oldPropIds);
                    for (int i = 0; i < newBitArray.Count; i++)
                    {
                        if (newBitArray[i])
                        {
                            result.SetSchedule(AccessState.ExceededLimit);
                            result.SetFlag(false);
                            result.SetWeekdayMask(newBitArray);
                            return result;
                        }
                    }
                    // Or works in place on the stored mask, so the dictionary entry gathers every
                    // bit seen so far for this group.
                    oldBitArray = oldBitArray.Or(oldPropIds);
                }
                else
                {
                    // The caller's BitArray is stored by reference, and later Or calls change it.
                    collectionBitArray.Add(holder.Key.Key, oldPropIds);
                }
            }
        }
        return result;
    }

    /// <summary>
    /// Applies a linked slot: value 1 writes the slot's default caption, value 0 clears the stored
    /// function and empties that caption. Any other value changes nothing.
    /// </summary>
    public void Apply(int propId, object propValue)
    {
        string propName = propSpec.GetPropId;
        var regex = new Regex("Function_0_InputNo", RegexOptions.IgnoreCase);
        if (!regex.IsMatch(propName))
        {
            return;
        }
        int outputNo;
        int.TryParse(propName.Substring(12), out outputNo);
        if ((int) propValue == 1)
        {
            DBMgr.SetSingleValueInTable<string>(cmd, StringLookup.Lookup(653562219), StringLookup.Lookup(653562235), propId,
                string.Format(StringLookup.Lookup(653532366), outputNo),
                CultureResources.GetString(string.Format(StringLookup.Lookup(653536396), outputNo)));
            return;
        }
        if ((int) propValue == 0)
        {
            var period = AdditionalRecord.Load(failureLog, cmd, propId);
            ActionWriter.SaveFunction(new FunctionData() {Function = 0}, id, period.GetId(),
                ActionCodeMapper.GetActionCode(outputNo), cmd);
            DBMgr.SetSingleValueInTable<string>(cmd, StringLookup.Lookup(653562219), StringLookup.Lookup(653562235), propId,
                string.Format(StringLookup.Lookup(653532366), outputNo), string.Empty);
        }
    }

    private string BuildFunctionMessage(RecurrenceSettings result, FunctionType functionType)
    {
        string name = GetNameOfPropertyById(result.GetRuleId(), result.GetWeekdayMask(), functionType);
        string errorMessage;
        switch (result.GetSchedule())
        {
            case AccessState.DoesNotMatchSelectedType:
                errorMessage = string.Format(CultureResources.GetString("DataGrid_Error_Device_Already_Connected"),
                    result.GetOwner().GetStdCardName(), functionType, name);
                break;
            case AccessState.ExceededLimit:
                errorMessage = string.Format(CultureResources.GetString("DataGrid_Error_Exceeded_Limit"), functionType, name);
                break;
            default:
                errorMessage = string.Empty;
                break;
        }

        return errorMessage;
    }

    private string BuildMessage(TextRecordPair status)
    {
        string errorMessage;
        switch (status.GetSchedule())
        {
            case AccessState.DoesNotMatchSelectedType:
                errorMessage = string.Format(CultureResources.GetString(StringLookup.Lookup(653529929)),
                    status.GetOwner().GetStdCardName(), status.GetFirstText(), status.GetSecondText());
                break;
            case AccessState.ExceededLimit:
                errorMessage = string.Format(CultureResources.GetString(StringLookup.Lookup(653530037)),
                    status.GetFirstText(), status.GetSecondText());
                break;
            default:
                errorMessage = string.Empty;
                break;
        }
        return errorMessage;
    }

    private string BuildErrorMessage(RecurrenceSettings result, FunctionType functionType)
    {
        string name = GetNameOfPropertyById(result.GetRuleId(), result.GetWeekdayMask(), functionType);
        string errorMessage;

        switch (result.GetSchedule())
        {
            case AccessState.Undefined:
                errorMessage = string.Format(CultureResources.GetString(StringLookup.Lookup(653530108)), functionType);
                break;
            case AccessState.SelectSelfType:
                errorMessage = string.Format(CultureResources.GetString(StringLookup.Lookup(653530048)), name);
                break;
            case AccessState.DoesNotMatchSelectedType:
                errorMessage = string.Format(CultureResources.GetString(StringLookup.Lookup(653529642)),
                    result.GetOwner().GetStdCardName(), name);
                break;
            case AccessState.ExceededLimit:
                errorMessage = string.Format(CultureResources.GetString(StringLookup.Lookup(653529602)), name);
                break;
            default:
                errorMessage = string.Empty;
                break;
        }
        return errorMessage;
    }

    /// <summary>
    /// The conflicting object's number; a bit mask names nothing (012's default for functions without a list).
    /// </summary>
    private string GetNameOfPropertyById(int? propId, BitArray propIds, FunctionType functionType)
    {
        var name = string.Empty;
        if (propId.HasValue)
        {
            name = propId.ToString();
        }
        return name;
    }

    private sealed class TypeFilter
    {
        public FunctionType FunctionKind;

        public bool IsSameKind(FunctionData data)
        {
            return (FunctionType)data.Function == FunctionKind;
        }
    }

    private sealed class ArgumentFilter
    {
        public AdditionalRecord Context;
        public FunctionType FunctionKind;

        public bool Matches(ActionCodeMapper assignment)
        {
            return (FunctionType)assignment.GetFunctionData().Function == FunctionKind;
        }
    }

    private sealed class KeyHolder
    {
        public FunctionKindMap.FunctionCategory Key;
    }

    private sealed class ResultHolder
    {
        public int? Value;
        public KeyHolder Key;

        public bool HasKey(KeyValuePair<FunctionKindMap.FunctionCategory, int> entry)
        {
            return entry.Key == Key.Key;
        }
    }
}
