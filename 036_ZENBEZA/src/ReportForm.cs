/*
 * A dialog that keeps one saved setting per unit: a device picked from a drop-down and four check
 * boxes. The constructor builds the controls, reads the unit's panel and index from the Unit
 * table, fills the device list and loads any saved row, then sets the captions. Save and Clear run
 * the SQL strings held in fields, all on the caller's shared IDbCommand, and both then invoke the
 * callback so the caller can react. The SQL text and captions are resolved from StringTable, and
 * the captions are localized through CultureResources.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using ZENBEZA.Config;
using UdPluginApi.Utilities;
using ZalvaRel.Configuration;
using ZalvaRel.Extensions;

/// <summary>
/// Unit Schedule
/// </summary>
internal sealed partial class ReportForm : Form
{
    /// <summary>
    /// Database command
    /// </summary>
    protected readonly IDbCommand Command;
    /// <summary>
    /// Gets a table data, base configuration table
    /// </summary>
    protected readonly TTableData TableData;
    /// <summary>
    /// id of the panel
    /// </summary>
    protected readonly Int32 PanelId;
    /// <summary>
    /// id of the unit
    /// </summary>
    protected readonly Int32 Index;
    /// <summary>
    /// Reference to the index of the panel inside the board
    /// </summary>
    protected readonly Int32 ItemIndex;
    /// <summary>
    /// id of the schedule
    /// </summary>
    protected readonly Int32 Mode;
    /// <summary>
    /// Reference to the type of the panel inside the board
    /// </summary>
    protected readonly Int32 Id;
    /// <summary>
    /// Type maker
    /// </summary>
    protected readonly TypeMaker TypeMaker;
    /// <summary>
    /// Selectable devices by index
    /// </summary>
    protected readonly IDictionary<Int32, UIDeviceData> DeviceMap;
    /// <summary>
    /// Represents an action to be taken
    /// </summary>
    protected readonly Action ChangedCallback;

    private IContainer Components;
    private Label DeviceLabel;
    private ComboBox DeviceCombo;
    private CheckBox OptionCheck1;
    private CheckBox OptionCheck2;
    private CheckBox OptionCheck3;
    private CheckBox OptionCheck4;
    private Button ClearButton;
    private Button SaveButton;

    /// <summary>
    /// Field initializers run before the constructor body, so these statements are already set when
    /// the constructor calls LoadSettings.
    /// </summary>
    protected String ListSql = StringTable.GetString2(908895492);
    protected String LoadSettingsSql = StringTable.GetString2(908895838);
    protected String SaveSql = StringTable.GetString2(908896247);
    protected String InsertSql = StringTable.GetString2(908896053);
    protected String DeleteSql = StringTable.GetString2(908894317);
    protected String SelectSql = StringTable.GetString2(908894680);

    #region Constructors

    /// <summary>
    /// Constructor
    /// </summary>
    /// <param name="dbCommand"></param>
    /// <param name="tableData"></param>
    /// <param name="idPanel"></param>
    /// <param name="unitId"></param>
    /// <param name="scheduleType"></param>
    /// <param name="typeMaker"></param>
    /// <param name="action"></param>
    public ReportForm(IDbCommand dbCommand, TTableData tableData, Int32 idPanel, Int32 unitId, Int32 scheduleType, TypeMaker typeMaker, Action action)
    {
        // The controls have to exist before LoadSettings fills the combo and sets the check boxes,
        // so they are created first.
        InitializeComponents();

        Command = dbCommand;
        TableData = tableData;
        PanelId = idPanel;
        Index = unitId;
        Mode = scheduleType;

        // Reads the unit row to get its panel id (stored in Id) and its index on that panel
        // (stored in ItemIndex). Together with PanelId, these two values are bound into every
        // later statement in this form.
        dbCommand.CommandText = "select [IdPanel], [Index] from [Unit] where [Id] = @IdUnit";

        dbCommand.Parameters.Clear();
        dbCommand.AddParameter("@IdUnit", DbType.Int32).Value = unitId;

        using (IDataReader reader = dbCommand.ExecuteReader())
        {
            reader.Read();
            // The column order follows the select list, with 0 = IdPanel and 1 = Index.
            Id = reader.GetInt32(0);
            ItemIndex = reader.GetInt32(1);
        }

        TypeMaker = typeMaker;
        ChangedCallback = action;

        // The map is keyed by UIDeviceData.Index, so every entry needs a distinct index or
        // ToDictionary throws; the sequence shown uses -2 and -1.
        DeviceMap = CreateDeviceSequence().ToDictionary(x => x.Index);

        // LoadSettings needs both DeviceMap and the ItemIndex and Id values read above, so it has
        // to run after them.
        LoadSettings();

        // Caption keys are resolved from StringTable and localized through CultureResources, after
        // the data has been loaded.
        DeviceLabel.Text = CultureResources.GetString(StringTable.GetString2(908894857));
        OptionCheck1.Text = CultureResources.GetString(StringTable.GetString2(908894887));
        OptionCheck2.Text = CultureResources.GetString(StringTable.GetString2(908894907));
        OptionCheck3.Text = CultureResources.GetString(StringTable.GetString2(908894812));
        OptionCheck4.Text = CultureResources.GetString(StringTable.GetString2(908894845));
        ClearButton.Text = CultureResources.GetString(StringTable.GetString2(908894751));
        SaveButton.Text = CultureResources.GetString(StringTable.GetString2(908894768));
        this.Text = CultureResources.GetString(StringTable.GetString2(908895191));
    }

    #endregion
    #region Public

    /// <summary>
    /// Get Maxs
    /// </summary>
    /// <param name="source"></param>
    /// <param name="typeMaker"></param>
    /// <returns></returns>
    public static Object FirstColumnOrEmpty(List<Object[]> source, TypeMaker typeMaker)
    {
        // With no rows the result is an empty string, so callers' ToString always yields text.
        // Otherwise only row 0, column 0 is used; for example, rows [[5, 1], [7, 0]] give 5.
        if (source.Count == 0)
        {
            return string.Empty;
        }
        else
        {
            // Takes the first column of the first row. Any further rows are ignored.
            return source[0][0];
        }
    }

    /// <summary>
    /// Save Data
    /// </summary>
    /// <returns></returns>
    public String SaveSettings()
    {
        // With no device chosen nothing is written and an empty string is returned, so the update,
        // insert and read-back below all depend on a selection.
        if (DeviceCombo.SelectedItem == null)
        {
            return String.Empty;
        }

        Command.CommandText = this.SaveSql;
        Command.Parameters.Clear();

        // The cast holds because the combo is filled only from DeviceMap values, which are
        // UIDeviceData.
        Command.AddParameter("@Index", DbType.Int32).Value = (DeviceCombo.SelectedItem as UIDeviceData).Index;
        Command.AddParameter("@Monday", DbType.Boolean).Value = OptionCheck1.Checked;
        Command.AddParameter("@Tuesday", DbType.Boolean).Value = OptionCheck2.Checked;
        Command.AddParameter("@Wednesday", DbType.Boolean).Value = OptionCheck3.Checked;
        Command.AddParameter("@Thursday", DbType.Boolean).Value = OptionCheck4.Checked;
        Command.AddParameter("@IdUnit", DbType.Int32).Value = ItemIndex;
        Command.AddParameter("@IdPanel", DbType.Int32).Value = Id;
        Command.AddParameter("@PanelId", DbType.Int32).Value = PanelId;

        // The update runs first, and if it touched no rows the insert reuses the same bound
        // parameters. The first save for a unit therefore creates the row, and later saves update
        // it.
        if (Command.ExecuteNonQuery() == 0)
        {
            Command.CommandText = this.InsertSql;
            Command.ExecuteNonQuery();
        }

        // The parameters are rebuilt for the read-back, and the first column of the first returned
        // row becomes the return value as text.
        Command.CommandText = this.SelectSql;
        Command.Parameters.Clear();
        Command.AddParameter("@IdUnit", DbType.Int32).Value = ItemIndex;
        Command.AddParameter("@IdPanel", DbType.Int32).Value = Id;
        Command.AddParameter("@Attribute", DbType.Int32).Value = PanelId;

        return FirstColumnOrEmpty(DBMgr.GetArray(Command, this.SelectSql), TypeMaker).ToString();
    }

    /// <summary>
    /// Get Maxs
    /// </summary>
    /// <returns></returns>
    public String LoadSavedValue()
    {
        // Runs the same read-back query as the end of SaveSettings, without writing anything
        // first.
        Command.CommandText = this.SelectSql;
        Command.Parameters.Clear();
        Command.AddParameter("@IdUnit", DbType.Int32).Value = ItemIndex;
        Command.AddParameter("@IdPanel", DbType.Int32).Value = Id;
        Command.AddParameter("@Attribute", DbType.Int32).Value = PanelId;

        return FirstColumnOrEmpty(DBMgr.GetArray(Command, this.SelectSql), TypeMaker).ToString();
    }

    #endregion

    #region Private

    /// <summary>
    /// Fill Form
    /// </summary>
    private void LoadSettings()
    {
        var items = DeviceCombo.Items;
        // The list holds only the DeviceMap entries; index -1 leaves nothing selected unless a
        // saved row picks a device below.
        items.AddRange(this.DeviceMap.Values.ToArray());
        DeviceCombo.SelectedIndex = -1;

        // Get info about this device
        Command.CommandText = this.LoadSettingsSql;

        Command.Parameters.Clear();
        Command.AddParameter("@IdUnit", DbType.Int32).Value = ItemIndex;
        Command.AddParameter("@Attribute", DbType.Int32).Value = PanelId;
        Command.AddParameter("@IdPanel", DbType.Int32).Value = Id;

        var q = DBMgr.GetArray(Command, this.LoadSettingsSql);
        // When no row is saved, the combo stays unselected and the boxes stay unchecked. A saved
        // row must hold an Int32 device index in column 0 and booleans in columns 1 to 4 for these
        // casts to succeed.
        if (q.Count != 0)
        {
            Object[] r = q[0];
            this.SelectDeviceByIndex((Int32)r[0]);
            OptionCheck1.Checked = (Boolean)r[1];
            OptionCheck2.Checked = (Boolean)r[2];
            OptionCheck3.Checked = (Boolean)r[3];
            OptionCheck4.Checked = (Boolean)r[4];
        }
    }

    #region Combo


    /// <summary>
    /// Fill Combo Schedule
    /// </summary>
    /// <param name="index"></param>
    private void SelectDeviceByIndex(Int32 index)
    {
        // Since the map is keyed by Index, this finds the same entry as a key lookup. When nothing
        // matches, the default pair has a null Value and the current selection is left unchanged.
        var zone = this.DeviceMap.FirstOrDefault(x => x.Value.Index == index);
        if (zone.Value != null)
        {
            DeviceCombo.SelectedItem = zone.Value;
        }
    }

    #endregion

    private IEnumerable<UIDeviceData> CreateDeviceSequence()
    {
        // Offers two fixed choices, -2 and -1, with localized names; a saved index outside these
        // finds no match in SelectDeviceByIndex.
        return new[]
        {
            new UIDeviceData
            {
                Index = -2,
                Name = CultureResources.GetString("str_unused_device")
            },
            new UIDeviceData
            {
                Index = -1,
                Name = CultureResources.GetString("str_none")
            }
        };
    }

    /// <summary>
    /// Handles the Click event of the ButtonClear control.
    /// </summary>
    /// <param name="sender">The source of the event.</param>
    /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
    private void OnClearClicked(Object sender, EventArgs e)
    {
        // Deletes the saved row for this unit and panel, then resets the combo and all four boxes
        // so the form matches the cleared state.
        Command.CommandText = this.DeleteSql;
        Command.Parameters.Clear();
        Command.AddParameter("@IdUnit", DbType.Int32).Value = ItemIndex;
        Command.AddParameter("@Attribute", DbType.Int32).Value = PanelId;
        Command.AddParameter("@IdPanel", DbType.Int32).Value = Id;

        Command.ExecuteNonQuery();

        DeviceCombo.SelectedItem = null;
        OptionCheck1.Checked = OptionCheck2.Checked = OptionCheck3.Checked = OptionCheck4.Checked = false;

        // The null-conditional call lets the form work without a callback.
        ChangedCallback?.Invoke();
    }

    /// <summary>
    /// Handles the Click event of the BtnOk control.
    /// </summary>
    /// <param name="sender">The source of the event.</param>
    /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
    private void OnSaveClicked(Object sender, EventArgs e)
    {
        // The returned text is discarded here. The callback runs even when nothing was written
        // because no device was selected.
        this.SaveSettings();

        // Call method from OK Click
        ChangedCallback?.Invoke();
    }

    #endregion

    /// <summary>
    /// The container is disposed only when set and disposing is true, and the base Form then
    /// releases its own controls.
    /// </summary>
    protected override void Dispose(Boolean disposing)
    {
        if (disposing && Components != null)
        {
            Components.Dispose();
        }
        base.Dispose(disposing);
    }

    private void InitializeComponents()
    {
        // ApplyResources looks up each control's layout by the key passed, and each control's Name
        // is set to that same key.
        ComponentResourceManager resources = new ComponentResourceManager(typeof(ReportForm));
        DeviceLabel = new Label();
        DeviceCombo = new ComboBox();
        OptionCheck1 = new CheckBox();
        OptionCheck2 = new CheckBox();
        OptionCheck3 = new CheckBox();
        OptionCheck4 = new CheckBox();
        ClearButton = new Button();
        SaveButton = new Button();
        // Layout is suspended while the controls are configured and added, then resumed and
        // performed once at the end.
        this.SuspendLayout();

        resources.ApplyResources(DeviceLabel, StringTable.GetString2(908906611));
        DeviceLabel.Name = StringTable.GetString2(908906611);

        DeviceCombo.DropDownStyle = ComboBoxStyle.DropDownList;
        DeviceCombo.FormattingEnabled = true;
        resources.ApplyResources(DeviceCombo, StringTable.GetString2(908895151));
        DeviceCombo.Name = StringTable.GetString2(908895151);

        resources.ApplyResources(OptionCheck1, StringTable.GetString2(908895155));
        OptionCheck1.Name = StringTable.GetString2(908895155);
        OptionCheck1.UseVisualStyleBackColor = true;

        resources.ApplyResources(OptionCheck2, StringTable.GetString2(908895161));
        OptionCheck2.Name = StringTable.GetString2(908895161);
        OptionCheck2.UseVisualStyleBackColor = true;

        resources.ApplyResources(OptionCheck3, StringTable.GetString2(908895052));
        OptionCheck3.Name = StringTable.GetString2(908895052);
        OptionCheck3.UseVisualStyleBackColor = true;

        resources.ApplyResources(OptionCheck4, StringTable.GetString2(908895071));
        OptionCheck4.Name = StringTable.GetString2(908895071);
        OptionCheck4.UseVisualStyleBackColor = true;

        resources.ApplyResources(ClearButton, StringTable.GetString2(908895075));
        ClearButton.Name = StringTable.GetString2(908895075);
        ClearButton.UseVisualStyleBackColor = true;
        // The Clear and Save buttons are the only controls wired to handlers; the combo and check
        // boxes are read only when a button is clicked.
        ClearButton.Click += new EventHandler(this.OnClearClicked);

        resources.ApplyResources(SaveButton, StringTable.GetString2(908895093));
        SaveButton.Name = StringTable.GetString2(908895093);
        SaveButton.UseVisualStyleBackColor = true;
        SaveButton.Click += new EventHandler(this.OnSaveClicked);

        resources.ApplyResources(this, StringTable.GetString2(908908028));
        this.AutoScaleMode = AutoScaleMode.Font;
        this.Controls.Add(SaveButton);
        this.Controls.Add(ClearButton);
        this.Controls.Add(OptionCheck4);
        this.Controls.Add(OptionCheck3);
        this.Controls.Add(OptionCheck2);
        this.Controls.Add(OptionCheck1);
        this.Controls.Add(DeviceCombo);
        this.Controls.Add(DeviceLabel);
        this.Name = StringTable.GetString2(908895097);
        this.ResumeLayout(false);
        this.PerformLayout();
    }
}
