// Joined from EvteTix 012 (AccessState.cs, DialogValueEditor.cs's ConfigItemBase, RecurrenceSettings.cs,
// TextRecordPair.cs) into the BraleNix family: the results of ScheduleSlotUpdater's checks; the owner is BraleNix's
// period record (AdditionalRecord, 012's ValidityPeriod).
using System;

/// <summary>
/// Outcome of checking a door/access selection.
/// </summary>
internal enum AccessState
{
    Undefined,
    ValidDLS,
    Conflict,
    ExceededLimit,
    DoesNotMatchSelectedType,
    SelectSelfType
}

/// <summary>
/// Plain mutable state for a configuration item. _schedule is nullable, so "not set" can be told
/// apart from any AccessState value.
/// </summary>
internal abstract class ConfigItemBase
{
    private bool _flag;
    private AccessState? _schedule;
    private AdditionalRecord _owner;

    protected ConfigItemBase()
    {
    }

    public bool GetFlag()
    {
        return _flag;
    }

    public void SetFlag(bool value)
    {
        _flag = value;
    }

    public AccessState? GetSchedule()
    {
        return _schedule;
    }

    public void SetSchedule(AccessState? value)
    {
        _schedule = value;
    }

    public AdditionalRecord GetOwner()
    {
        return _owner;
    }

    public void SetOwner(AdditionalRecord value)
    {
        _owner = value;
    }
}

/// <summary>
/// Holds a nullable rule id and a weekday bit mask; either may be null.
/// </summary>
internal sealed class RecurrenceSettings : ConfigItemBase
{
    private Nullable<int> nullableByte;
    private System.Collections.BitArray nullableArray;

    public RecurrenceSettings() { }

    public Nullable<int> GetRuleId()
    {
        return nullableByte;
    }

    public void SetRuleId(Nullable<int> nullableByte_)
    {
        nullableByte = nullableByte_;
    }

    public System.Collections.BitArray GetWeekdayMask()
    {
        return nullableArray;
    }

    public void SetWeekdayMask(System.Collections.BitArray nullableArray_)
    {
        nullableArray = nullableArray_;
    }
}

/// <summary>
/// Configuration item holding a pair of texts
/// </summary>
internal sealed class TextRecordPair : ConfigItemBase
{
    /// <summary>
    /// Both texts start as null until set.
    /// </summary>
    private string firstText;
    private string secondText;

    public string GetFirstText()
    {
        return firstText;
    }

    public void SetFirstText(string value)
    {
        firstText = value;
    }

    public string GetSecondText()
    {
        return secondText;
    }

    public void SetSecondText(string value)
    {
        secondText = value;
    }
}
