using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using ConfigurationConfig.Api;
using ConfigurationConfig.Customers;
using GUIClient.Api;
using RalroLin.Api;
using UdPluginApi.Framework;
using UdPluginApi.Utilities;

namespace GUIClient.CommonUsers
{
    /// <summary>
    /// Edits the common users of a customer: the list of users, the properties of the selected
    /// user, adding and deleting users, and writing the users to the customer's panels. A user tied
    /// to a customer edits that customer's users; a global manager picks any customer that has
    /// common users (the last one picked is remembered).
    /// </summary>
    internal sealed class CommonUserEditorForm : Form
    {
        private readonly IUserSettings userSettings;
        private readonly IApplicationTypeId applicationTypeId;
        private readonly IUdDbConnectionFactory appDbFactory;
        private readonly IContextFactory contextFactory;
        private readonly IRunningPlugins plugins;
        private readonly IApplicationSession appSession;
        private readonly IUdFailureLog failureLog;
        private readonly IAuthorizationManager authorizationManager;
        private readonly IUdEnvironmentInfo environmentInfo;
        private readonly ILog log;

        private readonly ComboBox customerComboBox;
        private readonly ListView usersListView;
        private readonly PropertyGrid propertyGrid;

        private CommonUserService service;

        internal CommonUserEditorForm(IUserSettings userSettings, IApplicationTypeId applicationTypeId, ICustomerSitePresenter customerSitePresenter,
            IUdDbConnectionFactory appDbFactory, IContextFactory contextFactory, IRunningPlugins plugins, IApplicationSession appSession,
            IUdFailureLog failureLog, IAuthorizationManager authorizationManager, IUdEnvironmentInfo environmentInfo, ILog log, IGuiServiceManager serviceManager)
        {
            this.userSettings = userSettings;
            this.applicationTypeId = applicationTypeId;
            this.appDbFactory = appDbFactory;
            this.contextFactory = contextFactory;
            this.plugins = plugins;
            this.appSession = appSession;
            this.failureLog = failureLog;
            this.authorizationManager = authorizationManager;
            this.environmentInfo = environmentInfo;
            this.log = log;

            this.Text = Properties.Resources.CommonUsersMenuName;
            this.StartPosition = FormStartPosition.CenterParent;
            this.ClientSize = new Size(720, 480);

            this.customerComboBox = new ComboBox { Dock = DockStyle.Top, DropDownStyle = ComboBoxStyle.DropDownList };
            this.usersListView = new ListView { Dock = DockStyle.Left, Width = 260, View = View.Details, FullRowSelect = true, HideSelection = false, MultiSelect = false };
            this.usersListView.Columns.Add(Properties.Resources.CommonUserIndex, 60);
            this.usersListView.Columns.Add(Properties.Resources.CommonUserPropFullName, 180);
            this.propertyGrid = new PropertyGrid { Dock = DockStyle.Fill, ToolbarVisible = false };

            var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, Height = 36, FlowDirection = FlowDirection.RightToLeft };
            var closeButton = new Button { Text = Properties.Resources.AppQuit, DialogResult = DialogResult.Cancel };
            var writeButton = new Button { Text = Properties.Resources.CommonUsersChange, AutoSize = true };
            var deleteButton = new Button { Text = Properties.Resources.Delete };
            var addButton = new Button { Text = Properties.Resources.New };
            buttons.Controls.AddRange(new Control[] { closeButton, writeButton, deleteButton, addButton });
            this.CancelButton = closeButton;

            this.Controls.Add(this.propertyGrid);
            this.Controls.Add(this.usersListView);
            this.Controls.Add(this.customerComboBox);
            this.Controls.Add(buttons);

            this.customerComboBox.SelectedIndexChanged += (sender, e) => this.Run(this.LoadCustomer);
            this.usersListView.SelectedIndexChanged += (sender, e) => this.Run(this.ShowSelectedUser);
            addButton.Click += (sender, e) => this.Run(this.AddUser);
            deleteButton.Click += (sender, e) => this.Run(this.DeleteSelectedUser);
            writeButton.Click += (sender, e) => this.Run(this.WriteUsers);

