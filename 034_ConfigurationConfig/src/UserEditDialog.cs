/*
 * Edits one User in a modal form. ShowUserDialog builds the form, and SetUser copies the user into
 * the controls and fills the group and customer boxes. When OK is pressed, ValidateInput runs, and
 * on success CollectUser writes the control values back into the same User instance the caller
 * passed in. The form shares that instance with the caller from the start: changing the group can
 * already clear the user's customer through UpdateCustomerComboBox, before OK is pressed. The
 * group combo drives the customer combo. Each group change decides whether a customer can be
 * chosen, must stay locked, or is removed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using ConfigurationConfig.Api;
using UdPluginApi.Data;
using ConfigurationConfig.Models;
using Group = ConfigurationConfig.Models.Group;
using System.Text.RegularExpressions;
using ConfigurationConfig.Categories;
using ConfigurationConfig.Customers;
using UdPluginApi.Framework;
using Properties = ConfigurationConfig.Properties;

/// <summary>
/// Represents the user configuration window in the management application.
/// Responsible for adding and editing user data.
/// </summary>
internal sealed class UserEditDialog : Form
{
    /// <summary>
    /// Group id that is treated like a group holding the all-panels permission: selecting it
    /// disables the customer box and clears the user's customer.
    /// </summary>
    private const int SuperUserGroupId = 1;

    private readonly IUdDbConnectionFactory _connectionFactory;
    private readonly IUserService           _userService;
    private readonly IGroupService          _groupService;
    /// <summary>
    /// The customer list last loaded by MethodForCustomer_Update. UpdateCustomerComboBox selects
    /// its entry from this list, so the selected object is one of the combo's items.
    /// </summary>
    private List<NameIdPair> _listOfAllCustomer;
    /// <summary>
    /// Loaded once in the constructor. UpdateCustomerComboBox checks it on every group change to
    /// see whether the chosen group holds the all-panels permission.
    /// </summary>
    private readonly IEnumerable<GroupPermission> _currentOperatorGroupPermissions;
    /// <summary>
    /// Set from the isLoggedInOnWebClient argument; when true, the group list is limited to groups
    /// with the all-panels permission and an existing customer stays locked.
    /// </summary>
    private bool _addingDuringConfigInstallation;

    /// <summary>
    /// The caller's User instance. It is edited in place by CollectUser and UpdateCustomerComboBox.
    /// </summary>
    private User _user;
    /// <summary>
    /// Zero means no category set is in use, so ValidateInput does not require a category.
    /// </summary>
    private readonly int _categorisationSetId;

    private UserEditDialog(IUdDbConnectionFactory connectionFactory, IUdEnvironmentInfo environment,
                           IUserService userService, IUserCustomerManager customerManager, IGroupService groupService,
                           IGroupPermissionStore groupPermissionStore, int categorisationSetId)
    {
        _connectionFactory = connectionFactory;
        _userService = userService;
        _groupService = groupService;
        _categorisationSetId = categorisationSetId;

        InitializeComponent();

        // The default expiry is one day after the environment's current time, with the validity
        // box ticked. SetUser overwrites both for a user that has a ValidUntil and unticks the box
        // for a user without one.
        var currentTime = environment.GetCurrentTime();
        ValidUntil = currentTime.AddDays(1);
        checkBoxHasValidityPeriod.Checked = true;
        
        // This runs after InitializeComponent, but it is needed before SetUser, because selecting
        // a group triggers UpdateCustomerComboBox, which reads these permissions.
        _currentOperatorGroupPermissions = groupPermissionStore.GetGroupPermissions();
    }

    /// <summary>
    /// Gets the selected customer
    /// </summary>
    private NameIdPair SelectedCustomer
    {
        get
        {
            // This is null when nothing is selected, and also when the item is not a NameIdPair.
            return comboBoxCustomer.SelectedItem as NameIdPair;
        }
    }

    /// <summary>
    /// Get the ValidUntil date based on the selected date and time from the DateTimePicker controls
    /// </summary>
    private DateTime ValidUntil
    {
        get
        {
            // Combines the date part of the date picker with the time of day from the time picker.
            // For example, a date picker showing day D and a time picker showing 14:30 gives D at
            // 14:30 local time, which is then converted to UTC.
            var date = dateTimePickerValidUntilDate.Value;
            date = date.Date;
            date = date.Add(dateTimePickerValidUntilTime.Value.TimeOfDay);
            return date.ToUniversalTime();
        }

        set
        {
            // Both pickers receive the full local value, but the getter reads only the date from
            // the first picker and only the time from the second.
            dateTimePickerValidUntilDate.Value = value.ToLocalTime();
            dateTimePickerValidUntilTime.Value = value.ToLocalTime();
        }
    }

    /// <summary>
    /// Gets the selected user group
    /// </summary>
    private Group SelectedUserGroup
    {
        get
        {
            // This is null when nothing is selected, and also when the item is not a Group.
            return comboBoxUserGroup.SelectedItem as Group;
        }
    }


    /// <summary>
    /// Opens an instance of the UserEditDialog as a Dialog with OK and Cancel buttons
    /// </summary>
    /// <param name="connectionFactory"></param>
    /// <param name="environment"></param>
    /// <param name="userService"></param>
    /// <param name="customerManager"></param>
    /// <param name="groupService"></param>
    /// <param name="groupPermissionStore"></param>
    /// <param name="user">An instance of a User to edit.</param>
    /// <param name="isLoggedInOnWebClient">True if the user was logged in by the Web Client</param>
    /// <param name="categorisationSetId"></param>
    /// <returns>True if the user cliced OK, false otherwise</returns>
    internal static bool ShowUserDialog(IUdDbConnectionFactory connectionFactory, IUdEnvironmentInfo environment, 
                                        IUserService userService, IUserCustomerManager customerManager,
                                        IGroupService groupService, IGroupPermissionStore groupPermissionStore, User user,
                                        bool isLoggedInOnWebClient, int categorisationSetId)
    {
        // CollectUser is called inside the using block so the controls are still alive. The caller
        // sees the edits through the shared User instance, which CollectUser modifies in place.
        using (UserEditDialog form = new UserEditDialog(connectionFactory, environment, userService, customerManager, groupService, groupPermissionStore, categorisationSetId))
        {
            form.SetUser(user, isLoggedInOnWebClient);
            if (form.ShowDialog() == DialogResult.OK)
            {
                user = form.CollectUser();
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Get the new changes as a User object
    /// </summary>
    /// <returns>A User object containing the information added or modified by the user</returns>
    internal User CollectUser()
    {
        _user.Name = textBoxUserName.Text;

        // An empty password box leaves the existing hash untouched. For existing users the boxes
        // are disabled, so their hash is kept.
        if (!string.IsNullOrEmpty(maskedTextBoxPassword.Text))
        {
            _user.Hash = PasswordHash.Hash(maskedTextBoxPassword.Text);
        }

        if (checkBoxHasValidityPeriod.Checked)
        {
            // ValidUntil already returns UTC; SpecifyKind also marks the stored value's Kind as
            // Utc.
            _user.ValidUntil = DateTime.SpecifyKind(ValidUntil, DateTimeKind.Utc);
        }
        else
        {
            _user.ValidUntil = null;
        }

        // The id of the user's current group-link record is kept so that it carries over to the
        // newly chosen group. It stays 0 when the user had no group.
        int originalUserGroupId = 0;

        if (_user.UserGroup != null)
        {
            originalUserGroupId = _user.UserGroup.Id;
        }

        // The group is replaced only when the GroupId differs. For example, if the user was in
        // group 3 with link id 12 and group 7 is chosen, the group 7 object gets Id 12 and Changed
        // = true. Choosing group 3 again changes nothing.
        if (SelectedUserGroup != null && (_user.UserGroup == null || SelectedUserGroup.GroupId != _user.UserGroup.GroupId))
        {
            _user.UserGroup = SelectedUserGroup;
            _user.UserGroup.Changed = true;
            _user.UserGroup.Id = originalUserGroupId;
        }

        // With the customer box cleared or disabled, Details keeps whatever UpdateCustomerComboBox
        // left there, which is null for all-panels groups.
        if (SelectedCustomer != null)
        {
            _user.Customer.Details = SelectedCustomer;
        }

        _user.Notes = textBoxNote.Text;
        _user.FirstName = textBoxFirstName.Text;
        _user.LastName = textBoxLastName.Text;
        _user.Department = textBoxDepartment.Text;
        _user.Email = textBoxEmail.Text;
        _user.Phone = textBoxPhone.Text;
        // Tag holds the category id stored by SetUser or by the category picker; Text only holds
        // its display name.
        _user.Category = (int)textBoxCategory.Tag;
        return _user;
    }

    private void OK_Click(object sender, EventArgs e)
    {
        // buttonOK has DialogResult.OK, which would close the form. Resetting it to None keeps the
        // dialog open so the operator can correct the input.
        if (!ValidateInput())
        {
            DialogResult = DialogResult.None;
        }
    }

    private void comboBoxUserGroup_SelectedIndexChanged(object sender, EventArgs e)
    {
        UpdateCustomerComboBox();
    }

    private void checkBoxHasValidityPeriod_CheckedChanged(object sender, EventArgs e)
    {
        dateTimePickerValidUntilDate.Enabled = checkBoxHasValidityPeriod.Checked;
        dateTimePickerValidUntilTime.Enabled = checkBoxHasValidityPeriod.Checked;
    }

    /// <summary>
    /// Confirm that the user input is valid
    /// </summary>
    /// <returns>True if the input was successfully validated</returns>
    private bool ValidateInput()
    {
        // Clears errors from an earlier attempt, so that the final sweep at the end sees only
        // errors set during this run.
        errorProviderUser.Clear();
        // The trimmed name is written back to the box, so the checks below and CollectUser both
        // use the trimmed value.
        textBoxUserName.Text = textBoxUserName.Text.Trim();

        // This check comes before the empty-name check and reports through a message box instead
        // of the error provider.
        if (System.Text.RegularExpressions.Regex.IsMatch(textBoxUserName.Text, @"<|>|;|'"))
        {
            MessageBox.Show(Properties.Resources.PreventMessage);
            return false;
        }

        if (string.IsNullOrEmpty(textBoxUserName.Text))
        {
            errorProviderUser.SetError(textBoxUserName, Properties.Resources.ErrorInvalidUserName);
            return false;
        }

        // The duplicate-name lookup runs only for new users (Id 0). Renaming an existing user is
        // not checked against other names.
        if (_user.Id == 0 && _userService.GetByName(textBoxUserName.Text) != null)
        {
            errorProviderUser.SetError(textBoxUserName, string.Format(Properties.Resources.ErrorUserAlreadyExists, textBoxUserName.Text));
            return false;
        }
        if (textBoxUserName.Text.Length < AuthorizationParameters.UsernameMinLength)
        {
            errorProviderUser.SetError(textBoxUserName, string.Format(Properties.Resources.ErrorInvalidUserNameLengthShort, AuthorizationParameters.UsernameMinLength));
            return false;
        }
        if (textBoxUserName.Text.Length > AuthorizationParameters.UsernameMaxLength)
        {
            errorProviderUser.SetError(textBoxUserName, string.Format(Properties.Resources.ErrorInvalidUserNameLengthLong, AuthorizationParameters.UsernameMaxLength));
            return false;
        }

        // Password rules apply to a new user, or whenever either box contains text. For an
        // existing user with both boxes empty, the whole block is skipped.
        if (_user.Id == 0 || !string.IsNullOrEmpty(maskedTextBoxPassword.Text) || !string.IsNullOrEmpty(maskedTextBoxPassword2.Text))
        {
            // Validate password
            if (string.IsNullOrEmpty(maskedTextBoxPassword.Text))
            {
                errorProviderUser.SetError(maskedTextBoxPassword, Properties.Resources.ErrorInvalidPassword);
                return false;
            }
            if (maskedTextBoxPassword.Text.Length < AuthorizationParameters.PasswordMinLength)
            {
                errorProviderUser.SetError(maskedTextBoxPassword, string.Format(Properties.Resources.ErrorInvalidPasswordLengthShort, AuthorizationParameters.PasswordMinLength));
                return false;
            }
            if (maskedTextBoxPassword.Text.Length > AuthorizationParameters.PasswordMaxLength)
            {
                errorProviderUser.SetError(maskedTextBoxPassword, string.Format(Properties.Resources.ErrorInvalidPasswordLengthLong, AuthorizationParameters.PasswordMaxLength));
                return false;
            }
            if (!PasswordHash.IsSafePassword(maskedTextBoxPassword.Text))
            {
                errorProviderUser.SetError(maskedTextBoxPassword, Properties.Resources.ErrorEnterCorrectPassword);
                return false;
            }
            // The comparison is exact and case-sensitive. For example, "Abc1" and "abc1" fail
            // here.
            if (!maskedTextBoxPassword.Text.Equals(maskedTextBoxPassword2.Text))
            {
                errorProviderUser.SetError(maskedTextBoxPassword2, Properties.Resources.ErrorReenterPassword);
                return false;
            }
        }
       
        if (comboBoxUserGroup.SelectedItem == null)
        {
            errorProviderUser.SetError(comboBoxUserGroup, Properties.Resources.ErrorUserGroupNotSelected);
            return false;
        }

        // Check if the selected user group matches what is in the database.
        if (_groupService.GetById(SelectedUserGroup.GroupId) == null)
        {
            // The group list is reloaded so that a group deleted elsewhere disappears. The
            // selection is rebuilt from the user's current group.
            errorProviderUser.SetError(comboBoxUserGroup, Properties.Resources.ErrorUserGroupNotExist);
            ComboBoxUserGroup_Update();
            return false;
        }

        // A disabled customer box means the group needs no customer, so an empty selection is
        // accepted then.
        if (comboBoxCustomer.SelectedItem == null && comboBoxCustomer.Enabled)
        {
            errorProviderUser.SetError(comboBoxCustomer, Properties.Resources.ErrorCustomerNotSelected);
            return false;
        }

        // Check if the selected customer matches what is in the database.
        if (comboBoxCustomer.Enabled && SelectedCustomer != null && CustomerData.GetCustomerData(_connectionFactory, SelectedCustomer.Id) == null)
        {
            // The customer list is reloaded so that a customer removed elsewhere disappears and
            // the operator must choose again.
            errorProviderUser.SetError(comboBoxCustomer, Properties.Resources.ErrorCustomerNotExist);
            MethodForCustomer_Update();
            return false;
        }

        if (_categorisationSetId != 0)
        {
            //if a categorisation set is used then one category must be selected
            if (string.IsNullOrEmpty(textBoxCategory.Text))
            {
                errorProviderUser.SetError(textBoxCategory, Properties.Resources.CategorisationMandatoryError);
                return false;
            }
        }

        // Final sweep over the form's direct child controls. GetError returns an empty string for
        // a control without an error, so any other value fails validation.
        foreach (Control control in errorProviderUser.ContainerControl.Controls.OfType<Control>().ToArray())
        {
            if (errorProviderUser.GetError(control) != string.Empty)
                return false;
        }

        return true;
    }

    /// <summary>
    /// Fill in the controls from a User object when openinging the form
    /// </summary>
    /// <param name="user"></param>
    /// <param name="isLoggedInOnWebClient">True if the user was logged in by the Web Client</param>
    private void SetUser(User user, bool isLoggedInOnWebClient)
    {
        // The mode flag must be set before ComboBoxUserGroup_Update, which uses it to choose which
        // groups to list.
        _user = user;
        _addingDuringConfigInstallation = isLoggedInOnWebClient;

        if (user != null)
        {
            textBoxUserName.Text = user.Name;

            // If the user is pemament (has no valid until date), unchek the valid until checkBox
            if (user.ValidUntil != null)
            {
                checkBoxHasValidityPeriod.Checked = true;
                ValidUntil = (DateTime)user.ValidUntil;
            }
            else
            {
                checkBoxHasValidityPeriod.Checked = false;
            }
            textBoxNote.Text = user.Notes;
            textBoxFirstName.Text = user.FirstName;
            textBoxLastName.Text = user.LastName;
            textBoxDepartment.Text = user.Department;
            textBoxEmail.Text = user.Email;
            textBoxPhone.Text = user.Phone;
            // Passwords can only be entered for new users; existing users keep their hash through
            // CollectUser.
            maskedTextBoxPassword.Enabled = (user.Id == 0);
            maskedTextBoxPassword2.Enabled = (user.Id == 0);
            // The order matters. Selecting the user's group here fires SelectedIndexChanged, which
            // runs UpdateCustomerComboBox. The following refill clears the customer selection, and
            // the last call restores it from the fresh list.
            ComboBoxUserGroup_Update();
            MethodForCustomer_Update();
            UpdateCustomerComboBox();
            // The box shows the category name, while the Tag keeps the id for CollectUser and the
            // picker.
            ICategoryTree service = new CategoryService(_connectionFactory, null);
            textBoxCategory.Text = service.LoadItem(user.Category);
            textBoxCategory.Tag = user.Category;
        }
    }

    private void MethodForCustomer_Update()
    {
        // The list is kept in a field so UpdateCustomerComboBox can pick the matching instance by
        // Id.
        _listOfAllCustomer = CustomerData.GetAllCustomers(_connectionFactory);
        // Clearing Items also clears the current selection. Any caller that needs a selected
        // customer must set it again afterwards.
        comboBoxCustomer.Items.Clear();
        comboBoxCustomer.Items.AddRange(_listOfAllCustomer.ToArray());
    }

    private void ComboBoxUserGroup_Update()
    {
        IEnumerable<Group> groups = null;

        if (_addingDuringConfigInstallation)
        {
            // Only groups that hold the all-panels permission are offered in this mode.
            groups = _groupService.GetByPermission(UdPermissionType.AdminAllPanels, 0);
        }
        else
        {
            groups = _groupService.Get(string.Empty);
        }

        // The items are cleared before refilling, so repeated calls from ValidateInput do not
        // duplicate groups.
        comboBoxUserGroup.Items.Clear();

        foreach (Group group in groups)
        {
            int index = comboBoxUserGroup.Items.Add(group);

            // The user's current group is re-selected by GroupId, which fires
            // SelectedIndexChanged. If that group is not in the list, for example in all-panels
            // mode, nothing is selected and ValidateInput will demand a choice.
            if (_user.UserGroup != null && group.GroupId == _user.UserGroup.GroupId)
            {
                comboBoxUserGroup.SelectedIndex = index;
            }
        }
    }

    #region Control Event Handlers
    private void maskedTextBoxPassword_KeyPress(object sender, KeyPressEventArgs e)
    {
        // Character 8 is backspace, which stays allowed so a full box can still be shortened.
        // Every other key is dropped once the length reaches the maximum. Both password boxes
        // share this handler through sender.
        if (e.KeyChar != 8 && (sender as MaskedTextBox).Text.Length >= AuthorizationParameters.PasswordMaxLength)
        {
            e.Handled = true;
        }
    }

    private void UpdateCustomerComboBox()
    {
        // Three outcomes follow. A group not tied to a customer empties, disables and clears the
        // customer. A user with a customer reloads and reselects it. Otherwise the box is enabled
        // for a free choice.
        if (comboBoxUserGroup.SelectedItem != null)
        {
            // Groups that hold the all-panels permission, and the super user group, are not tied to a
            // customer, so the box is emptied, disabled and the user's customer cleared.
            if (_currentOperatorGroupPermissions.Any(x => x.PermissionType == UdPermissionType.AdminAllPanels && x.GroupId == SelectedUserGroup.GroupId) ||
                SelectedUserGroup.GroupId == SuperUserGroupId)
            {
                comboBoxCustomer.Enabled = false;
                comboBoxCustomer.SelectedItem = null;
                // This clears the customer on the caller's User immediately, even if the dialog is
                // later cancelled.
                _user.Customer.Details = null;
            }
            else
            {
                // For example, a user with customer Id 5 gets the list reloaded and the entry with
                // Id 5 selected. If no entry has Id 5, the selection is null. SingleOrDefault
                // throws if two entries share the Id.
                if (_user.Customer.Details != null && _user.Customer.Details.Id > 0)
                {
                    MethodForCustomer_Update();
                    comboBoxCustomer.SelectedItem = _listOfAllCustomer.SingleOrDefault(x => x.Id == _user.Customer.Details.Id);
                    // The existing customer is locked for new users and in web client mode.
                    // Otherwise it stays as left, and it can be changed when the box is enabled.
                    if (_user.Id == 0 || _addingDuringConfigInstallation)
                    {
                        comboBoxCustomer.Enabled = false;
                    }
                }
                else
                {
                    comboBoxCustomer.Enabled = true;
                }
            }
        }
        else
        {
            // Without a group there is no basis for a customer, so the box stays disabled.
            comboBoxCustomer.Enabled = false;
        }
    }

    private void buttonSelectCategory_Click(object sender, EventArgs e)
    {
        using (ISelectCategory<int, string> selector = CategoryService.GetSelector(_connectionFactory, _categorisationSetId))
        {
            try
            {
                // Starts the picker at the stored category. If the selector rejects that id with
                // an ArgumentException, it starts at the categorisation set id instead.
                selector.SelectedId = (int)textBoxCategory.Tag;
            }
            catch (ArgumentException)
            {
                selector.SelectedId = _categorisationSetId;
            }

            // Text and Tag are updated together and only on OK, so they always describe the same
            // category.
            if (selector.Show(this) == DialogResult.OK)
            {
                textBoxCategory.Text = selector.SelectedValue;
                textBoxCategory.Tag = selector.SelectedId;
            }
        }
    }
    #endregion

    protected override void Dispose(bool disposing)
    {
        // components holds the error provider, tooltip and context menu created in
        // InitializeComponent.
        if (disposing && components != null)
        {
            components.Dispose();
        }
        base.Dispose(disposing);
    }

    /// <summary>
    /// Builds the layout from resources and wires the handlers. OK and Cancel carry dialog results
    /// and also serve as the Enter and Escape buttons. The password boxes share one KeyPress
    /// handler, and the group combo triggers the customer update.
    /// </summary>
    private void InitializeComponent()
    {
        this.components = new System.ComponentModel.Container();
        System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(UserEditDialog));
        this.textBoxUserName = new System.Windows.Forms.TextBox();
        this.labelUserName = new System.Windows.Forms.Label();
        this.maskedTextBoxPassword = new System.Windows.Forms.MaskedTextBox();
        this.maskedTextBoxPassword2 = new System.Windows.Forms.MaskedTextBox();
        this.labelPassword = new System.Windows.Forms.Label();
        this.labelPassword2 = new System.Windows.Forms.Label();
        this.flowLayoutPanelButtons = new System.Windows.Forms.FlowLayoutPanel();
        this.buttonCancel = new System.Windows.Forms.Button();
        this.buttonOK = new System.Windows.Forms.Button();
        this.errorProviderUser = new System.Windows.Forms.ErrorProvider(this.components);
        this.checkBoxHasValidityPeriod = new System.Windows.Forms.CheckBox();
        this.dateTimePickerValidUntilDate = new System.Windows.Forms.DateTimePicker();
        this.dateTimePickerValidUntilTime = new System.Windows.Forms.DateTimePicker();
        this.comboBoxUserGroup = new System.Windows.Forms.ComboBox();
        this.labelUserGroup = new System.Windows.Forms.Label();
        this.labelNote = new System.Windows.Forms.Label();
        this.textBoxNote = new System.Windows.Forms.TextBox();
        this.labelCustomer = new System.Windows.Forms.Label();
        this.comboBoxCustomer = new System.Windows.Forms.ComboBox();
        this.textBoxFirstName = new System.Windows.Forms.TextBox();
        this.textBoxLastName = new System.Windows.Forms.TextBox();
        this.textBoxEmail = new System.Windows.Forms.TextBox();
        this.textBoxDepartment = new System.Windows.Forms.TextBox();
        this.labelFirstName = new System.Windows.Forms.Label();
        this.labelLastName = new System.Windows.Forms.Label();
        this.labelEmail = new System.Windows.Forms.Label();
        this.labelDepartment = new System.Windows.Forms.Label();
        this.textBoxPhone = new System.Windows.Forms.TextBox();
        this.labelPhone = new System.Windows.Forms.Label();
        this.labelPasswordInfo = new System.Windows.Forms.Label();
        this.toolTip = new System.Windows.Forms.ToolTip(this.components);
        this.labelCategory = new System.Windows.Forms.Label();
        this.textBoxCategory = new System.Windows.Forms.TextBox();
        this.contextMenuStrip = new System.Windows.Forms.ContextMenuStrip(this.components);
        this.buttonSelectCategory = new System.Windows.Forms.Button();
        this.flowLayoutPanelButtons.SuspendLayout();
        ((System.ComponentModel.ISupportInitialize)(this.errorProviderUser)).BeginInit();
        this.SuspendLayout();
        // 
        // textBoxUserName
        // 
        resources.ApplyResources(this.textBoxUserName, "textBoxUserName");
        this.textBoxUserName.Name = "textBoxUserName";
        // 
        // labelUserName
        // 
        resources.ApplyResources(this.labelUserName, "labelUserName");
        this.labelUserName.Name = "labelUserName";
        // 
        // maskedTextBoxPassword
        // 
        resources.ApplyResources(this.maskedTextBoxPassword, "maskedTextBoxPassword");
        this.maskedTextBoxPassword.Name = "maskedTextBoxPassword";
        this.maskedTextBoxPassword.PasswordChar = '*';
        this.toolTip.SetToolTip(this.maskedTextBoxPassword, resources.GetString("maskedTextBoxPassword.ToolTip"));
        this.maskedTextBoxPassword.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.maskedTextBoxPassword_KeyPress);
        // 
        // maskedTextBoxPassword2
        // 
        resources.ApplyResources(this.maskedTextBoxPassword2, "maskedTextBoxPassword2");
        this.maskedTextBoxPassword2.Name = "maskedTextBoxPassword2";
        this.maskedTextBoxPassword2.PasswordChar = '*';
        this.maskedTextBoxPassword2.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.maskedTextBoxPassword_KeyPress);
        // 
        // labelPassword
        // 
        resources.ApplyResources(this.labelPassword, "labelPassword");
        this.labelPassword.Name = "labelPassword";
        // 
        // labelPassword2
        // 
        resources.ApplyResources(this.labelPassword2, "labelPassword2");
        this.labelPassword2.Name = "labelPassword2";
        // 
        // flowLayoutPanelButtons
        // 
        this.flowLayoutPanelButtons.Controls.Add(this.buttonCancel);
        this.flowLayoutPanelButtons.Controls.Add(this.buttonOK);
        resources.ApplyResources(this.flowLayoutPanelButtons, "flowLayoutPanelButtons");
        this.flowLayoutPanelButtons.Name = "flowLayoutPanelButtons";
        // 
        // buttonCancel
        // 
        this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
        resources.ApplyResources(this.buttonCancel, "buttonCancel");
        this.buttonCancel.Name = "buttonCancel";
        this.buttonCancel.UseVisualStyleBackColor = true;
        // 
        // buttonOK
        // 
        this.buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
        resources.ApplyResources(this.buttonOK, "buttonOK");
        this.buttonOK.Name = "buttonOK";
        this.buttonOK.UseVisualStyleBackColor = true;
        this.buttonOK.Click += new System.EventHandler(this.OK_Click);
        // 
        // errorProviderUser
        // 
        this.errorProviderUser.ContainerControl = this;
        // 
        // checkBoxHasValidityPeriod
        // 
        resources.ApplyResources(this.checkBoxHasValidityPeriod, "checkBoxHasValidityPeriod");
        this.checkBoxHasValidityPeriod.Name = "checkBoxHasValidityPeriod";
        this.checkBoxHasValidityPeriod.UseVisualStyleBackColor = true;
        this.checkBoxHasValidityPeriod.CheckedChanged += new System.EventHandler(this.checkBoxHasValidityPeriod_CheckedChanged);
        // 
        // dateTimePickerValidUntilDate
        // 
        resources.ApplyResources(this.dateTimePickerValidUntilDate, "dateTimePickerValidUntilDate");
        this.dateTimePickerValidUntilDate.Format = System.Windows.Forms.DateTimePickerFormat.Short;
        this.dateTimePickerValidUntilDate.Name = "dateTimePickerValidUntilDate";
        // 
        // dateTimePickerValidUntilTime
        // 
        resources.ApplyResources(this.dateTimePickerValidUntilTime, "dateTimePickerValidUntilTime");
        this.dateTimePickerValidUntilTime.Format = System.Windows.Forms.DateTimePickerFormat.Time;
        this.dateTimePickerValidUntilTime.Name = "dateTimePickerValidUntilTime";
        this.dateTimePickerValidUntilTime.ShowUpDown = true;
        this.dateTimePickerValidUntilTime.Value = new System.DateTime(2013, 1, 28, 0, 0, 0, 0);
        // 
        // comboBoxUserGroup
        // 
        this.comboBoxUserGroup.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
        this.comboBoxUserGroup.FormattingEnabled = true;
        resources.ApplyResources(this.comboBoxUserGroup, "comboBoxUserGroup");
        this.comboBoxUserGroup.Name = "comboBoxUserGroup";
        this.comboBoxUserGroup.SelectedIndexChanged += new System.EventHandler(this.comboBoxUserGroup_SelectedIndexChanged);
        // 
        // labelUserGroup
        // 
        resources.ApplyResources(this.labelUserGroup, "labelUserGroup");
        this.labelUserGroup.Name = "labelUserGroup";
        // 
        // labelNote
        // 
        resources.ApplyResources(this.labelNote, "labelNote");
        this.labelNote.Name = "labelNote";
        // 
        // textBoxNote
        // 
        this.textBoxNote.AcceptsReturn = true;
        resources.ApplyResources(this.textBoxNote, "textBoxNote");
        this.textBoxNote.Name = "textBoxNote";
        // 
        // labelCustomer
        // 
        resources.ApplyResources(this.labelCustomer, "labelCustomer");
        this.labelCustomer.Name = "labelCustomer";
        // 
        // comboBoxCustomer
        // 
        this.comboBoxCustomer.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
        this.comboBoxCustomer.FormattingEnabled = true;
        resources.ApplyResources(this.comboBoxCustomer, "comboBoxCustomer");
        this.comboBoxCustomer.Name = "comboBoxCustomer";
        // 
        // textBoxFirstName
        // 
        resources.ApplyResources(this.textBoxFirstName, "textBoxFirstName");
        this.textBoxFirstName.Name = "textBoxFirstName";
        // 
        // textBoxLastName
        // 
        resources.ApplyResources(this.textBoxLastName, "textBoxLastName");
        this.textBoxLastName.Name = "textBoxLastName";
        // 
        // textBoxEmail
        // 
        resources.ApplyResources(this.textBoxEmail, "textBoxEmail");
        this.textBoxEmail.Name = "textBoxEmail";
        // 
        // textBoxDepartment
        // 
        resources.ApplyResources(this.textBoxDepartment, "textBoxDepartment");
        this.textBoxDepartment.Name = "textBoxDepartment";
        // 
        // labelFirstName
        // 
        resources.ApplyResources(this.labelFirstName, "labelFirstName");
        this.labelFirstName.Name = "labelFirstName";
        // 
        // labelLastName
        // 
        resources.ApplyResources(this.labelLastName, "labelLastName");
        this.labelLastName.Name = "labelLastName";
        // 
        // labelEmail
        // 
        resources.ApplyResources(this.labelEmail, "labelEmail");
        this.labelEmail.Name = "labelEmail";
        // 
        // labelDepartment
        // 
        resources.ApplyResources(this.labelDepartment, "labelDepartment");
        this.labelDepartment.Name = "labelDepartment";
        // 
        // textBoxPhone
        // 
        resources.ApplyResources(this.textBoxPhone, "textBoxPhone");
        this.textBoxPhone.Name = "textBoxPhone";
        // 
        // labelPhone
        // 
        resources.ApplyResources(this.labelPhone, "labelPhone");
        this.labelPhone.Name = "labelPhone";
        // 
        // labelPasswordInfo
        // 
        resources.ApplyResources(this.labelPasswordInfo, "labelPasswordInfo");
        this.labelPasswordInfo.Name = "labelPasswordInfo";
        this.toolTip.SetToolTip(this.labelPasswordInfo, resources.GetString("labelPasswordInfo.ToolTip"));
        // 
        // labelCategory
        // 
        resources.ApplyResources(this.labelCategory, "labelCategory");
        this.labelCategory.Name = "labelCategory";
        // 
        // textBoxCategory
        // 
        resources.ApplyResources(this.textBoxCategory, "textBoxCategory");
        this.textBoxCategory.Name = "textBoxCategory";
        this.textBoxCategory.ReadOnly = true;
        // 
        // contextMenuStrip
        // 
        this.contextMenuStrip.Name = "contextMenuStrip";
        resources.ApplyResources(this.contextMenuStrip, "contextMenuStrip");
        // 
        // buttonSelectCategory
        // 
        resources.ApplyResources(this.buttonSelectCategory, "buttonSelectCategory");
        this.buttonSelectCategory.Name = "buttonSelectCategory";
        this.buttonSelectCategory.UseVisualStyleBackColor = true;
        this.buttonSelectCategory.Click += new System.EventHandler(this.buttonSelectCategory_Click);
        // 
        // UserEditDialog
        // 
        this.AcceptButton = this.buttonOK;
        resources.ApplyResources(this, "$this");
        this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        this.CancelButton = this.buttonCancel;
        this.Controls.Add(this.buttonSelectCategory);
        this.Controls.Add(this.textBoxCategory);
        this.Controls.Add(this.labelCategory);
        this.Controls.Add(this.labelPasswordInfo);
        this.Controls.Add(this.labelPhone);
        this.Controls.Add(this.textBoxPhone);
        this.Controls.Add(this.labelDepartment);
        this.Controls.Add(this.labelEmail);
        this.Controls.Add(this.labelLastName);
        this.Controls.Add(this.labelFirstName);
        this.Controls.Add(this.textBoxDepartment);
        this.Controls.Add(this.textBoxEmail);
        this.Controls.Add(this.textBoxLastName);
        this.Controls.Add(this.textBoxFirstName);
        this.Controls.Add(this.labelCustomer);
        this.Controls.Add(this.comboBoxCustomer);
        this.Controls.Add(this.textBoxNote);
        this.Controls.Add(this.labelNote);
        this.Controls.Add(this.labelUserGroup);
        this.Controls.Add(this.comboBoxUserGroup);
        this.Controls.Add(this.dateTimePickerValidUntilDate);
        this.Controls.Add(this.dateTimePickerValidUntilTime);
        this.Controls.Add(this.checkBoxHasValidityPeriod);
        this.Controls.Add(this.flowLayoutPanelButtons);
        this.Controls.Add(this.labelPassword2);
        this.Controls.Add(this.labelPassword);
        this.Controls.Add(this.maskedTextBoxPassword2);
        this.Controls.Add(this.maskedTextBoxPassword);
        this.Controls.Add(this.labelUserName);
        this.Controls.Add(this.textBoxUserName);
        this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
        this.MaximizeBox = false;
        this.MinimizeBox = false;
        this.Name = "UserEditDialog";
        this.ShowIcon = false;
        this.flowLayoutPanelButtons.ResumeLayout(false);
        ((System.ComponentModel.ISupportInitialize)(this.errorProviderUser)).EndInit();
        this.ResumeLayout(false);
        this.PerformLayout();
    }

    private System.ComponentModel.IContainer components;
    private System.Windows.Forms.TextBox textBoxUserName;
    private System.Windows.Forms.Label labelUserName;
    private System.Windows.Forms.MaskedTextBox maskedTextBoxPassword;
    private System.Windows.Forms.MaskedTextBox maskedTextBoxPassword2;
    private System.Windows.Forms.Label labelPassword;
    private System.Windows.Forms.Label labelPassword2;
    private System.Windows.Forms.FlowLayoutPanel flowLayoutPanelButtons;
    private System.Windows.Forms.Button buttonCancel;
    private System.Windows.Forms.Button buttonOK;
    private System.Windows.Forms.ErrorProvider errorProviderUser;
    private System.Windows.Forms.CheckBox checkBoxHasValidityPeriod;
    private System.Windows.Forms.DateTimePicker dateTimePickerValidUntilDate;
    private System.Windows.Forms.DateTimePicker dateTimePickerValidUntilTime;
    private System.Windows.Forms.Label labelUserGroup;
    private System.Windows.Forms.ComboBox comboBoxUserGroup;
    private System.Windows.Forms.TextBox textBoxNote;
    private System.Windows.Forms.Label labelNote;
    private System.Windows.Forms.Label labelCustomer;
    private System.Windows.Forms.ComboBox comboBoxCustomer;
    private System.Windows.Forms.Label labelDepartment;
    private System.Windows.Forms.Label labelEmail;
    private System.Windows.Forms.Label labelLastName;
    private System.Windows.Forms.Label labelFirstName;
    private System.Windows.Forms.TextBox textBoxDepartment;
    private System.Windows.Forms.TextBox textBoxEmail;
    private System.Windows.Forms.TextBox textBoxLastName;
    private System.Windows.Forms.TextBox textBoxFirstName;
    private System.Windows.Forms.Label labelPhone;
    private System.Windows.Forms.TextBox textBoxPhone;
    private System.Windows.Forms.Label labelPasswordInfo;
    private System.Windows.Forms.ToolTip toolTip;
    private System.Windows.Forms.Label labelCategory;
    private System.Windows.Forms.TextBox textBoxCategory;
    private System.Windows.Forms.ContextMenuStrip contextMenuStrip;
    private System.Windows.Forms.Button buttonSelectCategory;
}
