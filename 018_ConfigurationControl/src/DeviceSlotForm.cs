/*
 * Edits one stored status row (a device index plus four flags) for a stream, channel and control
 * type, held in StreamDataCollectorControlStatus. The constructor resolves two ids from
 * StreamDataCollectorControl, builds the device choices and loads any saved row into the combo box
 * and check boxes. Save writes the row and Clear deletes it, and both then run the caller's update
 * callback. Every query goes through the one IDbCommand passed in, replacing its CommandText and
 * parameters each time, so calls must not overlap.
 */
#pragma warning disable 1591, IDE0066
#pragma warning disable CA1031 // CA1031: Modify 'x' to catch a more specific exception than 'Exception' or rethrow the exception.

using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Windows.Forms;
using SYTELOR.Config;
using ZalvaRel.Configuration;
using ZalvaRel.Extensions;

[SuppressMessage("Style", "IDE0060", Justification = "Plugin API, Resource Browser & Reflection")]
[SuppressMessage("Style", "IDE0067", Justification = "will revisit individual pieces later")]
[SuppressMessage("Style", "IDE0060:Remove unused parameter", Justification = "<Pending>")]
internal sealed partial class DeviceSlotForm : Form
{
    /// <summary>
    /// Source of device names for GetChoices; it may be null, and then the numbered default names
    /// are used.
    /// </summary>
    readonly DeviceConfigService mPair;
    readonly IDbCommand mDbCommand;
    /// <summary>
    /// Channel value matched against StreamControl.Channel in every query.
    /// </summary>
    readonly int mColumn;
    /// <summary>
    /// Holds StreamDataCollectorControlId, the second column read in the constructor.
    /// </summary>
    readonly int mDataCollectorRecordId;
    /// <summary>
    /// Holds StreamDataCollectorId, the first column read in the constructor, and is matched
    /// against StreamControl.StreamId.
    /// </summary>
    readonly int mClientRecordId;
    /// <summary>
    /// Device choices keyed by UIDeviceData.Index, the zero-based value stored in Index_.
    /// </summary>
    readonly IDictionary<int, UIDeviceData> mDevice;
    readonly Action mUpdate;

    /// <summary>
    /// InitializeComponent must run before SetValuesToControls, because that method fills the
    /// controls it creates.
    /// </summary>
    public DeviceSlotForm(DeviceConfigService parent, IDbCommand dbCommand, int column, int clientRecordId, int columnId, Action onUpdate)
    {
        mPair = parent;

        InitializeComponent();
        mDbCommand = dbCommand;
        mColumn = column;

        // first get SRID from StreamDataCollectorControl table
        dbCommand.CommandText = "SELECT StreamDataCollectorId, StreamDataCollectorControlId FROM StreamDataCollectorControl WHERE StreamDataCollectorControlId=@Id";

        dbCommand.Parameters.Clear();
        // AddParameter returns the new parameter, so its Value can be set in the same statement.
        dbCommand.AddParameter("@Id", DbType.Int32).Value = clientRecordId;
        using (var oDataReader = dbCommand.ExecuteReader())
        {
            // The result of Read is not checked; if no row matches, the GetInt32 calls have no
            // current row to read.
            oDataReader.Read();
            mClientRecordId = oDataReader.GetInt32(0);
            mDataCollectorRecordId = oDataReader.GetInt32(1);
        }

        // Assigned after the ids are read, because GetChoices passes mClientRecordId to
        // FetchRemoteDictionary.
        mUpdate = onUpdate;

        // now generate a list of streams
        mDevice = GetChoices().ToDictionary(dd => dd.Index);

        // Runs last, because it needs both the ids and mDevice.
        SetValuesToControls();
    }

    public static object FormatFlags(List<object[]> inlist)
    {
        if (inlist.Count == 0)
        {
            return string.Empty;
        }
        object rec = inlist[0][0];
        if ((rec is int index) && index <= 0)
        {
            return string.Empty;
        }

        var outs = new List<string>();
        outs.Add(inlist[0][0].ToString());
        rec = inlist[0][1];
        if ((rec is bool check1) && check1)
        {
            outs.Add(CultureResources.GetString("DATA_COLLECTOR_CAN_EDIT_NAME_SHORT"));
        }
        rec = inlist[0][2];
        if ((rec is bool check2) && check2)
        {
            outs.Add(CultureResources.GetString("DATA_COLLECTOR_CAN_START_NAME_SHORT"));
        }
        rec = inlist[0][3];
        if ((rec is bool check3) && check3)
        {
            outs.Add(CultureResources.GetString("DATA_COLLECTOR_CAN_STOP_NAME_SHORT"));
        }
        rec = inlist[0][4];
        if ((rec is bool check4) && check4)
        {
            outs.Add(CultureResources.GetString("DATA_COLLECTOR_ENABLED_NAME_SHORT"));
        }

        return string.Join(", ", outs);
    }

