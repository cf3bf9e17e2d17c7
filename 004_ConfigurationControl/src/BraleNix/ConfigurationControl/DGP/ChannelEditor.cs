// Joined from EvteTix 012 (KeyedDialogEditor.cs, KeyedDialogEditor) into the BraleNix family as ChannelEditor, the grid editor SensorPropertyEditor names for this DGP item.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms;
using UdPluginApi.Utilities;
using ZalvaRel.Configuration;

/// <summary>
/// Opens the sensor subtype dialog for the first selected key. The dialog saves for itself, so the
/// value is returned unchanged.
/// </summary>
internal sealed class ChannelEditor : UITypeEditorDisplay
{
    private readonly IUdFailureLog mErrorLog;

    internal ChannelEditor(IUdFailureLog errorLog)
    {
        mErrorLog = errorLog;
    }

    public override bool GetPaintValueSupported(ITypeDescriptorContext context)
    {
        return false;
    }

    public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
    {
        if (context == null)
        {
            return UITypeEditorEditStyle.None;
        }

        return UITypeEditorEditStyle.Modal;
    }

    [RefreshProperties(RefreshProperties.All)]
    public override object EditValue(ITypeDescriptorContext context,
        IServiceProvider provider, object value)
    {
        if (context == null || provider == null || context.Instance == null)
        {
            return base.EditValue(provider, value);
        }

        PropBag propBagData = (PropBag)context.Instance;
        TTableData tableData = propBagData.AdditionlData;
        PropertySpecDescriptor descriptor = (PropertySpecDescriptor)context.PropertyDescriptor;

        Dictionary<string, int> fieldsData = new Dictionary<string, int>();
        // Only the first key value is passed on; if more rows are selected, only the first is
        // edited.
        fieldsData.Add(tableData.keyFieldName, (int)tableData.keyValuesList[0]);
        // GetPropId must convert to an int, or Convert.ToInt32 throws.
        fieldsData.Add(tableData.selectedFieldName, Convert.ToInt32(descriptor.GetPropId));

        ZoneSensorPicker dialog = new ZoneSensorPicker(mErrorLog, fieldsData, "SENSOR_SUBTYPE_TYPE_ID"
            , propBagData.DBCommand, propBagData.TypeMaker, propBagData.mOnServiceFun)
        {
            StartPosition = FormStartPosition.CenterParent
        };
        dialog.ShowDialog();

        return value;
    }
}
