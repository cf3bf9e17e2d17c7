/*
 * Holds a yearly span of days and months with an on/off switch, and tests whether a date falls
 * inside it within that date's own year.
 */
using System;

internal struct RecurringDateRange
{
    private int fromDay;
    private int toDay;
    private int fromMonth;
    private int toMonth;
    private bool hasDate;

    public int GetStartDay()
    {
        return fromDay;
    }

    public void SetStartDay(int day)
    {
        fromDay = day;
    }

    public int GetEndDay()
    {
        return toDay;
    }

    public void SetEndDay(int day)
    {
        toDay = day;
    }

    public int GetStartMonth()
    {
        return fromMonth;
    }

    public void SetStartMonth(int month)
    {
        fromMonth = month;
    }

    public int GetEndMonth()
    {
        return toMonth;
    }

    public void SetEndMonth(int month)
    {
        toMonth = month;
    }

    public bool IsEnabled()
    {
        return hasDate;
    }

    public void SetEnabled(bool enabled)
    {
        hasDate = enabled;
    }

    public bool IsInRange(DateTime d)
    {
        // A disabled range contains no date.
        if (!IsEnabled())
            return false;
        // Both bounds are built in the year of d, so the month and day fields must form a valid
        // date in that year or the DateTime constructor throws.
        DateTime fromDate = new DateTime(d.Year, GetStartMonth(), GetStartDay());
        DateTime toDate = new DateTime(d.Year, GetEndMonth(), GetEndDay());
        // The end bound is compared with the date part of d, so any time on the end day falls
        // inside the range.
        return IsEnabled() && (d.CompareTo(fromDate) >= 0 && d.Date.CompareTo(toDate) <= 0);
    }
}
