/*
 * Shows a modal dialog for changing a user's password. The static ShowChangePasswordDialog builds
 * the form, sets the handler, user id and title, shows it, and disposes it afterwards in a finally
 * block. OK checks the three fields in order and stops at the first problem; only when all checks
 * pass does it hand the old and new passwords to the supplied handler, whose outcome sets the
 * DialogResult that closes the form.
 */
using ConfigurationConfig.Api;
using ConfigurationConfig.Properties;
using System;
using System.ComponentModel;
using System.Windows.Forms;
using UdPluginApi.Framework;
using UdPluginApi.Utilities;

internal sealed class PasswordChangeDialog : Form
{
    private LookupHandler _changePasswordHandler;
    private int? _userId;
    private IContainer components;
    private Button cancelButton;
    private Label selectDesired;
    private FlowLayoutPanel buttonLayoutPanel;
    private Button okButton;
    private MaskedTextBox oldPasswordTextBox;
    private Label newPasswordLabel;
    private MaskedTextBox newPasswordTextBox;
    private Label confirmPasswordLabel;
    private MaskedTextBox confirmPasswordTextBox;
    private ErrorProvider errorProvider;
    private Label passwordHintLabel;
    private ToolTip toolTip;

    private PasswordChangeDialog(IUdEnvironmentInfo environment, IUdFailureLog failureLog)
    {
        InitializeComponent();
    }

    private void ClearForm()
    {
        errorProvider.Clear();
        oldPasswordTextBox.Text = string.Empty;
        newPasswordTextBox.Text = string.Empty;
        confirmPasswordTextBox.Text = string.Empty;
    }

    internal static DialogResult ShowChangePasswordDialog(
        IUdEnvironmentInfo environment,
        IUdFailureLog failureLog,
        IUserService userService,
        LookupHandler changePasswordHandler,
        int? userId,
        bool otherUser)
    {
        // Without a handler or a user id the dialog is never shown and No is returned.
        if (changePasswordHandler == null || !userId.HasValue)
        {
            return DialogResult.No;
        }

        var form = new PasswordChangeDialog(environment, failureLog);

        try
        {
            form.ClearForm();

            form._changePasswordHandler = changePasswordHandler;
            form._userId = userId;

            form.oldPasswordTextBox.Focus();

            form.Text = string.Format(Resources.ChangePasswordForUserTitle, userService.GetUserName(userId.Value));

            // For another user the label keeps its resource text; only for the current user is it
            // replaced.
            if (!otherUser)
            {
                form.selectDesired.Text = Resources.CurrentUserPasswordText;
            }

            return form.ShowDialog();
        }
        finally
        {
            ((IDisposable)form).Dispose();
        }
    }

    /// <summary>
    /// The OK button sets no DialogResult of its own, so any early return below leaves the dialog
    /// open with the error icon on the failing field.
    /// </summary>
    private void OkButton_Click(object sender, EventArgs e)
    {
        errorProvider.Clear();

        if (string.IsNullOrEmpty(oldPasswordTextBox.Text))
        {
            errorProvider.SetError(oldPasswordTextBox, Resources.ErrorEnterPassword);
            return;
        }

        if (string.IsNullOrEmpty(newPasswordTextBox.Text))
        {
            errorProvider.SetError(newPasswordTextBox, Resources.ErrorEnterPassword);
            return;
        }

        if (string.IsNullOrEmpty(confirmPasswordTextBox.Text))
        {
            errorProvider.SetError(confirmPasswordTextBox, Resources.ErrorEnterPassword);
            return;
        }

        // Equals is an ordinal, case-sensitive comparison, so "Secret1" and "secret1" count as
        // different.
        if (!newPasswordTextBox.Text.Equals(confirmPasswordTextBox.Text))
        {
            errorProvider.SetError(confirmPasswordTextBox, Resources.ErrorEnteredPasswordsAreDifferent);
            return;
        }

        if (newPasswordTextBox.Text.Length < AuthorizationParameters.PasswordMinLength)
        {
            errorProvider.SetError(
                newPasswordTextBox,
                string.Format(Resources.ErrorInvalidPasswordLengthShort, AuthorizationParameters.PasswordMinLength));
            return;
        }

        // Checks the submitted text itself, in addition to the KeyPress limit on typing.
        if (newPasswordTextBox.Text.Length > AuthorizationParameters.PasswordMaxLength)
        {
            errorProvider.SetError(
                newPasswordTextBox,
                string.Format(Resources.ErrorInvalidPasswordLengthLong, AuthorizationParameters.PasswordMaxLength));
            return;
        }

        if (!PasswordHash.IsValidPassword(newPasswordTextBox.Text))
        {
            errorProvider.SetError(newPasswordTextBox, Resources.ErrorEnterCorrectPassword);
            return;
        }

        // Setting DialogResult closes the modal form: Success gives OK, a deleted user gives
        // Abort, and any unlisted outcome gives No; InvalidPassword keeps it open with an error on
        // the old password.
        switch (_changePasswordHandler(_userId, oldPasswordTextBox.Text, newPasswordTextBox.Text))
        {
            case ActionOutcome.InvalidPassword:
                errorProvider.SetError(oldPasswordTextBox, Resources.ErrorEnterCorrectPassword);
                return;

            case ActionOutcome.UserDeleted:
                MessageBox.Show(Resources.UserIsDeleted, string.Empty, MessageBoxButtons.OK, MessageBoxIcon.Error);
                DialogResult = DialogResult.Abort;
                return;

            case ActionOutcome.Success:
                DialogResult = DialogResult.OK;
                return;

            default:
                MessageBox.Show(Resources.FailedToChangeUserPassword, string.Empty, MessageBoxButtons.OK, MessageBoxIcon.Error);
                DialogResult = DialogResult.No;
                return;
        }
    }

