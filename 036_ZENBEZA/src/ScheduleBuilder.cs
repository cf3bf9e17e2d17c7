/*
 * Builds schedule views for one group from the database. One view is a pick list of the group's
 * schedules; the other, for each schedule, maps a day key to the ScheduleItems active that day.
 * GetScheduleForMode reads the schedule's period row into a seasonal date range. It then calls
 * GetItemsForDay for each day of a calendar month, keyed by day of month, or for seven consecutive
 * days, keyed Monday=0 to Sunday=6. GetItemsForDay collects day group items, night output-group
 * items and at most one exact time interval, each loaded through a fresh PropertyBuilder for that
 * device. Schedule id 0 merges every schedule of the group.
 */
using System.Collections.Generic;
using System.Data;
using ZENBEZA.Config;
using ZENBEZA.Utilities;
using ZalvaRel.Configuration;
using UdPluginApi.Utilities;

internal sealed class ScheduleBuilder
{
    private readonly IUdFailureLog failureLog;
    private IDbCommand command;
    private TypeMaker typeMaker;
    /// <summary>
    /// The group id is formatted into every query and passed to every PropertyBuilder, so only this
    /// group's rows are read.
    /// </summary>
    private int groupId;
    private XmlPropertyParser parser;
    private TypeEditorClass typeEditor;

    public ScheduleBuilder(IUdFailureLog logger, IDbCommand cmd, TypeMaker typeMaker, int groupId,
               XmlPropertyParser parser, TypeEditorClass editor)
    {
        this.failureLog = logger;
        this.command = cmd;
        this.typeMaker = typeMaker;
        this.groupId = groupId;
        this.parser = parser;
        this.typeEditor = editor;
    }

    public List<ItemData> GetItems()
    {
        int i;
        List<ItemData> lstItems = new List<ItemData>();
        string strQuery;
        List<object[]> res = null;

        strQuery = string.Format("select SCHEDULE_NAME, ID " +
                                "from SCHEDULE " +
                                "where GROUP_ID = {0}" +
                                " order by SCHEDULE_NAME", groupId);

        res = DBMgr.GetArray(command, strQuery);

        // The entry with id 0 always comes first. GetDailySchedule treats id 0 as all of the
        // group's schedules merged.
        ItemData objNoSchedule = new ItemData(CultureResources.GetString("NO_SCHEDULE"), 0, false);
        lstItems.Add(objNoSchedule);
        for (i = 0; i < res.Count; i++)
        {
            ItemData td = new ItemData((string)res[i][0], (int)res[i][1], false);
            lstItems.Add(td);
        }
        return lstItems;
    }

    private int GetDayIndex(System.DateTime dt)
    {
        // Converts to a Monday-first index: Monday (1) becomes 0 and Saturday (6) becomes 5, while
        // Sunday (0) would give -1 and is mapped to 6.
        int iIndex = (int)dt.DayOfWeek - 1;
        if ((int)dt.DayOfWeek == 0)
        {
            iIndex = 6;
        }
        return iIndex;
    }

    public System.Collections.Generic.Dictionary<int, System.Collections.Generic.List<ScheduleItem>> GetDailySchedule(System.DateTime dt, int schdId, ScheduleContext type)
    {
        // Id 0 loops over every schedule of the group in name order and merges their day maps.
        if (schdId == 0)
        {
            System.Collections.Generic.Dictionary<int, System.Collections.Generic.List<ScheduleItem>> tmept = new Dictionary<int, List<ScheduleItem>>();
            string strQuery = string.Format("select SCHEDULE_NAME, ID " +
                                             "from SCHEDULE " +
                                             "where GROUP_ID = {0}" +
                                             " order by SCHEDULE_NAME", groupId);
            var schsListId = DBMgr.GetArray(command, strQuery);
            for (int ind = 0; ind < schsListId.Count; ind++)
            {
                var tmpL = GetScheduleForMode(dt, (int)schsListId[ind][1], type);
                foreach (KeyValuePair<int, List<ScheduleItem>> item in tmpL)
                {
                    // A key keeps the first non-empty list it gets. For example, if schedule A
                    // leaves day 3 empty and B gives two items, day 3 takes B's items, and a later
                    // schedule C adds nothing to day 3.
                    if (tmept.ContainsKey(item.Key))
                    {
                        if (tmept[item.Key].Count <= 0)
                        {
                            tmept[item.Key].AddRange(item.Value);
                        }
                    }
                    else
                    {
                        tmept.Add(item.Key, item.Value);
                    }
                }
            }
            return tmept;
        }
        else
        {
            return GetScheduleForMode(dt, schdId, type);
        }
    }

