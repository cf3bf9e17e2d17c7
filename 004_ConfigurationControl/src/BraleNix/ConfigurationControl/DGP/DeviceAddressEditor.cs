// Joined from EvteTix 012 (ConnectionPickerEditor.cs, ConnectionPickerEditor) into the BraleNix family as DeviceAddressEditor, the grid editor SensorPropertyEditor names for this DGP item.
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Drawing.Design;
using UdPluginApi.Utilities;
using ZalvaRel.Configuration;
using System.Windows.Forms;

internal sealed class DeviceAddressEditor : UITypeEditorDisplay
{
	private readonly IUdFailureLog failureLog;

	internal DeviceAddressEditor(IUdFailureLog log)
	{
		this.failureLog = log;
	}

	public override bool GetPaintValueSupported(ITypeDescriptorContext context)
	{
		return false;
	}

	public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
	{
		// A modal dialog is offered only when a property grid context exists.
		if (context != null)
		{
			return UITypeEditorEditStyle.Modal;
		}
		return UITypeEditorEditStyle.None;
	}

	[RefreshProperties(RefreshProperties.All)]
	public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
	{
		// Without a context, provider or instance, this falls back to the base editor.
		if (context == null || provider == null || context.Instance == null)
		{
			return base.EditValue(provider, value);
		}
		// The instance must be a PropBag and the descriptor a PropertySpecDescriptor; the casts
		// throw otherwise.
		PropBag propBag = (PropBag)context.Instance;
		PropertySpecDescriptor descriptor = (PropertySpecDescriptor)context.PropertyDescriptor;
		Dictionary<string, int> keys = new Dictionary<string, int>();
		TTableData tableData = propBag.AdditionlData;
		// Uses only the first key value; an empty key list throws here.
		keys.Add(tableData.keyFieldName, (int)tableData.keyValuesList[0]);
		keys.Add(tableData.selectedFieldName, Convert.ToInt32(descriptor.GetPropId));
		new FobSensorControl(failureLog, keys, StringLookup.Lookup(653590329), propBag.DBCommand, propBag.TypeMaker, propBag.mOnServiceFun)
		{
			StartPosition = FormStartPosition.CenterParent
		}.ShowDialog();
		// The dialog writes its changes itself, so the value passed in is handed back unchanged.
		return value;
	}
}
