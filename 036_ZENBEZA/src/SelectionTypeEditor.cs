/*
 * Provides a modal property-grid editor that opens an ItemSelectionForm for the PropBag's row and
 * property. It then replaces the edited value with the caption that
 * ItemSelectionForm.GetCachedCaption returns for that property, so the grid shows the text for
 * what the dialog stored. It raises no change callback on the bag.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing.Design;
using ZalvaRel.Configuration;
using ZalvaRel.Extensions;
using UdPluginApi.Utilities;

internal sealed class SelectionTypeEditor : UITypeEditorDisplay
{
    private readonly IUdFailureLog _log;

    /// <summary>
    /// Selection editor constructor.
    /// </summary>
    internal SelectionTypeEditor(IUdFailureLog log)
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
    public override System.Drawing.Design.UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
    {
        if (context == null)
            return UITypeEditorEditStyle.None;
        return UITypeEditorEditStyle.Modal;
    }

    /// <summary>
    /// Edit Value.
    /// 
    /// </summary>
    [RefreshProperties(RefreshProperties.All)]
    public override object EditValue(System.ComponentModel.ITypeDescriptorContext context, System.IServiceProvider provider, object value)
    {
        // Falls back to the base editor when context, provider or instance is missing, because the
        // casts below need them.
        if (context == null || provider == null || context.Instance == null)
        {
            return base.EditValue(provider, value);
        }

        PropBag pb = (PropBag)context.Instance;
        TTableData m_tabledata = pb.AdditionlData;

        PropertySpecDescriptor pSpecDesc = (PropertySpecDescriptor)context.PropertyDescriptor;
        // The row id is the first element of keyValuesList, which must be a boxed int; the field
        // id comes from the descriptor.
        int propID = (int)m_tabledata.keyValuesList[0];
        int fID = Convert.ToInt32(pSpecDesc.GetPropId);

        using (ItemSelectionForm dlg = new ItemSelectionForm(_log, pb.PanelID, propID, fID, pb.DBCommand, pb.TypeEditor))
        {
            dlg.SelectProperty(StringTable.GetString2(908970171), StringTable.GetString2(908910858));
            // The dialog result is ignored, so the value below is replaced even when the dialog is
            // cancelled.
            dlg.ShowDialog();
            // A fresh map means no caption from an earlier edit is reused; the type maker is read
            // before the using block disposes the form.
            value = ItemSelectionForm.GetCachedCaption(pb.DBCommand, propID, fID, dlg.GetTypeMaker(), new Dictionary<int, string>());
        }

        return value;

    }//end EditValue()
}//end SelectionTypeEditor
