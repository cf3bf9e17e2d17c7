// Joined from EvteTix 012 (SensorTableEditor.cs, SensorTableEditor) into the BraleNix family as FobReaderData, the grid editor SensorPropertyEditor names for this DGP item.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms;
using UdPluginApi.Utilities;
using ZalvaRel.Configuration;

/// <summary>Sensor table editor class</summary>
internal sealed class FobReaderData : UITypeEditorDisplay
{        
    /// <summary>Initialized failure log</summary>
    private readonly IUdFailureLog FailureLog;

    /// <summary>Default constructor</summary>
    /// <param name="Param0">Configured failure log</param> 
    internal FobReaderData(IUdFailureLog Param0)
    {
        FailureLog = Param0;
    }

    /// <summary>Default value is supported</summary>
    public override bool GetPaintValueSupported(ITypeDescriptorContext context)
    {
        return false;
    }

    /// <summary>Gets edit stype</summary>
    /// <param name="Param0">Context object READ ARGS keys from it</param>
    public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext Param0)
    {
        // Without a context there is no property to edit, so the grid offers no editor button.
        if (Param0 == null)
        {
            return UITypeEditorEditStyle.None;
        }
        return UITypeEditorEditStyle.Modal;
    }

    /// <summary>Default edit value</summary>
    /// <param name="Param0">Context object READ ARGS keys from it</param>
    /// <param name="Param1">Service provider</param>
    /// <param name="Param2">value which is editing</param>
    [RefreshProperties(RefreshProperties.All)]
    public override object EditValue(ITypeDescriptorContext Param0, IServiceProvider Param1, object Param2)
    {
        // When the context, the service provider or the instance is missing, the base editor
        // handles the edit.
        if (Param0 == null || Param1 == null || Param0.Instance == null)
        {
            return base.EditValue(Param1, Param2);
        }
        // The casts assume that the grid is showing a PropBag with PropertySpecDescriptor entries;
        // any other type throws InvalidCastException.
        PropBag CBag = (PropBag)Param0.Instance;
        PropertySpecDescriptor Desc = (PropertySpecDescriptor)Param0.PropertyDescriptor;

        Dictionary<string, int> Pars = new Dictionary<string, int>();
        TTableData TableData = CBag.AdditionlData;
        
        // Only the first key value is passed, and keyValuesList must not be empty. The dialog's
        // arguments are the key field and the selected property's ID.
        Pars.Add(TableData.keyFieldName, (int)TableData.keyValuesList[0]);
        Pars.Add(TableData.selectedFieldName, Convert.ToInt32(Desc.GetPropId));

        FobSensorPicker EntryForm = new FobSensorPicker(FailureLog, Pars, StringLookup.Lookup(653590329), CBag.DBCommand, 
                                                      CBag.TypeMaker, CBag.mOnServiceFun);
        EntryForm.StartPosition = FormStartPosition.CenterParent;
        // The dialog writes its changes itself, so the value that was passed in is returned
        // unchanged.
        EntryForm.ShowDialog();

        return Param2;
    }        
}