            this.Run(this.FillCustomers);
        }

        private CommonUserListItem SelectedUser => this.usersListView.SelectedItems.Count > 0 ? this.usersListView.SelectedItems[0].Tag as CommonUserListItem : null;

        private void FillCustomers()
        {
            IEnumerable<NameIdPair> customers;
            var own = this.authorizationManager.Customer?.Details;
            if (own != null)
            {
                customers = new[] { own };
            }
            else
            {
                var withCommonUsers = new HashSet<int>(CustomerData.GetCommonUsersCustomers(this.appDbFactory));
                customers = CustomerData.GetAllCustomers(this.appDbFactory).Where(c => withCommonUsers.Contains(c.Id));
            }

            this.customerComboBox.Items.AddRange(customers.Cast<object>().ToArray());
            var last = this.customerComboBox.Items.Cast<NameIdPair>().FirstOrDefault(c => c.Id == this.userSettings.LastCommonUsers);
            if (last != null)
                this.customerComboBox.SelectedItem = last;
            else if (this.customerComboBox.Items.Count > 0)
                this.customerComboBox.SelectedIndex = 0;
        }

        private void LoadCustomer()
        {
            if (!(this.customerComboBox.SelectedItem is NameIdPair customer))
                return;

            this.userSettings.LastCommonUsers = customer.Id;
            this.service = new CommonUserService(this.applicationTypeId, this.appDbFactory, this.contextFactory, this.plugins, this.appSession,
                this.failureLog, this.authorizationManager, this.environmentInfo, this.log, customer.Id);
            this.FillUsers();
        }

        private void FillUsers()
        {
            this.propertyGrid.SelectedObject = null;
            this.usersListView.BeginUpdate();
            try
            {
                this.usersListView.Items.Clear();
                this.usersListView.Items.AddRange(this.service.ListUsers().Select(u => u.CreateListViewItem()).ToArray());
            }
            finally
            {
                this.usersListView.EndUpdate();
            }
        }

        private void ShowSelectedUser()
        {
            var selected = this.SelectedUser;
            if (selected == null)
            {
                this.propertyGrid.SelectedObject = null;
                return;
            }

            var user = new CommonUserData(this.applicationTypeId, this.service, selected.Index, selected.Id);
            this.service.ReadAllProperties(user);
            this.propertyGrid.SelectedObject = user;
        }

        private void AddUser()
        {
            if (this.service == null)
                return;

            var created = this.service.CreateUser();
            this.FillUsers();
            var item = this.usersListView.Items.Cast<ListViewItem>().FirstOrDefault(i => ((CommonUserListItem)i.Tag).Id == created.Id);
            if (item != null)
                item.Selected = true;
        }

        private void DeleteSelectedUser()
        {
            var selected = this.SelectedUser;
            if (selected == null)
                return;

            bool Confirm(int panels) => MessageBox.Show(this, $"{Properties.Resources.CommonUsersDetach}: {panels}", Properties.Resources.ConfirmTitle,
                MessageBoxButtons.OKCancel, MessageBoxIcon.Question) == DialogResult.OK;

            if (this.service.DeleteUser(selected.Id, selected.Index, Confirm))
                this.FillUsers();
        }

        private void WriteUsers()
        {
            if (this.service == null)
                return;

            using (var confirm = new CommonUsersConfirmWrite(this.plugins, this.appSession, this.service.GetWriteUsersDevices()))
            {
                if (confirm.ShowDialog(this) == DialogResult.OK)
                    this.service.WriteUsers();
            }
        }

        /// <summary>
        /// Runs an action of the form; a failure is logged and shown.
        /// </summary>
        private void Run(Action action)
        {
            try
            {
                action();
            }
            catch (Exception ex)
            {
                if (this.failureLog.LogOn)
                    this.failureLog.Write($"GUIClient.CommonUserEditorForm.{action.Method.Name}() FAILED. Exception: {ex}");
                MessageBox.Show(this, ex.Message, Properties.Resources.ErrorTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
    }
}
