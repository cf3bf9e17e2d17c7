/*
 * Edits one device configuration record through a property grid and writes changes straight back
 * to the database over one shared IDbCommand. The constructor loads the panel's model data and
 * firmware version and builds from them the TypeMaker and XmlPropertyParser that every
 * PropertyBuilder here uses. SelectProperty caches a builder per node key, finds or creates the
 * record, fills the builder from it and binds its property bag to the grid, keeping a
 * PropertyContext in the grid's Tag. Each grid edit then stores the value, reloads the properties
 * twice around the gray-out defaults, removes related device rows, runs the command callback and
 * refreshes the CDC4 entries. Subclasses supply SaveChanges and may override record lookup,
 * creation and refresh.
 */
using ZENBEZA.Config;
using ZENBEZA.Utilities;
using ZENBEZA.Utilities.common;
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Data;
using UdPluginApi;
using UdPluginApi.Utilities;
using ZalvaRel;
using ZalvaRel.Configuration;
using ZalvaRel.Extensions;
using System.Collections;
using System.Globalization;

internal abstract class DevicePropertyDialog : System.Windows.Forms.Form
{
    /// <summary>
    /// Every query in this class and its subclasses runs on this one command, so each method resets
    /// CommandText and clears Parameters before adding its own; no call may count on what a
    /// previous one left behind.
    /// </summary>
    protected readonly IDbCommand Command;

    /// <summary>
    /// Taken from the constructor's _f_panelid; it selects DeviceItem and is passed to each
    /// PropertyBuilder, to access limits and to device row deletion.
    /// </summary>
    protected readonly int DeviceNumber;

    protected readonly int PanelId;

    protected readonly DgpPageKind PanelKind;

    protected readonly int ConfigId;

    /// <summary>
    /// Maker and PropertyParser are both chosen by the panel model from the same firmware version
    /// and extra class for the panel kind.
    /// </summary>
    protected readonly TypeMaker Maker;

    protected readonly XmlPropertyParser PropertyParser;

    protected readonly TypeEditorClass TypeEditors;                    // property class editor

    protected readonly DeviceItemData DeviceItem;         // Hold panel product line as well as fw data

    protected readonly PanelModelData PanelModel;

    protected readonly CDC4Devices DeviceTarget;

    /// <summary>
    /// Builders keyed by node key. GetPropertyBuilder and SetupPropertyBuilder add entries;
    /// EnsureRecord and InitPropertyGridAffected read them with the indexer, which throws
    /// KeyNotFoundException unless the key was added first, as BindPropertyGrid does.
    /// </summary>
    protected readonly Dictionary<string, PropertyBuilder> PropertyBuilders;

    /// <summary>
    /// Called once per grid edit, after a plain value is written and before the properties reload,
    /// with the descriptor, new value and node key; null skips it.
    /// </summary>
    protected Action<PropertySpecDescriptor, object, string> ValueChangedCallback = null;

    protected string SelectedValue;

    protected string SelectedKey;

    private readonly UdPluginApi.Utilities.IUdFailureLog disp;

    /// <summary>
    /// Invoked with Command after each grid edit and by subclasses on save; the constructor sets it
    /// to null.
    /// </summary>
    private Action<IDbCommand> _dataUpdater;

    private System.ComponentModel.IContainer components;

    protected System.Windows.Forms.TabControl MainTabs;

    protected System.Windows.Forms.TabPage PropertiesTab;

    protected System.Windows.Forms.Button ApplyButton;

    protected System.Windows.Forms.Button OkButton;

    protected System.Windows.Forms.PropertyGrid PropertyEditor;

    protected abstract void SaveChanges();

    /// <summary>
    /// Starting table and column names come from the string table; subclasses can replace them
    /// through the setters, and later queries read the current value.
    /// </summary>
    private string _sTableName = StringTable.GetString2(908917317);

    private string _sFKName = StringTable.GetString2(908915972);

    private string _sPKName = StringTable.GetString2(908904359);

