/*
 * Builds the list controls, the dialog and the helpers used to set up zones, device nodes and
 * wireless sensors in a configuration database. The two DGPBaseItemList subclasses fill a
 * tree-node collection with one data tag per item, taken either from a fixed count or from query
 * rows. Each subclass overrides GetSensorName to describe a zone using the table settings kept in
 * mExtraData. WirelessSettingsDialog loads enum-backed choices in LoadOptions and presets them
 * from an existing row in ApplyDatabaseValues. On validation it either updates that row or inserts
 * one row per extra sensor number. DeviceRangeLoader, ZoneSettings and PanelMapping turn database
 * rows or XML nodes into lookup values.
 */
using System;
using System.Windows.Forms;
using System.Xml;
using System.Xml.Serialization;
using System.ComponentModel;
using System.Data;
using System.Collections.Generic;
using Common = ZalvaRel.Configuration;
using Classic.Config;
using System.Data.Common;
using System.Drawing.Design;
using System.Collections;
using System.Globalization;
using Classic.Utilities;
using UdPluginApi;
using Classic.Utilities.Configuration;
using Classic.ConfigurationControl.DGP;

/// <summary>
/// Lists zones 0 to mCount-1 as tree nodes whose tags carry the zone index as Id and Ord, with
/// captions from GetZoneCaption.
/// </summary>
internal sealed class DeviceZoneListControl : DGPBaseItemList
{
    /// <summary>
    /// Designer container, created in InitializeComponent and disposed in Dispose when disposing is
    /// true.
    /// </summary>
    System.ComponentModel.IContainer _components;

    public DeviceZoneListControl(UdPluginApi.Utilities.IUdFailureLog failureLog, DGPItemData controlData, IDbCommand dbComm, ZalvaRel.Configuration.XmlPropertyParser _propParser, ZalvaRel.Configuration.TypeMaker typeMaker, ZalvaRel.Configuration.TypeEditorClass _typeEditor)
        : base(failureLog, controlData, dbComm, _propParser, typeMaker, GetText, _typeEditor)
    {
        InitializeComponent();
    }

    /// <summary>
    /// Identity translator handed to the base constructor, so text passes through unchanged.
    /// </summary>
    private static string GetText(string text) { return text; }

    protected override TreeNodeCollection GenerateTreeNodeCollection()
    {
        TreeNode node = new TreeNode();
        // mExtraData is rebuilt on every call, and GetSensorName reads these same fields, so it
        // depends on them having been set here or earlier.
        mExtraData = new Common.TTableData();
        mExtraData.keyValuesList = new List<long>();
        // The key list holds a single value, the DGP id, which later code reads as
        // keyValuesList[0].
        mExtraData.keyValuesList.Add(mDGPId);
        mExtraData.keyFieldName = mKeyFieldName;
        mExtraData.selectedFieldName = mSelectedFieldName;
        mExtraData.tableName = mTableName;

        // With mCount 3 this yields nodes with Ids "0", "1" and "2"; an mCount of zero or less
        // gives an empty collection.
        for (int i = 0; i < mCount; i++)
        {
            TreeNode work_node = new TreeNode();

            Common.TPropertyData propertyData = new Common.TPropertyData();

            int j = i;

            propertyData.Caption = GetZoneCaption(i);
            propertyData.Type = mTypeName;
            propertyData.Id = j.ToString();
            propertyData.Ord = j;
            propertyData.Editor = mTypeName;

            work_node.Tag = propertyData;

            node.Nodes.Add(work_node);
        }

        // The caller receives the child collection of a temporary parent node, and the nodes stay
        // attached to that parent.
        return node.Nodes;
    }

