/*
 * Checks a proposed change to a record's property against the stored function assignments and
 * schedule cells, and reports the first conflict in a message box. Each public validator first
 * matches the edited property id against a pattern and returns true at once for properties it does
 * not handle. Otherwise it loads the record, its function data and the owner's function slots,
 * then runs the duplicate, slot-conflict and schedule-matrix checks. Conflict results are turned
 * into localized text through the message builders and ResolveCaption. Device caption lists are
 * loaded on first use and then kept in the deviceLists field.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using ZENBEZA.Config;
using ZENBEZA.ConfigurationControl.Functions;
using ZENBEZA.Utilities;
using UdPluginApi.Utilities;
using ZalvaRel.Configuration;
using ZalvaRel.Extensions;

internal sealed partial class FunctionValidator
{
    /// <summary>
    /// Failure log handed on to AccessRecord.Load and DoorScheduleMatrix.
    /// </summary>
    private readonly IUdFailureLog log;

    /// <summary>
    /// Device caption lists keyed by list name. The second constructor supplies them; otherwise
    /// GetDeviceLists loads them on first use.
    /// </summary>
    private Dictionary<string, List<ItemData>> deviceLists;

    /// <summary>
    /// Database command used by every query and by the save path; set only by the first
    /// constructor.
    /// </summary>
    private IDbCommand command;

    /// <summary>
    /// Describes the property being edited; its GetPropId is matched against the patterns to pick
    /// the check.
    /// </summary>
    private PropertySpecDescriptor descriptor;

    private TypeMaker typeMaker;

    /// <summary>
    /// Owner object id that scopes the function data, slot and device-list queries.
    /// </summary>
    private int ownerId;

    /// <summary>
    /// Sixteen function types, each mapped to true.
    /// </summary>
    private readonly Dictionary<FunctionType, bool> groupedFunctions = new Dictionary<FunctionType, bool>()
    {
        {
            FunctionType.FT_SyncINSelect,
            true
        },
        {
            FunctionType.FT_SyncOUTSelect,
            true
        },
        {
            FunctionType.FT_SyncPAct,
            true
        },
        {
            FunctionType.FT_GateInSelect,
            true
        },
        {
            FunctionType.FT_GateOutSelect,
            true
        },
        {
            FunctionType.FT_SyncExp,
            true
        },
        {
            FunctionType.FT_VirtualExp,
            true
        },
        {
            FunctionType.FT_VideoLevelSelect,
            true
        },
        {
            FunctionType.FT_VideoRework,
            true
        },
        {
            FunctionType.FT_Genlock,
            true
        },
        {
            FunctionType.FT_FreezeOut,
            true
        },
        {
            FunctionType.FT_FreezeIn,
            true
        },
        {
            FunctionType.FT_MBGOutput,
            true
        },
        {
            FunctionType.FT_WBOutput,
            true
        },
        {
            FunctionType.FT_ECPOutput,
            true
        },
        {
            FunctionType.FT_ICPOutput,
            true
        }
    };

    /// <summary>
    /// Database-backed form, needed by the Validate methods and SaveOrClearIndexedValue because
    /// they read descriptor and command.
    /// </summary>
    public FunctionValidator(IUdFailureLog Log, IDbCommand Command, PropertySpecDescriptor desc, TypeMaker tm, int objId)
    {
        log = Log;
        command = Command;
        descriptor = desc;
        typeMaker = tm;
        ownerId = objId;
    }

    /// <summary>
    /// Form that sets only the log and ready-made device lists, so the message builders can resolve
    /// captions without querying the database.
    /// </summary>
    public FunctionValidator(IUdFailureLog Log, Dictionary<string, List<ItemData>> Data)
    {
        log = Log;
        deviceLists = Data;
    }

    /// <summary>
    /// Loads the device lists once through FunctionDataUtility and caches them, so later message
    /// builds reuse the same dictionary.
    /// </summary>
    private Dictionary<string, List<ItemData>> GetDeviceLists()
    {
        if (deviceLists == null)
        {
            deviceLists = FunctionDataUtility.PrepareDeviceList(ownerId, command, typeMaker);
        }

        return deviceLists;
    }

    /// <summary>
    /// Returns false and shows a message when giving the record a device would clash with existing
    /// slots or schedule cells. value must be a boxed int, because the cast below throws otherwise.
    /// </summary>
    public bool ValidateDeviceChange(int objId, object value)
    {
        string text = descriptor.GetPropId;
        Regex regex = new Regex(StringTable.GetString2(908972201), RegexOptions.IgnoreCase);
        if (!regex.IsMatch(text))
        {
            return true;
        }

        // Zero clears the device, so no clash is possible and the change is accepted without
        // loading anything.
        if ((int)value == 0)
        {
            return true;
        }

        var variableEvent = AccessRecord.Load(log, command, objId);
        List<FunctionData> list = FunctionDataQueries.LoadFunctionDataList(command, ownerId, variableEvent.GetId(), 0);
        List<FunctionSlot> functionEntries = FunctionDataQueries.LoadFunctionEntries(command, ownerId);
        // The slot check runs only when both the record and the owner have function data; either
        // list being empty skips it.
        if (functionEntries.Count > 0 && list.Count > 0)
        {
            foreach (FunctionData item in list)
            {
                // The first function that fails stops the loop, so only one conflict is reported
                // per attempt.
                RecordOverride proceed = FindConflictingEntries(functionEntries, variableEvent, item, (FunctionType)item.Function);
                if (!proceed.CanProceed())
                {
                    string message = BuildConflictMessage(proceed, (FunctionType)item.Function);
                    MessageBox.Show(null, message, CultureResources.GetString(StringTable.GetString2(908906671)), MessageBoxButtons.OK, MessageBoxIcon.Hand, MessageBoxDefaultButton.Button1, 0);
                    return false;
                }
            }
        }

        DoorScheduleMatrix checker = new DoorScheduleMatrix(log, command, objId, ownerId);
        // Null initializes the matrix from the stored record, since the device change leaves the
        // record's times as they are.
        checker.Initialize(null);
        ValidationResult proceed2 = checker.ValidateCells();
        if (!proceed2.CanProceed())
        {
            string message2 = BuildResultMessage(proceed2);
            MessageBox.Show(null, message2, CultureResources.GetString(StringTable.GetString2(908906671)), MessageBoxButtons.OK, MessageBoxIcon.Hand, MessageBoxDefaultButton.Button1, 0);
            return false;
        }

        return true;
    }

    /// <summary>
    /// Validates a new start or end time before it is saved by checking a copy of the record that
    /// carries the proposed time. value must be a boxed DateTime.
    /// </summary>
    public bool ValidateDateChange(int objId, object value)
    {
        string text = descriptor.GetPropId;
        Regex regex = new Regex(StringTable.GetString2(908973714), RegexOptions.IgnoreCase);
        Regex regex2 = new Regex(StringTable.GetString2(908973730), RegexOptions.IgnoreCase);
        if (!regex.IsMatch(text) && !regex2.IsMatch(text))
        {
            return true;
        }

        var variableEvent = AccessRecord.Load(log, command, objId);
        var startTime = variableEvent.GetStartTime();
        var endTime = variableEvent.GetEndTime();
        // The first pattern selects the start time; any other match must be the second pattern and
        // so replaces the end time.
        if (regex.IsMatch(text))
        {
            startTime = (DateTime)value;
        }
        else
        {
            endTime = (DateTime)value;
        }
        // The copy keeps id, type id and name and carries the proposed time, so the overlap checks
        // see the record as it would be after saving.
        var newVariableEvent = new AccessRecord(variableEvent.GetId(), variableEvent.GetTypeId(), variableEvent.GetName(), startTime, endTime);

        List<FunctionData> list = FunctionDataQueries.LoadFunctionDataList(command, ownerId, newVariableEvent.GetId(), 0);
        List<FunctionSlot> functionEntries = FunctionDataQueries.LoadFunctionEntries(command, ownerId);
        if (functionEntries.Count > 0 && list.Count > 0)
        {
            foreach (FunctionData item in list)
            {
                RecordOverride proceed = FindConflictingEntries(functionEntries, newVariableEvent, item, (FunctionType)item.Function);
                if (!proceed.CanProceed())
                {
                    string message = BuildConflictMessage(proceed, (FunctionType)item.Function);
                    MessageBox.Show(null, message, CultureResources.GetString(StringTable.GetString2(908906671)), MessageBoxButtons.OK, MessageBoxIcon.Hand, MessageBoxDefaultButton.Button1, 0);
                    return false;
                }
            }
        }

        DoorScheduleMatrix checker = new DoorScheduleMatrix(log, command, objId, ownerId);
        // The matrix is built from the proposed record rather than the stored one, so cell clashes
        // reflect the new times.
        checker.Initialize(newVariableEvent);
        ValidationResult proceed2 = checker.ValidateCells();
        if (!proceed2.CanProceed())
        {
            string message2 = BuildResultMessage(proceed2);
            MessageBox.Show(null, message2, CultureResources.GetString(StringTable.GetString2(908906671)), MessageBoxButtons.OK, MessageBoxIcon.Hand, MessageBoxDefaultButton.Button1, 0);
            return false;
        }

        return true;
    }

    /// <summary>
    /// Validates turning on one indexed function slot of the record: first for a duplicate of the
    /// same function, then for conflicts with the owner's slots.
    /// </summary>
    public bool ValidateIndexedChange(int objId, object value)
    {
        string text = descriptor.GetPropId;
        Regex regex = new Regex(StringTable.GetString2(908972218), RegexOptions.IgnoreCase);
        if (!regex.IsMatch(text))
        {
            return true;
        }

        if ((int)value == 0)
        {
            return true;
        }

        // The slot index is whatever follows the first twelve characters of the property id; if
        // those characters are "3", num is 3. A failed parse leaves num at 0.
        int.TryParse(text.Substring(12), out int num);
        var variableEvent = AccessRecord.Load(log, command, objId);
        FunctionData functionData = FunctionDataQueries.LoadSingleFunctionData(command, ownerId, variableEvent.GetId(), FunctionSlot.EncodeSlot(num));
        // When no function data is stored for that slot there is nothing to compare, and the
        // change is accepted.
        if (functionData != null)
        {
            List<FunctionData> list = FunctionDataQueries.LoadFunctionDataList(command, ownerId, variableEvent.GetId(), 0);
            List<FunctionSlot> functionEntries = FunctionDataQueries.LoadFunctionEntries(command, ownerId);
            if (list != null && list.Count > 0)
            {
                // This uses BuildFunctionMessage rather than BuildConflictMessage because only
                // that builder has text for DuplicateFunction.
                var proceed = FindDuplicateFunction(list, functionData, (FunctionType)functionData.Function);
                if (!proceed.CanProceed())
                {
                    var message = BuildFunctionMessage(proceed, (FunctionType)functionData.Function);
                    MessageBox.Show(null, message, CultureResources.GetString(StringTable.GetString2(908906671)), MessageBoxButtons.OK, MessageBoxIcon.Hand, MessageBoxDefaultButton.Button1, 0);
                    return false;
                }
            }

            if (functionEntries != null && functionEntries.Count > 0)
            {
                RecordOverride proceed2 = FindConflictingEntries(functionEntries, variableEvent, functionData, (FunctionType)functionData.Function);
                if (!proceed2.CanProceed())
                {
                    string message2 = BuildFunctionMessage(proceed2, (FunctionType)functionData.Function);
                    MessageBox.Show(null, message2, CultureResources.GetString(StringTable.GetString2(908906671)), MessageBoxButtons.OK, MessageBoxIcon.Hand, MessageBoxDefaultButton.Button1, 0);
                    return false;
                }
            }
        }

        return true;
    }

    /// <summary>
    /// Filters the list to entries of the given function type and reports the first one that refers
    /// to the same object as functionData. The result starts as "can proceed" and is switched off
    /// only on a match, with the shared id and flags stored for the message.
    /// </summary>
    public RecordOverride FindDuplicateFunction(List<FunctionData> list, FunctionData functionData, FunctionType action)
    {
        var context = new FunctionTypeContext();
        context.FunctionKind = action;

        RecordOverride cannotProceed = new RecordOverride();
        cannotProceed.SetCanProceed(true);
        IEnumerable<FunctionData> enumerable = list.Where(context.MatchesFunction);
        if (enumerable.Any())
        {
            foreach (FunctionData item in enumerable)
            {
                if (functionData.IsContainsTheSameObject(item, out int? value, out BitArray array))
                {
                    cannotProceed.SetConflictKind(ConflictKind.DuplicateFunction);
                    cannotProceed.SetCanProceed(false);
                    cannotProceed.SetRecordId(value);
                    cannotProceed.SetFlags(array);
                    return cannotProceed;
                }
            }
        }

        return cannotProceed;
    }

    /// <summary>
    /// Scans the owner's slots selected for this record and function type. A slot whose function
    /// shares an object with functionData fails at once when its record overlaps the checked one;
    /// otherwise its id and flags are gathered so a later slot claiming the same id or bit also
    /// fails.
    /// </summary>
    public RecordOverride FindConflictingEntries(List<FunctionSlot> list, AccessRecord variableEvent, FunctionData functionData, FunctionType action)
    {
        var context = new ItemCheckContext();
        context.itemData = variableEvent;
        context.functionKind = action;

        RecordOverride cannotProceed = new RecordOverride();
        cannotProceed.SetCanProceed(true);
        IEnumerable<FunctionSlot> enumerable = list.Where(context.MatchesSlot);
        if (enumerable.Any())
        {
            AddressContext addressContext = new AddressContext();
            // The state key comes from the function type, so every id and flag set gathered in
            // this call is filed under this one key.
            addressContext.addressKey = FunctionStates.FindState(context.functionKind).Value;
            List<KeyValuePair<FunctionStates.State, int>> keyValuePairs = new List<KeyValuePair<FunctionStates.State, int>>();
            Dictionary<FunctionStates.State, BitArray> dictionary = new Dictionary<FunctionStates.State, BitArray>();
            foreach (FunctionSlot item in enumerable)
            {
                ConflictContext conflict = new ConflictContext();
                conflict.address = addressContext;
                // conflictId is written straight into the context object so the MatchesAddress
                // predicate below can compare against it.
                if (functionData.IsContainsTheSameObject(item.GetFunction(), out conflict.conflictId, out BitArray array))
                {
                    // A shared object on a record whose panel overlaps the one being checked is
                    // the strongest conflict, and it carries that record for the message.
                    if (item.GetPanel().Overlaps(context.itemData))
                    {
                        cannotProceed.SetConflictKind(ConflictKind.RecordConflict);
                        cannotProceed.SetCanProceed(false);
                        cannotProceed.SetRecordId(conflict.conflictId);
                        cannotProceed.SetFlags(array);
                        cannotProceed.SetConflictRecord(item.GetPanel());
                        return cannotProceed;
                    }

                    if (conflict.conflictId.HasValue)
                    {
                        // An id already collected from an earlier slot under the same key means
                        // two slots address the same id.
                        if (keyValuePairs.Where(conflict.MatchesAddress).Any())
                        {
                            cannotProceed.SetConflictKind(ConflictKind.AddressConflict);
                            cannotProceed.SetCanProceed(false);
                            cannotProceed.SetRecordId(conflict.conflictId);
                            return cannotProceed;
                        }

                        keyValuePairs.Add(new KeyValuePair<FunctionStates.State, int>(addressContext.addressKey, conflict.conflictId.Value));
                    }

                    if (array != null)
                    {
                        // The stored bits are copied before And, because BitArray.And changes the
                        // instance it is called on; And also needs both arrays to be the same
                        // length.
                        if (dictionary.TryGetValue(conflict.address.addressKey, out BitArray bitArray))
                        {
                            BitArray bitArray2 = new BitArray(bitArray).And(array);
                            for (int i = 0; i < bitArray2.Count; i++)
                            {
                                // Any common bit is a clash. With stored 0101 and new 0010 the
                                // result is 0000, so the check passes; a later 0100 against the
                                // merged 0111 gives 0100 and fails on bit 2.
                                if (bitArray2[i])
                                {
                                    cannotProceed.SetConflictKind(ConflictKind.AddressConflict);
                                    cannotProceed.SetCanProceed(false);
                                    cannotProceed.SetFlags(bitArray2);
                                    return cannotProceed;
                                }
                            }

                            // Or merges the new bits into the array held in the dictionary, so
                            // each later slot is tested against all bits seen so far.
                            bitArray = bitArray.Or(array);
                        }
                        else
                        {
                            dictionary.Add(conflict.address.addressKey, array);
                        }
                    }
                }
            }
        }

        return cannotProceed;
    }

    /// <summary>
    /// Mirrors an indexed checkbox into the database: 1 writes a localized caption for that index
    /// and 0 clears both the slot's function data and the caption. Any other value, or a property
    /// outside the pattern, changes nothing.
    /// </summary>
    public void SaveOrClearIndexedValue(int objId, object value)
    {
        string text = descriptor.GetPropId;
        Regex regex = new Regex(StringTable.GetString2(908972218), RegexOptions.IgnoreCase);
        if (!regex.IsMatch(text))
        {
            return;
        }

        // Same index rule as ValidateIndexedChange: the text after the first twelve characters, or
        // 0 if it fails to parse.
        int.TryParse(text.Substring(12), out int index);
        if ((int)value == 1)
        {
            DBMgr.SetSingleValueInTable(command, StringTable.GetString2(908914851), StringTable.GetString2(908914867), objId, string.Format(StringTable.GetString2(908972114), index), CultureResources.GetString(string.Format(StringTable.GetString2(908858628), index)));
        }
        else if ((int)value == 0)
        {
            var variableEvent = AccessRecord.Load(log, command, objId);
            // Saving a FunctionData whose Function is 0 into the encoded slot empties that slot
            // for the record.
            FunctionDataQueries.SaveFunctionData(new FunctionData
            {
                Function = 0
            }, ownerId, variableEvent.GetId(), FunctionSlot.EncodeSlot(index), command);
            DBMgr.SetSingleValueInTable(command, StringTable.GetString2(908914851), StringTable.GetString2(908914867), objId, string.Format(StringTable.GetString2(908972114), index), string.Empty);
        }
    }

    /// <summary>
    /// Builds the text for a result from FindConflictingEntries; kinds other than record and
    /// address conflicts give an empty string.
    /// </summary>
    public string BuildConflictMessage(RecordOverride cannotProceed, FunctionType action)
    {
        string text = ResolveCaption(GetDeviceLists(), cannotProceed.GetRecordId(), cannotProceed.GetFlags(), action);

        switch (cannotProceed.GetConflictKind())
        {
            case ConflictKind.RecordConflict:
                // GetConflictRecord is filled only for RecordConflict, which is why only this
                // branch reads the name.
                return string.Format(CultureResources.GetString(StringTable.GetString2(908972142)), cannotProceed.GetConflictRecord().GetName(), action, text);
            case ConflictKind.AddressConflict:
                return string.Format(CultureResources.GetString(StringTable.GetString2(908972068)), action, text);
            default:
                return string.Empty;
        }
    }

    /// <summary>
    /// Same layout as BuildConflictMessage but for schedule-matrix results, which carry two values
    /// instead of a resolved caption.
    /// </summary>
    public string BuildResultMessage(ValidationResult cannotProceed)
    {
        switch (cannotProceed.GetConflictKind())
        {
            case ConflictKind.RecordConflict:
                return string.Format(CultureResources.GetString(StringTable.GetString2(908972511)), cannotProceed.GetConflictRecord().GetName(), cannotProceed.GetFirstValue(), cannotProceed.GetSecondValue());
            case ConflictKind.AddressConflict:
                return string.Format(CultureResources.GetString(StringTable.GetString2(908972427)), cannotProceed.GetFirstValue(), cannotProceed.GetSecondValue());
            default:
                return string.Empty;
        }
    }

    /// <summary>
    /// Covers all four conflict kinds, so it can report results from both FindDuplicateFunction and
    /// FindConflictingEntries.
    /// </summary>
    public string BuildFunctionMessage(RecordOverride cannotProceed, FunctionType action)
    {
        string text = ResolveCaption(GetDeviceLists(), cannotProceed.GetRecordId(), cannotProceed.GetFlags(), action);
        switch (cannotProceed.GetConflictKind())
        {
            case ConflictKind.UnsupportedFunction:
                // The unsupported case shows only the function type, so the caption resolved above
                // goes unused here.
                return string.Format(CultureResources.GetString(StringTable.GetString2(908972356)), action);
            case ConflictKind.DuplicateFunction:
                return string.Format(CultureResources.GetString(StringTable.GetString2(908972376)), text);
            case ConflictKind.RecordConflict:
                return string.Format(CultureResources.GetString(StringTable.GetString2(908972414)), cannotProceed.GetConflictRecord().GetName(), text);
            case ConflictKind.AddressConflict:
                return string.Format(CultureResources.GetString(StringTable.GetString2(908972326)), text);
            default:
                return string.Empty;
        }
    }

    /// <summary>
    /// Turns a conflict's id or flag bits into a display caption. An id takes priority and is
    /// looked up in a device list chosen by the action, and ids for other actions are shown as
    /// numbers. With no id, the first set flag bit is looked up instead. With neither, the result
    /// is empty.
    /// </summary>
    private string ResolveCaption(Dictionary<string, List<ItemData>> itemData, int? index, BitArray array, FunctionType action)
    {
        var context = new CaptionIdContext();
        context.captionId = index;

        string result = string.Empty;
        if (context.captionId.HasValue)
        {
            switch (action)
            {
                case FunctionType.FT_ChannelSelect:
                    // Find returns null when no item matches, so the id must be present in the
                    // chosen list for the caption to be read.
                    result = itemData[StringTable.GetString2(908858510)].Find(context.MatchesInput).caption;
                    break;
                case FunctionType.FT_LevelSelect:
                    result = itemData[StringTable.GetString2(908906466)].Find(context.MatchesLevel).caption;
                    break;
                case FunctionType.FT_ChangeToUEM:
                case FunctionType.FT_ChangeToVirtualUEM:
                    result = itemData[StringTable.GetString2(908858821)].Find(context.MatchesVirtual).caption;
                    break;
                default:
                    result = context.captionId.Value.ToString();
                    break;
            }
        }
        else if (array != null)
        {
            // Walks the bits from index 0 and stops at the first set bit; with bits 0,0,1 the
            // lookup uses position 2.
            IndexContext indexContext = new IndexContext();
            while (indexContext.position < array.Count)
            {
                if (array[indexContext.position])
                {
                    // Actions not listed here leave result empty even when a bit is set.
                    switch (action)
                    {
                        case FunctionType.FT_SyncINSelect:
                        case FunctionType.FT_SyncOUTSelect:
                        case FunctionType.FT_SyncPAct:
                        case FunctionType.FT_GateInSelect:
                        case FunctionType.FT_GateOutSelect:
                        case FunctionType.FT_Genlock:
                        case FunctionType.FT_FreezeOut:
                            result = itemData[StringTable.GetString2(908858620)].Find(indexContext.MatchesSync).caption;
                            break;
                        case FunctionType.FT_WBOutput:
                        case FunctionType.FT_ECPOutput:
                        case FunctionType.FT_ICPOutput:
                            result = itemData[StringTable.GetString2(908902741)].Find(indexContext.MatchesOutput).caption;
                            break;
                    }
                    // Leaves the loop after the first set bit, so later set bits never affect the
                    // caption.
                    break;
                }

                {
                    int num = indexContext.position;
                    indexContext.position = num + 1;
                }
            }
        }

        return result;
    }

    private sealed partial class FunctionTypeContext
    {
        public FunctionType FunctionKind;
    }

    private sealed partial class ItemCheckContext
    {
        public AccessRecord itemData;

        public FunctionType functionKind;
    }

    /// <summary>
    /// Holds the state key shared by every ConflictContext made in one FindConflictingEntries call.
    /// </summary>
    private sealed class AddressContext
    {
        public FunctionStates.State addressKey;
    }

    private sealed partial class CaptionIdContext
    {
        public int? captionId;
    }

    private sealed partial class ConflictContext
    {
        public int? conflictId;

        public AddressContext address;
    }

    private sealed partial class IndexContext
    {
        public int position;
    }
}
