/*
 * Holds a single day of calendar year 2016, a leap year of 366 days, built from a day number, a
 * DateTime, or a month and day; the time of day is dropped. Values compare and test equal by date
 * and print as MM/dd.
 */
using System;

internal sealed class Date2016 : IComparable
{
    private DateTime ThisDate;
    // Days 1 through 366
    public Date2016(int fromDayCount, bool isLeapYear)
    {
        // Out-of-range days throw. Day 60 is 1 January plus 59 days, which is 29 February and
        // prints as 02/29.
        if (fromDayCount < 1 || fromDayCount > 366)
        {
            ThisDate = baseYear;
            throw new ArgumentOutOfRangeException();
        }

        ThisDate = baseYear.AddDays(
            (double) (fromDayCount - 1));
    }

    public Date2016(int fromDayCount) : this(fromDayCount, false)
    {
    }

    public Date2016(DateTime bypassDateTime, bool isLeapYear)
    {
        if (bypassDateTime.Date < baseYear ||
            bypassDateTime.Date > endYear)
        {
            throw new ArgumentOutOfRangeException();
        }

        ThisDate = bypassDateTime.Date;
    }

    public Date2016(DateTime bypassDateTime) : this(bypassDateTime, false)
    {
    }

    public Date2016(int month, int day) : this(
        new DateTime(2016, month, day), false)
    {
    }

    /// <summary>
    /// Static fields are set before any constructor runs, so they are ready although they are
    /// declared after the constructors.
    /// </summary>
    private static DateTime baseYear = new DateTime(2016, 1, 1);
    private static DateTime endYear = new DateTime(2016, 12, 31);

    public override string ToString()
    {
        return ThisDate.ToString("MM/dd");
    }

    public int GetDayOfYear()
    {
        // Inverse of the day-number constructor: 29 February minus 1 January is 59 days, plus 1
        // gives 60.
        return (ThisDate - baseYear).Days + 1;
    }

    public override bool Equals(object obj)
    {
        if (obj is Date2016)
        {
            Date2016 prev = obj as Date2016;
            return ThisDate.Equals(prev.ThisDate);
        }

        return false;
    }

    public int CompareTo(object obj)
    {
        // obj must be a Date2016; any other object leaves prev null, and the comparison then
        // throws.
        Date2016 prev = obj as Date2016;
        if (prev.ThisDate < ThisDate)
        {
            return 1;
        }

        if (prev.ThisDate > ThisDate)
        {
            return -1;
        }

        return 0;
    }

    public static bool operator ==(Date2016 defValue1, Date2016 defValue2)
    {
        // Equals is called on the left operand, so that operand must not be null.
        return defValue1.Equals(defValue2);
    }

    public static bool operator !=(Date2016 defValue1, Date2016 defValue2)
    {
        return !defValue1.Equals(defValue2);
    }
}
