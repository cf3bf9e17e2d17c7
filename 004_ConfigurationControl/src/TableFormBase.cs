/*
 * Base for forms that fill a TableLayoutPanel with label and editor rows bound to hidden text
 * boxes. Initialize must run first: it stores the command and panel ID, reads two per-panel counts
 * into baseValue and extraValue, and resets the container. Each Add method puts a label in column
 * 0 and an editor in column 1 and keeps the backing TextBox in the editor's Tag. The change
 * handlers write the edited value back to that TextBox as text. For combos whose label contains
 * "Event", AddValueComboBox shifts the stored number by an offset built from both counts, and
 * OnComboSelectionChanged subtracts it again.
 */
using System;
using System.Data;
using System.Windows.Forms;
using System.Collections.Generic;
using System.Data.SqlClient;
using ZalvaRel.Configuration;
using ZalvaRel.Extensions;

/// <summary> Aggregates child property group builders.</summary>
internal class TableFormBase
{
    /// <summary>
    /// The kind only decides whether zero-valued list items are kept: Aux1Force keeps them,
    /// EventRelay drops them.
    /// </summary>
    internal enum ValueSourceKind
    {
        EventRelay,
        Aux1Force
    }

    /// <summary>The host container.</summary>
    protected TableLayoutPanel layoutPanel;

    /// <summary>
    /// Set by Initialize and read by the count queries and by ZoneRepository in AddValueComboBox.
    /// </summary>
    internal IDbCommand command;
    internal int deviceType;
    /// <summary>
    /// baseValue and extraValue are the first column of the first row from the two count queries,
    /// or 0 when a query returns no rows; they drive the offset arithmetic for Event combos.
    /// </summary>
    internal int baseValue;
    internal int extraValue;

    #region Infrastructure

    /// <summary>
    /// Every row gets an AutoSize style; row styles missing from the panel are added.
    /// </summary>
    private void init(TableLayoutPanel container
                      , int colsCount
                      , int rowsCount)
    {
        layoutPanel = container;

        // Clearing first lets the same panel be filled again without stacking old editors.
        container.Controls.Clear();
        container.ColumnCount = colsCount;
        container.RowCount = rowsCount;

        container.Dock = DockStyle.Fill;

        for (int i = 0; i < container.RowCount; i++)
        {
            if (i < container.RowStyles.Count)
                container.RowStyles[i].SizeType = SizeType.AutoSize;
            else
                container.RowStyles.Add(new RowStyle(SizeType.AutoSize));
        }
    }

    protected void AddLabel(TableLayoutPanel container, string label, int col, int row)
    {
        Label uiLabel = new Label();
        uiLabel.Text = label;
        uiLabel.Dock = DockStyle.Top;
        uiLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
        container.Controls.Add(uiLabel, col, row);
    }

    protected ComboBox AddComboBox(TableLayoutPanel container, int col, int row, string name)
    {
        ComboBox uiCombo = new ComboBox();
        uiCombo.DropDownStyle = ComboBoxStyle.DropDownList;
        uiCombo.Dock = DockStyle.Fill;
        uiCombo.Name = name;
        container.Controls.Add(uiCombo, col, row);

        return uiCombo;
    }


    protected void AddEnumComboBox(TableLayoutPanel container, string label, int row, Type enumType, TextBox txt)
    {
        // The bound text must be an integer; int.Parse throws before any control is added
        // otherwise.
        int val = int.Parse(txt.Text);
        AddLabel(container, label, 0, row);

        ComboBox uiCombo = AddComboBox(container, 1, row, label);
        uiCombo.Name = label;

        // Items follow Enum.GetValues order, so the stored number selects by position in that
        // list, not by enum value.
        uiCombo.DataSource = Enum.GetValues(enumType);

        uiCombo.Tag = txt;
        // Values past the end select the last item, e.g. 7 with five members selects index 4.
        uiCombo.SelectedIndex = (val >= uiCombo.Items.Count) ? (uiCombo.Items.Count - 1) : val;

        // Subscribing after the initial selection keeps that selection from writing back to the
        // text box.
        uiCombo.SelectedIndexChanged +=
            new System.EventHandler(OnComboSelectionChanged);
    }

