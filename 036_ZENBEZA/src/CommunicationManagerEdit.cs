/*
 * Lets a property grid pick up to two device entries for a panel and turns stored rows back into a
 * device collection. UserTableEntity only supplies the column list that its base editor works
 * with. DeviceDataEditor reads the panel and command from the edited PropBag, builds a lookup of
 * candidate records keyed by index, and preloads a picker form with the current selection. On OK
 * it builds a fresh DeviceDataCollection from the chosen indices. ToDisplayValue rebuilds the same
 * collection type from raw row arrays.
 */
using ZalvaRel.Configuration;
using System.Data;
using System.Windows.Forms;
using System.Collections.Generic;
using System;
using System.Linq;


using PropertySpec = ZalvaRel.Configuration.PropertySpec;

/// <summary>
/// Changes only the comma-separated column list handed to the base editor and keeps all other
/// behaviour.
/// </summary>
internal sealed class UserTableEntity : DeviceSelectorEditor2
{
    public UserTableEntity()
    {

    }

    protected override string GetDeviceQueryFormat()
    {
        return "x_id, c_prop_sn, c_short_name, c_display_name, c_type, c_kind, c_format, c_min, c_max, c_offset, c_status, c_precision, c_unit, c_count_files, c_count_rec, c_label_width, c_data_width, c_nwise, c_tooltip,c_description ,x_can_export, c_additional_data,";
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

    /// <summary>
    /// Modal editing is offered only when a context exists, because EditValue needs the context's
    /// instance and property descriptor.
    /// </summary>
    public override System.Drawing.Design.UITypeEditorEditStyle GetEditStyle(System.ComponentModel.ITypeDescriptorContext context)
    {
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
        // Without a context, provider and instance the PropBag can't be read, so the base editor
        // handles the value.
        if ((((context != null) && (provider != null)) && (context.Instance != null)))
        {
            var propBag = (ZalvaRel.Configuration.PropBag)context.Instance;
            object instance = propBag.AdditionlData;
            ZalvaRel.Configuration.PropertySpec propertySpec = ((ZalvaRel.Configuration.PropertySpecDescriptor)context.PropertyDescriptor).pSpec;
            // ToDictionary throws an ArgumentException if two rows share an Index, so indices from
            // BuildDeviceRows must be unique.
            var commUserMap = BuildDeviceRows(propBag.DBCommand, propBag.PanelID).ToDictionary((value1) => value1.Index);

            // With no candidate records no dialog is shown, and the incoming value is returned
            // unchanged.
            if (commUserMap.Count > 0)
            {
                var formData = value as ZalvaRel.Configuration.DeviceDataCollection;
                using (var form = new PeriodPickerForm(commUserMap))
                {
                    // Only the first two entries of an existing collection are preloaded; for
                    // example, a collection holding indices 4, 9 and 12 preselects 4 and 9 and
                    // ignores 12.
                    if (formData != null)
                    {
                        if (formData.Count >= 1)
                        {
                            form.SetFirstValue(formData[0].Index);
                        }
                        if (formData.Count >= 2)
                        {
                            form.SetSecondValue(formData[1].Index);
                        }
                    }
                    // Convert.ToBoolean turns a missing (null) attribute into false.
                    bool allowMutlChk = Convert.ToBoolean(propertySpec.GetAttribute("MutliPanel"));
                    form.SetSecondLocked(allowMutlChk);
                    if (form.ShowDialog() == DialogResult.OK)
                    {
                        // A new collection replaces the old one, so it holds only what the form
                        // returns, at most two entries.
                        ZalvaRel.Configuration.DeviceDataCollection deviceDataCollection = new ZalvaRel.Configuration.DeviceDataCollection();
                        int? evtComUserFirstIndex = form.GetFirstValue();
                        if (evtComUserFirstIndex.HasValue)
                        {
                            AccessRecord compMgr = commUserMap[evtComUserFirstIndex.Value];
                            deviceDataCollection.Add(new UIDeviceData(propBag.PanelID,compMgr.Index,compMgr.Name));
                        }
                        int? evtComUserSecondIndex = form.GetSecondValue();
                        if (evtComUserSecondIndex.HasValue)
                        {
                            AccessRecord compMgr = commUserMap[evtComUserSecondIndex.Value];
                            deviceDataCollection.Add(new UIDeviceData(propBag.PanelID, compMgr.Index, compMgr.Name));
                        }                            
                        value = deviceDataCollection;
                    }
                }
            }
            // When the dialog is cancelled, the original value is returned.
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
        // Each row is read as [index, panel id, name]; reading stops at the first row whose index
        // is DBNull, so [[5,1,"A"],[DBNull,…],[7,1,"B"]] yields one entry.
        for (int i = 0; i < val.Count; i++)
        {
            if (val[i][0] is System.DBNull)
            {
                break;
            }
            deviceDataCollection.Add(new UIDeviceData(Convert.ToInt32(val[i][1]),Convert.ToInt32(val[i][0]), val[i][2].ToString()));
        }
        return deviceDataCollection;
    }
}
