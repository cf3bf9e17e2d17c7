// Joined from EvteTix 012 (DialogValueEditor2.cs, DialogValueEditor2) into the BraleNix family as DialogEditor, the grid editor SensorPropertyEditor names for this DGP item.
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Drawing.Design;
using System.Windows.Forms;
using UdPluginApi.Utilities;
using ZalvaRel.Configuration;

/// <summary>
/// Handle Device Handling Panel configuration specific editors 
/// </summary>
internal sealed class DialogEditor : UITypeEditorDisplay
{
    private readonly IUdFailureLog mLog;

    /// <summary>
    /// Constructor
    /// </summary>
    /// <param name="log"></param>
    internal DialogEditor(IUdFailureLog log)
    {
        mLog = log;
    }

    /// <summary>
    /// Get the paintvalue support
    /// </summary>
    /// <param name="context"></param>
    /// <returns>False, always</returns>
    public override bool GetPaintValueSupported(ITypeDescriptorContext context)
    {
        return false;
    }

    /// <summary>
    /// Get Editor style
    /// </summary>
    /// <param name="context"></param>
    /// <returns></returns>
    public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
    {
        // A modal dialog is offered only when a property grid context is present.
        if (null != context)
            return UITypeEditorEditStyle.Modal;
        else
            return UITypeEditorEditStyle.None;
    }

    /// <summary>
    /// Declared UITypeEditor judged that the properties of the grid about to be changed, or really have been edited
    /// </summary>
    /// <param name="context"></param>
    /// <param name="provider"></param>
    /// <param name="value"></param>
    /// <returns></returns>
    [RefreshProperties(RefreshProperties.All)]
    public override object EditValue(ITypeDescriptorContext context, System.IServiceProvider provider, object value)
    {
        // Without a context, provider or instance the base editor handles the value.
        if ((context == null) || (provider == null) || (context.Instance == null))
        {
            return base.EditValue(provider, value);
        }
        
        // The grid object must be a PropBag; any other instance throws an invalid cast.
        PropBag pbag = (PropBag)context.Instance;

        TTableData curDevTableData = pbag.AdditionlData;
        PropertySpecDescriptor spDesp = (PropertySpecDescriptor)context.PropertyDescriptor;
        
        Dictionary<string, int> updateIndexValues = new Dictionary<string, int>();            
        // The dialog gets the row key from the first key value and the selected field set to this
        // property's id.
        updateIndexValues.Add(curDevTableData.keyFieldName, (int)curDevTableData.keyValuesList[0]);
        updateIndexValues.Add(curDevTableData.selectedFieldName, Convert.ToInt32(spDesp.GetPropId));
        new ServiceDialog(mLog, updateIndexValues, StringLookup.Lookup(653590407), pbag.DBCommand, pbag.TypeMaker, pbag.mOnServiceFun) { StartPosition = FormStartPosition.CenterParent }.ShowDialog();

        // The dialog writes its own changes, so the grid keeps the value it already had.
        return value;
    }
}
