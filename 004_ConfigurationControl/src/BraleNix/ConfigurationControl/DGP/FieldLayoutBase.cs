// Joined from EvteTix 012 (FieldLayoutBase.cs): the base of DGPSensor_PID's field layouts.
using System;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using System.Collections.Generic;
using ZalvaRel.Configuration;

internal partial class FieldLayoutBase
{
    protected TableLayoutPanel LayoutPanel;
    internal IDbCommand Command;
    internal int PanelId;
    internal int Bank;
    internal int Mode;
    /// <summary>Controller mode of the DGP (ATSDevices.DgpDev).</summary>
    private const int mconDgp = (int)BraleNix.Utilities.ATSDevices.DgpDev;

    public FieldLayoutBase()
    {
    }

    /// <summary>
    /// Init a table layout using columnCount*rowCount
    /// </summary>
    /// <param name="tableLayout"></param>
    /// <param name="columnCount">column number</param>
    /// <param name="rowCount">row number</param>
    void InitTableLayout(TableLayoutPanel tableLayout, int columnCount, int rowCount)
    {
        this.LayoutPanel = tableLayout;
        tableLayout.Controls.Clear();
        tableLayout.ColumnCount = columnCount;
        tableLayout.RowCount = rowCount;
        tableLayout.Dock = DockStyle.Fill;
        // Every row gets an AutoSize style. Row styles missing from the panel are added.
        for (int i = 0; i < tableLayout.RowCount; i++)
        {
            if (i < tableLayout.RowStyles.Count)
                tableLayout.RowStyles[i].SizeType = SizeType.AutoSize;
            else
                tableLayout.RowStyles.Add(new RowStyle(SizeType.AutoSize));
        }
    }

    /// <summary>
    /// Creates a label for the column named descr at (column,row) and added to tableLayout control.
    /// </summary>
    protected void AddLabel(TableLayoutPanel tableLayout, string descr, int column, int row)
    {
        Label descrLabel = new Label();
        descrLabel.Text = descr;
        descrLabel.Dock = DockStyle.Top;
        descrLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
        tableLayout.Controls.Add(descrLabel, column, row);
    }

    /// <summary>
    /// Creates a combobox
    /// </summary>
    /// <param name="tableLayout">the table layout</param>
    /// <param name="column">the column number</param>
    /// <param name="row">the row number</param>
    /// <param name="name">the name of the combobox</param>
    /// <returns>creates and returns the combobox</returns>
    protected ComboBox AddDropDown(TableLayoutPanel tableLayout, int column, int row, string name)
    {
        ComboBox optCombo = new ComboBox();
        optCombo.DropDownStyle = ComboBoxStyle.DropDownList;
        optCombo.Dock = DockStyle.Fill;
        optCombo.Name = name;
        tableLayout.Controls.Add(optCombo, column, row);
        return optCombo;
    }

    /// <summary>
    /// Add for type options, adds a label and a combobox in (column,row) for tableLayout
    /// </summary>
    /// <param name="tableLayout"></param>
    /// <param name="descr">the label</param>
    /// <param name="row"></param>
    /// <param name="optionType">the enum type whose values are listed</param>
    /// <param name="textData">correspond data</param>
    protected void AddEnumField(TableLayoutPanel tableLayout, string descr, int row, Type optionType, TextBox textData)
    {
        // The source text must parse as an int, or int.Parse throws before any control is added.
        int itemIndex = int.Parse(textData.Text);
        AddLabel(tableLayout, descr, 0, row);
        ComboBox optCombo = AddDropDown(tableLayout, 1, row, descr);
        optCombo.Name = descr;
        optCombo.DataSource = Enum.GetValues(optionType);
        optCombo.Tag = textData;
        // A stored index past the end of the enum list is clamped to the last item. For example, 9
        // with 4 values selects index 3.
        if (itemIndex >= optCombo.Items.Count)
        {
            optCombo.SelectedIndex = optCombo.Items.Count - 1;
        }
        else
        {
            optCombo.SelectedIndex = (int)itemIndex;
        }
        // The handler is attached after the initial selection, so setting up the field does not
        // write back to the source TextBox.
        optCombo.SelectedIndexChanged += OnComboSelectionChanged;
    }

