using ZalvaRel.Configuration;
using System.Data;
using System.Windows.Forms;
using System.Collections.Generic;
using System;
using System.Linq;


using PropertySpec = ZalvaRel.Configuration.PropertySpec;

internal sealed class UserTableEntity : DeviceSelectorEditor2
{
    public UserTableEntity()
    {

    }

    /// <summary>
    /// Column list for the device query. It ends with a trailing comma, so the format this is
    /// placed into must supply what follows.
    /// </summary>
    protected override string GetDeviceQueryFormat()
    {
        return "x_id, c_prop_sn, c_short_name, c_display_name, c_type, c_kind, c_format, c_min, c_max, c_offset, c_status, c_precision, c_unit, c_count_files, c_count_rec, c_label_width, c_data_width, c_nwise, c_tooltip,c_description ,x_can_export, c_additional_data,";
    }
}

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
                    
    protected override void Ctrl_SelectedIndexChanged(object sender, EventArgs e)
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

internal sealed partial class DeviceDataEditor : UITypeEditorDisplay
{
    public DeviceDataEditor()
    {

    }

    public override bool GetPaintValueSupported(System.ComponentModel.ITypeDescriptorContext context)
    {
        return false;
    }

    public override System.Drawing.Design.UITypeEditorEditStyle GetEditStyle(System.ComponentModel.ITypeDescriptorContext context)
    {
        // With no context, the editor offers no editing. With a context, it opens a modal dialog.
        if (context == null)
        {
            return System.Drawing.Design.UITypeEditorEditStyle.None;
        }
        else
        {
            return System.Drawing.Design.UITypeEditorEditStyle.Modal;
        }
    }

    [System.ComponentModel.RefreshProperties(System.ComponentModel.RefreshProperties.All)]
    public override object EditValue(System.ComponentModel.ITypeDescriptorContext context, System.IServiceProvider provider, object value)
    {
        // Without a context, a provider and an instance, editing falls back to the base editor.
        if ((((context != null) && (provider != null)) && (context.Instance != null)))
        {
            var propBag = (ZalvaRel.Configuration.PropBag)context.Instance;
            object instance = propBag.AdditionlData;
            ZalvaRel.Configuration.PropertySpec propertySpec = ((ZalvaRel.Configuration.PropertySpecDescriptor)context.PropertyDescriptor).pSpec;
            // Keyed by Index, so two device rows with the same Index make ToDictionary throw.
            var commUserMap = BuildDeviceRows(propBag.DBCommand, propBag.PanelID).ToDictionary((value1) => value1.Index);

            // With no devices to pick from, the value passed in is returned unchanged.
            if (commUserMap.Count > 0)
            {
                var formData = value as ZalvaRel.Configuration.DeviceDataCollection;
                using (var form = new PeriodPickerForm(commUserMap))
                {
                    if (formData != null)
                    {
                        // Only the first two entries are used to preselect the form. Any further
                        // entries are ignored.
                        if (formData.Count >= 1)
                        {
                            form.PassIndex0(formData[0].Index);
                        }
                        if (formData.Count >= 2)
                        {
                            form.SetSecondValue(formData[1].Index);
                        }
                    }
                    // Reads the "MutliPanel" attribute as spelled. A missing or non-boolean value
                    // makes Convert.ToBoolean return false or throw.
                    bool allowMutlChk = Convert.ToBoolean(propertySpec.GetAttribute("MutliPanel"));
                    form.SetSecondLocked(allowMutlChk);
                    // Any result other than OK keeps the original value. On OK, the value is
                    // replaced even if no device is chosen, which leaves it empty.
                    if (form.ShowDialog() == DialogResult.OK)
                    {
                        ZalvaRel.Configuration.DeviceDataCollection deviceDataCollection = new ZalvaRel.Configuration.DeviceDataCollection();
                        int? evtComUserFirstIndex = form.GetFirstValue();
                        if (evtComUserFirstIndex.HasValue)
                        {
                            // A chosen index must be a key in the map, or the lookup throws.
                            AccessRecord compMgr = commUserMap[evtComUserFirstIndex.Value];
                            deviceDataCollection.Add(new UIDeviceData(compMgr.panel_id,compMgr.Index,compMgr.Name));
                        }
                        int? evtComUserSecondIndex = form.GetSecondValue();
                        if (evtComUserSecondIndex.HasValue)
                        {
                            AccessRecord compMgr = commUserMap[evtComUserSecondIndex.Value];
                            deviceDataCollection.Add(new UIDeviceData(compMgr.panel_id, compMgr.Index, compMgr.Name));
                        }                            
                        value = deviceDataCollection;
                    }
                }
            }
            return value;
        }
        else
        {
            return base.EditValue(provider, value);
        }
    }

    public override object ToDisplayValue(List<object[]> val, ZalvaRel.Configuration.TypeMaker Tm)
    {            
        ZalvaRel.Configuration.DeviceDataCollection deviceDataCollection = new ZalvaRel.Configuration.DeviceDataCollection();
        for (int i = 0; i < val.Count; i++)
        {
            // The first row with a DBNull in the index column ends the list. Rows after it are
            // dropped.
            if (val[i][0] is System.DBNull)
            {
                break;
            }
            // Column 0 is the index, column 1 the panel id and column 2 the name. This matches the
            // UIDeviceData argument order of panel, index and name.
            deviceDataCollection.Add(new UIDeviceData(Convert.ToInt32(val[i][1]),Convert.ToInt32(val[i][0]), val[i][2].ToString()));
        }
        return deviceDataCollection;
    }
}
