/*
 * Represents a day and month with no year by mapping it onto the leap year 2016, so day numbers 1
 * to 366 and 29 February are all valid. Instances come from a day number, a date in 2016, or a
 * month and day. Equality, ordering and DayOfYear all work on the mapped date.
 */
using System;

internal sealed class YearDate : IComparable
{
    private DateTime _currentDate;

    private static DateTime minDateTime = new DateTime(2016, 01, 01);
    private static DateTime maxDateTime = new DateTime(2016, 12, 31);
    public YearDate(int dayOfYear, bool FromDayOfYear)
    {
        // Day numbers outside 1 to 366 throw. For example, 60 maps to 1 January plus 59 days,
        // which is 29 February.
        if (dayOfYear < 1 || dayOfYear > 366)
        {
            _currentDate = minDateTime;
            throw new ArgumentOutOfRangeException();
        }
        _currentDate = minDateTime.AddDays(dayOfYear - 1);
    }
    public YearDate(int dayOfYear)
        : this(dayOfYear, false)
    {
    }
    public YearDate(DateTime dt, bool FromDayOfYear)
    {
        // Only the date part is kept, and it must lie within 2016. Any time of day is dropped.
        if (dt.Date < minDateTime || dt.Date > maxDateTime)
        {
            throw new ArgumentOutOfRangeException();
        }
        _currentDate = dt.Date;
    }

    public YearDate(DateTime dt)
        : this(dt, false)
    {
    }

    /// <summary>
    /// A month or day that does not exist in 2016 makes the DateTime constructor throw.
    /// </summary>
    public YearDate(int month, int day)
        : this(new DateTime(2016, month, day), false)
    {

    }

    /// <summary>Month (0-11) and day (0-30), as the schedule editor's combo indexes.</summary>
    public int IO { get { return _currentDate.Month - 1; } }
    public int CH { get { return _currentDate.Day - 1; } }

    public override string ToString()
    {
        // Formats as two-digit day and month, for example "29.02".
        return _currentDate.ToString("dd.MM");
    }
    public int DayOfYear()
    {
        // Reverses the day-number constructor: 29 February gives 60.
        return (_currentDate - minDateTime).Days + 1;
    }
    public override bool Equals(object dirData)
    {
        if (dirData is YearDate)
        {
            var dData = dirData as YearDate;
            return _currentDate.Equals(dData._currentDate);
        }
        return false;
    }

    /// <summary>
    /// Orders by date, earliest first. The argument must be a non-null YearDate.
    /// </summary>
    public int CompareTo(object dirData)
    {
        var dData = dirData as YearDate;
        if (dData._currentDate < _currentDate)
        {
            return 1;
        }
        if (dData._currentDate > _currentDate)
        {
            return -1;
        }
        return 0;
    }

    public static bool operator ==(YearDate a, YearDate b)
    {
        // Calls Equals on the left operand when it is not null.
        return ReferenceEquals(a, null) ? ReferenceEquals(b, null) : a.Equals(b);
    }

    public static bool operator !=(YearDate a, YearDate b)
    {
        return !(a == b);
    }
}