    /// <summary>
    /// Shared by all three password boxes: once the text reaches PasswordMaxLength, typed
    /// characters are swallowed but backspace still passes.
    /// </summary>
    private void PasswordTextBox_KeyPress(object sender, KeyPressEventArgs e)
    {
        if (e.KeyChar != '\b'
            && (sender as MaskedTextBox).Text.Length >= AuthorizationParameters.PasswordMaxLength)
        {
            e.Handled = true;
        }
    }

    /// <summary>
    /// Disposing the container also releases the error provider and tooltip created with it.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
        if (disposing && (components != null))
        {
            components.Dispose();
        }
        base.Dispose(disposing);
    }

    /// <summary>
    /// With okButton as AcceptButton, Enter runs the OK validation, while cancelButton and Escape
    /// close the dialog with Cancel and skip it.
    /// </summary>
    private void InitializeComponent()
    {
        components = new Container();
        ComponentResourceManager resources = new ComponentResourceManager(typeof(PasswordChangeDialog));
        cancelButton = new Button();
        selectDesired = new Label();
        buttonLayoutPanel = new FlowLayoutPanel();
        okButton = new Button();
        oldPasswordTextBox = new MaskedTextBox();
        newPasswordLabel = new Label();
        newPasswordTextBox = new MaskedTextBox();
        confirmPasswordLabel = new Label();
        confirmPasswordTextBox = new MaskedTextBox();
        errorProvider = new ErrorProvider(components);
        passwordHintLabel = new Label();
        toolTip = new ToolTip(components);
        buttonLayoutPanel.SuspendLayout();
        ((ISupportInitialize)errorProvider).BeginInit();
        SuspendLayout();
        // 
        // cancelButton
        // 
        cancelButton.DialogResult = DialogResult.Cancel;
        resources.ApplyResources(cancelButton, "cancelButton");
        cancelButton.Name = "cancelButton";
        cancelButton.UseVisualStyleBackColor = true;
        // 
        // selectDesired
        // 
        resources.ApplyResources(selectDesired, "selectDesired");
        selectDesired.Name = "selectDesired";
        // 
        // buttonLayoutPanel
        // 
        buttonLayoutPanel.Controls.Add(cancelButton);
        buttonLayoutPanel.Controls.Add(okButton);
        resources.ApplyResources(buttonLayoutPanel, "buttonLayoutPanel");
        buttonLayoutPanel.Name = "buttonLayoutPanel";
        // 
        // okButton
        // 
        resources.ApplyResources(okButton, "okButton");
        okButton.Name = "okButton";
        okButton.UseVisualStyleBackColor = true;
        okButton.Click += new EventHandler(OkButton_Click);
        // 
        // oldPasswordTextBox
        // 
        resources.ApplyResources(oldPasswordTextBox, "oldPasswordTextBox");
        oldPasswordTextBox.Name = "oldPasswordTextBox";
        oldPasswordTextBox.PasswordChar = '*';
        oldPasswordTextBox.KeyPress += new KeyPressEventHandler(PasswordTextBox_KeyPress);
        // 
        // newPasswordLabel
        // 
        resources.ApplyResources(newPasswordLabel, "newPasswordLabel");
        newPasswordLabel.Name = "newPasswordLabel";
        // 
        // newPasswordTextBox
        // 
        resources.ApplyResources(newPasswordTextBox, "newPasswordTextBox");
        newPasswordTextBox.Name = "newPasswordTextBox";
        newPasswordTextBox.PasswordChar = '*';
        toolTip.SetToolTip(newPasswordTextBox, resources.GetString("newPasswordTextBox.ToolTip"));
        newPasswordTextBox.KeyPress += new KeyPressEventHandler(PasswordTextBox_KeyPress);
        // 
        // confirmPasswordLabel
        // 
        resources.ApplyResources(confirmPasswordLabel, "confirmPasswordLabel");
        confirmPasswordLabel.Name = "confirmPasswordLabel";
        // 
        // confirmPasswordTextBox
        // 
        resources.ApplyResources(confirmPasswordTextBox, "confirmPasswordTextBox");
        confirmPasswordTextBox.Name = "confirmPasswordTextBox";
        confirmPasswordTextBox.PasswordChar = '*';
        confirmPasswordTextBox.KeyPress += new KeyPressEventHandler(PasswordTextBox_KeyPress);
        // 
        // errorProvider
        // 
        errorProvider.ContainerControl = this;
        // 
        // passwordHintLabel
        // 
        resources.ApplyResources(passwordHintLabel, "passwordHintLabel");
        passwordHintLabel.Name = "passwordHintLabel";
        toolTip.SetToolTip(passwordHintLabel, resources.GetString("passwordHintLabel.ToolTip"));
        // 
        // PasswordChangeDialog
        // 
        AcceptButton = okButton;
        resources.ApplyResources(this, "$this");
        AutoScaleMode = AutoScaleMode.Font;
        CancelButton = cancelButton;
        Controls.Add(passwordHintLabel);
        Controls.Add(confirmPasswordLabel);
        Controls.Add(confirmPasswordTextBox);
        Controls.Add(newPasswordLabel);
        Controls.Add(newPasswordTextBox);
        Controls.Add(selectDesired);
        Controls.Add(buttonLayoutPanel);
        Controls.Add(oldPasswordTextBox);
        FormBorderStyle = FormBorderStyle.FixedDialog;
        MaximizeBox = false;
        MinimizeBox = false;
        Name = "PasswordChangeDialog";
        ShowIcon = false;
        buttonLayoutPanel.ResumeLayout(false);
        ((ISupportInitialize)errorProvider).EndInit();
        ResumeLayout(false);
        PerformLayout();
    }
}