    protected override string GetSensorName(int zone)
    {
        // Maps the first column of the matched row, which must be 0 to 6, to the name of the type
        // whose enum names the second column; any other value makes the lookup throw
        // KeyNotFoundException.
        Dictionary<int, string> selDLList = new Dictionary<int, string>();
        selDLList.Add(0, "[Kkny<16>ß>Ú.SelDlyDf]");
        selDLList.Add(1, "[Kkny<16>ß>Ú.SelDlyA]");
        selDLList.Add(2, "[Kkny<16>ß>Ú.SelDlyB]");
        selDLList.Add(3, "[Kkny<16>ß>Ú.SelDlyC]");
        selDLList.Add(4, "[Kkny<16>ß>Ú.SelDlyD]");
        selDLList.Add(5, "[Kkny<16>ß>Ú.SelDlyI]");
        selDLList.Add(6, "[Kkny<16>ß>Ú.SelDlyO]");

        List<object[]> list = null;

        string szSQLTxt = string.Format("SELECT PanelID, {0} FROM {1} WHERE {2} = {3} AND {4} = {5}",
            mExtraData.tableName,
            mExtraData.keyFieldName,
            mExtraData.keyValuesList[0].ToString(),
            mExtraData.selectedFieldName,
            zone);

        list = Common.DBMgr.GetArray(mDbComm, szSQLTxt);

        string selDLName = string.Empty;
        // When no row matches, the result is an empty string; otherwise only the first row is
        // used.
        if (list.Count > 0)
        {
            // Enum.GetName returns null for a value with no named constant, and string.Format
            // renders that null as empty text.
            selDLName = string.Format("{0} {1}, {2} {3}",
                CultureResources.GetString("STR54"),
                Enum.GetName(mTypeMaker.GetDefType("TPortIDGrp"), list[0][0]),
                CultureResources.GetString("STR943"),
                Enum.GetName(mTypeMaker.GetDefType(selDLList[(int)list[0][0]]), list[0][1]));
        }

        return selDLName;
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing && (_components != null))
        {
            _components.Dispose();
        }
        base.Dispose(disposing);
    }

    private void InitializeComponent()
    {
        this._components = new System.ComponentModel.Container();
        this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
    }
}

/// <summary>
/// Lists devices for one panel, either from RSRSensor rows or from RSR rows followed by RSRDigital
/// rows, depending on the flag given at construction.
/// </summary>
internal sealed class DeviceNodeListControl : DGPBaseItemList
{
    System.ComponentModel.IContainer _components;

    /// <summary>
    /// With no wildcard in the pattern, LIKE here matches the panel id text as a whole; rows come
    /// back ordered by PhysPortNo.
    /// </summary>
    private string szSQLSelectDevInfo = "SELECT TGUID FROM RSR WHERE PortNo like '{0}' ORDER BY PhysPortNo";
    private string szSQLSelectDevInfoEx = "SELECT TGUID FROM RSRDigital WHERE PortNo like '{0}' ORDER BY PhysPortNo";
    private string szSQLSelectDevInfo2 = "SELECT RSRGUID FROM RSRSensor WHERE PortNo = {0} ORDER BY PhysPortNo";
    /// <summary>
    /// Placeholders take the DGP id, the sensor number and a table whose PortNo values limit the
    /// ports searched.
    /// </summary>
    private string szSQLSelectMDSensor = "SELECT SelDlyA, SelDlyB FROM MDSensor WHERE TGUID = {0} AND SeSnsrNo = {1} AND PortNo IN (SELECT PortNo FROM {2})";

    /// <summary>
    /// panelId2 is copied from controlData.panelID and fills the {0} of every device query;
    /// useAlternateLoad selects the RSRSensor path.
    /// </summary>
    protected int panelId2;
    protected bool useAlternateLoad;

    /// <summary>
    /// Unlike the zone list, this constructor does not call InitializeComponent, so _components
    /// stays null and Dispose skips it.
    /// </summary>
    public DeviceNodeListControl(UdPluginApi.Utilities.IUdFailureLog failureLog, DGPItemData controlData, DbCommand dbComm, ZalvaRel.Configuration.XmlPropertyParser _propParser, ZalvaRel.Configuration.TypeMaker typeMaker, bool dgpZone)
        : base(failureLog, controlData, dbComm, _propParser, typeMaker, null, null)
    {
        panelId2 = controlData.panelID;
        useAlternateLoad = dgpZone;
    }

