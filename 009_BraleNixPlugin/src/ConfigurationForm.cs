/*
 * Edits four gate flags and turns them into and out of a serialized bool array. The constructor
 * builds the controls, restores the saved bytes through TryRestoreState and pushes the four values
 * into the controls with ApplyValues. How ApplyValues handles the NDE box depends on the
 * DialogMode. SaveState reads the controls back in the same order: relay, NDE, dead-state
 * monitoring, dead-state stopped. The last two flags share one combo box whose selected index
 * encodes them, and the relay box enables that combo.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

/// <summary>
/// Gate settings dialog.
/// </summary>
internal sealed partial class ConfigurationForm : Form
{
    private readonly DialogMode dialogType;

    private IContainer components;
    private CheckBox relayCheckBox;
    private CheckBox ndeCheckBox;
    private Button okButton;
    private Button cancelButton;
    private Label panelMonitorngTaskSetting;
    private ComboBox deadStateMonitoringSettingComboBox;

    internal ConfigurationForm(DialogMode type, byte[] data)
    {
        this.dialogType = type;

        // Must run before ApplyValues, since it creates the controls that method sets.
        InitializeComponent();

        bool[] values;
        TryRestoreState(data, out values);

        // values always has four elements, with saved ones overwriting the defaults, so indexes 0
        // to 3 are in range even when restoring fails.
        this.ApplyValues(values[0], values[1], values[2], values[3]);
    }

    private bool IsGateRelay()
    {
        return this.relayCheckBox.Checked;
    }

    /// <summary>
    /// NoRelay mode reports the relay box, ATS mode the NDE box, and KXT or any other mode false.
    /// </summary>
    private bool IsGateNDE()
    {
        switch (this.dialogType)
        {
            case DialogMode.NoRelay:
                return this.relayCheckBox.Checked;
            case DialogMode.ATS:
                return this.ndeCheckBox.Checked;
        }
        return false;
    }

    private bool IsGateDeadStateMonitoring()
    {
        return this.deadStateMonitoringSettingComboBox.SelectedIndex == 2;
    }

    private bool IsGateDeadStateStopped()
    {
        return this.deadStateMonitoringSettingComboBox.SelectedIndex == 1;
    }

    internal static string[] GetOptionLabels()
    {
        return new[] { "false", "false", "false", "false" };
    }

    /// <summary>
    /// Deserialized elements replace the defaults up to four; e.g. a saved {false, true} yields
    /// {false, true, true, false} and returns false. Returns true only when at least four elements
    /// were saved; null data or a failed cast leaves the defaults.
    /// </summary>
    internal static bool TryRestoreState(byte[] data, out bool[] values)
    {
        values = new[]{
            true,
            true,
            true,
            false };
        
        if (data != null)
        {
            try
            {
                var result = (bool[])ZalvaRel.Utilities.ByteArrayToObject(data);

                Array.Copy(result, values
                    , Math.Min(result.Length, values.Length));
                return result.Length >= values.Length;
            }
            catch (Exception)
            {
            }
        }
        return false;
    }
    internal byte[] SaveState()
    {
        return ZalvaRel.Utilities.ObjectToByteArray(new[]
            {
                IsGateRelay(),
                IsGateNDE(),
                IsGateDeadStateMonitoring(),
                IsGateDeadStateStopped()
            });
    }

    private void ApplyValues(bool relay, bool nde, bool deadStateMonitoring, bool deadStateStopped)
    {
        this.relayCheckBox.Checked = relay;
        this.relayCheckBox.Enabled = true;
        // Monitoring wins over stopped when both are set; with relay off the index is 0 whatever
        // was saved. This is set after the relay box, so this value stands even if its change
        // handler ran.
        this.deadStateMonitoringSettingComboBox.SelectedIndex = !relay ? 0 : deadStateMonitoring ? 2 : deadStateStopped ? 1 : 0;
        this.deadStateMonitoringSettingComboBox.Enabled = relay;

        switch (this.dialogType)
        {
            case DialogMode.KXT:
                this.ndeCheckBox.Checked = false;
                this.ndeCheckBox.Enabled = false;
                break;
            case DialogMode.ATS:
                this.ndeCheckBox.Checked = nde;
                this.ndeCheckBox.Enabled = true;
                break;
            case DialogMode.NoRelay:
                this.ndeCheckBox.Checked = relay;
                this.ndeCheckBox.Enabled = false;
                break;
        }
    }

    private void OnRelayCheckBoxChanged(object sender, EventArgs e)
    {
        this.deadStateMonitoringSettingComboBox.Enabled = this.relayCheckBox.Checked;

        if (!this.relayCheckBox.Checked)
        {
            this.deadStateMonitoringSettingComboBox.SelectedIndex = 0;
        }

        // Change the checkbox state.
        if (this.dialogType == DialogMode.NoRelay)
        {
            this.ndeCheckBox.Checked = this.relayCheckBox.Checked;
        }
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing && (this.components != null))
        {
            this.components.Dispose();
        }
        base.Dispose(disposing);
    }

    private void InitializeComponent()
    {
        var resources = new ComponentResourceManager(typeof(ConfigurationForm));
        this.relayCheckBox = new CheckBox();
        this.ndeCheckBox = new CheckBox();
        this.okButton = new Button();
        this.cancelButton = new Button();
        this.panelMonitorngTaskSetting = new Label();
        this.deadStateMonitoringSettingComboBox = new ComboBox();
        SuspendLayout();
        //
        // relayCheckBox
        //
        resources.ApplyResources(this.relayCheckBox, Constants.relayCheckBoxName);
        this.relayCheckBox.Name = Constants.relayCheckBoxName;
        this.relayCheckBox.UseVisualStyleBackColor = true;
        this.relayCheckBox.CheckedChanged += this.OnRelayCheckBoxChanged;
        //
        // ndeCheckBox
        //
        resources.ApplyResources(this.ndeCheckBox, Constants.ndeCheckBoxName);
        this.ndeCheckBox.Name = Constants.ndeCheckBoxName;
        this.ndeCheckBox.UseVisualStyleBackColor = true;
        //
        // okButton
        //
        resources.ApplyResources(this.okButton, Constants.okButtonName);
        this.okButton.DialogResult = DialogResult.OK;
        this.okButton.Name = Constants.okButtonName;
        this.okButton.UseVisualStyleBackColor = true;
        //
        // cancelButton
        //
        resources.ApplyResources(this.cancelButton, Constants.cancelButtonName);
        this.cancelButton.DialogResult = DialogResult.Cancel;
        this.cancelButton.Name = Constants.cancelButtonName;
        this.cancelButton.UseVisualStyleBackColor = true;
        //
        // panelMonitorngTaskSetting
        //
        resources.ApplyResources(this.panelMonitorngTaskSetting, Constants.settingsLabelName);
        this.panelMonitorngTaskSetting.Name = Constants.settingsLabelName;
        //
        // deadStateMonitoringSettingComboBox
        //
        this.deadStateMonitoringSettingComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
        this.deadStateMonitoringSettingComboBox.FormattingEnabled = true;
        this.deadStateMonitoringSettingComboBox.Items.AddRange(new object[] {
        resources.GetString(Constants.itemsNoMonitoring),
        resources.GetString(Constants.itemsStopPanelDevice),
        resources.GetString(Constants.itemsTurnstilePortControllerATS)});
        resources.ApplyResources(this.deadStateMonitoringSettingComboBox, Constants.deadStateSettingsComboName);
        this.deadStateMonitoringSettingComboBox.Name = Constants.deadStateSettingsComboName;
        //
        // thedeadStateMonitoringSettingsDialog
        //
        this.AcceptButton = this.okButton;
        resources.ApplyResources(this, Constants.thedeadStateMonitoringSettingsDialogName);
        this.AutoScaleMode = AutoScaleMode.Font;
        this.CancelButton = this.cancelButton;
        this.Controls.Add(this.deadStateMonitoringSettingComboBox);
        this.Controls.Add(this.panelMonitorngTaskSetting);
        this.Controls.Add(this.cancelButton);
        this.Controls.Add(this.okButton);
        this.Controls.Add(this.ndeCheckBox);
        this.Controls.Add(this.relayCheckBox);
        this.FormBorderStyle = FormBorderStyle.FixedDialog;
        this.MaximizeBox = false;
        this.MinimizeBox = false;
        this.Name = Constants.thedeadStateMonitoringSettingsDialogName;
        ResumeLayout(false);
        PerformLayout();
    }
}
