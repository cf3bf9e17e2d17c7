using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using ClassicPlugin;
using UdPluginApi.Data;
using UdPluginApi.Framework;

/// <summary>
/// Configuration form.
/// </summary>
internal sealed class AuthorizationDialog : Form
{
    #region Internal struct
    /// <summary>
    /// Internal struct for events.
    /// </summary>
    private struct ValidationRule
    {
        internal Control Control;
        internal bool suppressNextError;
        internal Func<int> validateFunc;
        internal IDictionary<int, KeyValuePair<string, string>> errorMessages;
    }
    #endregion

    #region Members
    /// <summary>
    /// Authorization parameters.
    /// </summary>
    private readonly AuthorizationConfigurationBuilder m_authorization_parameters;

    /// <summary>
    /// Validation delegate.
    /// </summary>
    private ValidateConfigurationParameters m_validator;

    /// <summary>
    /// Describes if device is for multidrop, multidrop unified or extended panel.
    /// </summary>
    private readonly bool m_is_multidrop;

    /// <summary>
    /// Events collection.
    /// </summary>
    private readonly List<ValidationRule> m_events_collection = new List<ValidationRule>();
    #endregion

    #region Designer members
    private IContainer components;
    private Label m_PasswordLabel;
    private TextBox m_Password;
    private Label m_MultidropAddressLabel;
    private TextBox m_MultidropAddress;
    private Button m_OK;
    private Button m_Cancel;
    private Label m_AccountCodeLabel;
    private Label m_PortLabel;
    private TextBox m_Port;
    private TextBox m_AccountCodeHex;
    private Label m_EncryptionKeyLabel;
    private MaskedTextBox m_EncryptionKey;
    private Label m_AccountLabel;
    private TextBox m_Account;
    private TextBox m_OutPassword;
    private Label m_OutPasswordLabel;
    private ToolTip t_tooltip;
    private ErrorProvider ErrorIndicator;
    #endregion

    #region Static public
    /// <summary>
    /// Static function to launch new configuration view.
    /// </summary>
    /// <param name="environment_info"></param>
    /// <param name="system_data"></param>
    /// <param name="port_name"></param>
    /// <param name="parameters"></param>
    /// <param name="validation"></param>
    /// <param name="multidrop"></param>
    /// <param name="abort"></param>
    /// <returns></returns>
    internal static IUdConfigurationParameters EditConfiguration(IUdEnvironmentInfo environment_info, IUdSysConfig system_data, string port_name, IUdConfigurationParameters parameters, ValidateConfigurationParameters validation, bool multidrop, out bool abort)
    {
        // Any exception is rethrown with "throw e", which resets its stack trace to this method.
        try
        {
            abort = false;
            var authorization_parameters = new AuthorizationConfigurationBuilder(environment_info, system_data, parameters);
            // With null parameters no dialog is shown; the builder made from the environment and
            // system data is returned, and abort stays false.
            if (parameters == null)
            {
                return authorization_parameters;
            }//if
            using (var dlg = new AuthorizationDialog(port_name, authorization_parameters, validation, multidrop))
            {
                if (dlg.ShowDialog() == DialogResult.OK)
                {
                    return authorization_parameters;
                }//if
                // Cancel or close sets abort and returns the untouched input parameters, but edits
                // already written into the builder by the validators are discarded with it.
                abort = true;
            }//if
            return parameters;
        }
        catch (Exception e)
        {
            throw e;
        }
    }
    #endregion

