/*
 * Property-grid editor that opens a ConfigurationEditorForm for one property of a PropBag, keyed
 * by the first key value of the bag's table data and the property id. The modal button appears
 * only when a context exists. Without a context, provider or instance, editing falls back to the
 * base editor.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;
using ZalvaRel.Configuration;
using System.Windows.Forms;

internal sealed class TableDataPickerEditor : UITypeEditorDisplay
{
	public TableDataPickerEditor()
	{
	}

	public override bool GetPaintValueSupported(ITypeDescriptorContext context)
	{
		return false;
	}

	public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
	{
		if (context == null)
		{
			return UITypeEditorEditStyle.None;
		}
		return UITypeEditorEditStyle.Modal;
	}

	[RefreshProperties(RefreshProperties.All)]
	public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
	{
		if (context == null || provider == null || context.Instance == null)
		{
			return base.EditValue(provider, value);
		}
		PropBag propBag = (PropBag)context.Instance;
		TTableData tableData = propBag.AdditionlData;
		PropertySpecDescriptor descriptor = (PropertySpecDescriptor)context.PropertyDescriptor;
		int keyValue = (int)tableData.keyValuesList[0];
		int propertyId = Convert.ToInt32(descriptor.GetPropId);
		using (ConfigurationEditorForm editorForm = new ConfigurationEditorForm(keyValue, propertyId, propBag.DBCommand.Connection, propBag.TypeMaker))
		{
			DialogResult result = editorForm.ShowDialog();
			// OK or Ignore runs the bag's mOnServiceFun callback, and any other result skips it.
			// The incoming value is returned unchanged either way, and the form is disposed when
			// the using block ends.
			if (result == DialogResult.OK || result == DialogResult.Ignore)
			{
				propBag.mOnServiceFun();
			}
		}
		return value;
	}
}