    public DevicePropertyDialog(UdPluginApi.Utilities.IUdFailureLog disp, int _f_panelid, int rootNodeId, int shedId, IDbCommand _dbCommand, CDC4Devices lt, TypeEditorClass te)
    {
        this.disp = disp;
        // InitializeComponent must run before the tab and button texts are set at the end of the
        // constructor, since it creates those controls.
        this.InitializeComponent();

        this.Command = _dbCommand;

        this.DeviceNumber = _f_panelid;

        this.PanelId = rootNodeId;

        this.ConfigId = shedId;

        this.DeviceTarget = lt;

        this.DeviceItem = PanelModelData.GetPanelData(_dbCommand, _f_panelid);

        this.PanelModel = PanelModelData.ValueOf((ZENBEZA.Utilities.PanelModel)DeviceItem.Model);

        this.PanelKind = DeviceDataAccess.GetPanelModel(_dbCommand.Connection, rootNodeId);

        this.TypeEditors = te;

        string extDgpClass = PanelModelData.GetExtraClassForDgp((int)PanelKind);
        this.Maker = this.PanelModel.GetTypeMaker(disp, this.DeviceItem.FwVersion, extDgpClass);

        this.PropertyParser = this.PanelModel.GetPropertyParser(disp, this.DeviceItem.FwVersion, extDgpClass);

        this.PropertyBuilders = new Dictionary<string, PropertyBuilder>();

        ValueChangedCallback = null;
        SetCommandCallback(null);

        this.PropertiesTab.Text = CultureResources.GetString("RELAYCONFIGURATIONPROPERTIES");
        this.ApplyButton.Text = CultureResources.GetString("SHOWHISTORY");
        this.OkButton.Text = CultureResources.GetString("BTN_CANCEL");
    }

    protected IUdFailureLog GetFailureLog()
    {
        return disp;
    }

    /// <summary>
    /// Looks up the product line name of panel _f_panelid; returns null when the query yields null
    /// and String.Empty when it throws, so a missing row and a failed query can be told apart. It
    /// replaces the text and parameters of the command passed in.
    /// </summary>
    internal static string QueryScalarString(IDbCommand dbCommand, int _f_panelid, int shedId, TypeMaker tMaker)
        {
            dbCommand.CommandText = @"select pl.NAME from tblPanel p inner join tblProductLine pl on pl.ID = p.F_ProductLine where p.ID = @id";
            dbCommand.Parameters.Clear();

            dbCommand.AddParameter("@id", System.Data.DbType.Int32).Value = _f_panelid;
            dbCommand.AddParameter("@sheduleid", System.Data.DbType.Int32).Value = shedId;
            try
            {
                object reObj = dbCommand.ExecuteScalar();

                        return reObj == null ? null : reObj.ToString();

            }
            catch (Exception)
            {
                return String.Empty;
            }
        }
    
    protected string GetRecordTable()
    {
        return _sTableName;
    }

    protected void SetRecordTable(string s)
    {
        _sTableName = s;
    }

    protected string GetIdColumn()
    {
        return _sFKName;
    }

    protected void SetIdColumn(string s)
    {
        _sFKName = s;
    }

    protected string GetParentColumn()
    {
        return _sPKName;
    }

    protected void SetParentColumn(string s)
    {
        _sPKName = s;
    }

    public Action<IDbCommand> GetCommandCallback()
    {
        return _dataUpdater;
    }

    public void SetCommandCallback(Action<IDbCommand> value)
    {
        _dataUpdater = value;
    }

    internal TypeMaker GetTypeMaker()
    {
        return Maker;
    }

    internal virtual string ResolveDisplayText(string nodeTypeName)
    {
        return String.Empty;
    }

    /// <summary>
    /// Remembers the selection for PersistSelection and rebinds the dialog's own grid.
    /// </summary>
    internal void SelectProperty(string p_nodeData, string _sName)
    {
        SelectedValue = _sName;
        SelectedKey = p_nodeData;

        BindPropertyGrid(p_nodeData,
            _sName,
             PropertyEditor);
    }

    protected int BindPropertyGrid(
        string p_nodeData,
        string p_uiName,
        PropertyGrid _propGrid)
    {
        // Order matters: GetPropertyBuilder creates the cache entry that EnsureRecord and
        // InitPropertyGridAffected index, and the record id must exist before the builder is
        // filled. The returned id is also the RecordKey of the PropertyContext the edit handler
        // reads from Tag.
        PropertyBuilder propBuilder = GetPropertyBuilder(p_nodeData);

        int f_dataTableId = EnsureRecord(p_nodeData, p_uiName);

        this.InitPropertyGridAffected(p_nodeData, f_dataTableId, _propGrid);
        
        // gonna keep this data in a tag
        _propGrid.Tag = new PropertyContext(p_nodeData, p_uiName, propBuilder, _sTableName, f_dataTableId);

        return f_dataTableId;
    }