    protected override TreeNodeCollection GenerateTreeNodeCollection()
    {
        TreeNode node = new TreeNode();
        mExtraData = new Common.TTableData();
        mExtraData.keyValuesList = new List<long>();
        mExtraData.keyValuesList.Add(mDGPId);
        mExtraData.keyFieldName = mKeyFieldName;
        mExtraData.selectedFieldName = mSelectedFieldName;
        mExtraData.tableName = mTableName;

        // The alternate path tags nodes with TPropertyData; the other path tags them with
        // TDeviceNodeData.
        if (useAlternateLoad)
        {
            string szSQLText = string.Format(szSQLSelectDevInfo2, panelId2);

            List<object[]> list = Common.DBMgr.GetArray(mDbComm, szSQLText);

            for (int i = 0; i < list.Count; i++)
            {
                object[] item = list[i];
                TreeNode node_child = new TreeNode();

                Common.TPropertyData propertyData = new Common.TPropertyData();

                // The caption is the resource text for "Device" plus mDevType, followed by the id;
                // mDevType 2 and id 17 give the text of "Device2" followed by " 17".
                string device = string.Format("Device{0}", mDevType);
                propertyData.Caption = string.Format("{0} {1}", CultureResources.GetString(device), item[0].ToString());
                propertyData.Type = mTypeName;
                propertyData.Id = item[0].ToString();
                // The (int) cast unboxes, so the column must come back as a boxed int; a long or
                // decimal value throws InvalidCastException.
                propertyData.Ord = (int)item[0];
                propertyData.Editor = mTypeName;

                node_child.Tag = propertyData;

                node.Nodes.Add(node_child);
            }
        }
        else
        {
            string str = string.Format(this.szSQLSelectDevInfo, panelId2);
            List<object[]> list = Common.DBMgr.GetArray(mDbComm, str);

            for (int i = 0; i < list.Count; i++)
            {
                object[] item = list[i];
                TreeNode node_child = new TreeNode();

                Classic.Utilities.Configuration.TDeviceNodeData sNodeData = new Classic.Utilities.Configuration.TDeviceNodeData();

                string device = string.Format("Device{0}", mDevType);
                sNodeData.Caption = string.Format("{0} {1}", CultureResources.GetString(device), item[0].ToString());
                sNodeData.Type = mTypeName;
                sNodeData.Id = item[0].ToString();
                sNodeData.Ord = (int)item[0];
                sNodeData.Editor = mTypeName;

                node_child.Tag = sNodeData;
                node.Nodes.Add(node_child);
            }

            // Digital devices are appended after all RSR devices, so they always appear last in
            // the list.
            string szSQLText = string.Format(szSQLSelectDevInfoEx, panelId2);
            List<object[]> extendedRows = Common.DBMgr.GetArray(mDbComm, szSQLText);

            for (int i = 0; i < extendedRows.Count; i++)
            {
                object[] item = extendedRows[i];
                TreeNode node_child = new TreeNode();

                Classic.Utilities.Configuration.TDeviceNodeData sNodeData = new Classic.Utilities.Configuration.TDeviceNodeData();

                string device = string.Format("Device{0}", mDevType);
                sNodeData.Caption = string.Format("{0} {1}", CultureResources.GetString(device), item[0].ToString());
                sNodeData.Type = mTypeName;
                sNodeData.Id = item[0].ToString();
                sNodeData.Ord = (int)item[0];
                sNodeData.Editor = mTypeName;

                node_child.Tag = sNodeData;

                node.Nodes.Add(node_child);
            }
        }

        return node.Nodes;
    }

    /// <summary>
    /// Returns the first matching MDSensor row as "SelDlyA, SelDlyB", for example "3, 5", or an
    /// empty string when no row matches.
    /// </summary>
    protected override string GetSensorName(int zone)
    {
        string szSQLText = string.Format(szSQLSelectMDSensor, mDGPId, zone, mTableName);

        List<object[]> list = Common.DBMgr.GetArray(mDbComm, szSQLText);

        if (list.Count == 0)
        {
            return string.Empty;
        }

        object[] res = list[0];
        string selDLName = string.Format("{0}, {1}", res[0], res[1]);

        int delayB = (int)res[1];
        int delayA = (int)res[0];

        return selDLName;
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing && (_components != null))
        {
            _components.Dispose();
        }
        base.Dispose(disposing);
    }

    private void InitializeComponent()
    {
        this._components = new System.ComponentModel.Container();
        this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
    }
}

/// <summary>
/// Finds the network address range of a panel's device and lists the ports that fall within it.
/// </summary>
internal sealed class DeviceRangeLoader
{
    internal IDbCommand command;

    internal int panelNo;
    internal string locationQuery = "SELECT PortNo FROM {0} where PortNo between {1} and {2} and iPort = {3}";

    internal DeviceRangeLoader(IDbCommand com, int panelId)
    {
        command = com;
        panelNo = panelId;
    }

