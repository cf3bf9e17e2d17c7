/*
 * Checks edits in a grid of output functions and schedules before they are accepted. On the first
 * conflict it shows an error dialog and returns false. Each Validate method first matches the
 * edited property id against a pattern and accepts unrelated properties. It then loads the row's
 * validity period, the functions of that period and the stored assignments, and runs
 * FindSameObjectConflict or FindFunctionConflict. The slot and date checks also require the
 * schedule cells to report a passing access status. Results come back as RecurrenceSettings, whose
 * state picks the message text, and device names come from a list loaded once on demand.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using EvteTix.Config;
using EvteTix.ConfigurationControl.Functions;
using EvteTix.Utilities;
using UdPluginApi.Utilities;
using ZalvaRel.Configuration;

/// <summary>
/// Проверка принимаемых значений
/// </summary>
internal sealed partial class FunctionValidator
{
    private readonly IUdFailureLog failureLog;
    /// <summary>
    /// Built on first use by GetListDevices, unless the second constructor supplies it.
    /// </summary>
    private Dictionary<string, List<ItemData>> listDevice;
    /// <summary>
    /// Only the first constructor sets cmd, propSpec, typeMaker and id. The Validate and Apply
    /// methods read propSpec and cmd, so an instance from the second constructor is only fit for
    /// building messages.
    /// </summary>
    private IDbCommand cmd;
    private PropertySpecDescriptor propSpec;
    private TypeMaker typeMaker;
    private int id;

    private readonly Dictionary<FunctionType, bool> _supportedTypes = new Dictionary
        <FunctionType, bool>
        {
            {FunctionType.Function1_0, true},
            {FunctionType.Function2_0, true},
            {FunctionType.Function4_0, true},
            {FunctionType.Function14_0, true},
            {FunctionType.Function15_0, true},
            {FunctionType.Function13_0, true},
            {FunctionType.Function16_0, true},
            {FunctionType.Function17_0, true},
            {FunctionType.Function23_0, true},
            {FunctionType.Function30_0, true},
            {FunctionType.Function31_0, true},
            {FunctionType.Function33_0, true},
            {FunctionType.Function34_0, true},
            {FunctionType.Function35_0, true},
            {FunctionType.Function36_0, true},
            {FunctionType.Function37_0, true},
        };

    public FunctionValidator(IUdFailureLog failureLog, IDbCommand cmd, PropertySpecDescriptor propSpec, TypeMaker typeMaker, int id)
    {
        this.failureLog = failureLog;
        this.cmd = cmd;
        this.propSpec = propSpec;
        this.typeMaker = typeMaker;
        this.id = id;
    }

    /// <summary>
    /// Because the device list is given here, GetListDevices returns it without querying the
    /// database.
    /// </summary>
    public FunctionValidator(IUdFailureLog failureLog, Dictionary<string, List<ItemData>> listDevice)
    {
        this.failureLog = failureLog;
        this.listDevice = listDevice;
    }

    /// <summary>
    /// Получить или создать Dictionary со списком устройств
    /// </summary>
    private Dictionary<string, List<ItemData>> GetListDevices()
    {
        // The first call builds the list from id, cmd and typeMaker, and later calls reuse it.
        if (listDevice == null)
        {
            listDevice = FunctionDataUtility.PrepareDeviceList(id, cmd, typeMaker);
        }
        return listDevice;
    }

    /// <summary>
    /// Проверка при закрытии редактирования в столбце номера выхода
    /// </summary>
    public bool ValidateSlot(int propId, object propValue)
    {
        string propName = propSpec.GetPropId;
        // Only the output-number column is checked. The $ ties the match to the end of the
        // property id.
        var regex = new Regex("Function_0_Port$", RegexOptions.IgnoreCase);
        if (!regex.IsMatch(propName))
        {
            return true;
        }
        // A value of 0 is accepted without any check.
        if ((int) propValue == 0)
        {
            return true;
        }
        var period = ValidityPeriod.LoadById(failureLog, cmd, propId);
        // sourceList holds the functions of this row's period, and destList holds the stored
        // assignments for id. Each source function is tested against destList, and the first
        // conflict stops the check.
        var sourceList = FunctionRepository.LoadFunctionList(cmd, id, period.GetId(), 0);
        var destList = FunctionRepository.LoadFunctionEntries(cmd, id);
        // If either list is empty there is nothing to compare, and only the schedule check below
        // runs.
        if (destList.Count > 0 && sourceList.Count > 0)
        {
            foreach (var sourceData in sourceList)
            {
                var result = FindSameObjectConflict(destList, period, sourceData, (FunctionType) sourceData.Function);
                if (!result.GetFlag())
                {
                    var errorMessage = BuildFunctionMessage(result, (FunctionType) sourceData.Function);
                    MessageBox.Show(errorMessage, CultureResources.GetString("DataGrid_Value_Error_Caption"),
                        MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return false;
                }
            }
        }
        // The schedule cells are built with a null period here, so they work from stored data.
        var cells = new DoorGroupScheduleCells(failureLog, cmd, propId, id);
        cells.Initialize(null);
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
    /// Проверка при изменении дат начала и окончания периода
    /// </summary>
    public bool ValidateDate(int propId, object propValue)
    {
        string propName = propSpec.GetPropId;
        // The start and end columns are recognised by two patterns, and any other property is
        // accepted.
        var startRegex = new Regex(StringLookup.Lookup(653532814), RegexOptions.IgnoreCase);
        var endRegex = new Regex(StringLookup.Lookup(653532830), RegexOptions.IgnoreCase);
        if (!startRegex.IsMatch(propName) && !endRegex.IsMatch(propName))
        {
            return true;
        }
        var period = ValidityPeriod.LoadById(failureLog, cmd, propId);
        DateTime startDate = period.GetStartDate();
        DateTime endDate = period.GetEndDate();
        // The edited date replaces one end of the stored period. All checks run against this new,
        // unsaved period, so conflicts are found before the change is written.
        if (startRegex.IsMatch(propName))
        {
            startDate = (DateTime) propValue;
        }
        else
        {
            endDate = (DateTime) propValue;
        }
        var newPeriod = new ValidityPeriod(period.GetId(), period.GetRevision(), period.GetName(), startDate, endDate);
        var sourceList = FunctionRepository.LoadFunctionList(cmd, id, newPeriod.GetId(), 0);
        var destList = FunctionRepository.LoadFunctionEntries(cmd, id);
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
        // Unlike ValidateSlot, the schedule cells get the new period instead of null.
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
    /// Проверка при закрытии редактирования в столбце номера сигнала
    /// </summary>
    public bool ValidateLinkedSlot(int propId, object propValue)
    {
        string propName = propSpec.GetPropId;
        // This pattern has no end anchor, so any property id that contains the text matches.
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
        // The output number is parsed from the property id after its first 12 characters. If
        // parsing fails, outputNo stays 0.
        int.TryParse(propName.Substring(12), out outputNo);

        var period = ValidityPeriod.LoadById(failureLog, cmd, propId);
        // Looks up the function assigned to that output in this period. If there is none, nothing
        // is checked and the edit is accepted.
        var selectedFunction = FunctionRepository.FindFunction(cmd, id, period.GetId(),
            FunctionAssignment.OffsetIndex(outputNo));

        if (selectedFunction != null)
        {
            var destList = FunctionRepository.LoadFunctionList(cmd, id, period.GetId(), 0);
            var destPrevList = FunctionRepository.LoadFunctionEntries(cmd, id);
            if (destList != null && destList.Count > 0)
            {
                // First the function is checked against the same-kind functions of this period,
                // then against the stored assignments under the period rules of
                // FindSameObjectConflict.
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

    /// <summary>
    /// Проверка на совпадения для режима работы выхода
    /// </summary>
    public RecurrenceSettings FindFunctionConflict(List<FunctionData> destList, FunctionData sourceData,
        FunctionType functionType)
    {
        // Starts from a passing result and scans only the entries that TypeFilter.IsSameKind
        // accepts for functionType. The first entry that shares an object with sourceData fails
        // with SelectSelfType, carrying the shared single id or bit mask.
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

    /// <summary>
    /// Проверка на некорректность работы с устройством
    /// </summary>
    public RecurrenceSettings FindSameObjectConflict(List<FunctionAssignment> destList, ValidityPeriod period,
        FunctionData sourceData, FunctionType functionType)
    {
        // Keeps only the assignments that ArgumentFilter.Matches accepts for this period and kind.
        // If none are left, the passing result is returned.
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
        // The group of functionType keys both the list of used single ids and the per-group bit
        // masks below.
        keyHolder.Key = FunctionGroupMap.TryGetGroup(filter.FunctionKind).Value;
        var addedPortType = new List<KeyValuePair<FunctionGroupMap.FunctionGroup, int>>();
        var collectionBitArray = new Dictionary<FunctionGroupMap.FunctionGroup, BitArray>();
        foreach (var fData in destLists)
        {
            var holder = new ResultHolder();
            holder.Key = keyHolder;
            BitArray oldPropIds;
            // Assignments that share no object with sourceData are skipped. Otherwise holder.Value
            // gets the shared single id and oldPropIds gets the shared bit mask, and either may be
            // absent.
            if (!sourceData.IsContainsTheSameObject(fData.GetFunctionData(), out holder.Value, out oldPropIds))
            {
                continue;
            }
            // A shared object on an assignment whose binding overlaps the period is reported as
            // DoesNotMatchSelectedType, with that binding as the owner.
            if (fData.GetBinding().Overlaps(filter.Context))
            {
                result.SetSchedule(AccessState.DoesNotMatchSelectedType);
                result.SetFlag(false);
                result.SetRuleId(holder.Value);
                result.SetWeekdayMask(oldPropIds);
                result.SetOwner(fData.GetBinding());
                return result;
            }

            if (holder.Value.HasValue)
            {
                // A single id that holder.HasKey finds already recorded for the group exceeds the
                // limit. The first occurrence of an id is only recorded.
                if (addedPortType.Where(holder.HasKey).Any())
                {
                    result.SetSchedule(AccessState.ExceededLimit);
                    result.SetFlag(false);
                    result.SetRuleId(holder.Value);
                    return result;
                }
                addedPortType.Add(new KeyValuePair<FunctionGroupMap.FunctionGroup, int>(holder.Key.Key, holder.Value.Value));
            }

            if (oldPropIds != null)
            {
                BitArray oldBitArray;
                // A new mask is ANDed with the group's stored mask, and any common bit is
                // ExceededLimit. For example, stored 0110 and new 0011 share bit 1, so the result
                // mask is 0010.
                if (collectionBitArray.TryGetValue(holder.Key.Key, out oldBitArray))
                {
                    // A copy is ANDed because BitArray.And changes the instance it is called on.
                    // ANDing the stored mask directly would overwrite the union built so far.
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
                    // Or changes the stored instance in place, so the dictionary entry keeps the
                    // growing union without being reassigned.
                    oldBitArray = oldBitArray.Or(oldPropIds);
                }
                else
                {
                    // The first mask for a group is stored by reference, and later Or calls grow
                    // that same object.
                    collectionBitArray.Add(holder.Key.Key, oldPropIds);
                }
            }
        }
        return result;
    }

    /// <summary>
    /// Применение значения в столбце номера сигнала
    /// </summary>
    public void ApplyLinkedSetting(int propId, object propValue)
    {
        string propName = propSpec.GetPropId;
        var regex = new Regex("Function_0_InputNo", RegexOptions.IgnoreCase);
        if (!regex.IsMatch(propName))
        {
            return;
        }
        int outputNo;
        int.TryParse(propName.Substring(12), out outputNo);
        // Value 1 writes localized text into the row's column for this output. The resource name
        // for that text is built with the output number.
        if ((int) propValue == 1)
        {
            DBMgr.SetSingleValueInTable<string>(cmd, StringLookup.Lookup(653562219), StringLookup.Lookup(653562235), propId,
                string.Format(StringLookup.Lookup(653532366), outputNo),
                CultureResources.GetString(string.Format(StringLookup.Lookup(653536396), outputNo)));
            return;
        }
        // Value 0 saves Function 0 for this output in the period and clears the same column. Any
        // other value changes nothing.
        if ((int) propValue == 0)
        {
            var period = ValidityPeriod.LoadById(failureLog, cmd, propId);
            FunctionRepository.SaveFunction(new FunctionData() {Function = 0}, id, period.GetId(),
                FunctionAssignment.OffsetIndex(outputNo), cmd);
            DBMgr.SetSingleValueInTable<string>(cmd, StringLookup.Lookup(653562219), StringLookup.Lookup(653562235), propId,
                string.Format(StringLookup.Lookup(653532366), outputNo), string.Empty);
        }
    }

    /// <summary>
    /// Вывод ошибок для нижней таблицы
    /// </summary>
    public string BuildFunctionMessage(RecurrenceSettings result, FunctionType functionType)
    {
        // The device name is resolved first. Only DoesNotMatchSelectedType and ExceededLimit
        // produce text, and any other state gives an empty string.
        string name = GetNameOfPropertyById(GetListDevices(), result.GetRuleId(), result.GetWeekdayMask(), functionType);
        string errorMessage;
        switch (result.GetSchedule())
        {
            case AccessState.DoesNotMatchSelectedType:
                errorMessage = string.Format(CultureResources.GetString("DataGrid_Error_Device_Already_Connected"),
                    result.GetOwner().GetName(), functionType, name);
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

    /// <summary>
    /// Вывод ошибок для таблицы расписания
    /// </summary>
    public string BuildMessage(TextRecordPair status)
    {
        string errorMessage;
        // Follows the same state mapping for schedule status, but both texts come from the status
        // itself rather than from a device lookup.
        switch (status.GetSchedule())
        {
            case AccessState.DoesNotMatchSelectedType:
                errorMessage = string.Format(CultureResources.GetString(StringLookup.Lookup(653529929)),
                    status.GetOwner().GetName(), status.GetFirstText(), status.GetSecondText());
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

    /// <summary>
    /// Builds messages for the input-number checks, which also cover Undefined and SelectSelfType.
    /// DoesNotMatchSelectedType reads the owner, which FindSameObjectConflict sets.
    /// </summary>
    public string BuildErrorMessage(RecurrenceSettings result, FunctionType functionType)
    {
        string name = GetNameOfPropertyById(GetListDevices(), result.GetRuleId(), result.GetWeekdayMask(), functionType);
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
                    result.GetOwner().GetName(), name);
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
    /// A single id takes priority over a mask. It is looked up in the device list chosen by
    /// function type, and types with no list show the id as a number. With a mask, the index of the
    /// first set bit is looked up. With neither, the name is empty. A key missing from the
    /// dictionary makes the indexer throw.
    /// </summary>
    private string GetNameOfPropertyById(Dictionary<string, List<ItemData>> listDevice, int? propId, BitArray propIds, FunctionType functionType)
    {
        var name = string.Empty;
        if (propId.HasValue)
        {
            switch (functionType)
            {
                case FunctionType.Function3_0:
                    name = listDevice[StringLookup.Lookup(653536538)].Find(
                        itemData => itemData.value == propId).caption;
                    break;
                case FunctionType.Function6_0:
                    name = listDevice[StringLookup.Lookup(653560975)].Find(
                        itemData => itemData.value == propId).caption;
                    break;
                case FunctionType.Function5_0:
                case FunctionType.Function32_0:
                    name = listDevice[StringLookup.Lookup(653536755)].Find(
                        itemData => itemData.value == propId).caption;
                    break;
                default:
                    name = propId.ToString();
                    break;
            }
        }
        else if (propIds != null)
        {
            for (int i = 0; i < propIds.Count; i++)
            {
                if (propIds[i])
                {
                    switch (functionType)
                    {
                        case FunctionType.Function1_0:
                        case FunctionType.Function2_0:
                        case FunctionType.Function4_0:
                        case FunctionType.Function14_0:
                        case FunctionType.Function15_0:
                        case FunctionType.Function30_0:
                        case FunctionType.Function31_0:
                            name = listDevice[StringLookup.Lookup(653536516)].Find(
                                itemData => itemData.value == i).caption;
                            break;
                        case FunctionType.Function35_0:
                        case FunctionType.Function36_0:
                        case FunctionType.Function37_0:
                                name = listDevice[StringLookup.Lookup(653558271)].Find(
                                itemData => itemData.value == i).caption;
                            break;
                        default:
                            name = string.Empty;
                            break;
                    }
                    // This break leaves the for loop, so only the first set bit names the device.
                    break;
                }
            }
        }
        return name;
    }

    private sealed partial class TypeFilter
    {
        /// <summary>
        /// The kind that IsSameKind compares against.
        /// </summary>
        public FunctionType FunctionKind;
    }

    private sealed partial class ArgumentFilter
    {
        /// <summary>
        /// The period and kind that Matches uses to select assignments.
        /// </summary>
        public ValidityPeriod Context;
        public FunctionType FunctionKind;
    }

    private sealed partial class KeyHolder
    {
        public FunctionGroupMap.FunctionGroup Key;
    }

    private sealed partial class ResultHolder
    {
        /// <summary>
        /// Receives the shared single id from IsContainsTheSameObject. Key ties that id to its
        /// group for the duplicate test.
        /// </summary>
        public int? Value;
        public KeyHolder Key;
    }
}
