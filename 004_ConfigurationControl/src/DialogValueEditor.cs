/*
 * Edits a property-grid value through a modal ScheduleDialog, then replaces the shown value with a
 * label read again from the database. EditValue takes the panel, the row's first key value and the
 * property id from the grid's PropBag and descriptor. It opens the dialog with a preselected
 * property and, once the dialog closes, asks ScheduleDialog.GetEnumLabel for the label that
 * matches the saved data.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms;

using BraleNix.Config;
using BraleNix.Utilities.common;

using UdPluginApi.Utilities;

using ZalvaRel.Configuration;

#endregion

#region Class DialogValueEditor

/// <inheritdoc/>
internal sealed class DialogValueEditor : UITypeEditorDisplay
{
    #region Fields

    /// <summary>
    /// This log is passed to every dialog the editor opens.
    /// </summary>
    private readonly IUdFailureLog mFailLog;

    #endregion

    #region Constructors

    /// <param name="pFailLog">
    /// Source for opportunities to log messages.
    /// </param>
    internal DialogValueEditor(IUdFailureLog pFailLog)
    {
        this.mFailLog = pFailLog;
    }
    #endregion

    #region Methods
    #region Services

    /// <inheritdoc/>
    /// <seealso cref="UITypeEditorDisplay"/>
    public override bool GetPaintValueSupported(ITypeDescriptorContext context)
    {
        return false;
    }

    /// <inheritdoc/>
    /// <seealso cref="UITypeEditorDisplay"/>
    public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
    {
        // With no context, no editor button is offered; otherwise the grid shows a button that
        // opens a modal dialog.
        if (context == null)
            return UITypeEditorEditStyle.None;

        return UITypeEditorEditStyle.Modal;
    }


    /// <inheritdoc/>
    [RefreshProperties(RefreshProperties.All)]
    public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
    {
        // Early out
        if (context == null || provider == null || context.Instance == null)
        {
            return base.EditValue(provider, value);
        }

        // The grid's object and descriptor must be a PropBag and a PropertySpecDescriptor, or
        // these casts throw.
        PropBag lPb = (PropBag) context.Instance;
        TTableData lTT = lPb.AdditionlData;

        PropertySpecDescriptor lPSD = (PropertySpecDescriptor) context.PropertyDescriptor;
        int codeID = (int)lTT.keyValuesList[0];
        int dataID = Convert.ToInt32(lPSD.GetPropId);

        // The using block disposes the form as soon as the label has been read.
        using (ScheduleDialog lForm = new ScheduleDialog(this.mFailLog, lPb.PanelID, codeID, dataID, lPb.DBCommand, lPb.TypeEditor))
        {
            // The dialog opens with this property already selected.
            lForm.SelectProperty(StringTable.bdb(-1941983755), StringTable.bdb(-1942047845));
            lForm.ShowDialog();
            // A new, empty dictionary means the label is always looked up again, so it shows what
            // the dialog just saved.
            value = ScheduleDialog.GetEnumLabel(lPb.DBCommand, codeID, dataID, lForm.GetTypeMaker(), new Dictionary<Int32, String>());
        }

        return value;
    }

    #endregion
    #endregion
}

#endregion
