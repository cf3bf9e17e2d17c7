/*
 * Holds one function's assignment to a validity period and a colour slot, plus static helpers that
 * write scheduler rows for a function. A combo-box index and a slot index differ by a fixed offset
 * of 19, which OffsetIndex adds and RemoveOffset subtracts. WriteSlotValues sets each state's
 * display name and WriteSlotIds sets each state's colour. Both reuse the given command, whose
 * parameters are created once and refilled for each dictionary entry.
 */
using EvteTix.Config;
using EvteTix.ConfigurationControl.Functions;
using System;
using System.Collections.Generic;
using System.Data;
using UPX = UdPluginApi.Utilities;
using ZalvaRel.Extensions;

/// <summary>
/// Pairs a code and a value with a label; ToString renders the localized day label, the value and
/// the label through a looked-up format.
/// </summary>
internal struct ValueLabel
{
    public int Code;
    public int Value;
    public string Label;

    public ValueLabel(int code, int value, string label)
    {
        this.Code = code;
        this.Value = value;
        this.Label = label;
    }

    public override string ToString()
    {
        return string.Format(StringLookup.Lookup(653568852), CultureResources.GetString("RuleSched_LabelScheduleAtDay"), Value, Label);
    }
}

internal sealed class FunctionAssignment
{
    static private readonly int Offset = 19;

    private FunctionData _function;
    private ValidityPeriod _state;

    public FunctionAssignment(FunctionData function_, ValidityPeriod state_, int color_)
    {
        SetFunctionData(function_);
        SetBinding(state_);
        SetSlot(color_);
    }

    public FunctionData GetFunctionData()
    {
        return _function;
    }

    public void SetFunctionData(FunctionData function_)
    {
        _function = function_;
    }

    public ValidityPeriod GetBinding()
    {
        return _state;
    }

    public void SetBinding(ValidityPeriod state_)
    {
        _state = state_;
    }

    private int _colorId;
    public int GetSlot()
    {
        return _colorId;
    }

    public void SetSlot(int colorId_)
    {
        _colorId = colorId_;
    }

    /// <summary>Id of the entry's period: the index of the schedule whose action the function is.</summary>
    public int IdIndex { get { return GetBinding().GetId(); } }

    /// <summary>
    /// Returns the same id as IdIndex, so the period's id also serves as its priority.
    /// </summary>
    public int GetBindingPriority()
    {
        return GetBinding().GetId();
    }

    /// <summary>
    /// Example: slot 2 maps to index 21, and RemoveOffset(21) gives 2 back.
    /// </summary>
    public static int OffsetIndex(int res_)
    {
        return Offset + res_;
    }

    public static int RemoveOffset(int cbbIndex_)
    {
        return cbbIndex_ - Offset;
    }

    public static void WriteSlotValues(IDbCommand Command, 
        int FunctionId, 
        Dictionary<int, int> FunctionSchedulerList,
        bool isNameChanged)
    {
        // Clearing first drops any parameters left on the shared command by an earlier use.
        Command.Parameters.Clear();
        string queryset = $@"UPDATE TB_FUNCTIONSCHEDULER 
                             SET 
                                   RSchedulerStateName = @CustomName 
                             WHERE FunctionDisplay=@FunctionId AND 
                                   RSchedulerStateId=@StateId";

        Command.AddParameter("@FunctionId", System.Data.DbType.Int32).Value = FunctionId;
        Command.AddParameter("@PresentInMap", System.Data.DbType.Boolean).Value = isNameChanged;
        IDbDataParameter param1 = Command.AddParameter("@StateId", System.Data.DbType.Int32);
        IDbDataParameter param2 = Command.AddParameter("@CustomName", System.Data.DbType.String);
        // Keys are state ids, so each state is updated at most once; an empty dictionary runs no
        // update.
        foreach (var row in FunctionSchedulerList)
        {
            // The format string has no placeholder, so each pass runs the same UPDATE text; only
            // @StateId and @CustomName change. The colour is WriteSlotIds' to write.
            Command.CommandText = string.Format(queryset, RemoveOffset(row.Value));

            param1.Value = row.Key;
            // When names changed, each state gets a localized locked-schedule name; otherwise its
            // custom name is cleared to an empty string.
            if(isNameChanged)
            {
                param2.Value = CultureResources.GetString(string.Format("RuleSched_ScheduledLocked",
                    RemoveOffset(row.Value)));
            }
            else
            {
                param2.Value = string.Empty;
            }
           
            Command.ExecuteNonQuery();
        }
    }

    public static void WriteSlotIds(IDbCommand Command,
        int FunctionId,
        Dictionary<int, int> FunctionSchedulerList)
    {
        // Same reuse pattern as WriteSlotValues: fixed text, parameters created once, then only
        // @StateId and @RSchedulerColor refilled per entry.
        Command.Parameters.Clear();
        Command.CommandText = $@"UPDATE TB_FUNCTIONSCHEDULER 
                                 SET 
                                        RSchedulerColor = @RSchedulerColor 
                                 WHERE 
                                        FunctionDisplay=@FunctionId AND 
                                        RSchedulerStateId=@StateId";

        Command.AddParameter("@FunctionId", System.Data.DbType.Int32).Value = FunctionId;
        IDbDataParameter param1 = Command.AddParameter("@StateId", System.Data.DbType.Int32);
        IDbDataParameter param2 = Command.AddParameter("@RSchedulerColor", System.Data.DbType.Int32);
        foreach (var row in FunctionSchedulerList)
        {
            param1.Value = row.Key;
            // The dictionary value is written as the colour as it is, with no RemoveOffset
            // applied.
            param2.Value = row.Value;
            Command.ExecuteNonQuery();
        }
    }
}
