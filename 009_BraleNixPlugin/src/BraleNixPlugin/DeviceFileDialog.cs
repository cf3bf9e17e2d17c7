/*
 * Builds a fixed-size options dialog for one device model: the user picks a source (device, file
 * or web) and which parts to sync, and the choices come back as bytes. The constructor creates the
 * controls, adds info icons through ToolTipBinder, applies the model's defaults in ResetOptions
 * and then runs UpdateControls once. After that, every radio and check box change calls
 * UpdateControls again, so checked and enabled states stay consistent. GetSelectionBytes reads
 * four derived flags from the final control state. The web source leaves through the firmware
 * button (Yes) instead of OK.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

using ZalvaRel;

namespace BraleNixPlugin
{
	internal sealed class DeviceFileDialog : Form
	{
		internal enum DeviceModel
		{
			Unknown,
			Sensor,
			Panel,
			// The device class's names: the panel dialog (with the sensor sync) stand-alone or with the
			// CDC data permission, else the sensor one.
			Full = Panel,
			Limited = Sensor
		}

		/// <summary>
		/// Fixed at construction; only Panel lets the sensor sync option be enabled or reported.
		/// </summary>
		private readonly DeviceModel model;

		private IContainer components;

		private Label methodLabel;

		private RadioButton deviceRadioButton;

		private RadioButton fileRadioButton;

		private RadioButton webRadioButton;

		private Button firmwareButton;

		private CheckBox syncSensorCheckBox;

		private CheckBox syncSettingsCheckBox;

		private Label syncLabel;

		private Label lineLabel;

		private CheckBox testModeCheckBox;

		private Button cancelButton;

		private Button okButton;

		private System.Windows.Forms.ToolTip toolTip;

		internal DeviceFileDialog(DeviceModel model)
		{
			this.model = model;
			this.InitializeComponent();
			// The binder is not stored; the event handlers on its icons refer to it, which keeps
			// it alive with the form.
			new ToolTipBinder(this, this.toolTip);
			// Must follow InitializeComponent, since it writes to the controls, and precede
			// UpdateControls, so the enabled states are derived from these defaults.
			this.ResetOptions();
			this.UpdateControls();
		}

		private bool IsSyncSettingsSelected()
		{
			return this.syncSettingsCheckBox.Checked;
		}

		/// <summary>
		/// False for every model but Panel, even when the box is checked.
		/// </summary>
		private bool IsSyncSensorSelected()
		{
			return this.model == DeviceModel.Panel && this.syncSensorCheckBox.Checked;
		}

		private bool IsFileMode()
		{
			// With the file source, the test box selects exactly one of file mode and test mode;
			// with device or web both are false.
			return this.fileRadioButton.Checked && !this.testModeCheckBox.Checked;
		}

		private bool IsTestMode()
		{
			return this.fileRadioButton.Checked && this.testModeCheckBox.Checked;
		}

		internal byte[] GetSelectionBytes()
		{
			// Flag order is settings, sensor, file, test, and readers of the bytes depend on it.
			// Example: Panel with the file source, both syncs on and test off gives true, true,
			// true, false.
			return Utilities.ObjectToByteArray(new bool[] { this.IsSyncSettingsSelected(), this.IsSyncSensorSelected(), this.IsFileMode(), this.IsTestMode() });
		}

		private void ResetOptions()
		{
			this.fileRadioButton.Checked = true;
			this.deviceRadioButton.Checked = false;
			this.webRadioButton.Checked = false;
			this.syncSettingsCheckBox.Checked = true;
			this.syncSensorCheckBox.Checked = true;
			this.testModeCheckBox.Checked = false;
			// Unknown keeps the sensor box checked from above, but IsSyncSensorSelected reports
			// false for it and UpdateControls disables it.
			switch (this.model)
			{
			case DeviceModel.Sensor:
				this.syncSensorCheckBox.Checked = false;
				this.syncSensorCheckBox.Enabled = false;
				return;
			case DeviceModel.Panel:
				this.syncSensorCheckBox.Checked = true;
				this.syncSensorCheckBox.Enabled = true;
				return;
			default:
				return;
			}
		}

		private void UpdateControls()
		{
			// Web clears both sync boxes; the cleared settings box then clears test mode below, so
			// web never carries sync or test choices.
			if (this.webRadioButton.Checked)
			{
				this.syncSettingsCheckBox.Checked = false;
				this.syncSensorCheckBox.Checked = false;
			}
			if (!this.syncSettingsCheckBox.Checked)
			{
				this.testModeCheckBox.Checked = false;
			}
			this.syncSettingsCheckBox.Enabled = !this.webRadioButton.Checked;
			this.syncSensorCheckBox.Enabled = (this.model == DeviceModel.Panel && !this.webRadioButton.Checked);
			this.testModeCheckBox.Enabled = (this.fileRadioButton.Checked && this.syncSettingsCheckBox.Checked);
			this.firmwareButton.Enabled = this.webRadioButton.Checked;
			// OK needs a non-web source and at least one sync box checked. For example, a Sensor
			// model with settings unchecked has no sync left, so OK is disabled.
			this.okButton.Enabled = (!this.webRadioButton.Checked && (this.syncSettingsCheckBox.Checked || this.syncSensorCheckBox.Checked));
		}

		private void OnOptionChanged(object sender, EventArgs e)
		{
			this.UpdateControls();
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && this.components != null)
			{
				this.components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this.components = new Container();
			ComponentResourceManager resources = new ComponentResourceManager(typeof(DeviceFileDialog));
			this.methodLabel = new Label();
			this.deviceRadioButton = new RadioButton();
			this.fileRadioButton = new RadioButton();
			this.webRadioButton = new RadioButton();
			this.firmwareButton = new Button();
			this.syncSensorCheckBox = new CheckBox();
			this.syncSettingsCheckBox = new CheckBox();
			this.syncLabel = new Label();
			this.lineLabel = new Label();
			this.testModeCheckBox = new CheckBox();
			this.cancelButton = new Button();
			this.okButton = new Button();
			this.toolTip = new ToolTip(this.components);
			SuspendLayout();
			resources.ApplyResources(this.methodLabel, "lbl_method");
			this.methodLabel.Name = "lbl_method";
			resources.ApplyResources(this.deviceRadioButton, "rbtn_device");
			this.deviceRadioButton.Name = "rbtn_device";
			this.toolTip.SetToolTip(this.deviceRadioButton, resources.GetString("rbtn_device.ToolTip"));
			this.deviceRadioButton.UseVisualStyleBackColor = true;
			this.deviceRadioButton.CheckedChanged += this.OnOptionChanged;
			resources.ApplyResources(this.fileRadioButton, "rbtn_file");
			this.fileRadioButton.Checked = true;
			this.fileRadioButton.Name = "rbtn_file";
			this.fileRadioButton.TabStop = true;
			this.toolTip.SetToolTip(this.fileRadioButton, resources.GetString("rbtn_file.ToolTip"));
			this.fileRadioButton.UseVisualStyleBackColor = true;
			this.fileRadioButton.CheckedChanged += this.OnOptionChanged;
			resources.ApplyResources(this.webRadioButton, "rbtn_web");
			this.webRadioButton.Name = "rbtn_web";
			this.webRadioButton.TabStop = true;
			this.toolTip.SetToolTip(this.webRadioButton, resources.GetString("rbtn_web.ToolTip"));
			this.webRadioButton.UseVisualStyleBackColor = true;
			this.webRadioButton.CheckedChanged += this.OnOptionChanged;
			resources.ApplyResources(this.firmwareButton, "btn_firmware");
			this.firmwareButton.DialogResult = DialogResult.Yes;
			this.firmwareButton.Name = "btn_firmware";
			this.firmwareButton.UseVisualStyleBackColor = true;
			resources.ApplyResources(this.syncSensorCheckBox, "cb_syncsensor");
			this.syncSensorCheckBox.Checked = true;
			this.syncSensorCheckBox.CheckState = CheckState.Checked;
			this.syncSensorCheckBox.Name = "cb_syncsensor";
			this.toolTip.SetToolTip(this.syncSensorCheckBox, resources.GetString("cb_syncsensor.ToolTip"));
			this.syncSensorCheckBox.UseVisualStyleBackColor = true;
			this.syncSensorCheckBox.CheckedChanged += this.OnOptionChanged;
			resources.ApplyResources(this.syncSettingsCheckBox, "cb_syncsettings");
			this.syncSettingsCheckBox.Checked = true;
			this.syncSettingsCheckBox.CheckState = CheckState.Checked;
			this.syncSettingsCheckBox.Name = "cb_syncsettings";
			this.toolTip.SetToolTip(this.syncSettingsCheckBox, resources.GetString("cb_syncsettings.ToolTip"));
			this.syncSettingsCheckBox.UseVisualStyleBackColor = true;
			this.syncSettingsCheckBox.CheckedChanged += this.OnOptionChanged;
			resources.ApplyResources(this.syncLabel, "lbl_sync");
			this.syncLabel.Name = "lbl_sync";
			resources.ApplyResources(this.lineLabel, "lbl_line");
			this.lineLabel.BorderStyle = BorderStyle.Fixed3D;
			this.lineLabel.Name = "lbl_line";
			resources.ApplyResources(this.testModeCheckBox, "cb_enableTestmode");
			this.testModeCheckBox.Name = "cb_enableTestmode";
			this.toolTip.SetToolTip(this.testModeCheckBox, resources.GetString("cb_enableTestmode.ToolTip"));
			this.testModeCheckBox.UseVisualStyleBackColor = true;
			this.testModeCheckBox.CheckedChanged += this.OnOptionChanged;
			resources.ApplyResources(this.cancelButton, "btn_cancel");
			this.cancelButton.DialogResult = DialogResult.Cancel;
			this.cancelButton.Name = "btn_cancel";
			this.cancelButton.UseVisualStyleBackColor = true;
			resources.ApplyResources(this.okButton, "btn_ok");
			this.okButton.DialogResult = DialogResult.OK;
			this.okButton.Name = "btn_ok";
			this.okButton.UseVisualStyleBackColor = true;
			AcceptButton = this.okButton;
			resources.ApplyResources(this, "$this");
			AutoScaleMode = AutoScaleMode.Font;
			CancelButton = this.cancelButton;
			Controls.Add(this.cancelButton);
			Controls.Add(this.okButton);
			Controls.Add(this.testModeCheckBox);
			Controls.Add(this.syncSensorCheckBox);
			Controls.Add(this.syncSettingsCheckBox);
			Controls.Add(this.syncLabel);
			Controls.Add(this.lineLabel);
			Controls.Add(this.firmwareButton);
			Controls.Add(this.webRadioButton);
			Controls.Add(this.deviceRadioButton);
			Controls.Add(this.fileRadioButton);
			Controls.Add(this.methodLabel);
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = false;
			MinimizeBox = false;
			Name = "fm_transform";
			ResumeLayout(false);
			PerformLayout();
		}
	}
}