    /// <summary>
    /// Add for special type options, adds a label and a combobox in (column,row) for tableLayout
    /// </summary>
    /// <param name="tableLayout"></param>
    /// <param name="descr">the label</param>
    /// <param name="row"></param>
    /// <param name="optionType">the lookup kind</param>
    /// <param name="textData">correspond data</param>
    protected void AddLookupField(TableLayoutPanel tableLayout, string descr, int row, LookupKind optionType, TextBox textData)
    {
        // Only fields whose label contains "Ground" and whose value is non-zero are shifted from
        // the stored number to the group id used in the device list. The shift depends on Bank and
        // Mode.
        int groupId = int.Parse(textData.Text);
        if (descr.Contains("Ground") && groupId != 0)
        {
            if (groupId > (Bank + 1) * 16 && Mode == 2 && Bank == 14 || Bank == 29 && groupId > (Bank + 1) * 8 && Mode == 2)
            {
                // Example: Bank 14, Mode 2, stored 241 gives 241 + (14 - 0) * 16 + 0 = 465.
                groupId += (Bank - Bank / 16) * 16 + (Bank / 16) * 256; //get the real index from the db record.
            }
            else if (Mode == 2 && Bank == 14 || Bank == 29 && Mode == 2)
            {
                groupId += (Bank - 1 - Bank / 16) * 16 + (Bank / 16) * 256;
            }
            else if (Mode == 2)
            {
                if (groupId <= Bank * 16 - 224 && Bank > 15) //page one
                {
                    groupId += 16 * 14 + Bank * 16;
                }
                else if (groupId > Bank * 16 - 224 && Bank > 15) //page two
                {
                    groupId += 16 * 14 + ((Bank + 1) * 16);
                }
                else if (groupId <= (Bank - 1) * 16)
                {
                    groupId += (Bank * 16);
                }
                else if (groupId > (Bank + 1) * 16 && Bank > 1)
                {
                    groupId += (Bank * 16);
                }
                else if (groupId > 32 && Bank == 1)
                {
                    groupId += 16;
                }
                else
                {
                    groupId += (Bank - 1) * 16;
                }
            }
            else
            {
                // Example outside Mode 2 with Bank 3: stored 5 gives 5 + (3 - 1 - 0) * 16 = 37.
                // With Bank 17: 5 + (17 - 1 - 1) * 16 + 256 = 501.
                groupId += (Bank - 1 - Bank / 16) * 16 + (Bank / 16) * 256; //get the real index from the db record.
            }
        }

        AddLabel(tableLayout, descr, 0, row);
        ComboBox optCombo = AddDropDown(tableLayout, 1, row, descr);
        optCombo.Name = descr;
        DeviceItemLoader DataBaseManager = new DeviceItemLoader(Command, PanelId);
        List<DeviceListItem> tem = DataBaseManager.LoadDeviceItems();
        // In Mode 2, entries with group type 5 are hidden. When Mode equals mconDgp, types 4 and 5
        // are hidden. Otherwise the whole list is kept.
        tem.RemoveAll(delegate (DeviceListItem sensor)
        {
            if (Mode == 2)
            {
                return sensor.mCurGroupType == 5;
            }
            else
                if (Mode == mconDgp)
            {
                return (sensor.mCurGroupType == 4 || sensor.mCurGroupType == 5);
            }
            else
            {
                return false;
            }
        });
        optCombo.DataSource = tem;
        optCombo.Tag = textData;
        optCombo.ValueMember = "mCurSensorGroupID";
        optCombo.DisplayMember = "mCurGroupDescr";
        // SelectedValue is only set when the shifted id exists in the filtered list. Otherwise the
        // combo shows no selection.
        DeviceListItem test = tem.FindLast(delegate (DeviceListItem sensor)
        { return sensor.mCurSensorGroupID == groupId; });
        if (test == null)
        {
            optCombo.SelectedIndex = -1;
        }
        else
        {
            optCombo.SelectedValue = groupId;
        }

        optCombo.SelectedIndexChanged += OnComboSelectionChanged;
    }

    /// <summary>
    /// Add for string option, adds a label in (column,row) and adds a textbox for tableLayout
    /// </summary>
    /// <param name="tableLayout"></param>
    /// <param name="labelName">the label</param>
    /// <param name="row">the row of tablelayout</param>
    /// <param name="textData">the source data to be linked using textchanged event</param>
    protected void AddTextField(TableLayoutPanel tableLayout, string labelName, int row, TextBox textData)
    {
        AddLabel(tableLayout, labelName, 0, row);

        // Edits here are copied back to the source TextBox through Tag in OnTextModified.
        TextBox option = new TextBox();
        option.Dock = DockStyle.Fill;
        option.Tag = textData;
        option.Text = textData.Text;
        option.TextChanged += OnTextModified;
        tableLayout.Controls.Add(option, 1, row);
    }

