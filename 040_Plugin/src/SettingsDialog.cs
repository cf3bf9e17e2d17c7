/*
 * A settings form that edits four flags, stored as a serialized bool array: update, break loop,
 * direct restart and file only. The constructor loads the bytes with TryLoadValues, falling back
 * to defaults. ApplyValues then pushes the values onto two check boxes and a three-entry restart
 * combo whose index encodes direct restart and file only. SerializeValues reads the controls back
 * in the same four-slot order, and the DialogMode changes only how the break-loop box behaves.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using ZalvaRel;

internal sealed partial class SettingsDialog : Form
{
    readonly SettingsDialog.DialogMode mode;

    internal SettingsDialog(SettingsDialog.DialogMode t, byte[] features)
    {
        mode = t;
        InitializeComponent();
        bool[] booleans;
        // The bool result is ignored, because even a failed or partial load leaves a full
        // four-entry array to apply.
        TryLoadValues(features, out booleans);
        ApplyValues(booleans[0], booleans[1], booleans[2], booleans[3]);
    }

    internal static string[] GetOptionNames()
    {
        return new string[]
        {
            ResourceStringDecoder.GetString(-523753597),
            ResourceStringDecoder.GetString(-523753570),
            ResourceStringDecoder.GetString(-523753558),
            ResourceStringDecoder.GetString(-523753561)
        };
    }

    internal static byte[] SerializeDefaults()
    {
        return Utilities.ObjectToByteArray(GetDefaults());
    }

    internal static bool TryLoadValues(byte[] features, out bool[] booleans)
    {
        // Starts from the defaults so that missing or unreadable data still gives four values.
        // Example: a stored {false} becomes {false, true, true, false} and returns false. Null
        // bytes or a failed cast return false with all defaults, and longer arrays are cut to four
        // and return true.
        booleans = GetDefaults();
        if (features != null)
            try
            {
                bool[] fs = (bool[])Utilities.ByteArrayToObject(features);
                Array.Copy(fs, booleans, Math.Min(fs.Length, booleans.Length));
                return fs.Length >= booleans.Length;
            }
            catch (Exception) { }
        return false;
    }

    internal byte[] SerializeValues()
    {
        return Utilities.ObjectToByteArray(
            new bool[] { GetUpdate(), GetBreakLoop(), GetDirectRestart(), GetFileOnly() });
    }

    bool GetUpdate()
    {
        return updateCheckBox.Checked;
    }

    bool GetBreakLoop()
    {
        switch (mode)
        {
            // In osx mode break loop always follows the update box, and any mode other than osx
            // and zip reports false.
            case SettingsDialog.DialogMode.osx:
                return updateCheckBox.Checked;
            case SettingsDialog.DialogMode.zip:
                return breakLoopCheckBox.Checked;
            default:
                return false;
        }
    }

    bool GetDirectRestart()
    {
        return restartComboBox.SelectedIndex == 2;
    }

    bool GetFileOnly()
    {
        return restartComboBox.SelectedIndex == 1;
    }

    static bool[] GetDefaults()
    {
        return new bool[] { true, true, true, false };
    }

    private void ApplyValues(bool update, bool breakLoop, bool directRestart, bool fileOnly)
    {
        updateCheckBox.Checked = update;
        updateCheckBox.Enabled = true;
        // Direct restart wins over file only, and index 0 is used whenever update is off. Checked
        // is set first, so the reset to 0 by the CheckedChanged handler is overwritten by this
        // line.
        restartComboBox.SelectedIndex = !update ? 0 : directRestart ? 2 : fileOnly ? 1 : 0;
        restartComboBox.Enabled = update;
        switch (mode)
        {
            case SettingsDialog.DialogMode.driver:
                breakLoopCheckBox.Checked = false;
                breakLoopCheckBox.Enabled = false;
                break;
            case SettingsDialog.DialogMode.zip:
                breakLoopCheckBox.Checked = breakLoop;
                breakLoopCheckBox.Enabled = true;
                break;
            case SettingsDialog.DialogMode.osx:
                breakLoopCheckBox.Checked = update;
                breakLoopCheckBox.Enabled = false;
                break;
        }
    }

    void OnUpdateCheckedChanged(object sender, EventArgs e)
    {
        restartComboBox.Enabled = updateCheckBox.Checked;
        // Turning update off resets the combo to 0, so the serialized direct restart and file only
        // flags both become false.
        if (!updateCheckBox.Checked)
            restartComboBox.SelectedIndex = 0;
        if (mode == SettingsDialog.DialogMode.osx)
            breakLoopCheckBox.Checked = updateCheckBox.Checked;
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing && (components != null))
            components.Dispose();
        base.Dispose(disposing);
    }

    void InitializeComponent()
    {
        ComponentResourceManager resources = new ComponentResourceManager(typeof(SettingsDialog));
        updateCheckBox = new CheckBox();
        breakLoopCheckBox = new CheckBox();
        okButton = new Button();
        cancelButton = new Button();
        label = new Label();
        restartComboBox = new ComboBox();
        SuspendLayout();
        resources.ApplyResources(updateCheckBox, ResourceStringDecoder.GetString(-523753552));
        updateCheckBox.Name = ResourceStringDecoder.GetString(-523753552);
        updateCheckBox.UseVisualStyleBackColor = true;
        updateCheckBox.CheckedChanged += new EventHandler(OnUpdateCheckedChanged);
        resources.ApplyResources(breakLoopCheckBox, ResourceStringDecoder.GetString(-523753509));
        breakLoopCheckBox.Name = ResourceStringDecoder.GetString(-523753509);
        breakLoopCheckBox.UseVisualStyleBackColor = true;
        resources.ApplyResources(okButton, ResourceStringDecoder.GetString(-523754513));
        okButton.DialogResult = DialogResult.OK;
        okButton.Name = ResourceStringDecoder.GetString(-523754513);
        okButton.UseVisualStyleBackColor = true;
        resources.ApplyResources(cancelButton, ResourceStringDecoder.GetString(-523754836));
        cancelButton.DialogResult = DialogResult.Cancel;
        cancelButton.Name = ResourceStringDecoder.GetString(-523754836);
        cancelButton.UseVisualStyleBackColor = true;
        resources.ApplyResources(label, ResourceStringDecoder.GetString(-523753489));
        label.Name = ResourceStringDecoder.GetString(-523753489);
        restartComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
        restartComboBox.FormattingEnabled = true;
        restartComboBox.Items.AddRange(new object[]
        {
            resources.GetString(ResourceStringDecoder.GetString(-523753473)),
            resources.GetString(ResourceStringDecoder.GetString(-523757562)),
            resources.GetString(ResourceStringDecoder.GetString(-523757524))
        });
        resources.ApplyResources(restartComboBox, ResourceStringDecoder.GetString(-523757494));
        restartComboBox.Name = ResourceStringDecoder.GetString(-523757494);
        AcceptButton = okButton;
        resources.ApplyResources(this, ResourceStringDecoder.GetString(-523754668));
        AutoScaleMode = AutoScaleMode.Font;
        CancelButton = cancelButton;
        Controls.Add(restartComboBox);
        Controls.Add(label);
        Controls.Add(cancelButton);
        Controls.Add(okButton);
        Controls.Add(breakLoopCheckBox);
        Controls.Add(updateCheckBox);
        FormBorderStyle = FormBorderStyle.FixedDialog;
        MaximizeBox = false;
        MinimizeBox = false;
        Name = ResourceStringDecoder.GetString(-523757473);
        ResumeLayout(false);
        PerformLayout();
    }

    IContainer components;
    CheckBox updateCheckBox;
    CheckBox breakLoopCheckBox;
    Button okButton;
    Button cancelButton;
    Label label;
    ComboBox restartComboBox;
}
