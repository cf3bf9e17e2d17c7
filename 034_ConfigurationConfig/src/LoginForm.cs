/*
 * Shows a modal username and password dialog that checks each attempt through a caller-supplied
 * LoginHandler delegate. The dialog stays open until that delegate reports success. A user
 * settings flag decides whether the last successful login name is remembered. That name lives in a
 * text file beside the user settings file; it is read to pre-fill the form and rewritten or
 * deleted on each OK click. The static ShowLoginDialog is the only entry point and refuses to show
 * the form when no handler or no users exist.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.IO.Compression;
using System.Windows.Forms;
using UdPluginApi.Data;
using UdPluginApi.Framework;
using UdPluginApi.Utilities;
using ZalvaRel.Settings;
using ConfigurationConfig.Api;
using RalroLin.Api;
using Properties = ConfigurationConfig.Properties;

/// <summary>
///  Form for Password login.
/// </summary>
sealed class LoginForm : Form
{
    #region Fields

    /// <summary>
    /// The remembered name is stored in this file, in the same directory as the user settings file.
    /// </summary>
    private const string AccountsFileName = "LastLogin.txt";
    /// <summary>
    /// Upper limit on the remembered-name file size; longer files are ignored rather than read.
    /// </summary>
    private const int MaximumUserNameLength = 200;

    private LoginHandler _tryLogin;
    private string _accountsFile;
    #endregion

    private IContainer components;
    private readonly bool _showLastLogin;
    /// <summary>
    ///  Standard constructor.
    /// </summary>
    /// <param name="log">Connection to the log file.</param>
    /// <param name="settingsLocations">Locations of standard settings files.</param>
    /// <param name="tryLogin">A delegate to test login attempts.</param>
    /// <param name="caption">Caption for the prompt.</param>
    private LoginForm(IUdFailureLog log, ISettingsLocations settingsLocations, LoginHandler tryLogin, string caption)
    {
        // The directory of the user settings file decides where the remembered-name file lives.
        var userFile = settingsLocations.User;
        _accountsFile = Path.Combine(Path.GetDirectoryName(userFile), AccountsFileName);
        _showLastLogin = BaseSettings<UserSettings>.LoadFromFile(log, userFile).Value.ShowLastLogin;

        _tryLogin = tryLogin;

        // Creates the controls; the caption, error provider and text boxes set below would not
        // exist before this call.
        InitializeComponent();

        Text = caption;
        _errorProvider.Clear();

        _userNameTextBox.Text = GetLoginName();
        _passwordTextBox.Text = string.Empty;
    }

    #region Static methods

    /// <summary>
    ///  Prompt the user to enter the password.
    /// </summary>
    /// <param name="log">Connection to the log file.</param>
    /// <param name="settingsLocations">Locations of standard settings files.</param>
    /// <param name="test">Function to test against.</param>
    /// <param name="hasUsers">Optional function to test if there are configured users.</param>
    /// <param name="caption">Caption of the dialog box.</param>
    /// <returns>The result of the dialog box.</returns>
    internal static DialogResult ShowLoginDialog(IUdFailureLog log, ISettingsLocations settingsLocations, LoginHandler test, ConfirmHandler hasUsers, string caption)
    {
        // Without a handler nothing could be checked, so the dialog is not shown and No is
        // returned.
        if (test == null) {
            return DialogResult.No;
        }

        // The user check is optional. When it reports no users, a warning is shown and the dialog
        // is skipped.
        if (hasUsers != null && !hasUsers())
        {
            MessageBox.Show(Properties.Resources.UsersDoNotExist, Properties.Resources.WarningTitle, MessageBoxButtons.OK);
            return DialogResult.No;
        }

        // The using block disposes the form after its modal loop ends, and the dialog's result is
        // returned.
        using (var dialog = new LoginForm(log, settingsLocations, test, caption))
        {
            return dialog.ShowDialog();
        }
    }
    #endregion

    #region Methods

    /// <summary>
    ///   Verify the entered password when the form is closed.
    /// </summary>
    /// <param name="sender">Event sender</param>
    /// <param name="args">Event arguments</param> 
    private void OnOkClick(object sender, EventArgs args)
    {
        SetLoginName(null);

        _errorProvider.Clear();

        if (string.IsNullOrEmpty(_userNameTextBox.Text)) {
            _errorProvider.SetError(_userNameTextBox, Properties.Resources.ErrorEnterUserName);
            return;
        }
        if (string.IsNullOrEmpty(_passwordTextBox.Text)) {
            _errorProvider.SetError(_passwordTextBox, Properties.Resources.ErrorEnterPassword);
            return;
        }

        // Failure results only set an error on the matching box and leave the dialog open. Only
        // Success sets DialogResult, which closes the form, because the OK button has no
        // DialogResult of its own.
        switch (_tryLogin(_userNameTextBox.Text, _passwordTextBox.Text))
        {
            case LoginUserResult.UserLocked:
                _errorProvider.SetError(_userNameTextBox, Properties.Resources.ErrorUserAccountLocked);
                break;
            case LoginUserResult.InvalidPassword:
                _errorProvider.SetError(_passwordTextBox, Properties.Resources.ErrorInvalidPassword);
                break;
            case LoginUserResult.InvalidUsername:
                _errorProvider.SetError(_userNameTextBox, Properties.Resources.ErrorInvalidUserName);
                break;
            case LoginUserResult.UserAccountExpired:
                _errorProvider.SetError(_userNameTextBox, Properties.Resources.ErrorUserAccountHasExpired);
                break;
            case LoginUserResult.Success:
                SetLoginName(_userNameTextBox.Text);
                DialogResult = DialogResult.OK;
                break;
        }
    }

    /// <summary>
    ///  Return the login name to start with.
    /// </summary>
    /// <returns>Login name if the last login should be shown, otherwise an empty string</returns>
    private string GetLoginName()
    {
        try
        {
            if (!_showLastLogin) {
                return string.Empty;
            }

            if (!File.Exists(_accountsFile)) {
                return string.Empty;
            }

            string loginName;
            using (var stream = File.OpenRead(_accountsFile))
            {
                // The length is in bytes, so a file over 200 bytes is skipped without being read.
                if (stream.Length > MaximumUserNameLength) {
                    return string.Empty;
                }

                using (var reader = new StreamReader(stream))
                {
                    loginName = reader.ReadToEnd();
                }
            }

            // A name that fails the format check is not shown, and an empty string is used
            // instead.
            return IsValidLoginName(loginName) ? loginName : string.Empty;
        }
        catch (Exception)
        {
            // Any failure while reading, such as a locked or unreadable file, falls back to an
            // empty name instead of stopping the dialog.
            return string.Empty;
        }
    }

    /// <summary>
    ///  Update the login name.
    /// </summary>
    /// <param name="loginName">New login name.</param>
    private void SetLoginName(string loginName)
    {
        // A null or blank name removes the file; File.Delete does not throw when the file is
        // already absent.
        if (string.IsNullOrWhiteSpace(loginName))
        {
            File.Delete(_accountsFile);
            return;
        }

        // Overwrites any earlier content, so only the latest successful name is kept.
        File.WriteAllText(_accountsFile, loginName);
    }

    /// <summary>
    ///  Check the login name.
    /// </summary>
    /// <param name="checkData">An account name.</param>
    /// <returns>True when valid.</returns>
    private static bool IsValidLoginName(string checkData)
    {
        //  Check for non-empty.
        if (string.IsNullOrEmpty(checkData))
        {
            return false;
        }

        //  Check for characters.
        if (Array.Exists(checkData.ToCharArray(), x => char.IsWhiteSpace(x)))
        {
            return false;
        }

        //  Perform a basic test to check the length.
        return checkData.Trim().Length == checkData.Length;
    }

    /// <summary>
    ///  Select the Password when the window is shown,
    ///  so that the user can start typing right away.
    /// </summary>
    /// <param name="sender">Event sender</param>
    /// <param name="e">Event arguments</param>
    private void OnPasswordDialogShown(object sender, EventArgs e)
    {
        // With a name already filled in, focus goes to the password box. Otherwise it stays on the
        // first control.
        if (!string.IsNullOrEmpty(_userNameTextBox.Text)) {
            _passwordTextBox.Select();
        }
    }
    #endregion

    /// <summary>
    /// Clean up any resources being used.
    /// </summary>
    /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
    protected override void Dispose(bool disposing)
    {
        // Releases the error provider, which was added to components in InitializeComponent.
        if (disposing && components != null)
        {
            components.Dispose();
        }

        base.Dispose(disposing);
    }

    #region Windows Form Designer generated code

    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
        components = new System.ComponentModel.Container();
        var resources = new System.ComponentModel.ComponentResourceManager(typeof(LoginForm));
        _cancelButton = new System.Windows.Forms.Button();
        _okButton = new System.Windows.Forms.Button();
        _buttonPanel = new System.Windows.Forms.FlowLayoutPanel();
        _passwordTextBox = new System.Windows.Forms.MaskedTextBox();
        _userNameTextBox = new System.Windows.Forms.MaskedTextBox();
        _userNameLabel = new System.Windows.Forms.Label();
        _passwordLabel = new System.Windows.Forms.Label();
        _pictureBox = new System.Windows.Forms.PictureBox();
        _errorProvider = new System.Windows.Forms.ErrorProvider(components);
        _buttonPanel.SuspendLayout();
        ((System.ComponentModel.ISupportInitialize)(_pictureBox)).BeginInit();
        ((System.ComponentModel.ISupportInitialize)(_errorProvider)).BeginInit();
        SuspendLayout();
        // 
        // _cancelButton
        // 
        _cancelButton.DialogResult = DialogResult.Cancel;
        resources.ApplyResources(_cancelButton, "_cancelButton");
        _cancelButton.Name = "_cancelButton";
        _cancelButton.UseVisualStyleBackColor = true;
        // 
        // _okButton
        // 
        resources.ApplyResources(_okButton, "_okButton");
        _okButton.Name = "_okButton";
        _okButton.UseVisualStyleBackColor = true;
        _okButton.Click += OnOkClick;
        // 
        // _buttonPanel
        // 
        _buttonPanel.Controls.Add(_cancelButton);
        _buttonPanel.Controls.Add(_okButton);
        resources.ApplyResources(_buttonPanel, "_buttonPanel");
        _buttonPanel.Name = "_buttonPanel";
        // 
        // _passwordTextBox
        // 
        resources.ApplyResources(_passwordTextBox, "_passwordTextBox");
        _passwordTextBox.Name = "_passwordTextBox";
        _passwordTextBox.PasswordChar = '*';
        // 
        // _userNameTextBox
        // 
        resources.ApplyResources(_userNameTextBox, "_userNameTextBox");
        _userNameTextBox.Name = "_userNameTextBox";
        // 
        // _userNameLabel
        // 
        resources.ApplyResources(_userNameLabel, "_userNameLabel");
        _userNameLabel.Name = "_userNameLabel";
        // 
        // _passwordLabel
        // 
        resources.ApplyResources(_passwordLabel, "_passwordLabel");
        _passwordLabel.Name = "_passwordLabel";
        // 
        // _pictureBox
        // 
        _pictureBox.Image = Properties.Resources.PasswordImage;
        resources.ApplyResources(_pictureBox, "_pictureBox");
        _pictureBox.Name = "_pictureBox";
        _pictureBox.TabStop = false;
        // 
        // _errorProvider
        // 
        _errorProvider.ContainerControl = this;
        // 
        // _passwordDialog
        // 
        AcceptButton = _okButton;
        resources.ApplyResources(this, "$this");
        AutoScaleMode = AutoScaleMode.Font;
        CancelButton = _cancelButton;
        Controls.Add(_pictureBox);
        Controls.Add(_passwordLabel);
        Controls.Add(_userNameLabel);
        Controls.Add(_userNameTextBox);
        Controls.Add(_buttonPanel);
        Controls.Add(_passwordTextBox);
        FormBorderStyle = FormBorderStyle.FixedDialog;
        MaximizeBox = false;
        MinimizeBox = false;
        Name = "_passwordDialog";
        SizeGripStyle = SizeGripStyle.Hide;
        Shown += OnPasswordDialogShown;
        _buttonPanel.ResumeLayout(false);
        ((System.ComponentModel.ISupportInitialize)(_pictureBox)).EndInit();
        ((System.ComponentModel.ISupportInitialize)(_errorProvider)).EndInit();
        ResumeLayout(false);
        PerformLayout();

    }
    #endregion

    #region Controls

    private System.Windows.Forms.Button _cancelButton;
    private System.Windows.Forms.Button _okButton;
    private System.Windows.Forms.FlowLayoutPanel _buttonPanel;
    private System.Windows.Forms.MaskedTextBox _passwordTextBox;
    private System.Windows.Forms.MaskedTextBox _userNameTextBox;
    private System.Windows.Forms.Label _userNameLabel;
    private System.Windows.Forms.Label _passwordLabel;
    private System.Windows.Forms.PictureBox _pictureBox;
    /// <summary>
    /// Shows per-field error icons and messages; OnOkClick clears it before each attempt so stale
    /// errors disappear.
    /// </summary>
    private System.Windows.Forms.ErrorProvider _errorProvider;
    #endregion

}