    /// <summary>
    /// Returns an empty string when no device is selected. Otherwise it writes the row, then reads
    /// it back, so the summary shows what was actually stored.
    /// </summary>
    public string SaveAndDescribe()
    {
        // initializing insert or update string
        if (CmbDataCollectorList.SelectedItem == null)
        {
            return string.Empty;
        }

        // Inserts one row for each StreamControl record that matches channel, stream, control type
        // and stream group; if none match, nothing is written.
        mDbCommand.CommandText = "INSERT OR REPLACE INTO StreamDataCollectorControlStatus(Index_,CanEdit,CanStart,CanStop,Enabled,StreamDataCollectorControlId, StreamControlId) SELECT @Index, @canEdit, @CanStart, @CanStop, @Enabled, @StreamDataCollectorControlId, c.RecordID FROM StreamControl AS c, Streams as sc WHERE c.Channel = @mColumn and c.StreamId = @mRecordId and c.StreamControlTypeId = @mStreamControlType and sc.StreamGroupId = @mStreamGroupId AND sc.RecordId = c.StreamId";
        mDbCommand.Parameters.Clear();
        mDbCommand.AddParameter("@Index", DbType.Int32).Value = (CmbDataCollectorList.SelectedItem as UIDeviceData).Index;
        mDbCommand.AddParameter("@canEdit", DbType.Boolean).Value = Cb_canEdit.Checked;
        mDbCommand.AddParameter("@CanStart", DbType.Boolean).Value = Cb_canStart.Checked;
        mDbCommand.AddParameter("@CanStop", DbType.Boolean).Value = Cb_canStop.Checked;
        mDbCommand.AddParameter("@Enabled", DbType.Boolean).Value = Cb_isEnabled.Checked;
        mDbCommand.AddParameter("@StreamDataCollectorControlId", DbType.Int32).Value = mDataCollectorRecordId;
        mDbCommand.AddParameter("@mRecordId", DbType.Int32).Value = mClientRecordId;
        mDbCommand.AddParameter("@mColumn", DbType.Int32).Value = mColumn;
        // The control type 54 is the same in every query here, so all statements address the same
        // StreamControl rows.
        mDbCommand.AddParameter("@mStreamControlType", DbType.Int32).Value = 54;
        mDbCommand.AddParameter("@mStreamGroupId", DbType.Int32).Value = 1;
        // ExecuteNonQuery returns the number of affected rows; zero sends control to the UPDATE.
        if (mDbCommand.ExecuteNonQuery() == 0)
        {
            // Uses the parameters still bound from the INSERT. Unlike the INSERT, it has no stream
            // group filter.
            mDbCommand.CommandText = "UPDATE StreamDataCollectorControlStatus SET Index_ = @Index, CanEdit = @canEdit, CanStart = @CanStart, CanStop = @CanStop, Enabled = @Enabled WHERE StreamDataCollectorControlId = @StreamDataCollectorControlId AND StreamControlId IN (SELECT RecordID FROM StreamControl WHERE Channel = @mColumn AND StreamId = @mRecordId AND StreamControlTypeId = @mStreamControlType)";
            mDbCommand.ExecuteNonQuery();
        }

        mDbCommand.CommandText = "SELECT s.Index_, s.CanEdit, s.CanStart, s.CanStop, s.Enabled FROM StreamDataCollectorControlStatus s JOIN StreamControl sc on s.StreamControlId = sc.RecordID WHERE s.StreamDataCollectorControlId = @StreamDataCollectorControlId AND sc.StreamId = @mRecordId AND sc.Channel = @mColumn AND sc.StreamControlTypeId = @mStreamControlType";

        mDbCommand.Parameters.Clear();
        mDbCommand.AddParameter("@StreamDataCollectorControlId", DbType.Int32).Value = mDataCollectorRecordId;
        mDbCommand.AddParameter("@mRecordId", DbType.Int32).Value = mClientRecordId;
        mDbCommand.AddParameter("@mColumn", DbType.Int32).Value = mColumn;
        mDbCommand.AddParameter("@mStreamControlType", DbType.Int32).Value = 54;

        return FormatFlags(DBMgr.GetArray(mDbCommand, mDbCommand.CommandText)).ToString();
    }

    public string DescribeSaved()
    {
        mDbCommand.CommandText = "SELECT s.Index_, s.CanEdit, s.CanStart, s.CanStop, s.Enabled FROM StreamDataCollectorControlStatus s JOIN StreamControl sc on s.StreamControlId = sc.RecordID WHERE s.StreamDataCollectorControlId = @StreamDataCollectorControlId AND sc.StreamId = @mRecordId AND sc.Channel = @mColumn AND sc.StreamControlTypeId = @mStreamControlType";

        mDbCommand.Parameters.Clear();
        mDbCommand.AddParameter("@StreamDataCollectorControlId", DbType.Int32).Value = mDataCollectorRecordId;
        mDbCommand.AddParameter("@mRecordId", DbType.Int32).Value = mClientRecordId;
        mDbCommand.AddParameter("@mColumn", DbType.Int32).Value = mColumn;
        mDbCommand.AddParameter("@mStreamControlType", DbType.Int32).Value = 54;

        return FormatFlags(DBMgr.GetArray(mDbCommand, mDbCommand.CommandText)).ToString();
    }

