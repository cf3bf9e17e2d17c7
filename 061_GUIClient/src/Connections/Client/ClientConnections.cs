/*
 * Shows and edits the stored client connections of one device, read from the CONNECTIONS table,
 * and returns the URI of the connection the user picks. Manage runs the form as a modal dialog and
 * returns a URI only when the dialog closes with DialogResult.Yes from the Connect button.
 * GetDefaultUri skips the dialog when the device has a default row, and Abort closes a dialog that
 * is open for a given device through the static openManager slot. Each list row keeps the same
 * layout: the item Tag holds the row ID, subitem 1 Tag holds the parsed connection data (null when
 * the stored URI could not be parsed), subitem 2 holds the details and subitem 3 holds the default
 * marker. UpdateControls reads this layout to enable or disable the buttons and the port
 * selection.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.IO.Ports;
using System.Linq;
using System.Windows.Forms;
using GUIClient.Api;
using RalroLin.Api;
using UdPluginApi.Framework;
using UdPluginApi.Plugin;
using UdPluginApi.Utilities;
using ZalvaRel;
using ZalvaRel.Extensions;
using ZalvaRel.IoC;

namespace GUIClient.Connections.Client
{
    internal class ClientConnections : Form
	{
        /// <summary>
        /// Returned instead of the stored URI whenever a row's OH_CALLBACK flag is set, both in
        /// GetDefaultUri and in Manage.
        /// </summary>
        public static string OHCallbackUri = @"tcp.ip:\OHCALLBACK";

        private readonly IHelpFile helpFile;
        private readonly IUdDbConnectionFactory appDbFactory;
        private readonly IUdFailureLog failureLog;
        private readonly ILog log;

        /// <summary>
        /// Holds one pair of device ID and the dialog shown for it. Manage sets it only while
        /// ShowDialog runs and then resets it to the default pair (key 0, null form). Abort reads
        /// it to find the dialog to close.
        /// </summary>
        private static KeyValuePair<int, Form> openManager;

        /// <summary>
        /// Sorts listView. It is reset before items are added or edited and takes the clicked
        /// column in SortItems.
        /// </summary>
        private readonly ListViewItemComparer comparer;
        private readonly IGuiServiceManager serviceManager;
        /// <summary>
        /// Row ID in the DEVICES table, used to filter every CONNECTIONS query by DEVICE_ID and as
        /// the owner of new rows.
        /// </summary>
        private readonly int deviceIdentifier;
        /// <summary>
        /// Built in InitializeContents from the device's plugin. It is passed to each
        /// ClientConnectionEditor and used to get customized type descriptions.
        /// </summary>
        private RalroLin.Api.DefaultParameters defaultParameters;

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.ListView listView;
        private System.Windows.Forms.ColumnHeader columnHeaderDescription;
        private System.Windows.Forms.ColumnHeader columnHeaderType;
        private System.Windows.Forms.Button buttonAdd;
        private System.Windows.Forms.Button buttonEdit;
        private System.Windows.Forms.Button buttonRemove;
        private System.Windows.Forms.Label labelDeviceInfo;
        private System.Windows.Forms.TextBox textBoxDeviceInfo;
        private System.Windows.Forms.ComboBox comboBoxSerialPort;
        private System.Windows.Forms.Label labelSerialPort;
        private System.Windows.Forms.Button buttonConnect;
        private System.Windows.Forms.Button buttonClose;
        private HelpProvider helpProvider1;
        private System.Windows.Forms.ColumnHeader columnHeaderDetails;
        private System.Windows.Forms.ColumnHeader Default;
        private ContextMenuStrip setDefault;
        private System.Windows.Forms.ToolStripMenuItem SetAsDefailtMenuItem;

        /// <summary>
        /// InitializeComponent must run before helpProvider1 and listView are touched.
        /// InitializeContents then fills the list and defaultParameters, and UpdateControls(false)
        /// sets the button state for an empty selection.
        /// </summary>
        private ClientConnections(IHelpFile helpFile, IUdDbConnectionFactory appDbFactory, IRunningPlugins plugins, IUdEnvironmentInfo environmentInfo, IUdFailureLog failureLog, ILog log, IGuiServiceManager serviceManager, int deviceIdentifier)
        {
            this.helpFile = helpFile;
            this.appDbFactory = appDbFactory;
            this.failureLog = failureLog;
            this.log = log;
            this.serviceManager = serviceManager;
            this.deviceIdentifier = deviceIdentifier;

            this.comparer = new ListViewItemComparer(failureLog);

            InitializeComponent();
            this.helpProvider1.HelpNamespace = helpFile.Location;
            this.listView.ListViewItemSorter = this.comparer;

            this.InitializeContents(plugins);

            // In multiuser mode the port controls are only hidden. UpdateControls still changes
            // their Enabled state.
            if (environmentInfo.IsMultiuser)
            {
                this.comboBoxSerialPort.Visible = false;
                this.labelSerialPort.Visible = false;
            }

            this.UpdateControls(false);
        }

        /// <summary>
        /// Returns one pair per row of the device whose URI is not empty. Each value array holds
        /// the description, the DEF flag and a constant false. A stored string that new Uri cannot
        /// parse throws and ends the whole call.
        /// </summary>
        internal static List<KeyValuePair<Uri, object[]>> GetAllUri(IUdDbConnectionFactory appDbFactory, int deviceIdentifier)
        {
            using (IDbConnection dbConnection = appDbFactory.CreateConnection())
            using (IDbCommand command = dbConnection.CreateCommand())
            {
                List<KeyValuePair<Uri, object[]>> uris = new List<KeyValuePair<Uri, object[]>>();
                command.CommandText = "SELECT [URI],[DESCRIPTION],[DEF] FROM [CONNECTIONS] WHERE [DEVICE_ID]=@ID";
                command.AddParameter("@ID", DbType.Int32).Value = deviceIdentifier;
                using (IDataReader reader = command.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        var uri = reader.GetString(0);
                        if (!string.IsNullOrEmpty(uri))
                        {
                            uris.Add(new KeyValuePair<Uri, object[]>(new Uri(uri), new object[] { reader.GetString(1), reader.GetBoolean(2), false }));
                        }
                    }
                    return uris;
                }
            }
        }

        /// <summary>
        /// Returns a URI without showing UI when the device has a row with DEF = 1. Only the first
        /// such row is read. If no default row exists, or its URI is empty and OH_CALLBACK is not
        /// set, it falls back to Manage, which may return null.
        /// </summary>
        internal static Uri GetDefaultUri(IHelpFile helpFile, IUdDbConnectionFactory appDbFactory, IRunningPlugins plugins, IUdEnvironmentInfo environmentInfo, IUdFailureLog failureLog, ILog log, IGuiServiceManager serviceManager, int deviceIdentifier)
        {
            using (IDbConnection dbConnection = appDbFactory.CreateConnection())
            using (IDbCommand command = dbConnection.CreateCommand())
            {
                command.CommandText = "SELECT [URI], [OH_CALLBACK] FROM [CONNECTIONS] WHERE [DEVICE_ID]=@ID AND [DEF] = 1";
                command.AddParameter("@ID", DbType.Int32).Value = deviceIdentifier;
                using (IDataReader reader = command.ExecuteReader())
                {
                    if (reader.Read())
                    {
                        string data = reader.GetString(0);
                        // OH_CALLBACK can be NULL. The DBNull check must come first because
                        // GetBoolean throws on a NULL value, and NULL is treated as false.
                        if (reader.GetValue(1) != DBNull.Value && reader.GetBoolean(1))
                        {
                            return new Uri(OHCallbackUri);
                        }
                        if (!string.IsNullOrEmpty(data))
                        {
                            return new Uri(data);
                        }
                    }
                }
            }
            // Reached when no default row was found or its URI was empty. The user then picks a
            // connection in the dialog.
            return Manage(helpFile, appDbFactory, plugins, environmentInfo, failureLog, log, serviceManager, deviceIdentifier);
        }

        /// <summary>
        /// Does nothing unless the open dialog belongs to deviceIdentifier. The static field is
        /// copied once into a local so the key check and the form read use the same pair. Setting
        /// DialogResult closes the modal form, and because Abort is not Yes, Manage returns null.
        /// </summary>
        internal static void Abort(int deviceIdentifier)
        {
            var kvp = openManager;
            if (kvp.Key == deviceIdentifier)
            {
                var form = kvp.Value;
                if (form != null)
                {
                    form.DialogResult = DialogResult.Abort;
                }
            }
        }

        /// <summary>
        /// Returns null for Close, Abort or any result other than Yes. Connect is enabled only when
        /// exactly one row with parsed data is selected, so the later SelectedItems[0] and the cast
        /// of its Tag rely on that state.
        /// </summary>
        internal static Uri Manage(IHelpFile helpFile, IUdDbConnectionFactory appDbFactory, IRunningPlugins plugins, IUdEnvironmentInfo environmentInfo, IUdFailureLog failureLog, ILog log, IGuiServiceManager serviceManager, int deviceIdentifier)
        {
            using (ClientConnections form = new ClientConnections(helpFile, appDbFactory, plugins, environmentInfo, failureLog, log, serviceManager, deviceIdentifier))
            {
                try
                {
                    // Registered before ShowDialog so Abort can reach the form while it is modal.
                    // The finally block clears the slot even if ShowDialog throws.
                    openManager = new KeyValuePair<int, Form>(deviceIdentifier, form);
                    if (form.ShowDialog() != DialogResult.Yes)
                    {
                        return null;
                    }
                }
                finally
                {
                    openManager = default(KeyValuePair<int, Form>);
                }
                // Runs after the dialog closed but before the using block disposes the form, so
                // the selection and the combo text can still be read.
                var data = (RalroLin.Connection.Data.ClientConnectionData)form.listView.SelectedItems[0].SubItems[1].Tag;
                if (data.OHCallback)
                {
                    return new Uri(OHCallbackUri);
                }
                // The cast holds because UpdateControls enables the combo only when the selected
                // Tag's exact type is SerialClientConnectionData. The chosen port is written into
                // the data before its Uri is returned.
                if (form.comboBoxSerialPort.Enabled)
                {
                    ((RalroLin.Connection.Data.SerialClientConnectionData)data).Port = form.comboBoxSerialPort.Text;
                }
                return data.Uri;
            }
        }

        /// <summary>
        /// Asks the service manager for the modem network IDs before showing the editor. On OK it
        /// inserts a row and adds a matching list item. Cancel leaves the database and the list
        /// unchanged.
        /// </summary>
        private async System.Threading.Tasks.Task AddNewConnectionAsync()
        {
            using (ClientConnectionEditor editor = new ClientConnectionEditor(this.helpFile, this.failureLog, this.defaultParameters, this.textBoxDeviceInfo.Text, false))
            {
                var communicationIds = await this.serviceManager.GetAvailableModemNetworkIdentifiersAsync();
                editor.SetupModemGroups(communicationIds);

                if (editor.ShowDialog() == DialogResult.OK)
                {
                    using (IDbConnection dbConnection = this.appDbFactory.CreateConnection())
                    using (IDbCommand command = dbConnection.CreateCommand())
                    {
                        // The new row becomes the default only when no existing item shows the
                        // true marker. An empty list gives isDef false, so DEF is stored as true;
                        // a list with a default gives DEF false.
                        bool isDef = false;
                        if (this.listView.Items.Count > 0)
                        {
                            foreach (var existingItem in this.listView.Items)
                            {
                                isDef = ((ListViewItem)existingItem).SubItems[3].Text.Equals(true.ToDefString());
                                if (isDef)
                                {
                                    break;
                                }
                            }
                        }

                        command.CommandText = "INSERT INTO [CONNECTIONS] ([DEVICE_ID], [DESCRIPTION], [URI], [DEF], [OH_CALLBACK]) VALUES (@DEVICE, @DESCRIPTION, @URI, @DEF, @OHCALLBACK)";
                        command.AddParameter("@DEVICE", DbType.Int32).Value = this.deviceIdentifier;
                        command.AddParameter("@DESCRIPTION", DbType.String).Value = editor.Description;
                        command.AddParameter("@URI", DbType.String).Value = editor.ConnectionString.ToString();
                        command.AddParameter("@DEF", DbType.Boolean).Value = !isDef;
                        command.AddParameter("@OHCALLBACK", DbType.Boolean).Value = editor.OHCallback;
                        command.ExecuteNonQuery();
                        ListViewItem item = new ListViewItem();
                        // The command and its connection are reused for SELECT @@IDENTITY so it
                        // returns the ID created by the INSERT above. The old parameters are
                        // cleared first.
                        command.Parameters.Clear();
                        command.CommandText = "SELECT @@IDENTITY";
                        // ExecuteScalar returns an object, so Convert turns it into the int that
                        // later queries cast back from item.Tag.
                        item.Tag = Convert.ToInt32(command.ExecuteScalar());
                        item.Text = editor.Description;
                        ListViewItem.ListViewSubItem subItem = null;
                        // The row is already saved at this point. If parsing fails, the item gets
                        // empty type and details and a null Tag, which keeps Edit and Connect
                        // disabled for it.
                        try
                        {
                            var data = RalroLin.Connection.Data.ClientConnectionData.ValueOf(editor.ConnectionString);
                            item.SubItems.Add(data.GetCustomizedTypeDescription(this.defaultParameters) ?? data.TypeDescription).Tag = data;
                            subItem = item.SubItems.Add(data.ToString());
                            // For an OH-callback connection the details column shows the resource
                            // text, and the flag is copied onto the data so Manage returns
                            // OHCallbackUri for this row.
                            if (editor.OHCallback)
                            {
                                subItem.Text = GUIClient.Properties.Resources.OHCallback;
                                data.OHCallback = editor.OHCallback;
                            }
                        }
                        catch (Exception ex)
                        {
                            if (this.failureLog.LogOn)
                            {
                                this.failureLog.Write($"GUIClient.Connections.Client.ClientConnections.AddNewConnection() FAILED. Exception: {ex}");
                            }
                            // An invalid connection string is logged at Information level with its
                            // own event number. The exception detail goes to the failure log only
                            // when that log is on.
                            this.log.Add(new LogEvent(11929345, this.log.DefaultComponent, UdPluginApi.UdLogSeverity.Information, $"The connection string '{editor.ConnectionString}' is invalid."));
                            item.SubItems.Add(string.Empty).Tag = null;
                            item.SubItems.Add(string.Empty);
                        }
                        // Written in both branches so every item has subitem 3, which the default
                        // checks index directly.
                        item.SubItems.Add((!isDef).ToDefString());
                        this.comparer.Reset(listView);
                        this.listView.Items.Add(item);
                    }
                }
            }
        }

        /// <summary>
        /// The handler is async void, so it catches every exception from the task itself, writes it
        /// to the failure log when enabled and shows it to the user.
        /// </summary>
        private async void AddNewItem(object sender, EventArgs e)
        {
            try
            {
                await AddNewConnectionAsync();
            }
            catch (Exception ex)
            {
                if (this.failureLog.LogOn)
                {
                    this.failureLog.Write($"GUIClient.Connections.Client.ClientConnections.AddNewItem( {sender}, {e}) FAILED. Exception: {ex}");
                }
                ex.ShowError();
            }
        }


        /// <summary>
        /// Cancels the context menu unless exactly one item is selected, which lets
        /// SetAsDefailtMenuItem_Click use SelectedItems[0].
        /// </summary>
        private void contextMenuStrip1_Opening(object sender, CancelEventArgs e)
        {
            if (listView.SelectedItems.Count > 1 || listView.SelectedItems.Count == 0)
            {
                e.Cancel = true;
            }
        }

        /// <summary>
        /// Expects exactly one selected item, which UpdateControls ensures by enabling Edit only
        /// then. The current values are reloaded from the database by row ID rather than taken from
        /// the list. If the row no longer exists it throws, and EditSelectedItem shows the error.
        /// DEF is never changed here.
        /// </summary>
        private async System.Threading.Tasks.Task EditSelectedConnection()
        {
            ListViewItem selectedItem = this.listView.SelectedItems[0];
            int connectionIdentifier = (int)selectedItem.Tag;
            using (ClientConnectionEditor editor = new ClientConnectionEditor(helpFile, failureLog, defaultParameters, this.textBoxDeviceInfo.Text, false))
            {
                var communicationIds = await this.serviceManager.GetAvailableModemNetworkIdentifiersAsync();
                editor.SetupModemGroups(communicationIds);

                using (IDbConnection dbConnection = appDbFactory.CreateConnection())
                using (IDbCommand command = dbConnection.CreateCommand())
                {
                    command.CommandText = "SELECT [DESCRIPTION], [URI], [OH_CALLBACK] FROM [CONNECTIONS] WHERE [ID]=@ID";
                    command.AddParameter("@ID", DbType.Int32).Value = connectionIdentifier;
                    using (IDataReader reader = command.ExecuteReader())
                    {
                        if (!reader.Read())
                        {
                            throw new ArgumentNullException("item.Tag");
                        }
                        editor.Description = reader.GetString(0);
                        editor.ConnectionString = new Uri(reader.GetString(1));
                        // A NULL OH_CALLBACK leaves the editor's own OHCallback value unchanged.
                        if (reader.GetValue(2) != DBNull.Value)
                        {
                            editor.OHCallback = reader.GetBoolean(2);
                        }
                    }
                }
                // Cancelling returns before any database write, so the row and the list item stay
                // as they were.
                if (editor.ShowDialog() != DialogResult.OK)
                {
                    return;
                }
                using (IDbConnection dbConnection = appDbFactory.CreateConnection())
                using (IDbCommand command = dbConnection.CreateCommand())
                {
                    command.CommandText = "UPDATE [CONNECTIONS] SET [DESCRIPTION]=@DESCRIPTION, [URI]=@URI, [OH_CALLBACK]=@OHCALLBACK WHERE [ID]=@ID";
                    command.AddParameter("@ID", DbType.Int32).Value = connectionIdentifier;
                    command.AddParameter("@DESCRIPTION", DbType.String).Value = editor.Description;
                    command.AddParameter("@URI", DbType.String).Value = editor.ConnectionString.ToString();
                    command.AddParameter("@OHCALLBACK", DbType.Boolean).Value = editor.OHCallback;
                    command.ExecuteNonQuery();
                }
                selectedItem.Text = editor.Description;
                // The row has already been updated. A URI that fails to parse leaves the type and
                // details empty and the Tag null.
                try
                {
                    var data = RalroLin.Connection.Data.ClientConnectionData.ValueOf(editor.ConnectionString);
                    selectedItem.SubItems[1].Text = data.TypeDescription;
                    selectedItem.SubItems[1].Tag = data;
                    selectedItem.SubItems[2].Text = data.ToString();
                    if (editor.OHCallback)
                    {
                        selectedItem.SubItems[2].Text = GUIClient.Properties.Resources.OHCallback;
                        data.OHCallback = editor.OHCallback;
                    }
                }
                catch (Exception ex)
                {
                    if (this.failureLog.LogOn)
                    {
                        this.failureLog.Write($"GUIClient.Connections.Client.ClientConnections.EditSelectedConnection() FAILED. Exception: {ex}");
                    }
                    this.log.Add(new LogEvent(11929346, this.log.DefaultComponent, UdPluginApi.UdLogSeverity.Information, $"The connection string '{editor.ConnectionString}' is invalid."));
                    selectedItem.SubItems[1].Text = string.Empty;
                    selectedItem.SubItems[1].Tag = null;
                    selectedItem.SubItems[2].Text = string.Empty;
                }

                this.comparer.Reset(listView);
                // Repaints only the edited row. Its position in the sort order is not changed
                // here.
                this.listView.RedrawItems(selectedItem.Index, selectedItem.Index, false);
            }
        }

        /// <summary>
        /// Like AddNewItem: it turns any exception from the async edit into a failure-log entry and
        /// an error message.
        /// </summary>
        private async void EditSelectedItem(object sender, EventArgs e)
        {
            try
            {
                await EditSelectedConnection();
            }
            catch (Exception ex)
            {
                if (this.failureLog.LogOn)
                {
                    this.failureLog.Write($"GUIClient.Connections.Client.ClientConnections.EditSelectedItem( {sender}, {e} ) FAILED. Exception: {ex}");
                }
                ex.ShowError();
            }
        }

        /// <summary>
        /// Fills the port list with the local serial port names in current-culture order, then
        /// loads the device and its connections. The device row must exist, because the result of
        /// the first Read is not checked before GetByte.
        /// </summary>
        private void InitializeContents(IRunningPlugins plugins)
        {
            string[] ports = SerialPort.GetPortNames();
            Array.Sort(ports, StringComparer.CurrentCulture);
            this.comboBoxSerialPort.Items.AddRange(ports);

            using (IDbConnection dbConnection = appDbFactory.CreateConnection())
            using (IDbCommand command = dbConnection.CreateCommand())
            {
                command.CommandText = "SELECT [TYPE], [DISPLAYED_NAME] FROM $DEVICES$ WHERE [ID]=@ID";
                command.AddParameter("@ID", DbType.Int32).Value = this.deviceIdentifier;
                using (IDataReader reader = command.ExecuteReader())
                {
                    reader.Read();
                    byte pluginIdentifier = reader.GetByte(0);
                    // Single throws unless exactly one running plugin has the device's type. If
                    // that plugin cannot resolve IUdDefaultParameters, the array holds one null
                    // entry.
                    defaultParameters = new RalroLin.Api.DefaultParameters(new IUdDefaultParameters[]
                    {
                        plugins.Single(p => p.PluginIdentifier == pluginIdentifier).TryResolve(out IUdDefaultParameters defaults) ? defaults : null
                    });
                    this.textBoxDeviceInfo.Text = reader.GetString(1);
                }
                command.Parameters.Clear();
                // Each connection row becomes one list item whose Tag is the row ID, which edit,
                // remove and set-default later use in their queries.
                command.CommandText = "SELECT [ID], [URI], [DESCRIPTION], [DEF], [OH_CALLBACK] FROM [CONNECTIONS] WHERE [DEVICE_ID]=@ID";
                command.AddParameter("@ID", DbType.Int32).Value = this.deviceIdentifier;
                using (IDataReader reader = command.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        ListViewItem item = new ListViewItem();
                        item.Tag = reader.GetInt32(0);
                        item.Text = reader.GetString(2);
                        string data = reader.GetString(1);
                        ListViewItem.ListViewSubItem subItem = null;
                        try
                        {
                            // new Uri is inside the try, so a malformed string is handled the same
                            // way as a URI that ValueOf rejects.
                            var element = RalroLin.Connection.Data.ClientConnectionData.ValueOf(new Uri(data));
                            item.SubItems.Add(element.GetCustomizedTypeDescription(this.defaultParameters) ?? element.TypeDescription).Tag = element;
                            subItem = item.SubItems.Add(element.ToString());
                            item.SubItems.Add(reader.GetBoolean(3).ToDefString());                           
                            {
                                // OH_CALLBACK may be NULL. Only a non-NULL true value switches the
                                // details text and marks the data.
                                object val = reader.GetValue(4);
                                if (val != DBNull.Value && Convert.ToBoolean(val))
                                {
                                    subItem.Text = GUIClient.Properties.Resources.OHCallback;
                                    element.OHCallback = Convert.ToBoolean(val);
                                }
                            }                          
                        }
                        catch (Exception ex)
                        {
                            if (this.failureLog.LogOn)
                            {
                                this.failureLog.Write($"GUIClient.Connections.Client.ClientConnections.InitializeContents() FAILED. Exception: {ex}");
                            }
                            // Logged at Error level here, unlike the Information level used for
                            // add and edit.
                            this.log.Add(new LogEvent(11929344, this.log.DefaultComponent, UdPluginApi.UdLogSeverity.Error, "The connection string '" + data + "' is invalid."));
                            // Unparsed rows show "Not supported" with the raw URI as details, and
                            // a null Tag that keeps Edit and Connect disabled for them.
                            item.SubItems.Add("Not supported").Tag = null;
                            item.SubItems.Add(data);
                            item.SubItems.Add(reader.GetBoolean(3).ToDefString());
                        }
                        this.listView.Items.Add(item);
                    }
                }
            }
        }

        /// <summary>
        /// Deletes the selected rows in one transaction and removes their items only after the
        /// commit. The selection is copied first because removing items changes SelectedItems.
        /// </summary>
        private void RemoveSelectedConnections()
        {
            try
            {
                this.listView.BeginUpdate();
                List<ListViewItem> removedItems = new List<ListViewItem>();

                foreach (ListViewItem itm in listView.SelectedItems)
                {
                    removedItems.Add(itm);
                }

                using (IDbConnection dbConnection = this.appDbFactory.CreateConnection())
                {
                    using (IDbTransaction transaction = dbConnection.BeginTransaction())
                    {
                        using (IDbCommand command = dbConnection.CreateCommand())
                        {
                            command.Transaction = transaction;
                            command.CommandText = "DELETE FROM [CONNECTIONS] WHERE ID=@ID";
                            // One parameter object is reused, and its value is replaced for each
                            // deleted ID.
                            IDbDataParameter parameter = command.AddParameter("@ID", DbType.Int32);
                            foreach (var item in removedItems)
                            {
                                parameter.Value = item.Tag;
                                command.ExecuteNonQuery();
                            }
                        }
                        // If any DELETE throws before this point, the transaction is disposed
                        // without a commit and the deletions are rolled back.
                        transaction.Commit();
                    }
                }
                foreach (ListViewItem item in removedItems)
                {
                    item.Remove();
                }
            }
            finally
            {
                // Runs even when the delete failed. If items remain and none shows the default
                // marker, the first item in display order becomes the default. For example,
                // removing the default of three rows makes the new row 0 the default.
                if (listView.Items.Count > 0)
                {
                    bool isDef = false;
                    foreach (var item in listView.Items)
                    {
                        isDef = ((ListViewItem)item).SubItems[3].Text.Equals(true.ToDefString());
                        if (isDef) { break; }
                    }

                    if (!isDef)
                    {
                        SetAsDefault(listView.Items[0]);
                    }
                }
                // Balances the BeginUpdate at the start of the try, even on failure.
                this.listView.EndUpdate();
            }
        }

        private void RemoveSelectedItems(object sender, EventArgs e)
        {
            try
            {
                RemoveSelectedConnections();
            }
            catch (Exception ex)
            {
                if (this.failureLog.LogOn)
                {
                    this.failureLog.Write($"GUIClient.Connections.Client.ClientConnections.RemoveSelectedItems( {sender}, {e} ) FAILED. Exception: {ex}");
                }
                ex.ShowError();
            }
        }

        /// <summary>
        /// Exactly one item is selected here because the menu's Opening handler cancels otherwise.
        /// </summary>
        private void SetAsDefailtMenuItem_Click(object sender, EventArgs e)
        {
            SetAsDefault(listView.SelectedItems[0]);
        }

        /// <summary>
        /// Clears DEF for all of the device's rows and sets it on one row in a single transaction,
        /// so either both updates apply or neither does. The marker column is updated only after
        /// the commit. A database exception propagates to the caller.
        /// </summary>
        private void SetAsDefault(ListViewItem item)
        {
            listView.BeginUpdate();

            try
            {
                using (IDbConnection dbConnection = appDbFactory.CreateConnection())
                using (IDbTransaction transaction = dbConnection.BeginTransaction())
                {
                    using (IDbCommand command = dbConnection.CreateCommand())
                    {
                        command.Transaction = transaction;
                        command.CommandText = "UPDATE [CONNECTIONS] SET DEF=0 WHERE DEVICE_ID=@DID";
                        command.AddParameter("@DID", DbType.Int32).Value = deviceIdentifier;
                        command.ExecuteNonQuery();

                        command.Parameters.Clear();
                        command.CommandText = "UPDATE [CONNECTIONS] SET DEF=1 WHERE ID=@ID";
                        command.AddParameter("@ID", DbType.Int32).Value = item.Tag;
                        command.ExecuteNonQuery();
                    }
                    transaction.Commit();
                }

                foreach (ListViewItem current in listView.Items)
                {
                    current.SubItems[3].Text = false.ToDefString();
                }
                item.SubItems[3].Text = true.ToDefString();
            }
            finally
            {
                listView.EndUpdate();
            }
        }

        /// <summary>
        /// The comparer takes the clicked column, the header icon shows its sort order, and Sort
        /// reorders the items.
        /// </summary>
        private void SortItems(object sender, ColumnClickEventArgs e)
        {
            this.comparer.SetColumn(e.Column);
            this.listView.SetSortIcon(e.Column, this.comparer.SortOrder);
            this.listView.Sort();
        }

        /// <summary>
        /// Remove needs at least one selected item. Edit and Connect need exactly one item whose
        /// data was parsed. The port combo is enabled only when ports exist and the data's exact
        /// type is SerialClientConnectionData.
        /// </summary>
        private void UpdateControls(bool selectionChanged)
        {
            this.buttonRemove.Enabled = listView.SelectedItems.Count > 0;

            if (listView.SelectedItems.Count != 1 || listView.SelectedItems[0].SubItems[1].Tag == null)
            {
                this.buttonEdit.Enabled = false;
                this.buttonConnect.Enabled = false;
                this.comboBoxSerialPort.Enabled = false;
                this.labelSerialPort.Enabled = false;
                return;
            }

            // GetType is compared exactly, so a subclass of SerialClientConnectionData is treated
            // as a non-serial connection.
            if (this.comboBoxSerialPort.Items.Count == 0 || listView.SelectedItems[0].SubItems[1].Tag.GetType() != typeof(RalroLin.Connection.Data.SerialClientConnectionData))
            {
                this.buttonEdit.Enabled = true;
                this.comboBoxSerialPort.Enabled = false;
                this.labelSerialPort.Enabled = false;
                this.buttonConnect.Enabled = true;
                return;
            }

            string port = ((RalroLin.Connection.Data.SerialClientConnectionData)listView.SelectedItems[0].SubItems[1].Tag).Port;

            this.buttonEdit.Enabled = true;
            this.comboBoxSerialPort.Enabled = true;
            this.labelSerialPort.Enabled = true;
            if (selectionChanged)
            {
                // Preselects the connection's stored port only on a list selection change. If the
                // stored port is "COM3" and only COM1 and COM4 exist, IndexOf gives -1 and Connect
                // stays off until the user picks a port.
                this.comboBoxSerialPort.SelectedIndex = this.comboBoxSerialPort.Items.IndexOf(port);
            }
            this.buttonConnect.Enabled = !(this.comboBoxSerialPort.SelectedIndex == -1);
        }

        /// <summary>
        /// Called when the port combo changes. Passing false keeps the user's port choice from
        /// being replaced by the stored port.
        /// </summary>
        private void UpdateControls(object sender, EventArgs e)
        {
            UpdateControls(false);
        }

        /// <summary>
        /// Called when the list selection changes. Passing true loads the newly selected
        /// connection's stored port into the combo.
        /// </summary>
        private void SeelctedIndexChanged(object sender, EventArgs e)
        {
            UpdateControls(true);
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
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
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ClientConnections));
            this.listView = new System.Windows.Forms.ListView();
            this.columnHeaderDescription = new System.Windows.Forms.ColumnHeader();
            this.columnHeaderType = new System.Windows.Forms.ColumnHeader();
            this.columnHeaderDetails = new System.Windows.Forms.ColumnHeader();
            this.Default = new System.Windows.Forms.ColumnHeader();
            this.setDefault = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.SetAsDefailtMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.buttonAdd = new System.Windows.Forms.Button();
            this.buttonEdit = new System.Windows.Forms.Button();
            this.buttonRemove = new System.Windows.Forms.Button();
            this.labelDeviceInfo = new System.Windows.Forms.Label();
            this.textBoxDeviceInfo = new System.Windows.Forms.TextBox();
            this.comboBoxSerialPort = new System.Windows.Forms.ComboBox();
            this.labelSerialPort = new System.Windows.Forms.Label();
            this.buttonConnect = new System.Windows.Forms.Button();
            this.buttonClose = new System.Windows.Forms.Button();
            this.helpProvider1 = new System.Windows.Forms.HelpProvider();
            this.setDefault.SuspendLayout();
            this.SuspendLayout();
            // 
            // listView
            // 
            resources.ApplyResources(this.listView, "listView");
            this.listView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeaderDescription,
            this.columnHeaderType,
            this.columnHeaderDetails,
            this.Default});
            this.listView.ContextMenuStrip = this.setDefault;
            this.listView.FullRowSelect = true;
            this.listView.HideSelection = false;
            this.listView.Name = "listView";
            this.helpProvider1.SetShowHelp(this.listView, ((bool)(resources.GetObject("listView.ShowHelp"))));
            this.listView.UseCompatibleStateImageBehavior = false;
            this.listView.View = System.Windows.Forms.View.Details;
            this.listView.ColumnClick += new System.Windows.Forms.ColumnClickEventHandler(this.SortItems);
            this.listView.SelectedIndexChanged += new System.EventHandler(this.SeelctedIndexChanged);
            // 
            // columnHeaderDescription
            // 
            resources.ApplyResources(this.columnHeaderDescription, "columnHeaderDescription");
            // 
            // columnHeaderType
            // 
            resources.ApplyResources(this.columnHeaderType, "columnHeaderType");
            // 
            // columnHeaderDetails
            // 
            resources.ApplyResources(this.columnHeaderDetails, "columnHeaderDetails");
            // 
            // Default
            // 
            resources.ApplyResources(this.Default, "Default");
            // 
            // setDefault
            // 
            this.setDefault.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.SetAsDefailtMenuItem});
            this.setDefault.Name = "setDefault";
            resources.ApplyResources(this.setDefault, "setDefault");
            this.setDefault.Opening += new System.ComponentModel.CancelEventHandler(this.contextMenuStrip1_Opening);
            // 
            // SetAsDefailtMenuItem
            // 
            this.SetAsDefailtMenuItem.Name = "SetAsDefailtMenuItem";
            resources.ApplyResources(this.SetAsDefailtMenuItem, "SetAsDefailtMenuItem");
            this.SetAsDefailtMenuItem.Click += new System.EventHandler(this.SetAsDefailtMenuItem_Click);
            // 
            // buttonAdd
            // 
            resources.ApplyResources(this.buttonAdd, "buttonAdd");
            this.buttonAdd.Name = "buttonAdd";
            this.buttonAdd.UseVisualStyleBackColor = true;
            this.buttonAdd.Click += new System.EventHandler(this.AddNewItem);
            // 
            // buttonEdit
            // 
            resources.ApplyResources(this.buttonEdit, "buttonEdit");
            this.buttonEdit.Name = "buttonEdit";
            this.buttonEdit.UseVisualStyleBackColor = true;
            this.buttonEdit.Click += new System.EventHandler(this.EditSelectedItem);
            // 
            // buttonRemove
            // 
            resources.ApplyResources(this.buttonRemove, "buttonRemove");
            this.buttonRemove.Name = "buttonRemove";
            this.buttonRemove.UseVisualStyleBackColor = true;
            this.buttonRemove.Click += new System.EventHandler(this.RemoveSelectedItems);
            // 
            // labelDeviceInfo
            // 
            resources.ApplyResources(this.labelDeviceInfo, "labelDeviceInfo");
            this.labelDeviceInfo.Name = "labelDeviceInfo";
            // 
            // textBoxDeviceInfo
            // 
            resources.ApplyResources(this.textBoxDeviceInfo, "textBoxDeviceInfo");
            this.textBoxDeviceInfo.Name = "textBoxDeviceInfo";
            this.textBoxDeviceInfo.ReadOnly = true;
            this.textBoxDeviceInfo.TabStop = false;
            // 
            // comboBoxSerialPort
            // 
            resources.ApplyResources(this.comboBoxSerialPort, "comboBoxSerialPort");
            this.comboBoxSerialPort.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxSerialPort.FormattingEnabled = true;
            this.comboBoxSerialPort.Name = "comboBoxSerialPort";
            this.comboBoxSerialPort.SelectedIndexChanged += new System.EventHandler(this.UpdateControls);
            // 
            // labelSerialPort
            // 
            resources.ApplyResources(this.labelSerialPort, "labelSerialPort");
            this.labelSerialPort.Name = "labelSerialPort";
            // 
            // buttonConnect
            // 
            resources.ApplyResources(this.buttonConnect, "buttonConnect");
            this.buttonConnect.DialogResult = System.Windows.Forms.DialogResult.Yes;
            this.buttonConnect.Name = "buttonConnect";
            this.buttonConnect.UseVisualStyleBackColor = true;
            // 
            // buttonClose
            // 
            resources.ApplyResources(this.buttonClose, "buttonClose");
            this.buttonClose.DialogResult = System.Windows.Forms.DialogResult.No;
            this.buttonClose.Name = "buttonClose";
            this.buttonClose.UseVisualStyleBackColor = true;
            // 
            // ClientConnections
            // 
            this.AcceptButton = this.buttonConnect;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.buttonClose;
            this.Controls.Add(this.buttonClose);
            this.Controls.Add(this.buttonConnect);
            this.Controls.Add(this.labelSerialPort);
            this.Controls.Add(this.comboBoxSerialPort);
            this.Controls.Add(this.textBoxDeviceInfo);
            this.Controls.Add(this.labelDeviceInfo);
            this.Controls.Add(this.buttonRemove);
            this.Controls.Add(this.buttonEdit);
            this.Controls.Add(this.buttonAdd);
            this.Controls.Add(this.listView);
            this.helpProvider1.SetHelpKeyword(this, resources.GetString("$this.HelpKeyword"));
            this.helpProvider1.SetHelpNavigator(this, ((System.Windows.Forms.HelpNavigator)(resources.GetObject("$this.HelpNavigator"))));
            this.Name = "ClientConnections";
            this.helpProvider1.SetShowHelp(this, ((bool)(resources.GetObject("$this.ShowHelp"))));
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.setDefault.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
    }
}
