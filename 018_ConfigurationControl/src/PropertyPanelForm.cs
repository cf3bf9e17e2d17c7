/*
 * Base dialog that shows one database record of a panel item in a PropertyGrid and writes each
 * edited value back. BindPanel finds the record for the panel and item, creating it when absent.
 * It loads the record through a PropertyBuilder cached per property name and stores a PropertyTag
 * on the grid. The grid's change handler reads that tag to update the row, add dependent rows for
 * some values, apply gray-out defaults and reload the bag. Subclasses supply RefreshPanel, which
 * the save button runs, and can adjust each loaded record in OnRecordLoaded.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Windows.Forms;
using SYTELOR.Config;
using SYTELOR.Utilities;
using SYTELOR.Utilities.Configuration;
using UdPluginApi.Utilities;
using ZalvaRel.Configuration;
using ZalvaRel.Extensions;
internal abstract class PropertyPanelForm : Form {
    private readonly IUdFailureLog failureLog;
    protected readonly IDbCommand Command;
    protected readonly int PanelId;
    protected readonly int ItemId;
    protected readonly TypeMaker Maker;
    protected readonly XmlPropertyParser PropertyParser;
    protected readonly TypeEditorClass TypeEditor;
    protected readonly DeviceItemData DeviceItem;
    protected readonly PanelModelData PanelInfo;
    protected readonly CDC4Devices Devices;
    /// <summary>
    /// One builder per property name, created on first use and reused, so later binds and edits
    /// share its state.
    /// </summary>
    protected readonly Dictionary<string, PropertyBuilder> PropertyBuilders;
    /// <summary>
    /// These three names drive record lookup and creation: "FixtureNum" is used as a column name in
    /// TryFindRecordId's SQL, and keyFieldName is the column DeleteRecord matches against the
    /// record ID.
    /// </summary>
    private readonly string keyFieldName = "FixtureAssignedTo";
    private readonly string tableName = "FixtureNum";
    private readonly string parentFieldName = "FixtureDevType";
    /// <summary>
    /// Invoked after a plain value is written and before the builder reloads, with the descriptor,
    /// the new value and the bound property name; when null, this step is skipped.
    /// </summary>
    protected Action<PropertySpecDescriptor, object, string> ValueChangedCallback;
    protected string SelectedPanel;
    protected string SelectedKey;
    private Action<IDbCommand> afterCommand;
    private System.ComponentModel.IContainer components;
    protected TabControl MainTabs;
    protected TabPage DetailsTab;
    protected Button RefreshButton;
    protected Button OkButton;
    protected PropertyGrid Grid;
    protected abstract void RefreshPanel();
    internal PropertyPanelForm(IUdFailureLog log, int panelId, int itemId, IDbCommand command, CDC4Devices devices, TypeEditorClass typeEditor, TypeMaker maker) {
        failureLog = log;
        // The controls must exist before the captions below are set, so InitializeComponent runs
        // first.
        InitializeComponent();
        Command = command;
        PanelId = panelId;
        ItemId = itemId;
        Devices = devices;
        TypeEditor = typeEditor;
        // DeviceItem is read first because PanelInfo is derived from its model and the property
        // parser from the item itself.
        DeviceItem = PanelModelData.GetPanelData(command, panelId);
        PanelInfo = PanelModelData.ValueOf((PanelModel)DeviceItem.Model);
        Maker = maker;
        PropertyParser = PanelModelData.GetPropertyParser(log, DeviceItem);
        PropertyBuilders = new Dictionary<string, PropertyBuilder>();
        ValueChangedCallback = null;
        SetAfterCommand(null);
        // Resource strings replace the designer's placeholder captions; OkButton still closes the
        // dialog with DialogResult.OK, as set in InitializeComponent.
        DetailsTab.Text = CultureResources.GetString("EditOutputSettingDlg.Caption");
        RefreshButton.Text = CultureResources.GetString("UD.Button.Save");
        OkButton.Text = CultureResources.GetString("UD.Button.Cancel");
    }
    protected string GetKeyFieldName() {
        return keyFieldName;
    }
    protected string GetTableName() {
        return tableName;
    }
    protected string GetParentFieldName() {
        return parentFieldName;
    }
    public Action<IDbCommand> GetAfterCommand() {
        return afterCommand;
    }
    public void SetAfterCommand(Action<IDbCommand> action) {
        afterCommand = action;
    }
    /// <summary>
    /// Keeps the key and panel so DeleteRecord can later tell whether a panel was bound.
    /// </summary>
    internal void BindPanel(string key, string panel) {
        SelectedPanel = panel;
        SelectedKey = key;
        BindProperty(key, panel, Grid);
    }
    protected static IDbDataParameter CreateParameter(IDbCommand command, string name, DbType type, object value) {
        IDbDataParameter parameter = command.CreateParameter();
        parameter.ParameterName = name;
        parameter.DbType = type;
        parameter.Value = value;
        return parameter;
    }
    /// <summary>
    /// The builder must exist before the record ID, because record creation uses that builder's
    /// CreateNewRec. The data must be loaded before the tag is stored, since edits rely on the tag.
    /// </summary>
    protected int BindProperty(string propertyName, string table, PropertyGrid grid) {
        PropertyBuilder builder = GetOrCreatePropertyBuilder(propertyName);
        int recordId = GetOrCreateRecordId(propertyName, table);
        LoadProperties(propertyName, recordId, grid);
        grid.Tag = new PropertyTag(propertyName, table, builder, GetKeyFieldName(), recordId);
        return recordId;
    }
    protected virtual void OnRecordLoaded(PropertyBuilder builder, string key, int recordId) {
    }
    /// <summary>
    /// Does nothing before a panel is bound, or when no record with a nonzero ID exists for this
    /// panel and item.
    /// </summary>
    protected void DeleteRecord(string table) {
        if (string.IsNullOrEmpty(SelectedPanel)) {
            return;
        }
        int recordId;
        if (TryFindRecordId(table, out recordId)) {
            Command.Parameters.Clear();
            // The table name is concatenated into the SQL text, while the record ID goes in as a
            // parameter.
            Command.CommandText = "DELETE FROM [" + table + "] WHERE [" + keyFieldName + "]=@RowId";
            Command.AddParameter("@RowId", DbType.Int32).Value = recordId;
            Command.ExecuteScalar();
            Command.Parameters.Clear();
        }
    }
    protected virtual PropertyBuilder GetOrCreatePropertyBuilder(string propertyName) {
        PropertyBuilder existing;
        if (PropertyBuilders.TryGetValue(propertyName, out existing)) {
            return existing;
        }
        // A new builder is set up for its property name before it is cached, so any cached builder
        // is already initialized.
        PropertyBuilder builder = new PropertyBuilder(failureLog, PropertyParser, Maker, Command, PanelId, new GetTextDelegate(CultureResources.GetString), TypeEditor, null);
        builder.PropertyCreator(propertyName);
        PropertyBuilders.Add(propertyName, builder);
        return builder;
    }
    /// <summary>
    /// Expects a builder already cached under propertyName, which BindProperty ensures. Data is
    /// filled and access limits applied, then the subclass hook runs before type modifiers, so the
    /// bag shown reflects all of them.
    /// </summary>
    private void LoadProperties(string propertyName, int recordId, PropertyGrid grid) {
        PropertyBuilders[propertyName].FillPropertiesWithData(GetKeyFieldName(), recordId);
        PropertyBuilders[propertyName].ApplyAccessLimits(propertyName, PanelId, false);
        OnRecordLoaded(PropertyBuilders[propertyName], GetKeyFieldName(), recordId);
        PropertyBuilders[propertyName].ApplyTypesModifiers();
        grid.SelectedObject = PropertyBuilders[propertyName].GetPropertyBag();
        grid.PropertyValueChanged += OnGridPropertyValueChanged;
        grid.Invalidate();
        grid.Refresh();
    }
    /// <summary>
    /// A missing record is created with the panel ID and item ID in the fields TryFindRecordId
    /// searches, so the next lookup finds it.
    /// </summary>
    protected virtual int GetOrCreateRecordId(string propertyName, string table) {
        int recordId;
        if (!TryFindRecordId(table, out recordId)) {
            TTreeDeviceData deviceData = new TTreeDeviceData(propertyName, table, GetTableName(), GetKeyFieldName(), GetParentFieldName()){PanelId = this.PanelId};
            recordId = PropertyBuilders[propertyName].CreateNewRec(deviceData, ItemId, null, null);
        }
        return recordId;
    }
    /// <summary>
    /// Reports false when no row matches, with recordId -1, and also when the row's ID is 0, with
    /// recordId 0; only the first matching row is read.
    /// </summary>
    protected virtual bool TryFindRecordId(string table, out int recordId) {
        Command.Parameters.Clear();
        // The fields are matched as GetOrCreateRecordId's new record fills them: the table-name
        // field with @PanelID and the parent field with @DevID.
        Command.CommandText = "SELECT [ID] FROM [" + table + "] WHERE [" + GetTableName() + "]=@PanelID AND [" + GetParentFieldName() + "]=@DevID";
        Command.AddParameter("@PanelID", DbType.Int32).Value = PanelId;
        Command.AddParameter("@DevID", DbType.Int32).Value = ItemId;
        using (IDataReader reader = Command.ExecuteReader()) {
            if (!reader.Read()) {
                recordId = -1;
                return false;
            }
            recordId = reader.GetInt32(0);
            return recordId != 0;
        }
    }
    /// <summary>
    /// Picks the index that selects gray-out data. For editor-typed specs it is the first item of a
    /// non-empty DeviceDataCollection; otherwise it is the new value as an int, or null when that
    /// value is null. Each listed field with a non-empty default is written to the builder's main
    /// table for the given IDs.
    /// </summary>
    private void ApplyGrayOutDefaults(PropertySpec spec, object oldValue, PropertyBuilder builder, string key, object newValue, IList<long> ids) {
        if (!spec.HasAnyGrayOutData) {
            return;
        }
        int? index;
        index = default(int?);
        IEnumerable<NameDefValue> grayOutData;
        if (spec.EditorTypeName != null) {
            DeviceDataCollection collection = spec.Value as DeviceDataCollection;
            if (collection == null) {
                return;
            }
            // A value that is not a collection, or an empty collection, leaves every default
            // unwritten.
            if (((System.Collections.CollectionBase)collection).Count > 0) {
                index = collection[0].Index;
            } else {
                return;
            }
        } else if (newValue != null) {
            index = Convert.ToInt32(newValue, CultureInfo.InvariantCulture);
        }
        grayOutData = spec.GetGrayOutData(index);
        if (grayOutData != null) {
            foreach (NameDefValue item in grayOutData) {
                if (item.DefValue != null) {
                    if (item.DefValue.ToString().Length > 0) {
                        DbCommandExtensions.UpdateWithValue(Command, builder.GerPropertyMainTable(), key, ids, item.Name, item.DefValue);
                    }
                    builder.GetPropertyValue(item.Name, default(SpecType), out oldValue);
                }
            }
        }
    }
    private void OnGridPropertyValueChanged(object sender, PropertyValueChangedEventArgs e) {
        PropertyTag tag;
        PropertySpecDescriptor descriptor = e.ChangedItem.PropertyDescriptor as PropertySpecDescriptor;
        PropertyBuilder builder;
        List<long> ids;
        object newValue;
        object oldValue = e.OldValue;
        newValue = descriptor.GetValue(null);
        // Edits on a grid that has no tag are ignored here.
        if ((sender as PropertyGrid).Tag == null) {
            return;
        }
        tag = (sender as PropertyGrid).Tag as PropertyTag;
        ids = new List<long>();
        List<int> changedItems;
        // Setting Type below 4 ensures an OutputToObjectAssignment row exists for this panel and
        // item, with ObjectAssignedTo 0; an existing row is left as it is. The cast needs the new
        // value to be a boxed int.
        if (descriptor.pSpec.Id == "Type" && (int)newValue < 4) {
            string assignmentSql = string.Format("IF NOT EXISTS(SELECT * FROM [OutputToObjectAssignment] WHERE [PanelID]=@{0} AND [AssignmentType]=@{1}) BEGIN INSERT INTO [OutputToObjectAssignment] ([PanelID], [AssignmentType], [ObjectAssignedTo]) VALUES (@{0}, @{1}, 0) END", "PanelID", "AssignmentType");
            Command.Parameters.Clear();
            Command.Parameters.Add(CreateParameter(Command, "PanelID", DbType.Int32, PanelId));
            Command.Parameters.Add(CreateParameter(Command, "AssignmentType", DbType.Int32, ItemId));
            Command.CommandText = assignmentSql;
            Command.ExecuteScalar();
            Command.Parameters.Clear();
        }
        // Only a change from a code outside IsLockedCode's set into it adds the DACInputRange row,
        // with range 0 to 1 and current value 0. For example, 0 to 20034 inserts the row, but
        // 20028 to 20034 does not.
        if (descriptor.pSpec.Id == "CommOpt" && !IsLockedCode((int)oldValue) && IsLockedCode((int)newValue)) {
            string rangeSql = string.Format("IF NOT EXISTS(SELECT * FROM [DACInputRange] WHERE [PanelID]=@{0} AND [InputID]=@{1}) BEGIN INSERT INTO [DACInputRange] ([PanelID], [InputID], [MinValue], [MaxValue], [CurValue]) VALUES (@{0}, @{1}, 0, 1, 0) END", "PanelID", "AssignmentType");
            Command.Parameters.Clear();
            Command.Parameters.Add(CreateParameter(Command, "PanelID", DbType.Int32, PanelId));
            Command.Parameters.Add(CreateParameter(Command, "AssignmentType", DbType.Int32, ItemId));
            Command.CommandText = rangeSql;
            Command.ExecuteScalar();
            Command.Parameters.Clear();
        }
        // The bound record's ID is the only entry in the ID list passed to every write and reload
        // below.
        ids.Add(Convert.ToInt64(tag.RecordId));
        // Values without an editor type go straight to the column named by the spec ID, in the
        // bound table.
        if (string.IsNullOrEmpty(descriptor.pSpec.EditorTypeName)) {
            DbCommandExtensions.UpdateWithValue(Command, tag.TableName, tag.RecordKey, ids, descriptor.pSpec.Id, newValue);
        }
        if (ValueChangedCallback != null) {
            ValueChangedCallback(descriptor, newValue, tag.PropertyName);
        }
        // Editor-typed values are written by the builder when the spec has write SQL; otherwise
        // the builder only reloads.
        if (descriptor.pSpec.EditorTypeName != null) {
            if (descriptor.pSpec.ExtEditorData.EditWriteSQL != null) {
                tag.Builder.WritePropertyDataToDB(descriptor.pSpec, tag.RecordKey, ids);
            } else {
                tag.Builder.FillPropertiesWithData(tag.RecordKey, ids);
            }
        }
        // The bag is rebuilt and gray-out defaults are applied from that fresh state. It is then
        // rebuilt again so that defaults just written to the database show in the grid.
        builder = GetOrCreatePropertyBuilder(tag.PropertyName);
        builder.FillPropertiesWithData(tag.RecordKey, ids);
        builder.ApplyAccessLimits(tag.PropertyName, PanelId, false);
        builder.ApplyTypesModifiers();
        ApplyGrayOutDefaults(descriptor.pSpec, oldValue, builder, tag.RecordKey, newValue, ids);
        builder.FillPropertiesWithData(tag.RecordKey, ids);
        builder.ApplyAccessLimits(tag.PropertyName, PanelId, false);
        builder.ApplyTypesModifiers();
        (sender as PropertyGrid).SelectedObject = builder.GetPropertyBag();
        (sender as PropertyGrid).Invalidate();
        (sender as PropertyGrid).Refresh();
        changedItems = new List<int>();
        e.ChangedItem.Tag = changedItems;
        (sender as PropertyGrid).Invalidate();
        (sender as PropertyGrid).Refresh();
    }
    private void OnRefreshButtonClick(object sender, EventArgs e) {
        RefreshPanel();
    }
    protected override void Dispose(bool disposing) {
        if (disposing && components != null) {
            components.Dispose();
        }
        base.Dispose(disposing);
    }
    /// <summary>
    /// Designer layout: the tab page holds the docked grid, the save button runs
    /// OnRefreshButtonClick, and the other button closes with DialogResult.OK.
    /// </summary>
    private void InitializeComponent() {
        MainTabs = new TabControl();
        DetailsTab = new TabPage();
        Grid = new PropertyGrid();
        RefreshButton = new Button();
        OkButton = new Button();
        MainTabs.SuspendLayout();
        DetailsTab.SuspendLayout();
        this.SuspendLayout();
        MainTabs.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
        MainTabs.Controls.Add(DetailsTab);
        MainTabs.Location = new System.Drawing.Point(12, 12);
        MainTabs.Name = "mTabControl";
        MainTabs.SelectedIndex = 0;
        MainTabs.Size = new System.Drawing.Size(560, 401);
        MainTabs.TabIndex = 0;
        DetailsTab.Controls.Add(Grid);
        DetailsTab.Location = new System.Drawing.Point(4, 22);
        DetailsTab.Name = "PageMain";
        DetailsTab.Padding = new Padding(3);
        DetailsTab.Size = new System.Drawing.Size(552, 375);
        DetailsTab.TabIndex = 0;
        DetailsTab.Text = "PageMain";
        DetailsTab.UseVisualStyleBackColor = true;
        Grid.Dock = DockStyle.Fill;
        Grid.LineColor = System.Drawing.SystemColors.ControlDark;
        Grid.Location = new System.Drawing.Point(3, 3);
        Grid.Name = "mPropGrid";
        Grid.Size = new System.Drawing.Size(546, 369);
        Grid.TabIndex = 0;
        RefreshButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
        RefreshButton.Location = new System.Drawing.Point(493, 426);
        RefreshButton.Name = "mSaveButton";
        RefreshButton.Size = new System.Drawing.Size(75, 23);
        RefreshButton.TabIndex = 1;
        RefreshButton.Text = "CmdSave";
        RefreshButton.UseVisualStyleBackColor = true;
        RefreshButton.Click += OnRefreshButtonClick;
        OkButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
        OkButton.DialogResult = DialogResult.OK;
        OkButton.Location = new System.Drawing.Point(412, 426);
        OkButton.Name = "mCancelButton";
        OkButton.Size = new System.Drawing.Size(75, 23);
        OkButton.TabIndex = 2;
        OkButton.Text = "CmdCancel";
        OkButton.UseVisualStyleBackColor = true;
        this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
        this.AutoScaleMode = AutoScaleMode.Font;
        ClientSize = new System.Drawing.Size(584, 461);
        this.Controls.Add(OkButton);
        this.Controls.Add(RefreshButton);
        this.Controls.Add(MainTabs);
        FormBorderStyle = FormBorderStyle.SizableToolWindow;
        this.Name = "GenericEditOutputForm";
        ShowInTaskbar = false;
        StartPosition = FormStartPosition.CenterParent;
        this.Text = "GenericEditOutputForm";
        MainTabs.ResumeLayout(false);
        DetailsTab.ResumeLayout(false);
        this.ResumeLayout(false);
    }
    /// <summary>
    /// True only for 20028, 20034 and 20035.
    /// </summary>
    internal static bool IsLockedCode(int code) {
        switch (code) {
        case 20028:
        case 20034:
            return true;
        }
        return code == 20035;
    }
    /// <summary>
    /// Context stored in the grid's Tag by BindProperty and read back by the change handler;
    /// RecordId is kept as an object and converted to Int64 where it is used.
    /// </summary>
    private sealed class PropertyTag {
        public readonly string PropertyName;
        public readonly string TableName;
        public readonly PropertyBuilder Builder;
        public readonly string RecordKey;
        public readonly object RecordId;
        public PropertyTag(string propertyName, string tableName, PropertyBuilder builder, string recordKey, object recordId) {
            PropertyName = propertyName;
            TableName = tableName;
            Builder = builder;
            RecordKey = recordKey;
            RecordId = recordId;
        }
    }
}
