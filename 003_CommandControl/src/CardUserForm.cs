/*
 * Dialog that links a card to a user for the local access controller. The host pushes updates
 * through UpdateDeviceFlags and the view-state calls. The OK button and the controller drop-down
 * both reach the host's action handler through RunAction. Card bytes are accepted only for the
 * selected controller and kept in _cardData. On OK they are either written through the common-user
 * update service or checked against the database for a duplicate, depending on the user number.
 * UpdateViewSetting must run before any user action, because RunAction and the database helpers
 * read _parameters and _udContext.
 */
using System;
using System.ComponentModel;
using System.Data;
using ZalvaRel.Extensions;
using System.Windows.Forms;
using System.Collections.Generic;
using UdPluginApi.Events;
using BraleNix.Config;
using UdPluginApi.Framework;
using BraleNix.Utilities;
using UdPluginApi.Utilities.CommonUsers;
using ZalvaRel.IoC;

sealed internal partial class CardUserForm : Form, ColumnSettings
{
    /// <summary>
    /// Service context given by UpdateViewSetting; it resolves the database connection factory, the
    /// common-user settings and the common-user update service.
    /// </summary>
    private UdPluginApi.Framework.IUdContext _udContext;
    private DeviceOperation _parameters;
    /// <summary>
    /// Card bytes last accepted for the currently selected controller; cleared whenever another
    /// controller is chosen, and the value OK submits.
    /// </summary>
    private byte[] _cardData;
    /// <summary>
    /// Set by SetUser; on OK it decides whether the card goes through the common-user service or
    /// the duplicate check, and it is the user that the duplicate check compares against.
    /// </summary>
    private int _userNumber;
    private System.ComponentModel.IContainer components = null;
    private System.Windows.Forms.Label InstructionLabel;
    private System.Windows.Forms.TextBox UserNumberTextBox;
    private System.Windows.Forms.Label CardDataLabel;
    private System.Windows.Forms.ComboBox AccessControllerComboBox;
    private System.Windows.Forms.Label NotificationLabel;
    private System.Windows.Forms.TextBox CardDataTextBox;
    private System.Windows.Forms.Button OkButton;
    private System.Windows.Forms.Button CancelButton;
    private System.Windows.Forms.PictureBox WaitingPictureBox;
    #region Initialization
    internal CardUserForm()
    {
        InitializeComponent();

        // Hidden until ResetView or a state update shows it.
        WaitingPictureBox.Visible = false;

        // Both controls share one handler; RunAction tells them apart by sender and throws for any
        // other source.
        OkButton.Click += ((ColumnSettings)this).RunAction;
        AccessControllerComboBox.SelectionChangeCommitted += ((ColumnSettings)this).RunAction;
    }
    #endregion        
    #region Display        
    // The view interface's Data (ColumnSettings), over the two methods below.
    DeviceOperation ColumnSettings.Data { get { return GetParameters(); } set { SetParameters(value); } }