    /// <summary>
    /// Fills the combo box from mDevice, then copies any saved row into the controls. The casts
    /// expect GetArray to return the index as int and the flags as bool.
    /// </summary>
    private void SetValuesToControls()
    {
        mDbCommand.CommandText = "SELECT s.Index_, s.CanEdit, s.CanStart, s.CanStop, s.Enabled FROM StreamDataCollectorControlStatus s JOIN StreamControl sc on s.StreamControlId = sc.RecordID WHERE s.StreamDataCollectorControlId = @StreamDataCollectorControlId AND sc.StreamId = @mRecordId AND sc.Channel = @mColumn AND sc.StreamControlTypeId = @mStreamControlType";

        // ComboBox initialization
        CmbDataCollectorList.Items.AddRange(mDevice.Values.ToArray());
        // Starts with no selection, so nothing is chosen when no saved row exists.
        CmbDataCollectorList.SelectedIndex = -1;

        // data update needed to populat checkboxes and combobox
        mDbCommand.Parameters.Clear();
        mDbCommand.AddParameter("@StreamDataCollectorControlId", DbType.Int32).Value = mDataCollectorRecordId;
        mDbCommand.AddParameter("@mStreamControlType", DbType.Int32).Value = 54;
        mDbCommand.AddParameter("@mColumn", DbType.Int32).Value = mColumn;
        mDbCommand.AddParameter("@mRecordId", DbType.Int32).Value = mClientRecordId;

        System.Collections.Generic.List<object[]> oList = DBMgr.GetArray(mDbCommand, mDbCommand.CommandText);
        if (oList.Count != 0)
        {
            object[] inRow = oList[0];
            this.SetDeviceFromString((int)inRow[0]);
            Cb_canEdit.Checked = (bool)inRow[1];
            Cb_canStart.Checked = (bool)inRow[2];
            Cb_canStop.Checked = (bool)inRow[3];
            Cb_isEnabled.Checked = (bool)inRow[4];

        }
    }

    /// <summary>
    /// Selects the choice whose Index equals targetId. If there is no match, the current selection
    /// is left unchanged.
    /// </summary>
    private void SetDeviceFromString(int targetId)
    {
        var selec = mDevice.FirstOrDefault(kv => kv.Value.Index == targetId).Value;
        if (selec != null)
        {
            CmbDataCollectorList.SelectedItem = selec;
        }
    }

    /// <summary>
    /// Turns each dictionary key k into a choice with Index k - 1. For example, key 1 gives index
    /// 0, and the default keys 1..99 give indexes 0..98.
    /// </summary>
    private IEnumerable<UIDeviceData> GetChoices()
    {
        // When the dictionary comes back empty, the defaults below are added to that same
        // dictionary object.
        var region = mPair?.FetchRemoteDictionary(mClientRecordId) ?? new System.Collections.Generic.Dictionary<int, string>();

        // do not have any definition for devices - generate 1..99
        if (!region.Any())
        {
            string name = CultureResources.GetString(CultureResources.REGION_0_NAME_SHORT);
            for (int i = 1; i <= 99; i++)
            {
                region.Add(i, string.Format(name, i));
            }
        }

        // Sorting by key keeps the combo box in ascending index order.
        return region.OrderBy(kv => kv.Key).Select(kv => new UIDeviceData(kv.Key - 1, kv.Key - 1, kv.Value));
    }

    /// <summary>
    /// The summary string from SaveAndDescribe is discarded here; the callback lets the owner
    /// refresh its own display.
    /// </summary>
    private void btnSaveData_Click(object sender, EventArgs e)
    {
        SaveAndDescribe();
        mUpdate?.Invoke();
    }

    /// <summary>
    /// Deletes the stored rows for this stream, channel and control type, resets the controls and
    /// runs the callback.
    /// </summary>
    private void btnClear_Click(object sender, EventArgs e)
    {
        mDbCommand.CommandText = "DELETE FROM StreamDataCollectorControlStatus WHERE StreamDataCollectorControlId = @StreamDataCollectorControlId AND StreamControlId IN (SELECT sc.RecordID FROM StreamControl sc WHERE sc.StreamId = @mRecordId AND sc.Channel = @mColumn AND sc.StreamControlTypeId = @mStreamControlType);";
        mDbCommand.Parameters.Clear();
        mDbCommand.AddParameter("@StreamDataCollectorControlId", DbType.Int32).Value = mDataCollectorRecordId;
        mDbCommand.AddParameter("@mRecordId", DbType.Int32).Value = mClientRecordId;
        mDbCommand.AddParameter("@mColumn", DbType.Int32).Value = mColumn;
        mDbCommand.AddParameter("@mStreamControlType", DbType.Int32).Value = 54;
        mDbCommand.ExecuteNonQuery();

        // With nothing selected, a following Save returns early and writes nothing until a device
        // is chosen again.
        CmbDataCollectorList.SelectedItem = null;
        Cb_canEdit.Checked = false;
        Cb_canStart.Checked = false;
        Cb_canStop.Checked = false;
        Cb_isEnabled.Checked = false;

        mUpdate?.Invoke();
    }
}