    /// <summary>
    /// Writes the combo's value back to the source TextBox. For "Ground" fields it reverses the
    /// bank offset applied in AddLookupField.
    /// </summary>
    protected virtual void OnComboSelectionChanged(object sender, EventArgs e)
    {

        ComboBox comboExtendObj = (ComboBox)sender;
        TextBox textBoxSrc = (TextBox)comboExtendObj.Tag;
        if (comboExtendObj.Name.Contains("Ground"))
        {
            // Value 0 is stored as "65535".
            if ((int)comboExtendObj.SelectedValue == 0)
            {
                textBoxSrc.Text = "65535";
                return;
            }
            // Example for Bank 3: value 300 minus (0 + 2 * 16) = 268, which is over 255, so the
            // offset with Bank instead of Bank - 1 is used: 300 - 48 = 252.
            if ((int)comboExtendObj.SelectedValue - ((Bank / 16) * 256 + (Bank - 1 - (Bank / 16)) * 16) > 255)
            {
                textBoxSrc.Text = (((int)comboExtendObj.SelectedValue - ((Bank / 16) * 256 + (Bank - (Bank / 16)) * 16)).ToString());
                return;
            }
            if (Mode == 2 && Bank == 1 && (int)comboExtendObj.SelectedValue > 32)
            {
                textBoxSrc.Text = (((int)comboExtendObj.SelectedValue - Bank * 16).ToString());
                return;
            }
            if (Mode == 2 && (int)comboExtendObj.SelectedValue > Bank * 32 && Bank > 15)
            {
                textBoxSrc.Text = (((int)comboExtendObj.SelectedValue - 256 - ((Bank - 1) * 16)).ToString());
                return;
            }
            if (Mode == 2 && (int)comboExtendObj.SelectedValue > Bank * 32)
            {
                textBoxSrc.Text = (((int)comboExtendObj.SelectedValue - (Bank) * 16).ToString());
                return;
            }
            // Default reverse of the shift applied outside Mode 2. For example, Bank 3 turns 37
            // back into 5.
            textBoxSrc.Text = (((int)comboExtendObj.SelectedValue - ((Bank / 16) * 256 + (Bank - 1 - (Bank / 16)) * 16)).ToString());
        }
        else
            textBoxSrc.Text = ((int)comboExtendObj.SelectedValue).ToString();
    }

    private void OnTextModified(object sender, EventArgs e)
    {
        TextBox textBoxSrc = (TextBox)sender;
        TextBox textBoxSec = (TextBox)textBoxSrc.Tag;
        // Text that is not an integer is ignored, so the source keeps its last valid value.
        try
        {
            int itemIndex = int.Parse(textBoxSrc.Text);
            textBoxSec.Text = itemIndex.ToString();
        }
        catch { }
    }

    /// <summary>
    /// Bank and Mode are read before the layout is built because AddLookupField and
    /// OnComboSelectionChanged depend on them.
    /// </summary>
    internal void Initialize(int id, IDbCommand dbCmd, TableLayoutPanel tableLayout, int columnCount, int rowCount)
    {
        Command = dbCmd;
        PanelId = id;
        // Both lookups return 0 when no row matches.
        Bank = GetSubSystem(PanelId);
        Mode = GetAppControllerIndex(PanelId);
        InitTableLayout(tableLayout, columnCount, rowCount);
    }

    private int GetSubSystem(int zoneID)
    {
        int subSystem = 0;
        string query = String.Format(("SELECT zoneType FROM [dbo].[ATSZones]") + " where zoneId = {0}", zoneID);
        List<object[]> dataSet = DBMgr.GetArray(Command, query);
        if (dataSet.Count > 0)
        {
            subSystem = (int)dataSet[0][0];
        }
        return subSystem;
    }

    private int GetAppControllerIndex(int zoneID)
    {
        int subSystem = 0;
        string query = String.Format(("Select controllerType from [dbo].[ATSApplicationControllers]") + " WHERE controllerID IN (Select controllerId from [dbo].[ATSZones] WHERE zoneId =  {0})", zoneID);
        List<object[]> dataSet = DBMgr.GetArray(Command, query);
        if (dataSet.Count > 0)
        {
            subSystem = (int)dataSet[0][0];
        }
        return subSystem;
    }
}
