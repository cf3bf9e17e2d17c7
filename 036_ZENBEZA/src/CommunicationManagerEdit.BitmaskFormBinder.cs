using ZalvaRel.Configuration;
using System.Data;
using System.Windows.Forms;
using System.Collections.Generic;
using System;
using System.Linq;


using PropertySpec = ZalvaRel.Configuration.PropertySpec;

internal sealed class BitmaskFormBinder : TableLayoutBuilder, ILayoutBinder
{
    public BitmaskFormBinder()
    {
    }
    /// <summary>
    /// Text box 2 holds the packed range value and text box 4 holds the packed mode value. Both
    /// must parse as integers, or Convert.ToInt32 throws while binding.
    /// </summary>
    public void BindControls(System.Data.IDbCommand command, TableLayoutPanel panl, ZalvaRel.Configuration.TypeMaker typeMaker, TextBox[] textArr, int type)
    {
        Initialize(type, command, panl, 2, 10);

        // The texts are read before any combo box is added. This way a selection change during
        // setup cannot alter the values being decoded.
        string typeArrText = textArr[2].Text;
        string modeArrText = textArr[4].Text;

        // The four range combo boxes share one type and write back to the range text box. The four
        // mode combo boxes below share another type and write to the mode text box.
        AddEnumComboBox(panl, "PowerIpRange2", 2, typeMaker.GetDefType(StringTable.GetString2(908893844)), textArr[2]);
        AddEnumComboBox(panl, "PowerIpRange3", 3, typeMaker.GetDefType(StringTable.GetString2(908893844)), textArr[2]);
        AddEnumComboBox(panl, "PowerIpRange4", 4, typeMaker.GetDefType(StringTable.GetString2(908893844)), textArr[2]);
        AddEnumComboBox(panl, "PowerIpRange5", 5, typeMaker.GetDefType(StringTable.GetString2(908893844)), textArr[2]);
        AddEnumComboBox(panl, "PowerIpFirewall", 6, typeMaker.GetDefType(StringTable.GetString2(908893734)), textArr[4]);
        AddEnumComboBox(panl, "PowerIpGateway", 7, typeMaker.GetDefType(StringTable.GetString2(908893734)), textArr[4]);
        AddEnumComboBox(panl, "IndustrialEthernet", 8, typeMaker.GetDefType(StringTable.GetString2(908893734)), textArr[4]);
        AddEnumComboBox(panl, "UdAPANIP", 9, typeMaker.GetDefType(StringTable.GetString2(908893734)), textArr[4]);

        // Each range setting uses two bits at shifts 0, 2, 4 and 6. For a value of 27 (binary
        // 00011011), these give indexes 3, 2, 1 and 0.
        SetComboBoxSelectedIndex("PowerIpRange2", typeArrText, 0);
        SetComboBoxSelectedIndex("PowerIpRange3", typeArrText, 2);
        SetComboBoxSelectedIndex("PowerIpRange4", typeArrText, 4);
        SetComboBoxSelectedIndex("PowerIpRange5", typeArrText, 6);

        // Each mode setting is a single bit at positions 0 to 3, shown as index 0 (clear) or 1
        // (set). For a value of 5, Firewall and IndustrialEthernet show 1 and the others show 0.
        SetComboBoxSelectedIndexWithDefaultBit("PowerIpFirewall", modeArrText, 0);
        SetComboBoxSelectedIndexWithDefaultBit("PowerIpGateway", modeArrText, 1);
        SetComboBoxSelectedIndexWithDefaultBit("IndustrialEthernet", modeArrText, 2);
        SetComboBoxSelectedIndexWithDefaultBit("UdAPANIP", modeArrText, 3);
    }

    /// <summary>
    /// Sets every combo box whose name matches. A name that matches nothing leaves the table
    /// unchanged.
    /// </summary>
    private void SetComboBoxSelectedIndex(string ctrlName, int setting)
    {
        if (!string.IsNullOrEmpty(ctrlName))
        {
            foreach (Control rallenia in table.Controls)
            {
                if (rallenia is ComboBox)
                {
                    if (rallenia.Name.Equals(ctrlName))
                    {
                        ((ComboBox)rallenia).SelectedIndex = setting;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Returns -1 when the name is empty or no combo box has that name. It also returns -1 when the
    /// box has no selection.
    /// </summary>
    private int GetComboBoxSelectedIndex(string name)
    {
        if (!string.IsNullOrEmpty(name))
        {
            foreach (Control rallenia in table.Controls)
            {
                if (rallenia is ComboBox)
                {
                    if (rallenia.Name.Equals(name))
                    {
                        return ((ComboBox)rallenia).SelectedIndex;
                    }
                }
            }
        }
        return -1;
    }
    
    /// <summary>
    /// An index of 0 or below contributes nothing. Any other index gives 2 raised to (index +
    /// shift). For example, index 1 with shift 0 gives 2, and index 2 with shift 3 gives 32.
    /// </summary>
    private int intVal(string name, int valBitshifter)
    {
        int data = GetComboBoxSelectedIndex(name);
        if( data > 0)
            data = (int)Math.Pow(2, data + valBitshifter);
        return data;
    }

    private void SetComboBoxSelectedIndex(string ctrlName, string dependentpropValue, int bitshifter)
    {
        // Masks two bits at the shift and moves them down, so the result is always in the range 0
        // to 3.
        int data = ( Convert.ToInt32(dependentpropValue) & (3 << bitshifter) ) >> bitshifter;
        SetComboBoxSelectedIndex(ctrlName, data);
    }

    private void SetComboBoxSelectedIndexWithDefaultBit(string ctrlName, string dependentpropValue, int bitshifter)
    {
        // Tests the single bit at the shift. Any nonzero result maps to index 1.
        int data = Convert.ToInt32(((Convert.ToInt32(dependentpropValue))) & (int)Math.Pow(2, bitshifter) ) != 0 ? 1 : 0;
        SetComboBoxSelectedIndex(ctrlName, data);
    }
                    
    protected override void OnComboSelectionChanged(object sender, EventArgs e)
    {
        ComboBox cmbBox = (ComboBox)sender;
        // The combo box's Tag must hold the target TextBox, or the cast throws before the try
        // block.
        TextBox txtBox = (TextBox)cmbBox.Tag;

        // A bad value or lookup here is swallowed, and the text box keeps its previous value.
        try
        {
            if (cmbBox.Name.Contains("PowerIpModeRange"))
            {                                               
                // The pieces are ORed together, so each combo box should contribute to its own
                // bits for the packed value to decode back.
                int data = intVal("PowerIpRange2", -1) | intVal("PowerIpRange3", 1)| intVal("PowerIpRange4", 3)| intVal("PowerIpRange5", 5);
                txtBox.Text = data.ToString();
            }
            else if (cmbBox.Name.Contains("PowerIpStackMode"))
            {
                int data = intVal("PowerIpFirewall", -1) | intVal("PowerIpGateway", 0) | intVal("IndustrialEthernet", 1) | intVal("UdAPANIP", 2);
                txtBox.Text = data.ToString();
            }
        }
        catch
        {
        }
    }                
}
