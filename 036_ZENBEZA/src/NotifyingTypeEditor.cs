/*
 * Provides a modal property-grid editor that opens an EnumLabelDialog for the PropBag's row and
 * property. After the dialog closes, it recomputes the displayed value by calling
 * EnumLabelDialog.GetCachedLabel with a fresh map, so the label reflects data as it stands after
 * the dialog. It then raises the bag's change callback twice, once with each of two string-table
 * keys, so listeners can refresh.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Design;
using ZalvaRel.Configuration;
using UdPluginApi.Utilities;

internal sealed class NotifyingTypeEditor : UITypeEditorDisplay
{
    private readonly IUdFailureLog _log;

    /// <summary>
    /// Label editor constructor.
    /// </summary>
    internal NotifyingTypeEditor(IUdFailureLog log)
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
        // With no context the grid offers no edit button.
        if (context == null)
            return UITypeEditorEditStyle.None;
        return UITypeEditorEditStyle.Modal;
    }

    /// <summary>
    /// Edit Value and notify the property bag of the changes.
    /// </summary>
    [RefreshProperties(RefreshProperties.All)]
    public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
    {
        if (context == null || provider == null || context.Instance == null)
        {
            return base.EditValue(provider, value);
        }

        PropBag pb = (PropBag)context.Instance;
        TTableData m_tabledata = pb.AdditionlData;

        PropertySpecDescriptor pSpecDesc = (PropertySpecDescriptor)context.PropertyDescriptor;
        // The first key value must be a boxed int, or this cast throws; fID comes from the
        // descriptor's property id via Convert.ToInt32.
        int propID = (int)m_tabledata.keyValuesList[0];
        int fID = Convert.ToInt32(pSpecDesc.GetPropId);

        using (EnumLabelDialog dlg = new EnumLabelDialog(_log, pb.PanelID, propID, fID, pb.DBCommand, pb.TypeEditor))
        {
            dlg.SelectProperty(StringTable.GetString2(908970667), StringTable.GetString2(908910601));
            dlg.ShowDialog();
            // A new empty map is passed on each edit, so nothing cached from an earlier edit is
            // reused; the type maker is read from the dialog before the using block disposes it.
            value = EnumLabelDialog.GetCachedLabel(pb.DBCommand, propID, fID, dlg.GetTypeMaker(), new Dictionary<int, string>());
            // The callback is raised only when the bag has one set, and only after the dialog has
            // closed.
            if (pb != null && pb.mOnNotifyChanges != null)
            {
                pb.mOnNotifyChanges.Invoke(StringTable.GetString2(908916099));
                pb.mOnNotifyChanges.Invoke(StringTable.GetString2(908916203));
            }
        }

        return value;
    }//end EditValue()
}//end NotifyingTypeEditor