    /// <summary>
    /// Hook run after values and access limits are loaded and before type modifiers apply; the base
    /// does nothing.
    /// </summary>
    protected virtual void InitializePropertyBuilder(PropertyBuilder p_pb, string p_table, int p_tableId)
    {
    }
  
    protected void PersistSelection(string p_nodeData)
    {
        // Nothing is deleted until a selection has been made.
        if (string.IsNullOrEmpty(this.SelectedValue)) return;

        int f_relaytableid = 0;
        
        // Deletes rows in the node-key table whose fk_ column points at the found record.
        if(TryGetRecordId(p_nodeData, out f_relaytableid))
        {
            string strSpecCommand =
                string.Format(@"delete from {0} where fk_{1} = @fRelayId", p_nodeData, _sTableName);
            Command.Parameters.Clear();
            Command.CommandText = strSpecCommand;
            Command.AddParameter("@fRelayId", DbType.Int32).Value = f_relaytableid;
            Command.ExecuteScalar();
            Command.Parameters.Clear();
        }

        ArrayList _itemsArray = new ArrayList();

        // This lookup runs even when no record was found, then with the id TryGetRecordId left (-1
        // for no row, 0 for a zero id); only the first returned index has its device row removed.
        string _commamd = string.Format(@"select f_RelayIdx from {0} where f_relayTbl = @fRelyTbl and f_panelId = @fPanelId", GetParentColumn(), StringTable.GetString2(908904460), StringTable.GetString2(908915972), PanelId);

            Command.Parameters.Clear();
            Command.AddParameter("@fRelyTbl", DbType.Int32).Value = f_relaytableid;
            Command.AddParameter("@fPanelId", DbType.Int32).Value = PanelId;
            _itemsArray = DBMgr.GetSingleValuesArray(Command, _commamd);
            if (_itemsArray.Count > 0)
            {
                int _fRelayIdx = Convert.ToInt32(_itemsArray[0]);
                RemoveDeviceRow(_fRelayIdx);
            }
    }

    protected virtual PropertyBuilder GetPropertyBuilder(string p_nodeData)
    {
        // A builder is created and its PropertyCreator run once per key; later calls return the
        // cached one.
        if (!PropertyBuilders.ContainsKey(p_nodeData))
        {
            PropertyBuilder pbuilder = new PropertyBuilder(this.GetFailureLog(), PropertyParser, Maker, Command, DeviceNumber, new ZalvaRel.Configuration.GetTextDelegate(CultureResources.GetString), TypeEditors, DeviceSqlHelper.DeleteDeviceEntries);

            pbuilder.PropertyCreator(p_nodeData);
            PropertyBuilders.Add(p_nodeData, pbuilder);
        }

        return PropertyBuilders[p_nodeData];

    }

    private void InitPropertyGridAffected(string p_nodeData, int p_dataId, PropertyGrid _propGrid)
    {
        // Values are filled first, then access limits, the subclass hook and type modifiers, so
        // each step sees the previous one's result before the bag reaches the grid.
        PropertyBuilders[p_nodeData].FillPropertiesWithData(_sTableName, p_dataId);

        PropertyBuilders[p_nodeData].ApplyAccessLimits(p_nodeData, DeviceNumber, false);

        InitializePropertyBuilder(PropertyBuilders[p_nodeData], _sTableName, p_dataId);

        PropertyBuilders[p_nodeData].ApplyTypesModifiers( );

        _propGrid.SelectedObject = PropertyBuilders[p_nodeData].GetPropertyBag();
        // The handler is detached before it is attached, so a grid bound again runs it once per edit.
        _propGrid.PropertyValueChanged -= new System.Windows.Forms.PropertyValueChangedEventHandler(_propGrid_PropertyValueChanged);
        _propGrid.PropertyValueChanged += new System.Windows.Forms.PropertyValueChangedEventHandler(_propGrid_PropertyValueChanged);

        _propGrid.Invalidate();
        _propGrid.Refresh();

    }