    /// <summary>
    /// Reads the keypad and device numbers from DevLocat joined to Panel, then loads the panel
    /// model data by keypad number. It then takes the first Network DeviceAddress entry whose
    /// DeviceNo equals that device number and derives the address range from it.
    /// </summary>
    public List<DeviceOption> GetDeviceRange()
    {
        int keypadNo = 0;
        int devNo = 0;
        int startAdr = 0;
        int endAdr = 0;
        string szSQLText = string.Format("SELECT T2.KeypadNo, T1.DevNo, T1.StartAdr FROM DevLocat AS T1 INNER JOIN Panel AS T2 ON T1.TPanelID = T2.PanelID WHERE T1.PanelID = " + panelNo.ToString());
        List<object[]> list = Common.DBMgr.GetArray(command, szSQLText);
        // With no DevLocat row, keypadNo and devNo both stay 0, and the model lookup runs for
        // keypad 0.
        if (list.Count > 0)
        {
            keypadNo = (int)list[0][0];
            devNo = (int)list[0][1];
        }

        Common.DeviceItemData panelData = PanelModelData.GetPanelData(command, keypadNo);
        // Casting to object forces a reference comparison, bypassing any overloaded == on
        // DeviceItemData.
        if ((object)panelData == null)
        {
            throw new Exception("Can not get port no for this panel. Panel may be not configed in DevLocat.");
        }

        List<DeviceOption> devices = new List<DeviceOption>();

        foreach (Common.DeviceLocation address in PanelModelData.GetLocationDevice(panelData, PanelModelData.xmlNameSpacePrefix, PanelModelData.xmlLocationNameSpace).Get("DeviceAddress"))
        {
            if (address.Location.Equals(Common.ELocation.Network) && address.DeviceNo == devNo)
            {
                // With DeviceNo 2, ItemsCount 8 and StartGlobalNo 1, startAdr is 1*8+1 = 9 and
                // endAdr is 9+8-1 = 16.
                startAdr = (address.DeviceNo - 1) * address.ItemsCount + address.StartGlobalNo;
                endAdr = startAdr + address.ItemsCount - 1;
                break;
            }
        }

        // If no entry matched (both values 0) or ItemsCount is 1 (start equals end), no query runs
        // and an empty list is returned.
        if (startAdr < endAdr)
        {
            szSQLText = string.Format(this.locationQuery, startAdr, endAdr, keypadNo);
            devices = new List<DeviceOption>();
            list = Common.DBMgr.GetArray(command, szSQLText);
            for (int i = 0; i < list.Count; i++)
            {
                DeviceOption sectAddr = new DeviceOption(Convert.ToInt32(list[i][0]), Convert.ToString(list[i][0]) + "." + Convert.ToString(list[i][1]));
                devices.Add(sectAddr);
            }
        }

        return devices;
    }
}

/// <summary>
/// Dialog for adding or editing a wireless sensor row. _focusPanel, filled from TExpSensor, sets
/// how many following sensor numbers get rows. _ddl2, filled from TSensorSelDelay, holds the delay
/// choice stored as FocusPanel and ESprv.
/// </summary>
internal sealed class WirelessSettingsDialog : EditDialogBase
{
    /// <summary>
    /// Enum types resolved in LoadOptions that supply the items of _focusPanel and _ddl2.
    /// </summary>
    Type mLocalType;
    Type mLocalType1;

    System.ComponentModel.IContainer _components;

    /// <summary>
    /// Takes the table, a field and its value, then a second field and its value; used to test
    /// whether a row already exists.
    /// </summary>
    private string szSQLModifySensor = "SELECT * FROM {0} WHERE {1} = {2} AND {3} = {4}";

    private System.Windows.Forms.ComboBox _focusPanel;
    private System.Windows.Forms.Label _labelExpSnsr;
    private System.Windows.Forms.ComboBox _ddl2;
    private System.Windows.Forms.Label _labelDLTime;


    /// <summary>
    /// Builds only the controls; no data item, table or database command is set.
    /// </summary>
    public WirelessSettingsDialog()
    {
        InitializeComponent();
    }

    /// <summary>
    /// mDataItem holds the field/value pairs that identify the edited row; mTableName is the table
    /// written to.
    /// </summary>
    public WirelessSettingsDialog(Dictionary<string, int> dataItem, string tableName, IDbCommand dbCommand, ZalvaRel.Configuration.TypeMaker typeMaker, Action onServiceFun)
        : base(dbCommand, typeMaker)
    {
        InitializeComponent();

        mDataItem = dataItem;
        mTableName = tableName;
        mOnServiceFun = onServiceFun;
    }