    #region Constructor
    /// <summary>
    /// Constructor.
    /// </summary>
    /// <param name="port_name"></param>
    /// <param name="authorization_parameters"></param>
    /// <param name="validation"></param>
    /// <param name="multidrop"></param>
    internal AuthorizationDialog(string port_name, AuthorizationConfigurationBuilder authorization_parameters, ValidateConfigurationParameters validation, bool multidrop)
    {
        m_authorization_parameters = authorization_parameters;
        // InitializeComponent must run before RegisterControl and FillControls, since both use the
        // controls it creates.
        InitializeComponent();
        m_validator = validation;
        m_is_multidrop = multidrop;

        // Each rule maps the validator's return code to a tooltip title and text; 0 means valid,
        // and a code missing from the map makes the lookup throw.
        RegisterControl(m_MultidropAddress, () => ValidateMultidropAddress(), new Dictionary<int, KeyValuePair<string, string>>
        {
            { 1, new KeyValuePair<string, string>(LocalizedStrings.GetStringResource21(), LocalizedStrings.GetStringResource20()) }
        });
        RegisterControl(m_EncryptionKey, () => ValidateEncryptionKey(), new Dictionary<int, KeyValuePair<string, string>>
        {
            { 1, new KeyValuePair<string, string>(LocalizedStrings.GetStringResource23(), LocalizedStrings.GetStringResource22()) }
        });
        RegisterControl(m_Account, () => ValidateAccountCode(), new Dictionary<int, KeyValuePair<string, string>>
        {
            { 1, new KeyValuePair<string, string>(LocalizedStrings.GetStringResource25(), LocalizedStrings.GetStringResource24()) }
        });
        RegisterControl(m_OutPassword, () => ValidateOutgoingPassword(), new Dictionary<int, KeyValuePair<string, string>>
        {
            { 1, new KeyValuePair<string, string>(LocalizedStrings.GetStringResource23(), LocalizedStrings.GetStringResource22()) }
        });

        // Filling runs after registration, so setting each Text fires OnControlTextChanged and
        // validates the loaded values into the builder straight away.
        FillControls(port_name, authorization_parameters);
        // Called once more so the OK button and the account boxes reflect the loaded state even if
        // no Text changed.
        UpdateControlsState();
        //
        m_EncryptionKey.ValidatingType = typeof(string);//for empty masked text box
    }
    #endregion

    #region Private methods - Fill
    /// <summary>
    /// Fill text boxes with previous or new values.
    /// </summary>
    /// <param name="port_name"></param>
    /// <param name="authorization_parameters"></param>
    private void FillControls(string port_name, AuthorizationConfigurationBuilder authorization_parameters)
    {
        m_Port.Text = port_name;
        m_Password.Text = authorization_parameters.ConnectionPassword;
        m_OutPassword.Text = authorization_parameters.OutgoingPassword;
        m_MultidropAddress.Text = authorization_parameters.MultidropAddress;
        //
        m_EncryptionKey.Text = FormatEncryptionKey(authorization_parameters.EncryptionKey);
        string code;
        string account;
        SplitAccountCode(authorization_parameters.AccountCode, out code, out account);
        m_AccountCodeHex.Text = code;
        m_Account.Text = account;
    }
    #endregion

    #region Flow events

    /// <summary>
    /// Adjust text boxes between standalone or extended-multidrop configurations.
    /// </summary>
    private void UpdateControlsState()
    {
        // In multidrop mode the account code boxes are read-only by being disabled, and
        // IsAccountCodeValid then switches to the non-strict check.
        m_AccountCodeHex.Enabled = !m_is_multidrop;
        m_Account.Enabled = !m_is_multidrop;

        // OK is enabled only when every field passes; it is recomputed on each validation because
        // every validator calls this method.
        m_OK.Enabled =
            m_authorization_parameters.IsValid &&
            AuthorizationConfigurationBuilder.AcceptPassword(m_Password.Text) &&
            AuthorizationConfigurationBuilder.AcceptPassword(m_OutPassword.Text) &&
            AuthorizationConfigurationBuilder.AcceptMultidropAddress(m_MultidropAddress.Text) &&
            AuthorizationConfigurationBuilder.AcceptExtendedAddress(m_MultidropAddress.Text) &&
            IsEncryptionKeyMaskValid() &&
            IsAccountCodeValid();//checks for account code.

        m_EncryptionKey.Enabled = true;
    }

