using System;

internal struct SeasonalDateRange
{
    private int mStartDay;
    private int mEndDay;
    private int mStartMonth;
    private int mEndMonth;
    private bool mEnabled;

    public int StartDay()
    {
        return mStartDay;
    }

    public void StartDay(int iDay)
    {
        mStartDay = iDay;
    }

    public int EndDay()
    {
        return mEndDay;
    }

    public void EndDay(int iDay)
    {
        mEndDay = iDay;
    }

    public int StartMonth()
    {
        return mStartMonth;
    }

    public void StartMonth(int iMonth)
    {
        mStartMonth = iMonth;
    }

    public int EndMonth()
    {
        return mEndMonth;
    }

    public void EndMonth(int iMonth)
    {
        mEndMonth = iMonth;
    }

    public bool IsEnabled()
    {
        return mEnabled;
    }

    public void IsEnabled(bool iEnabled)
    {
        mEnabled = iEnabled;
    }

    /// <summary>
    /// A disabled range matches no date. Start and end are built in the year of iDate, so a range
    /// with start after end matches no date. On an enabled range an invalid day, such as 29
    /// February in a non-leap year or a zero month, throws ArgumentOutOfRangeException.
    /// </summary>
    public bool Contains(DateTime iDate)
    {
        if (!IsEnabled())
            return false;
        DateTime start = new DateTime(iDate.Year, StartMonth(), StartDay());
        DateTime end = new DateTime(iDate.Year, EndMonth(), EndDay());
        // iDate keeps its time of day, so on the end day only midnight compares less than or equal
        // to end.
        return IsEnabled() && iDate.CompareTo(start) >= 0 && iDate.CompareTo(end) <= 0;
    }
}
