/*
 * Supplies a modal property-grid editor that, for a property on a PropBag, opens a SensorIdDialog
 * centered over its parent window. It builds a two-entry key map from the bag's additional table
 * data and the property's id, and hands that map to the dialog with the bag's command, type maker
 * and service callback. The value the grid passed in is returned unchanged, so the edit itself
 * does not alter the grid's value.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms;
using ZalvaRel.Configuration;
using UdPluginApi.Utilities;

internal sealed class CenteredDialogTypeEditor : UITypeEditorDisplay
{
    /// <summary>
    /// Log handed to each dialog this editor opens.
    /// </summary>
    private readonly IUdFailureLog _log;

    /// <summary>
    /// Sensor editor constructor.
    /// </summary>
    internal CenteredDialogTypeEditor(IUdFailureLog log)
    {
        _log = log;
    }

    /// <summary>
    /// GetPaintValueSupported.
    /// </summary>
    public override bool GetPaintValueSupported(ITypeDescriptorContext context)
    {
        return false;
    }

    /// <summary>
    /// GetEditStyle.
    /// </summary>
    public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
    {
        // With no context there is no PropBag to read from, so the grid offers no edit button;
        // with one, it shows the button for a modal dialog.
        if (context != null)
            return UITypeEditorEditStyle.Modal;
        return UITypeEditorEditStyle.None;
    }

    /// <summary>
    /// Edit Value.
    /// </summary>
    [RefreshProperties(RefreshProperties.All)]
    public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
    {
        // Falls back to the base editor when any piece is missing, because the casts below need a
        // PropBag instance and a descriptor.
        if (context == null || provider == null || context.Instance == null)
        {
            return base.EditValue(provider, value);
        }

        // Both casts throw InvalidCastException if the instance is not a PropBag or the descriptor
        // is not a PropertySpecDescriptor.
        PropBag pb = (PropBag)context.Instance;
        PropertySpecDescriptor pSpecDesc = (PropertySpecDescriptor)context.PropertyDescriptor;
        Dictionary<string, int> keys = new Dictionary<string, int>();
        TTableData m_tabledata = pb.AdditionlData;
        // keyValuesList needs at least one element, and that element must be a boxed int for the
        // cast; Add throws ArgumentException if keyFieldName equals selectedFieldName.
        keys.Add(m_tabledata.keyFieldName, (int)m_tabledata.keyValuesList[0]);
        keys.Add(m_tabledata.selectedFieldName, Convert.ToInt32(pSpecDesc.GetPropId));

        // The dialog result is not inspected.
        new SensorIdDialog(_log, keys, StringTable.GetString2(908889113), pb.DBCommand, pb.TypeMaker, pb.mOnServiceFun)
        {
            StartPosition = FormStartPosition.CenterParent
        }.ShowDialog();

        // Returns the incoming value whatever the dialog did.
        return value;
    }//end EditValue()
}//end CenteredDialogTypeEditor
