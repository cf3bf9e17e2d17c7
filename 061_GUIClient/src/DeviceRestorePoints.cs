/*
 * Shows a modal dialog listing one device's restore points from the database, with the device's
 * plugin display name and description at the top. Manage builds the form, shows it and acts on how
 * it closed: the Create button (OK) asks for a name and calls the create callback, and the Restore
 * button (Yes) asks for confirmation and calls restore with the selected point. Remove, compare
 * and export run while the dialog stays open; remove deletes the database rows in one transaction,
 * then drops the items from the list. Each button's enabled state combines a site-scoped
 * permission with the selection count, and is recomputed whenever the selection changes.
 */
using GUIClient.Api;
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using RalroLin.Api;
using UdPluginApi;
using UdPluginApi.Data;
using UdPluginApi.Framework;
using UdPluginApi.Plugin;
using UdPluginApi.Utilities;
using ZalvaRel;
using ZalvaRel.Extensions;
using ZalvaRel.IoC;

namespace GUIClient
{
    internal sealed partial class DeviceRestorePoints : Form
    {
        private readonly IHelpFile helpFile;
        private readonly IUdDbConnectionFactory appDbFactory;
        private readonly IUdFailureLog failureLog;
        private readonly ConfigurationConfig.Api.IAuthorizationManager authorizationManager;
        private readonly ILog log;
        /// <summary>
        /// Sorts the list on header clicks; column 0 gets a date exception so timestamps sort by
        /// time rather than by their formatted text.
        /// </summary>
        private readonly ListViewItemComparer comparer;
        private readonly Int32 deviceIdentifier;
        /// <summary>
        /// Both callbacks receive the device identifier and then the restore point's database ID
        /// taken from the item Tag.
        /// </summary>
        private readonly Action<Int32, Int32> compare;
        private readonly Action<Int32, Int32> export;

        private DeviceRestorePoints(IHelpFile helpFile, IUdDbConnectionFactory appDbFactory, IRunningPlugins plugins, IUdFailureLog failureLog, ConfigurationConfig.Api.IAuthorizationManager authorizationManager, ILog log, Int32 deviceIdentifier, Action<Int32, Int32> compare, Action<Int32, Int32> export)
        {
            this.helpFile = helpFile;
            this.appDbFactory = appDbFactory;
            this.failureLog = failureLog;
            this.authorizationManager = authorizationManager;
            this.log = log;
            this.deviceIdentifier = deviceIdentifier;
            this.compare = compare;
            this.export = export;

            // The comparer is built before InitializeComponent, but it can only be attached to
            // listView afterwards, once the control exists.
            this.comparer = new ListViewItemComparer(failureLog);

            InitializeComponent();

            this.listView.ListViewItemSorter = comparer;
            this.comparer.AddException(0, CompareDatesInListView);

            // The list is filled before UpdateControls runs; with nothing selected, that first
            // call leaves Remove, Restore, Compare and Export disabled.
            InitializeContents(plugins);
            UpdateControls();
        }

        /// <summary>
        /// Reads the Tag of the first selected item and throws if nothing is selected; callers rely
        /// on the buttons being enabled only when exactly one item is selected.
        /// </summary>
        private Int32 SelectedRestorePoint { get => (Int32)this.listView.SelectedItems[0].Tag; }