    private DeviceOperation GetParameters()
    {
        return _parameters;
    }
    private void SetParameters(DeviceOperation parameters)
    {
        _parameters = parameters;
    }
    /// <summary>
    /// Dispatches host updates by the code in data[0], with arguments from data[1] on. Code 1 sets
    /// the user, 2 forwards the whole array, 3 shows card data for a controller address and port, 4
    /// stores and shows a user's card, and 5 shows a message; any other code throws
    /// NotImplementedException.
    /// </summary>
    void ColumnSettings.UpdateDeviceFlags(object[] data)
    {
        switch ((int)data[0])
        {
            case 2:
                ForwardData(data);
                break;
            case 3:
                this.InvokeIfRequired(() => UpdateCardData((int)data[1], (int)data[2], (byte[])data[3]));
                break;
            case 1:
                SetUser((int)data[1], (string)data[2]);
                break;
            case 4:
                int userNumber = (int)data[1];
                byte[] cardData = (byte[])data[2];
                // Stored before it is shown; SaveCardData returns without writing when common-user
                // settings resolve and the number is at or above their minimum.
                SaveCardData(userNumber, cardData);
                SetUserCardData(userNumber, cardData);
                break;
            case 5:
                ShowMessage((string)data[1]);
                break;
            default:
                throw new System.NotImplementedException();
        }
    }
    /// <summary>
    /// Prepares a new session: the controller list and fields are emptied, and the waiting picture
    /// is shown. OK stays disabled until UpdateObjectIdentifier reports Connected.
    /// </summary>
    void ColumnSettings.ResetView()
    {
        UserNumberTextBox.Text = null;
        AccessControllerComboBox.Items.Clear();
        CardDataTextBox.Text = null;
        
        OkButton.Enabled = false;
        CancelButton.Enabled = true;

        WaitingPictureBox.Visible = true;
    }
    void ColumnSettings.CloseView()
    {
        this.InvokeIfRequired(() => Close());
    }
    /// <summary>
    /// Connected enables the drop-down and OK and hides the waiting picture; Disconnected and
    /// Undefined disable both and show it; other values throw.
    /// </summary>
    void ColumnSettings.UpdateObjectIdentifier(int state)
    {
        switch ((ViewMode)state)
        {
            case ViewMode.Disconnected:
                SetState(false, false);
                break;
            case ViewMode.Connected:
                SetState(true, true);
                break;
            case ViewMode.Undefined:
                SetState(false, false);
                break;
            default: throw new System.NotImplementedException();
        }
    }
    void ColumnSettings.UpdatePermissionAccess()
    {
        // Do nothing
    }
    void ColumnSettings.UpdateCmdResult(int address, object[] users, byte[] flags)
    {
        // Do nothing
    }
    void ColumnSettings.UpdateFailureData(int userNumber, object cardData)
    {
        // Do nothing
    }
    void ColumnSettings.UpdateLanguageIdentifier(short accessControllerAddress)
    {
        // Do nothing
    }
    void ColumnSettings.RefreshView()
    {
        ((ColumnSettings)this).ResetView();
    }
    void ColumnSettings.RunAction(object sender, System.EventArgs e)
    {
        // Without a handler there is nobody to notify, so clicks and selections are ignored.
        EventHandler<EventUdDevicePerformOperationParameters> eventu = _parameters.Action;
        if (eventu == null)
            return;

        if (ReferenceEquals(sender, OkButton))
        {
            // Null when there is no context or no common-user settings can be resolved.
            IUdCommonUsersSettings commonUsers = _udContext != null && _udContext.TryResolve(out IUdCommonUsersSettings t) ? t : null;
            // With null settings the lifted comparison is false, so SaveCardData runs. For
            // example, with a minimum of 1000, user 1005 writes the card via SetCardData, while
            // user 12 only gets the duplicate check. On success the card bytes go out with code 3.
            // On failure OnActionExecute raises code 5 or 6 for the current selection instead.
            if (_userNumber >= commonUsers?.MinimumUserNumber ? SetCardData() : SaveCardData())
                eventu(this, new EventUdDevicePerformOperationParameters(_parameters.DeviceIdentifier, _parameters.DeviceType, _parameters.CommandIdentifier, null, 3, new object[] { _cardData }));
            else
                OnActionExecute(eventu);
        }
        else if(ReferenceEquals(sender, AccessControllerComboBox))
        {
            // Bytes read from the previous controller no longer apply, so they are dropped before
            // the request for the new one.
            _cardData = null;
            CardDataTextBox.Text = null;

            OnActionExecute(eventu);
        }
        else
            throw new System.NotImplementedException();
    }
    /// <summary>
    /// Raises code 5 when no controller is selected. Otherwise it records the selected address and
    /// port in a DeviceMap for this device and raises code 6 carrying them.
    /// </summary>
    private void OnActionExecute(EventHandler<EventUdDevicePerformOperationParameters> action)
    {
        DeviceEntry item = (DeviceEntry)AccessControllerComboBox.SelectedItem;
        if (item == null)
            action(this, new EventUdDevicePerformOperationParameters(_parameters.DeviceIdentifier, _parameters.DeviceType, _parameters.CommandIdentifier, null, 5));
        else
        {
            new DeviceMap(ZalvaRel.IoC.ServiceProviderExtensions.Resolve<IUdEnvironmentInfo>(_udContext), ControlExtensions2.GetDeviceIdentifier(_udContext)).Update(item.Address, item.Port);

            action(this, new EventUdDevicePerformOperationParameters(_parameters.DeviceIdentifier, _parameters.DeviceType, _parameters.CommandIdentifier, null, 6, (int)item.Address, item.Port));
        }
    }
    void ColumnSettings.SetControlValue(object data)
    {
        // Do nothing
    }
    /// <summary>
    /// View and Show display the waiting picture, Hide and Close hide it; other values throw.
    /// </summary>
    void ColumnSettings.UpdateStationIdentifier(int action)
    {
        switch ((ViewVisibility)action)
        {
            case ViewVisibility.Hide:
            case ViewVisibility.Close:
                WaitingPictureBox.Visible = false;                    
                break;
            case ViewVisibility.View:
            case ViewVisibility.Show:
                WaitingPictureBox.Visible = true;
                break;
            default: 
                throw new System.NotImplementedException();
        }
    }
    /// <summary>
    /// Must be called before user actions. It stores the context and builds the operation from the
    /// context's device identifier, the given device and command ids, and the handler.
    /// </summary>
    void ColumnSettings.UpdateViewSetting(UdPluginApi.Framework.IUdContext udContext, int deviceId, int commandId, EventHandler<EventUdDevicePerformOperationParameters> action)
    {
        _udContext = udContext;
        SetParameters(new DeviceOperation(ControlExtensions2.GetDeviceIdentifier(udContext), deviceId, commandId, action));
    }
    /// <summary>
    /// Asks on the UI thread; removal is confirmed only when the message box returns 1.
    /// </summary>
    bool ColumnSettings.CanRemove(IWin32Window owner)
    {
        bool isDeleteConfirmed = false;
        this.InvokeIfRequired(() => isDeleteConfirmed = ATSMessageBox.Show(owner, 3) == 1);
        return isDeleteConfirmed;
    }
    /// <summary>
    /// Runs on the UI thread; enable governs the drop-down and OK, and the waiting picture shows
    /// while not connected.
    /// </summary>
    private void SetState(bool enable, bool connected)
    {
        Action action = new Action(
                delegate
                {
                    AccessControllerComboBox.Enabled = enable;
                    OkButton.Enabled = enable;

                    WaitingPictureBox.Visible = !connected;
                });

        this.InvokeIfRequired(action);
    }
    private void ForwardData(object[] data)
    {
        Action action = new Action(delegate { SetData(data); });
        this.InvokeIfRequired(action);
    }
    /// <summary>
    /// Ignored when nothing is selected or when the address and port differ from the selection, so
    /// data from another controller cannot replace the shown card. A null card clears both
    /// _cardData and the text.
    /// </summary>
    private void UpdateCardData(int accessControllerAddress, int accessControllerPort, byte[] cardData)
    {
        DeviceEntry item = (DeviceEntry)AccessControllerComboBox.SelectedItem;
        if (item != null)
        {
            if (accessControllerAddress == (int)item.Address && accessControllerPort == item.Port)
            {
                _cardData = cardData;
                CardDataTextBox.Text = cardData == null ? null : BraleNix.Utilities.CardDataConverter.ToString(BraleNix.Utilities.CardDataConverter.PresentationFormat, cardData);
            }
        }
    }
    /// <summary>
    /// The configured format receives the number as argument 0 and the name as argument 1.
    /// </summary>
    private void SetUser(int userNumber, string userName)
    {
        _userNumber = userNumber;
        UserNumberTextBox.Text = String.Format(ConfigValues.GetUserNumberFormat(), userNumber, userName);
    }
    private void SetUserCardData(int userNumber, byte[] cardData)
    {
        Action action = new Action(delegate { ApplyCardData(userNumber, cardData); });
        this.InvokeIfRequired(action);
    }
    private void ShowMessage(string notification)
    {
        Action action = new Action(delegate { NotificationLabel.Text = notification; });
        this.InvokeIfRequired(action);
    }

