using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using BraleNix.Utilities;

/// <summary>
/// Lets the user pick a device template and its firmware for a new device (PanelManager.CreateDevice
/// without discovery data).
/// </summary>
internal sealed class DeviceSelectionDialog : Form
{
	private readonly ComboBox templateList = new ComboBox();
	private readonly ComboBox firmwareList = new ComboBox();

	internal DeviceSelectionDialog(IEnumerable<DeviceTemplate> templates)
	{
		FormBorderStyle = FormBorderStyle.FixedDialog;
		StartPosition = FormStartPosition.CenterParent;
		MinimizeBox = MaximizeBox = false;
		ClientSize = new System.Drawing.Size(320, 110);
		templateList.DropDownStyle = firmwareList.DropDownStyle = ComboBoxStyle.DropDownList;
		templateList.SetBounds(10, 10, 300, 21);
		firmwareList.SetBounds(10, 40, 300, 21);
		var ok = new Button { Text = "OK", DialogResult = DialogResult.OK };
		var cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel };
		ok.SetBounds(154, 75, 75, 23);
		cancel.SetBounds(235, 75, 75, 23);
		AcceptButton = ok;
		CancelButton = cancel;
		Controls.AddRange(new Control[] { templateList, firmwareList, ok, cancel });
		templateList.SelectedIndexChanged += (sender, e) => FillFirmware();
		templateList.DataSource = templates.ToArray();
	}

	/// <summary> The chosen template, or null. </summary>
	internal DeviceTemplate Template => templateList.SelectedItem as DeviceTemplate;

	/// <summary> The chosen firmware, or null. </summary>
	internal string FirmwareVersion => firmwareList.SelectedItem as string;

	private void FillFirmware()
	{
		PanelModel model;
		firmwareList.DataSource = Template != null && Enum.TryParse(Template.Model, out model)
			? PanelModelData.ValueOf(model).FirmwareList
			: new string[0];
	}
}
