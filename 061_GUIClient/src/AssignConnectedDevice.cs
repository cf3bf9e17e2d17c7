/*
 * Dialog that lets the user pick an existing device record to pair with a connected device
 * described by ServiceDeviceInfo. The candidates are the intersection of two id sets. The first
 * holds the devices that the plugin's probe finds for the system identifier and that the locker
 * reports as available to this session. The second holds database devices of the plugin type that
 * either have no UUID row or, with Show all checked, are offline. Each remaining id is looked up
 * for its name, site and customer and shown as a sortable row. The caller reads the button's
 * DialogResult and SelectedDevice.
 */
namespace GUIClient
{
   using System;
   using System.Collections.Generic;
   using System.ComponentModel;
   using System.Data;
   using System.Drawing;
   using System.Linq;
   using System.Windows.Forms;
   using RalroLin.Contract.CommunicationManager;
   using UdPluginApi;
   using UdPluginApi.Data;
   using UdPluginApi.Framework;
   using UdPluginApi.Plugin;
   using UdPluginApi.Utilities;
   using ZalvaRel;
   using ZalvaRel.Extensions;
   using ZalvaRel.IoC;
   using ConfigurationConfig.Api;
   using RalroLin.Api;

   internal class AssignConnectedDevice : Form
   {
      #region " Construction & Destruction "

      /// <summary>
      /// pluginData and systemIdentifier must be set before InitializeContent, because the first
      /// candidate load reads them. UpdateControls runs last so the buttons match the initial,
      /// unselected list.
      /// </summary>
      internal AssignConnectedDevice(IUdDbConnectionFactory appDbFactory,
         IRunningPlugins plugins, IApplicationSession appSession, IDeviceLocker deviceLocker, IUdFailureLog failureLog,
         IAuthorizationManager authorizationManager, ServiceDeviceInfo deviceInfo, IsDeviceOnlineDelegate validator)
      {
         this.appDbFactory = appDbFactory;
         this.appSession = appSession;
         this.deviceLocker = deviceLocker;
         this.authorizationManager = authorizationManager;
         this.comparer = new ListViewItemComparer(failureLog);

         this.InitializeComponent();

         this.imageList.Images.Add(SystemIcons.Warning);
         this.listView.SmallImageList = this.imageList;

         this.listView.ListViewItemSorter = this.comparer;

         this.pluginData = plugins.GetPlugin(deviceInfo.PluginType);
         this.systemIdentifier = deviceInfo.SystemIdentifier;
         this.InitializeContent(deviceInfo);
         this.isDeviceOnline = validator;
         this.UpdateControls();
      }
      #endregion
      #region " Public Properties "

      /// <summary>
      /// Throws unless exactly one row is selected; buttonOk is enabled only in that state. The Tag
      /// holds the device id stored by CreateAvailableDevices.
      /// </summary>
      internal Int32 SelectedDevice
      {
         get
         {
            if (this.listView.SelectedItems.Count != 1)
               throw new InvalidOperationException("Required selected one device in list view of devices.");
            return (Int32)this.listView.SelectedItems[0].Tag;
         }
      }
      #endregion
      #region " Private Methods "

