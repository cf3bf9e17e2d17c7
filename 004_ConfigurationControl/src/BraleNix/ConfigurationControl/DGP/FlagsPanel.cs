// Joined from EvteTix 012 (FlagsPanel.cs): a field layout of DGPSensor_PID's device types.
using System;
using System.Data;
using System.Windows.Forms;
using BraleNix.Utilities;
using ZalvaRel.Configuration;

internal sealed class FlagsPanel : FieldLayoutBase, IDbTablePopulator
{
    public void PopulateTable(IDbCommand cmd, TableLayoutPanel layout, TypeMaker defTypeMaker,
        TextBox[] textBoxes, int chId)
    {
        Initialize(chId, cmd, layout, 2, 10);

        // The third text box holds 2-bit fields packed at shifts 0, 2, 4 and 6; the fifth holds
        // single bits 0 to 3.
        string pairValues = textBoxes[2].Text;
        string bitValues = textBoxes[4].Text;

        AddEnumField(layout, StringLookup.Lookup(653586078), 2,
            defTypeMaker.GetDefType(StringLookup.Lookup(653586084)), textBoxes[2]);
        AddEnumField(layout, StringLookup.Lookup(653586152), 3,
            defTypeMaker.GetDefType(StringLookup.Lookup(653586084)), textBoxes[2]);
        AddEnumField(layout, StringLookup.Lookup(653586170), 4,
            defTypeMaker.GetDefType(StringLookup.Lookup(653586084)), textBoxes[2]);
        AddEnumField(layout, StringLookup.Lookup(653586116), 5,
            defTypeMaker.GetDefType(StringLookup.Lookup(653586084)), textBoxes[2]);

        AddEnumField(layout, StringLookup.Lookup(653586134), 6,
            defTypeMaker.GetDefType(StringLookup.Lookup(653585722)), textBoxes[4]);
        AddEnumField(layout, StringLookup.Lookup(653585668), 7,
            defTypeMaker.GetDefType(StringLookup.Lookup(653585722)), textBoxes[4]);
        AddEnumField(layout, StringLookup.Lookup(653585768), 8,
            defTypeMaker.GetDefType(StringLookup.Lookup(653585722)), textBoxes[4]);
        AddEnumField(layout, StringLookup.Lookup(653585740), 9,
            defTypeMaker.GetDefType(StringLookup.Lookup(653585722)), textBoxes[4]);

        SetPairValue(StringLookup.Lookup(653586078), pairValues, 0);
        SetPairValue(StringLookup.Lookup(653586152), pairValues, 2);
        SetPairValue(StringLookup.Lookup(653586170), pairValues, 4);
        SetPairValue(StringLookup.Lookup(653586116), pairValues, 6);

        SetBitValue(StringLookup.Lookup(653586134), bitValues, 0);
        SetBitValue(StringLookup.Lookup(653585668), bitValues, 1);
        SetBitValue(StringLookup.Lookup(653585768), bitValues, 2);
        SetBitValue(StringLookup.Lookup(653585740), bitValues, 3);
    }

    private void SetComboIndex(string comboName, int index)
    {
        if (!string.IsNullOrEmpty(comboName))
        {
            foreach (Control control in LayoutPanel.Controls)
            {
                if (control is ComboBox && control.Name.Equals(comboName))
                {
                    (control as ComboBox).SelectedIndex = index;
                }
            }
        }
    }

    private int GetComboIndex(string comboName)
    {
        if (!string.IsNullOrEmpty(comboName))
        {
            foreach (Control control in LayoutPanel.Controls)
            {
                if (control is ComboBox && control.Name.Equals(comboName))
                {
                    return (control as ComboBox).SelectedIndex;
                }
            }
        }
        return -1;
    }

    private int GetValue(string comboName, int shift)
    {
        int value = GetComboIndex(comboName);
        if (value > 0)
        {
            // A nonzero index i stores 2^(i+shift); index 0 or -1 is left as is and contributes
            // nothing, or all bits for -1, when ORed.
            value = (int) Math.Pow(2d, value + shift);
        }
        return value;
    }

    private void SetPairValue(string comboName, string text, int shift)
    {
        // Extracts a 2-bit field, e.g. text "9" at shift 2 gives (9 & 12) >> 2 = 2.
        int index = (Convert.ToInt32(text) & 3 << shift) >> shift;
        SetComboIndex(comboName, index);
    }

    private void SetBitValue(string comboName, string text, int bit)
    {
        int index = Convert.ToInt32((Convert.ToInt32(text) & (int) Math.Pow(2d, bit)) != 0);
        SetComboIndex(comboName, index);
    }

    protected override void OnComboSelectionChanged(object sender, EventArgs e)
    {
        var combo = (ComboBox) sender;
        var textBox = (TextBox) combo.Tag;
        try
        {
            if (combo.Name.Contains(StringLookup.Lookup(653585744)))
            {
                // Shifts -1, +1, +3, +5 put index 1 at bit 2k and index 2 at bit 2k+1, which is
                // the inverse of SetPairValue's 2-bit fields at 0, 2, 4, 6.
                var pairFlags = GetValue(StringLookup.Lookup(653586078), -1) |
                                GetValue(StringLookup.Lookup(653586152), +1) |
                                GetValue(StringLookup.Lookup(653586170), +3) |
                                GetValue(StringLookup.Lookup(653586116), +5);

                textBox.Text = pairFlags.ToString();
            }
            else if (combo.Name.Contains(StringLookup.Lookup(653585824)))
            {
                // A shift of bit-1 means index 1 sets bit k, the same bit SetBitValue reads.
                var bitFlags = GetValue(StringLookup.Lookup(653586134), -1) |
                               GetValue(StringLookup.Lookup(653585668), +0) |
                               GetValue(StringLookup.Lookup(653585768), +1) |
                               GetValue(StringLookup.Lookup(653585740), +2);

                textBox.Text = bitFlags.ToString();
            }
        }
        catch
        {
        }
    }
}