    protected virtual int EnsureRecord(string p_nodeData, string _uiName)
    {
        int p_dataId = 0;
        // The UI name is the table searched. When no record exists, a new one is created for this
        // panel and config and the CDC4 entry refreshed; otherwise the found id is returned.
        if (!TryGetRecordId(_uiName, out p_dataId))
        {
            TTreeDeviceData _nodeData = new TTreeDeviceData(p_nodeData, _uiName, GetIdColumn(), _sTableName, GetParentColumn());
            _nodeData.PanelId = PanelId;

            p_dataId = PropertyBuilders[p_nodeData].CreateNewRec( _nodeData, ConfigId, null, null);

            RefreshDeviceRecord(PanelId, DeviceTarget, ConfigId);

        }
        return p_dataId;
    }

    PropertyBuilder SetupPropertyBuilder(string p_node, PropertyBuilder p_pBuilder)
    {
        // An already cached builder wins; the passed one is stored only if the key is new.
        if (!PropertyBuilders.ContainsKey(p_node))
        {
            PropertyBuilders.Add(p_node, p_pBuilder);
        }
        return PropertyBuilders[p_node];
    }

    /// <summary>
    /// An id of zero counts as not found. The panel id goes to the id column and the config id to
    /// the parent column. Parameter names match the placeholders.
    /// </summary>
    protected virtual bool TryGetRecordId(string p_nodeData, out int p_dataRec)
    {
        // Left at -1 when the query returns no row.
        p_dataRec = -1;
        string strCommand = string.Format(@"SELECT ID FROM {0} WHERE {1}=@sched_id AND"
                                            + " {2}=@f_Panelid ", p_nodeData, GetIdColumn(), GetParentColumn());
        Command.Parameters.Clear();

        Command.CommandText = strCommand;

        Command.AddParameter("@sched_id", System.Data.DbType.Int32).Value = PanelId;
        Command.AddParameter("@f_Panelid", System.Data.DbType.Int32).Value = ConfigId;

        object reObj = Command.ExecuteScalar();
        Command.Parameters.Clear();

        if (reObj is null) return false;

        p_dataRec = (int)reObj;

        return p_dataRec != 0;
    }

    protected virtual void RefreshDeviceRecord(int _f_panelid, CDC4Devices lt, int rootNodeId)
    {
        DeviceDataAccess.InsertCdc4Entry(Command, lt, _f_panelid, rootNodeId);
    }

    private void ApplyGrayOutDefaults(PropertySpec spec, object oldValue, PropertyBuilder builder, string tableName, object newValue, IList<long> keys)
    {
        if (!spec.HasAnyGrayOutData) return;

        // With an editor type, the index is that of the first item in the collection value, and
        // the method returns if the value is not a DeviceDataCollection or is empty; otherwise it
        // comes from the new value, so a new value of 2 asks GetGrayOutData(2) and a null one
        // GetGrayOutData(null).
        int? selectedIndex = null;

        if (spec.EditorTypeName != null)
        {
            DeviceDataCollection items = spec.Value as DeviceDataCollection;
            if (items == null) return;

            if (items.Count > 0)
            {
                selectedIndex = items[0].Index;
            }
            else
            {
                return;
            }
        }
        else if (newValue != null)
        {
            selectedIndex = Convert.ToInt32(newValue, CultureInfo.InvariantCulture);
        }

        IEnumerable<NameDefValue> defaults = spec.GetGrayOutData(selectedIndex);
        if (defaults != null)
        {
            foreach (NameDefValue item in defaults)
            {
                // Defaults whose text form is empty are not written, but their value is still read
                // back from the builder.
                if (item.DefValue != null)
                {
                    if (item.DefValue.ToString().Length > 0)
                    {
                        DbCommandExtensions.UpdateField(Command, builder.GerPropertyMainTable(), tableName, keys, item.Name, item.DefValue);
                    }
                    builder.GetPropertyValue(item.Name, default(SpecType), out oldValue);
                }
            }
        }
    }