    /// <summary>
    /// Close the form.
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void OnOkClick(object sender, EventArgs e)
    {
        //gives to framework the final hand.
        if (m_validator != null && !m_validator(m_authorization_parameters))
        {
            // Setting None cancels the close that the OK button's DialogResult would trigger, so
            // the user can correct the values.
            this.DialogResult = DialogResult.None; //keep configuration form open.
        }
    }

    /// <summary>
    /// Suppresses the minus key in the account code boxes.
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void OnAccountKeyDown(object sender, KeyEventArgs e)
    {
        // Only the numeric-keypad minus is caught; the main-keyboard minus key has a different key
        // code and still gets through.
        if (e.KeyCode == Keys.Subtract)
        {
            e.SuppressKeyPress = true;
        }//if
    }

    /// <summary>
    /// Checks the account code built from the text boxes.
    /// </summary>
    /// <returns></returns>
    private bool IsAccountCodeValid()
    {
        // Enabled is used as the standalone flag: standalone panels get the strict check,
        // multidrop ones the lenient one.
        if (m_AccountCodeHex.Enabled)
        {
            return AuthorizationConfigurationBuilder.IsValidAccountCodeStrict(BuildAccountCode());
        }//if
        return AuthorizationConfigurationBuilder.IsValidAccountCode(BuildAccountCode());
    }

    /// <summary>
    /// Helper method to build account code string.
    /// </summary>
    /// <returns></returns>
    private string BuildAccountCode()
    {
        // Both boxes empty, or an empty hex box with the placeholder account text, yields an empty
        // account code.
        if (string.IsNullOrEmpty(m_AccountCodeHex.Text))
        {
            if (string.IsNullOrEmpty(m_Account.Text) || m_Account.Text == StringLookup.kt(2076195234))
            {
                return string.Empty;
            }//if
        }//if
        //
        int temp;
        string decimal_account = m_Account.Text.Trim();
        // Parsing and reprinting normalises the decimal part, e.g. "007" becomes "7"; text that
        // does not parse is kept as typed.
        if (int.TryParse(m_Account.Text.Trim(), out temp))
        {
            decimal_account = temp.ToString();
        }//if
        if (string.IsNullOrEmpty(m_AccountCodeHex.Text))
        {
            // Same layout as below but with a fixed prefix in place of the empty hex part.
            return StringLookup.kt(2076195190) + ((string.IsNullOrEmpty(m_Account.Text)) ? (StringLookup.kt(2076195234)) : decimal_account);
        }//if
        return m_AccountCodeHex.Text + StringLookup.kt(2076195194) + ((string.IsNullOrEmpty(m_Account.Text)) ? (StringLookup.kt(2076195234)) : decimal_account);
    }

    /// <summary>
    /// Helper method to split the stored account code into the text boxes.
    /// </summary>
    /// <param name="dot_net_string"></param>
    /// <param name="hex"></param>
    /// <param name="account"></param>
    private void SplitAccountCode(string dot_net_string, out string hex, out string account)
    {
        hex = account = string.Empty;
        if (string.IsNullOrEmpty(dot_net_string))
        {
            return;
        }//if
        // The stored code has the form hex-decimal; with no separator the account box gets a
        // placeholder, and with more than one separator it stays empty.
        string[] split = dot_net_string.Split('-');
        hex = split[0];
        if (split.Length == 1)
        {
            account = StringLookup.kt(2076195234);
        }//if
        if (split.Length == 2)
        {
            account = split[1];
        }//if
    }

    /// <summary>
    /// Revalidates the account box when the hex part changes.
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void OnAccountCodeHexTextChanged(object sender, EventArgs e)
    {
        // The account box owns the validation of the whole code, so editing the hex part
        // revalidates it through the account box's rule.
        RaiseTextChanged(m_Account);
    }