    /// <summary>
    /// Adding the three names to mFields after the base call makes ApplyDatabaseValues and
    /// CollectItemProps handle them. The wireless enum type is chosen by the sensor number, so
    /// mDataItem must contain SeSnsrNo.
    /// </summary>
    public override void LoadOptions()
    {
        base.LoadOptions();

        mFields.Add("FocusPanel");
        mFields.Add("TGUID");
        mFields.Add("SeSnsrNo");

        string type = DGPUtils.GetWirelessType(mDataItem["SeSnsrNo"], ref mDataBaseCommand);
        mWirelessType = mTypeMaker.GetDefType(type);
        // The cast requires the enum's underlying type to be int. Enum.GetValues sorts by unsigned
        // magnitude, so for non-negative values the first and last entries are the minimum and
        // maximum; an enum with no members throws IndexOutOfRangeException.
        int[] vArr = (int[])Enum.GetValues(mWirelessType);
        mMinCount = vArr[0];
        mMaxCount = vArr[vArr.Length - 1];

        mLocalType = mTypeMaker.GetDefType("TExpSensor");
        // Binding the enum array makes a combo's SelectedIndex equal to the position of the value
        // in that array.
        _focusPanel.DataSource = Enum.GetValues(mLocalType);

        mLocalType1 = mTypeMaker.GetDefType("TSensorSelDelay");
        _ddl2.DataSource = Enum.GetValues(mLocalType1);
    }

    /// <summary>
    /// When the base finds a row, _focusPanel is disabled so the sensor count cannot change for an
    /// existing sensor. _ddl2 is set from column 2, and _focusPanel is set to 0 or 3 from column 3
    /// read as a boolean. The indices depend on the column order of the base query.
    /// </summary>
    protected override List<object[]> ApplyDatabaseValues()
    {
        List<object[]> dataList = base.ApplyDatabaseValues();
        if (dataList.Count > 0)
        {
            _focusPanel.Enabled = false;
            foreach (string str in mFields)
            {
                if (str.Equals("FocusPanel", StringComparison.InvariantCultureIgnoreCase))
                {
                    // SelectedIndex throws ArgumentOutOfRangeException if the stored value is
                    // outside the item range of _ddl2.
                    _ddl2.SelectedIndex = (int)dataList[0][2];
                }
                else if (str.Equals("TGUID", StringComparison.InvariantCultureIgnoreCase))
                {
                    // Convert.ToBoolean treats any nonzero number as true, which selects index 3.
                    if (!Convert.ToBoolean(dataList[0][3]))
                        _focusPanel.SelectedIndex = 0;
                    else
                        _focusPanel.SelectedIndex = 3;
                }
            }
        }
        return dataList;
    }

    /// <summary>
    /// Returns one dictionary per row to insert: the sensor itself plus one for each following
    /// number up to _focusPanel.SelectedIndex. It returns null if any of those following numbers
    /// already exists, and OperationChange treats null as failure.
    /// </summary>
    protected override List<IDictionary<string, object>> CollectItemProps()
    {
        Dictionary<string, object> dataDic;

        int i, n;

        List<IDictionary<string, object>> dataList = new List<IDictionary<string, object>>();

        if (_focusPanel.SelectedIndex > 0)
        {
            string s = string.Empty;
            // For sensor 10 with index 2, this checks for existing rows with numbers 11 and 12.
            for (n = 1; n <= _focusPanel.SelectedIndex; n++)
            {
                // Looks for an existing row with the same TGUID and the following sensor number.
                s = string.Format(this.szSQLModifySensor, mTableName, "SeSnsrNo", mDataItem["SeSnsrNo"] + n, "TGUID", mDataItem["TGUID"]);
                List<object[]> list = Common.DBMgr.GetArray(mDataBaseCommand, s);
                if (list.Count > 0)
                {
                    return null;
                }
            }
        }

        // Continuing the example, this produces rows whose SeSnsrNo values are 10, 11 and 12;
        // every other mDataItem value is copied unchanged.
        for (i = 0; i <= _focusPanel.SelectedIndex; i++)
        {
            dataDic = new Dictionary<string, object>();

            foreach (KeyValuePair<string, int> pair in mDataItem)
            {
                if (i == 0)
                {
                    dataDic.Add(pair.Key, pair.Value);
                }
                else if (pair.Key.Equals("SeSnsrNo", StringComparison.InvariantCultureIgnoreCase))
                {
                    dataDic.Add(pair.Key, pair.Value + i);
                }
                else
                {
                    dataDic.Add(pair.Key, pair.Value);
                }
            }

            foreach (string str in mFields)
            {
                // Keys already filled from mDataItem are skipped, so the TGUID and SeSnsrNo
                // branches below add values only when mDataItem lacks those keys.
                if (dataDic.ContainsKey(str))
                    continue;
                if (str.Equals("WirelessType", StringComparison.InvariantCultureIgnoreCase))
                {
                    // Enum.Parse throws ArgumentException if the combo text is not a member name
                    // of the wireless type.
                    int wirType = (int)Enum.Parse(mWirelessType, _wirelessType.Text);
                    dataDic.Add(str, wirType);
                }
                else if (str.Equals("RfGrpID", StringComparison.InvariantCultureIgnoreCase))
                {
                    // The group is read as hex without a "0x" prefix, so "1A" becomes 26.
                    int wirGroup = int.Parse(_wirelessGroup.Text, System.Globalization.NumberStyles.AllowHexSpecifier);
                    dataDic.Add(str, wirGroup);
                }
                else if (str.Equals("FocusPanel", StringComparison.InvariantCultureIgnoreCase))
                {
                    dataDic.Add("FocusPanel", _ddl2.SelectedIndex);
                }
                else if (str.Equals("TGUID", StringComparison.InvariantCultureIgnoreCase))
                {
                    // Only the first row of a multi-row insert gets 1; all other rows get 0.
                    if (i == 0 && _focusPanel.SelectedIndex > 0)
                        dataDic.Add("TGUID", 1);
                    else
                        dataDic.Add("TGUID", 0);
                }
                else if (str.Equals("SeSnsrNo", StringComparison.InvariantCultureIgnoreCase))
                {
                    if (i == 0)
                    {
                        dataDic.Add("SeSnsrNo", 0);
                    }
                    else
                    {
                        dataDic.Add("SeSnsrNo", 1);
                    }
                }
            }
            dataList.Add(dataDic);
        }
        return dataList;
    }

