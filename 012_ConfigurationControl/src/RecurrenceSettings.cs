/*
 * Configuration item holding a nullable rule id and a weekday bit mask through get/set pairs, with
 * no checks; either may be null.
 */
using System;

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