    /// <summary>
    /// Checks that the encryption key box is empty or completely filled.
    /// </summary>
    /// <returns></returns>
    private bool IsEncryptionKeyMaskValid()
    {
        // Passes when the box shows only the mask literals and blanks, or when all 63 mask
        // characters are filled with no blank or prompt character left.
        return Regex.IsMatch(m_EncryptionKey.Text, @"^[\s-]*$", RegexOptions.IgnoreCase) ||
            (m_EncryptionKey.Text.Length == 63 && //.Mask.Length == 63 or .MaskFull == true
            !Regex.IsMatch(m_EncryptionKey.Text, @"\s|_", RegexOptions.IgnoreCase));
    }
    #endregion

    #region Private methods - Validations
    /// <summary>
    /// Converts the stored encryption key to the text shown in the masked box.
    /// </summary>
    /// <param name="scanner_encryption_key"></param>
    /// <returns></returns>
    private string FormatEncryptionKey(string scanner_encryption_key)
    {
        try
        {
            // Keys the builder rejects, and empty keys, show as an empty box rather than an error.
            if (!AuthorizationConfigurationBuilder.AcceptEncryptionKey(scanner_encryption_key) || string.IsNullOrEmpty(scanner_encryption_key))
            {
                return string.Empty;
            }//if
            string[] split = scanner_encryption_key.Split(' ');
            for (int i = 0; i < split.Length; ++i)
            {
                string number = split[i];
                // Each space-separated hex token is re-rendered as a three-digit decimal field for the
                // masked box; a token that does not parse leads to the ArgumentException below.
                split[i] = int.Parse(number, NumberStyles.HexNumber).ToString("D3");
            }//for
            return string.Join(StringLookup.kt(2076195194), split);
        }
        catch
        {
            throw new ArgumentException(LocalizedStrings.GetStringResource22());
        }
    }

    /// <summary>
    /// Converts the text of the masked box to the stored encryption key.
    /// </summary>
    /// <param name="scanner_encryption_key"></param>
    /// <returns></returns>
    private string ParseEncryptionKey(string scanner_encryption_key)
    {
        try
        {
            // A null or blank mask means no key, stored as an empty string.
            if (string.IsNullOrEmpty(scanner_encryption_key) || Regex.IsMatch(scanner_encryption_key, @"^[\s-]*$", RegexOptions.IgnoreCase))
            {
                return string.Empty;
            }//if

            string[] split = scanner_encryption_key.Split('-');

            for (int i = 0; i < split.Length; ++i)
            {
                string number = split[i];
                // Each dash-separated field of the box is parsed as decimal and written back as
                // uppercase hex, joined by spaces.
                split[i] = int.Parse(number).ToString("X");
            }//for
            string result = string.Join(" ", split);
            // A result the builder rejects turns into an empty string, not an exception.
            if (!AuthorizationConfigurationBuilder.AcceptEncryptionKey(result))
            {
                return string.Empty;
            }//if
            return result;
        }
        catch
        {
            throw new ArgumentException(LocalizedStrings.GetStringResource22());
        }
    }
    #endregion

    #region Private methods - Validate world
    /// <summary>
    /// Validate outgoing password.
    /// </summary>
    /// <returns></returns>
    private int ValidateOutgoingPassword()
    {
        if (AuthorizationConfigurationBuilder.AcceptPassword(m_OutPassword.Text))
        {
            m_authorization_parameters.OutgoingPassword = m_OutPassword.Text;
            UpdateControlsState();
            return 0;
        }//if
        UpdateControlsState();
        return 1;
    }

    /// <summary>
    /// Validate multidrop address.
    /// </summary>
    /// <returns></returns>
    private int ValidateMultidropAddress()
    {
        if (AuthorizationConfigurationBuilder.AcceptMultidropAddress(m_MultidropAddress.Text))
        {
            // The same text is stored as both the multidrop and the extended address.
            m_authorization_parameters.MultidropAddress = m_MultidropAddress.Text;
            m_authorization_parameters.ExtendedAddress = m_MultidropAddress.Text;
            UpdateControlsState();
            return 0;
        }//if
        UpdateControlsState();
        return 1;
    }