        /// <summary>
        /// The create and restore callbacks run after the dialog has closed but before it is
        /// disposed, so SelectedRestorePoint can still be read. Any other result, such as Cancel,
        /// does nothing.
        /// </summary>
        internal static void Manage(IHelpFile helpFile, IUdDbConnectionFactory appDbFactory, IRunningPlugins plugins, IUdFailureLog failureLog, ConfigurationConfig.Api.IAuthorizationManager authorizationManager, ILog log, Int32 deviceIdentifier, Action<Int32, String, UdRestoreType> create, Action<Int32, Int32> restore, Action<Int32, Int32> compare, Action<Int32, Int32> export)
        {
            using (var form = new DeviceRestorePoints(helpFile, appDbFactory, plugins, failureLog, authorizationManager, log, deviceIdentifier, compare, export))
            {
                switch (form.ShowDialog())
                {
                    case DialogResult.OK:
                        // A null name means the naming prompt was abandoned, so no restore point
                        // is created.
                        var name = CreateDeviceRestorePoint.GetName();

                        if (name is not null)
                        {
                            create(deviceIdentifier, name, UdRestoreType.Manual);
                        }

                        return;

                    case DialogResult.Yes:
                        // The restore runs only after a second, explicit Yes in this message box.
                        if (MessageBox.Show(Properties.Resources.DeviceRestoreConfirmation, Properties.Resources.WarningTitle, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                        {
                            restore(deviceIdentifier, form.SelectedRestorePoint);
                        }

                        return;
                }
            }
        }

        /// <summary>
        /// Compares the DateTime kept in SubItems[0].Tag instead of the displayed text, because
        /// "f"-formatted strings in most cultures would not sort chronologically.
        /// </summary>
        private static Int32 CompareDatesInListView(ListViewItem leftItem, ListViewItem rightItem)
        {
            return DateTime.Compare((DateTime)leftItem.SubItems[0].Tag, (DateTime)rightItem.SubItems[0].Tag);
        }

        /// <summary>
        /// Runs two queries on one connection and command. The first reads the device's plugin type
        /// and name; Single throws unless exactly one running plugin matches that type. The second
        /// loads the device's backups, newest first.
        /// </summary>
        private void InitializeContents(IRunningPlugins plugins)
        {
            using (var dbConnection = this.appDbFactory.CreateConnection())
            using (var command = dbConnection.CreateCommand())
            {
                command.CommandText = "SELECT [TYPE], [DISPLAYED_NAME] FROM $DEVICES$ WHERE [ID]=@ID";

                command.AddParameter("@ID", DbType.Int32).Value = this.deviceIdentifier;

                using (var reader = command.ExecuteReader())
                {
                    reader.Read();

                    var pluginId = reader.GetByte(0);
                    var plugin = plugins.Single(p => p.PluginIdentifier == pluginId).Resolve<IUdPluginInfo>();

                    textBoxDeviceType.Text = plugin.GetDisplayName();
                    textBoxDeviceDescription.Text = reader.GetString(1);
                }

                // The parameter collection is cleared before the command is reused, so @ID is not
                // added twice.
                command.Parameters.Clear();
                command.CommandText = "SELECT B.[ID], B.[CREATION_DATE], B.[DESCRIPTION] FROM [SYS_DEVICE_BACKUP] B WHERE B.[PANEL_ID]=@ID ORDER BY B.[CREATION_DATE] DESC";
                command.AddParameter("@ID", DbType.Int32).Value = this.deviceIdentifier;

                using (var reader = command.ExecuteReader())
                {
                    while (reader.Read())
                    {

                        // The item Tag holds the backup ID that remove, restore, compare and
                        // export all use.
                        var item = new ListViewItem
                        {
                            Tag = reader.GetInt32(0)
                        };
                        // The stored date is shown in local time. The same DateTime is kept in the
                        // Tag for sorting, while the text uses the current culture's full date and
                        // short time pattern.
                        var localTime = reader.GetDateTime(1).ToLocalTime();
                        item.SubItems[0].Tag = localTime;
                        item.Text = localTime.ToString("f", CultureInfo.CurrentCulture);
                        item.SubItems.Add(reader.GetString(2));
                        this.listView.Items.Add(item);             
                    }
                }
            }
        }

        private void UpdateControls()
        {
            // The site is looked up again on every call, so each selection change queries the
            // database.
            var site = DeviceSiteMapping.GetSite(this.appDbFactory, this.deviceIdentifier);
            // Remove accepts any non-empty selection, while the other three need exactly one item.
            // For example, with two items selected, only Remove can be enabled.
            this.buttonRemove.Enabled = this.authorizationManager.IsAuthorized(UdPermissionType.RestorePointsConfig, false, site) && this.listView.SelectedItems.Count > 0;
            this.buttonRestore.Enabled = this.authorizationManager.IsAuthorized(UdPermissionType.DevicesRestore, false, site) && this.listView.SelectedItems.Count == 1;
            this.buttonCompare.Enabled = this.authorizationManager.IsAuthorized(UdPermissionType.DevicesCompare, false, site) && this.listView.SelectedItems.Count == 1;
            this.buttonExport.Enabled = this.authorizationManager.IsAuthorized(UdPermissionType.DevicesBackupExport, false, site) && this.listView.SelectedItems.Count == 1;
        }

        private void RemoveSelectedRestorePoints()
        {
            try
            {
                this.listView.BeginUpdate();

                // The selection is copied first because SelectedItems shrinks as items are removed
                // from the list.
                var restorePoints = new List<ListViewItem>();

                foreach (ListViewItem item in this.listView.SelectedItems)
                {
                    restorePoints.Add(item);
                }

                using (var dbConnection = this.appDbFactory.CreateConnection())
                using (var dbTransaction = dbConnection.BeginTransaction())
                using (var command = dbConnection.CreateCommand())
                {
                    command.Transaction = dbTransaction;
                    command.CommandText = "DELETE FROM SYS_DEVICE_BACKUP WHERE ID=@ID";

                    // One parameter object is reused, and its value is swapped before each delete.
                    var pId = command.AddParameter("@ID", DbType.Int32);

                    foreach (var restorePoint in restorePoints)
                    {
                        pId.Value = restorePoint.Tag;
                        command.ExecuteNonQuery();
                    }

                    // All deletes commit together. List items are removed only after the commit,
                    // so if any delete throws, the list stays as it was.
                    dbTransaction.Commit();
                }

                foreach (var restorePoint in restorePoints)
                {
                    restorePoint.Remove();
                }

                // One log entry is written for the whole batch, whatever number of points was
                // removed.
                this.log.Add(new LogEvent(983169, Program.ApplicationPlugin, UdLogSeverity.Information, "[" + textBoxDeviceDescription.Text + "] " + Properties.Resources.restorePointRemoved));
            }

            finally
            {
                // EndUpdate sits in finally so a failed delete does not leave the list with
                // drawing suspended.
                this.listView.EndUpdate();
            }
        }

        private void SortItems(Object? sender, ColumnClickEventArgs e)
        {
            // The column is set on the comparer first, so the header icon reflects the comparer's
            // resulting SortOrder before the items are re-sorted.
            this.comparer.SetColumn(e.Column);
            this.listView.SetSortIcon(e.Column, this.comparer.SortOrder);
            this.listView.Sort();
        }

        private void UpdateControls(Object? sender, EventArgs e)
        {
            UpdateControls();
        }

        private void RemoveSelectedItems(Object? sender, EventArgs e)
        {
            // The permission is checked again at click time, not only through the button's enabled
            // state.
            if (!this.authorizationManager.IsAuthorized(UdPermissionType.RestorePointsConfig, false, DeviceSiteMapping.GetSite(this.appDbFactory, this.deviceIdentifier)))
            {
                return;
            }

            try
            {
                this.UseWaitCursor = true;
                RemoveSelectedRestorePoints();
            }

            catch(Exception ex) 
            {
                // The wait cursor is cleared before the error message is shown, not only in
                // finally, which runs after the message box closes.
                this.UseWaitCursor = false;

                if (this.failureLog.LogOn)
                {
                    this.failureLog.Write(String.Format("GUIClient.DeviceRestorePoints.RemoveSelectedItems FAILED. Exception: {0}", ex));
                }

                ex.ShowError();
            }

            finally 
            {
                this.UseWaitCursor = false;
            }   
        }

        private void CompareSelectedItem(Object? sender, EventArgs e) 
        {
            try
            {
                this.UseWaitCursor = true;
                this.compare(this.deviceIdentifier, this.SelectedRestorePoint);
            }

            catch (Exception ex) 
            {
                this.UseWaitCursor = false;

                if (this.failureLog.LogOn)
                {
                    this.failureLog.Write(String.Format("GUIClient.DeviceRestorePoints.CompareSelectedItem FAILED. Exception: {0}", ex));
                }

                ex.ShowError();
            }

            finally
            {
                this.UseWaitCursor = false;
                // Unlike export, compare refreshes the button states afterwards.
                UpdateControls();
            }
        }

        private void DeviceRestorePoints_Load(Object sender, EventArgs e)
        {
            // Points the help provider at the help file once the form loads.
            this.helpProvider1.HelpNamespace = this.helpFile.Location;
        }

        private void ExportSelectedBackup(Object? sender, EventArgs e) 
        {
            try
            {
                this.UseWaitCursor = true;
                this.export(this.deviceIdentifier, this.SelectedRestorePoint);
            }

            catch (Exception ex) 
            {
                this.UseWaitCursor = false;

                if (this.failureLog.LogOn)
                {
                    // The export failure entry also records the sender and event arguments.
                    this.failureLog.Write(String.Format("GUIClient.DeviceRestorePoints.ExportSelectedBackup( {0}, {1} ) FAILED. Exception: {2}", sender, e, ex));
                }

                ex.ShowError();
            }

            finally 
            {
                this.UseWaitCursor = false;
            }        
        }
    }
}
