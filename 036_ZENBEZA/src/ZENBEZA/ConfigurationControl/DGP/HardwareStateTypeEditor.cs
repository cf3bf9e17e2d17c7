// Joined from EvteTix 012 (PidSelectorEditor.cs) into ZENBEZA as HardwareStateTypeEditor, the hardware-state page's grid
// editor that DgpPropertyGridController names: it opens ZENBEZA's DGPSensor_PID.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms;
using ZENBEZA.ConfigurationControl.DGP;
using ZalvaRel.Configuration;

/// <summary>
/// Property-grid editor that opens the DGPSensor_PID dialog modally to pick a sensor identifier for
/// the selected PropBag.
/// </summary>
internal sealed class HardwareStateTypeEditor : UITypeEditor
{
	public override bool GetPaintValueSupported(ITypeDescriptorContext context)
	{
		return false;
	}

	public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
	{
		// Without a context there is no instance to edit, so no edit button is offered.
		if (context == null)
		{
			return UITypeEditorEditStyle.None;
		}
		return UITypeEditorEditStyle.Modal;
	}

	[RefreshProperties(RefreshProperties.All)]
	public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
	{
		PropBag currentObject;
		TTableData pIDData;
		// Cast below assumes the grid instance is a PropBag with AdditionlData set and a
		// PropertySpecDescriptor; any other type throws InvalidCastException.
		if (context != null && provider != null && context.Instance != null)
		{
			currentObject = (PropBag)context.Instance;
			pIDData = currentObject.AdditionlData;
			PropertySpecDescriptor propertySpecDescriptor = (PropertySpecDescriptor)context.PropertyDescriptor;
			DGPSensor_PID dgpsensor_PID = new DGPSensor_PID(
				fields: new Dictionary<string, int> { 
					{ pIDData.keyFieldName, (int)pIDData.keyValuesList[0] },
					{
						pIDData.selectedFieldName,
						Convert.ToInt32(propertySpecDescriptor.GetPropId)
					}
				},
				tableName: StringLookup.Lookup(653590070),
				dbComm: currentObject.DBCommand,
				typeMaker: currentObject.TypeMaker,
				dgpId: (int)pIDData.keyValuesList[0],
				panelId: currentObject.PanelID
				);
			// Cancelling the dialog returns the incoming value unchanged.
			if (dgpsensor_PID.ShowDialog() == DialogResult.OK)
			{
				value = dgpsensor_PID.ResultText;
			}
			return value;
		}
		// Reached when context, provider or instance is missing; falls back to the base editor
		// behaviour.
		return base.EditValue(provider, value);
	}
}
