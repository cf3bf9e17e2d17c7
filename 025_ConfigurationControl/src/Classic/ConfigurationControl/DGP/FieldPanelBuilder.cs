using System;
using System.Collections.Generic;
using ZalvaRel.Configuration;
using System.Data;

namespace Classic.ConfigurationControl.DGP;

/// <summary>
/// Summary description for FieldPanelBuilder.
/// </summary>
internal partial class FieldPanelBuilder
{
    internal enum ComboSourceKind
    {
        Device,
        Sensors,
    }

    /// <summary>
    /// Panel that holds the editors.
    /// </summary>
    protected System.Windows.Forms.TableLayoutPanel panel;

    /// <summary>
    /// Command for database.
    /// </summary>
    internal IDbCommand dbCommand;

    /// <summary>
    /// Device index.
    /// </summary>
    internal int deviceIndex;

    /// <summary>
    /// Initializes a new instance of the
    /// <see cref="FieldPanelBuilder"/> class.
    /// </summary>
    public FieldPanelBuilder()
    {
    }

    /// <summary>
    /// Sets up the specified table layout panel.
    /// </summary>
    /// <param name="tableLayoutPanel">The table layout panel.</param>
    /// <param name="columns">The columns.</param>
    /// <param name="rows">The rows.</param>
    protected void SetupGrid(System.Windows.Forms.TableLayoutPanel tableLayoutPanel, int columns, int rows)
    {
        panel = tableLayoutPanel;
        // Every earlier editor is removed, so a panel can be rebuilt for another device.
        tableLayoutPanel.Controls.Clear();
        tableLayoutPanel.ColumnCount = columns;
        tableLayoutPanel.RowCount = rows;
        // Every row is set to auto size so the rows fit their controls.
        for (int i = 0; i < tableLayoutPanel.RowCount; i++)
        {
            if (i < tableLayoutPanel.RowStyles.Count)
            {
                tableLayoutPanel.RowStyles[i].SizeType = System.Windows.Forms.SizeType.AutoSize;
            }
            else
            {
                tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.AutoSize));
            }
        }
    }

    /// <summary>
    /// Adds a label.
    /// </summary>
    /// <param name="tableLayoutPanel">The table layout panel.</param>
    /// <param name="text">The text.</param>
    /// <param name="col">The col.</param>
    /// <param name="row">The row.</param>
    protected void AddLabel(System.Windows.Forms.TableLayoutPanel tableLayoutPanel, string text, int col, int row)
    {
        var l = new System.Windows.Forms.Label();
        l.Text = text;
        l.Dock = System.Windows.Forms.DockStyle.Fill;
        l.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;

        tableLayoutPanel.Controls.Add(l, col, row);
    }

    /// <summary>
    /// Adds a combo box.
    /// </summary>
    /// <param name="tableLayoutPanel">The table layout panel.</param>
    /// <param name="col">The col.</param>
    /// <param name="row">The row.</param>
    /// <returns>The result.</returns>
    protected System.Windows.Forms.ComboBox AddComboBox(
        System.Windows.Forms.TableLayoutPanel tableLayoutPanel,
        int col,
        int row)
    {
        var comboBox = new System.Windows.Forms.ComboBox();
        // DropDownList stops free text, so the selection is always one of the bound items.
        comboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
        comboBox.Dock = System.Windows.Forms.DockStyle.Fill;
        tableLayoutPanel.Controls.Add(comboBox, col, row);

        return comboBox;
    }

    /// <summary>
    /// Adds a labelled combo box listing the values of an enum type.
    /// </summary>
    /// <param name="tableLayoutPanel">The table layout panel.</param>
    /// <param name="text">The text.</param>
    /// <param name="row">The row.</param>
    /// <param name="type">The type.</param>
    /// <param name="textBox">The text box.</param>
    protected void AddEnumComboBox(System.Windows.Forms.TableLayoutPanel tableLayoutPanel, string text, int row, Type type, System.Windows.Forms.TextBox textBox)
    {
        // The text box must hold an integer, or this throws before anything is added.
        var idx = int.Parse(textBox.Text);

        AddLabel(tableLayoutPanel, text, 0, row);

        System.Windows.Forms.ComboBox comboBox = AddComboBox(tableLayoutPanel, 1, row);
        comboBox.Name = text;
        comboBox.DataSource = Enum.GetValues(type);
        comboBox.Tag = textBox;
        // A stored index past the end is clamped to the last item, so 9 on a list of five selects
        // item 4.
        if (idx >= comboBox.Items.Count)
        {
            comboBox.SelectedIndex = comboBox.Items.Count - 1;
        }
        else
        {
            comboBox.SelectedIndex = idx;
        }

        // The handler is attached after the first selection, so setting it up does not write back
        // to the text box.
        comboBox.SelectedIndexChanged += this.OnComboSelectionChanged;
    }

    /// <summary>
    /// Adds a labelled combo box listing the device range.
    /// </summary>
    /// <param name="tableLayoutPanel">The table layout panel.</param>
    /// <param name="text">The text.</param>
    /// <param name="row">The row.</param>
    /// <param name="cbc">The source kind.</param>
    /// <param name="textBox">The text box.</param>
    protected void AddLookupComboBox(System.Windows.Forms.TableLayoutPanel tableLayoutPanel, string text, int row, ComboSourceKind cbc, System.Windows.Forms.TextBox textBox)
    {
        // The text box must hold an integer device index.
        var selectedValue = int.Parse(textBox.Text);

        AddLabel(tableLayoutPanel, text, 0, row);

        System.Windows.Forms.ComboBox comboBox = AddComboBox(tableLayoutPanel, 1, row);
        comboBox.Name = text;

        // The device list comes from the database, using the dbCommand and deviceIndex set before
        // this call.
        var loader = new DeviceRangeLoader(dbCommand, this.deviceIndex);
        List<DeviceOption> dataSource = loader.GetDeviceRange();
        comboBox.DataSource = dataSource;
        comboBox.Tag = textBox;
        comboBox.ValueMember = StringTable.ni(-593019083);
        comboBox.DisplayMember = StringTable.ni(-593019097);
        // An index that is not in the list leaves nothing selected instead of throwing.
        if (dataSource.FindLast(option => option.DeviceIndex == selectedValue) == null)
        {
            comboBox.SelectedIndex = -1;
        }
        else
        {
            comboBox.SelectedValue = selectedValue;
        }

        // Attached last, so the first selection does not write back to the text box.
        comboBox.SelectedIndexChanged += this.OnComboSelectionChanged;
    }

    /// <summary>
    /// Adds a labelled text box.
    /// </summary>
    /// <param name="tableLayoutPanel">The table layout panel.</param>
    /// <param name="text">The text.</param>
    /// <param name="row">The row.</param>
    /// <param name="textBox">The text box.</param>
    protected void AddTextBox(System.Windows.Forms.TableLayoutPanel tableLayoutPanel, string text, int row, System.Windows.Forms.TextBox textBox)
    {
        AddLabel(tableLayoutPanel, text, 0, row);

        var textBox2 = new System.Windows.Forms.TextBox();
        textBox2.Dock = System.Windows.Forms.DockStyle.Fill;
        // The visible box keeps a link to the source box through its Tag; edits are copied across
        // through it.
        textBox2.Tag = textBox;
        textBox2.Text = textBox.Text;
        textBox2.TextChanged += this.TextBox_TextChanged;
        tableLayoutPanel.Controls.Add(textBox2, 1, row);
    }

    /// <summary>
    /// Handles the SelectedIndexChanged event of the comboBox control.
    /// </summary>
    /// <param name="sender">
    /// The source of the event.
    /// </param>
    /// <param name="e">
    /// The <see cref="EventArgs"/> instance containing the event data.
    /// </param>
    protected virtual void OnComboSelectionChanged(object sender, EventArgs e)
    {
        var comboBox = (System.Windows.Forms.ComboBox)sender;

        ((System.Windows.Forms.TextBox)comboBox.Tag).Text = ((int)comboBox.SelectedValue).ToString();
    }

    /// <summary>
    /// Handles the TextChanged event of the textBox control.
    /// </summary>
    /// <param name="sender">
    /// The source of the event.
    /// </param>
    /// <param name="e">
    /// The <see cref="EventArgs"/> instance containing the event data.
    /// </param>
    private void TextBox_TextChanged(object sender, EventArgs e)
    {
        var textBox2 = (System.Windows.Forms.TextBox)sender;
        System.Windows.Forms.TextBox textBox = (System.Windows.Forms.TextBox)textBox2.Tag;

        // Text that is not an integer is ignored, so the source box keeps its last valid value.
        try
        {
            int i = int.Parse(textBox2.Text);
            textBox.Text = i.ToString();
        }
        catch
        {
        }
    }
}