      /// <summary>
      /// Asks the plugin's probe for device ids matching the system identifier and keeps only those
      /// the locker reports as available to the current session.
      /// </summary>
      private Int32[] FindAvailableDevices(PluginData pluginData, String systemIdentifier)
      {
         var result = new List<Int32>();
         var response = pluginData.Resolve<IUdProbe>().Find(systemIdentifier);
         foreach (var deviceId in response)
         {
            if (this.deviceLocker.IsDeviceAvailable(deviceId, this.appSession.SessionIdentifier))
               result.Add(deviceId);
         }

         return result.ToArray();
      }
      /// <summary>
      /// This is a lazy iterator: the connection opened here stays open until enumeration finishes,
      /// so callers must enumerate it fully or dispose the enumerator. The two id lists are
      /// gathered on their own connections before the lookup command is built.
      /// </summary>
      private IEnumerable<ListViewItem> CreateAvailableDevices(PluginData pluginData, String systemIdentifier, Boolean all)
      {
         using (var databaseConnection = this.appDbFactory.CreateConnection())
         {
            var unassignedDevices = all ? this.ListOfflineDevices(pluginData.PluginIdentifier) : this.ListUnassignedDevices(pluginData.PluginIdentifier);
            var availableDevices = this.FindAvailableDevices(pluginData, systemIdentifier);

            using (var command = databaseConnection.CreateCommand())
            {
               // Every join is an outer join, so a device without a site, customer or UUID still
               // yields a row, with nulls in those columns.
               command.CommandText = "SELECT P.[DISPLAYED_NAME] AS DEVICE, S.[NAME] AS SITE, C.[FULL_NAME] AS CUSTOMER, I.[UUID] FROM $DEVICES$ P LEFT OUTER JOIN [SYS_SITE_PANEL] PS ON P.[ID]=PS.[PANEL_ID] LEFT OUTER JOIN [SYS_SITE] S ON PS.[SITE_ID]=S.[ID] LEFT OUTER JOIN [SYS_CUSTOMER_SITE] SC ON S.[ID]=SC.[SITE_ID] LEFT OUTER JOIN [SYS_CUSTOMER] C ON SC.[CUSTOMER_ID]=C.[ID] LEFT OUTER JOIN [SYS_PANEL_UUID] I ON I.[PANEL_ID]=P.[ID] WHERE P.[ID]=@DEVICE";

               var deviceId = command.AddParameter("@DEVICE", DbType.Int32);
               // The command is prepared once and reused for every id; only the parameter value
               // changes.
               command.Prepare();
               deviceId.Value = 0;

               Int32 nameIndex, siteIndex, customerIndex, systemIdentifierIndex;
               // This first execution only reads the column ordinals, which come from the result
               // schema whether or not any row matches.
               using (var reader = command.ExecuteReader())
               {
                  nameIndex = reader.GetOrdinal("DEVICE");
                  siteIndex = reader.GetOrdinal("SITE");
                  customerIndex = reader.GetOrdinal("CUSTOMER");
                  systemIdentifierIndex = reader.GetOrdinal("UUID");
               }

               // Intersect keeps the order of availableDevices and drops duplicates; for example,
               // available 3, 5, 7 and unassigned 5, 7, 9 give rows for 5 and 7. An id with no
               // device row produces no item.
               foreach (var id in availableDevices.Intersect(unassignedDevices))
               {
                  deviceId.Value = id;
                  using (var reader = command.ExecuteReader())
                  {
                     if (reader.Read())
                     {
                        var item = new ListViewItem(reader.GetString(nameIndex));
                        item.SubItems.Add(!reader.IsDBNull(siteIndex) ? reader.GetString(siteIndex) : String.Empty);
                        item.SubItems.Add(!reader.IsDBNull(customerIndex) ? reader.GetString(customerIndex) : String.Empty);
                        item.Tag = id;
                        // The image list holds only the warning icon at index 0, so a device that
                        // already has a UUID row shows the warning icon and others show none.
                        item.ImageIndex = reader.IsDBNull(systemIdentifierIndex) ? -1 : 0;
                        yield return item;
                     }
                  }
               }
            }
         }
      }
      /// <summary>
      /// Returns the ids of the given type that have no row in SYS_PANEL_UUID.
      /// </summary>
      private Int32[] ListUnassignedDevices(Int32 type)
      {
         using (var databaseConnection = this.appDbFactory.CreateConnection())
         {
            using (var command = databaseConnection.CreateCommand())
            {
               command.CommandText = "SELECT [ID] FROM $DEVICES$ WHERE [TYPE]=@TYPE AND [ID] NOT IN (SELECT [PANEL_ID] FROM SYS_PANEL_UUID)";
               var deviceType = command.AddParameter("@TYPE", DbType.Int32);
               deviceType.Value = type;

               var result = new List<Int32>();
               using (var reader = command.ExecuteReader())
               {
                  while (reader.Read())
                     result.Add(reader.GetInt32(0));

                  return result.ToArray();
               }
            }
         }
      }
      /// <summary>
      /// Returns every device of the type, with or without a UUID row, that the locker reports as
      /// available to this session and that isDeviceOnline reports as not online. The delegate is
      /// called once per row while the reader is open.
      /// </summary>
      private Int32[] ListOfflineDevices(Int32 type)
      {
         var result = new List<Int32>();

         using (var databaseConnection = this.appDbFactory.CreateConnection())
         {
            using (var command = databaseConnection.CreateCommand())
            {
               command.CommandText = "SELECT D.[ID], I.[UUID] FROM $DEVICES$ D LEFT OUTER JOIN [SYS_PANEL_UUID] I ON D.[ID]=I.[PANEL_ID] WHERE D.[TYPE]=@TYPE";
               var deviceType = command.AddParameter("@TYPE", DbType.Int32);
               deviceType.Value = type;
               using (var reader = command.ExecuteReader())
               {
                  while (reader.Read())
                  {
                     var deviceId = reader.GetInt32(0);
                     if (this.deviceLocker.IsDeviceAvailable(deviceId, this.appSession.SessionIdentifier) && (!this.isDeviceOnline(deviceId)))
                        result.Add(deviceId);
                  }

                  return result.ToArray();
               }
            }
         }
      }
      /// <summary>
      /// Fills the read-only text boxes from the device info, then loads candidates according to
      /// the current Show all state.
      /// </summary>
      private void InitializeContent(ServiceDeviceInfo deviceInfo)
      {
         // Add convenient settings to the dialog
         this.textBoxName.Text = deviceInfo.DisplayIdentifier;
         this.textBoxType.Text = this.pluginData.GetDisplayName();
         this.textBoxModel.Text = deviceInfo.Model;
         this.textBoxVersion.Text = deviceInfo.Version;
         this.textBoxSystemId.Text = deviceInfo.SystemIdentifier;

         this.InitializeCandidates(this.checkBoxShowAll.Checked);
      }
      /// <summary>
      /// The sorter is removed while items are added so each Add does not trigger a sort. The
      /// finally block restores it, sorts once and ends the update even if the database query
      /// throws.
      /// </summary>
      private void InitializeCandidates(Boolean all)
      {
         this.listView.BeginUpdate();
         try
         {
            this.listView.ListViewItemSorter = null;
            this.listView.Items.Clear();
            foreach (var item in this.CreateAvailableDevices(this.pluginData, this.systemIdentifier, all))
               this.listView.Items.Add(item);
         }
         finally
         {
            this.listView.ListViewItemSorter = this.comparer;
            this.listView.Sort();

            this.listView.EndUpdate();
         }
      }
      /// <summary>
      /// New depends only on the DevicesConnectedAdd permission. OK needs exactly one selected row,
      /// which matches the precondition of SelectedDevice.
      /// </summary>
      private void UpdateControls()
      {
         this.buttonNew.Enabled = this.authorizationManager.IsAuthorized(UdPermissionType.DevicesConnectedAdd);
         this.buttonOk.Enabled = this.listView.SelectedItems.Count == 1;
      }
      #endregion
      #region " Event Handler "