    /// <summary>
    /// SET fragment for the update; a delay index of 2 gives "ESprv = 2".
    /// </summary>
    protected override string GetUpdateValue()
    {
        return string.Format("ESprv = {0}", _ddl2.SelectedIndex);
    }

    /// <summary>
    /// Returns empty when the base text is empty; otherwise it formats the base text with the
    /// STR1721 label and the text of _ddl2.
    /// </summary>
    public override string GetDisplayText()
    {
        string result = base.GetDisplayText();
        if (result.Length > 0)
        {
            return string.Format("{0}, SL={1}, {2}={3}",
                result,
                CultureResources.GetString("STR1721"), _ddl2.Text);
        }
        return string.Empty;
    }

    /// <summary>
    /// On failure the message is shown, DialogResult None keeps the dialog open, and mAddBtn is
    /// set. The base validation runs in both cases.
    /// </summary>
    protected override void ValidateSelection()
    {
        if (!OperationChange(_userCtrl.ReadOnly))
        {
            MessageBox.Show(this, CultureResources.GetString("STR1397"),
                CultureResources.GetString("STR310"),
                MessageBoxButtons.OK, MessageBoxIcon.Hand, MessageBoxDefaultButton.Button1);
            this.DialogResult = DialogResult.None;
            mAddBtn = true;
        }
        base.ValidateSelection();
    }

