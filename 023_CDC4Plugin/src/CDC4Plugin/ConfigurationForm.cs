/*
 * Provides a modal dialog for editing a device's password, address, encryption key and account
 * code, then hands the edited DeviceConfiguration back to the caller. ShowConfigurationDialog
 * creates the DeviceConfiguration, opens the form and chooses what to return. Each text box is
 * registered with a validator. On every text change, that validator checks the text, writes valid
 * text into the shared configuration object and refreshes the OK button. Errors appear through an
 * ErrorProvider icon and a timed tooltip. Clicking OK can still be vetoed by an optional external
 * validation callback.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using ZalvaRel;

namespace CDC4Plugin;

internal sealed class ConfigurationForm : Form
{
	/// <summary>
	/// Per-control validation record: the validator returns 0 for valid text, or a code that must
	/// be a key in messages, whose Key is the tooltip title and Value the error text.
	/// </summary>
	private struct ValidationEntry
	{
		public Control control;

		public bool errorShown;

		public Func<int> validator;

		public IDictionary<int, KeyValuePair<string, string>> messages;
	}

	private readonly DeviceConfiguration configuration;

	private readonly List<ValidationEntry> validationEntries = new List<ValidationEntry>();

	private UdPluginApi.Framework.ValidateConfigurationParameters validateConfigurationParameters;

	private readonly bool ifModeProdCarbon;

	private System.ComponentModel.IContainer components;

	private Label passwordLabel;

	private TextBox passwordTextBox;

	private Label addressLabel;

	private TextBox addressTextBox;

	private Button okButton;

	private Button cancelButton;

	private Label encryptionKeyLabel;

	private Label titleLabel;

	private TextBox titleTextBox;

	private ToolTip toolTip;

	private ErrorProvider errorProvider;

	private TextBox encryptionKeyTextBox;

	private TextBox accountCodeTextBox;

	private Label accountCodeLabel;

	/// <summary>
	/// Controls must exist before validators hook their events, so InitializeComponent runs first.
	/// Validators are registered before LoadValues, so setting each Text raises TextChanged, which
	/// validates the loaded value and writes it into the configuration. The final
	/// UpdateControlStates settles the OK button after every box is filled.
	/// </summary>
	internal ConfigurationForm(string title, DeviceConfiguration parameters, UdPluginApi.Framework.ValidateConfigurationParameters validateConfigurationParameters, bool ifModeProdCarbon)
	{
		configuration = parameters;
		InitializeComponent();
		this.validateConfigurationParameters = validateConfigurationParameters;
		this.ifModeProdCarbon = ifModeProdCarbon;
		RegisterValidation(addressTextBox, ValidateAddress, new Dictionary<int, KeyValuePair<string, string>>
		{
			{
				1,
				new KeyValuePair<string, string>(LocalizedResources.GetTextResource14(), LocalizedResources.GetTextResource13())
			}
		});
		RegisterValidation(encryptionKeyTextBox, ValidateEncryptionKey, new Dictionary<int, KeyValuePair<string, string>>
		{
			{
				1,
				new KeyValuePair<string, string>(LocalizedResources.GetTextResource18(), LocalizedResources.GetTextResource17())
			}
		});
		RegisterValidation(passwordTextBox, ValidatePassword, new Dictionary<int, KeyValuePair<string, string>>
		{
			{
				1,
				new KeyValuePair<string, string>(LocalizedResources.GetTextResource16(), LocalizedResources.GetTextResource15())
			}
		});
		RegisterValidation(accountCodeTextBox, ValidateAccountCode, new Dictionary<int, KeyValuePair<string, string>>
		{
			{
				1,
				new KeyValuePair<string, string>(LocalizedResources.GetTextResource12(), LocalizedResources.GetTextResource11())
			}
		});
		LoadValues(title, parameters);
		UpdateControlStates();
	}

	/// <summary>
	/// A null parametersOriginal returns a fresh configuration without showing any UI. OK returns
	/// the configuration the form edited in place. Any other result sets cancelledBool and returns
	/// the original object, so edits made in the form are not returned.
	/// </summary>
	internal static UdPluginApi.Data.IUdConfigurationParameters ShowConfigurationDialog(UdPluginApi.Framework.IUdEnvironmentInfo environmentInfo, UdPluginApi.Framework.IUdSysConfig deviceDriverConfigInfo, string title, UdPluginApi.Data.IUdConfigurationParameters parametersOriginal, UdPluginApi.Framework.ValidateConfigurationParameters validateConfigurationParameters, bool ifModeProdCarbon, out bool cancelledBool)
	{
		try
		{
			cancelledBool = false;
			DeviceConfiguration configuration = new DeviceConfiguration(environmentInfo, deviceDriverConfigInfo, parametersOriginal);
			if (parametersOriginal == null)
			{
				return configuration;
			}
			using ConfigurationForm form = new ConfigurationForm(title, configuration, validateConfigurationParameters, ifModeProdCarbon);
			if (form.ShowDialog() == DialogResult.OK)
			{
				return configuration;
			}
			cancelledBool = true;
			return parametersOriginal;
		}
		catch (Exception ex)
		{
			throw ex;
		}
	}

	private void LoadValues(string title, DeviceConfiguration data)
	{
		titleTextBox.Text = title;
		passwordTextBox.Text = data.GetPassword();
		addressTextBox.Text = data.GetAddressText();
		encryptionKeyTextBox.Text = data.GetEncryptionKeyText() ?? string.Empty;
		accountCodeTextBox.Text = data.GetAccountCode();
	}

	/// <summary>
	/// OK is enabled only when the whole configuration is valid and the password, address and key
	/// boxes each hold valid text. An invalid field therefore blocks OK even if the configuration
	/// still holds an older valid value.
	/// </summary>
	private void UpdateControlStates()
	{
		accountCodeTextBox.Enabled = !ifModeProdCarbon;
		okButton.Enabled = configuration.IsValid() && DeviceConfiguration.IsValidPassword(passwordTextBox.Text) && DeviceConfiguration.IsValidAddress(addressTextBox.Text) && DeviceConfiguration.IsValidEncryptionKey(encryptionKeyTextBox.Text);
		encryptionKeyTextBox.Enabled = true;
	}

	/// <summary>
	/// okButton already carries DialogResult.OK. Resetting it to None when the external callback
	/// rejects the configuration keeps the dialog open. With no callback, OK always closes.
	/// </summary>
	private void OkButton_Click(object sender, EventArgs e)
	{
		if (validateConfigurationParameters != null && !validateConfigurationParameters(configuration))
		{
			base.DialogResult = DialogResult.None;
		}
	}

	/// <summary>
	/// Returns 1 for invalid text and leaves the stored password unchanged. Valid text is written
	/// into the configuration at once, so the configuration tracks the box as the user types.
	/// </summary>
	private int ValidatePassword()
	{
		if (!DeviceConfiguration.IsValidPassword(passwordTextBox.Text))
		{
			UpdateControlStates();
			return 1;
		}
		configuration.SetPassword(passwordTextBox.Text);
		UpdateControlStates();
		return 0;
	}

	private int ValidateAddress()
	{
		if (!DeviceConfiguration.IsValidAddress(addressTextBox.Text))
		{
			UpdateControlStates();
			return 1;
		}
		configuration.SetAddressText(addressTextBox.Text);
		UpdateControlStates();
		return 0;
	}

	private int ValidateEncryptionKey()
	{
		if (!DeviceConfiguration.IsValidEncryptionKey(encryptionKeyTextBox.Text))
		{
			UpdateControlStates();
			return 1;
		}
		configuration.SetEncryptionKeyText(encryptionKeyTextBox.Text);
		UpdateControlStates();
		return 0;
	}

	private int ValidateAccountCode()
	{
		if (!DeviceConfiguration.IsValidAccountCode(accountCodeTextBox.Text))
		{
			UpdateControlStates();
			return 1;
		}
		configuration.SetAccountCode(accountCodeTextBox.Text);
		UpdateControlStates();
		return 0;
	}

	private void RegisterValidation(Control control, Func<int> validator, IDictionary<int, KeyValuePair<string, string>> messages)
	{
		validationEntries.Add(new ValidationEntry
		{
			control = control,
			validator = validator,
			errorShown = false,
			messages = messages
		});
		control.TextChanged += Control_TextChanged;
		control.Leave += Control_Leave;
	}

	/// <summary>
	/// Single throws if the control is not registered, or is registered more than once. A code
	/// missing from messages throws KeyNotFoundException. Both are caught and shown as an error on
	/// the control, with the exception's Source as the title.
	/// </summary>
	private void Control_TextChanged(object sender, EventArgs e)
	{
		Control control = sender as Control;
		try
		{
			ValidationEntry entry = validationEntries.Single((ValidationEntry x) => x.control == control);
			int num = entry.validator();
			if (num == 0)
			{
				ClearError(control);
			}
			else
			{
				ShowError(control, entry.messages[num].Key, entry.messages[num].Value);
			}
		}
		catch (Exception ex)
		{
			ShowError(control, ex.Source, ex.Message);
		}
	}

	/// <summary>
	/// On leaving the control, an invalid value keeps its ErrorProvider icon and only the tooltip
	/// is hidden. A valid value clears both.
	/// </summary>
	private void Control_Leave(object sender, EventArgs e)
	{
		Control control = sender as Control;
		try
		{
			ValidationEntry entry = validationEntries.Single((ValidationEntry x) => x.control == control);
			if (entry.validator() == 0)
			{
				ClearError(control);
			}
			else
			{
				HideToolTip(control);
			}
			entry.errorShown = false;
		}
		catch (Exception ex)
		{
			ShowError(control, ex.Source, ex.Message);
		}
	}

	private void HideToolTip(Control control)
	{
		toolTip.Hide(control);
	}

	/// <summary>
	/// Exceptions are swallowed here, so clearing an unregistered control silently does nothing
	/// after hiding its tooltip and error icon.
	/// </summary>
	private void ClearError(Control control)
	{
		try
		{
			toolTip.Hide(control);
			errorProvider.SetError(control, string.Empty);
			ValidationEntry entry = validationEntries.Single((ValidationEntry x) => x.control == control);
			entry.errorShown = false;
		}
		catch
		{
		}
	}

	/// <summary>
	/// The error text is set before the lookup, so the icon appears even for unregistered controls.
	/// The tooltip shows 22 pixels below the control's top-left corner for 8000 ms.
	/// </summary>
	private void ShowError(Control control, string title, string message)
	{
		errorProvider.SetError(control, message);
		try
		{
			ValidationEntry entry = validationEntries.Single((ValidationEntry x) => x.control == control);
			if (!entry.errorShown)
			{
				toolTip.ToolTipTitle = title;
				toolTip.Show(message, control, 0, 22, 8000);
			}
			entry.errorShown = false;
		}
		catch
		{
		}
	}

	protected override void Dispose(bool disposing)
	{
		if (disposing && components != null)
		{
			components.Dispose();
		}
		base.Dispose(disposing);
	}

	/// <summary>
	/// Text and layout are applied from the form's resource file, keyed by each control's resource
	/// name. The key box masks input, and the title box is read-only. Enter and Esc map to OK and
	/// Cancel through AcceptButton and CancelButton.
	/// </summary>
	private void InitializeComponent()
	{
		components = new System.ComponentModel.Container();
		ComponentResourceManager componentResourceManager = new ComponentResourceManager(typeof(ConfigurationForm));
		passwordLabel = new Label();
		passwordTextBox = new TextBox();
		addressLabel = new Label();
		addressTextBox = new TextBox();
		okButton = new Button();
		cancelButton = new Button();
		encryptionKeyLabel = new Label();
		titleLabel = new Label();
		titleTextBox = new TextBox();
		toolTip = new ToolTip(components);
		errorProvider = new ErrorProvider(components);
		encryptionKeyTextBox = new TextBox();
		accountCodeTextBox = new TextBox();
		accountCodeLabel = new Label();
		((ISupportInitialize)errorProvider).BeginInit();
		this.SuspendLayout();
		componentResourceManager.ApplyResources(passwordLabel, "label_4");
		passwordLabel.Name = "label_4";
		componentResourceManager.ApplyResources(passwordTextBox, "textBox_0");
		passwordTextBox.Name = "textBox_0";
		componentResourceManager.ApplyResources(addressLabel, "label_1");
		addressLabel.Name = "label_1";
		componentResourceManager.ApplyResources(addressTextBox, "textBox_1");
		addressTextBox.Name = "textBox_1";
		componentResourceManager.ApplyResources(okButton, "button_0");
		okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
		okButton.Name = "button_0";
		okButton.UseVisualStyleBackColor = true;
		okButton.Click += new System.EventHandler(OkButton_Click);
		componentResourceManager.ApplyResources(cancelButton, "button_1");
		cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
		cancelButton.Name = "button_1";
		cancelButton.UseVisualStyleBackColor = true;
		componentResourceManager.ApplyResources(encryptionKeyLabel, "label_0");
		encryptionKeyLabel.Name = "label_0";
		componentResourceManager.ApplyResources(titleLabel, "label_2");
		titleLabel.Name = "label_2";
		componentResourceManager.ApplyResources(titleTextBox, "textBox_2");
		titleTextBox.Name = "textBox_2";
		titleTextBox.ReadOnly = true;
		errorProvider.ContainerControl = this;
		componentResourceManager.ApplyResources(encryptionKeyTextBox, "textBox_3");
		encryptionKeyTextBox.Name = "textBox_3";
		encryptionKeyTextBox.UseSystemPasswordChar = true;
		componentResourceManager.ApplyResources(accountCodeTextBox, "textBox_4");
		accountCodeTextBox.Name = "textBox_4";
		componentResourceManager.ApplyResources(accountCodeLabel, "label_3");
		accountCodeLabel.Name = "label_3";
		AcceptButton = okButton;
		componentResourceManager.ApplyResources(this, "$this");
		AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
		CancelButton = cancelButton;
		Controls.Add(accountCodeTextBox);
		Controls.Add(accountCodeLabel);
		Controls.Add(encryptionKeyTextBox);
		Controls.Add(titleTextBox);
		Controls.Add(titleLabel);
		Controls.Add(encryptionKeyLabel);
		Controls.Add(cancelButton);
		Controls.Add(okButton);
		Controls.Add(addressTextBox);
		Controls.Add(addressLabel);
		Controls.Add(passwordTextBox);
		Controls.Add(passwordLabel);
		FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
		MaximizeBox = false;
		MinimizeBox = false;
		Name = "ConfigDialog";
		((ISupportInitialize)errorProvider).EndInit();
		this.ResumeLayout(false);
		this.PerformLayout();
	}
}