      /// <summary>
      /// The comparer gets the column first, so the header icon shows its updated SortOrder before
      /// the rows are sorted.
      /// </summary>
      private void SortItems(Object sender, ColumnClickEventArgs e)
      {
         this.comparer.SetColumn(e.Column);
         this.listView.SetSortIcon(e.Column, this.comparer.SortOrder);
         this.listView.Sort();
      }
      private void SelectedIndexChanged(Object sender, EventArgs e)
      {
         this.UpdateControls();
      }
      /// <summary>
      /// Toggling Show all switches between the unassigned and the offline id lists. The reload
      /// clears the items and with them the selection, so the buttons are updated again.
      /// </summary>
      private void ReloadListOfCandidates(Object sender, EventArgs e)
      {
         this.InitializeCandidates(this.checkBoxShowAll.Checked);
         this.UpdateControls();
      }
      #endregion
      #region " Component Designer generated code "

      protected override void Dispose(Boolean disposing)
      {
         if (disposing && this.components != null)
         {
            this.components.Dispose();
         }
         base.Dispose(disposing);
      }
      private void InitializeComponent()
      {
         var resources = new ComponentResourceManager(typeof(AssignConnectedDevice));
         this.labelName = new Label();
         this.textBoxName = new TextBox();
         this.labelType = new Label();
         this.textBoxType = new TextBox();
         this.labelSystemId = new Label();
         this.textBoxSystemId = new TextBox();
         this.labelCandidates = new Label();
         this.listView = new ListView();
         this.columnHeaderDescription = new ColumnHeader();
         this.columnHeaderSite = new ColumnHeader();
         this.columnHeaderCustomer = new ColumnHeader();
         this.buttonOk = new Button();
         this.buttonNew = new Button();
         this.buttonCancel = new Button();
         this.labelModel = new Label();
         this.textBoxModel = new TextBox();
         this.labelVersion = new Label();
         this.textBoxVersion = new TextBox();
         this.checkBoxShowAll = new CheckBox();
         this.SuspendLayout();
         //
         // labelName
         //
         resources.ApplyResources(this.labelName, "labelName");
         this.labelName.Name = "labelName";
         //
         // textBoxName
         //
         resources.ApplyResources(this.textBoxName, "textBoxName");
         this.textBoxName.Name = "textBoxName";
         this.textBoxName.ReadOnly = true;
         this.textBoxName.TabStop = false;
         //
         // labelType
         //
         resources.ApplyResources(this.labelType, "labelType");
         this.labelType.Name = "labelType";
         //
         // textBoxType
         //
         resources.ApplyResources(this.textBoxType, "textBoxType");
         this.textBoxType.Name = "textBoxType";
         this.textBoxType.ReadOnly = true;
         this.textBoxType.TabStop = false;
         //
         // labelSystemId
         //
         resources.ApplyResources(this.labelSystemId, "labelSystemId");
         this.labelSystemId.Name = "labelSystemId";
         //
         // textBoxSystemId
         //
         resources.ApplyResources(this.textBoxSystemId, "textBoxSystemId");
         this.textBoxSystemId.Name = "textBoxSystemId";
         this.textBoxSystemId.ReadOnly = true;
         this.textBoxSystemId.TabStop = false;
         //
         // labelCandidates
         //
         resources.ApplyResources(this.labelCandidates, "labelCandidates");
         this.labelCandidates.Name = "labelCandidates";
         //
         // listView
         //
         resources.ApplyResources(this.listView, "listView");
         this.listView.Columns.AddRange(new ColumnHeader[] { this.columnHeaderDescription, this.columnHeaderSite, this.columnHeaderCustomer });
         this.listView.FullRowSelect = true;
         this.listView.MultiSelect = false;
         this.listView.Name = "listView";
         this.listView.UseCompatibleStateImageBehavior = false;
         this.listView.View = View.Details;
         this.listView.SelectedIndexChanged += this.SelectedIndexChanged;
         this.listView.ColumnClick += this.SortItems;
         //
         // columnHeaderDescription
         //
         resources.ApplyResources(this.columnHeaderDescription, "columnHeaderDescription");
         //
         // columnHeaderSite
         //
         resources.ApplyResources(this.columnHeaderSite, "columnHeaderSite");
         //
         // columnHeaderCustomer
         //
         resources.ApplyResources(this.columnHeaderCustomer, "columnHeaderCustomer");
         //
         // buttonOk
         //
         resources.ApplyResources(this.buttonOk, "buttonOk");
         this.buttonOk.DialogResult = DialogResult.OK;
         this.buttonOk.Name = "buttonOk";
         this.buttonOk.UseVisualStyleBackColor = true;
         //
         // buttonNew
         //
         resources.ApplyResources(this.buttonNew, "buttonNew");
         this.buttonNew.DialogResult = DialogResult.Yes;
         this.buttonNew.Name = "buttonNew";
         this.buttonNew.UseVisualStyleBackColor = true;
         //
         // buttonCancel
         //
         resources.ApplyResources(this.buttonCancel, "buttonCancel");
         this.buttonCancel.DialogResult = DialogResult.Cancel;
         this.buttonCancel.Name = "buttonCancel";
         this.buttonCancel.UseVisualStyleBackColor = true;
         //
         // labelModel
         //
         resources.ApplyResources(this.labelModel, "labelModel");
         this.labelModel.Name = "labelModel";
         //
         // textBoxModel
         //
         resources.ApplyResources(this.textBoxModel, "textBoxModel");
         this.textBoxModel.Name = "textBoxModel";
         this.textBoxModel.ReadOnly = true;
         this.textBoxModel.TabStop = false;
         //
         // labelVersion
         //
         resources.ApplyResources(this.labelVersion, "labelVersion");
         this.labelVersion.Name = "labelVersion";
         //
         // textBoxVersion
         //
         resources.ApplyResources(this.textBoxVersion, "textBoxVersion");
         this.textBoxVersion.Name = "textBoxVersion";
         this.textBoxVersion.ReadOnly = true;
         this.textBoxVersion.TabStop = false;
         //
         // checkBoxShowAll
         //
         resources.ApplyResources(this.checkBoxShowAll, "checkBoxShowAll");
         this.checkBoxShowAll.Name = "checkBoxShowAll";
         this.checkBoxShowAll.UseVisualStyleBackColor = true;
         this.checkBoxShowAll.CheckedChanged += this.ReloadListOfCandidates;
         //
         // AssignConnectedDevice
         //
         this.AcceptButton = this.buttonOk;
         resources.ApplyResources(this, "$this");
         this.AutoScaleMode = AutoScaleMode.Font;
         this.CancelButton = this.buttonCancel;
         this.Controls.Add(this.checkBoxShowAll);
         this.Controls.Add(this.textBoxVersion);
         this.Controls.Add(this.labelVersion);
         this.Controls.Add(this.textBoxModel);
         this.Controls.Add(this.labelModel);
         this.Controls.Add(this.buttonCancel);
         this.Controls.Add(this.buttonNew);
         this.Controls.Add(this.buttonOk);
         this.Controls.Add(this.listView);
         this.Controls.Add(this.labelCandidates);
         this.Controls.Add(this.textBoxSystemId);
         this.Controls.Add(this.labelSystemId);
         this.Controls.Add(this.textBoxType);
         this.Controls.Add(this.labelType);
         this.Controls.Add(this.textBoxName);
         this.Controls.Add(this.labelName);
         this.Name = "AssignConnectedDevice";
         this.ShowIcon = false;
         this.ShowInTaskbar = true;
         this.ResumeLayout(false);
         this.PerformLayout();
      }
      #endregion
      #region " Private Fields "