    /// <summary>
    /// Validate encryption key.
    /// </summary>
    /// <returns></returns>
    private int ValidateEncryptionKey()
    {
        if(!IsEncryptionKeyMaskValid())
        {
            UpdateControlsState();
            return 1;
        }//if
        //
        try
        {
            // The key is written to the builder only when accepted, yet 0 is still returned, so a
            // rejected key leaves the previous value in place without an error mark.
            string temp = ParseEncryptionKey(m_EncryptionKey.Text);
            if (AuthorizationConfigurationBuilder.AcceptEncryptionKey(temp))
            {
                m_authorization_parameters.EncryptionKey = temp;
            }//if
            UpdateControlsState();
            return 0;
        }
        catch
        {
            UpdateControlsState();
            return 1;
        }//try-catch
    }

    /// <summary>
    /// Validate account code.
    /// </summary>
    /// <returns></returns>
    private int ValidateAccountCode()
    {
        if (IsAccountCodeValid())
        {
            m_authorization_parameters.AccountCode = BuildAccountCode();
            UpdateControlsState();
            return 0;
        }//if
        UpdateControlsState();
        return 1;
    }
    #endregion

    #region Private methods - Errors events
    /// <summary>
    /// Add control and its validator to be managed.
    /// </summary>
    /// <param name="control"></param>
    /// <param name="delegate"></param>
    /// <param name="texts"></param>
    private void RegisterControl(Control control, Func<int> @delegate, IDictionary<int, KeyValuePair<string, string>> texts)
    {
        // ValidationRule is a struct, so the copies returned by Single later are separate; setting
        // suppressNextError on them never changes the entry held in the list.
        m_events_collection.Add(new ValidationRule { Control = control, validateFunc = @delegate, suppressNextError = false, errorMessages = texts });

        //
        control.TextChanged += OnControlTextChanged;
        control.Leave += OnControlLeave;
    }

    /// <summary>
    /// Remove control and its validator from handled entries.
    /// </summary>
    /// <param name="control"></param>
    private void UnregisterControl(Control control)
    {
        control.TextChanged -= OnControlTextChanged;
        control.Leave -= OnControlLeave;
        //
        int remove_index = m_events_collection.FindIndex(x => x.Control == control);
        if (remove_index >= 0)
        {
            m_events_collection.RemoveAt(remove_index);
        }//if
    }

    /// <summary>
    /// Dispatch the text changed event to validate the control.
    /// </summary>
    /// <param name="control"></param>
    private void RaiseTextChanged(Control control)
    {
        // Lets other code force revalidation of a control as if its text had changed.
        OnControlTextChanged(control, new EventArgs());
    }

    /// <summary>
    /// Validates the control when its text changes.
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void OnControlTextChanged(object sender, EventArgs e)
    {
        Control control = sender as Control;
        try
        {
            // Single throws for a control that is not registered, or registered twice; the catch
            // shows that exception as the error.
            ValidationRule handling_data = m_events_collection.Single(x => x.Control == control);

            int validation_error = handling_data.validateFunc();
            if (validation_error == 0)
            {
                ShowControlOk(control);
            }//if
            else
            {
                ShowControlError(control, handling_data.errorMessages[validation_error].Key, handling_data.errorMessages[validation_error].Value);
            }//else
        }
        catch (Exception error)
        {
            ShowControlError(control, error.Source, error.Message);
        }
    }

