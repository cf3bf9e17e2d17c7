/*
 * Property-grid editor that shows an ItemSelectionForm for a property of the selected record. Once
 * the form closes, it replaces the grid value with the form's cached caption for that record and
 * property.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Design;
using UdPluginApi.Utilities;
using ZalvaRel.Configuration;

internal sealed class MappedValueEditor : UITypeEditorDisplay
{
    private readonly IUdFailureLog failureLog;

    internal MappedValueEditor(IUdFailureLog failureLog)
    {
        this.failureLog = failureLog;
    }

    public override bool GetPaintValueSupported(ITypeDescriptorContext context)
    {
        return false;
    }

    /// <summary>
    /// Returns Modal when a context exists, so the grid offers the dialog button; without one,
    /// editing is off.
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
        // A missing context, provider or instance falls back to the base two-argument EditValue.
        if (context == null || provider == null || context.Instance == null)
        {
            return base.EditValue(provider, value);
        }
        PropBag propBag = (PropBag)context.Instance;
        TTableData additionlData = propBag.AdditionlData;
        PropertySpecDescriptor propertySpecDescriptor = (PropertySpecDescriptor)context.PropertyDescriptor;
        // The record id is the first entry of keyValuesList cast to int; the property id is
        // converted from the descriptor's GetPropId.
        int recordId = (int)additionlData.keyValuesList[0];
        int propertyId = Convert.ToInt32(propertySpecDescriptor.GetPropId);
        ItemSelectionForm recipeEditor = new ItemSelectionForm(this.failureLog, propBag.PanelID, recordId, propertyId, propBag.DBCommand, propBag.TypeEditor);
        object result;
        try
        {
            recipeEditor.SelectProperty("EQPMFC ID", "EQPMFC ID");
            recipeEditor.ShowDialog();
            Dictionary<int, string> dictionary = new Dictionary<int, string>();
            // Looked up after the form closes, whatever button the user pressed.
            value = ItemSelectionForm.GetCachedCaption(propBag.DBCommand, recordId, propertyId, recipeEditor.GetTypeMaker(), dictionary);
            result = value;
        }
        finally
        {
            recipeEditor?.Dispose();
        }
        return result;
    }
}
