/*
 * Holds a base class of get/set pairs and a property-grid editor that opens DeviceKeyDialog. The
 * editor takes the row key and property id from the grid's PropBag context, then calls
 * ShowAndApply on the dialog.
 */
using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using ZalvaRel.Configuration;

/// <summary>
/// Stores a flag, a nullable AccessState and a ValidityPeriod with no validation; a null schedule
/// is allowed.
/// </summary>
internal abstract class ConfigItemBase
{
    private bool _flag;
    private AccessState? _schedule;
    private ValidityPeriod _owner;

    protected ConfigItemBase()
    {
    }

    public bool GetFlag()
    {
        return _flag;
    }

    public void SetFlag(bool value)
    {
        _flag = value;
    }

    public AccessState? GetSchedule()
    {
        return _schedule;
    }

    public void SetSchedule(AccessState? value)
    {
        _schedule = value;
    }

    public ValidityPeriod GetOwner()
    {
        return _owner;
    }

    public void SetOwner(ValidityPeriod value)
    {
        _owner = value;
    }
}

internal sealed class DialogValueEditor : UITypeEditorDisplay
{
    public DialogValueEditor()
    {
    }

    public override bool GetPaintValueSupported(ITypeDescriptorContext context)
    {
        return false;
    }

    public override System.Drawing.Design.UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
    {
        // A modal editor, which the property grid shows as an ellipsis button, is offered only
        // when a context exists.
        return context != null
            ? System.Drawing.Design.UITypeEditorEditStyle.Modal
            : System.Drawing.Design.UITypeEditorEditStyle.None;
    }

    [RefreshPropertiesAttribute(RefreshProperties.All)]
    public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
    {
        if (context == null || provider == null || context.Instance == null)
            return base.EditValue(provider, value);

        var properties = (PropBag)context.Instance;

        var tableData = properties.AdditionlData;
        var propertyDescriptor = (PropertySpecDescriptor)context.PropertyDescriptor;

        // The first keyValuesList entry must be a boxed int, and the instance must be a PropBag;
        // otherwise the casts throw InvalidCastException.
        var number = (int)tableData.keyValuesList[0];
        var id = Convert.ToInt32(propertyDescriptor.GetPropId);

        var setting = new DeviceKeyDialog(number, id, properties.DBCommand.Connection, properties.TypeMaker,
            properties.mOnServiceFun);
        setting.ShowAndApply();
        // The incoming value is returned unchanged, so the edited grid property keeps its value
        // whatever the dialog does.
        return value;
    }
}