    private void _propGrid_PropertyValueChanged(object s, System.Windows.Forms.PropertyValueChangedEventArgs e)
    {
        PropertySpecDescriptor descriptor = e.ChangedItem.PropertyDescriptor as PropertySpecDescriptor;
        
        object oldVal = e.OldValue;
        object newValue = descriptor.GetValue(null);
        bool bVersionChanged = false;

        // Without a PropertyContext from BindPropertyGrid no record is known, so the edit is not
        // stored.
        if (((PropertyGrid)s).Tag == null)
        {
            return;
        }

        PropertyContext holder = ((PropertyGrid)s).Tag as PropertyContext;

        // Holds just the bound record's key; it is the key list for every update and reload below.
        List<long> mainPropertyOrder = new List<long>();

        // Before the new value is stored, a TripDelaySet below 4 resets F_TripDelaySET to 99 in
        // tblIO for this panel and device: 3 triggers it, 4 does not. The (int) cast needs the
        // value boxed as int.
        if( descriptor.pSpec.Id== "TripDelaySet" && ((int)newValue) < 4)
        {
            string strCommand = string.Format(@"UPDATE tblIO SET F_TripDelaySET = 99 WHERE F_Panel = @Panel AND F_Device = @Device ");
            Command.Parameters.Clear();
            Command.AddParameter("@Panel", System.Data.DbType.Int32).Value = PanelId;
            Command.AddParameter("@Device", System.Data.DbType.Int32).Value = ConfigId;
            Command.CommandText = strCommand;
            Command.ExecuteScalar();
            Command.Parameters.Clear();
        }

        // Same reset for F_FaultOffTimeSET, only when FaultTimeOffTimeSet equals 20028.
        if (descriptor.pSpec.Id == "FaultTimeOffTimeSet" && ((int)newValue) == 20028)
        {

            string strCommand = string.Format(@"UPDATE tblIO SET F_FaultOffTimeSET = 99 WHERE F_Panel = @Panel AND F_Device = @Device ");
            Command.Parameters.Clear();
            Command.AddParameter("@Panel", System.Data.DbType.Int32).Value = PanelId;
            Command.AddParameter("@Device", System.Data.DbType.Int32).Value = ConfigId;
            Command.CommandText = strCommand;
            Command.ExecuteScalar();
            Command.Parameters.Clear();

        }


        mainPropertyOrder.Add(holder.RecordKey);

        

        // Plain values go straight to the column named by the spec id; bVersionChanged records
        // that data was written so modification marks follow.
        if (string.IsNullOrEmpty(descriptor.pSpec.EditorTypeName))
        {
            DbCommandExtensions.UpdateField(Command, holder.Category, holder.TableName, mainPropertyOrder, descriptor.pSpec.Id, newValue);
            bVersionChanged = true;
        }
                   
        if (ValueChangedCallback != null)
        {
            ValueChangedCallback(descriptor, newValue, holder.PropertyName);
        }
       
        if (descriptor.pSpec.EditorTypeName != null)
        {
            // Editor-typed values are written by the builder only when the spec has EditWriteSQL;
            // otherwise the builder just reloads and no write is recorded.
            if (descriptor.pSpec.ExtEditorData.EditWriteSQL != null)
            {
                holder.TblProp.WritePropertyDataToDB( descriptor.pSpec, holder.TableName, mainPropertyOrder );
                bVersionChanged = true;
            }
            else
            {
                holder.TblProp.FillPropertiesWithData(holder.TableName, mainPropertyOrder);
            }
        }

        PropertyBuilder tbp = null;

        // The first reload applies limits and modifiers so the gray-out step sees current state;
        // the second picks up the defaults that step wrote.
        tbp = GetPropertyBuilder(holder.PropertyName);
        tbp.FillPropertiesWithData(holder.TableName, mainPropertyOrder);
        // Access limits are skipped only for a DeviceSettingsDialog whose GetCountByPanelId result
        // equals 3.
        if(!(this is DeviceSettingsDialog) || (this is DeviceSettingsDialog && DeviceDataAccess.GetCountByPanelId(Command, PanelId) != 3))
            tbp.ApplyAccessLimits(holder.PropertyName, this.DeviceNumber, false);

        tbp.ApplyTypesModifiers();

        ApplyGrayOutDefaults(descriptor.pSpec, oldVal, tbp, holder.TableName, newValue, mainPropertyOrder);

        tbp.FillPropertiesWithData(holder.TableName, mainPropertyOrder);
        if(!(this is DeviceSettingsDialog) || (this is DeviceSettingsDialog && DeviceDataAccess.GetCountByPanelId(Command, PanelId) != 3))
            tbp.ApplyAccessLimits(holder.PropertyName, this.DeviceNumber, false);

        tbp.ApplyTypesModifiers();

        ((PropertyGrid)s).SelectedObject = tbp.GetPropertyBag();
        ((PropertyGrid)s).Invalidate();
        ((PropertyGrid)s).Refresh();
           
        List<int>  tblIds = new List<int>();
        // For each key the related row id is looked up; a found id is collected, its device row
        // removed and, when data was written, a modification mark set.
        foreach (long _lItem in mainPropertyOrder)
        {
            string m_strCommand = string.Format(@"SELECT ID FROM {0} WHERE {1}=@sched_id AND"
                                                + " {2}=@f_Panelid ", GetParentColumn(), StringTable.GetString2(908904460), StringTable.GetString2(908915972), PanelId);
            Command.Parameters.Clear();
            Command.AddParameter("@sched_id", System.Data.DbType.Int32).Value = (int)_lItem;
            Command.AddParameter("@f_Panelid", System.Data.DbType.Int32).Value = PanelId;
            ArrayList _itemsArray = DBMgr.GetSingleValuesArray(Command, m_strCommand);
            if (_itemsArray.Count > 0)
            {

                tblIds.Add(Convert.ToInt32(_itemsArray[0]));
                RemoveDeviceRow(Convert.ToInt32(_itemsArray[0]));

                if (bVersionChanged)
                {
                    // tblIO records are marked by ConfigId in tblSchedule, others by PanelId in
                    // tblPanel.
                    WriteMLogData(holder.TableName == @"tblIO" ? ConfigId : PanelId, holder);
                }


            }

           
        }

       
        GetCommandCallback()?.Invoke(Command);           

        // The base target is refreshed on every edit; Category tblIO also refreshes Operations and
        // tblGlobal XTemperature. Category holds the UI name given to BindPropertyGrid.
        RefreshDeviceRecord(PanelId, DeviceTarget, ConfigId);

        if (holder.Category == @"tblIO")
        {
           RefreshDeviceRecord(PanelId, CDC4Devices.Operations, ConfigId);
        }

        if (holder.Category == @"tblGlobal")
        {
           RefreshDeviceRecord(PanelId, CDC4Devices.XTemperature, ConfigId);
        }
        e.ChangedItem.Tag = tblIds;

        ((PropertyGrid)s).Invalidate();
        ((PropertyGrid)s).Refresh();

    }

