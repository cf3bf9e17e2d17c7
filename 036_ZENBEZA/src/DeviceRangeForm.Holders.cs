/// <summary>
/// DeviceRangeForm's selector and date holders (their fields are in DeviceRangeForm.cs): the day of a listed date
/// and the matches the form's bAdd_Click, CheckRange and SerializeRanges call.
/// </summary>
sealed partial class DeviceRangeForm
{
    private sealed partial class SelectorCache
    {
        public CalendarDay SelectDay(RecurringDate item)
        {
            return item.Day;
        }
    }

    private sealed partial class RangeHolder
    {
        public bool IsSameRange(RecurringDate item)
        {
            return item.Day.Equals(Range);
        }

        public bool IsExistingRange(RecurringDate item)
        {
            return item.Day.Equals(Range);
        }
    }

    private sealed partial class NewRangeHolder
    {
        public bool IsSameRange(RecurringDate item)
        {
            return item.Day.Equals(NewRange);
        }
    }
}
