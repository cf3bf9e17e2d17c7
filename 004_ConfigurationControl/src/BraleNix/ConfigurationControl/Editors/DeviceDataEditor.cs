// Joined from ZENBEZA 036_ZENBEZA/src/CommunicationManagerEdit.cs (DeviceDataEditor), on BraleNix's forms of its helpers:
// PeriodSelectDialog for PeriodPickerForm, AdditionalRecord for AccessRecord, DeviceQueryIterator for its device rows.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

using ZalvaRel.Configuration;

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
            ZalvaRel.Configuration.PropertySpec propertySpec = ((ZalvaRel.Configuration.PropertySpecDescriptor)context.PropertyDescriptor).pSpec;
            // Keyed by the record's number, so two rows with the same number make ToDictionary throw.
            var commUserMap = new DeviceQueryIterator(propBag.DBCommand, propBag.PanelID).ToDictionary((value1) => value1.GetStdCardNumber());

            // With no devices to pick from, the value passed in is returned unchanged.
            if (commUserMap.Count > 0)
            {
                var formData = value as ZalvaRel.Configuration.DeviceDataCollection;
                using (var form = new PeriodSelectDialog(commUserMap))
                {
                    if (formData != null)
                    {
                        // Only the first two entries are used to preselect the form. Any further
                        // entries are ignored.
                        if (formData.Count >= 1)
                        {
                            form.SetFirstId(formData[0].Index);
                        }
                        if (formData.Count >= 2)
                        {
                            form.SetSecondId(formData[1].Index);
                        }
                    }
                    // Reads the "MutliPanel" attribute as spelled. A missing or non-boolean value
                    // makes Convert.ToBoolean return false or throw.
                    bool allowMutlChk = Convert.ToBoolean(propertySpec.GetAttribute("MutliPanel"));
                    form.SetSecondDisabled(allowMutlChk);
                    // Any result other than OK keeps the original value. On OK, the value is
                    // replaced even if no device is chosen, which leaves it empty.
                    if (form.ShowDialog() == DialogResult.OK)
                    {
                        ZalvaRel.Configuration.DeviceDataCollection deviceDataCollection = new ZalvaRel.Configuration.DeviceDataCollection();
                        int? evtComUserFirstIndex = form.GetFirstId();
                        if (evtComUserFirstIndex.HasValue)
                        {
                            // A chosen index must be a key in the map, or the lookup throws.
                            AdditionalRecord compMgr = commUserMap[evtComUserFirstIndex.Value];
                            deviceDataCollection.Add(new UIDeviceData(compMgr.GetStdPointPropLine(), compMgr.GetStdCardLine(), compMgr.GetStdCardName()));
                        }
                        int? evtComUserSecondIndex = form.GetSecondId();
                        if (evtComUserSecondIndex.HasValue)
                        {
                            AdditionalRecord compMgr = commUserMap[evtComUserSecondIndex.Value];
                            deviceDataCollection.Add(new UIDeviceData(compMgr.GetStdPointPropLine(), compMgr.GetStdCardLine(), compMgr.GetStdCardName()));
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
