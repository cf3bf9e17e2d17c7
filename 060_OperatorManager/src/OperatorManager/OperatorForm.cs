/*
 * Main window that lists operators from the user service and lets the logged-in operator add, edit
 * or delete them, change their password or permissions, and open the group, customer/site,
 * category, activity-log and options tools. Most actions end with Refresh, which rebuilds the list
 * through FillUserList and then repopulates the customer and site combos through FillFilter and
 * FillSites, keeping the chosen customer. FillUserList builds a UserFilter from the filter toolbar
 * and from the logged-in operator's category, customer and panel access. Each list row carries its
 * User in Tag, which the selection properties read back. When authorization is on, a timer warns
 * before the account expires and closes the active form once it has.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using UdPluginApi.Framework;
using UdPluginApi.Utilities;
using ConfigurationConfig.Api;
using OperatorManager.Properties;
using UdPluginApi.Data;
using ConfigurationConfig.Models;
using ConfigurationConfig.Customers;
using RalroLin.Api;
using System.Timers;
using ConfigurationConfig.Categories;
using ZalvaRel;
using ZalvaRel.Extensions;
using ZalvaRel.Settings;

namespace OperatorManager
{
    /// <summary>
    /// This is the main form...
    /// </summary>
    public partial class OperatorForm : Form
    {
        
        //
        // -- Fields declarations ------------------------------------------
        //
        
        private readonly IUdDbConnectionFactory appDbFactory;
        private readonly IUdEnvironmentInfo environmentInfo;
        private readonly IUdFailureLog failureLog;
        private readonly IUdSysConfig sysConfig;
        private readonly IAppType appType;
        private readonly ISettingsLocations settingsLocations;
        private readonly IActivityLogger activityLogger;
        private readonly ISupportedUILanguages supportedUILanguages;
        private readonly IGroupService groupService;
        private readonly IAuthorizationManager authorizationManager;
        /// <summary>
        /// Shared by the constructor and the column-click handler, so the column and order it holds
        /// decide how every rebuild of lvOperators is sorted.
        /// </summary>
        private readonly ListViewItemComparer operatorComparer;
        //
        private readonly IPresenterService presenterService;
        private readonly IUserService userService;
        private readonly IUserPresentationService userPresentationService;
        //
        private List<NameIdPair> sites;
        /// <summary>
        /// Sites paired with their customer; FillSites offers only the entries whose CustomerId
        /// matches the selected customer.
        /// </summary>
        private List<SiteParenCustomer> siteList;

        /// <summary>
        /// Handle returned by the authorization timer factory; it stays null when authorization is
        /// disabled.
        /// </summary>
        private readonly IDisposable authorizationTimer;
        
        /// <summary>
        /// Set to true by UserExpired when the timer reports the account has expired.
        /// </summary>
        private bool expired;
        
        //
        // -- Constructor --------------------------------------------------
        //

        public OperatorForm(
            IUdDbConnectionFactory appDbFactory,
            IUdEnvironmentInfo environmentInfo,
            IUdFailureLog failureLog,
            IUdSysConfig sysConfig,
            IAppType appType,
            ISettingsLocations settingsLocations,
            IActivityLogger activityLogger,
            ISupportedUILanguages supportedUILanguages,
            IPresenterService presenterService,
            IUserService userService,
            IAuthorizationTimerFactory authorizationTimerFactory,
            IUserPresentationService userPresentationService,
            IGroupService groupService,
            IAuthorizationManager authorizationManager)
        {
            this.appDbFactory = appDbFactory;
            this.environmentInfo = environmentInfo;
            this.failureLog = failureLog;
            this.sysConfig = sysConfig;
            this.appType = appType;
            this.settingsLocations = settingsLocations;
            this.activityLogger = activityLogger;
            this.supportedUILanguages = supportedUILanguages;
            this.presenterService = presenterService;
            this.userService = userService;
            this.userPresentationService = userPresentationService;
            this.groupService = groupService;
            this.authorizationManager = authorizationManager;

            // The comparer is built before InitializeComponent, but it can only be attached after
            // it, because lvOperators does not exist until InitializeComponent has run.
            operatorComparer = new ListViewItemComparer(failureLog);
            InitializeComponent();
            lvOperators.ListViewItemSorter = operatorComparer;
            operatorComparer.SetColumn(0);
            lvOperators.SetSortIcon(0, operatorComparer.SortOrder);
            lvOperators.Sort();

            // Values "2" and any unknown value both get the operator manager title; only "3"
            // selects the other product title.
            switch (appType.Value)
            {
                case "2":
                    Text = Resources.OperatorManagerProductTitle;
                    break;
                case "3":
                    Text = Resources.ATS8520ProductTitle;
                    break;
                default:
                    Text = Resources.OperatorManagerProductTitle;
                    break;
            }

            // Calls here resolve to the private Refresh below, which hides Control.Refresh; it
            // loads the list and filters and does not just repaint. FillRights runs after it, so
            // this first load sees no checked rights.
            Refresh();
            FillRights();
            EnableUserControls();
            helpProvider.HelpNamespace = Program.HelpFilePath;

            if (authorizationManager.IsAuthorizationEnabled)
            {
                Text = $"{Text} - {Resources.Logged}: {authorizationManager.GetUserName()}";
                // UserExpired and UserPreExpire are registered as the timer callbacks, keyed on
                // the logged-in operator's identifier.
                authorizationTimer = authorizationTimerFactory.Start(UserExpired, UserPreExpire, authorizationManager.UserIdentifier.Value);
                // The categories button is enabled only for an operator with category 0 who also
                // has access to all panels; when authorization is off it keeps its designer state.
                bool categoryEnabled = authorizationManager.Category == 0 && authorizationManager.AllPanelAccess;
                toolStripButtonCategories.Enabled = categoryEnabled;
            }
        }

        //
        // -- Private methods ---------------------------------------------
        //

        private void UserExpired(object sender, ElapsedEventArgs args)
        {
            // These handlers have the System.Timers signature, so they may run off the UI thread;
            // the message box and the close are therefore passed through InvokeIfRequired.
            expired = true;
            Action action = () =>
            {
                MessageBox.Show(ActiveForm, Resources.ErrorUserAccountHasExpired, string.Empty, MessageBoxButtons.OK, MessageBoxIcon.Hand);
                // Closing the form triggers OperatorForm_FormClosing, so the close confirmation is
                // still shown after the expiry message.
                ActiveForm.InvokeIfRequired(ActiveForm.Close);
            };
            this.InvokeIfRequired(action);
        }

        private void UserPreExpire(object sender, ElapsedEventArgs args)
        {
            Action action = () =>
            {
                MessageBox.Show(ActiveForm, Resources.ErrorUserAccountWillExpire, string.Empty, MessageBoxButtons.OK, MessageBoxIcon.Hand);
            };
            this.InvokeIfRequired(action);
        }

        /// <summary>
        /// Rebuilds the rights dropdown, group by group, from PermissionManager. Every right starts
        /// unchecked, and SelectedFilterRights later reads the checked Permission objects back.
        /// </summary>
        private void FillRights()
        {
            cRights.Items.Clear();
            foreach (PermissionGroup group in PermissionManager.Groups)
            {
                foreach (Permission right in PermissionManager.ItemsByGroup(group.Type))
                {
                    cRights.Items.Add(right, false);
                }
            }
        }

        #region Menu Actions

        private void miActivityReport_Click(object sender, EventArgs e)
        {
            presenterService.ShowActivityReport(authorizationManager.GetUserName());
        }

        private void toolStripButtonActivityCleanup_Click(object sender, EventArgs e)
        {
            // The presenter calls this callback with the chosen level. The event is logged on
            // every call, and the settings are written only when the level differs from the one
            // held in Program.UserSettings.
            Action<int> callback = level =>
                {
                    activityLogger.StoreEvent(new ActivityEvent(authorizationManager.GetUserName(), Environment.MachineName, ActivityCategory.ActivityLogCleanup));
                    if (level != Program.UserSettings.ActivityLogCleanupLevel)
                    {
                        Program.UserSettings.ActivityLogCleanupLevel = level;
                        string settingsPath = settingsLocations.User;
                        // The settings file is reloaded and only the cleanup level is changed
                        // before saving, so the other values stored in the file are left as they
                        // were.
                        UserSettings settings = UserSettings.LoadFromFile(failureLog, settingsPath).Value;
                        settings.ActivityLogCleanupLevel = level;
                        settings.SaveToFile(settingsPath);
                    }
                };
            presenterService.CleanupActivityLog(Program.UserSettings.ActivityLogCleanupLevel, callback);
        }

        private void miOperatorGroups_Click(object sender, EventArgs e)
        {
            presenterService.ShowOperatorGroups(authorizationManager.AllPanelAccess, authorizationManager.GroupIdentifier);
            //
            // -- Refresh all -------------------------------------------------------------------
            //
            Refresh();
        }

        /// <summary>
        /// When the logged-in operator is tied to a customer, the combo holds only that customer,
        /// already selected. Otherwise it lists All customers at index 0 followed by every
        /// customer, and keeps the previous selection by Id.
        /// </summary>
        private void FillFilter()
        {
            var customerDetails = authorizationManager.Customer?.Details;
            if (customerDetails != null)
            {
                cCustomers.Items.Clear();
                cCustomers.Items.Add(customerDetails);
                // Setting SelectedIndex after Clear changes the index from -1, which raises
                // cCustomers_SelectedIndexChanged and so FillSites.
                cCustomers.SelectedIndex = 0;
            }
            else
            {
                //
                // Store current index
                //
                int index = 0;
                int? selectedId = null;
                // selectedId holds the selected customer's Id and index is set to that
                // customer's position in the combo. For example, Id 7 added at position 3 restores
                // selection 3. Position 0 is the All customers text entry.
                if ((cCustomers.SelectedItem != null) && (cCustomers.SelectedItem is NameIdPair tempCustomer))
                {
                    selectedId = tempCustomer.Id;
                }
                //
                cCustomers.Items.Clear();
                List<NameIdPair> customers = CustomerData.GetAllCustomers(appDbFactory);
                cCustomers.Items.Add(Resources.AllCustomers);
                foreach (NameIdPair item in customers)
                {
                    // Items.Add returns the position of the new entry, which is the index restored
                    // below.
                    int id = cCustomers.Items.Add(item);
                    if (item.Id == selectedId)
                    {
                        index = id;
                    }
                }
                cCustomers.SelectedIndex = index;
            }
            //
            FillSites();
        }

        /// <summary>
        /// Public method that reloads the sites from the database on every call, then offers All
        /// sites at index 0 plus the sites of the selected customer. For example, customer Id 4
        /// with sites A and B gives All sites, A, B. When the text entry All customers is selected,
        /// only All sites is offered. The site selection always returns to index 0.
        /// </summary>
        public void FillSites()
        {
            sites = SiteData.GetAllSites(appDbFactory);
            siteList = CustomerData.GetCustomerSites(appDbFactory, sites);

            cSites.Items.Clear();
            cSites.Items.Add(Resources.AllSites);
            object item = cCustomers.SelectedItem;
            if ((item != null) && (item is NameIdPair nameIdPair))
            {
                cSites.Items.AddRange( (  from x in siteList where x.CustomerId == nameIdPair.Id select x).ToArray());
            }
            cSites.SelectedIndex = 0;
        }

        private void miCustomerAndSites_Click(object sender, EventArgs e)
        {
            // Without the customers permission the handler returns at once, so no refresh happens
            // either.
            if (!authorizationManager.IsAuthorized(UdPermissionType.UserCustomers, true, null))
            {
                return;
            }
            // FillFilter runs here only when the dialog reports a change; Refresh below calls
            // FillFilter again in any case.
            if (presenterService.ShowCustomersAndSites(authorizationManager))
            {
                FillFilter();
            }
            Refresh();
        }
        
        private void miAbout_Click(object sender, EventArgs e)
        {
            AboutForm.DisplayDialog(appType);
        }

        private void miHelp_Click(object sender, EventArgs e)
        {
            presenterService.ShowHelp(helpProvider.HelpNamespace);
        }

        private void miExit_Click(object sender, EventArgs e)
        {
            Close();
        }

        #endregion

        private void btnAdd_Click(object sender, EventArgs e)
        {
            // The limit is checked against the number of rows currently shown, which is the
            // filtered list when a filter is active. For example, with a limit of 50 and 50 rows
            // shown, the message appears and no user is added.
            if (lvOperators.Items.Count >= AuthorizationParameters.OperatorsLimit)
            {
                MessageBox.Show(string.Format(Resources.MaximumNumberOfUsersHasBeenReached,
                    AuthorizationParameters.OperatorsLimit), string.Empty, MessageBoxButtons.OK,
                    MessageBoxIcon.Hand);
                Refresh();
                return;
            }

            // The new user starts with the logged-in operator's customer, group and category.
            User user = new User();
            user.Customer = authorizationManager.Customer;
            user.UserGroup = groupService.GetById(authorizationManager.GroupIdentifier);
            user.Category = authorizationManager.Category;


            // A null id means no user was added, so nothing is selected or logged.
            int? id = userPresentationService.AddUser(user, !authorizationManager.AllPanelAccess,
                authorizationManager.Category);

            if (id != null)
            {
                SelectOperator(id);
                activityLogger.StoreEvent(new
                    ActivityEvent(authorizationManager.GetUserName(),Environment.MachineName, user.Name, ActivityCategory.AddOperator));
            }
            //
            // -- Refresh all -------------------------------------------------------------------
            //
            Refresh();
        }
        /// <summary>
        /// Selects the first row whose User has the given Id. The caller must pass a non-null id,
        /// because id.Value is read for every row, and every row's Tag must hold a User.
        /// </summary>
        private void SelectOperator(int? id)
        {
            lvOperators.Focus();
            lvOperators.SelectedIndices.Clear();
            foreach (ListViewItem item in lvOperators.Items)
            {
                if ((item.Tag as User).Id == id.Value)
                {
                    lvOperators.SelectedIndices.Add(item.Index);
                    break;
                }
            }
        }

        /// <summary>
        /// Yields the User stored in Tag for each selected row; MultiSelect is off in the designer,
        /// so this yields at most one.
        /// </summary>
        private IEnumerable<User> SelectedUsers
        {
            get
            {
                foreach (ListViewItem selectedItem in lvOperators.SelectedItems)
                {
                    yield return selectedItem.Tag as User;
                }
            }
        }

        /// <summary>
        /// Operator of the selected row, if exactly one row is selected.
        /// </summary>
        private User SelectedUser
        {
            get
            {
                //
                // -- Selecet Item --------------------------------------------
                //
                return lvOperators.SelectedItems.Count != 1 ? null : lvOperators.SelectedItems[0].Tag as User;
            }
        }

        /// <summary>
        /// Identifier of the single selected operator, or null when no row is selected.
        /// SelectedUsers is enumerated twice here.
        /// </summary>
        public int? SelectedUserIdentifier => SelectedUsers.ToList().Count == 1 ? SelectedUsers.ToList()[0].Id : (int?)null;

        /// <summary>
        /// Checks whether the given operator is the currently logged one.
        /// Messagebox is informing the user that this operator
        /// can not be edited.
        /// </summary>
        /// <param name="userIdentifier">Identifier of selected operator</param>
        /// <returns>True (Reserved) OR False</returns>
        private bool IfYourself(int? userIdentifier)
        {
            //
            // -- If identifier match --------------------------------
            //
            if (userIdentifier == authorizationManager.UserIdentifier)
            {
                //
                // -- MessegeBox to display ---------------------------
                //
                MessageBox.Show(Resources.CannotEditCurrentlyLoggedOperator, string.Empty, 
                    MessageBoxButtons.OK, MessageBoxIcon.Hand);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Edit, Delete and Permissions are reached with an identifier only when exactly one row is
        /// selected, because EnableUserControls enables them only then. Each handler first refuses
        /// to act on the logged-in operator.
        /// </summary>
        private void btnEdit_Click(object sender, EventArgs e)
        {
            //
            // IfYourself is sender true:
            // Current cashier is trying to edit himself/herself.
            //
            int? id = SelectedUserIdentifier;

            if (id != null)
            {
                if (!IfYourself(id))
                {
                    // EditUser returns true when the change was saved and reports the edited name
                    // through name for the activity log.
                    if (userPresentationService.EditUser(id, !authorizationManager.AllPanelAccess,
                        authorizationManager.Category, out string name))
                    {
                        activityLogger.StoreEvent(new ActivityEvent(authorizationManager.GetUserName(),
                            Environment.MachineName, name, ActivityCategory.EditOperator));
                    }
                }   
            }
            //
            // -- Refresh all -------------------------------------------------------------------
            //
            Refresh();
        }

        /// <summary>
        /// Runs after every list rebuild and selection change. Edit, Delete and Change password
        /// need exactly one selected row; the second assignment to btnPermissions decides its
        /// state, so Permissions also needs that operator to lack all-panel access.
        /// </summary>
        private void EnableUserControls()
        {
            int selectedCount = lvOperators.SelectedItems.Count;
            btnEdit.Enabled = selectedCount == 1;
            btnDelete.Enabled = selectedCount == 1;
            btnPermissions.Enabled = selectedCount == 1;
            btnPermissions.Enabled = SelectedUser != null && !SelectedUser.AllPanelAccess;
            btnChangePassword.Enabled = selectedCount == 1;
        }

        private void OperatorForm_FormClosing(object sender, FormClosingEventArgs e)
        {

            // Every close path asks here, including Exit and the close triggered by account
            // expiry; answering No cancels the close and nothing is logged.
            DialogResult result = MessageBox.Show(Resources.CloseConfirmation, Resources.QuestionTitle, 
                MessageBoxButtons.YesNo, MessageBoxIcon.Question);

            if (result == DialogResult.No)
            {
                e.Cancel = true;
                return;
            }
            activityLogger.StoreEvent(new ActivityEvent(
                authorizationManager.GetUserName(),Environment.MachineName, ActivityCategory.ClosingOperatorManager));
        }

        /// <summary>
        /// Types of the checked rights in cRights; when nothing is checked this is an empty list.
        /// </summary>
        private IEnumerable<UdPermissionType> SelectedFilterRights
        {
            get
            {
                List<UdPermissionType> rights = new List<UdPermissionType>();
                foreach (Permission right in cRights.CheckedItems)
                {
                    rights.Add(right.Type);
                }
                return rights;
            }
        }
        
        /// <summary>
        /// CheckOnClick toggles Checked before Click is raised, so both buttons are set explicitly
        /// to keep a second click from turning the filter off. The inputs are locked while the
        /// filter is active, and only the list is reloaded, so the combo selections stay as they
        /// were.
        /// </summary>
        private void btnFilter_Click(object sender, EventArgs e)
        {
            btnFilter.Checked = true;
            btnClearFilter.Checked = false;
            tbLogin.Enabled = false;
            cRights.Enabled = false;
            cCustomers.Enabled = false;
            cSites.Enabled = false;
            FillUserList();
        }
        
        /// <summary>
        /// Empties the login box, unchecks every right and moves the customer combo to index 0 (All
        /// customers), which also resets the sites. With btnFilter unchecked, the Refresh below
        /// builds the filter with Enabled false.
        /// </summary>
        private void btnClear_Click(object sender, EventArgs e)
        {
            tbLogin.Text = string.Empty;
            btnFilter.Checked = false;
            btnClearFilter.Checked = true;
            //
            // -- Disable filtering -------------------------------------------
            //
            tbLogin.Enabled = true;
            cRights.Enabled = true;
            cCustomers.Enabled = true;
            cSites.Enabled = true;
            //
            cCustomers.SelectedIndex = 0;
            //
            for (int i = 0; i < cRights.Items.Count; i++)
            {
                cRights.SetItemChecked(i, false);
            }
            //
            // -- Refresh all -------------------------------------------------------------------
            //
            Refresh();
        }

        private void btnChangePassword_Click(object sender, EventArgs e)
        {
            int? id = SelectedUserIdentifier;
            if (id != null)
            {
                //
                // Indicate that you can only modify operator's password
                //
                authorizationManager.ChangePassword(id, true);
            }
            //
            // -- Refresh all -------------------------------------------------------------------
            //
            Refresh();
        }

        private void btnPermissions_Click(object sender, EventArgs e)
        {
            int? id = SelectedUserIdentifier;
            if (!IfYourself(id))
            {
                // The permissions dialog also receives the customer Id of the logged-in operator,
                // or null when that operator has no customer.
                presenterService.ShowPermissions(id, authorizationManager.Customer?.Details?.Id);
            }
            //
            // -- Refresh all -------------------------------------------------------------------
            //
            Refresh();
        }

        private void btnDelete_Click(object sender, EventArgs e)
        {
            int? id = SelectedUserIdentifier;
            if (!IfYourself(id))
            {
                // Delete returns true when the operator was removed and gives its name for the
                // activity log.
                if (userPresentationService.Delete(id, out string name))
                {
                    activityLogger.StoreEvent(new ActivityEvent(authorizationManager.GetUserName(), 
                        Environment.MachineName, name, ActivityCategory.DeleteOperator));
                }
            }
            //
            // -- Refresh all -------------------------------------------------------------------
            //
            Refresh();
        }

        /// <summary>
        /// Refresh operator's list view
        /// </summary>
        private void Refresh()
        {
            FillUserList();
            FillFilter();
        }

        /// <summary>
        /// Fill operator's list view
        /// </summary>
        private void FillUserList()
        {
            //
            // -- Declare filter from management class ------------------------
            //
            UserFilter filter = new UserFilter();

            //
            // -- Set filter on last custom user  -----------------------------
            //
            filter.Category = authorizationManager.Category;
            // The login text is passed even while the filter is off; whether it is applied depends
            // on filter.Enabled, set below from btnFilter.
            filter.Login = tbLogin.Text;
            filter.Rights = SelectedFilterRights;
            //
            if (cCustomers.SelectedItem is NameIdPair item)
            {
                // Only real entries set these Ids; the All customers and All sites entries are
                // plain text, so they leave the Ids unset.
                filter.CustomerId = item.Id;
            }
            //
            if (cSites.SelectedItem is SiteParenCustomer site)
            {
                filter.SiteId = site.Id;
            }
            //
            filter.Enabled = btnFilter.Checked;
            filter.AllPanelAccess = authorizationManager.AllPanelAccess;
            //
            // -- Get customer ------------------------------------------------
            //
            if (authorizationManager.Customer != null)
            {
                filter.Customer = authorizationManager.Customer.Details;
            }
            //
            // -- Get all users result ----------------------------------------
            //
            IEnumerable<User> users = userService.GetUserList(filter);
            //
            // -- Check if user list is available -----------------------------
            //
            if (users != null)
            {
                // A null result leaves the current rows unchanged; otherwise all rows are rebuilt,
                // which also clears the selection.
                lvOperators.Items.Clear();
                //
                foreach (User user in users)
                {
                    // The cells follow the designer column order: login, first name, last name,
                    // group (or the none text), validation status and customer status.
                    ListViewItem lvItem = new ListViewItem(user.Name);
                    lvItem.SubItems.Add(user.FirstName);
                    lvItem.SubItems.Add(user.LastName);
                    if (user.UserGroup != null)
                    {
                        lvItem.SubItems.Add(user.UserGroup.Name);
                    }
                    else
                    {
                        lvItem.SubItems.Add(Resources.NoneText);
                    }
                    lvItem.SubItems.Add(user.GetValidationStatus(environmentInfo));
                    lvItem.SubItems.Add(user.CustomerStatus);
                    lvItem.Tag = user;
                    lvOperators.Items.Add(lvItem);
                }
            }
            // The rebuild drops the selection, so the buttons and the notes box are updated to
            // match.
            EnableUserControls();
            DisplayNotes();
        }

        private void lvOperators_ColumnClick(object sender, ColumnClickEventArgs e)
        {
            // The comparer stores the clicked column and its order; SortOrder is read back for the
            // header icon, and Sort then reorders the rows.
            operatorComparer.SetColumn(e.Column);
            lvOperators.SetSortIcon(e.Column, operatorComparer.SortOrder);
            lvOperators.Sort();
        }

        private void lvOperators_SelectedIndexChanged(object sender, EventArgs e)
        {
            EnableUserControls();
            DisplayNotes();
        }

        /// <summary>
        /// Shows the notes of the single selected operator, and clears the box when no row is
        /// selected.
        /// </summary>
        private void DisplayNotes()
        {
            var selectedUser = SelectedUser;
            if (selectedUser != null)
            {
                tbNotes.Text = selectedUser.Notes;
                return;
            }

            tbNotes.Clear();
        }

        private void lvOperators_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            // A double click reuses the edit handler, including its self-edit check and refresh,
            // but only when a row is selected.
            if (SelectedUser != null)
            {
                btnEdit_Click(sender, e);
            }
        }

        #region Customer And Sites controls
        
        private void cCustomers_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Also raised when FillFilter or the Clear button sets SelectedIndex, so the site list
            // always matches the customer shown.
            FillSites();
        }
        
        #endregion

        private void tsEnable_Click(object sender, EventArgs e)
        {
            // The local variable hides the field, so the field is reached through this. Because
            // the button has CheckOnClick, Checked already holds the new state when Click runs.
            ConfigurationSysConfig sysConfig = new ConfigurationSysConfig(this.sysConfig);
            sysConfig.UsersEnabled = (sender as ToolStripButton).Checked;
            // Groups and customers are switched off until the application restarts, as the message
            // below asks.
            miOperatorGroups.Enabled = false;
            miCustomerAndSites.Enabled = false;
            MessageBox.Show(Resources.RestartApplicationText, string.Empty,	MessageBoxButtons.OK, MessageBoxIcon.Information);
        }

        private void miOptions_Click(object sender, EventArgs e)
        {
            // The dialog starts with the current culture and last-login setting, and both are
            // copied back only when the user presses OK.
            using (ConfigOptionsForm dlg = new ConfigOptionsForm(failureLog, settingsLocations, supportedUILanguages,
                Program.UserSettings.UserCulture, Program.UserSettings.ShowLastLogin))
            {
                dlg.StartPosition = FormStartPosition.CenterParent;
                if (dlg.ShowDialog() == DialogResult.OK)
                {
                    Program.UserSettings.UserCulture = dlg.SelectedLang;
                    Program.UserSettings.ShowLastLogin = dlg.ShowLastLogin;
                    if (dlg.RestartIsNeeded)
                    {
                        Program.UserSettings.Modified = true;
                    }
                    // Modified may also have been set before this dialog, so the restart warning
                    // can appear even when RestartIsNeeded is false.
                    if (Program.UserSettings.Modified)
                    {
                        MessageBox.Show(Resources.RestartApplicationToApplySettingsChange, Resources.WarningTitle,
                            MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    }
                }
            }
        }

        private void toolStripButtonCategories_Click(object sender, EventArgs e)
        {
            // This form is passed to the category editor along with the connection factory; the
            // button is enabled only as set in the constructor.
            CategoryService.ShowEditor(appDbFactory, this);
        }
    }
}
