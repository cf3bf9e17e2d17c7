/*
 * Property-grid editor that opens a DeviceDialog for one property of the selected record and
 * returns that property's text as the new grid value. The record id comes from the first key of
 * the PropBag's additional data, and the property id comes from the grid's descriptor.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Design;
using UdPluginApi.Utilities;
using ZalvaRel.Configuration;

internal sealed class DialogValueEditor : UITypeEditorDisplay
{
    private readonly IUdFailureLog failureLog;

    internal DialogValueEditor(IUdFailureLog failureLog)
    {
        this.failureLog = failureLog;
    }

    public override bool GetPaintValueSupported(ITypeDescriptorContext context)
    {
        return false;
    }

    /// <summary>
    /// Modal only when a descriptor context is present; without one the grid offers no edit button.
    /// </summary>
    public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
    {
        if (context == null)
        {
            return UITypeEditorEditStyle.None;
        }
        return UITypeEditorEditStyle.Modal;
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
        int recordId = (int)additionlData.keyValuesList[0];
        int propertyId = Convert.ToInt32(propertySpecDescriptor.GetPropId);
        DeviceDialog deviceDialog = new DeviceDialog(this.failureLog, propBag.PanelID, recordId, propertyId, propBag.DBCommand, propBag.TypeEditor);
        DeviceDialog recipeEditor = deviceDialog;
        object result;
        try
        {
            // The dialog's result is not checked: the text is looked up again after the dialog
            // closes, whether the user confirmed or cancelled, and the dialog is disposed even if
            // the lookup throws.
            recipeEditor.SelectProperty("ExtPanelID", "ExtPanelID");
            recipeEditor.ShowDialog();
            value = DeviceDialog.LookupText(propBag.DBCommand, recordId, propertyId, recipeEditor.GetTypeMaker(), new Dictionary<int, string>());
            result = value;
        }
        finally
        {
            recipeEditor?.Dispose();
        }
        return result;
    }
}
