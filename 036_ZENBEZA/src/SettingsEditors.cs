// Joined from BraleNix 004 (h-bnx-ed) src/BraleNix/ConfigurationControl/Editors/SettingsEditors.cs: the four-door controller settings editors of EditorTypeProvider (a dialog with the property's own settings).
using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms;

using ZalvaRel.Configuration;

/// <summary>
/// Opens the settings group a property holds (its sub property bag) in a property grid of its own.
/// </summary>
internal abstract class SettingsDialogEditorBase : UITypeEditorDisplay
{
	public override bool GetPaintValueSupported(ITypeDescriptorContext context)
	{
		return false;
	}

	public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
	{
		if (context == null)
			return UITypeEditorEditStyle.None;
		return UITypeEditorEditStyle.Modal;
	}

	[RefreshProperties(RefreshProperties.All)]
	public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
	{
		PropBag settings = value as PropBag;
		if (context == null || settings == null)
			return value;

		using (Form dialog = new Form())
		{
			dialog.Text = context.PropertyDescriptor != null ? context.PropertyDescriptor.DisplayName : string.Empty;
			dialog.StartPosition = FormStartPosition.CenterParent;
			PropertyGrid grid = new PropertyGrid();
			grid.Dock = DockStyle.Fill;
			grid.SelectedObject = settings;
			dialog.Controls.Add(grid);
			dialog.ShowDialog();
		}
		return value;
	}
}

/// <summary>Edits the settings of a four-door controller.</summary>
internal sealed class UIFourDoorSettingsEditor : SettingsDialogEditorBase
{
}

/// <summary>Edits the settings of a four-door controller on a DGP.</summary>
internal sealed class UIFourDoorDgpSettingsEditor : SettingsDialogEditorBase
{
}
