// Joined from EvteTix 012 (PropBagValueEditor.cs, PropBagValueEditor) into the BraleNix family as FobLevelData, the grid editor SensorPropertyEditor names for this DGP item.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms;
using BraleNix.Utilities;
using UdPluginApi.Utilities;
using ZalvaRel.Configuration;

internal sealed class FobLevelData : UITypeEditorDisplay
{
    private readonly IUdFailureLog udFailureLog;

    internal FobLevelData(IUdFailureLog udFailureLog)
    {
        this.udFailureLog = udFailureLog;
    }

    public override bool GetPaintValueSupported(ITypeDescriptorContext context)
    {
        return false;
    }

    public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
    {
        // The modal dialog is offered only when there is a descriptor context; without one there
        // is no edit UI.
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
        PropBag propA = (PropBag)context.Instance;
        PropertySpecDescriptor propDesc = (PropertySpecDescriptor)context.PropertyDescriptor;

        Dictionary<string, int> addinsionalKeys = new Dictionary<string, int>();
        TTableData mgrInfo = propA.AdditionlData;
        // Only the first key value is used; an empty keyValuesList throws here.
        addinsionalKeys.Add(mgrInfo.keyFieldName, (int)mgrInfo.keyValuesList[0]);

        // The property's id string must be numeric, because Convert.ToInt32 throws otherwise.
        addinsionalKeys.Add(mgrInfo.selectedFieldName, Convert.ToInt32(propDesc.GetPropId));

        FobSensorEditor form = new FobSensorEditor(udFailureLog, addinsionalKeys, "ActivationDate", propA.DBCommand, propA.TypeMaker, propA.mOnServiceFun);

        form.StartPosition = FormStartPosition.CenterParent;

        form.ShowDialog();

        // The dialog saves its own changes, so the original value is always returned unchanged.
        return value;
    }
}
