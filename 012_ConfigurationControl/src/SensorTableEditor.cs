using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms;
using UdPluginApi.Utilities;
using ZalvaRel.Configuration;

/// <summary>Sensor table editor class</summary>
internal sealed class SensorTableEditor : UITypeEditorDisplay
{        
    /// <summary>Initialized failure log</summary>
    private readonly IUdFailureLog FailureLog;

    /// <summary>Default constructor</summary>
    /// <param name="failureLog">Configured failure log</param> 
    internal SensorTableEditor(IUdFailureLog failureLog)
    {
        FailureLog = failureLog;
    }

    /// <summary>Default value is supported</summary>
    public override bool GetPaintValueSupported(ITypeDescriptorContext context)
    {
        return false;
    }

    /// <summary>Gets edit stype</summary>
    /// <param name="context">Context object READ ARGS keys from it</param>
    public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
    {
        // Without a context there is no property to edit, so the grid offers no editor button.
        if (context == null)
        {
            return UITypeEditorEditStyle.None;
        }
        return UITypeEditorEditStyle.Modal;
    }

    /// <summary>Default edit value</summary>
    /// <param name="context">Context object READ ARGS keys from it</param>
    /// <param name="provider">Service provider</param>
    /// <param name="value">value which is editing</param>
    [RefreshProperties(RefreshProperties.All)]
    public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
    {
        // When the context, the service provider or the instance is missing, the base editor
        // handles the edit.
        if (context == null || provider == null || context.Instance == null)
        {
            return base.EditValue(provider, value);
        }
        // The casts assume that the grid is showing a PropBag with PropertySpecDescriptor entries;
        // any other type throws InvalidCastException.
        PropBag CBag = (PropBag)context.Instance;
        PropertySpecDescriptor Desc = (PropertySpecDescriptor)context.PropertyDescriptor;

        Dictionary<string, int> Pars = new Dictionary<string, int>();
        TTableData TableData = CBag.AdditionlData;
        
        // Only the first key value is passed, and keyValuesList must not be empty. The dialog's
        // arguments are the key field and the selected property's ID.
        Pars.Add(TableData.keyFieldName, (int)TableData.keyValuesList[0]);
        Pars.Add(TableData.selectedFieldName, Convert.ToInt32(Desc.GetPropId));

        HexIdEntryForm EntryForm = new HexIdEntryForm(FailureLog, Pars, StringLookup.Lookup(653590329), CBag.DBCommand, 
                                                      CBag.TypeMaker, CBag.mOnServiceFun);
        EntryForm.StartPosition = FormStartPosition.CenterParent;
        // The dialog writes its changes itself, so the value that was passed in is returned
        // unchanged.
        EntryForm.ShowDialog();

        return value;
    }        
}