    /// <summary>
    /// Receives _userCtrl.ReadOnly. When true, the existing row is updated with GetUpdateValue and
    /// SaveItemProps. When false, each dictionary from CollectItemProps is inserted through the
    /// shared command.
    /// </summary>
    private bool OperationChange(bool addItem)
    {
        if (addItem)
        {
            string szSQLCmdText = Common.SqlCommandBuilder.BuildUpdateSQLCommand(mTableName, GetUpdateValue(), SaveItemProps());
            Common.DBMgr.ModifyData(mDataBaseCommand, szSQLCmdText);
            return true;
        }
        List<IDictionary<string, object>> newItems = CollectItemProps();

        if (newItems == null)
        {
            return false;
        }
        // Parameters are cleared in finally so values added by PrepareInsertSQLCommand do not
        // carry over to the next use of mDataBaseCommand. An exception partway through leaves
        // earlier inserts in place and still propagates.
        try
        {
            foreach (IDictionary<string, object> dic in newItems)
            {
                Common.SqlCommandBuilder.PrepareInsertSQLCommand(mDataBaseCommand, mTableName, dic);
                mDataBaseCommand.ExecuteNonQuery();
            }
        }
        finally
        {
            mDataBaseCommand.Parameters.Clear();
        }
        return true;
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing && (_components != null))
        {
            _components.Dispose();
        }
        base.Dispose(disposing);
    }

    /// <summary>
    /// Each SetChildIndex(…, 0) moves a control to the front, so the last one, _labelDLTime, ends
    /// up topmost; _number, _userCtrl, _wirelessGroup and _wirelessType come from EditDialogBase.
    /// </summary>
    private void InitializeComponent()
    {
        System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(WirelessSettingsDialog));
        this._focusPanel = new System.Windows.Forms.ComboBox();
        this._labelExpSnsr = new System.Windows.Forms.Label();
        this._ddl2 = new System.Windows.Forms.ComboBox();
        this._labelDLTime = new System.Windows.Forms.Label();
        this.SuspendLayout();
        // 
        // _focusPanel
        // 
        this._focusPanel.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
        this._focusPanel.FormattingEnabled = true;
        resources.ApplyResources(this._focusPanel, "_focusPanel");
        this._focusPanel.Name = "_focusPanel";
        // 
        // _labelExpSnsr
        // 
        resources.ApplyResources(this._labelExpSnsr, "_labelExpSnsr");
        this._labelExpSnsr.Name = "_labelExpSnsr";
        // 
        // _ddl2
        // 
        this._ddl2.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
        this._ddl2.FormattingEnabled = true;
        resources.ApplyResources(this._ddl2, "_ddl2");
        this._ddl2.Name = "_ddl2";
        // 
        // _labelDLTime
        // 
        resources.ApplyResources(this._labelDLTime, "_labelDLTime");
        this._labelDLTime.Name = "_labelDLTime";
        // 
        // WirelessSettingsDialog
        // 
        resources.ApplyResources(this, "$this");
        this.Controls.Add(this._labelDLTime);
        this.Controls.Add(this._ddl2);
        this.Controls.Add(this._focusPanel);
        this.Controls.Add(this._labelExpSnsr);
        this.Name = "WirelessSettingsDialog";
        this.Controls.SetChildIndex(this._number, 0);
        this.Controls.SetChildIndex(this._userCtrl, 0);
        this.Controls.SetChildIndex(this._wirelessGroup, 0);
        this.Controls.SetChildIndex(this._wirelessType, 0);
        this.Controls.SetChildIndex(this._labelExpSnsr, 0);
        this.Controls.SetChildIndex(this._focusPanel, 0);
        this.Controls.SetChildIndex(this._ddl2, 0);
        this.Controls.SetChildIndex(this._labelDLTime, 0);
        this.ResumeLayout(false);
        this.PerformLayout();
    }
}

/// <summary>
/// Validate accepts whatever DateTime.TryParse accepts in the current culture; conversion is
/// reported as possible for every type.
/// </summary>
internal sealed class DateTimeStringConverter : Common.StringConverterValidate
{
    public DateTimeStringConverter() { }

    public override bool Validate(Common.PropBag context, string value)
    {
        DateTime temp;

        return DateTime.TryParse(value, out temp);
    }

    public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
    {
        return true;
    }

    public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
    {
        return true;
    }

    public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
    {
        DateTime time;

        // A DBNull value is shown as today's date; the result is a short date string in the
        // current culture, and the culture argument is not used.
        if (value is System.DBNull)
        {
            time = DateTime.Now;
        }
        else
        {
            time = Convert.ToDateTime(value);
        }

        return time.ToShortDateString();
    }

    public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
    {
        // Strings go through Convert.ToDateTime, which throws FormatException on unparseable text;
        // other types are passed to the base converter.
        if (value is string)
        {
            return Convert.ToDateTime(value);
        }

        return base.ConvertFrom(context, culture, value);
    }
}

/// <summary>
/// Holds five integers, with built-in defaults or values read from XML, and returns one of them per
/// device model.
/// </summary>
internal sealed class ZoneSettings
{
    int _SQ_SL;
    int _SA_SL;
    int _SC_SL;
    int _SSC_SL;
    int _VC_SL;

    public ZoneSettings()
    {
        SetFirstValue(50);
        SetSecondValue(74);
        SetThirdValue(10);
        SetFourthValue(10);
        SetFifthValue(24);
    }

    /// <summary>
    /// Unknown child elements are ignored, and a value whose element is missing stays 0, because
    /// this constructor does not apply the defaults. If a name repeats, the last one wins;
    /// non-numeric text throws FormatException.
    /// </summary>
    public ZoneSettings(System.Xml.XmlNode node)
    {
        foreach (XmlNode activityNode in node.ChildNodes)
        {
            switch (activityNode.Name)
            {
                case ("SQSL"):
                    SetFirstValue(int.Parse(activityNode.InnerText));
                    break;
                case ("SASL"):
                    SetSecondValue(int.Parse(activityNode.InnerText));
                    break;
                case ("SCSL"):
                    SetThirdValue(int.Parse(activityNode.InnerText));
                    break;
                case ("SSCSL"):
                    SetFourthValue(int.Parse(activityNode.InnerText));
                    break;
                case ("VCSL"):
                    SetFifthValue(int.Parse(activityNode.InnerText));
                    break;
            }
        }
    }

