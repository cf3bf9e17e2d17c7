// Joined from BraleNix's RecurrenceRule (004) onto 036's CalendarDay: a special day's date and whether it recurs
// every year; DeviceRangeForm lists them, ListValueEditor2 and ScheduleRepository read and save them.
internal sealed class RecurringDate
{
    int? id;

    string label;

    CalendarDay day;

    bool isRecurring;

    public RecurringDate(CalendarDay recurrence, bool recurring)
    {
        this.Day = recurrence;
        this.IsRecurring = recurring;
    }

    public RecurringDate(int? dateId, string dateLabel, CalendarDay recurrence, bool recurring)
    {
        this.id = dateId;
        this.label = dateLabel;
        this.Day = recurrence;
        this.IsRecurring = recurring;
    }

    public CalendarDay Day
    {
        get
        {
            return this.day;
        }
        set
        {
            this.day = value;
        }
    }

    public bool IsRecurring
    {
        get
        {
            return this.isRecurring;
        }
        set
        {
            this.isRecurring = value;
        }
    }

    /// <summary>
    /// The day of the year (1-366), as CalendarDay numbers it.
    /// </summary>
    public int Index
    {
        get
        {
            return this.day.DayNumber();
        }
    }

    public RecurringDate Copy()
    {
        return new RecurringDate(this.id, this.label, this.Day, this.IsRecurring);
    }

    /// <summary>
    /// A null label is returned as an empty string.
    /// </summary>
    public string GetLabel()
    {
        return this.label ?? string.Empty;
    }
}
