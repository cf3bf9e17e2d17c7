/*
 * Modal dialog that collects a login, a password and a confirmation of the password. Every text
 * change reruns UpdateOkButton. OK is enabled only while the login and password pass their
 * validators and both password boxes match ordinally. Edit turns the dialog result into a bool,
 * and Clear blanks the login and password before reporting success.
 */
using ZENBEZA.Utilities;
using System;
using System.Drawing;
using System.Windows.Forms;

internal sealed class RemoteCredentialsForm : Form, IRemoteCredentialsForm, IDisposable
{
    private System.ComponentModel.IContainer components;

    private Button okButton;

    private Button clearButton;

    private Button cancelButton;

    private Label loginLabel;

    private TextBox loginTextBox;

    private Label passwordLabel;

    private TextBox passwordTextBox;

    private Label confirmLabel;

    private TextBox confirmTextBox;

    private readonly Predicate<string> loginValidator = new LoginValidator().IsValidLogin;

    private readonly Predicate<string> passwordValidator = new PasswordValidator().IsValid;

    internal RemoteCredentialsForm()
    {
        InitializeComponent();
        UpdateOkButton();
    }

    string IRemoteCredentialsForm.Login
    {
        get
        {
            return loginTextBox.Text;
        }
        set
        {
            loginTextBox.Text = value;
            // Rechecks OK right away so a prefilled login is taken into account.
            UpdateOkButton();
        }
    }

    string IRemoteCredentialsForm.Password
    {
        get
        {
            return passwordTextBox.Text;
        }
    }

    bool IRemoteCredentialsForm.Edit()
    {
        switch (ShowDialog())
        {
            case DialogResult.Cancel:
                return false;
            case DialogResult.OK:
                return true;
            // Clear is reported as success with both fields empty, which the caller treats as
            // removing the credentials.
            case DialogResult.No:
                loginTextBox.Text = null;
                passwordTextBox.Text = null;
                return true;
            // Any other dialog result counts as a cancellation.
            default:
                return false;
        }
    }

    private void UpdateOkButton()
    {
        okButton.Enabled = passwordValidator(passwordTextBox.Text) && StringComparer.Ordinal.Equals(passwordTextBox.Text, confirmTextBox.Text) && loginValidator(loginTextBox.Text);
    }

    private void TextBox_TextChanged(object sender, EventArgs e)
    {
        UpdateOkButton();
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing && components != null)
        {
            components.Dispose();
        }
        base.Dispose(disposing);
    }

    private void InitializeComponent()
    {
        System.ComponentModel.ComponentResourceManager componentResourceManager = new System.ComponentModel.ComponentResourceManager(typeof(RemoteCredentialsForm));
        okButton = new Button();
        clearButton = new Button();
        cancelButton = new Button();
        loginLabel = new Label();
        loginTextBox = new TextBox();
        passwordLabel = new Label();
        passwordTextBox = new TextBox();
        confirmLabel = new Label();
        confirmTextBox = new TextBox();
        SuspendLayout();
        componentResourceManager.ApplyResources(okButton, StringDecoder.Resolve(773703046));
        okButton.DialogResult = DialogResult.OK;
        okButton.Name = StringDecoder.Resolve(773703046);
        okButton.UseVisualStyleBackColor = true;
        componentResourceManager.ApplyResources(clearButton, StringDecoder.Resolve(773703061));
        clearButton.DialogResult = DialogResult.No;
        clearButton.Name = StringDecoder.Resolve(773703061);
        clearButton.UseVisualStyleBackColor = true;
        componentResourceManager.ApplyResources(cancelButton, StringDecoder.Resolve(773703096));
        cancelButton.DialogResult = DialogResult.Cancel;
        cancelButton.Name = StringDecoder.Resolve(773703096);
        cancelButton.UseVisualStyleBackColor = true;
        componentResourceManager.ApplyResources(loginLabel, StringDecoder.Resolve(773703115));
        loginLabel.Name = StringDecoder.Resolve(773703115);
        componentResourceManager.ApplyResources(loginTextBox, StringDecoder.Resolve(773703132));
        loginTextBox.Name = StringDecoder.Resolve(773703132);
        loginTextBox.TextChanged += TextBox_TextChanged;
        componentResourceManager.ApplyResources(passwordLabel, StringDecoder.Resolve(773703151));
        passwordLabel.Name = StringDecoder.Resolve(773703151);
        componentResourceManager.ApplyResources(passwordTextBox, StringDecoder.Resolve(773703155));
        passwordTextBox.Name = StringDecoder.Resolve(773703155);
        passwordTextBox.UseSystemPasswordChar = true;
        passwordTextBox.TextChanged += TextBox_TextChanged;
        componentResourceManager.ApplyResources(confirmLabel, StringDecoder.Resolve(773702681));
        confirmLabel.Name = StringDecoder.Resolve(773702681);
        componentResourceManager.ApplyResources(confirmTextBox, StringDecoder.Resolve(773702691));
        confirmTextBox.Name = StringDecoder.Resolve(773702691);
        confirmTextBox.UseSystemPasswordChar = true;
        confirmTextBox.TextChanged += TextBox_TextChanged;
        AcceptButton = okButton;
        componentResourceManager.ApplyResources(this, StringDecoder.Resolve(773702735));
        AutoScaleMode = AutoScaleMode.Font;
        CancelButton = cancelButton;
        Controls.Add(confirmTextBox);
        Controls.Add(confirmLabel);
        Controls.Add(passwordTextBox);
        Controls.Add(passwordLabel);
        Controls.Add(loginTextBox);
        Controls.Add(loginLabel);
        Controls.Add(cancelButton);
        Controls.Add(clearButton);
        Controls.Add(okButton);
        FormBorderStyle = FormBorderStyle.FixedDialog;
        MaximizeBox = false;
        MinimizeBox = false;
        Name = StringDecoder.Resolve(773702747);
        ResumeLayout(false);
        PerformLayout();
    }
}
