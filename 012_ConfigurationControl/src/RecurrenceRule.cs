/*
 * Wraps a YearDate and a recurring flag, optionally with a size and a label, and exposes the
 * date's parts and its day-of-year value.
 */
using UdPluginApi.Utilities.CommonUsers;
using EvteTix.Utilities;

internal sealed class RecurrenceRule
{
    private int? _size;
    private string _value;
    private YearDate _dayMonth;
    private bool _recurring;

    /// <summary>
    /// Leaves size and label null, so GetLabel returns an empty string.
    /// </summary>
    public RecurrenceRule(YearDate t, bool d)
    {
        DayMonth = t;
        IsRecurring = d;
    }

    public RecurrenceRule(int? a, string c, YearDate t, bool d)
    {
        _size = a;
        _value = c;
        DayMonth = t;
        IsRecurring = d;
    }

    /// <summary>
    /// Builds the date from the pair's integer key and takes the recurring flag from the pair's
    /// value.
    /// </summary>
    public RecurrenceRule(System.Collections.Generic.KeyValuePair<int, bool> d)
        : this(new YearDate(d.Key), d.Value)
    {
    }

    /// <summary>Month (0-11) and day (0-30) of the date, as the editor's combo indexes.</summary>
    public int IO { get { return DayMonth.IO; } }
    public int CH { get { return DayMonth.CH; } }

    public int GetDayValue()
    {
        return DayMonth.DayOfYear();
    }

    public YearDate DayMonth
    {
        get { return _dayMonth; }
        set { _dayMonth = value; }
    }

    public bool IsRecurring
    {
        get { return _recurring; }
        set { _recurring = value; }
    }

    public RecurrenceRule Clone()
    {
        // Passes all four fields, including the optional size and label, to the full constructor.
        return new RecurrenceRule(_size, _value, DayMonth, IsRecurring);
    }

    public string GetLabel()
    {
        return _value ?? string.Empty;
    }
}
