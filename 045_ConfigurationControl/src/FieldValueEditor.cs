/*
 * Property grid editor that opens a modal sensor output dialog for the current record instead of
 * editing the value inline. It passes the record's first key and the property id, each keyed by a
 * field name from the bag's table data, plus the bag's command and helpers, and returns the value
 * unchanged.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Design;
using UdPluginApi.Utilities;
using ZalvaRel.Configuration;

internal sealed class FieldValueEditor : UITypeEditorDisplay
{
    private readonly IUdFailureLog _log;

    internal FieldValueEditor(IUdFailureLog log)
    {
        _log = log;
    }

    public override bool GetPaintValueSupported(System.ComponentModel.ITypeDescriptorContext context)
    {
        return false;
    }

    public override UITypeEditorEditStyle GetEditStyle(
      System.ComponentModel.ITypeDescriptorContext context)
    {
        // Modal gives the property a button that opens EditValue; without a context the property
        // has no editor UI.
        if (context != null)
        {
            return UITypeEditorEditStyle.Modal;
        }
        return UITypeEditorEditStyle.None;
    }

    [RefreshProperties(System.ComponentModel.RefreshProperties.All)]
    public override object EditValue(
      System.ComponentModel.ITypeDescriptorContext context,
      IServiceProvider provider,
      object value)
    {
        if (context == null || provider == null || context.Instance == null)
            return base.EditValue(provider, value);

        var pBag = (PropBag)context.Instance;
        var property = (PropertySpecDescriptor)context.PropertyDescriptor;

        var addValues = new Dictionary<string, int>();
        TTableData tableData = pBag.AdditionlData;
        // Only the first key value is used, so an empty key list throws here, and a key field name
        // equal to the selected field name makes the second Add throw.
        addValues.Add(tableData.keyFieldName, (int)tableData.keyValuesList[0]);

        addValues.Add(tableData.selectedFieldName, System.Convert.ToInt32(property.GetPropId));

        new SensorOutputForm(_log, addValues, "ssscep_GWSenAddDlg", pBag.DBCommand, pBag.TypeMaker, pBag.mOnServiceFun)
        {
            StartPosition = System.Windows.Forms.FormStartPosition.CenterParent
        }.ShowDialog();

        return value;
    }
}