    public Dictionary<int, List<ScheduleItem>> GetScheduleForMode(System.DateTime dt, int schdId, ScheduleContext mode)
    {
        List<object[]> res;
        string strQuery = string.Format("select t.SCHD_ID, t.start_Date, t.end_Date,  t.start_time, t.end_time, t.running "
                                        + "from sched_period t "
                                        + "where SCHD_ID = {0} and GROUP_ID = {1}", schdId, groupId);
        // At least one period row is required, because res[0] is read without a count check.
        res = DBMgr.GetArray(command, strQuery);

        PropertyBuilder pB = new PropertyBuilder(this.failureLog, this.parser, typeMaker, command, groupId, CultureResources.GetString,
                                        typeEditor, new AfterDBDataChanged(DeviceSqlHelper.DeleteDeviceEntries));

        pB.PropertyCreator(ZENBEZADevices.ZENBEZASchedule.ToString());
        // The builder loaded here with the schedule's properties is shared by every day below.
        // Columns 1 to 5 of the period row set the range, and running > 0 sets its enabled flag.
        pB.FillPropertiesWithData("SCHEDULE_NAME", (int)res[0][0]);
        SeasonalDateRange dateRange = new SeasonalDateRange();
        dateRange.StartDay((int)res[0][1]);
        dateRange.EndDay((int)res[0][2]);
        dateRange.StartMonth((int)res[0][3]);
        dateRange.EndMonth((int)res[0][4]);
        dateRange.IsEnabled((int)res[0][5] > 0);

        Dictionary<int, List<ScheduleItem>> lResult = new Dictionary<int, List<ScheduleItem>>();
        int i, iMaxCounter;
        if (mode == ScheduleContext.eCalendar)
        {
            // The loop runs while dt stays in its starting month. Starting on the 1st covers the
            // whole month; starting on 15 February of a non-leap year gives keys 15 to 28.
            for (i = dt.Month; i == dt.Month; dt = dt.AddDays(1))
            {
                var tmpL = GetItemsForDay(schdId, dt, pB, dateRange);
                lResult.Add(dt.Day, tmpL);
            }
        }
        else
        {
            // DayOfWeek has seven names, so seven consecutive days are built. Starting on a
            // Wednesday gives keys 2, 3, 4, 5, 6, 0, 1.
            iMaxCounter = System.Enum.GetNames(typeof(System.DayOfWeek)).Length;
            for (i = 0; i < iMaxCounter; i++)
            {
                var tmpL = GetItemsForDay(schdId, dt, pB, dateRange);
                lResult.Add(GetDayIndex(dt), tmpL);
                dt = dt.AddDays(1);
            }
        }
        return lResult;
    }

