/*
 * Opens a modal DgpSensorEditor dialog for a PropBag property, keyed by the bag's first key value
 * and the property's id. It then hands the original value back to the grid.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms;
using UdPluginApi.Utilities;
using ZalvaRel.Configuration;

internal sealed class DialogTypeEditor : UITypeEditorDisplay
{
    private readonly IUdFailureLog failureLog;

    internal DialogTypeEditor(IUdFailureLog failureLog)
    {
        this.failureLog = failureLog;
    }

    public override bool GetPaintValueSupported(ITypeDescriptorContext context)
    {
        return false;
    }

    public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
    {
        // A modal edit button is offered only when a grid context exists, because EditValue needs
        // that context.
        return context != null ? UITypeEditorEditStyle.Modal : UITypeEditorEditStyle.None;
    }

    [RefreshProperties(RefreshProperties.All)]
    public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
    {
        // Without a context, provider or instance there is no PropBag to read, so the base editor
        // handles the value.
        if (context == null || provider == null || context.Instance == null)
        {
            return base.EditValue(provider, value);
        }

        PropBag bag = (PropBag)context.Instance;
        TTableData tableData = bag.AdditionlData;
        PropertySpecDescriptor descriptor = (PropertySpecDescriptor)context.PropertyDescriptor;

        // keyValuesList must hold at least one item, and the two field names must differ, since
        // the Dictionary initializer throws on a duplicate key.
        Dictionary<string, int> keys = new Dictionary<string, int>()
        {
            { tableData.keyFieldName, (int)tableData.keyValuesList[0] },
            { tableData.selectedFieldName, Convert.ToInt32(descriptor.GetPropId) }
        };

        DgpSensorEditor editor = new DgpSensorEditor(failureLog, keys, "cfgName", bag.DBCommand, bag.TypeMaker, bag.mOnServiceFun);
        editor.StartPosition = FormStartPosition.CenterParent;
        editor.ShowDialog();

        // The dialog's result is not read, so the value comes back unchanged;
        // RefreshProperties.All makes the grid reread every property afterwards.
        return value;
    }
}