    #endregion
    /// <summary>
    /// Duplicate check: looks up which user on this device already holds the same card text.
    /// Returns true when no user does or when it is the current user. Otherwise it shows a message
    /// with the other user's number and returns false. Only the first matching row is read.
    /// </summary>
    private bool SaveCardData()
    {
        IDbCommand command;
        IDataReader reader;
        IDbConnection connection;
        int existingNumber;
        string cardDataString = CardDataConverter.ToString(0, _cardData);
        connection = _udContext.Resolve<IUdDbConnectionFactory>().CreateConnection();
        try
        {
            command = connection.CreateCommand();
            try
            {
                command.CommandText = "SELECT USER_ID FROM `TC$ACCESS_CONTROLLERS_USERS` WHERE (`ACCESS_CONTROLLER_ID` = @ACCESS_CONTROLLER_ID) AND (`CARD_DATA` = @CARD_DATA)";

                command.AddParameter("@ACCESS_CONTROLLER_ID", DbType.Int32).Value = ControlExtensions2.GetDeviceIdentifier(_udContext);

                command.AddParameter("@CARD_DATA", DbType.String).Value = cardDataString;
                reader = command.ExecuteReader();
                try
                {
                    if (!reader.Read())
                        return true;
                    else
                    {
                        existingNumber = reader.GetInt32(0);
                        if (_userNumber == existingNumber)
                            return true;
                    }
                }
                finally { reader.Dispose(); }
            }
            finally { command.Dispose(); }
        }
        finally { connection.Dispose(); }

        // Reached only when another user holds the card, so existingNumber is assigned on this
        // path.
        ShowMessage(string.Format(BraleNix.Config.CultureResources.GetString("ID_THIS_CARD_ALREADY_SAVED"), existingNumber));
        return false;
    }
    /// <summary>
    /// Writes the card text as property 2002 of the current user through the common-user update
    /// service; any exception is shown as a message and yields false.
    /// </summary>
    private bool SetCardData()
    {
        string cardDataString = CardDataConverter.ToString(0, _cardData);
        try
        {
            ZalvaRel.IoC.ServiceProviderExtensions.Resolve<ICommonUserUpdate>(_udContext).SetProperty(
                ControlExtensions2.GetDeviceIdentifier(_udContext), _userNumber, false, 2002, cardDataString);
            return true;
        }
        catch (Exception ex)
        {
            ShowMessage(ex.Message);
            return false;
        }
    }
    /// <summary>
    /// Stores a card for a user inside one transaction. Nothing is written when common-user
    /// settings resolve and the number is at or above their minimum. The card column is updated
    /// first. A user-information row of type 16 is inserted only when exactly one row changed, so
    /// an unknown user adds nothing. The transaction commits either way.
    /// </summary>
    private void SaveCardData(int userNumber, byte[] cardData)
    {
        string cardDataString = CardDataConverter.ToString(0, cardData);
        if (_udContext.TryResolve(out IUdCommonUsersSettings commonUsers) && userNumber >= commonUsers.MinimumUserNumber)
            return;

        int localManagementDeviceId = ControlExtensions2.GetDeviceIdentifier(_udContext);
        using (IDbConnection connection = _udContext.Resolve<IUdDbConnectionFactory>().CreateConnection())
        {
            using (IDbTransaction transaction = connection.BeginTransaction())
            {
                using (IDbCommand command = connection.CreateCommand())
                {
                    command.Transaction = transaction;
                    command.CommandText = "UPDATE `TC$ACCESS_CONTROLLERS_USERS` SET `CARD_DATA` = @CARD_DATA WHERE (`ACCESS_CONTROLLER_ID` = @ACCESS_CONTROLLER_ID) AND (`USER_ID` = @USER_ID)";

                    command.AddParameter("@CARD_DATA", DbType.String).Value = cardDataString;

                    command.AddParameter("@ACCESS_CONTROLLER_ID", DbType.String).Value = localManagementDeviceId;

                    command.AddParameter("@USER_ID", DbType.String).Value = userNumber;
                    if (command.ExecuteNonQuery() == 1)
                    {
                        // Clears the update's parameters so the insert binds only its own three.
                        command.Parameters.Clear();
                        command.CommandText = "INSERT INTO `TC$USERS_INFORMATION` (`ACCESS_CONTROLLER_ID`, `USER_INFORMATION_TYPE`, `USER_ID`) VALUES (@ACCESS_CONTROLLER_ID, @USER_INFORMATION_TYPE, @USER_ID)";

                        command.AddParameter("@ACCESS_CONTROLLER_ID", DbType.Int32).Value = localManagementDeviceId;

                        command.AddParameter("@USER_INFORMATION_TYPE", DbType.Int32).Value = 16;

                        command.AddParameter("@USER_ID", DbType.Int32).Value = userNumber;

                        command.ExecuteNonQuery();
                    }
                    transaction.Commit();
                }
            }
        }
    }
    protected override void Dispose(bool disposing)
    {
        if (disposing && (components != null))
            components.Dispose();
        base.Dispose(disposing);
    }
    /// <summary>
    /// Creates the controls and applies localized text and layout from resources; both text boxes
    /// are read-only, so only code fills them.
    /// </summary>
    private void InitializeComponent()
    {
        System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CardUserForm));
        this.InstructionLabel = new System.Windows.Forms.Label();
        this.UserNumberTextBox = new System.Windows.Forms.TextBox();
        this.CardDataLabel = new System.Windows.Forms.Label();
        this.AccessControllerComboBox = new System.Windows.Forms.ComboBox();
        this.NotificationLabel = new System.Windows.Forms.Label();
        this.CardDataTextBox = new System.Windows.Forms.TextBox();
        this.OkButton = new System.Windows.Forms.Button();
        this.CancelButton = new System.Windows.Forms.Button();
        this.WaitingPictureBox = new System.Windows.Forms.PictureBox();
        ((System.ComponentModel.ISupportInitialize)(this.WaitingPictureBox)).BeginInit();
        this.SuspendLayout();
        // 
        // InstructionLabel
        // 
        resources.ApplyResources(this.InstructionLabel, "InstructionLabel");
        this.InstructionLabel.Name = "InstructionLabel";
        // 
        // UserNumberTextBox
        // 
        resources.ApplyResources(this.UserNumberTextBox, "UserNumberTextBox");
        this.UserNumberTextBox.Name = "UserNumberTextBox";
        this.UserNumberTextBox.ReadOnly = true;
        // 
        // CardDataLabel
        // 
        resources.ApplyResources(this.CardDataLabel, "CardDataLabel");
        this.CardDataLabel.Name = "CardDataLabel";
        // 
        // AccessControllerComboBox
        // 
        resources.ApplyResources(this.AccessControllerComboBox, "AccessControllerComboBox");
        this.AccessControllerComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
        this.AccessControllerComboBox.FormattingEnabled = true;
        this.AccessControllerComboBox.Name = "AccessControllerComboBox";
        // 
        // NotificationLabel
        // 
        resources.ApplyResources(this.NotificationLabel, "NotificationLabel");
        this.NotificationLabel.Name = "NotificationLabel";
        // 
        // CardDataTextBox
        // 
        resources.ApplyResources(this.CardDataTextBox, "CardDataTextBox");
        this.CardDataTextBox.Name = "CardDataTextBox";
        this.CardDataTextBox.ReadOnly = true;
        // 
        // OkButton
        // 
        resources.ApplyResources(this.OkButton, "OkButton");
        this.OkButton.Name = "OkButton";
        this.OkButton.UseVisualStyleBackColor = true;
        // 
        // CancelButton
        // 
        resources.ApplyResources(this.CancelButton, "CancelButton");
        this.CancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
        this.CancelButton.Name = "CancelButton";
        this.CancelButton.UseVisualStyleBackColor = true;
        // 
        // WaitingPictureBox
        // 
        resources.ApplyResources(this.WaitingPictureBox, "WaitingPictureBox");
        this.WaitingPictureBox.Name = "WaitingPictureBox";
        this.WaitingPictureBox.TabStop = false;
        // 
        // CardUserForm
        // 
        resources.ApplyResources(this, "$this");
        this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        this.Controls.Add(this.WaitingPictureBox);
        this.Controls.Add(this.CancelButton);
        this.Controls.Add(this.OkButton);
        this.Controls.Add(this.CardDataTextBox);
        this.Controls.Add(this.NotificationLabel);
        this.Controls.Add(this.AccessControllerComboBox);
        this.Controls.Add(this.CardDataLabel);
        this.Controls.Add(this.UserNumberTextBox);
        this.Controls.Add(this.InstructionLabel);
        this.Name = "CommandPerformOperationForm";
        ((System.ComponentModel.ISupportInitialize)(this.WaitingPictureBox)).EndInit();
        this.ResumeLayout(false);
        this.PerformLayout();

    }        
    
    private sealed partial class DeviceEntry
    {
        private readonly string _description;

        private BraleNix.Utilities.ATSDevices _address;
        private int _port;

        /// <summary>
        /// One controller choice in the drop-down; the selection handlers read its Address and
        /// Port.
        /// </summary>
        internal DeviceEntry(BraleNix.Utilities.ATSDevices address, int port, string description)
        {
            this.Address = address;
            this.Port = port;

            _description = description;
        }

        /// <summary>
        /// Shows the formatted address and port, followed by the description in parentheses when it
        /// is not blank, for example the address text then " (Entrance)".
        /// </summary>
        public override string ToString()
        {
            System.Text.StringBuilder result = new System.Text.StringBuilder(FormatAddress(this.Address, this.Port));
            if (!string.IsNullOrWhiteSpace(_description))
                result.Append(" (").Append(_description).Append(')');
            return result.ToString();
        }
    }

    private sealed partial class DeviceMap
    {
        private readonly IUdEnvironmentInfo information;
        private readonly IDictionary<int, KeyValuePair<BraleNix.Utilities.ATSDevices, int>> dictionary = new Dictionary<int, KeyValuePair<BraleNix.Utilities.ATSDevices, int>>();
        private readonly int localManagementDeviceId;

        /// <summary>
        /// Load is called last, after both fields are set.
        /// </summary>
        internal DeviceMap(IUdEnvironmentInfo information, int localManagementDeviceId)
        {
            this.information = information;
            this.localManagementDeviceId = localManagementDeviceId;

            this.Load();
        }
    }
}
