/*
 * Lets a property grid edit a PropBag property in a modal dialog. The first key value of the row's
 * table data and the property id go to DeviceEditorDialog, which does the editing itself. The grid
 * then gets back the value it started with.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using System.Drawing.Design;
using System.ComponentModel;


using ZalvaRel.Configuration;
using ZENBEZA.Config;



sealed class DeviceSelectionEditor2 : UITypeEditorDisplay
{
    public DeviceSelectionEditor2() : base()
    {
    }
    public override bool GetPaintValueSupported(ITypeDescriptorContext context)
    {
        return false;
    }
    public override System.Drawing.Design.UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
        if (context != null)
        {
            return UITypeEditorEditStyle.Modal;
        }

        return UITypeEditorEditStyle.None;
    }
    [RefreshProperties(RefreshProperties.All)]
    public override object EditValue(ITypeDescriptorContext context, IServiceProvider serviceprovider, object value)
    {
        // Without a context, a service provider or an inspected object there is no PropBag to
        // read, so editing falls back to the base behavior.
        if (context == null || serviceprovider == null || context.Instance == null)
        {
            return base.EditValue(serviceprovider, value);
        }
        PropBag vpb = (PropBag)context.Instance;

        TTableData td = vpb.AdditionlData;
        PropertySpecDescriptor propertySpecDescriptor = (PropertySpecDescriptor)context.PropertyDescriptor;

        // Only the first key value of the table data is used, and it must be a boxed int or the
        // cast throws.
        int KeyZero = (int)td.keyValuesList[0];
        int id = Convert.ToInt32(propertySpecDescriptor.GetPropId);
        DeviceEditorDialog configRegDevice = new DeviceEditorDialog(
            KeyZero,
            id, 
            vpb.DBCommand.Connection, 
            vpb.TypeMaker,
            vpb.mOnServiceFun);
        configRegDevice.ModifyRegisterDeviceData();

        return value;
    }
}
