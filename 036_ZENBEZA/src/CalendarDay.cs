/*
 * Represents one day of the leap year 2016, so every month and day pair, including February 29,
 * maps to a day number from 1 to 366. Each constructor stores a midnight date in that year, and
 * DayNumber, equality and ordering all work on that stored date.
 */
using System;

internal sealed class CalendarDay : IComparable
{
    private DateTime _Val;

    private static DateTime _MinValue = new DateTime(2016, 1, 1);
    private static DateTime _MaxValue = new DateTime(2016, 12, 31);

    public CalendarDay(int DayInYear, bool dum)
    {
        if (DayInYear < 1 || DayInYear > 366)
        {
            _Val = _MinValue;
            throw new ArgumentOutOfRangeException();
        }

        // Day 60 becomes January 1 plus 59 days, which is February 29 because 2016 is a leap year.
        this._Val = _MinValue.AddDays((double)(DayInYear - 1));
    }

    public CalendarDay(int DayInYear)
        : this(DayInYear, false)
    {} // delegating constructor

    public CalendarDay(DateTime dt, bool dum)
    {
        // Only the date part is checked and kept, so two DateTimes on the same day give equal
        // CalendarDays.
        if (dt.Date < _MinValue || dt.Date > _MaxValue)
        {
            throw new ArgumentOutOfRangeException();
        }

        this._Val = dt.Date;
    }

    public CalendarDay(DateTime dt)
        : this(dt, false)
    {} // delegating constructor

    public CalendarDay(int month, int day)
        : this(new DateTime(2016, month, day), false)
    {} // delegating constructor

    public override string ToString()
    {
        return _Val.ToString("MM/dd");
    }

    public int DayNumber()
    {
        // Inverse of the day-number constructor: March 1 is 60 days after January 1, plus one, so
        // it gives 61.
        return (this._Val - _MinValue).Days + 1;
    }

    public override bool Equals(object obj)
    {
        if (obj is CalendarDay)
        {
            var day = obj as CalendarDay;
            return this._Val.Equals(day._Val);
        }
        return false;
    }

    #region IComparable Members

    public int CompareTo(object obj)
    {
        // The argument is expected to be a CalendarDay, and later dates sort after earlier ones.
        var day = obj as CalendarDay;

        if (day._Val < this._Val)
        {
            return 1;
        }
        if (day._Val > this._Val)
        {
            return -1;
        }
        return 0;
    }

    #endregion IComparable Members

    public static bool operator ==(CalendarDay a, CalendarDay b)
    {
        return a.Equals(b);
    }

    public static bool operator !=(CalendarDay a, CalendarDay b)
    {
        return !(a.Equals(b));
    }
}
