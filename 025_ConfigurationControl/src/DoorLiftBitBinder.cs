/*
 * Splits two packed integers, held as text in TbMain[2] and TbMain[4], into eight combo box
 * editors, and packs the selections back into the same text boxes. The first four combos each show
 * a 2-bit field of TbMain[2] at bits 0, 2, 4 and 6. The last four each show one bit, bits 0 to 3,
 * of TbMain[4]. BuildEditors must run first so that the combos exist in panel.
 * OnComboSelectionChanged then rebuilds the whole integer from every combo whenever one of them
 * changes.
 */
using Classic.ConfigurationControl.DGP;
using System;
using System.Data;
using System.Windows.Forms;
using ZalvaRel.Configuration;

internal sealed class DoorLiftBitBinder : FieldPanelBuilder, ITypeEditorBuilder
{
    #region DBConvert stuff
    public DoorLiftBitBinder()
    {
    }

    /// <summary>
    /// Both source texts must parse as integers, because Convert.ToInt32 throws a FormatException
    /// on other text.
    /// </summary>
    public void BuildEditors(IDbCommand dbConn, TableLayoutPanel TlpMain, TypeMaker Maker, System.Windows.Forms.TextBox[] TbMain, int DeviceAD_In)
    {
        SetupGrid(TlpMain, 2, 10);
        dbCommand = dbConn;
        deviceIndex = DeviceAD_In;
        string strID = TbMain[2].Text;
        string strIDMask = TbMain[4].Text;
        AddEnumComboBox(TlpMain, "use_pin_r1d", 2, Maker.GetDefType("ZalvaRel.Configuration.StringConverterValidateUInt8"), TbMain[2]);
        AddEnumComboBox(TlpMain, "use_pin_w1d", 3, Maker.GetDefType("ZalvaRel.Configuration.StringConverterValidateUInt8"), TbMain[2]);
        AddEnumComboBox(TlpMain, "use_pin_r1u", 4, Maker.GetDefType("ZalvaRel.Configuration.StringConverterValidateUInt8"), TbMain[2]);
        AddEnumComboBox(TlpMain, "use_pin_w1u", 5, Maker.GetDefType("ZalvaRel.Configuration.StringConverterValidateUInt8"), TbMain[2]);
        AddEnumComboBox(TlpMain, "use_pin_r2d", 6, Maker.GetDefType(StringTable.ni(-593019340)), TbMain[4]);
        AddEnumComboBox(TlpMain, "use_pin_w2d", 7, Maker.GetDefType(StringTable.ni(-593019340)), TbMain[4]);
        AddEnumComboBox(TlpMain, "use_pin_r2u", 8, Maker.GetDefType(StringTable.ni(-593019340)), TbMain[4]);
        AddEnumComboBox(TlpMain, "use_pin_w2u", 9, Maker.GetDefType(StringTable.ni(-593019340)), TbMain[4]);

        SetSelectedComboBoxOrText("use_pin_r1d", strID, 0);
        SetSelectedComboBoxOrText("use_pin_w1d", strID, 2);
        SetSelectedComboBoxOrText("use_pin_r1u", strID, 4);
        SetSelectedComboBoxOrText("use_pin_w1u", strID, 6);
        SetSelectedCheckBoxOrText("use_pin_r2d", strIDMask, 0);
        SetSelectedCheckBoxOrText("use_pin_w2d", strIDMask, 1);
        SetSelectedCheckBoxOrText("use_pin_r2u", strIDMask, 2);
        SetSelectedCheckBoxOrText("use_pin_w2u", strIDMask, 3);
    }

    /// <summary>
    /// Sets the index on every ComboBox in panel whose name matches; an empty name does nothing.
    /// </summary>
    private void SetSelectedComboBoxOrText(string strFieldId, int id)
    {
        if (!String.IsNullOrEmpty(strFieldId))
        {
            foreach (Control ralleniaCombo in panel.Controls)
            {
                if (ralleniaCombo is ComboBox && ralleniaCombo.Name.Equals(strFieldId))
                {
                    ((ComboBox)ralleniaCombo).SelectedIndex = id;
                }
            }
        }
    }

    /// <summary>
    /// Returns -1 when no combo has that name.
    /// </summary>
    private int GetSelectedComboBox(string strFieldId)
    {
        if (!String.IsNullOrEmpty(strFieldId))
        {
            foreach (Control ralleniaCombo in panel.Controls)
            {
                if (ralleniaCombo is ComboBox && ralleniaCombo.Name.Equals(strFieldId))
                {
                    return ((ComboBox)ralleniaCombo).SelectedIndex;
                }
            }
        }
        return -1;
    }

    /// <summary>
    /// A combo index of 0 or -1 (not found) passes through unchanged. An index k above 0 gives
    /// k shifted left by dec+1; for example, index 1 with dec -1 gives 1.
    /// </summary>
    private int GetSelectedCheckBox(string strFieldId, int dec)
    {
        int modval = GetSelectedComboBox(strFieldId);
        if (modval > 0)
            modval = modval << (dec + 1);
        return modval;
    }

    /// <summary>
    /// Takes the two bits at offset dec, for example "201" (binary 11001001) with dec 6 gives 3.
    /// </summary>
    private void SetSelectedComboBoxOrText(string strFieldId, string id, int dec)
    {
        int modval = Convert.ToInt32(id);
        modval = (modval & (0x03 << (dec))) >> (dec);
        SetSelectedComboBoxOrText(strFieldId, modval);
    }

    /// <summary>
    /// Takes the single bit dec as 0 or 1, for example "13" with dec 1 gives 0 and with dec 2 gives
    /// 1.
    /// </summary>
    private void SetSelectedCheckBoxOrText(string strFieldId, string id, int dec)
    {
        int modval = Convert.ToInt32((Convert.ToInt32(id) & (int)Math.Pow(2, dec)) != 0);
        SetSelectedComboBoxOrText(strFieldId, modval);
    }

    #endregion

    /// <summary>
    /// Each combo's Tag must hold its source TextBox. Any exception inside the try leaves that text
    /// box unchanged.
    /// </summary>
    protected override void OnComboSelectionChanged(object sender, EventArgs e)
    {
        ComboBox cb = (ComboBox)sender;
        TextBox orig = (TextBox)cb.Tag;
        try
        {
            if (cb.Name.Contains(StringTable.ni(-593019318)))
            {
                // The dec values -1, 1, 3 and 5 shift by 0, 2, 4 and 6 to match the extraction
                // offsets. For example, indices 1, 2, 0 and 3 give 1 | 8 | 0 | 192 = 201. A combo
                // that cannot be found returns -1, and ORing that makes the result -1.
                int modval = GetSelectedCheckBox("use_pin_r1d", -1)
                    | GetSelectedCheckBox("use_pin_w1d", 1)
                    | GetSelectedCheckBox("use_pin_r1u", 3)
                    | GetSelectedCheckBox("use_pin_w1u", 5);
                orig.Text = modval.ToString();
            }
            else if (cb.Name.Contains(StringTable.ni(-593018950)))
            {
                // The shifts are 0 to 3, one bit per combo, for example indices 1, 0, 1 and 1 give
                // 13.
                int modval = GetSelectedCheckBox("use_pin_r2d", -1)
                    | GetSelectedCheckBox("use_pin_w2d", 0)
                    | GetSelectedCheckBox("use_pin_r2u", 1)
                    | GetSelectedCheckBox("use_pin_w2u", 2);
                orig.Text = modval.ToString();
            }
        }
        catch
        {
        }
    }
}
