// Joined from EvteTix 012 (DeviceConfigEditor.cs, DeviceConfigEditor) into the BraleNix family as ZoneSettings, the grid editor SensorPropertyEditor names for this DGP item.
using System;
using System.ComponentModel;
using System.Drawing.Design;
using ZalvaRel.Configuration;

internal sealed class ZoneSettings : UITypeEditorDisplay
{
    public override bool GetPaintValueSupported(ITypeDescriptorContext context)
    {
        return false;
    }

    public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
    {
        if (context != null)
        {
            return UITypeEditorEditStyle.Modal;
        }
        return UITypeEditorEditStyle.None;
    }

    [RefreshProperties(RefreshProperties.All)]
    public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
    {
        if (context == null || provider == null || context.Instance == null)
        {
            return base.EditValue(provider, value);
        }
        PropBag propBag = (PropBag)context.Instance;
        TTableData additionlData = propBag.AdditionlData;
        PropertySpecDescriptor propertySpecDescriptor = (PropertySpecDescriptor)context.PropertyDescriptor;
        int panelId = (int)additionlData.keyValuesList[0];
        // The property id text must be numeric.
        int propId = Convert.ToInt32(propertySpecDescriptor.GetPropId);
        ZoneSensorValue editorForm = new ZoneSensorValue(panelId, propId, propBag.DBCommand.Connection, propBag.TypeMaker, propBag.mOnServiceFun);
        editorForm.ShowAndApply();
        return value;
    }
}
