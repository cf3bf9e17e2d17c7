/*
 * Hosts a property grid that edits one device's configuration rows through a single shared
 * IDbCommand. The constructor loads the panel's model and firmware data, then picks the type maker
 * and XML parser from the class code. SelectProperty or BindPropertyGrid then finds or creates the
 * database row, fills a cached PropertyBuilder from it and shows its property bag. Each grid edit
 * goes to PropertyValueChanged, which writes the value, applies gray-out defaults, rebinds the
 * grid, clears dependent device records and logs a device-state entry. Every query method
 * overwrites the shared command's text and parameters, so calls on it must not overlap.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using UdPluginApi.Utilities;
using ZalvaRel.Configuration;
using BraleNix.Config;
using BraleNix.Utilities;
using BraleNix.Utilities.common;
using Convert = System.Convert;
using PropertyGrid = System.Windows.Forms.PropertyGrid;

internal abstract class BasePropertyForm : Form
{
    /// <summary>
    /// Borrowed from the caller; the form replaces its CommandText and Parameters on each query and
    /// never disposes it.
    /// </summary>
    protected readonly IDbCommand DbCommand;
    protected readonly int DeviceId;
    protected readonly int PanelId;
    /// <summary>
    /// Set once in the constructor; it selects the extra class passed to the type maker and the
    /// parser.
    /// </summary>
    protected readonly DgpClassCode DgpKind;
    protected readonly int Sequence;
    // Node spec type maker - used to generically bind edit controls to spec nodes
    protected readonly TypeMaker Types;
    protected readonly XmlPropertyParser XmlParser;
    // Extended data type editor - used to launch panes based edit controls
    protected readonly TypeEditorClass EditorClass;
    protected readonly DeviceItemData DeviceData;
    protected readonly PanelModelData PanelModel;
    protected readonly CDC4Devices Cdc4Device;

    /// <summary>
    /// One builder per spec key, created on first use by GetPropertyBuilder and reused on every
    /// later bind and edit.
    /// </summary>
    protected readonly Dictionary<string, PropertyBuilder> PropertyBuilders;
    /// <summary>
    /// Called after each grid edit with the changed descriptor, the new value and the grid's
    /// builder key; while null, the call is skipped.
    /// </summary>
    protected Action<PropertySpecDescriptor, object, string> OnValueChanged = null;
    /// <summary>
    /// SelectedKey holds the second argument of SelectProperty; EnsureRecord does nothing while it
    /// is null or empty.
    /// </summary>
    protected string SelectedKey;
    protected string SelectedGroup;

    private readonly IUdFailureLog _failureLog;

    /// <summary>
    /// Runs after grid edits and, in subclasses, after saving or creating a record; the constructor
    /// starts it as null.
    /// </summary>
    private Action<IDbCommand> additionalDataAccessActions;

    private IContainer components;

    protected abstract void SaveChanges();

    /// <summary>
    /// Column names spliced into SQL text: valueKey identifies a row, parentKey is matched to
    /// PanelId and itemKey to Sequence. Change them through the setters before binding, because
    /// record lookups read them on every call.
    /// </summary>
    private string valueKey = "id";
    private string parentKey = "panel_id";
    private string itemKey = "n";

    /// <summary>
    /// The second, third and fourth arguments are stored as DeviceId, PanelId and Sequence, in that
    /// order.
    /// </summary>
    public BasePropertyForm(IUdFailureLog failureLog,
        int panelData,
        int theNodeToEdit,
        int panelNodeID,
        IDbCommand theConnection,
        CDC4Devices panelDeviceType,
        TypeEditorClass xpropertyEditor)
    {
        _failureLog = failureLog;
        InitializeComponent();
        DbCommand = theConnection;
        DeviceId = panelData;
        PanelId = theNodeToEdit;
        Sequence = panelNodeID;
        Cdc4Device = panelDeviceType;
        EditorClass = xpropertyEditor;
        // DeviceData must load first: its Model picks PanelModel, and its FwVersion picks the type
        // maker and parser below.
        DeviceData = PanelModelData.GetPanelData(theConnection, panelData);
        PanelModel = PanelModelData.ValueOf((BraleNix.Utilities.PanelModel) DeviceData.Model);

        // For DoorReaderValueReader the class code comes from the controller found for this node
        // and device, not from the node itself.
        if (GetType() == typeof(DoorReaderValueReader))
            DgpKind = DeviceDataAccess.GetClassCode(
                theConnection.Connection, DeviceDataAccess.GetControllerId(theConnection, theNodeToEdit, panelData));
        else
            DgpKind =
                DeviceDataAccess.GetClassCode(theConnection.Connection, theNodeToEdit);

        // DgpKind feeds this lookup, so it has to be set before the type maker and parser are
        // built.
        var extraClassForDgp = PanelModelData.GetExtraClassForDgp((int) DgpKind);
        Types = PanelModel.GetTypeMaker(failureLog, DeviceData.FwVersion, extraClassForDgp);
        XmlParser = PanelModel.GetPropertyParser(failureLog, DeviceData.FwVersion, extraClassForDgp);

        PropertyBuilders = new Dictionary<string, PropertyBuilder>();
        OnValueChanged = null;
        SetAfterCommand(null);
        // The designer texts are replaced with localized strings only after InitializeComponent
        // has created the controls.
        this.DetailsTab.Text = CultureResources.GetString("PropertyGridDataTabMainCaption");


        this.SaveButton.Text = CultureResources.GetString(StringConstants.BEDI0909);
        this.ConfirmButton.Text = CultureResources.GetString(StringConstants.BEDI0910);

    }

    protected string GetValueKey()
    {
        return valueKey;
    }

    protected void SetValueKey(string key)
    {
        valueKey = key;
    }

    protected string GetParentKey()
    {
        return parentKey;
    }

    protected void SetParentKey(string key)
    {
        parentKey = key;
    }

    protected string GetItemKey()
    {
        return itemKey;
    }

    protected void SetItemKey(string key)
    {
        itemKey = key;
    }

    public Action<IDbCommand> GetAfterCommand()
    {
        return additionalDataAccessActions;
    }

    /// <summary>
    /// Set the data base access delegate.
    /// </summary>
    /// <remarks>
    /// Invoked after the database has been modified.
    /// </remarks>
    public void SetAfterCommand(Action<IDbCommand> accessAdditionalDataAccessAction)
    {
        this.additionalDataAccessActions = accessAdditionalDataAccessAction;
    }

    internal TypeMaker GetTypeMaker()
    {
        return Types;
    }

    /// <summary>
    /// Runs a scalar lookup on the given command: a null result gives null, and any exception from
    /// the query gives string.Empty.
    /// </summary>
    internal static string QueryDisplayText(IDbCommand DBCmd, int panelId, int panelNodeId,
        TypeMaker specMaker)
    {
        DBCmd.CommandText =
            "SELECT p0.n FROM devices p0 WHERE p0.panel_panel = @specCenter_ID AND p0.n = (SELECT sensor_id_n FROM panel_types WHERE #PARAM4# = @nodeID)";
        DBCmd.Parameters.Clear();
        DBCmd.Parameters.Add(CreateParameter(DBCmd, "@PanelId", DbType.Int32, panelId));
        DBCmd.Parameters.Add(CreateParameter(DBCmd, "@nodeID", DbType.Int32, panelNodeId));

        try
        {
            return DBCmd.ExecuteScalar()?.ToString();
        }
        catch (Exception)
        {
            return string.Empty;
        }
    }

    /// <summary>
    /// Subclasses override this; the base returns an empty string for every column.
    /// </summary>
    internal virtual string GetDisplayText(string columnName)
    {
        return string.Empty;
    }

    /// <summary>
    /// The first argument becomes the builder key and the second the column read for the record id,
    /// which is the order BindPropertyGrid takes them in.
    /// </summary>
    internal void SelectProperty(
        string columnName, string spec_centerName)
    {
        this.SelectedKey = spec_centerName;
        this.SelectedGroup = columnName;
        BindPropertyGrid(columnName, spec_centerName, Grid);
    }

    /// <summary>
    /// Builds a typed parameter on the given command; the caller still has to add it to Parameters.
    /// </summary>
    protected static IDbDataParameter CreateParameter(IDbCommand command, string name,
        DbType type, object val)
    {
        var p = command.CreateParameter();
        p.ParameterName = name;
        p.DbType = type;
        p.Value = val;
        return p;
    }

    /**
     * Create the edit control called here.
     */
    protected int BindPropertyGrid(string specCenter, string columnName, PropertyGrid parentGrid)
    {
        // The builder must be fetched first, because CreateRecord and the fill step index
        // PropertyBuilders directly and would throw KeyNotFoundException without a cached entry.
        var builder = GetPropertyBuilder(specCenter);

        int recordId = CreateRecord(specCenter, columnName);

        this.ModifyPropertyValuesDisplcayed(specCenter, recordId, parentGrid);
        // The tag carries what PropertyValueChanged needs to write an edit back: the builder key,
        // the column name, the builder, the value key and the row id.
        parentGrid.Tag = new GridTag(specCenter, columnName, builder, this.GetValueKey(),
            recordId);

        return recordId;
    }

    /// <summary>
    /// Hook called during binding after data and access limits are applied and before type
    /// modifiers; its second argument receives the value key string.
    /// </summary>
    protected virtual void OnPropertyBound(PropertyBuilder builder, string specCenter,
        int recordId)
    {
    }

    protected void EnsureRecord(string specCenter)
    {
        // Nothing happens until SelectProperty has stored a key.
        if (string.IsNullOrEmpty(SelectedKey))
            return;
        int recordId = 0;
        System.Collections.ArrayList parmVals;
        System.Collections.ArrayList foundVals;

        // When a non-zero id is found, the column named by specCenter is reset to 0 in panel_types
        // for the row whose value-key column equals that id.
        if (TryGetRecordId(specCenter, out recordId))
        {
            var updatePanelTypesTableDataToZero = string.Format(
                "UPDATE panel_types SET {0} = 0 WHERE {1} = @{1}", specCenter, valueKey);

            DbCommand.Parameters.Clear();
            DbCommand.CommandText = updatePanelTypesTableDataToZero;
            DbCommand.Parameters.Add(CreateParameter(DbCommand, string.Format("@{0}", valueKey), DbType.Int32, recordId));
            DbCommand.ExecuteScalar();
            DbCommand.Parameters.Clear();
        }

        parmVals = new System.Collections.ArrayList();
        // Only the first id returned is used, and its dependent device records are deleted; the
        // key names and PanelId are formatted straight into the SQL text.
        string modifyData = String.Format(
            "SELECT p0.id FROM panel_types p0, panel_type_levels_2_8 p1 WHERE p0.id != {0} AND p1.n = {1} AND p0.panel = {2} AND p1.id = p0.{3}",
            GetItemKey(), "n", PanelId, "panel_id");
        foundVals = ZalvaRel.Configuration.DBMgr.GetSingleValuesArray(DbCommand,
            modifyData);

        if (foundVals.Count > 0)
        {
            parmVals.Add(Convert.ToInt32(foundVals[0]));
            DatabaseModifiedHandler(Convert.ToInt32(foundVals[0]));
        }
    }

    protected virtual PropertyBuilder GetPropertyBuilder(string specCenter)
    {
        // PropertyCreator runs only once per key, when the builder is first made.
        if (!PropertyBuilders.ContainsKey(specCenter))
        {
            PropertyBuilder pb = new PropertyBuilder(
                _failureLog, XmlParser, Types, DbCommand, DeviceId,
                CultureResources.GetString, EditorClass,
                DeviceDataCleaner.DeleteDeviceSchedule);

            pb.PropertyCreator(specCenter);
            PropertyBuilders.Add(specCenter, pb);
        }

        return PropertyBuilders[specCenter];
    }

    private void ModifyPropertyValuesDisplcayed(string specCenter, int recordId, PropertyGrid parentGrid)
    {
        // Order matters: data first, then access limits, the subclass hook and type modifiers, so
        // the bag shown on the grid reflects all of them.
        PropertyBuilders[specCenter].FillPropertiesWithData(this.GetValueKey(), recordId);
        PropertyBuilders[specCenter].ApplyAccessLimits(specCenter, DeviceId, false);
        OnPropertyBound(PropertyBuilders[specCenter], this.GetValueKey(), recordId);
        PropertyBuilders[specCenter].ApplyTypesModifiers();
        parentGrid.SelectedObject = PropertyBuilders[specCenter].GetPropertyBag();
        // The handler is removed before it is added, so each edit runs it once however often the
        // grid is bound.
        parentGrid.PropertyValueChanged -= new PropertyValueChangedEventHandler(this.PropertyValueChanged);
        parentGrid.PropertyValueChanged += new PropertyValueChangedEventHandler(this.PropertyValueChanged);
        parentGrid.Invalidate();
        parentGrid.Refresh();
    }

    protected virtual int CreateRecord(string specCenter, string columnName)
    {
        // Returns the existing row id when one is found; otherwise it inserts a row through the
        // cached builder and logs a device-state entry. A stored id of 0 counts as missing, so it
        // also leads to a new row.
        int recordId = 0;
        if (!TryGetRecordId(columnName, out recordId))
        {
            var deviceData = new TTreeDeviceData(specCenter, columnName, GetParentKey(), this.GetValueKey(), GetItemKey())
            {
                PanelId = PanelId
            };
            recordId = PropertyBuilders[specCenter].CreateNewRec(deviceData, Sequence, null, null);
            UpdateDeviceState(PanelId, Cdc4Device, Sequence);
        }

        return recordId;
    }

    protected virtual bool TryGetRecordId(string columnName, out int recordId)
    {
        recordId = -1;
        // With the default keys this reads SELECT column FROM expanded_panel_type_levels_2_8 WHERE
        // panel_id = @panel_id AND n = @n, bound to PanelId and Sequence.
        string selectCommand = string.Format(
            "SELECT {0} FROM expanded_panel_type_levels_2_8 WHERE {1} = @{1} AND {2} = @{2}",
            columnName, GetParentKey(), GetItemKey());
        DbCommand.Parameters.Clear();
        DbCommand.CommandText = selectCommand;
        DbCommand.Parameters.Add(CreateParameter(DbCommand, string.Format("@{0}", GetParentKey()), DbType.Int32, PanelId));
        DbCommand.Parameters.Add(CreateParameter(DbCommand, string.Format("@{0}", GetItemKey()), DbType.Int32, Sequence));
        var result = DbCommand.ExecuteScalar();
        DbCommand.Parameters.Clear();
        // A missing row or a NULL column returns false here.
        if (result == null || result is DBNull)
        {
            return false;
        }

        // recordId keeps the value read even when it is 0, but the method then returns false.
        recordId = (int) result;
        return recordId != 0;
    }

    protected virtual void UpdateDeviceState(int panelId, CDC4Devices deviceType, int sequence)
    {
        // Subclasses override this to remap the panel and sequence before the entry is written.
        DeviceDataAccess.InsertCdc4Entry(DbCommand, deviceType, panelId, sequence);
    }

    /// <summary>
    /// Display the grayed out values of the spec entry, if applicable
    /// </summary>
    private void ModifyPropertyGrayOutData(PropertySpec pSpec, object pSpecValue, PropertyBuilder pb,
        string grayeOutMaker, object value, IList<long> devNode)
    {
        // Specs without gray-out data leave everything unchanged.
        if (pSpec.HasAnyGrayOutData == false)
            return;

        int? grayOutCheck;

        {
            // Specs with an editor type take the check value from the Index of the first item of a
            // DeviceDataCollection; any other value, or an empty collection, ends the method.
            if (pSpec.EditorTypeName != null)
            {
                var rV = pSpec.Value as DeviceDataCollection;
                if (rV == null)
                    return;
                if (rV.Count > 0)
                {
                    grayOutCheck = rV[0].Index;
                }
                else
                {
                    return;
                }
            }
            else
            {
                    // Plain specs convert the new value with the invariant culture; a null value
                    // passes null as the check.
                    if (value != null)
                        grayOutCheck = Convert.ToInt32(value, CultureInfo.InvariantCulture);
                    else
                        grayOutCheck = null;
            }

            // Each name/default pair with a non-empty default is written to the builder's main
            // table for every row in devNode, keyed by the given column name; null defaults are
            // skipped.
            var x = pSpec.GetGrayOutData(grayOutCheck);
            if (x != null)
            {
                foreach (NameDefValue kvp in x)
                {
                    if (kvp.DefValue == null)
                        continue;

                    if (kvp.DefValue.ToString().Length > 0)
                    {
                        PropertyWriter.WriteValue(DbCommand, pb.GerPropertyMainTable(), grayeOutMaker,
                            devNode, kvp.Name, kvp.DefValue);
                    }

                    pb.GetPropertyValue(kvp.Name, 0, out pSpecValue);
                }
            }
        }
    }

    private void PropertyValueChanged(object s, PropertyValueChangedEventArgs ev)
    {
        // The new value is read from the descriptor itself; the old one comes from the event.
        var propertySpecDescriptor = ev.ChangedItem.PropertyDescriptor as PropertySpecDescriptor;
        object oldValue = ev.OldValue;
        object otherValue = propertySpecDescriptor.GetValue(null);
        bool modifiedTypeDataTable = false;
        // Grids not bound through BindPropertyGrid have no tag, and their edits are ignored.
        if (((PropertyGrid) s).Tag == null)
            return;
        var tag = ((PropertyGrid) s).Tag as GridTag;

        var hardwareSpecCentersToUpdate = new List<long>();

        // Two spec ids trigger an extra write before the edit is saved: Num05.SPECCENTER below 4
        // sets Num13 to 5 on this node's levels row, and Num00.PUMP_SPEC equal to 20028 sets Num15
        // to 2 on the passive row. Each int cast runs only when its id matches.
        if (propertySpecDescriptor.pSpec.Id == "Num05.SPECCENTER" && (int) otherValue < 4)
        {
            string updateStringForEasternWesternMountStatus = String.Format(
                "UPDATE panel_types p0, panel_type_levels_2_8 p1 SET p1.Num13 = 5 WHERE p1.n = @nodeID AND p1.panel = @panel_Type_ID AND p0.id = p1.id"
            );
            DbCommand.Parameters.Clear();
            DbCommand.Parameters.Add(CreateParameter(DbCommand, $"@nodeID",
                DbType.Int32, Sequence));
            DbCommand.Parameters.Add(CreateParameter(DbCommand, $"@panel_Type_ID",
                DbType.Int32, PanelId));
            DbCommand.CommandText = updateStringForEasternWesternMountStatus;
            DbCommand.ExecuteScalar();
            DbCommand.Parameters.Clear();
        }

        if (propertySpecDescriptor.pSpec.Id == "Num00.PUMP_SPEC" && (int) otherValue == 20028 )
        {
            string updateStringForEasternWesternMountStatus = String.Format(
                "UPDATE devices p0, panel_type_passive p1 SET p1.Num15 = 2 WHERE p0.n = @nodeID AND p0.panel_panel = @panel_Type_ID AND p1.id = p0.id"
            );
            DbCommand.Parameters.Clear();
            DbCommand.Parameters.Add(CreateParameter(DbCommand, $"@nodeID",
                DbType.Int32, Sequence));
            DbCommand.Parameters.Add(CreateParameter(DbCommand, $"@panel_Type_ID",
                DbType.Int32, PanelId));
            DbCommand.CommandText = updateStringForEasternWesternMountStatus;
            DbCommand.ExecuteScalar();
            DbCommand.Parameters.Clear();
        }


        // Only the bound row goes into this list, so each later loop over it runs once.
        hardwareSpecCentersToUpdate.Add(tag.RowId);

        // Specs without an editor type are written straight away, with tag.Kind passed as the
        // write target; editor specs go through the builder below.
        if (string.IsNullOrEmpty(propertySpecDescriptor.pSpec.EditorTypeName))
        {
            PropertyWriter.WriteValue(
                DbCommand, tag.Kind, tag.ValueKey,
                hardwareSpecCentersToUpdate, propertySpecDescriptor.pSpec.Id,
                otherValue
            );

            modifiedTypeDataTable = true;
        }

        // Subscribers are called after the direct write but before editor data is written or
        // reloaded.
        OnValueChanged?.Invoke(propertySpecDescriptor, otherValue, tag.Key);
        if (propertySpecDescriptor.pSpec.EditorTypeName != null)
        {
            // Editor specs with write SQL are stored by the builder; the others are only reloaded.
            if (propertySpecDescriptor.pSpec.ExtEditorData.EditWriteSQL != null)
            {
                tag.Builder.WritePropertyDataToDB(propertySpecDescriptor.pSpec, tag.ValueKey, hardwareSpecCentersToUpdate);
                modifiedTypeDataTable = true;
            }
            else
            {
                tag.Builder.FillPropertiesWithData(tag.ValueKey, hardwareSpecCentersToUpdate);
            }
        }
        // The builder is refreshed and gray-out defaults are written for the new value. It is then
        // refreshed again so those defaults show in the bag set on the grid.
        PropertyBuilder noDiscard = null;
         noDiscard = GetPropertyBuilder(tag.Key);
         noDiscard.FillPropertiesWithData(tag.ValueKey, hardwareSpecCentersToUpdate);
         // Access limits are skipped only for a DoorReaderValueReader whose panel device kind is
         // 3.
         if(!(this is DoorReaderValueReader) || (this is DoorReaderValueReader && DeviceDataAccess.GetDeviceKind(this.DbCommand, PanelId) != 3) )
         {
             noDiscard.ApplyAccessLimits(tag.Key, this.DeviceId, false);
         }
         noDiscard.ApplyTypesModifiers();
         ModifyPropertyGrayOutData(propertySpecDescriptor.pSpec, oldValue, noDiscard, tag.ValueKey, otherValue, hardwareSpecCentersToUpdate);

        noDiscard.FillPropertiesWithData(tag.ValueKey, hardwareSpecCentersToUpdate);
        if (!(this is DoorReaderValueReader) || (this is DoorReaderValueReader && DeviceDataAccess.GetDeviceKind(this.DbCommand, PanelId) != 3))
        {
            noDiscard.ApplyAccessLimits(tag.Key, this.DeviceId, false);
        }
        noDiscard.ApplyTypesModifiers();
        ((PropertyGrid) s).SelectedObject = noDiscard.GetPropertyBag();
        ((PropertyGrid) s).Invalidate();
        ((PropertyGrid) s).Refresh();

        // Collects the ids whose dependent device records are cleared; the list ends up on the
        // changed grid item's Tag.
        var allNodesUpdated = new List<int>();

        var modifyData = "";
        foreach (long idPointer in hardwareSpecCentersToUpdate)
        {
            modifyData = String.Format(
                "SELECT p0.id FROM panel_types p0, panel_type_levels_2_8 p1 WHERE p0.id != {0} AND p1.n = {1} AND p0.panel = {2} AND p1.id = p0.{3}",
                GetItemKey(), "n", PanelId, "panel_id");
            var allNodesUpdatedArray = ZalvaRel.Configuration.DBMgr.GetSingleValuesArray(
                DbCommand, modifyData);
            if (allNodesUpdatedArray.Count > 0)
            {
                allNodesUpdated.Add(Convert.ToInt32(allNodesUpdatedArray[0]));
                DatabaseModifiedHandler(Convert.ToInt32(allNodesUpdatedArray[0]));
                // The expanded table is replicated only when this edit wrote to a data table.
                if (modifiedTypeDataTable)
                {
                    SaveExpandedPanelType(PanelId, tag);
                }
            }
        }

        // The after-command action runs after all writes, then a device-state entry is logged;
        // target kinds Num14 and Num16 log one more entry each, with device types 9 and 10.
        GetAfterCommand()?.Invoke(DbCommand);
        UpdateDeviceState(PanelId, Cdc4Device, Sequence);
        if (tag.Kind == "Num14")
        {
            UpdateDeviceState(PanelId, (CDC4Devices) 9, Sequence);
        }
        if (tag.Kind == "Num16")
        {
            UpdateDeviceState(PanelId, (CDC4Devices) 10, Sequence);
        }
        ev.ChangedItem.Tag = allNodesUpdated;
        ((PropertyGrid) s).Invalidate();
        ((PropertyGrid) s).Refresh();
    }

    private void SaveExpandedPanelType(int panelNodeId, GridTag tag)
    {
        string modificationSql = string.Empty;
        // Value key Num05 selects the scales table and any other key selects the expanded
        // type-data table; both go into the same replication statement with the node id, which the
        // caller passes as PanelId.
        if (tag.ValueKey == "Num05")
        {
            modificationSql = string.Format(
                ModifyDevices.REPLICATION_STATEMENT_UPDATE_TABLE_VALUE,
                ModifyProperty.TABLE_TYPEDATA_SCALES,
                panelNodeId
            );
        }
        else
        {
            modificationSql = string.Format(
                ModifyDevices.REPLICATION_STATEMENT_UPDATE_TABLE_VALUE,
                ModifyProperty.EXPANDED_TYPEDATA_TABLE,
                panelNodeId
            );
        }

        DBMgr.ModifyData(DbCommand, modificationSql);
    }

    private void DatabaseModifiedHandler(int panelNodeID)
    {
        // Deletes the device records tied to this form's DeviceId for the given node, using device
        // type 3.
        DeviceDataCleaner.DeleteDeviceRecords(DeviceId, (ATSDevices) 3,
            panelNodeID, DbCommand);
    }

    protected virtual void OnSaveClick(object sender, EventArgs e)
    {
        // SaveChanges runs before the device-state entry is logged; subclasses may override both
        // steps.
        SaveChanges();
        UpdateDeviceState(PanelId, Cdc4Device, Sequence);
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
        this.DetailsTab = new System.Windows.Forms.TabPage();
        this.Grid = new System.Windows.Forms.PropertyGrid();
        this.SaveButton = new System.Windows.Forms.Button();
        this.ConfirmButton = new System.Windows.Forms.Button();
        this.MainTabs.SuspendLayout();
        this.DetailsTab.SuspendLayout();
        this.SuspendLayout();
        // 
        // MainTabs
        // 
        this.MainTabs.Anchor = ((System.Windows.Forms.AnchorStyles) ((((System.Windows.Forms.AnchorStyles.Top |
                                                                        System.Windows.Forms.AnchorStyles.Bottom)
                                                                       | System.Windows.Forms.AnchorStyles.Left)
                                                                      | System.Windows.Forms.AnchorStyles.Right)));
        this.MainTabs.Controls.Add(this.DetailsTab);
        this.MainTabs.Location = new System.Drawing.Point(12, 12);
        this.MainTabs.Name = "tabControl1";
        this.MainTabs.SelectedIndex = 0;
        this.MainTabs.Size = new System.Drawing.Size(560, 401);
        this.MainTabs.TabIndex = 0;
        // 
        // DetailsTab
        // 
        this.DetailsTab.Controls.Add(this.Grid);
        this.DetailsTab.Location = new System.Drawing.Point(4, 22);
        this.DetailsTab.Name = "tabPage1";
        this.DetailsTab.Padding = new System.Windows.Forms.Padding(3);
        this.DetailsTab.Size = new System.Drawing.Size(552, 375);
        this.DetailsTab.TabIndex = 0;
        this.DetailsTab.Text = "Settings";
        this.DetailsTab.UseVisualStyleBackColor = true;
        // 
        // Grid
        // 
        this.Grid.Dock = System.Windows.Forms.DockStyle.Fill;
        this.Grid.LineColor = System.Drawing.SystemColors.ControlDark;
        this.Grid.Location = new System.Drawing.Point(3, 3);
        this.Grid.Name = "PropertyDescriptorGrid";
        this.Grid.Size = new System.Drawing.Size(546, 369);
        this.Grid.TabIndex = 0;
        // 
        // SaveButton
        // 
        this.SaveButton.Anchor =
            ((System.Windows.Forms.AnchorStyles) ((System.Windows.Forms.AnchorStyles.Bottom |
                                                   System.Windows.Forms.AnchorStyles.Right)));
        this.SaveButton.Location = new System.Drawing.Point(493, 426);
        this.SaveButton.Name = "buttonOK";
        this.SaveButton.Size = new System.Drawing.Size(75, 23);
        this.SaveButton.TabIndex = 1;
        this.SaveButton.Text = "Update";
        this.SaveButton.UseVisualStyleBackColor = true;
        this.SaveButton.Click += new System.EventHandler(this.OnSaveClick);
        // 
        // ConfirmButton
        // 
        this.ConfirmButton.Anchor =
            ((System.Windows.Forms.AnchorStyles) ((System.Windows.Forms.AnchorStyles.Bottom |
                                                   System.Windows.Forms.AnchorStyles.Right)));
        this.ConfirmButton.DialogResult = System.Windows.Forms.DialogResult.OK;
        this.ConfirmButton.Location = new System.Drawing.Point(412, 426);
        this.ConfirmButton.Name = "buttonCancel";
        this.ConfirmButton.Size = new System.Drawing.Size(75, 23);
        this.ConfirmButton.TabIndex = 2;
        this.ConfirmButton.Text = "Close";
        this.ConfirmButton.UseVisualStyleBackColor = true;
        // 
        // BasePropertyForm
        // 
        this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
        this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        this.ClientSize = new System.Drawing.Size(584, 461);
        this.Controls.Add(this.ConfirmButton);
        this.Controls.Add(this.SaveButton);
        this.Controls.Add(this.MainTabs);
        this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.SizableToolWindow;
        this.Name = "BasePropertyEditor";
        this.ShowInTaskbar = false;
        this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
        this.Text = "Select Value";
        this.MainTabs.ResumeLayout(false);
        this.DetailsTab.ResumeLayout(false);
        this.ResumeLayout(false);
    }

    #endregion

    /// <summary>
    /// Created in InitializeComponent; Grid is the grid that SelectProperty binds.
    /// </summary>
    protected TabControl MainTabs;
    protected TabPage DetailsTab;
    protected Button SaveButton;
    protected Button ConfirmButton;
    protected PropertyGrid Grid;

    /// <summary>
    /// Stored in PropertyGrid.Tag by BindPropertyGrid and read back by PropertyValueChanged. Key is
    /// the builder key and Kind the column name, which is passed where the write target goes and is
    /// checked for Num14 and Num16. ValueKey is the key column and RowId the bound row.
    /// </summary>
    private sealed class GridTag
    {
        public readonly string Key;
        public readonly string Kind;
        public readonly PropertyBuilder Builder;
        public readonly string ValueKey;
        public readonly long RowId;

        public GridTag(string key, string kind, PropertyBuilder builder, string valueKey, long rowId)
        {
            Key = key;
            Kind = kind;
            Builder = builder;
            ValueKey = valueKey;
            RowId = rowId;
        }
    }
}