    /// <summary>
    /// Validates the control when it loses the focus.
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void OnControlLeave(object sender, EventArgs e)
    {
        Control control = sender as Control;
        try
        {
            ValidationRule handling_data = m_events_collection.Single(x => x.Control == control);

            // On leave an invalid value only hides the tooltip; the error icon set earlier stays
            // visible.
            if ( handling_data.validateFunc() == 0)
            {
                ShowControlOk(control);
            }//if
            else
            {
                HideToolTip(control);
            }//if
            handling_data.suppressNextError = false;
        }
        catch (Exception error)
        {
            ShowControlError(control, error.Source, error.Message);
        }
    }

    /// <summary>
    /// Hides the tooltip provided by the control.
    /// </summary>
    /// <param name="control"></param>
    private void HideToolTip(Control control)
    {
        t_tooltip.Hide(control);
    }

    /// <summary>
    /// Notify to user that the control is ok.
    /// </summary>
    /// <param name="control"></param>
    private void ShowControlOk(Control control)
    {
        try
        {
            t_tooltip.Hide(control);
            ErrorIndicator.SetError(control, string.Empty);
            //
            ValidationRule todelete = m_events_collection.Single(x => x.Control == control);
            todelete.suppressNextError = false;
        }
        catch
        {
            //its for labels and other non managed controls
        }//try-catch
    }

    /// <summary>
    /// Notify to user that the control is wrong.
    /// </summary>
    /// <param name="control"></param>
    /// <param name="title"></param>
    /// <param name="description"></param>
    private void ShowControlError(Control control, string title, string description)
    {
        ErrorIndicator.SetError(control, description);
        try
        {
            ValidationRule handling_data = m_events_collection.Single(x => x.Control == control);
            if (!handling_data.suppressNextError)
            {
                t_tooltip.ToolTipTitle = title;
                // The tooltip appears 22 pixels below the control's top-left corner for 8 seconds.
                t_tooltip.Show(description, control, 0, 22, 8000);
            }//if
            handling_data.suppressNextError = false;
        }
        catch
        {
            //its for labels and other non managed controls
        }//try-catch
    }
    #endregion

    #region Designer
    /// <summary>
    /// Clean up any resources being used.
    /// </summary>
    /// <param name="disposing"></param>
    protected override void Dispose(bool disposing)
    {
        // The tooltip and error provider belong to components, so they are disposed with it.
        if (disposing && components != null)
        {
            components.Dispose();
        }//if
        base.Dispose(disposing);
    }

