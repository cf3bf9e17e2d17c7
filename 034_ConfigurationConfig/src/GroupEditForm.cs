/*
 * A modal dialog for editing a group's name and notes. ShowGroupDialog fills the fields from the
 * given group, shows the form, and on OK writes the text back into that same group object. The OK
 * button's click handler runs validation and cancels the close when it fails. Validation trims the
 * name, rejects reserved names, and checks the name's length against AuthorizationParameters.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using System.Text.RegularExpressions;
using ConfigurationConfig.Properties;
using ConfigurationConfig.Models;
using Group = ConfigurationConfig.Models.Group;
using ConfigurationConfig.Api;

internal sealed class GroupEditForm : Form
{
    private Group groupToEdit;
    private System.ComponentModel.IContainer components;
    private Button cancelButton;
    private Button okButton;
    private FlowLayoutPanel flowLayoutPanel;
    private ErrorProvider errorProvider;
    private Label nameLabel;
    private TextBox name;
    private TextBox notes;
    private Label notesLabel;

    internal GroupEditForm()
    {
        InitializeComponent();
    }

    /// <summary>
    /// The caller's reference is reassigned only on OK. GetGroup mutates and returns the same
    /// object passed in, and Cancel leaves it untouched.
    /// </summary>
    internal static bool ShowGroupDialog(ref Group group)
    {
        using (GroupEditForm form = new GroupEditForm())
        {
            form.SetForm(group);
            bool result = form.ShowDialog().Equals(DialogResult.OK);
            if (result)
                group = form.GetGroup();
            return result;
        }
    }

    private void OnSaveClick(object sender, EventArgs e)
    {
        // The OK button carries DialogResult.OK, so clicking it would close the form. Resetting to
        // None keeps the dialog open when validation fails.
        if (!CheckForm())
            DialogResult = DialogResult.None;
    }

    private Group GetGroup()
    {
        groupToEdit.Name = name.Text;
        groupToEdit.Notes = notes.Text;
        return groupToEdit;
    }

    private bool CheckForm()
    {
        // Trimming is written back to the text box, so the saved name is trimmed and the length
        // checks measure the trimmed value.
        name.Text = name.Text.Trim();
        // A reserved name is rejected with a message box before the error provider is used, so no
        // field error is shown in that case.
        if (Regex.IsMatch(name.Text, GroupModel.ReservedName.Pattern))
        {
            MessageBox.Show(Resources.PreventGroupMessage);
            return false;
        }

        errorProvider.Clear();
        // Each later SetError on the name field replaces the earlier message. If GroupMinLength is
        // above zero, an empty name ends up showing the too-short message.
        if (string.IsNullOrEmpty(name.Text))
            errorProvider.SetError(name, Resources.ErrorEmptyGroupName);
        if (name.Text.Length < AuthorizationParameters.GroupMinLength)
            errorProvider.SetError(name, string.Format(Resources.ErrorGroupNameTooShort,
                AuthorizationParameters.GroupMinLength));
        if (name.Text.Length > AuthorizationParameters.GroupMaxLength)
            errorProvider.SetError(name, string.Format(Resources.ErrorGroupNameTooLong,
                AuthorizationParameters.GroupMaxLength));
        // Scans the form's direct child controls for any non-empty error. Only the name field is
        // given one, and notes are never validated.
        foreach (Control c in errorProvider.ContainerControl.Controls.OfType<Control>().ToArray())
            if (errorProvider.GetError(c) != string.Empty)
                return false;

        return true;
    }

    private void SetForm(Group group)
    {
        this.groupToEdit = group;
        this.name.Text = group.Name;
        this.notes.Text = group.Notes;
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing && components != null)
            components.Dispose();
        base.Dispose(disposing);
    }

    private void InitializeComponent()
    {
        this.components = new System.ComponentModel.Container();
        System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(GroupEditForm));
        this.cancelButton = new Button();
        this.okButton = new Button();
        this.flowLayoutPanel = new FlowLayoutPanel();
        this.errorProvider = new ErrorProvider(this.components);
        this.nameLabel = new Label();
        this.name = new TextBox();
        this.notes = new TextBox();
        this.notesLabel = new Label();
        this.flowLayoutPanel.SuspendLayout();
        ((System.ComponentModel.ISupportInitialize)this.errorProvider).BeginInit();
        this.SuspendLayout();
        this.cancelButton.DialogResult = DialogResult.Cancel;
        resources.ApplyResources(this.cancelButton, "cancelButton");
        this.cancelButton.Name = "cancelButton";
        this.cancelButton.UseVisualStyleBackColor = true;
        this.okButton.DialogResult = DialogResult.OK;
        resources.ApplyResources(this.okButton, "okButton");
        this.okButton.Name = "okButton";
        this.okButton.UseVisualStyleBackColor = true;
        this.okButton.Click += new EventHandler(this.OnSaveClick);
        this.flowLayoutPanel.Controls.Add(this.cancelButton);
        this.flowLayoutPanel.Controls.Add(this.okButton);
        resources.ApplyResources(this.flowLayoutPanel, "flowLayoutPanel");
        this.flowLayoutPanel.Name = "flowLayoutPanel";
        this.errorProvider.ContainerControl = this;
        resources.ApplyResources(this.nameLabel, "nameLabel");
        this.nameLabel.Name = "nameLabel";
        resources.ApplyResources(this.name, "name");
        this.name.Name = "name";
        this.notes.AcceptsReturn = true;
        resources.ApplyResources(this.notes, "notes");
        this.notes.Name = "notes";
        resources.ApplyResources(this.notesLabel, "notesLabel");
        this.notesLabel.Name = "notesLabel";
        this.AcceptButton = this.okButton;
        resources.ApplyResources(this, "$this");
        this.AutoScaleMode = AutoScaleMode.Font;
        this.CancelButton = this.cancelButton;
        this.Controls.Add(this.notes);
        this.Controls.Add(this.notesLabel);
        this.Controls.Add(this.flowLayoutPanel);
        this.Controls.Add(this.nameLabel);
        this.Controls.Add(this.name);
        this.FormBorderStyle = FormBorderStyle.FixedDialog;
        this.MaximizeBox = false;
        this.MinimizeBox = false;
        this.Name = "GroupEditForm";
        this.flowLayoutPanel.ResumeLayout(false);
        ((System.ComponentModel.ISupportInitialize)this.errorProvider).EndInit();
        this.ResumeLayout(false);
        this.PerformLayout();
    }
}
