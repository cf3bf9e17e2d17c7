/*
 * Turns holiday and mode configuration stored in database tables into per-day lists of
 * ScheduleEntry objects, and supplies the property-grid converters, editors and list control used
 * to edit that configuration. DeviceScheduleBuilder carries the data path. GetSchedules or
 * GetScheduleRange reads a holiday set, loads its modes through a PropertyBuilder, and calls
 * GetHListItems once per day. GetHListItems expands weekday entries, logic sequences and repeated
 * periods through the helper methods below it, and every PropertyBuilder gets the one IDbCommand,
 * panel id and parser objects given to the constructor. ChoiceListConverter maps list indexes to
 * fixed strings, RecordPickerEditor and ScheduleEditor open modal forms from a PropBag-backed
 * grid, and ScheduleListPanel keeps a flow panel of ItemSelectorControl rows, reporting through
 * ChangedHandler whether any newly added row still waits for a selection.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using System.Data;
using System.Data.OleDb;
using System.Text;

using System.Collections.Generic;
using System.Drawing.Design;
using IXRIREL.Config;
using IXRIREL.Utilities;
using IXRIREL.ConfigurationControl;

using ZalvaRel.Configuration;
using UdPluginApi.Utilities;


internal sealed partial class DeviceScheduleBuilder
{
    /// <summary>
    /// Failure log handed to every PropertyBuilder this class creates.
    /// </summary>
    private readonly IUdFailureLog mlog;
    /// <summary>
    /// Command that every query in this class runs through, by way of DBMgr.GetArray; each
    /// PropertyBuilder receives it as well.
    /// </summary>
    private IDbCommand dbCommand;
    private TypeMaker typeMaker;
    /// <summary>
    /// Panel id; GetItemList and GetSchedules format it into their queries as a bracketed column
    /// name, and every PropertyBuilder receives it.
    /// </summary>
    private int panelId;

    private XmlPropertyParser xmlParser;
    private TypeEditorClass typeEditorClass;

    public DeviceScheduleBuilder(IUdFailureLog failureLog, IDbCommand dbCommand, TypeMaker typeMaker, int panelID, XmlPropertyParser xmlParser, TypeEditorClass typeEditorClass)
    {
        this.mlog = failureLog;
        this.dbCommand = dbCommand;
        this.typeMaker = typeMaker;
        this.panelId = panelID;
        this.xmlParser = xmlParser;
        this.typeEditorClass = typeEditorClass;
    }

    /// <summary>
    /// Builds the list offered for choosing a holiday set. Entry 0 is always the localized "no year
    /// day" item with id 0, which GetSchedules reads as "merge all configured sets". One item per
    /// returned row follows, taking the name from column 0 and the id from column 1.
    /// </summary>
    public List<ItemData> GetItemList()
    {
        int index;
        List<ItemData> res = new List<ItemData>();
        //get holidays sets from DB
        List<object[]> holidaysSetList = DBMgr.GetArray(dbCommand, string.Format("Select [{0}] from [dbo].[dtbl_ATS_HolySchedule]", panelId));
        ItemData itemData = new ItemData(CultureResources.GetString("IDS_No_YearDay"), 0, false);
        res.Add(itemData);
        for (index = 0; index < holidaysSetList.Count; index++)
        {
            itemData = new ItemData((string)holidaysSetList[index][0], (int)holidaysSetList[index][1], false);
            res.Add(itemData);
        }
        return res;
    }

    //
    // Summary:
    //     Get day of week
    //
    // Parameters:
    //   date:
    //     Date value to analise.
    //
    private int GetDoW(DateTime date)
    {
        int res;
        // DayOfWeek counts Sunday as 0, so subtracting 1 gives Monday 0 through Saturday 5, and
        // Wednesday (3) maps to 2. Sunday would give -1 and is moved to 6 below, which keeps the
        // range 0 to 6.
        res = (int)(date.DayOfWeek - 1);
        if (date.DayOfWeek == DayOfWeek.Sunday)
        {
            res = 6;
        }
        return res;
    }

    /// <summary>
    /// Returns the day-keyed schedules for one holiday set, or, when holSetID is 0, the merge of
    /// every set whose configured value is non-zero. In the merge, the first set to supply a key
    /// fixes it, and a later set only fills that key if its list is still empty, so for each day
    /// the earliest set with entries wins. Example: set A gives day 3 an empty list and set B gives
    /// day 3 two entries, so day 3 ends up with B's two entries.
    /// </summary>
    public Dictionary<int, List<ScheduleEntry>> GetSchedules(DateTime dt, int holSetID, PeriodMode archetype)
    {
        Dictionary<int, List<ScheduleEntry>> retval;

        if (holSetID == 0)
        {
            retval = new Dictionary<int, List<ScheduleEntry>>();
            string sql = string.Format("Select [{0}] from [dbo].[dtbl_ATS_AppCfg] where " + GlobalData.HolydayConfigName + " <> 0", panelId);

            // Each row's column 1 is read as a holiday set id and expanded with the same dt and
            // archetype, so all partial results use the same kind of key, either day of month or
            // weekday index.
            List<object[]> holsegmIDArr = DBMgr.GetArray(dbCommand, sql);
            for (int i = 0; i < holsegmIDArr.Count; i++)
            {
                Dictionary<int, List<ScheduleEntry>> retval_tmp = GetScheduleRange(dt, (int)holsegmIDArr[i][1], archetype);
                foreach (KeyValuePair<int, List<ScheduleEntry>> item in retval_tmp)
                {
                    if (retval.ContainsKey(item.Key))
                    {
                        if (retval[item.Key].Count <= 0)
                            retval[item.Key].AddRange(item.Value);
                    }
                    else
                        retval.Add(item.Key, item.Value);
                }
            }
            return retval;
        }

        retval = GetScheduleRange(dt, holSetID, archetype);
        return retval;
    }

    //
    // Summary:
    //     To get LinQueriesnst from attributes for specific date (sequentially for the
    //     rest of the month or for a week).
    //
    // Parameters:
    //   dt:
    //     A date for LinQueries
    //
    //   holSetID:
    //     ID of Holiday Modes Set
    //
    //   archetype:
    //     The period to cover: the rest of the month or one week
    //
    public Dictionary<int, List<ScheduleEntry>> GetScheduleRange(DateTime dt, int holSetID, PeriodMode archetype)
    {
        List<object[]> rowData;
        PropertyBuilder modesBuilder;
        Dictionary<int, List<ScheduleEntry>> res;
        List<ScheduleEntry> LinQueryList;
        SeasonalWindow seasonalWindow;
        int countOfIterations;
        int temp;

        // Reads the set's configuration row. At least one row must come back, since rowData[0]
        // throws otherwise, and only its columns 0 to 5 are used.
        string getDataSQL = string.Format("Select [holCalName],[isLinkEnabled],[countMinutesBeforeSC],[countMinutesAfterSC],[holCallOpt],[Monday],[Tuesday],[Wednesday],[Thursday],[Friday],[Saturday],[Sunday],[isEditable] from [dbo].[dtbl_ATS_HolyCfg] where idHolyCfg = {0}", holSetID, panelId);

        rowData = DBMgr.GetArray(dbCommand, getDataSQL);

        // One modes builder is created per call and reused for every day of the range, so the
        // configuration is loaded once and not once per date.
        modesBuilder = new PropertyBuilder(mlog, xmlParser, typeMaker, dbCommand, panelId, CultureResources.GetString, typeEditorClass, PanelDeviceSql.DeleteDeviceEntries);

        modesBuilder.PropertyCreator(ATSDevices.HolidayModes_Pult.ToString());

        // Loads the modes property values for the record given by column 0 of the row;
        // GetHListItems later reads the weekday properties from this builder.
        modesBuilder.FillPropertiesWithData(GlobalData.HolydayConfigName, (int)rowData[0][0]);

        seasonalWindow = default(SeasonalWindow);
        // Columns 1 to 4 feed the window's start day, end day, start month and end month, and a
        // positive column 5 enables it. GetHListItems returns an empty list for any date the
        // window reports as outside it.
        seasonalWindow.StartDay((int)rowData[0][1]);
        seasonalWindow.EndDay((int)rowData[0][2]);
        seasonalWindow.StartMonth((int)rowData[0][3]);
        seasonalWindow.EndMonth((int)rowData[0][4]);
        seasonalWindow.SetEnabled((int)rowData[0][5] > 0);

        res = new Dictionary<int, List<ScheduleEntry>>();

        // Month mode walks from dt to the last day of its month, keyed by day of month, so Add
        // never sees a repeated key. For dt = 28 Feb 2023 the only key is 28, since the next day
        // is in March, and starting mid-month leaves the earlier days out.
        if (archetype == PeriodMode.MonthCalendar)
        {
            temp = dt.Month;
            while (temp == dt.Month)
            {
                LinQueryList = GetHListItems(holSetID, dt, modesBuilder, seasonalWindow);
                res.Add(dt.Day, LinQueryList);
                dt = dt.AddDays(1d);
            }
        }
        else
        {
            // Week mode covers the seven consecutive days from dt, keyed 0 (Monday) to 6 (Sunday)
            // through GetDoW. Seven consecutive dates always give seven distinct keys.
            countOfIterations = Enum.GetNames(typeof(DayOfWeek)).Length;
            for (int i = 0; i < countOfIterations; i++)
            {
                LinQueryList = GetHListItems(holSetID, dt, modesBuilder, seasonalWindow);
                res.Add(GetDoW(dt), LinQueryList);
                dt = dt.AddDays(1d);
            }
        }
        return res;
    }

    //
    // Summary:
    //     To get LinQueriesnst from attributes for specific date.
    //
    // Parameters:
    //   holSetID:
    //     ID of Holiday Modes Set
    //
    //   curDate:
    //     A date of holiday period
    //
    //   modeBuilder:
    //     PropertyBuilder instance for modes list
    //
    //   seasonalWindow:
    //     The window the date has to fall in
    //
    private List<ScheduleEntry> GetHListItems(int holSetID, DateTime curDate, PropertyBuilder modeBuilder, SeasonalWindow seasonalWindow)
    {

        // Drops the time of day so that the comparisons in GetArrayOfFirstHListItem include the
        // whole boundary day. Those comparisons use period bounds built at midnight.
        curDate = new DateTime(curDate.Year, curDate.Month, curDate.Day, 0, 0, 0);

        List<ScheduleEntry> LinQueryList = new List<ScheduleEntry>();

        if (!seasonalWindow.IsInWindow(curDate))
            return LinQueryList;

        //Properties for day or weekday mode . Panels controllers can have only one this type modes
        string fieldName = string.Empty;
        string fieldAction = string.Empty;

        // Chooses the pair of weekday properties read from the modes builder, for example
        // "Tuesday" for direct entries and "TuesdayAction" for sequence actions.
        switch (curDate.DayOfWeek)
        {
            case DayOfWeek.Monday:
                fieldName = "Monday";
                fieldAction = "MondayAction";
                break;
            case DayOfWeek.Tuesday:
                fieldName = "Tuesday";
                fieldAction = "TuesdayAction";
                break;
            case DayOfWeek.Wednesday:
                fieldName = "Wednesday";
                fieldAction = "WednesdayAction";
                break;
            case DayOfWeek.Thursday:
                fieldName = "Thursday";
                fieldAction = "ThursdayAction";
                break;
            case DayOfWeek.Friday:
                fieldName = "Friday";
                fieldAction = "FridayAction";
                break;
            case DayOfWeek.Saturday:
                fieldName = "Saturday";
                fieldAction = "SaturdayAction";
                break;
            case DayOfWeek.Sunday:
                fieldName = "Sunday";
                fieldAction = "SundayAction";
                break;
        }

        PropertySpec spec = null;
        // Direct entries: each device becomes one ScheduleEntry through GetHItemFromUIDeviceData.
        // Devices whose editable field is 0 yield null and are skipped.
        modeBuilder.GetPropertySpec(fieldName, out spec);
        DeviceDataCollection dayActions = spec.Value as DeviceDataCollection;

        ScheduleEntry curItem;
        foreach (UIDeviceData linq in dayActions)
        {
            curItem = GetHItemFromUIDeviceData(linq);
            if (curItem != null)
            {
                curItem.SetDay(curDate.DayOfWeek);
                LinQueryList.Add(curItem);
            }
        }

        modeBuilder.GetPropertySpec(fieldAction, out spec);
        dayActions = spec.Value as DeviceDataCollection;
        // Sequence actions: each one expands into several entries. A null result means that
        // sequence's editable field is 0, and the loop stops there, so the actions after it are
        // not added either.
        foreach (UIDeviceData act in dayActions)
        {
            ScheduleEntry[] queries = GetHListItemsFromUIDeviceData(act);
            if (queries == null)
            {
                break;
            }
            foreach (ScheduleEntry item in queries)
            {
                if (item != null)
                {
                    item.SetDay(curDate.DayOfWeek);
                }
            }
            LinQueryList.AddRange(queries);
        }

        // Repeated periods are tried from last to first, and only the first match counts. A period
        // that does not cover the date returns null, and the search goes on. A matching period
        // with no mode source returns an empty array and ends the search, leaving the list
        // unchanged. Otherwise the period's entries are appended and the search ends; when
        // removeItemsList is set, the entries gathered so far are cleared first.
        modeBuilder.GetPropertySpec(replaceFieldName, out spec);
        dayActions = spec.Value as DeviceDataCollection;

        bool removeItemsList = false;
        int index;
        for (index = dayActions.Count - 1; index >= 0; index--)
        {
            ScheduleEntry[] linqArr = GetArrayOfFirstHListItem(dayActions[index], curDate, out removeItemsList);
            if (linqArr != null)
            {
                if (linqArr.Length == 0)
                    break;
                foreach (ScheduleEntry item in linqArr)
                {
                    if (item != null)
                        item.SetDay(curDate.DayOfWeek);
                }
                if (removeItemsList)
                {
                    LinQueryList.Clear();
                }
                LinQueryList.AddRange(linqArr);
                break;
            }
        }

        return LinQueryList;
    }

    /// <summary>
    /// Builds one ScheduleEntry from a device record by loading it into a fresh LogicSeqCall
    /// builder. Returns null when the editable field is 0. Otherwise it takes the start minutes
    /// from the mode id field, the room from the logic point field when that is not null, and the
    /// title from the device name. The caller sets the day.
    /// </summary>
    private ScheduleEntry GetHItemFromUIDeviceData(UIDeviceData pl)
    {
        PropertyBuilder builder = new PropertyBuilder(mlog, xmlParser, typeMaker, dbCommand, panelId, CultureResources.GetString, typeEditorClass, PanelDeviceSql.DeleteDeviceEntries);
        builder.PropertyCreator(ATSDevices.LogicSeqCall.ToString());
        builder.FillPropertiesWithData(commItemsFieldName, pl.Id);

        PropertySpec tmp = null;
        builder.GetPropertySpec(editableFieldName, out tmp);

        if ((int)tmp.Value == 0)
            return null;

        builder.GetPropertySpec(modeIDFieldName, out tmp);

        ScheduleEntry modeDescr = new ScheduleEntry();
        modeDescr.SetStartMinutes((int)tmp.Value);

        builder.GetPropertySpec(logicPointFieldName, out tmp);
        if (tmp.Value != null)
        {
            modeDescr.SetRoom(tmp.Value.ToString());
        }

        modeDescr.SetTitle(pl.Name);
        return modeDescr;
    }

    /// <summary>
    /// Expands one logic sequence device into entries. Returns null when the sequence's editable
    /// field is 0; otherwise gives one entry per mode in the modes collection, skipping the modes
    /// GetHItemFromUIDeviceData rejects. Each kept entry is marked active and carries the sequence
    /// name as its notes. A sequence with no usable modes gives an empty array rather than null, so
    /// callers go on past it.
    /// </summary>
    private ScheduleEntry[] GetHListItemsFromUIDeviceData(UIDeviceData pl)
    {
        ScheduleEntry tmp;
        List<ScheduleEntry> LinQueryList = new List<ScheduleEntry>();

        PropertyBuilder builder = new PropertyBuilder(mlog, xmlParser, typeMaker, dbCommand, panelId, CultureResources.GetString, typeEditorClass, PanelDeviceSql.DeleteDeviceEntries);
        builder.PropertyCreator(ATSDevices.LogicSequence.ToString());
        builder.FillPropertiesWithData(sequenceFieldName, pl.Id); // pl is a device

        PropertySpec tmpPS = null;
        builder.GetPropertySpec(editableFieldName, out tmpPS);

        if ((int)tmpPS.Value == 0)
            return null;

        builder.GetPropertySpec(modesFieldName, out tmpPS);
        DeviceDataCollection holModes = tmpPS.Value as DeviceDataCollection;

        foreach (UIDeviceData act in holModes)
        {
            tmp = GetHItemFromUIDeviceData(act);
            if (tmp != null)
            {
                tmp.SetNotes(pl.Name);
                tmp.SetIsActive(true);
                LinQueryList.Add(tmp);
            }
        }
        return LinQueryList.ToArray();
    }

    //
    // Summary:
    //     Get an array of first LinQueriesnst.
    //
    // Parameters:
    //   pl:
    //     Devices list
    //
    //   date:
    //     Analysed date
    //
    //   removeItemsList:
    //     Should the list of the previous LinQueriesnst be removed
    //
    // Returns:
    //     Returns null if the date does not match the period, an empty array if the
    //     period has no mode source, otherwise the LinQueriesnst of the period.
    //
    // Remarks:
    //     removeItemsList shows if we should remove previous items or not.
    //
    private ScheduleEntry[] GetArrayOfFirstHListItem(UIDeviceData pl, DateTime date, out bool removeItemsList)
    {
        removeItemsList = false;
        string getDataSQL = string.Format("Select [begMonth],[begDay],[endMonth],[endDay],[year],[tMonday],[tTuesday],[tWednesday],[tThursday],[tFriday],[tSaturday],[tSunday] from [dbo].[dtbl_ATS_HolyRepLog] where [idHolyRepLog]={0};", pl.Id);

        List<object[]> OneGlobalMode = DBMgr.GetArray(dbCommand, getDataSQL);

        // Both bounds are placed in the date's own year, and a day past the month's end is
        // clamped, so day 31 of month 2 becomes 28 Feb in 2023. A bound that cannot be built is
        // null, and a lifted comparison with null is false, so a null bound does not exclude the
        // date.
        DateTime? date_from = GetNullableDateTimeByParameters(date.Year, (int)OneGlobalMode[0][0], (int)OneGlobalMode[0][1]);
        DateTime? date_to = GetNullableDateTimeByParameters(date.Year, (int)OneGlobalMode[0][2], (int)OneGlobalMode[0][3]);
        // Flags are stored Monday first, matching GetDoW's indexes, so isDayOfWeek[6] is Sunday.
        bool[] isDayOfWeek = new bool[7];
        isDayOfWeek[0] = (bool)OneGlobalMode[0][5];
        isDayOfWeek[1] = (bool)OneGlobalMode[0][6];
        isDayOfWeek[2] = (bool)OneGlobalMode[0][7];
        isDayOfWeek[3] = (bool)OneGlobalMode[0][8];
        isDayOfWeek[4] = (bool)OneGlobalMode[0][9];
        isDayOfWeek[5] = (bool)OneGlobalMode[0][10];
        isDayOfWeek[6] = (bool)OneGlobalMode[0][11];

        // The date must lie within the bounds inclusive, be in the period's stored year and fall
        // on an enabled weekday. For example, a period from 1 Dec to 31 Dec with year 2024 and
        // only Saturday enabled matches 7 Dec 2024 but not 7 Dec 2025.
        if ((date < date_from) || (date > date_to) || (date.Year != (int)OneGlobalMode[0][4]) || (!isDayOfWeek[GetDoW(date)]))
        {
            return null;
        }

        PropertyBuilder builder = new PropertyBuilder(mlog, xmlParser, typeMaker, dbCommand, panelId, CultureResources.GetString, typeEditorClass, PanelDeviceSql.DeleteDeviceEntries);
        builder.PropertyCreator(ATSDevices.HolidayRepeatedPeriod.ToString());
        builder.FillPropertiesWithData(seqOrPullFieldName, pl.Id); // pl is a device


        PropertySpec tmpPS = null;

        builder.GetPropertySpec(modeSourceFieldName, out tmpPS);

        // A mode source of 0 gives an empty array, which GetHListItems treats as a matching period
        // that adds nothing and ends its search.
        if ((int)tmpPS.Value == 0)
        {
            return new List<ScheduleEntry>().ToArray();
        }

        List<ScheduleEntry> retval = new List<ScheduleEntry>();

        // Predefined entries are marked repeating and take the period name as their recurrence.
        builder.GetPropertySpec(listOfPredefFieldName, out tmpPS);

        ScheduleEntry getLinQueryItem;
        foreach (UIDeviceData item in (tmpPS.Value as DeviceDataCollection))
        {
            getLinQueryItem = GetHItemFromUIDeviceData(item);
            if (getLinQueryItem != null)
            {
                getLinQueryItem.SetIsRepeating(true);
                getLinQueryItem.SetRecurrence(pl.Name);
                retval.Add(getLinQueryItem);
            }
        }

        // Sequence entries get the same marks plus active, with the sequence name as notes. A
        // rejected sequence (null) stops this loop, dropping the sequences after it.
        builder.GetPropertySpec(predefSeqOrPullFieldName, out tmpPS);
        foreach (UIDeviceData item in (tmpPS.Value as DeviceDataCollection))
        {
            ScheduleEntry[] secondary = GetHListItemsFromUIDeviceData(item);
            if (secondary == null)
            {
                break;
            }
            for (int j = 0; j < secondary.Length; j++)
            {
                if (secondary[j] != null)
                {
                    secondary[j].SetIsRepeating(true);
                    secondary[j].SetRecurrence(pl.Name);
                    secondary[j].SetIsActive(true);
                    secondary[j].SetNotes(item.Name);
                    retval.Add(secondary[j]);
                }
            }
        }

        // An update mode source of exactly 1 asks the caller to clear the entries gathered so far
        // before appending these; any other value keeps them.
        builder.GetPropertySpec(updateModeSourceFieldName, out tmpPS);
        if ((int)tmpPS.Value == 1)
        {
            removeItemsList = true;
        }

        return retval.ToArray();
    }

    /// <summary>
    /// Returns the date, or the last valid day below it in the same month: day drops by one after
    /// each ArgumentOutOfRangeException until a date can be built. Example: 2024, 2, 31 tries 31
    /// and 30 and gives 29 Feb 2024. When no day works, such as month 13 or a starting day of 0 or
    /// less, day reaches 0 and the result is null.
    /// </summary>
    private DateTime? GetNullableDateTimeByParameters(int year, int month, int day)
    {
        DateTime? retval;
        while (true)
        {
            try
            {
                retval = new DateTime(year, month, day);
            }
            catch (ArgumentOutOfRangeException)
            {
                day--;
                if (day <= 0)
                {
                    retval = null;
                    break;
                }
                continue;
            }
            break;
        }
        return retval;
    }


}


/// <summary>
/// Lets a property grid show an int property as one of five fixed strings. The stored value is an
/// index into strList, and the grid shows the string at that index.
/// </summary>
internal sealed class ChoiceListConverter : StringConverterValidate
{
    private ArrayList strList;
    public ChoiceListConverter()
    {
        this.strList = new ArrayList(new string[] { "01:00", "02:00", "03:00", "04:00", "05:00" });
    }

    public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
    {
        return true;
    }

    public override bool GetStandardValuesExclusive(ITypeDescriptorContext context)
    {
        return true;
    }

    /// <summary>
    /// Standard values are the indexes 0 to strList.Count - 1, not the strings; because the values
    /// are exclusive, the grid offers only these.
    /// </summary>
    public override TypeConverter.StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
    {
        List<int> _execTimes = new List<int>();
        for (int i = 0; i < this.strList.Count; i++)
        {
            _execTimes.Add(i);
        }

        return new TypeConverter.StandardValuesCollection(_execTimes);
    }

    public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
    {
        if (sourceType == typeof(string))
        {
            return true;
        }
        return base.CanConvertFrom(context, sourceType);
    }

    /// <summary>
    /// Converts text back by a case-insensitive match against strList, so "03:00" gives 2. Text
    /// that matches nothing gives 0, the first entry, rather than an error.
    /// </summary>
    public override object ConvertFrom(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value)
    {
        if (value.GetType() == typeof(string))
        {
            int _res = 0;
            foreach (object item in this.strList)
            {
                if (((string)item).Equals(value.ToString(), StringComparison.InvariantCultureIgnoreCase))
                    return _res;
                _res++;
            }
            return 0;
        }
        return base.ConvertFrom(context, culture, value);
    }

    /// <summary>
    /// Converts an index to its string, and DBNull shows as empty text. An index outside 0 to 4
    /// makes the ArrayList indexer throw ArgumentOutOfRangeException, and values that are already
    /// strings go to the base converter.
    /// </summary>
    public override object ConvertTo(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, Type destinationType)
    {
        if (destinationType == typeof(string) && !(value is string))
        {
            if (value == DBNull.Value)
            {
                return string.Empty;
            }
            return this.strList[Convert.ToInt32(value)];
        }
        return base.ConvertTo(context, culture, value, destinationType);
    }
}


/// <summary>
/// Property-grid editor that opens SensorConfigForm as a modal dialog for the row a PropBag
/// describes.
/// </summary>
internal sealed class RecordPickerEditor : UITypeEditorDisplay
{
    private readonly IUdFailureLog mlog;
    internal RecordPickerEditor(IUdFailureLog socket)
    {
        this.mlog = socket;
    }

    public override bool GetPaintValueSupported(ITypeDescriptorContext context)
    {
        return false;
    }

    /// <summary>
    /// Modal style only when the grid supplies a context, since EditValue needs context.Instance.
    /// </summary>
    public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
    {
        if (context != null)
        {
            return UITypeEditorEditStyle.Modal;
        }
        return UITypeEditorEditStyle.None;
    }

    [RefreshProperties(RefreshProperties.All)]
    public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
    {
        if (context == null || provider == null || context.Instance == null)
        {
            return base.EditValue(provider, value);
        }

        // Requires the grid object to be a PropBag and the descriptor a PropertySpecDescriptor;
        // the casts throw otherwise.
        PropBag propBag = (PropBag)context.Instance;
        TTableData curItemData = propBag.AdditionlData;
        PropertySpecDescriptor dscr = ((PropertySpecDescriptor)context.PropertyDescriptor);
        Dictionary<string, int> providerInfo = new Dictionary<string, int>();

        // The form receives two keys: the table's key field mapped to its first key value, and the
        // selected field mapped to the property's id. keyValuesList must not be empty, and the two
        // field names must differ, since Dictionary.Add throws on a duplicate key.
        providerInfo.Add(curItemData.keyFieldName, (int)curItemData.keyValuesList[0]);
        providerInfo.Add(curItemData.selectedFieldName, Convert.ToInt32(dscr.GetPropId));

        new SensorConfigForm(this.mlog, providerInfo, "IDS_HMNames", propBag.DBCommand, propBag.TypeMaker, propBag.mOnServiceFun) { StartPosition = FormStartPosition.CenterParent }.ShowDialog();
        // Returns the incoming value unchanged, whatever the dialog did.
        return value;
    }
}




internal sealed class ScheduleEditor : UITypeEditorDisplay
{
    private readonly IUdFailureLog mlog;

    /// <summary>
    /// Group index written by LoadBlockSettings on each edit and handed back to SaveBlockSettings.
    /// </summary>
    protected int groupIndex = 1;
    internal ScheduleEditor(IUdFailureLog socket)
    {
        this.mlog = socket;
    }

    public override bool GetPaintValueSupported(ITypeDescriptorContext context)
    {
        return false;
    }

    public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
    {
        if (context != null)
        {
            return UITypeEditorEditStyle.Modal;
        }
        return UITypeEditorEditStyle.None;
    }

    [RefreshProperties(RefreshProperties.All)]
    public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
    {
        if (context == null || provider == null || context.Instance == null)
        {
            return base.EditValue(provider, value);
        }

        PropBag propBag = (PropBag)context.Instance;
        Dictionary<string, List<ItemData>> allSetsOfHModes = ConfigQueries.GetDeviceLists(propBag.PanelID, propBag.DBCommand, propBag.TypeMaker);
        PropertySpecDescriptor dscr = ((PropertySpecDescriptor)context.PropertyDescriptor);
        int curItem = 0;

        // Loads the settings through the descriptor's ReadSQL. curItem and groupIndex come out of
        // this call and tell SaveBlockSettings where to write, so a save must follow a load in the
        // same edit.
        FunctionSettings dataList = ConfigQueries.LoadBlockSettings(mlog, dscr.pSpec.ReadSQL, propBag.PanelID, propBag.AdditionlData, propBag.DBCommand, out curItem, out groupIndex);
        // The form reads attributes from the descriptor's property spec through this lambda.
        FunctionItemsForm formModeSelect = new FunctionItemsForm(propBag.TypeMaker, allSetsOfHModes, dataList, (x) => { return dscr.pSpec.GetAttribute(x); });

        formModeSelect.StartPosition = FormStartPosition.CenterParent;
        // Cancel leaves storage alone and returns the original value. OK saves the form's settings
        // and returns the boxed int 5 in place of value.
        if (formModeSelect.ShowDialog() == DialogResult.OK)
        {
            ConfigQueries.SaveBlockSettings(formModeSelect.GetSettings(), propBag.PanelID, curItem, groupIndex, propBag.DBCommand);
            return (object)5;
        }
        return value;
    }


    /// <summary>
    /// Only the first row is displayed; an empty list gives empty text.
    /// </summary>
    public override object ToDisplayValue(List<object[]> dataList, TypeMaker typeMaker)
    {
        if (dataList.Count > 0)
            return getString(dataList[0], typeMaker);
        return string.Empty;
    }

    // The content of the fields for user cell
    // param name="tmpField">parameters database</param>
    // param name="typeMaker">type data for editor</param>
    // returns>show formula parametres for pane</returns>
    private static string getString(object[] tmpField, TypeMaker typeMaker)
    {
        // Row layout used here: column 0 is the function type, 1 a subtype value, 2 a number, 3 a
        // bit mask, and 5 to 7 day, month and year, where DBNull counts as 0. The text starts with
        // the name that column 0 has in the HolidayOperatior enum type.
        StringBuilder _strRes = new StringBuilder(Enum.GetName(typeMaker.GetDefType("HolidayOperatior"), tmpField[0]));
        Type _type = null;

        int holNumber = (int)tmpField[2];
        int holDay, holMonth, holYear;
        holDay = 0; ;
        if (tmpField[5] != DBNull.Value) holDay = (int)tmpField[5];
        holMonth = 0;
        if (tmpField[6] != DBNull.Value) holMonth = (int)tmpField[6];
        holYear = 0;
        if (tmpField[7] != DBNull.Value) holYear = (int)tmpField[7];

        bool hasModePriority = false;
        // Some types return the bare name. The others append, in order, the subtype's enum name
        // when a type was chosen, then the number, day, month and year when positive, then the
        // mask list. Example: a type in the OR group with number 2, zero day, month and year, and
        // mask 5 gives name(2)(1, 3). Types not listed append only the positive numbers.
        switch ((FunctionType)tmpField[0])
        {
            case FunctionType.Remote:
            case FunctionType.DaySwitch:
            case FunctionType.Unconditional:
            case FunctionType.If_D:
            case FunctionType.If_M:
            case FunctionType.If_Y:
            case FunctionType.HolidayPeriod:
                return _strRes.ToString();
            case FunctionType.HolidayGroupMode:
            case FunctionType.EnableRepeatedHoliday:
            case FunctionType.DisableRepeatedHoliday:
                _type = typeMaker.GetDefType("HolidayLogic");
                break;
            case FunctionType.HolidayCommand:
                return _strRes.ToString();
            case FunctionType.Otherwise:
            case FunctionType.ReplaceOTLogicSeq:
            case FunctionType.InsertOTLogicSeq:
            case FunctionType.AddOTLogicSeq:
            case FunctionType.XORLogicSeq:
            case FunctionType.OTLogicSeq:
            case FunctionType.ReplaceTTLogicSeq:
                _type = typeMaker.GetDefType("HolidayOperatior");
                break;
            case FunctionType.OR:
            case FunctionType.AND:
            case FunctionType.OTHolidayRepeatedPeriodIDs:
            case FunctionType.TTHolidayRepeatedPeriodIDs:
                hasModePriority = true;
                break;
            case FunctionType.LogicSet:
            case FunctionType.XOR:
            case FunctionType.NOT:
            case FunctionType.AlwaysContinue:
                _type = typeMaker.GetDefType("HolidayOperatior");
                hasModePriority = true;
                break;
            case FunctionType.EnableDevice:
            case FunctionType.DisableDevice:
                _type = typeMaker.GetDefType("HolidayArchetype");
                hasModePriority = true;
                break;
            case FunctionType.HolidayRepeatedPeriod:
                _type = typeMaker.GetDefType("HolydayPeriod");
                break;
            case FunctionType.TimeSegment:
                _type = typeMaker.GetDefType("HolidayHours");
                break;
        }
        if (_type != null) _strRes.AppendFormat("({0})", Enum.GetName(_type, tmpField[1]));
        if (holNumber > 0) _strRes.AppendFormat("({0})", holNumber);
        if (holDay > 0) _strRes.AppendFormat("({0})", holDay);
        if (holMonth > 0) _strRes.AppendFormat("({0})", holMonth);
        if (holYear > 0) _strRes.AppendFormat("({0})", holYear);
        if (hasModePriority) _strRes.AppendFormat("({0})", getSelectsFiltersList((int)tmpField[3]));
        return _strRes.ToString();
    }

    /// <summary>
    /// Lists the 1-based positions of the set bits among the low 16 bits of f, comma-separated. f =
    /// 5 (bits 0 and 2) gives "1, 3", f = 0 gives empty text, and bits 16 and above are ignored.
    /// </summary>
    private static string getSelectsFiltersList(int f)
    {
        string rev = string.Empty;
        int i;
        for (i = 0; i < 16; i++)
        {
            if (((1 << i) & f) != 0)
            {
                if (rev.Equals(string.Empty))
                    rev = (i + 1).ToString();
                else
                    rev = string.Format("{0}, {1}", rev, i + 1);
            }
        }
        return rev;
    }



}

/// <summary>
/// Holds a text and an int value; ToString returns the text, so list controls display it.
/// </summary>
internal sealed class NamedValue
{
    private string ffText;
    private int ffState;
    public NamedValue()
    {
    }

    public string GetText()
    {
        return ffText;
    }

    public void SetText(string s)
    {
        ffText = s;

    }

    public int GetValue()
    {
        return ffState;
    }

    public void SetValue(int s)
    {
        ffState = s;
    }

    public override string ToString()
    {
        return GetText();
    }
}

/// <summary>
/// User control showing one ItemSelectorControl row per RangeSettings entry in flowLayoutPanel1.
/// ChangedHandler gets true when no blank, unselected rows remain and false while any do. The code
/// enables control 5 on the row that ends the list and disables it on a row once a new row follows
/// it.
/// </summary>
internal sealed class ScheduleListPanel : System.Windows.Forms.UserControl
{
    private System.Data.IDbCommand _SqlCom;

    public delegate void StateChangedHandler(bool state);

    /// <summary>
    /// Callback assigned by the owner; every call site checks it for null first.
    /// </summary>
    public StateChangedHandler ChangedHandler;
    private List<RangeSettings> _dataView;
    private ItemTypeSet _modesCfg;
    /// <summary>
    /// Rows created blank and not yet confirmed by SelectionChanged; OnModesControllAdded takes
    /// them out.
    /// </summary>
    private List<ItemSelectorControl> _tmpProcList = new List<ItemSelectorControl>();
    /// <summary>
    /// Row count from the last GetEntries call; 0 until then.
    /// </summary>
    private int _dataCnt;
    private System.ComponentModel.IContainer components;
    private System.Windows.Forms.Panel panel2;
    private System.Windows.Forms.FlowLayoutPanel flowLayoutPanel1;
    private System.Windows.Forms.Panel panel1;
    private System.Windows.Forms.Label labelAddItem;
    private System.Windows.Forms.Label labelCref;
    private System.Windows.Forms.Label labelRemoveItem;
    private System.Windows.Forms.Label labelInsertItem;
    private System.Windows.Forms.Label labelReplaceItem;

    /// <summary>
    /// InitializeComponent must run first, because building rows adds them to flowLayoutPanel1. The
    /// dataView list is kept, and GetEntries later clears and refills that same list object.
    /// </summary>
    public ScheduleListPanel(System.Data.IDbCommand sqlCommander, ItemTypeSet modesCfg, List<RangeSettings> dataView)
    {
        this.InitializeComponent();

        this._SqlCom = sqlCommander;
        this._modesCfg = modesCfg;
        this._dataView = dataView;

        this.ControllerFunctionsProcessing();
    }

    /// <summary>
    /// Build MMP controll block
    /// </summary>
    private void ControllerFunctionsProcessing()
    {
        this.flowLayoutPanel1.AutoScroll = true;
        flowLayoutPanel1.VerticalScroll.Visible = true;
        flowLayoutPanel1.HorizontalScroll.Visible = true;

        // With no data, one blank row is shown, counted as pending and marked as last.
        if (this._dataView == null || this._dataView.Count == 0)
        {
            this.CreateNewMMPControll((RangeSettings)null, true);
            return;
        }

        for (int i = 0; i < this._dataView.Count; i++)
        {
            bool isLastControll = false;
            if (i == this._dataView.Count - 1)
            {
                isLastControll = true;
            }

            // Rows built from existing data are not pending, so loading alone never reports an
            // unfinished state.
            this.CreateNewMMPControll(this._dataView[i], isLastControll);
        }
    }

    public int GetEntryCount()
    {
        return this._dataCnt;
    }

    #region Создание и слив контролов

    /// <summary>
    /// Wiring: RemoveRequested goes to AddNewModesCfgControll, which inserts a row. AddRequested
    /// goes to OnModesControllInserted, which removes this row, and SelectionChanged goes to
    /// OnModesControllAdded, which clears the pending mark.
    /// </summary>
    private void CreateNewMMPControll(RangeSettings item, bool isLastControll)
    {
        ItemSelectorControl _hp = new ItemSelectorControl(this._modesCfg.ItemType, this._modesCfg.ItemTypes, this._modesCfg.ItemGroups, this._modesCfg.BaseType);
        _hp.SetSelection(item);
        if (item == null)
        {
            this._tmpProcList.Add(_hp);
        }
        if (isLastControll)
        {
            _hp.SetControlEnabled(5, true);
        }
        this.flowLayoutPanel1.Controls.Add(_hp);
        _hp.RemoveRequested = new ItemSelectorControl.SelectionHandler(this.AddNewModesCfgControll);
        _hp.AddRequested = new ItemSelectorControl.SelectionHandler(this.OnModesControllInserted);
        _hp.SelectionChanged = new ItemSelectorControl.SelectionHandler(this.OnModesControllAdded);
    }

    private void AddNewModesCfgControll(Control moc)
    {
        // Caps the list at four rows: with four present, a localized error is shown and nothing is
        // added.
        if (this.flowLayoutPanel1.Controls.Count == 4)
        {
            MessageBox.Show(this, CultureResources.GetString("IDS_NotBeGreater4"), CultureResources.GetString("IDS_Error"), MessageBoxButtons.OK, MessageBoxIcon.Hand, MessageBoxDefaultButton.Button1, 0);
            return;
        }
        ItemSelectorControl _lq = new ItemSelectorControl(this._modesCfg.ItemType, this._modesCfg.ItemTypes, this._modesCfg.ItemGroups, this._modesCfg.BaseType);
        this._tmpProcList.Add(_lq);
        this.flowLayoutPanel1.Controls.Add(_lq);
        _lq.RemoveRequested = new ItemSelectorControl.SelectionHandler(this.AddNewModesCfgControll);
        _lq.AddRequested = new ItemSelectorControl.SelectionHandler(this.OnModesControllInserted);
        _lq.SelectionChanged = new ItemSelectorControl.SelectionHandler(this.OnModesControllAdded);
        ((ItemSelectorControl)moc).SetControlEnabled(5, false);
        // The new row was appended at the end first, so if the requesting row sits just before it,
        // the new row becomes last and keeps control 5. Example: with rows A and B, adding from B
        // gives index 2 == Count - 1, so the new row is enabled; adding from A gives index 1, so
        // it is disabled and moved between A and B.
        int index = this.flowLayoutPanel1.Controls.GetChildIndex(moc);
        index++;
        if (index == this.flowLayoutPanel1.Controls.Count - 1)
        {
            _lq.SetControlEnabled(5, true);
        }
        else
        {
            _lq.SetControlEnabled(5, false);
        }
        this.flowLayoutPanel1.Controls.SetChildIndex((Control)_lq, index);
        // A new row is blank, so the state is reported as unfinished.
        if (this.ChangedHandler != null)
        {
            this.ChangedHandler(false);
        }

    }

    /// <summary>
    /// Removes the requesting row after clearing its pending mark and reporting the state. When it
    /// is the only row, it is reset instead, so the list never becomes empty. When the last row
    /// goes, the row before it takes control 5.
    /// </summary>
    private void OnModesControllInserted(Control moc)
    {
        this.OnModesControllAdded(moc);
        if (this.flowLayoutPanel1.Controls.Count == 1)
        {
            ((ItemSelectorControl)moc).Reset();
            return;
        }
        int index = this.flowLayoutPanel1.Controls.GetChildIndex(moc);
        if (index == this.flowLayoutPanel1.Controls.Count - 1)
        {
            ((ItemSelectorControl)this.flowLayoutPanel1.Controls[index - 1]).SetControlEnabled(5, true);
        }
        this.flowLayoutPanel1.Controls.Remove(moc);
    }

    /// <summary>
    /// A null argument skips the removal and only reports the state again.
    /// </summary>
    private void OnModesControllAdded(Control moc)
    {
        if (moc != null)
        {
            this._tmpProcList.Remove((ItemSelectorControl)moc);
        }
        if (this._tmpProcList.Count == 0)
        {
            if (this.ChangedHandler != null)
            {
                this.ChangedHandler(true);
                return;
            }
        }
        else if (this.ChangedHandler != null)
        {
            this.ChangedHandler(false);
        }
    }
    #endregion Создание и слив контролов

    /// <summary>
    /// Подготоваливает данные для передачи в базу данных в соответствии с данными контрола
    /// после окончания редактирования
    /// </summary>
    /// <returns>данные в формате для узлов MMPC</returns>
    public List<RangeSettings> GetEntries()
    {
        // Rebuilds _dataView from the rows in their on-screen order, replacing its old contents,
        // and updates the count GetEntryCount returns.
        if (this._dataView == null)
        {
            this._dataView = new List<RangeSettings>();
        }
        this._dataView.Clear();
        this._dataCnt = 0;
        foreach (ItemSelectorControl item in this.flowLayoutPanel1.Controls)
        {
            this._dataView.Add(item.GetSelection());
            this._dataCnt++;
        }

        return this._dataView;
    }

    /// <summary>
    /// Clean resources - vs generated.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
        if (disposing && (this.components != null))
        {
            this.components.Dispose();
        }
        base.Dispose(disposing);
    }


    /// <summary>
    /// Construct programm layout.
    /// </summary>
    private void InitializeComponent()
    {
        System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ScheduleListPanel));
        this.panel1 = new System.Windows.Forms.Panel();
        this.flowLayoutPanel1 = new System.Windows.Forms.FlowLayoutPanel();
        this.panel2 = new System.Windows.Forms.Panel();
        this.labelReplaceItem = new System.Windows.Forms.Label();
        this.labelInsertItem = new System.Windows.Forms.Label();
        this.labelRemoveItem = new System.Windows.Forms.Label();
        this.labelCref = new System.Windows.Forms.Label();
        this.labelAddItem = new System.Windows.Forms.Label();
        this.panel1.SuspendLayout();
        this.panel2.SuspendLayout();
        this.SuspendLayout();
        // 
        // panel1
        // 
        this.panel1.Controls.Add(this.flowLayoutPanel1);
        this.panel1.Controls.Add(this.panel2);
        resources.ApplyResources(this.panel1, "panel1");
        this.panel1.Name = "panel1";
        // 
        // flowLayoutPanel1
        // 
        this.flowLayoutPanel1.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
        resources.ApplyResources(this.flowLayoutPanel1, "flowLayoutPanel1");
        this.flowLayoutPanel1.Name = "flowLayoutPanel1";
        // 
        // panel2
        // 
        this.panel2.Controls.Add(this.labelReplaceItem);
        this.panel2.Controls.Add(this.labelInsertItem);
        this.panel2.Controls.Add(this.labelRemoveItem);
        this.panel2.Controls.Add(this.labelCref);
        this.panel2.Controls.Add(this.labelAddItem);
        resources.ApplyResources(this.panel2, "panel2");
        this.panel2.Name = "panel2";
        // 
        // labelReplaceItem
        // 
        resources.ApplyResources(this.labelReplaceItem, "labelReplaceItem");
        this.labelReplaceItem.Name = "labelReplaceItem";
        // 
        // labelInsertItem
        // 
        resources.ApplyResources(this.labelInsertItem, "labelInsertItem");
        this.labelInsertItem.Name = "labelInsertItem";
        // 
        // labelRemoveItem
        // 
        resources.ApplyResources(this.labelRemoveItem, "labelRemoveItem");
        this.labelRemoveItem.Name = "labelRemoveItem";
        // 
        // labelCref
        // 
        resources.ApplyResources(this.labelCref, "labelCref");
        this.labelCref.Name = "labelCref";
        // 
        // labelAddItem
        // 
        resources.ApplyResources(this.labelAddItem, "labelAddItem");
        this.labelAddItem.Name = "labelAddItem";
        // 
        // ScheduleListPanel
        // 
        resources.ApplyResources(this, "$this");
        this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        this.Controls.Add(this.panel1);
        this.Name = "FormModePropertyDetail";
        this.panel1.ResumeLayout(false);
        this.panel2.ResumeLayout(false);
        this.panel2.PerformLayout();
        this.ResumeLayout(false);

    }
}
