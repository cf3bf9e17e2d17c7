/*
 * Turns the schedule records of one unit into per-day lists of time entries. BuildSchedule handles
 * a single schedule or, for id 0, merges every schedule of the unit. BuildScheduleForPeriod reads
 * a schedule's date range and walks either the rest of a month or seven consecutive days, calling
 * BuildDayEntries for each day. BuildDayEntries gathers entries from the weekday's time zones,
 * then its time zone groups, then calendar days, where a matching occasion replaces what came
 * before. Each level reads its settings through a fresh PropertyBuilder, and all queries share the
 * one command passed in.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Data;
using ZalvaRel;
using ZalvaRel.Configuration;
using ZalvaRel.Extensions;
using UdPluginApi.Utilities;
using EvteTix.Config;
using EvteTix.ConfigurationControl.Helpers;
using EvteTix.Utilities;

internal sealed class ScheduleBuilder
{
    private readonly IUdFailureLog failureLog;
    /// <summary>
    /// One command, shared by every query here and by each PropertyBuilder created below.
    /// </summary>
    private IDbCommand dbCommand;
    private TypeMaker typeMaker;
    private int panelUnitID;


    private XmlPropertyParser propertyParser;
    private TypeEditorClass typeEditorClass;

    public ScheduleBuilder(IUdFailureLog failureLog, IDbCommand dbCommand, TypeMaker typeMaker, int panelUnitID, XmlPropertyParser propertyParser, TypeEditorClass typeEditorClass)
    {
        this.failureLog = failureLog;
        this.dbCommand = dbCommand;
        this.typeMaker = typeMaker;
        this.panelUnitID = panelUnitID;
        
        this.propertyParser = propertyParser;
        this.typeEditorClass = typeEditorClass;
    }

    /// <summary>
    /// Returns the unit's schedules in ID order, preceded by a default entry with id 0, the id that
    /// BuildSchedule treats as all schedules.
    /// </summary>
    public List<ItemData> LoadItemList()
    {
        var scheduleIds = new List<ItemData>();

        string selectQuery =
            /*0               1  */
            "SELECT NAME, ID FROM SCHEDULE "
        + "WHERE BRALENIXUNIT = {0} ORDER BY ID ASC";

        selectQuery = string.Format(selectQuery, this.panelUnitID);

        var data = DBMgr.GetArray(this.dbCommand, selectQuery);

        //Add Default Scheduler
        var defaultSchedulerItem = new ItemData(CultureResources.GetString("schedulerFacilitySchedulerNo"), 0, false);
        scheduleIds.Add(defaultSchedulerItem);

        for (var i = 0; i < data.Count; i++)
        {
            // Column 0 is the name and column 1 the id, matching the SELECT order.
            var itemData = new ItemData((string)data[i][0], (int)data[i][1], false);
            scheduleIds.Add(itemData);
        }
        return scheduleIds;
    }

    /// <summary>
    /// Maps DayOfWeek, which counts Sunday as 0, to a Monday-first index: Monday 1 gives 0 and
    /// Saturday 6 gives 5, while Sunday would give -1 and is set to 6.
    /// </summary>
    private int GetOffsetDay(DateTime dateInMonth)
    {
        int offsetDay = (int)dateInMonth.DayOfWeek - 1;

        if ((int)dateInMonth.DayOfWeek == 0)
            offsetDay = 6;

        return offsetDay;
    }


    /// <summary>
    /// Id 0 merges all schedules of the unit. For each day key, the first schedule's list is kept
    /// unless it is empty, in which case the next schedule's entries are added to it. If schedule A
    /// has nothing on day 3 and B has two entries there, day 3 ends with B's two, and a third
    /// schedule's entries for day 3 are then ignored.
    /// </summary>
    public Dictionary<int, List<DayTimeEntry>> BuildSchedule(DateTime dateInMonth, int scheduleId, ScheduleMode type)
    {
        if (scheduleId == 0)
        {
            var wScheduleProp = new Dictionary<int, List<DayTimeEntry>>();

            string selectQuery =
                    /*0 */
                    "SELECT Id FROM SCHEDULE WHERE BRALENIXUNIT = {0}";

            selectQuery = string.Format(selectQuery, this.panelUnitID);

            var data = DBMgr.GetArray(this.dbCommand, selectQuery);

            for (var i = 0; i < data.Count; i++)
            {

                foreach (var pair in BuildScheduleForPeriod(dateInMonth, (int)data[i][0], type))
                {
                    if (wScheduleProp.ContainsKey(pair.Key))
                    {
                        if (wScheduleProp[pair.Key].Count <= 0)
                        {
                            wScheduleProp[pair.Key].AddRange(pair.Value);
                        }
                    }
                    else
                    {
                        wScheduleProp.Add(pair.Key, pair.Value);
                    }
                }
            }
            return wScheduleProp;
        }

        return BuildScheduleForPeriod(dateInMonth, scheduleId, type);

    }


    /// <summary>
    /// Reads the schedule's property row and date range once, then builds one entry list per day.
    /// The keys are days of the month in Monthly mode and Monday-first weekday indexes otherwise.
    /// </summary>
    public Dictionary<int, List<DayTimeEntry>> BuildScheduleForPeriod(DateTime dateInMonth, int scheduleId, ScheduleMode type)
    {
        string selectQuery =
                    "SELECT ELEMENTGROUPS, MONTH, YEAR, ACCESSTIMEZONE, EXITTIMEZONE, DOORCTRL, MONDAY, TUESDAY, WEDNESDAY, "
                    +"THURSDAY, FRIDAY, SATURDAY, SUNDAY, NIGHTTIMEZONE, BLOCKONOFF FROM SCHEDULEPROP WHERE SCHEDULE = {0} AND BRALENIXUNIT = {1}";

        selectQuery = string.Format(selectQuery, scheduleId, this.panelUnitID);

        // Only the first row is read below, so at least one matching row must exist or the
        // indexing throws.
        List<object[]> data = DBMgr.GetArray(this.dbCommand, selectQuery);

        // Loads the schedule's properties, including the weekday lists, for the id in column 0;
        // BuildDayEntries reads them from this builder for every day.
        var propertyBuilder = new PropertyBuilder(this.failureLog, this.propertyParser, this.typeMaker, this.dbCommand, this.panelUnitID, CultureResources.GetString, this.typeEditorClass, DeviceDataAccess.DeleteTreeDevice);

        propertyBuilder.PropertyCreator(ATSDevices.ScheduleData.ToString());

        propertyBuilder.FillPropertiesWithData("ELEMENTGROUPS", (int)data[0][0]);

        var dateRange = new RecurringDateRange();
        // Columns 1 to 5 of the first row give the start day, end day, start month and end month,
        // and the enabled flag when the fifth is above 0.
        dateRange.SetStartDay((int)data[0][1]);
        dateRange.SetEndDay((int)data[0][2]);
        dateRange.SetStartMonth((int)data[0][3]);
        dateRange.SetEndMonth((int)data[0][4]);
        dateRange.SetEnabled((int)data[0][5] > 0);


        var wScheduleProp = new Dictionary<int, List<DayTimeEntry>>();

        if (type == ScheduleMode.Monthly)
        {
            // The loop's day keeps the starting month while the date advances until its month
            // differs, so the loop covers the start date to month end. Starting on 1 April yields
            // keys 1 to 30; starting on 29 February 2024 yields only key 29.
            for (int day = dateInMonth.Month; day == dateInMonth.Month; dateInMonth = dateInMonth.AddDays(1))
            {
                List<DayTimeEntry> wSheduleItems = this.BuildDayEntries(scheduleId, dateInMonth, propertyBuilder, dateRange);
                wScheduleProp.Add(dateInMonth.Day, wSheduleItems);
            }
        }
        else
        {
            // DayOfWeek has seven names, giving seven consecutive days that hit each weekday once,
            // so the Monday-first keys 0 to 6 never repeat in Add.
            int count = Enum.GetNames(typeof(DayOfWeek)).Length;

            for (int day = 0; day < count; day++)
            {
                List<DayTimeEntry> wSheduleItems = this.BuildDayEntries(scheduleId, dateInMonth, propertyBuilder, dateRange);
                wScheduleProp.Add(this.GetOffsetDay(dateInMonth), wSheduleItems);
                dateInMonth = dateInMonth.AddDays(1);
            }
        }

        return wScheduleProp;
    }

    private List<DayTimeEntry> BuildDayEntries(int scheduleId, DateTime date, PropertyBuilder propertyBuilder, RecurringDateRange dateRange)
    {
        // Drops the time of day so range checks compare whole dates.
        var wDate = new DateTime(date.Year, date.Month, date.Day, 0, 0, 0);

        var resultList = new List<DayTimeEntry>();

        // A date outside the schedule's range gets an empty list.
        if (!dateRange.IsInRange(wDate))
            return resultList;

        PropertySpec propertySpec = null;

        var propertyName = string.Empty;
        var propertyDescription = string.Empty;

        // Picks the weekday's property name for its single time zones and a looked-up name for its
        // time zone group list.
        switch (wDate.DayOfWeek)
        {
            case DayOfWeek.Monday:
                propertyName = "MONDAY";
                propertyDescription = StringLookup.Lookup(653531891);
                break;
            case DayOfWeek.Tuesday:
                propertyName = "TUESDAY";
                propertyDescription = StringLookup.Lookup(653531432);
                break;
            case DayOfWeek.Wednesday:
                propertyName = "WEDNESDAY";
                propertyDescription = StringLookup.Lookup(653531397);
                break;
            case DayOfWeek.Thursday:
                propertyName = "THURSDAY";
                propertyDescription = StringLookup.Lookup(653531491);
                break;
            case DayOfWeek.Friday:
                propertyName = "FRIDAY";
                propertyDescription = StringLookup.Lookup(653531481);
                break;
            case DayOfWeek.Saturday:
                propertyName = "SATURDAY";
                propertyDescription = StringLookup.Lookup(653531575);
                break;
            case DayOfWeek.Sunday:
                propertyName = "SUNDAY";
                propertyDescription = StringLookup.Lookup(653531629);
                break;
        }

        // Day Code Special scheduling
        propertyBuilder.GetPropertySpec(propertyName, out propertySpec);
        var wParentList = propertySpec.Value as DeviceDataCollection;

        // Time zones whose CHECKALLPARENTS is 0 come back as null and are left out.
        foreach (UIDeviceData item in wParentList)
        {
            var listItem = this.GetDayEntry(item);

            if (listItem != null)
            {
                listItem.SetDay(wDate.DayOfWeek);
                resultList.Add(listItem);
            }
        }

        //Day Code Time Zone scheduling
        propertyBuilder.GetPropertySpec(propertyDescription, out propertySpec);
        wParentList = propertySpec.Value as DeviceDataCollection;

        foreach (UIDeviceData item in wParentList)
        {
            var listItems = this.GetGroupEntries(item);

            // A group whose CHECKALLPARENTS is 0 returns null and ends this loop, so groups after
            // it are not read.
            if (listItems == null)
                break;

            foreach (var listItem in listItems)
            {
                if (listItem == null) continue;
                listItem.SetDay(wDate.DayOfWeek);
            }

            resultList.AddRange(listItems);
        }

        /* Calendar Time Zones and Occasions */
        propertyBuilder.GetPropertySpec(StringLookup.Lookup(653531642), out propertySpec);
        wParentList = propertySpec.Value as DeviceDataCollection;

        // Calendar days are checked from last to first, and the first that applies to the date
        // ends the loop. An empty array, from a day whose CHECKALLPARENTS is 0, stops the loop
        // without adding anything. An occasion clears the weekday entries first, so on such a date
        // only its own entries remain.
        for (var i = wParentList.Count - 1; i >= 0; i--)
        {
            bool isOccasion;
            var resultArray = this.GetCalendarEntries(wParentList[i], wDate, out isOccasion);

            if (resultArray != null)
            {
                if (resultArray.Length == 0)
                    break;

                foreach (var listItem in resultArray)
                {
                    if (listItem != null)
                        listItem.SetDay(wDate.DayOfWeek);
                }

                if (isOccasion)
                {
                    resultList.Clear();
                }

                resultList.AddRange(resultArray);
                break;
            }

        }

        return resultList;
    }

    /// <summary>
    /// Builds the date, lowering the day until it fits the month: (2023, 2, 31) fails at 31, 30 and
    /// 29 and returns 28 February 2023. Returns null once the day falls to 0, which also happens
    /// for a month outside 1 to 12 or a starting day of 0 or less.
    /// </summary>
    private DateTime? GetMonthAndDayInMonth(int year, int month, int day)
    {
        DateTime? resultDate;

        while (true)
        {
            try
            {
                resultDate = new DateTime(year, month, day);
            }
            catch (ArgumentOutOfRangeException)
            {
                day--;

                if (day <= 0)
                {
                    resultDate = null;
                    break;
                }

                continue;
            }
            break;
        }

        return resultDate;
    }

    /// <summary>
    /// Returns null when the calendar day does not apply to the date, and an empty array when its
    /// CHECKALLPARENTS is 0. Otherwise it returns its time zone and group entries tagged with its
    /// name, and sets isOccasion from CALENDARDAYEXCEPTIONFLAG.
    /// </summary>
    private DayTimeEntry[] GetCalendarEntries(UIDeviceData itemData, DateTime wDate, out bool isOccasion)
    {
        isOccasion = false;

        var resultList = new List<DayTimeEntry>();

        var wPropertyBuilder =
            new PropertyBuilder(this.failureLog, this.propertyParser, this.typeMaker, this.dbCommand, this.panelUnitID, CultureResources.GetString, this.typeEditorClass, DeviceDataAccess.DeleteTreeDevice);

        wPropertyBuilder.PropertyCreator(ATSDevices.ScheduleCalendarDay.ToString());
        wPropertyBuilder.FillPropertiesWithData("SCHEDULECALENDARDAY", itemData.Id);

        PropertySpec propertySpec = null;

        var wSQLQuery =
        @"SELECT DAYFROM, MONTHFROM, YEARFROM, MONTHTO, YEARTO, SCHEDULEENABLE, MONDAY, TUESDAY, WEDNESDAY, "
        + @"THURSDAY, FRIDAY, SATURDAY, SUNDAY, DAYTO FROM SCHEDULECALENDARDAY WHERE Id = {0}";

        wSQLQuery = string.Format(wSQLQuery, itemData.Id);

        var wData = DBMgr.GetArray(this.dbCommand, wSQLQuery);

        // Start and end are taken in the year of the date being built, from DAYFROM with MONTHFROM
        // and DAYTO with MONTHTO, each clamped to the month's length.
        DateTime? wStartDate = this.GetMonthAndDayInMonth(wDate.Year, (int)wData[0][1], (int)wData[0][0]);
        DateTime? wEndDate = this.GetMonthAndDayInMonth(wDate.Year, (int)wData[0][3], (int)wData[0][13]);

        // The array is indexed by DayOfWeek, where 0 is Sunday. Slot 0 is filled from
        // SUNDAY and slots 1 to 6 from MONDAY to SATURDAY.
        var wScheduleApplyDays = new bool[7];
        wScheduleApplyDays[0] = (bool)wData[0][12];
        wScheduleApplyDays[1] = (bool)wData[0][6];
        wScheduleApplyDays[2] = (bool)wData[0][7];
        wScheduleApplyDays[3] = (bool)wData[0][8];
        wScheduleApplyDays[4] = (bool)wData[0][9];
        wScheduleApplyDays[5] = (bool)wData[0][10];
        wScheduleApplyDays[6] = (bool)wData[0][11];

        // Both ends are inclusive since all dates are at midnight, and the date's year must equal
        // YEARTO. With 10 to 20 March, YEARTO 2024 and only Monday ticked, 11 March 2024, a
        // Monday, passes; 21 March 2024 is past the end, so the calendar day is skipped.
        if ((wStartDate.HasValue && wDate < wStartDate.Value)
            || (wEndDate.HasValue && wDate > wEndDate.Value)
            || wDate.Year != (int)wData[0][4]
            || !wScheduleApplyDays[(int)wDate.DayOfWeek])
        {
            return null;
        }

        wPropertyBuilder.GetPropertySpec("CHECKALLPARENTS", out propertySpec);
        var selectAllCalendarDayItems = (int)propertySpec.Value;

        if (selectAllCalendarDayItems == 0)
        {
            return resultList.ToArray();
        }

        wPropertyBuilder.GetPropertySpec("TIMEZONES", out propertySpec);
        var wParentList = propertySpec.Value as DeviceDataCollection;

        foreach (UIDeviceData wItemData in wParentList)
        {
            var listItem = this.GetDayEntry(wItemData);

            if (listItem != null)
            {
                listItem.SetHasComment(true);
                listItem.SetComment(itemData.Name);
                resultList.Add(listItem);
            }
        }

        wPropertyBuilder.GetPropertySpec("TIMEZONEGROUPS", out propertySpec);

        wParentList = propertySpec.Value as DeviceDataCollection;

        foreach (UIDeviceData wItemData in wParentList)
        {
            var listItems = this.GetGroupEntries(wItemData);

            if (listItems == null)
            {
                break;
            }

            foreach (var listItem in listItems)
            {

                if (listItem == null)
                    continue;

                // Group entries get the calendar day's name as comment and the group's name as
                // reason, the same reason GetGroupEntries already set.
                listItem.SetHasComment(true);
                listItem.SetComment(itemData.Name);
                listItem.SetHasReason(true);
                listItem.SetReason(wItemData.Name);
                resultList.Add(listItem);
            }

        }

        wPropertyBuilder.GetPropertySpec("CALENDARDAYEXCEPTIONFLAG", out propertySpec);

        // Only the value 1 marks an occasion, which makes BuildDayEntries drop that day's weekday
        // entries.
        if ((int)propertySpec.Value == 1)
        {
            isOccasion = true;
        }

        return resultList.ToArray();
    }

    /// <summary>
    /// Reads one time zone's properties and returns null when CHECKALLPARENTS is 0. Otherwise it
    /// returns an entry whose minutes come from READTYPE, whose label comes from NAME when present
    /// and whose title is the time zone's name.
    /// </summary>
    private DayTimeEntry GetDayEntry(UIDeviceData wItemData)
    {
        var wPropertyBuilder =
            new PropertyBuilder(this.failureLog , this.propertyParser, this.typeMaker, this.dbCommand, this.panelUnitID, CultureResources.GetString, this.typeEditorClass, DeviceDataAccess.DeleteTreeDevice);

        wPropertyBuilder.PropertyCreator(ATSDevices.ScheduleDayCode.ToString());

        wPropertyBuilder.FillPropertiesWithData("TIMEZONE", wItemData.Id);

        PropertySpec propertySpec = null;

        wPropertyBuilder.GetPropertySpec("CHECKALLPARENTS", out propertySpec);
        var wCheckAllParents = (int)propertySpec.Value;

        if (wCheckAllParents == 0)
        {
            return null;
        }

        // Set read type
        wPropertyBuilder.GetPropertySpec("READTYPE", out propertySpec);

        var wEntry = new DayTimeEntry();
        wEntry.SetMinutes((int)propertySpec.Value);

        // Set Name
        wPropertyBuilder.GetPropertySpec("NAME", out propertySpec);

        if (propertySpec.Value != null)
            wEntry.SetLabel(propertySpec.Value.ToString());

        wEntry.SetTitle(wItemData.Name);

        return wEntry;
    }

    /// <summary>
    /// Returns null when the group's CHECKALLPARENTS is 0. Otherwise it returns one entry for each
    /// of the group's time zones that GetDayEntry does not reject, each with the group's name as
    /// reason, or an empty array if there are none.
    /// </summary>
    private DayTimeEntry[] GetGroupEntries(UIDeviceData itemData)
    {
        var resultList = new List<DayTimeEntry>();

        var wPropertyBuilder =
            new PropertyBuilder(this.failureLog , this.propertyParser, this.typeMaker, this.dbCommand, this.panelUnitID, CultureResources.GetString, this.typeEditorClass, DeviceDataAccess.DeleteTreeDevice);

        wPropertyBuilder.PropertyCreator(ATSDevices.ScheduleDayCodeTimeZone.ToString());

        wPropertyBuilder.FillPropertiesWithData("TIMEZONEGROUP", itemData.Id);

        PropertySpec propertySpec = null;

        /*Check All Parents (TimeZone)*/
        wPropertyBuilder.GetPropertySpec("CHECKALLPARENTS", out propertySpec);
        var wCheckAllParents = (int)propertySpec.Value;

        if (wCheckAllParents == 0)
        {
            return null;
        }

        wPropertyBuilder.GetPropertySpec("TIMEZONES", out propertySpec);

        var wParentList = propertySpec.Value as DeviceDataCollection;

        foreach (UIDeviceData item in wParentList)
        {
            var listItem = this.GetDayEntry(item);

            if (listItem == null) continue;
            listItem.SetReason(itemData.Name);
            listItem.SetHasReason(true);
            resultList.Add(listItem);
        }

        return resultList.ToArray();

    }


}
