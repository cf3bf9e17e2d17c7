using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms;
using Classic.ConfigurationControl.DGP;
using Classic.Config;
using Classic.Utilities.Common;
using ZalvaRel.Configuration;

namespace Classic.ConfigurationControl.DGP;

/// <summary>
/// Summary description for MacroLogicDialogEditor.
/// </summary>
internal class MacroLogicDialogEditor : UITypeEditorDisplay
{
    /// <summary>
    /// Initializes a new instance of the
    /// <see cref="MacroLogicDialogEditor" /> class.
    /// MacroLogicDialogEditor constructor.
    /// </summary>
    public MacroLogicDialogEditor()
    {
    }

    /// <summary>
    /// Returns a value that indicates whether the editor pretty-prints the
    /// specified value into its current representation.
    /// </summary>
    /// <param name="context">The context.</param>
    /// <returns>
    /// Returns false if not supported.
    /// </returns>
    /// <exclude />
    public override bool GetPaintValueSupported(ITypeDescriptorContext context)
    {
        return false;
    }

    /// <summary>
    /// Returns the editor style type that the editor created with.
    /// </summary>
    /// <param name="context">The context.</param>
    /// <returns>
    /// UITypeEditorEditStyle.
    /// </returns>
    public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
    {
        return context != null ? UITypeEditorEditStyle.Modal : UITypeEditorEditStyle.None;
    }

    /// <summary>
    /// Edits the value.
    /// To display the modal macro logic dialog.
    /// </summary>
    /// <param name="context">The context.</param>
    /// <param name="provider">The provider.</param>
    /// <param name="value">The value.</param>
    /// <returns>
    /// The value.
    /// </returns>
    [RefreshPropertiesAttribute(RefreshProperties.All)]
    public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
    {
        if (context == null || provider == null || context.Instance == null)
        {
            return base.EditValue(provider, value);
        }

        // The editor service is only fetched; the dialog is shown modally on its own.
        _ = (System.Windows.Forms.Design.IWindowsFormsEditorService)provider.GetService(typeof(System.Windows.Forms.Design.IWindowsFormsEditorService));

        var bag = (PropBag)context.Instance;
        DGP_MacroLogic dlg;
        DialogResult returnResult;
        TTableData extraData = bag.AdditionlData;
        var spec = (PropertySpecDescriptor)context.PropertyDescriptor;

        // The dialog is keyed by the row's first key value and the property id as an integer.
        dlg = new DGP_MacroLogic(bag.DBCommand, bag.TypeMaker, (int)extraData.keyValuesList[0], Convert.ToInt32(spec.GetPropId));
        returnResult = dlg.ShowDialog();

        switch (returnResult)
        {
            case DialogResult.OK:
                return dlg.ResultText;

            // Yes is taken to mean clearing the value to empty text.
            case DialogResult.Yes:

                return string.Empty;

            // Cancel and any other result keep the current value.
            default:

                return value;
        }
    }

    /// <summary>
    /// Gets the modify action.
    /// To Get Action String.
    /// </summary>
    /// <param name="value">The value.</param>
    /// <param name="typeMaker">Type Maker.</param>
    /// <returns>
    /// Modified Action String.
    /// </returns>
    public override object ToDisplayValue(List<object[]> value, TypeMaker typeMaker)
    {
        BaseWordSelector bwSelect = new BaseWordSelector();
        // The second column selects the word set; if none matches, the default set is used.
        BaseWords words = bwSelect.GetBaseWords(value[0][1].ToString());

        if (words == null)
        {
            words = bwSelect.GetBaseWords(null);
        }

        // The first column must be an integer word key, or the cast throws.
        return string.Format("Macro ({0})", words.GetWord((int)value[0][0]));
    }
}