      private readonly IUdDbConnectionFactory appDbFactory;
      private readonly IApplicationSession appSession;
      private readonly IDeviceLocker deviceLocker;
      private readonly IAuthorizationManager authorizationManager;
      private readonly ImageList imageList = new ImageList();
      private readonly ListViewItemComparer comparer;
      private readonly PluginData pluginData;
      private readonly String systemIdentifier;
      private IContainer components;
      private Label labelName;
      private TextBox textBoxName;
      private Label labelType;
      private TextBox textBoxType;
      private Label labelSystemId;
      private TextBox textBoxSystemId;
      private Label labelCandidates;
      private ListView listView;
      private Button buttonOk;
      private Button buttonNew;
      private Button buttonCancel;
      private ColumnHeader columnHeaderDescription;
      private ColumnHeader columnHeaderSite;
      private ColumnHeader columnHeaderCustomer;
      private Label labelModel;
      private TextBox textBoxModel;
      private Label labelVersion;
      private TextBox textBoxVersion;
      private CheckBox checkBoxShowAll;
      /// <summary>
      /// Called by ListOfflineDevices with a device id; a true result keeps that device out of the
      /// Show all list.
      /// </summary>
      private IsDeviceOnlineDelegate isDeviceOnline;
      #endregion
   }
}
