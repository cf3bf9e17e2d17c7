/*
 * Runs a card-enrolment dialog: the user picks a reader device, card bytes arrive for that device,
 * and Save either updates a common user or checks that the card is not already held by someone
 * else. Host messages come in through ReceiveParams, keyed by a code in the first argument, and
 * work that touches controls is handed to InvokeIfRequired through small capture objects. The Save
 * button and the device list both feed OnOperationClick, which answers the host by raising the
 * request's Action with code 3, 5 or 6. StartOperation sets the context and request that the later
 * calls read, so it runs before them.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.IO;
using System.Text;
using System.Windows.Forms;
using ZENBEZA.Config;
using ZENBEZA.Utilities;
using UdPluginApi.Events;
using UdPluginApi.Framework;
using UdPluginApi.Utilities.CommonUsers;
using ZalvaRel.Extensions;
using ZalvaRel.IoC;

internal sealed partial class CardUserForm : Form, IUserEditView
{
	private readonly IZenbezaSettings settings;
	private IUdContext context;
	private FormActionRequest request;
	/// <summary>
	/// Bytes of the card last read for the selected device. They are cleared whenever the device
	/// selection changes.
	/// </summary>
	private byte[] cardData;
	/// <summary>
	/// Set by SetUser and compared with MinimumUserNumber to choose how Save stores the card.
	/// </summary>
	private int currentUserNumber;
	private IContainer components;
	private Label userLabel;
	private TextBox userTextBox;
	private Label deviceLabel;
	private ComboBox deviceComboBox;
	private Label cardLabel;
	private TextBox cardTextBox;
	private Button saveButton;
	private Button cancelButton;
	private PictureBox pictureBox;

	internal CardUserForm(IZenbezaSettings settings)
	{
		this.settings = settings;
		InitializeComponent();
		pictureBox.Visible = false;
		// Both controls share one handler, which tells them apart by comparing the sender.
		saveButton.Click += ((IUserEditView)this).OnOperationClick;
		deviceComboBox.SelectionChangeCommitted += ((IUserEditView)this).OnOperationClick;
	}

	FormActionRequest IUserEditView.GetOperation() => request;

	void IUserEditView.SetOperation(FormActionRequest operation) => request = operation;

	/// <summary>
	/// The first element picks the message and the rest are its payload. For example, {3, device,
	/// number, bytes} goes to SetCardData, and {1, user, name} goes to SetUser.
	/// </summary>
	void IUserEditView.ReceiveParams(object[] arguments)
	{
		switch ((int)arguments[0])
		{
			case 2:
				ApplyArguments(arguments);
				return;
			case 3:
				SetCardData((int)arguments[1], (int)arguments[2], (byte[])arguments[3]);
				return;
			case 1:
				SetUser((int)arguments[1], (string)arguments[2]);
				return;
			case 4:
				int userNumber = (int)arguments[1];
				var data = (byte[])arguments[2];
				// The card number is written to the database before it is shown to the user.
				StoreCardNumber(userNumber, data);
				CheckCard(userNumber, data);
				return;
			case 5:
				ShowText((string)arguments[1]);
				return;
			default:
				throw new NotImplementedException();
		}
	}

	void IUserEditView.ResetForm()
	{
		userTextBox.Text = null;
		deviceComboBox.Items.Clear();
		cardTextBox.Text = null;
		saveButton.Enabled = false;
		cancelButton.Enabled = true;
		pictureBox.Visible = true;
	}

	void IUserEditView.CloseView() => this.InvokeIfRequired(Close);

	/// <summary>
	/// Card enables input without the picture, Pin enables input with the picture, and Failed
	/// disables input. Any other value throws.
	/// </summary>
	void IUserEditView.SetOperationKind(int kind)
	{
		switch ((LearnStatus)kind)
		{
			case LearnStatus.Card:
				ApplyLearnStatus(false, true);
				return;
			case LearnStatus.Pin:
				ApplyLearnStatus(true, true);
				return;
			case LearnStatus.Failed:
				ApplyLearnStatus(false, false);
				return;
			default:
				throw new NotImplementedException();
		}
	}

	void IUserEditView.OnIdle()
	{
	}

	void IUserEditView.ReceiveIntArrays(int value, object[] arguments, byte[] data)
	{
	}

	void IUserEditView.ReceiveIntObject(int value, object argument)
	{
	}

	void IUserEditView.ReceiveShort(short value)
	{
	}

	void IUserEditView.RequestReset() => ((IUserEditView)this).ResetForm();

	void IUserEditView.OnOperationClick(object sender, EventArgs e)
	{
		EventHandler<EventUdDevicePerformOperationParameters> action = request.Action;
		if (action == null) return;

		if (sender == saveButton)
		{
			// With no context, or with no users settings registered, usersSettings stays null.
			IUdCommonUsersSettings usersSettings = context != null && context.TryResolve(out IUdCommonUsersSettings resolved) ? resolved : null;
			// If usersSettings is null the lifted comparison is false, so the uniqueness check
			// runs. With a minimum of 1000, user 1005 takes the common-user update and user 12
			// takes the uniqueness check.
			bool saved = currentUserNumber >= usersSettings?.MinimumUserNumber ? UpdateCommonUser() : IsCardUnique();
			// Code 3 sends the card bytes back to the host. When saving fails, the current device
			// selection is sent again instead.
			if (saved) action(this, new EventUdDevicePerformOperationParameters(request.DeviceIdentifier, request.DeviceType, request.CommandIdentifier, null, 3, cardData));
			else SendSelection(action);

			return;
		}

		if (sender == deviceComboBox)
		{
			// The card read from the previous device is dropped, so it can't be saved against the
			// new one.
			cardData = null;
			cardTextBox.Text = null;
			SendSelection(action);
			return;
		}

		throw new NotImplementedException();
	}

	private void SendSelection(EventHandler<EventUdDevicePerformOperationParameters> action)
	{
		var selected = (DeviceEntry)deviceComboBox.SelectedItem;
		if (selected != null)
		{
			// The choice is saved for this device identifier before the host is told. The host
			// then gets code 6 with the device and number, or code 5 when nothing is selected.
			new DeviceSettingsStore(context.Resolve<IUdEnvironmentInfo>(), request.DeviceIdentifier).Save(selected.GetDevice(), selected.GetNumber());
			action(this, new EventUdDevicePerformOperationParameters(request.DeviceIdentifier, request.DeviceType, request.CommandIdentifier, null, 6, (int)selected.GetDevice(), selected.GetNumber()));
			return;
		}

		action(this, new EventUdDevicePerformOperationParameters(request.DeviceIdentifier, request.DeviceType, request.CommandIdentifier, null, 5));
	}

	void IUserEditView.ReceiveObject(object argument)
	{
	}

	void IUserEditView.ResetFormIndex(int index)
	{
		// The picture shows only for Card and Both. Any other value throws.
		switch ((PreviewState)index)
		{
			case PreviewState.None:
			case PreviewState.Pin:
				pictureBox.Visible = false;
				return;
			case PreviewState.Card:
			case PreviewState.Both:
				pictureBox.Visible = true;
				return;
			default:
				throw new NotImplementedException();
		}
	}

	void IUserEditView.StartOperation(IUdContext operationContext, int serial, int deviceType, EventHandler<EventUdDevicePerformOperationParameters> action)
	{
		context = operationContext;
		((IUserEditView)this).SetOperation(new FormActionRequest(UiExtensions.GetDeviceIdentifier(operationContext), serial, deviceType, action));
	}

	bool IUserEditView.ConfirmWithOwner(IWin32Window owner)
	{
		bool result = false;
		// The result is captured inside the lambda because the dialog may be shown on the UI
		// thread. Only DialogResult.OK gives true.
		this.InvokeIfRequired(() => result = ShowDialog(owner) == DialogResult.OK);
		return result;
	}

	private void ApplyLearnStatus(bool showPicture, bool enableInput)
	{
		var capture = new StateCapture { Owner = this, ShowPicture = showPicture, EnableInput = enableInput };
		this.InvokeIfRequired(capture.Apply);
	}

	private void ApplyArguments(object[] arguments)
	{
		var capture = new MessageCapture { Arguments = arguments, Owner = this };
		this.InvokeIfRequired(capture.Apply);
	}

	private void SetCardData(int device, int number, byte[] data)
	{
		var selected = (DeviceEntry)deviceComboBox.SelectedItem;
		// Data for a device or number other than the current selection is ignored, so a late read
		// from an earlier choice has no effect.
		if (selected == null || (int)selected.GetDevice() != device || selected.GetNumber() != number) return;

		cardData = data;
		// Display uses the configured presentation format, while storage and lookups use format 0.
		cardTextBox.Text = data != null ? CardDataConverter.ToString(settings.CardPresentationFormat, data) : null;
	}

	private void SetUser(int userNumber, string name)
	{
		currentUserNumber = userNumber;
		userTextBox.Text = string.Format(LocalizedStrings.GetResourceText096(), userNumber, name);
	}

	private void CheckCard(int deviceNumber, byte[] data)
	{
		var capture = new DataCapture { DeviceNumber = deviceNumber, Owner = this, Data = data };
		this.InvokeIfRequired(capture.Apply);
	}

	private void ShowText(string text)
	{
		var capture = new TextCapture { Owner = this, Text = text };
		this.InvokeIfRequired(capture.Apply);
	}

	/// <summary>
	/// Looks up which user holds this card number on this device. The result is true when there is
	/// no row or when the holder is the current user. Otherwise the holder's number is shown and
	/// false is returned.
	/// </summary>
	private bool IsCardUnique()
	{
		string number = CardDataConverter.ToString(0, cardData);
		int owner;
		using (IDbConnection connection = context.Resolve<IUdDbConnectionFactory>().CreateConnection())
		using (IDbCommand command = connection.CreateCommand())
		{
			command.CommandText = ResourceDecoder.GetString(1698605549);
			command.AddParameter(ResourceDecoder.GetString(1698605057), DbType.Int32).Value = UiExtensions.GetDeviceIdentifier(context);
			command.AddParameter(ResourceDecoder.GetString(1698605073), DbType.String).Value = number;
			using (IDataReader reader = command.ExecuteReader())
			{
				if (!reader.Read()) return true;

				owner = reader.GetInt32(0);
				if (currentUserNumber == owner) return true;
			}
		}

		ShowText(string.Format(CultureResources.GetString(ResourceDecoder.GetString(1698605152)), owner));
		return false;
	}

	/// <summary>
	/// Writes the card number as property 2002 of the common user. Any exception becomes a message
	/// on screen and a false result, so the caller sends the device selection again instead.
	/// </summary>
	private bool UpdateCommonUser()
	{
		string number = CardDataConverter.ToString(0, cardData);
		try
		{
			context.Resolve<ICommonUserUpdate>().SetProperty(UiExtensions.GetDeviceIdentifier(context), currentUserNumber, false, 2002, number);
			return true;
		}
		catch (Exception exception)
		{
			ShowText(exception.Message);
			return false;
		}
	}

	private void StoreCardNumber(int userNumber, byte[] data)
	{
		string number = CardDataConverter.ToString(0, data);
		// Users at or above the common-user minimum are skipped here; Save stores their card
		// through UpdateCommonUser.
		if (context.TryResolve(out IUdCommonUsersSettings usersSettings) && userNumber >= usersSettings.MinimumUserNumber) return;

		int device = UiExtensions.GetDeviceIdentifier(context);
		using (IDbConnection connection = context.Resolve<IUdDbConnectionFactory>().CreateConnection())
		using (IDbTransaction transaction = connection.BeginTransaction())
		using (IDbCommand command = connection.CreateCommand())
		{
			command.Transaction = transaction;
			command.CommandText = ResourceDecoder.GetString(1698605123);
			command.AddParameter(ResourceDecoder.GetString(1698605073), DbType.String).Value = number;
			command.AddParameter(ResourceDecoder.GetString(1698605057), DbType.String).Value = device;
			command.AddParameter(ResourceDecoder.GetString(1698605288), DbType.String).Value = userNumber;
			// The second command runs only when the first changed exactly one row. Both commands
			// share one transaction and are committed together.
			if (command.ExecuteNonQuery() == 1)
			{
				command.Parameters.Clear();
				command.CommandText = ResourceDecoder.GetString(1698605304);
				command.AddParameter(ResourceDecoder.GetString(1698605057), DbType.Int32).Value = device;
				command.AddParameter(ResourceDecoder.GetString(1698605921), DbType.Int32).Value = 16;
				command.AddParameter(ResourceDecoder.GetString(1698605288), DbType.Int32).Value = userNumber;
				command.ExecuteNonQuery();
			}

			transaction.Commit();
		}
	}

	protected override void Dispose(bool disposing)
	{
		if (disposing && components != null) components.Dispose();
		base.Dispose(disposing);
	}

	private void InitializeComponent()
	{
		ComponentResourceManager resources = new ComponentResourceManager(typeof(CardUserForm));
		userLabel = new Label();
		userTextBox = new TextBox();
		deviceLabel = new Label();
		deviceComboBox = new ComboBox();
		cardLabel = new Label();
		cardTextBox = new TextBox();
		saveButton = new Button();
		cancelButton = new Button();
		pictureBox = new PictureBox();
		((ISupportInitialize)pictureBox).BeginInit();
		SuspendLayout();
		resources.ApplyResources(userLabel, ResourceDecoder.GetString(1698608709));
		userLabel.Name = ResourceDecoder.GetString(1698608709);
		resources.ApplyResources(userTextBox, ResourceDecoder.GetString(1698605942));
		userTextBox.Name = ResourceDecoder.GetString(1698605942);
		userTextBox.ReadOnly = true;
		resources.ApplyResources(deviceLabel, ResourceDecoder.GetString(1698605888));
		deviceLabel.Name = ResourceDecoder.GetString(1698605888);
		resources.ApplyResources(deviceComboBox, ResourceDecoder.GetString(1698605914));
		deviceComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
		deviceComboBox.FormattingEnabled = true;
		deviceComboBox.Name = ResourceDecoder.GetString(1698605914);
		resources.ApplyResources(cardLabel, ResourceDecoder.GetString(1698606009));
		cardLabel.Name = ResourceDecoder.GetString(1698606009);
		resources.ApplyResources(cardTextBox, ResourceDecoder.GetString(1698605961));
		cardTextBox.Name = ResourceDecoder.GetString(1698605961);
		cardTextBox.ReadOnly = true;
		resources.ApplyResources(saveButton, ResourceDecoder.GetString(1698614628));
		saveButton.Name = ResourceDecoder.GetString(1698614628);
		saveButton.UseVisualStyleBackColor = true;
		resources.ApplyResources(cancelButton, ResourceDecoder.GetString(1698605979));
		cancelButton.DialogResult = DialogResult.Cancel;
		cancelButton.Name = ResourceDecoder.GetString(1698605979);
		cancelButton.UseVisualStyleBackColor = true;
		resources.ApplyResources(pictureBox, ResourceDecoder.GetString(1698606069));
		pictureBox.Name = ResourceDecoder.GetString(1698606069);
		pictureBox.TabStop = false;
		resources.ApplyResources(this, ResourceDecoder.GetString(1698622480));
		AutoScaleMode = AutoScaleMode.Font;
		Controls.Add(pictureBox);
		Controls.Add(cancelButton);
		Controls.Add(saveButton);
		Controls.Add(cardTextBox);
		Controls.Add(cardLabel);
		Controls.Add(deviceComboBox);
		Controls.Add(deviceLabel);
		Controls.Add(userTextBox);
		Controls.Add(userLabel);
		Name = ResourceDecoder.GetString(1698606018);
		((ISupportInitialize)pictureBox).EndInit();
		ResumeLayout(false);
		PerformLayout();
	}

	private sealed partial class StateCapture
	{
		/// <summary>
		/// Carries the arguments of ApplyLearnStatus across InvokeIfRequired.
		/// </summary>
		public CardUserForm Owner;
		public bool ShowPicture;
		public bool EnableInput;
	}

	private sealed partial class MessageCapture
	{
		/// <summary>
		/// Carries a full ReceiveParams argument array, code included, to the UI thread.
		/// </summary>
		public object[] Arguments;
		public CardUserForm Owner;
	}

	private sealed partial class DeviceSettingsStore
	{
		/// <summary>
		/// Per-device choices keyed by an integer. The constructor builds the file path under
		/// SettingsLocation and loads it at once.
		/// </summary>
		private readonly IDictionary<int, KeyValuePair<ZENBEZADevices, int>> entries;
		private readonly int deviceIdentifier;
		private readonly string filePath;

		internal DeviceSettingsStore(IUdEnvironmentInfo environment, int deviceIdentifier)
		{
			filePath = Path.Combine(environment.SettingsLocation, ResourceDecoder.GetString(1698606808));
			entries = new Dictionary<int, KeyValuePair<ZENBEZADevices, int>>();
			this.deviceIdentifier = deviceIdentifier;
			Load();
		}
	}

	private sealed partial class DeviceEntry
	{
		private readonly string description;
		private ZENBEZADevices device;
		private int number;

		internal DeviceEntry(ZENBEZADevices device, int number, string description)
		{
			SetDevice(device);
			SetNumber(number);
			this.description = description;
		}

		public override string ToString()
		{
			// The description, when it is not blank, is appended between a resource prefix and a
			// closing parenthesis.
			var text = new StringBuilder(FormatName(GetDevice(), GetNumber()));
			if (!string.IsNullOrWhiteSpace(description)) text.Append(ResourceDecoder.GetString(1698605482)).Append(description).Append(')');

			return text.ToString();
		}
	}

	private sealed partial class TextCapture
	{
		public CardUserForm Owner;
		public string Text;
	}

	private sealed partial class DataCapture
	{
		/// <summary>
		/// Carries CheckCard's user number and card bytes to the UI thread.
		/// </summary>
		public int DeviceNumber;
		public CardUserForm Owner;
		public byte[] Data;
	}
}
