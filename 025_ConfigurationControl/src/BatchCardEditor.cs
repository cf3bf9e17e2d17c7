/*
 * Property-grid editor that opens the batch-card dialog for the edited row. EditValue reads the
 * property bag from the grid context and passes its command, TypeMaker, service callback, the
 * first key value and the property id to DGP_BatchCard, then shows it modally.
 */
using System.Drawing.Design;
using System.Windows.Forms.Design;
using ZalvaRel.Configuration;
using System.ComponentModel;

internal sealed class BatchCardEditor: ZalvaRel.Configuration.UITypeEditorDisplay
{
    public BatchCardEditor()
    {
    }

    public override bool GetPaintValueSupported(System.ComponentModel.ITypeDescriptorContext context)
    {
        return false;
    }

    public override System.Drawing.Design.UITypeEditorEditStyle GetEditStyle(System.ComponentModel.ITypeDescriptorContext context)
    {
        if(context != null)
        {
            // Modal makes the grid offer a button that calls EditValue; without a context no
            // editing is offered.
            return System.Drawing.Design.UITypeEditorEditStyle.Modal;
        }

        return System.Drawing.Design.UITypeEditorEditStyle.None;
    }

    [System.ComponentModel.RefreshPropertiesAttribute(System.ComponentModel.RefreshProperties.All)]
    public override object EditValue(System.ComponentModel.ITypeDescriptorContext context, System.IServiceProvider provider, object value)
    {
        if(context == null || provider == null || context.Instance == null)
        {
            return base.EditValue(provider, value);
        }

        ZalvaRel.Configuration.PropBag propBag = (ZalvaRel.Configuration.PropBag)context.Instance;
        ZalvaRel.Configuration.TTableData tableData = propBag.AdditionlData;
        ZalvaRel.Configuration.PropertySpecDescriptor descriptor = (ZalvaRel.Configuration.PropertySpecDescriptor)(object)context.PropertyDescriptor;
        Classic.ConfigurationControl.DGP.DGP_BatchCard dialog = new Classic.ConfigurationControl.DGP.DGP_BatchCard(propBag.DBCommand, propBag.TypeMaker, (int)tableData.keyValuesList[0], System.Convert.ToInt32(descriptor.GetPropId), propBag.mOnServiceFun);
        // The dialog's outcome is not read: the grid cell gets back the value it passed in.
        dialog.ShowDialog();
        return value;
    }
}
