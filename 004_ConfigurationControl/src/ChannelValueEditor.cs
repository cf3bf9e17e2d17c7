/*
 * Edits a property-grid value by opening a modal device entry dialog for the selected row and
 * property, then hands back the incoming value unchanged. EditValue takes the row from the grid's
 * PropBag and its first key value, takes the property id from the descriptor, and passes both,
 * with the bag's connection and type helpers, to DeviceEntryForm.
 */
#region Using Directives

using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing.Design;

using BraleNix.Config;
using BraleNix.Utilities.common;

using ZalvaRel.Configuration;

#endregion

#region Class ChannelValueEditor
/// <inheritdoc/>
internal sealed class ChannelValueEditor : UITypeEditorDisplay
{
	#region Constructors
    /// <inheritdoc/>
    public ChannelValueEditor()
        : base()
    {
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
		// With no context, the grid is told there is no editor, so it shows no button for the
		// property.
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
			// Without a context, provider or edited object, nothing can be resolved, so the base
			// editor handles the value.
			return base.EditValue(provider, value);
		}

		// These casts throw InvalidCastException unless the grid's object is a PropBag and the
		// descriptor a PropertySpecDescriptor.
		PropBag        lPb  = (PropBag       )context.Instance;
		TTableData     lTT  = lPb.AdditionlData;

		PropertySpecDescriptor lPSD = (PropertySpecDescriptor)context.PropertyDescriptor;
        // The first key value must be a boxed int, because an unboxing cast throws for any other
        // type, including long.
        int codeID = (int)lTT.keyValuesList[0];
        int dataID = Convert.ToInt32(lPSD.GetPropId);

        new DeviceEntryForm(codeID, dataID, lPb.DBCommand.Connection, lPb.TypeMaker, lPb.mOnServiceFun).RunDialog();

		// The dialog writes its own changes, so the grid keeps the old value, and
		// RefreshProperties.All makes it re-read every property.
		return value;
	}
	#endregion
	#endregion
}
#endregion