    protected void AddValueComboBox(TableLayoutPanel container, string label, int row, ValueSourceKind kind, TextBox txt)
    {
        int combobox_value;
        int val = int.Parse(txt.Text);
        // Only labels containing "Event" get the offset; other labels use the stored number
        // directly.
        if (label.Contains("Event"))
        {
            if (val == 0)
            {
                combobox_value = 0;
            }
            else if ((val > ((baseValue + 1) * 16)) && (extraValue == 2) && (baseValue == 14) || (baseValue == 29) && (val > ((baseValue + 1) * 8)) && (extraValue == 2))
            {
                // Example with baseValue 14, extraValue 2 and val 250: 250 exceeds 240, so the
                // offset is 14*16 = 224 and the combo value is 474.
                combobox_value = val + (((baseValue - (baseValue / 16)) * 16) + ((baseValue / 16) * 256));
            }
            else if (((extraValue == 2) && (baseValue == 14)) || ((baseValue == 29) && (extraValue == 2)))
            {
                // With baseValue 14, extraValue 2 and val 10 the offset is 13*16 = 208, giving
                // 218.
                combobox_value = val + (((baseValue - 1 - (baseValue / 16)) * 16) + ((baseValue / 16) * 256));
            }
            else if (extraValue == 2)
            {
                // For baseValue above 15, e.g. 20 with val 10: 10 is at most 96, so the value is
                // 10 + 224 + 320 = 554.
                if ((val <= ((baseValue * 16) - 224)) && (baseValue > 15))
                {
                    combobox_value = val + 224 + (baseValue * 16);
                }
                else if ((val > ((baseValue * 16) - 224)) && (baseValue > 15))
                {
                    combobox_value = val + 224 + ((baseValue + 1) * 16);
                }
                else if (val <= ((baseValue - 1) * 16))
                {
                    // For baseValue 3 and val 20: 20 is at most 32, so the value is 20 + 32 = 52.
                    combobox_value = val + ((baseValue - 1) * 16);
                }
                else if ((val > ((baseValue + 1) * 16)) && (baseValue > 1))
                {
                    combobox_value = val + (baseValue * 16);
                }
                else if ((val > 32) && (baseValue == 1))
                {
                    combobox_value = val + 16;
                }
                else
                {
                    combobox_value = val + ((baseValue - 1) * 16);
                }
            }
            else
            {
                // With extraValue not 2, e.g. baseValue 20 and val 5: 20/16 is 1, so the offset is
                // 18*16 + 256 = 544 and the value 549; baseValue 3 gives 5 + 32 = 37.
                combobox_value = val + (((baseValue - 1 - (baseValue / 16)) * 16) + ((baseValue / 16) * 256));
            }
        }
        else
        {
            combobox_value = val;
        }
        AddLabel(container, label, 0, row);

        ComboBox uiCombo = AddComboBox(container, 1, row, label);
        uiCombo.Name = label;

        //SQL set datasource

        ZoneRepository SER = new ZoneRepository(command, deviceType);
        // The list is queried anew for each combo, using the command and panel ID stored by
        // Initialize.
        List<ZoneItem> dataSource = SER.SelectEventRelayData();

        dataSource.RemoveAll(x => x.Value == 0 && kind != ValueSourceKind.Aux1Force);
        uiCombo.DataSource = dataSource;

        uiCombo.Tag = txt;
        uiCombo.ValueMember = "Value";
        uiCombo.DisplayMember = "Text";


        // A number with no matching item leaves the combo with no selection.
        if (dataSource.FindLast(i => i.Value == combobox_value) == null)
        {
            uiCombo.SelectedIndex = -1;
        }
        else
        {
            uiCombo.SelectedValue = combobox_value;
        }

        uiCombo.SelectedIndexChanged +=
            new System.EventHandler(OnComboSelectionChanged);
    }