    public int FirstValue()
    {
        return _SQ_SL;
    }

    private void SetFirstValue(int value)
    {
        _SQ_SL = value;
    }

    public int SecondValue()
    {
        return _SA_SL;
    }

    private void SetSecondValue(int value)
    {
        _SA_SL = value;
    }

    public int ThirdValue()
    {
        return _SC_SL;
    }

    private void SetThirdValue(int value)
    {
        _SC_SL = value;
    }

    public int FourthValue()
    {
        return _SSC_SL;
    }

    private void SetFourthValue(int value)
    {
        _SSC_SL = value;
    }

    public int FifthValue()
    {
        return _VC_SL;
    }

    private void SetFifthValue(int value)
    {
        _VC_SL = value;
    }

    /// <summary>
    /// Any device model not listed returns -1.
    /// </summary>
    public int GetValueForDevice(Classic.Utilities.ATSDevices prodId)
    {
        switch (prodId)
        {
            case Classic.Utilities.ATSDevices.ST4120:
                return FirstValue();
            case Classic.Utilities.ATSDevices.ST4560CP:
                return SecondValue();
            case Classic.Utilities.ATSDevices.ST4240:
                return ThirdValue();
            case Classic.Utilities.ATSDevices.ST2902:
                return FourthValue();
            case Classic.Utilities.ATSDevices.ST1640E:
                return FifthValue();
            default:
                return -1;
        }
    }
}

internal sealed partial class PanelMapping
{
    /// <summary>
    /// _sensors comes from the TotNoOfSelDelay attribute and is what GetPanelNumber returns; _zones
    /// is keyed by each entry's iZoneNo.
    /// </summary>
    readonly int _sensors;
    readonly IDictionary<int, MappingEntry> _zones;

    /// <summary>
    /// Only ST_ZONEDELAYMATRIX elements become entries; text, whitespace and comment nodes are
    /// skipped. A repeated iZoneNo makes Dictionary.Add throw ArgumentException, and a missing
    /// attribute throws NullReferenceException on .Value.
    /// </summary>
    internal PanelMapping(XmlNode node)
    {
        _zones = new Dictionary<int, MappingEntry>();
        _sensors = int.Parse(node.Attributes["TotNoOfSelDelay"].Value);
        foreach (XmlNode zoneNode in node.ChildNodes)
        {
            if (zoneNode.NodeType == XmlNodeType.Comment || zoneNode.LocalName != "ST_ZONEDELAYMATRIX")
            {
                continue;
            }

            MappingEntry zc = new MappingEntry(zoneNode);
            _zones.Add(zc.entryId, zc);
        }
    }

    internal int GetPanelNumber()
    {
        return _sensors;
    }

    /// <summary>
    /// Returns null for a zone with no entry; otherwise the entry resolves the delay choice.
    /// </summary>
    internal SlotSet FindEntryValue(int zone, int selDelay)
    {
        MappingEntry zonec;
        if (!_zones.TryGetValue(zone, out zonec))
        {
            return null;
        }

        return zonec.GetValue(selDelay);
    }

    #region Nested type: MappingEntry

    private sealed partial class MappingEntry
    {
        internal readonly int entryId;
        readonly int defaultDelay;
        readonly int defaultSlots;
        readonly int outputDelay;
        readonly int outputSlots;
        readonly int programDelay;
        readonly int programSlots;
        readonly int detectorDelay;
        readonly int detectorSlots;

        /// <summary>
        /// Every listed attribute must be present, or reading .Value throws NullReferenceException.
        /// </summary>
        internal MappingEntry(XmlNode node)
        {
            entryId = int.Parse(node.Attributes["iZoneNo"].Value);
            defaultDelay = Parse(node.Attributes["dwDefDly"].Value);
            outputDelay = Parse(node.Attributes["dwOutputDly"].Value);
            programDelay = Parse(node.Attributes["dwPgmDly"].Value);
            detectorDelay = Parse(node.Attributes["dwDetectorDlyEx"].Value);
            defaultSlots = Prepare(node.Attributes["SadDef"].Value);
            outputSlots = Prepare(node.Attributes["SadOutput"].Value);
            programSlots = Prepare(node.Attributes["SadPgm"].Value);
            detectorSlots = Prepare(node.Attributes["SadBlindDetectEx"].Value);
        }
    }

    #endregion
}