    /// <summary>
    /// Builds the controls of the form.
    /// </summary>
    private void InitializeComponent()
    {
        components = new Container();
        var resources = new ComponentResourceManager(typeof(AuthorizationDialog));
        m_PasswordLabel = new Label();
        m_Password = new TextBox();
        m_MultidropAddressLabel = new Label();
        m_MultidropAddress = new TextBox();
        m_OK = new Button();
        m_Cancel = new Button();
        m_AccountCodeLabel = new Label();
        m_PortLabel = new Label();
        m_Port = new TextBox();
        m_AccountCodeHex = new TextBox();
        m_EncryptionKeyLabel = new Label();
        m_EncryptionKey = new MaskedTextBox();
        m_Account = new TextBox();
        m_AccountLabel = new Label();
        m_OutPassword = new TextBox();
        m_OutPasswordLabel = new Label();
        t_tooltip = new ToolTip(components);
        ErrorIndicator = new ErrorProvider(components);
        ((ISupportInitialize)ErrorIndicator).BeginInit();
        SuspendLayout();
        //
        resources.ApplyResources(m_PasswordLabel, StringLookup.kt(2076195051));
        m_PasswordLabel.Name = StringLookup.kt(2076195051);
        //
        resources.ApplyResources(m_Password, StringLookup.kt(2076194825));
        m_Password.Name = StringLookup.kt(2076194825);
        m_Password.ReadOnly = true;
        //
        resources.ApplyResources(m_MultidropAddressLabel, StringLookup.kt(2076194857));
        m_MultidropAddressLabel.Name = StringLookup.kt(2076194857);
        //
        resources.ApplyResources(m_MultidropAddress, StringLookup.kt(2076194892));
        m_MultidropAddress.Name = StringLookup.kt(2076194892);
        //
        resources.ApplyResources(m_OK, StringLookup.kt(2076194918));
        m_OK.DialogResult = DialogResult.OK;
        m_OK.Name = StringLookup.kt(2076194918);
        m_OK.UseVisualStyleBackColor = true;
        m_OK.Click += OnOkClick;
        //
        resources.ApplyResources(m_Cancel, StringLookup.kt(2076194933));
        m_Cancel.DialogResult = DialogResult.Cancel;
        m_Cancel.Name = StringLookup.kt(2076194933);
        m_Cancel.UseVisualStyleBackColor = true;
        //
        resources.ApplyResources(m_AccountCodeLabel, StringLookup.kt(2076195712));
        m_AccountCodeLabel.Name = StringLookup.kt(2076195712);
        //
        resources.ApplyResources(m_PortLabel, StringLookup.kt(2076195750));
        m_PortLabel.Name = StringLookup.kt(2076195750);
        //
        resources.ApplyResources(m_Port, StringLookup.kt(2076195773));
        m_Port.Name = StringLookup.kt(2076195773);
        m_Port.ReadOnly = true;
        //
        resources.ApplyResources(m_AccountCodeHex, StringLookup.kt(2076195798));
        m_AccountCodeHex.Name = StringLookup.kt(2076195798);
        m_AccountCodeHex.TextChanged += OnAccountCodeHexTextChanged;
        m_AccountCodeHex.KeyDown += OnAccountKeyDown;
        //
        resources.ApplyResources(m_EncryptionKeyLabel, StringLookup.kt(2076195823));
        m_EncryptionKeyLabel.Name = StringLookup.kt(2076195823);
        //
        resources.ApplyResources(m_EncryptionKey, StringLookup.kt(2076195836));
        m_EncryptionKey.Name = StringLookup.kt(2076195836);
        //
        resources.ApplyResources(m_Account, StringLookup.kt(2076195607));
        m_Account.Name = StringLookup.kt(2076195607);
        m_Account.KeyDown += OnAccountKeyDown;
        //
        resources.ApplyResources(m_AccountLabel, StringLookup.kt(2076195631));
        m_AccountLabel.Name = StringLookup.kt(2076195631);
        //
        resources.ApplyResources(m_OutPassword, StringLookup.kt(2076195644));
        m_OutPassword.Name = StringLookup.kt(2076195644);
        //
        resources.ApplyResources(m_OutPasswordLabel, StringLookup.kt(2076195673));
        m_OutPasswordLabel.Name = StringLookup.kt(2076195673);
        //
        ErrorIndicator.ContainerControl = this;
        //
        AcceptButton = m_OK;
        resources.ApplyResources(this, StringLookup.kt(2076195694));
        AutoScaleMode = AutoScaleMode.Font;
        CancelButton = m_Cancel;
        Controls.Add(m_OutPassword);
        Controls.Add(m_OutPasswordLabel);
        Controls.Add(m_AccountLabel);
        Controls.Add(m_Account);
        Controls.Add(m_EncryptionKey);
        Controls.Add(m_EncryptionKeyLabel);
        Controls.Add(m_AccountCodeHex);
        Controls.Add(m_Port);
        Controls.Add(m_PortLabel);
        Controls.Add(m_AccountCodeLabel);
        Controls.Add(m_Cancel);
        Controls.Add(m_OK);
        Controls.Add(m_MultidropAddress);
        Controls.Add(m_MultidropAddressLabel);
        Controls.Add(m_Password);
        Controls.Add(m_PasswordLabel);
        FormBorderStyle = FormBorderStyle.FixedDialog;
        MaximizeBox = false;
        MinimizeBox = false;
        Name = StringLookup.kt(2076195698);
        ((ISupportInitialize)ErrorIndicator).EndInit();
        ResumeLayout(false);
        PerformLayout();
    }
    #endregion
}