    private List<ScheduleItem> GetItemsForDay(int schdId, System.DateTime dt, PropertyBuilder pB, SeasonalDateRange dateRange)
    {
        // The time of day is dropped so the date-range and interval comparisons work at midnight.
        dt = new System.DateTime(dt.Year, dt.Month, dt.Day, 0, 0, 0);
        List<ScheduleItem> sListOfItems = new List<ScheduleItem>();
        // A date outside the seasonal range gets an empty list, and no day, night or interval
        // lookups are made.
        if (!dateRange.Contains(dt))
        {
            return sListOfItems;
        }

        string day = string.Empty;
        string nightDay = string.Empty;
        PropertySpec prsp = null;
        DeviceDataCollection oDDC;
        switch (dt.DayOfWeek)
        {
            case System.DayOfWeek.Monday:
                {
                    day = "MondayDay";
                    nightDay = "MondayNight";
                    break;
                }
            case System.DayOfWeek.Tuesday:
                {
                    day = "TuesdayDay";
                    nightDay = "TuesdayNight";
                    break;
                }
            case System.DayOfWeek.Wednesday:
                {
                    day = "WednesdayDay";
                    nightDay = "WednesdayNight";
                    break;
                }
            case System.DayOfWeek.Thursday:
                {
                    day = "ThursdayDay";
                    nightDay = "ThursdayNight";
                    break;
                }
            case System.DayOfWeek.Friday:
                {
                    day = "FridayDay";
                    nightDay = "FridayNight";
                    break;
                }
            case System.DayOfWeek.Saturday:
                {
                    day = "SaturdayDay";
                    nightDay = "SaturdayNight";
                    break;
                }
            case System.DayOfWeek.Sunday:
                {
                    day = "SundayDay";
                    nightDay = "SundayNight";
                    break;
                }
        }
        // The day property holds groups. GetGroupItem returns null for a switched-off group, and
        // those entries are skipped.
        pB.GetPropertySpec(day, out prsp);
        oDDC = prsp.Value as DeviceDataCollection;
        foreach (UIDeviceData reader in oDDC)
        {
            ScheduleItem devsch = GetGroupItem(reader);
            if (devsch != null)
            {
                devsch.SetDay(dt.DayOfWeek);
                sListOfItems.Add(devsch);
            }

        }

        pB.GetPropertySpec(nightDay, out prsp);
        oDDC = prsp.Value as DeviceDataCollection;
        foreach (UIDeviceData reader in oDDC)
        {
            ScheduleItem[] readers = GetGroupOutItems(reader);

            // A switched-off output group is skipped; the remaining night entries are still
            // scanned.
            if (readers == null)
                continue;
            foreach (ScheduleItem reader1 in readers)
            {
                if (reader1 != null)
                {
                    reader1.SetDay(dt.DayOfWeek);
                }
            }
            sListOfItems.AddRange(readers);


        }
        pB.GetPropertySpec("EXACT_TIME_INTERVAL", out prsp);
        oDDC = prsp.Value as DeviceDataCollection;
        // Intervals are scanned from last to first, and the first one that applies to this date
        // ends the scan. A null result means the interval does not cover the date. An empty array
        // means it is switched off and stops the scan without adding anything. When ExcludeTime is
        // set, the day and night items are cleared so the interval's items replace them.
        for (int counter = oDDC.Count - 1; counter >= 0; counter--)
        {
            bool dayInper;
            ScheduleItem[] etdevsch = GetExactIntervalItems(oDDC[counter], dt, out dayInper);
            if (etdevsch != null)
            {
                if (etdevsch.Length == 0)
                    break;

                foreach (ScheduleItem devsch in etdevsch)
                {
                    if (devsch != null)
                    {
                        devsch.SetDay(dt.DayOfWeek);
                    }
                }
                if (dayInper)
                    sListOfItems.Clear();
                sListOfItems.AddRange(etdevsch);
                break;
            }

        }
        return sListOfItems;
    }
    /// <summary>
    /// Steps the day down until the date is valid. For year 2023, month 2 and day 31, it tries 31,
    /// 30 and 29, then returns 28 February. If the day reaches 0, as it does for month 13, the
    /// result is null.
    /// </summary>
    private System.DateTime? GetValidDate(int year, int month, int otherDay)
    {
        System.DateTime? dt3;
        while (true)
        {
            try
            {
                dt3 = new System.DateTime(year, month, otherDay);
            }
            catch (System.ArgumentOutOfRangeException)
            {
                otherDay--;
                if (otherDay <= 0)
                {
                    dt3 = null;
                    break;
                }
                continue;
            }
            break;
        }
        return dt3;
    }
    private ScheduleItem[] GetExactIntervalItems(UIDeviceData edevsch, System.DateTime dt, out bool dayInper)
    {
        dayInper = false;
        string query;
        List<object[]> interval_result;
        List<ScheduleItem> dspList = new List<ScheduleItem>();
        PropertyBuilder pB = new PropertyBuilder(this.failureLog, this.parser, typeMaker, command, groupId, CultureResources.GetString,
                            typeEditor, new AfterDBDataChanged(DeviceSqlHelper.DeleteDeviceEntries));

        pB.PropertyCreator(ZENBEZADevices.ZENBEZAExactTimeinterval.ToString());

        pB.FillPropertiesWithData("ZENBEZA_ET_INTERVAL_NAME", edevsch.Id);

        PropertySpec prsp2 = null;

        query = string.Format("select s_day,  s_month,  e_day,  e_month, s_year,  "
       + "mon, tue, wen, thu, fri, sat, sun "
       + "from exact_time_interval "
       + "where id= '{0}'", edevsch.Id);
        // Only the first row for the interval id is read. Its first five columns are start day,
        // start month, end day, end month and year, followed by seven weekday flags from Monday to
        // Sunday.
        interval_result = DBMgr.GetArray(command, query);

        // Both ends use the year of dt, not the stored year. The stored year is checked separately
        // below.
        System.DateTime? intStartTime = GetValidDate(dt.Year, (int)interval_result[0][1], (int)interval_result[0][0]);
        System.DateTime? intEndTime = GetValidDate(dt.Year, (int)interval_result[0][3], (int)interval_result[0][2]);

        bool[] dayIndex = new bool[7];
        // dayIndex is filled Monday first and indexed below by the same Monday-first day index.
        dayIndex[0] = (bool)interval_result[0][5];
        dayIndex[1] = (bool)interval_result[0][6];
        dayIndex[2] = (bool)interval_result[0][7];
        dayIndex[3] = (bool)interval_result[0][8];
        dayIndex[4] = (bool)interval_result[0][9];
        dayIndex[5] = (bool)interval_result[0][10];
        dayIndex[6] = (bool)interval_result[0][11];
        // A null start or end compares as false, so that bound never excludes a date. For example,
        // an interval from 10 to 20 March with year 2024 accepts Friday 15 March 2024 only if its
        // Friday flag is set.
        if (dt < intStartTime || dt > intEndTime || dt.Year != (int)interval_result[0][4] || !(dayIndex[GetDayIndex(dt)]))
        {
            return null;
        }

        pB.GetPropertySpec("SwitchHandling", out prsp2);
        // An interval that is switched off gives an empty array, which GetItemsForDay treats as
        // the end of its scan.
        if ((int)prsp2.Value == 0)
            return dspList.ToArray();

        ScheduleItem devsch;

        pB.GetPropertySpec("NewSchParamspl", out prsp2);
        // Group items from the interval are flagged as alerts and carry the interval's name as
        // alert text.
        foreach (UIDeviceData reader in prsp2.Value as DeviceDataCollection)
        {
            devsch = GetGroupItem(reader);
            if (devsch != null)
            {
                devsch.SetHasAlert(true);
                devsch.SetAlertText(edevsch.Name);
                dspList.Add(devsch);
            }
        }

        pB.GetPropertySpec("Devices", out prsp2);
        // Output-group items also get the alert flag, and the output group's name is set as their
        // extra text.
        foreach (UIDeviceData reader in prsp2.Value as DeviceDataCollection)
        {
            ScheduleItem[] readers = GetGroupOutItems(reader);
            if (readers == null)
                continue;
            foreach (ScheduleItem reader1 in readers)
            {
                if (reader1 != null)
                {
                    reader1.SetHasAlert(true);
                    reader1.SetAlertText(edevsch.Name);
                    reader1.SetIsExtra(true);
                    reader1.SetExtra(reader.Name);
                    dspList.Add(reader1);
                }
            }
        }

        pB.GetPropertySpec("ExcludeTime", out prsp2);

        // ExcludeTime 1 tells the caller to discard that day's regular items in favour of this
        // interval's items.
        if ((int)prsp2.Value == 1)
            dayInper = true;

        return dspList.ToArray();
    }
    private ScheduleItem GetGroupItem(UIDeviceData schData)
    {
        PropertyBuilder pB = new PropertyBuilder(this.failureLog, this.parser, typeMaker, command, groupId, CultureResources.GetString,
                            typeEditor, new AfterDBDataChanged(DeviceSqlHelper.DeleteDeviceEntries));

        pB.PropertyCreator(ZENBEZADevices.ZENBEZAGroups.ToString());
        pB.FillPropertiesWithData("GROUPS_NAME", schData.Id);

        PropertySpec prSpec = null;
        pB.GetPropertySpec("SwitchHandling", out prSpec);
        // A switched-off group gives null, and every caller skips null items.
        if ((int)prSpec.Value == 0)
        {
            return null;
        }

        pB.GetPropertySpec("SchMode", out prSpec);
        ScheduleItem schElement = new ScheduleItem();
        // The SchMode property value is stored as the item's minutes. The offset becomes a note
        // only when it is present.
        schElement.SetMinutes((int)prSpec.Value);
        pB.GetPropertySpec("offset", out prSpec);
        if (prSpec.Value != null)
        {
            schElement.SetNote(prSpec.Value.ToString());
        }

        schElement.SetTitle(schData.Name);
        return schElement;

    }
    private ScheduleItem[] GetGroupOutItems(UIDeviceData schData)
    {
        PropertyBuilder pB = new PropertyBuilder(this.failureLog, this.parser, typeMaker, command, groupId, CultureResources.GetString,
                                typeEditor, new AfterDBDataChanged(DeviceSqlHelper.DeleteDeviceEntries));

        pB.PropertyCreator(ZENBEZADevices.ZENBEZAGroupsOut.ToString());
        pB.FillPropertiesWithData("GROUPS_OUT_NAME", schData.Id);

        PropertySpec prSpec = null;
        pB.GetPropertySpec("SwitchHandling", out prSpec);
        // A switched-off output group gives null. Otherwise each active nested group becomes an
        // item tagged with this output group's name, and the array holds no nulls.
        if ((int)prSpec.Value == 0)
        {
            return null;
        }

        List<ScheduleItem> schElements = new List<ScheduleItem>();
        pB.GetPropertySpec("NewSchParamspl", out prSpec);
        foreach (UIDeviceData reader in prSpec.Value as DeviceDataCollection)
        {
            ScheduleItem devsch = GetGroupItem(reader);
            if (devsch != null)
            {
                devsch.SetExtra(schData.Name);
                devsch.SetIsExtra(true);
                schElements.Add(devsch);
            }

        }

        return schElements.ToArray();
    }
}
