/*
 * Property-grid editor that shows a modal edit button but never changes the value. EditValue reads
 * the property bag's table data and casts the property descriptor, then returns the incoming
 * value.
 */
using System.Drawing.Design;
using System.Windows.Forms.Design;
using ZalvaRel.Configuration;
using System.ComponentModel;

internal sealed class NullTypeEditor: System.Drawing.Design.UITypeEditor
{
    public NullTypeEditor()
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
            // The button appears whenever a context exists, even though EditValue opens nothing.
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

        // Both casts still run: an instance that isn't a PropBag, or a descriptor of another type,
        // throws InvalidCastException here instead of returning.
        _ = ((ZalvaRel.Configuration.PropBag)context.Instance).AdditionlData;
        _ = (ZalvaRel.Configuration.PropertySpecDescriptor)(object)context.PropertyDescriptor;
        return value;
    }
}
