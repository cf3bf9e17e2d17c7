/*
 * Edits a property-grid value through a modal DescriptionDialog, then shows a description read
 * again from the database and tells listeners about the change. EditValue gets the panel, the
 * row's first key value and the property id from the grid's PropBag and descriptor, and opens the
 * dialog with a preselected property. Once the dialog closes, it reads the description for the row
 * and property. If the bag has a change handler, it calls that handler twice, with two different
 * names.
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

#region Class NotifyingValueEditor

/// <inheritdoc/>
internal sealed class NotifyingValueEditor : UITypeEditorDisplay
{
    #region Fields

    /// <summary>
    /// The log is only passed on to the dialog and is not used in this class.
    /// </summary>
    private readonly IUdFailureLog mFailLog;

    #endregion

    #region Constructors

    /// <param name="pFailLog">
    /// Source for opportunities to log messages.
    /// </param>
    internal NotifyingValueEditor(IUdFailureLog pFailLog)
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
        // A null context hides the editor button; any other context gets a modal editor.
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
            // Without a context, provider or edited object, the base editor returns the value.
            return base.EditValue(provider, value);
        }

        PropBag lPb = (PropBag)context.Instance;
        TTableData lTT = lPb.AdditionlData;

        PropertySpecDescriptor lPSD = (PropertySpecDescriptor)context.PropertyDescriptor;
        // The first key value must be a boxed int, or this unboxing cast throws.
        int codeID = (int)lTT.keyValuesList[0];
        int dataID = Convert.ToInt32(lPSD.GetPropId);

        using (DescriptionDialog lForm = new DescriptionDialog(this.mFailLog, lPb.PanelID, codeID, dataID, lPb.DBCommand, lPb.TypeEditor))
        {
            lForm.SelectProperty(StringTable.bdb(-1941984251), StringTable.bdb(-1942048614));
            lForm.ShowDialog();
            // A new dictionary stops an earlier lookup from being reused, so the description
            // matches what was just saved.
            value = DescriptionDialog.LookupDescription(lPb.DBCommand, codeID, dataID, lForm.GetTypeMaker(), new Dictionary<Int32, String>());

            // Handlers run only after the dialog has closed and the description has been reloaded,
            // always in this fixed order.
            if ((lPb != null) && (lPb.mOnNotifyChanges != null))
            {
                lPb?.mOnNotifyChanges(StringTable.bdb(-1942049628));
                lPb?.mOnNotifyChanges(StringTable.bdb(-1942049588));
            }
        }
        return value;
    }
    #endregion
    #endregion
}
#endregion