    protected void AddTextBox(TableLayoutPanel container, string label, int row, TextBox ctxt)
    {
        AddLabel(container, label, 0, row);

        TextBox uiText = new TextBox();
        uiText.Dock = DockStyle.Fill;
        uiText.Tag = ctxt;
        uiText.Text = ctxt.Text;

        uiText.TextChanged += new System.EventHandler(TextboxChanged);

        container.Controls.Add(uiText, 1, row);
    }

    protected virtual void OnComboSelectionChanged(object sender, EventArgs e)
    {
        ComboBox cb = (ComboBox)sender;
        TextBox tb = (TextBox)cb.Tag;

        if (cb.Name.Contains("Event"))
        {
            // Zero maps back to "0", mirroring the zero case used when the combo was filled.
            if ((int)cb.SelectedValue == 0)
            {
                tb.Text = "0";
            }
            else if ((int)cb.SelectedValue - ((((baseValue / 16) * 256)) + ((baseValue - 1 - (baseValue / 16)) * 16)) > 255)
            {
                tb.Text = (int)cb.SelectedValue - (((baseValue / 16) * 256) + ((baseValue - (baseValue / 16)) * 16)) + "";
            }
            else if ((baseValue == 1) && (extraValue == 2) && ((int)cb.SelectedValue > 32))
            {
                tb.Text = ((int)cb.SelectedValue - (baseValue * 16)) + "";
            }
            else if ((extraValue == 2) && ((int)cb.SelectedValue > (baseValue * 32)) && (baseValue > 15))
            {
                tb.Text = ((int)cb.SelectedValue - 256 - ((baseValue - 1) * 16)) + "";
            }
            else if ((extraValue == 2) && ((int)cb.SelectedValue > (baseValue * 32)))
            {
                tb.Text = ((int)cb.SelectedValue - (baseValue * 16)) + "";
            }
            else
            {
                // Example: with extraValue not 2, baseValue 20 turns 549 back into 5 and baseValue
                // 3 turns 37 back into 5.
                tb.Text = ((int)cb.SelectedValue - ((((baseValue / 16) * 256)) + ((baseValue - 1 - (baseValue / 16)) * 16))) + "";
            }
        }
        else
        {
            // Non-Event combos store the selected value unchanged.
            tb.Text = ((int)cb.SelectedValue) + "";
        }
    }

    private void TextboxChanged(object sender, EventArgs e)
    {
        TextBox tb = (TextBox)sender;
        TextBox et = (TextBox)tb.Tag;
        try
        {
            // Only text that parses as an integer is passed on, normalized, e.g. "007" becomes
            // "7"; other text leaves the bound box as it was.
            int val = int.Parse(tb.Text);
            et.Text = "" + val;
        }
        catch (Exception)
        {
            //supress
        }
    }
    #endregion

    internal void Initialize(int panelID, IDbCommand command, TableLayoutPanel container, int cols, int rows)
    {
        // command must be stored before the two count queries below, which read the field.
        this.command = command;
        deviceType = panelID;
        baseValue = getPanelEvtRlyCnt(deviceType);
        extraValue = getPanelAuxRlyCnt(deviceType);
        init(container, cols, rows);
    }

    private int getPanelEvtRlyCnt(int pnlID)
    {
        int evtCnt = 0;
        string query = string.Format(StringTable.Key_GetPaneleEvtRlyCount_SQL + pnlID.ToString());
        List<object[]> result = DBMgr.GetArray(command, query);
        // No rows gives a count of 0; otherwise the first column must be a boxed Int32 for the
        // cast.
        if (result.Count > 0)
        {
            evtCnt = (int)result[0][0];
        }

        return evtCnt;
    }

    private int getPanelAuxRlyCnt(int pnlID)
    {
        int auxCnt = 0;
        string query = string.Format(StringTable.Key_GetPanelAuxRlyCount_SQL + pnlID.ToString());
        List<object[]> result = DBMgr.GetArray(command, query);
        if (result.Count > 0)
        {
            auxCnt = (int)result[0][0];
        }

        return auxCnt;
    }
}
