/*
 * Loads up to four arm/unarm entries for one control and arm type from the database, shows them
 * for editing in an EntryListPanel, and writes all four columns back in a single UPDATE when OK is
 * clicked. The dialog's constructor builds a TypeMapping whose item lists come from per-source
 * queries (GetParams) and whose starting entries come from ReadParams; every database call goes
 * through the one IDbCommand passed in. ScheduleValidator and TimeFrameValidator check a proposed
 * value for a schedule or time-frame property against the current Schedule, may ask the user, and
 * may issue direct UPDATEs on the time-frame tables. Two converters turn values into display text:
 * an IPv4 address stored as an Int32, and upper-cased text.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using ZalvaRel.Configuration;
using System.ComponentModel;
using EvteTix.Config;
using System.Data;
using EvteTix.Utilities;

internal sealed partial class DataEditDialog : Form
{
    /// <summary>
    /// Filled by OkButton_Click: {0} takes the comma-joined assignment list, {1} takes ctrlId and
    /// {2} takes armType.
    /// </summary>
    private string sql = "UPDATE [Control] SET {0}" +
           " WHERE [idControl] = {1} and [idSubSystem] = {2}";
    /// <summary>
    /// Indexed by an entry's position in the list. Placeholders are filled in the order id, month,
    /// day, kind, active flag (as 0 or 1); the last template gets no kind argument. For example, Id
    /// 5, Month -1, Day 2, active at index 1 gives "[Arm5UnArmNULL] = 21".
    /// </summary>
    private string[] uparm = { "[Arm{0}UnArm{1}] = {2}", "[Arm{0}UnArm{1}] = {2}{4}", "[Arm{0}UnArm{1}] = {2}{4}", "[Arm{0}UnArm{1}] = {2}" };
    /// <summary>
    /// ReadParams runs these in order, formatting each with ctrlId and armType, and stops at the
    /// first one whose first row starts with DBNull.
    /// </summary>
    private string[] getUparm = {
        "SELECT s.source, u.source, u.sourceType, u.subSystem FROM Arm{0}Unarm{1} AS u INNER JOIN subsystem AS s ON s.idSubsystem = u.subSystem where idArm = {2} and idControl = {3}",
        "SELECT door, door, doorType, shunts FROM Arm{0}Unarm{1} where idArm = {2}  and idControl = {3}",
        "SELECT a.Arm{0}ToEnable, c.Arm{0}OutputToEnable, c.Arm{0}OutputToDisable FROM control AS c INNER JOIN device AS d ON d.idSubSystem = c.idSubsystem AND d.idControl = c.idControl INNER JOIN port AS p ON p.idSubsystem = d.idSubsystem AND p.idControl = d.idControl AND p.idDevice = d.idDevice AND c.Arm{0}Output = p.idPort LEFT OUTER JOIN sma AS a ON a.idsubsystem = p.idSubsystem AND p.idControl = a.idControl AND p.idDevice = a.idDevice AND p.idPort = a.idPort WHERE c.[idControl] = {0} and c.[idSubSystem] = {1}",
        "SELECT a.Arm{0}ToEnable,  c.Arm{0}OutputToEnable, c.Arm{0}OutputToDisable FROM control AS c INNER JOIN device AS d ON d.idSubSystem = c.idSubsystem AND d.idControl = c.idControl INNER JOIN port AS p ON p.idSubsystem = d.idSubsystem AND p.idControl = d.idControl AND p.idDevice = d.idDevice AND c.Arm{0}Output = p.idPort LEFT OUTER JOIN sma AS a ON a.idsubsystem = p.idSubsystem AND p.idControl = a.idControl AND p.idDevice = a.idDevice AND p.idPort = a.idPort WHERE p.iddevice = 80 and c.[idControl] = {0} and c.[idSubSystem] = {1}"
    };
    /// <summary>
    /// Keys are matched, ignoring case, against the names of the mapping's parameter types. A value
    /// is a query template formatted with ctrlId as {0}. A null value yields a null slot in the
    /// item lists instead of a query.
    /// </summary>
    private Dictionary<string, string> sqlDic = new Dictionary<string, string>()
    {
        { "s23", "Query01" },
        { "Source02", "Query02" },
        { "Source03", "Query03" },
        { "Source04", "Query04" },
        { "Source05", null },
        { "s39", "Query06" },
        { "s44", "Query07" },
        { "s63", "Query08" },
        { "Source09", "Query09" },
        { "Source10", null },
        { "Source11", "Query11" },
        { "Source12", "Query12" },
        { "s59", "Query13" },
        { "Source14", "Query14" },
        { "Source15", null },
        { "Source16", "Query16" },
        { "Source17", "Query17" },
        { "Source18", "Query18" },
        { "Source19", "Query19" },
        { "Source20", "Query20" },
        { "Source21", "Query21" },
        { "Source22", "Query22" }
    };

    /// <summary>
    /// The one command used for every read and write made by this dialog.
    /// </summary>
    private IDbCommand objCmd;
    /// <summary>
    /// Both go into every query: ctrlId as the control id and armType as the second key.
    /// </summary>
    private int ctrlId, armType;
    /// <summary>
    /// Created in the constructor; OkButton_Click reads the edited entries back from it.
    /// </summary>
    private EntryListPanel Arm;
    /// <summary>
    /// Resolves the type names used in this class into Types.
    /// </summary>
    private TypeMaker TM;

    /// <summary>
    /// Builds only the designer layout; objCmd, Arm and TM stay unset.
    /// </summary>
    public DataEditDialog()
    {
        InitializeComponent();
    }

    /// <summary>
    /// Order matters here: the parameter types must be resolved before GetParams, which matches
    /// them against sqlDic, and both item lists and entries must exist before the panel is created.
    /// </summary>
    public DataEditDialog(IDbCommand objCmd, int id, int type, TypeMaker TM)
    {
        InitializeComponent();
        this.TM = TM;
        this.objCmd = objCmd;
        this.ctrlId = id;
        this.armType = type;

        TypeMapping mapping = new TypeMapping();
        mapping.elementType = TM.GetDefType("_s1");

        // The cast to int[] relies on the enum's underlying type being int.
        var srcTypes = (int[])Enum.GetValues(mapping.elementType);

        mapping.parameterTypes = new Type[srcTypes.Length];
        for (int i = 0; i < srcTypes.Length; i++)
        {
            // Each value of the element enum is named through EventSrcType, and that name is
            // resolved to a type.
            mapping.parameterTypes[i] = TM.GetDefType(Enum.GetName(typeof(EventSrcType), srcTypes[i]));
        }
        mapping.returnType = TM.GetDefType("s7");

        // Produces one list per matched sqlDic entry, in the dictionary's enumeration order.
        mapping.itemLists = this.GetParams(mapping.parameterTypes);

        // The panel reports count changes through this handler, which enables or disables OK.
        Arm = new EntryListPanel(objCmd, mapping, this.ReadParams()) { countChanged = new EntryListPanel.CountChangedHandler(this.SetOkButtonEnabled) };

        this.panel2.Controls.Add(Arm);
        Arm.Dock = System.Windows.Forms.DockStyle.Fill;
    }

    /// <summary>
    /// Returns the stored entries in column order. A NULL in Month, Day or Kind becomes -1, the
    /// same marker that OkButton_Click turns back into NULL. Each query is expected to return at
    /// least one row.
    /// </summary>
    private List<SpecialDayRecord> ReadParams()
    {
        IList<object[]> list;
        SpecialDayRecord record;
        List<SpecialDayRecord> arrayList = new List<SpecialDayRecord>();

        foreach (string template in getUparm)
        {
            var sqlText = string.Format(template, ctrlId, armType);
            list = DBMgr.GetArray(objCmd, sqlText);
            // Breaking here rather than skipping keeps the records a contiguous prefix, which
            // matches the position-based writing in OkButton_Click.
            if (list[0][0] == DBNull.Value)
                break;

            record = new SpecialDayRecord();
            record.Id = (int)list[0][0];
            record.Month = list[0][1] == DBNull.Value ? -1 : (int)list[0][1];
            record.Day = list[0][2] == DBNull.Value ? -1 : (int)list[0][2];
            // The column count picks the layout: with four columns the last one is the active
            // flag; with five, column 3 is Kind and column 4 is the flag.
            if (list[0].Length == 4)
                record.IsActive = (bool)list[0][3];
            else
            {
                record.Kind = list[0][3] == DBNull.Value ? -1 : (int)list[0][3];
                record.IsActive = (bool)list[0][4];
            }
            arrayList.Add(record);
        }

        return arrayList;
    }

    private void SetOkButtonEnabled(bool enabled)
    {
        okButton.Enabled = enabled;
    }

    /// <summary>
    /// Builds the selectable item lists for the panel. Only sqlDic entries whose key matches a type
    /// name produce a list. Type.ToString() gives the namespace-qualified name, so a key matches
    /// only a type whose full name equals it, ignoring case.
    /// </summary>
    private List<List<ItemData>> GetParams(Type[] srcTypes)
    {
        List<ItemData> list;
        List<List<ItemData>> arrayList = new List<List<ItemData>>();
        ItemData param;

        foreach (var item in sqlDic)
        {
            var fnd = false;
            foreach (var element in srcTypes)
                if (element.ToString().Equals(item.Key, StringComparison.InvariantCultureIgnoreCase))
                {
                    fnd = true;
                    break;
                }

            if (!fnd)
                continue;
            list = new List<ItemData>();
            // Adding null keeps the list positions in step with the matched keys.
            if (item.Value == null)
                arrayList.Add(null);
            else
            {
                var sql = string.Format(item.Value, ctrlId);
                IList<object[]> prm1 = DBMgr.GetArray(objCmd, sql);

                // Every list except those for these three keys starts with a localized item of
                // value 0. The comparison here is case-sensitive.
                if (!item.Key.Equals("s39") && !item.Key.Equals("s44") && !item.Key.Equals("s63"))
                {
                    param = new ItemData(CultureResources.GetString("SsnsMessage"), 0, false);
                    list.Add(param);
                }

                // When this source has no rows, the list is synthesized instead: the value-0 item
                // plus items 1 through 255, so 256 items in total.
                if (item.Key.Equals("s59", StringComparison.InvariantCultureIgnoreCase) && prm1.Count == 0)
                {
                    for (int i = 1; i <= 255; i++)
                    {
                        var prm2 = new ItemData(CultureResources.GetString("Arm"), i, false);
                        list.Add(prm2);
                    }
                    arrayList.Add(list);
                }
                else if (item.Key.Equals("s63", StringComparison.InvariantCultureIgnoreCase))
                {
                    foreach (var element in prm1)
                    {
                        // Keeps only rows whose value is below armType. For example, with armType
                        // 3 and rows valued 1, 2 and 3, only 1 and 2 are listed.
                        if ((int)element[1] < armType)
                        {
                            param = new ItemData((string)element[0], (int)element[1], false);
                            list.Add(param);
                        }
                    }
                    arrayList.Add(list);
                }
                else
                {
                    // Two sources get a description taken from an enum name; all others get a null
                    // description.
                    Type type = null;
                    if (item.Key.Equals("s23", StringComparison.InvariantCultureIgnoreCase))
                        type = TM.GetDefType("sp16");
                    else if (item.Key.Equals("s44", StringComparison.InvariantCultureIgnoreCase))
                        type = TM.GetDefType("sp32");
                    foreach (var element in prm1)
                    {
                        string descr = null;
                        // Enum.GetName returns null for a value the enum does not define, so the
                        // description can still be null.
                        if (type!=null)
                            descr = Enum.GetName(type, (int)element[1]);
                        param = new ItemData((string)element[0], (int)element[1], descr);
                        list.Add(param);
                    }
                    arrayList.Add(list);
                }
            }
        }
        return arrayList;
    }

    /// <summary>
    /// Joins the four assignments in position order. Positions with no entry are written as NULL
    /// with the flag 0, so every column is always set. If any step throws, an error is shown and
    /// the dialog is kept open (see AddFormClosing).
    /// </summary>
    private void OkButton_Click(object sender, EventArgs e)
    {
        string setSql = null;
        SpecialDayRecord param;
        int i, j;
        List<SpecialDayRecord> list = null;

        try
        {
            list = Arm.ToEntries();
            setSql = string.Empty;

            for (i = 0; i < list.Count; i++)
            {
                param = list[i];
                // -1 is the no-value marker from ReadParams and is written as SQL NULL.
                var id = param.Id == -1 ? "NULL" : param.Id.ToString();
                var month = param.Month == -1 ? "NULL" : param.Month.ToString();
                var day = param.Day == -1 ? "NULL" : param.Day.ToString();
                var kind = param.Kind == -1 ? "NULL" : param.Kind.ToString();
                // Positions 0 to 2 are followed by a comma and position 3 is not. A fifth entry
                // indexes past uparm, and that exception ends up in the catch block.
                if (i < 3)
                {
                    setSql += string.Format(this.uparm[i], id, month, day, kind, Convert.ToInt16(param.IsActive));
                    setSql += ",";
                }
                else
                    setSql += string.Format(this.uparm[i], id, month, day, Convert.ToInt16(param.IsActive));
            }

            // j starts at the number of entries written. For example, with two entries, positions
            // 2 and 3 are filled with NULLs, leaving four assignments and no trailing comma.
            for (j = i; j < 4; j++)
                if (j < 3)
                {
                    setSql += string.Format(this.uparm[j], "NULL", "NULL", "NULL", "NULL", 0);
                    setSql += ",";
                }
                else
                    setSql += string.Format(this.uparm[j], "NULL", "NULL", "NULL", 0);

            // With ctrlId 12 and armType 2, the statement ends "WHERE [idControl] = 12 and
            // [idSubSystem] = 2".
            setSql = string.Format(sql, setSql, ctrlId, armType);
            DBMgr.ModifyData(objCmd, setSql);
        }
        catch (Exception)
        {
            // Every exception raised in the try block produces this same message, formatted with
            // the entry count plus one.
            var errString = string.Format(CultureResources.GetString("Exceed arming area limit"), Arm.GetEntryCount() + 1);
            MessageBox.Show(this, errString, CultureResources.GetString("MessageBoxTitle"), MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1);
            // Clearing the button's result marks the failure for AddFormClosing.
            okButton.DialogResult = DialogResult.None;
        }
    }

    /// <summary>
    /// The form's result comes from the button before Click handlers run, so the form still tries
    /// to close after a failure. When the marker is None, closing is cancelled and OK is restored
    /// so that the next click behaves normally.
    /// </summary>
    private void AddFormClosing(object sender, FormClosingEventArgs e)
    {
        if (okButton.DialogResult == DialogResult.None)
        {
            okButton.DialogResult = DialogResult.OK;
            e.Cancel = true;
        }
    }
}

/// <summary>
/// Checks a proposed value for a schedule-enable property against the current schedule and, if the
/// user agrees, rewrites the time-frame rows.
/// </summary>
internal sealed class ScheduleValidator : IDisposable
{
    private readonly IDbCommand _dbCmd;
    private readonly PropertySpecDescriptor _prop;
    private readonly IList<long> lstSubSystems;
    private readonly int _idArm;
    private EvteTix.ConfigurationControl.Schedules.Entities.Schedule _schedule;

    public ScheduleValidator(IDbCommand dbCmd, PropertySpecDescriptor propertySpecDescriptor, IList<long> subSystems, EvteTix.ConfigurationControl.Schedules.Entities.Schedule schedule)
    {
        _dbCmd = dbCmd;
        _prop = propertySpecDescriptor;
        lstSubSystems = subSystems;
        SetSchedule(schedule);
    }

    public EvteTix.ConfigurationControl.Schedules.Entities.Schedule GetSchedule()
    {
        return _schedule;
    }

    public void SetSchedule(EvteTix.ConfigurationControl.Schedules.Entities.Schedule schedule)
    {
        _schedule = schedule;
    }

    public int GetScheduleId()
    {
        return GetSchedule().IdSchedule;
    }

    /// <summary>
    /// Returns true for any property not matched by the two patterns. A one-day schedule that has
    /// an active time frame needs confirmation; on Yes, the three updates run before true is
    /// returned, and on No the change is rejected.
    /// </summary>
    public bool ValidateChange(object proposedValue)
    {
        if (System.Text.RegularExpressions.Regex.IsMatch(_prop.GetPropId, CustomUiTypeEditor.cx, System.Text.RegularExpressions.RegexOptions.IgnoreCase) == false &&
            System.Text.RegularExpressions.Regex.IsMatch(_prop.GetPropId, @"^armScheduleEnable\d", System.Text.RegularExpressions.RegexOptions.IgnoreCase) == false)
            return true;

        Func<EvteTix.ConfigurationControl.Schedules.Entities.Schedule, EvteTix.ConfigurationControl.Schedules.Entities.Schedule> defaultFunc = s => { s.ResetToDefault(); return s; };
        // The function passed in resets a schedule to its defaults before the check is made.
        if (GetSchedule().IsOneDaySchedule(defaultFunc))
        {
            var resFindTimeFrameIdx = GetSchedule().FindFirstActiveTimeFrameIndex();
            if (resFindTimeFrameIdx.HasValue)
            {
                if (MessageBox.Show(null, CultureResources.GetString("DisableTimeframeMessage"), CultureResources.GetString("MessageBoxTitle"),
                    MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1) == DialogResult.Yes)
                {
                    // This order is needed: the other frames are disabled, this frame is enabled,
                    // and then the schedule row is marked default.
                    ClearOtherTimeFrames(_dbCmd, GetScheduleId(), resFindTimeFrameIdx.Value); // disable all except specifed 
                    UpdateTimeFrame(_dbCmd, GetScheduleId(), resFindTimeFrameIdx.Value);
                    DeleteTimeFrame(_dbCmd, GetScheduleId());
                }
                else
                    return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Releases nothing itself; the command passed in remains owned by the caller.
    /// </summary>
    public void Dispose()
    {
        GC.SuppressFinalize(this);
    }


    /// <summary>
    /// Issues one UPDATE per frame id from 1 to MaxTimeFrames, setting enabled = 0 for each except
    /// skipTimeFrame. A skipTimeFrame outside that range leaves no frame out.
    /// </summary>
    public static void ClearOtherTimeFrames(IDbCommand activeDbCommand, int idSchedule, int skipTimeFrame)
    {
        const string sqlTemplate =
            "update core.tTimeFrameDays set enabled = 0 where idSchedule ={0} and idTimeFrame = {1}";

        for (int i = 1; i <= ScheduleBuilder2.MaxTimeFrames; i++)
        {
            if (i == skipTimeFrame)
                continue;
            var sql = string.Format(sqlTemplate, idSchedule, i);
            DBMgr.ModifyData(activeDbCommand, sql);
        }
    }

    public static void UpdateTimeFrame(IDbCommand activeDbCmd, int idSchedule, int timeFrameId)
    {
        const string sqlTemplate =
            "update core.tTimeFrameDays set enabled = 1 where idSchedule ={0} and idTimeFrame = {1}";
        var sql = string.Format(sqlTemplate, idSchedule, timeFrameId);
        DBMgr.ModifyData(activeDbCmd, sql);
      }
    /// <summary>
    /// Sets default_ = 1 on the schedule row; no rows are deleted.
    /// </summary>
    public static void DeleteTimeFrame(IDbCommand activeDbCommand, int idSchedule)
    {
        const string sqlTemplate =
            " update core.tSchedules set default_ = 1 where idSchedule = {0}";
        var sql = string.Format(sqlTemplate, idSchedule);
        DBMgr.ModifyData(activeDbCommand, sql);

    }

}

/// <summary>
/// Shows an Int32 column as a dotted IPv4 address and parses it back; any input passes validation.
/// </summary>
internal sealed class IpAddressConverter2 : StringConverterValidate
{
    public override bool Validate(PropBag context, string Input)
    {
        return true;
    }

    /// <summary>
    /// Null, DBNull and empty text become an empty string. Otherwise the Int32 bytes are taken in
    /// machine byte order.
    /// </summary>
    public override object ConvertTo(ITypeDescriptorContext context, System.Globalization.CultureInfo culture,
        Object propValue, Type RequiredDataType)
    {
        if (propValue is DBNull || propValue == null)
            return string.Empty;
        if (propValue.ToString() == string.Empty)
            return string.Empty;
        var address = new System.Net.IPAddress(BitConverter.GetBytes(Convert.ToInt32(propValue)));
        return address.ToString();
    }

    /// <summary>
    /// This reverses ConvertTo using the same byte order. IPAddress.Parse throws on text it cannot
    /// read.
    /// </summary>
    public override object ConvertFrom(ITypeDescriptorContext context, System.Globalization.CultureInfo culture,
                                Object value)
    {
        var val = value.ToString();
        var addressArr = System.Net.IPAddress.Parse(val).GetAddressBytes();
        return BitConverter.ToInt32(addressArr, 0);
    }
}
/// <summary>
/// Validators for time-frame and day properties. Each returns true for properties it does not
/// handle, and false after showing an error or after the user declines a prompt. The frame id is
/// the last character of the property id, so it is a single digit, and a failed parse leaves 0.
/// </summary>
internal sealed class TimeFrameValidator : IDisposable
{
    private IDbCommand _dbCmd;
    private PropertySpecDescriptor _prop;
    private int _idArm;
    private EvteTix.ConfigurationControl.Schedules.Entities.Schedule _schedule;

    public TimeFrameValidator(IDbCommand dbCmd, PropertySpecDescriptor prop, int idArm, EvteTix.ConfigurationControl.Schedules.Entities.Schedule schedule)
    {
        _dbCmd = dbCmd;
        _prop = prop;
        _idArm = idArm;
        SetSchedule(schedule);
    }

    public EvteTix.ConfigurationControl.Schedules.Entities.Schedule GetSchedule()
    {
        return _schedule;
    }

    public void SetSchedule(EvteTix.ConfigurationControl.Schedules.Entities.Schedule schedule)
    {
        _schedule = schedule;
    }

    public int GetScheduleId()
    {
        return GetSchedule().IdSchedule;
    }

    /// <summary>
    /// Only enabling (a non-zero value) an armScheduleEnable property is checked. The proposed
    /// value must be a boxed Int32.
    /// </summary>
    public bool ValidateTimeFrameChange(object proposedValue)
    {
        var propId = _prop.GetPropId;
        var rg = new System.Text.RegularExpressions.Regex(@"^armScheduleEnable\d", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
        if (rg.IsMatch(propId) == false)
            return true;

        if ((Int32)proposedValue == 0)
            return true;

        int pvalue;
        // For example, "armScheduleEnable3" gives 3.
        int.TryParse(propId.Substring(propId.Length-1), out pvalue);
        var findResult = GetSchedule().FindFirstEmptyActiveTimeFrameIndex();
        // If no empty active frame is found, a one-day schedule falls back to its first active
        // frame.
        if (!findResult.HasValue && GetSchedule().IsOneDaySchedule(null))
            findResult = GetSchedule().FindFirstActiveTimeFrameIndex();

        // Enabling is allowed only for the frame found. For example, found 2 with frame 3 is
        // rejected, and found 3 with frame 3 goes on to the overlap check.
        if (findResult.HasValue && pvalue != findResult)
        {
            MessageBox.Show(null, CultureResources.GetString("ExceedTimeframesLimitMessage"),
            CultureResources.GetString("MessageBoxTitle"), MessageBoxButtons.OK, MessageBoxIcon.Error,
            MessageBoxDefaultButton.Button1);
            return false;
        }

        // The overlap check gets a function that adds this frame's first hours on all days.
        Func<EvteTix.ConfigurationControl.Schedules.Entities.Schedule, EvteTix.ConfigurationControl.Schedules.Entities.Schedule> setDefaults = s => { s.AddFirstTimeFrameHoursAllDaysToStartAt(pvalue); return s; };
        if (GetSchedule().AreDaysOverlap(setDefaults))
        {
            MessageBox.Show(null, CultureResources.GetString("TimeframeOverlappingMessage"),
            CultureResources.GetString("MessageBoxTitle"), MessageBoxButtons.OK, MessageBoxIcon.Error,
            MessageBoxDefaultButton.Button1);
            return false;
        }
        return true;
    }

    /// <summary>
    /// Applies only to day properties that are being enabled. A one-day schedule rejects it
    /// outright; otherwise the frame is added from its start time on that day and checked for
    /// overlap.
    /// </summary>
    public bool ValidateDayChange(object proposedValue)
    {
        var propId = _prop.GetPropId;
        var upDay = EvteTix.ConfigurationControl.Schedules.Entities.TimeFrame.FindMatchingDay(propId);

        if (upDay.HasValue == false)
            return true;

        if ((Int32)proposedValue == 0)
            return true;

        if (GetSchedule().IsOneDaySchedule(null))
        {
            MessageBox.Show(null, CultureResources.GetString("ExceedTimeframesLimitMessage"),
            CultureResources.GetString("MessageBoxTitle"), MessageBoxButtons.OK, MessageBoxIcon.Error,
            MessageBoxDefaultButton.Button1);
            return false;
        }

        int timeFrameID;
        // The frame id is the final character, so "...5" gives 5.
        int.TryParse(propId[propId.Length-1].ToString(), out timeFrameID);

        Func<EvteTix.ConfigurationControl.Schedules.Entities.Schedule, EvteTix.ConfigurationControl.Schedules.Entities.Schedule> setDefaults = s => { s.AddTimeFrameFromStartTime(timeFrameID, upDay.Value.Value); return s; };

        if (GetSchedule().AreDaysOverlap(setDefaults))
        {
            MessageBox.Show(null, CultureResources.GetString("TimeframeOverlappingMessage"),
            CultureResources.GetString("MessageBoxTitle"), MessageBoxButtons.OK, MessageBoxIcon.Error,
            MessageBoxDefaultButton.Button1);
            return false;
        }
        return true;
    }

    /// <summary>
    /// Checks start and stop properties for any proposed value, adding the frame up to its stop
    /// time before the overlap test.
    /// </summary>
    public bool ValidateOverlapChange(object proposedValue)
    {
        var propId = _prop.GetPropId;

        var rg = new System.Text.RegularExpressions.Regex(@"^armScheduleStart\d", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
        var rg1 = new System.Text.RegularExpressions.Regex(@"^armScheduleStop\d", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
        if (rg.IsMatch(propId) == false &&  rg1.IsMatch(propId) == false)
            return true;

        int timeFrameID;
        int.TryParse(propId.Substring(propId.Length-1), out timeFrameID);

        Func<EvteTix.ConfigurationControl.Schedules.Entities.Schedule, EvteTix.ConfigurationControl.Schedules.Entities.Schedule> setDefaults = s => { s.AddTimeFrameToStopAt(timeFrameID); return s; };
        if (GetSchedule().AreDaysOverlap(setDefaults))
        {
            MessageBox.Show(null, CultureResources.GetString("TimeframeOverlappingMessage"),
            CultureResources.GetString("MessageBoxTitle"), MessageBoxButtons.OK, MessageBoxIcon.Error, 
            MessageBoxDefaultButton.Button1);
            return false;
        }
        return true;
    }

    /// <summary>
    /// When a frame that has no enabled day is being enabled, the user must confirm. On Yes, the
    /// schedule row is marked default and the other frames are disabled; on No, the change is
    /// rejected.
    /// </summary>
    public bool ValidateEmptyTimeFrame(object proposedValue)
    {
        var propId = _prop.GetPropId;
        var rg = new System.Text.RegularExpressions.Regex(@"^armScheduleEnable\d", System.Text.RegularExpressions.RegexOptions.IgnoreCase);

        if (rg.IsMatch(propId) == false)
            return true;

        if ((Int32)proposedValue == 0)
            return true;

        int idTimeFrame;
        int.TryParse(propId.Substring(propId.Length-1), out idTimeFrame);

        if (GetSchedule().GetTimeFrameById(idTimeFrame).AreAllDaysDisabledInTimeFrame(null))
        {
            if (MessageBox.Show(null, CultureResources.GetString("DisableTimeframeMessage"), CultureResources.GetString("MessageBoxTitle"),
                MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1) == DialogResult.Yes)
            {
                ScheduleValidator.DeleteTimeFrame(_dbCmd, GetScheduleId());
                ScheduleValidator.ClearOtherTimeFrames(_dbCmd, GetScheduleId(), idTimeFrame); // disable all except specifed 
            }
            else
                return false;
        }

        // A one-day schedule then gets this frame enabled in the database.
        if (GetSchedule().IsOneDaySchedule(null))
            ScheduleValidator.UpdateTimeFrame(_dbCmd, GetScheduleId(), idTimeFrame);
        return true;
    }

    /// <summary>
    /// Only disabling a day (value 0) is checked: AreAllDaysDisabledInTimeFrame is asked with this
    /// day. On Yes, the other frames are disabled and the schedule is marked default; on No, the
    /// change is rejected.
    /// </summary>
    public bool ValidateDayDisable(object proposedValue)
    {
        var propId = _prop.GetPropId;
        var dayByComma = EvteTix.ConfigurationControl.Schedules.Entities.TimeFrame.FindMatchingDay(propId);

        if (dayByComma.HasValue == false)
            return true;

        if ((int)proposedValue == 0)
        {
            int idTimeFrame;
            int.TryParse(propId[propId.Length-1].ToString(), out idTimeFrame);

            if (GetSchedule().GetTimeFrameById(idTimeFrame).AreAllDaysDisabledInTimeFrame(dayByComma.Value.Value))
            {
                if (MessageBox.Show(null, CultureResources.GetString("DisableTimeframeMessage"), CultureResources.GetString("MessageBoxTitle"),
                    MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1) == DialogResult.Yes)
                {
                    ScheduleValidator.ClearOtherTimeFrames(_dbCmd, GetScheduleId(), idTimeFrame); // disable all except specifed 
                    ScheduleValidator.DeleteTimeFrame(_dbCmd, GetScheduleId());
                }
                else
                    return false;
            }
        }
        return true;
    }

    bool IsFullRange(string hrs)
    {
        return EvteTix.ConfigurationControl.Schedules.Entities.TimeFrame.FindMatchingDay(hrs).HasValue;
    }

    public void Dispose()
    {
        GC.SuppressFinalize(this);
    }
}

/// <summary>
/// Shows and stores text in upper case using the current culture's casing rules.
/// </summary>
internal sealed class UpperCaseConverter : StringConverterValidate
{
    public override bool Validate(PropBag context, string Input)
    {
        // Input must be non-empty and must not have a lowercase 'r' anywhere after a whitespace
        // character. For example, "ab r" fails, while "ar b" and "A R" pass.
        return System.Text.RegularExpressions.Regex.IsMatch(Input, @"^(?!.*\s.*r).+$");
    }

    public override object ConvertTo(ITypeDescriptorContext context, System.Globalization.CultureInfo culture,
        Object propValue, Type RequiredDataType)
    {
        // A null value throws here; only ConvertFrom's input is checked by Validate.
        return propValue.ToString().ToUpper();
    }

    public override object ConvertFrom(ITypeDescriptorContext context, System.Globalization.CultureInfo culture,
        Object value)
    {
        return value.ToString().ToUpper();
    }
}