    /// <summary>
    /// Sets F_LastUserModification to 4 on one row, with recordId formatted directly into the SQL
    /// text.
    /// </summary>
    private void WriteMLogData(int recordId, PropertyContext holder)
    {
        string sWriteComm = string.Empty;
        if (holder.TableName == @"tblIO")
        {
            sWriteComm = string.Format(@"UPDATE tblSchedule set F_LastUserModification = 4 WHERE ID = {0} ",
                                            recordId);
        }
        else
        {
            sWriteComm = string.Format(@"UPDATE tblPanel set F_LastUserModification = 4 WHERE ID = {0} ",
                                            recordId);
        }

        DBMgr.ModifyData(Command, sWriteComm);


    }

    private void RemoveDeviceRow(int recordId)
    {
        DeviceSqlHelper.DeleteDeviceRow(DeviceNumber, ZENBEZADevices.Relay, recordId, Command);
    }

    /// <summary>
    /// Click handler of ApplyButton: saves through the subclass, then refreshes the CDC4 entry.
    /// </summary>
    protected virtual void OnApplyClicked(object sender, System.EventArgs e)
    {
        SaveChanges();
        RefreshDeviceRecord(PanelId, DeviceTarget, ConfigId);
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing && (components != null))
        {
            components.Dispose();
        }
        base.Dispose(disposing);
    }

    #region Windows Form Designer generated code

    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
        this.MainTabs = new System.Windows.Forms.TabControl();
        this.PropertiesTab = new System.Windows.Forms.TabPage();
        this.PropertyEditor = new System.Windows.Forms.PropertyGrid();
        this.ApplyButton = new System.Windows.Forms.Button();
        this.OkButton = new System.Windows.Forms.Button();
        this.MainTabs.SuspendLayout();
        this.PropertiesTab.SuspendLayout();
        this.SuspendLayout();
        // 
        // MainTabs
        // 
        this.MainTabs.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
        | System.Windows.Forms.AnchorStyles.Left) 
        | System.Windows.Forms.AnchorStyles.Right)));
        this.MainTabs.Controls.Add(this.PropertiesTab);
        this.MainTabs.Location = new System.Drawing.Point(12, 12);
        this.MainTabs.Name = "tabControl1";
        this.MainTabs.SelectedIndex = 0;
        this.MainTabs.Size = new System.Drawing.Size(560, 401);
        this.MainTabs.TabIndex = 0;
        // 
        // PropertiesTab
        // 
        this.PropertiesTab.Controls.Add(this.PropertyEditor);
        this.PropertiesTab.Location = new System.Drawing.Point(4, 22);
        this.PropertiesTab.Name = "tabPage1";
        this.PropertiesTab.Padding = new System.Windows.Forms.Padding(3);
        this.PropertiesTab.Size = new System.Drawing.Size(552, 375);
        this.PropertiesTab.TabIndex = 0;
        this.PropertiesTab.Text = "tabPage1";
        this.PropertiesTab.UseVisualStyleBackColor = true;
        // 
        // PropertyEditor
        // 
        this.PropertyEditor.Dock = System.Windows.Forms.DockStyle.Fill;
        this.PropertyEditor.LineColor = System.Drawing.SystemColors.ControlDark;
        this.PropertyEditor.Location = new System.Drawing.Point(3, 3);
        this.PropertyEditor.Name = "panelMainConfigPropertyGrid";
        this.PropertyEditor.Size = new System.Drawing.Size(546, 369);
        this.PropertyEditor.TabIndex = 0;
        // 
        // ApplyButton
        // 
        this.ApplyButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
        this.ApplyButton.Location = new System.Drawing.Point(493, 426);
        this.ApplyButton.Name = "showHistoryBtn";
        this.ApplyButton.Size = new System.Drawing.Size(75, 23);
        this.ApplyButton.TabIndex = 1;
        this.ApplyButton.Text = "showHistoryBtn";
        this.ApplyButton.UseVisualStyleBackColor = true;
        this.ApplyButton.Click += new System.EventHandler(this.OnApplyClicked);
        // 
        // OkButton
        // 
        this.OkButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
        this.OkButton.DialogResult = System.Windows.Forms.DialogResult.OK;
        this.OkButton.Location = new System.Drawing.Point(412, 426);
        this.OkButton.Name = "btn_Cancel";
        this.OkButton.Size = new System.Drawing.Size(75, 23);
        this.OkButton.TabIndex = 2;
        this.OkButton.Text = "btn_Cancel";
        this.OkButton.UseVisualStyleBackColor = true;
        // 
        // DevicePropertyDialog
        // 
        this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
        this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        this.ClientSize = new System.Drawing.Size(584, 461);
        this.Controls.Add(this.OkButton);
        this.Controls.Add(this.ApplyButton);
        this.Controls.Add(this.MainTabs);
        this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.SizableToolWindow;
        this.Name = "FormBase";
        this.ShowInTaskbar = false;
        this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
        this.Text = "Relay configuration";
        this.MainTabs.ResumeLayout(false);
        this.PropertiesTab.ResumeLayout(false);
        this.ResumeLayout(false);

    }
    #endregion

    /// <summary>
    /// Immutable snapshot of one binding, kept in the grid's Tag. The constructor stores the node
    /// key as PropertyName and the UI name as Category, which the edit handler uses as the table
    /// for plain updates and to choose the extra CDC4 refresh.
    /// </summary>
    private sealed class PropertyContext
    {
        public readonly string Category;
        public readonly string PropertyName;
        public readonly PropertyBuilder TblProp;
        public readonly string TableName;
        public readonly long RecordKey;

        public PropertyContext(string p_nodeData, string p_uiName, PropertyBuilder p_Builder, string p_dataTable, long p_dataId)
        {
            PropertyName = p_nodeData;
            Category = p_uiName;
            TblProp = p_Builder;
            TableName = p_dataTable;
            RecordKey = p_dataId;

        }

    }
}
