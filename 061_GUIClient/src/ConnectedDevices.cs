using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Globalization;
using System.Resources;

using System.Windows.Forms;

using ConfigurationConfig.Api;
using UdPluginApi;
using UdPluginApi.Data;
using UdPluginApi.Framework;
using UdPluginApi.Utilities;
using RalroLin.Api;
using RalroLin.Contract.CommunicationManager;

using ZalvaRel;
using ZalvaRel.Extensions;

using GUIClient.Api;

namespace GUIClient
{
	/// <summary>
	/// Summary description for Connected Devices.
	/// </summary>
	class ConnectedDevices : Form
	{
		private readonly IUdDbConnectionFactory appDbFactory;
		private readonly IRunningPlugins plugins;
		private readonly IApplicationSession appSession;
		private readonly IDeviceLocker deviceLocker;
		private readonly IUdFailureLog failureLog;
		private readonly IAuthorizationManager authorizationManager;
		private readonly ILog log;

		private bool isDisabled = false;

		private IsDeviceOnlineDelegate validateDevice = null;
		private Action<Form, ServiceDeviceInfo> importDevice = null;
		private Action<ServiceDeviceInfo, Int32, Guid> assignDevice = null;
		private Func<bool>  limitReached = null;
		private Func<bool>  selectedPanelslimitReached = null;
		internal Action<ServiceDeviceInfo, UdAccVerificationAction> resolveDevice = null;
		private Action<List<ServiceDeviceInfo>> cancel = null;
		private readonly IPanelExplorer parent = null;
		private readonly ListViewItemComparer comparer;

		private static readonly object locker = new object();
		private static ConnectedDevices instance = null;

		/// <summary>
		/// The single instance of this dialog
		/// </summary>
		private static ConnectedDevices Instance
		{
			get { return instance; }
		}

		/// <summary>
		/// The order of these groups is fixed: index 0 is unassigned, 1 is assigned and 2 is
		/// conflict. Grouping, button states, cleanup and discovery cancellation all compare
		/// against these exact objects, so reordering or recreating them changes behaviour
		/// everywhere.
		/// </summary>
		private readonly ListViewGroup[] groups = new[]
		{
			new ListViewGroup
			{ 
				Header = Properties.Resources.ConnectedDeviceGroupUnassigned, 
				HeaderAlignment = HorizontalAlignment.Left,
			},

			new ListViewGroup
			{ 
				Header = Properties.Resources.ConnectedDeviceGroupAssigned, 
				HeaderAlignment = HorizontalAlignment.Left,
			},

			new ListViewGroup
			{ 
				Header = Properties.Resources.ConnectedDeviceGroupConflict, 
				HeaderAlignment = HorizontalAlignment.Left,
			},
		};

		/// <summary>
		/// Only one instance ofthis class is allowed
		/// </summary>
		private ConnectedDevices(IHelpFile helpFile, IUdDbConnectionFactory appDbFactory, IRunningPlugins plugins, IApplicationSession appSession, IDeviceLocker deviceLocker,  IUdFailureLog failureLog, IAuthorizationManager authorizationManager, ILog log, IPanelExplorer parent)
		{
			this.appDbFactory = appDbFactory;
			this.plugins = plugins;
			this.appSession = appSession;
			this.deviceLocker = deviceLocker;
			this.failureLog = failureLog;
			this.authorizationManager = authorizationManager;
			this.log = log;
			this.parent = parent;

			this.comparer = new ListViewItemComparer(failureLog);

			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			listView.Groups.AddRange(groups);
			helpProvider1.HelpNamespace = helpFile.Location;
			listView.ListViewItemSorter = comparer;
		}

		/// <summary>
		/// Compose a string with the details of an unassigned device.
		/// </summary>
		private static string UnassingedDeviceDetails(string systemIdentifier)
		{
			return string.Format(CultureInfo.CurrentCulture, Properties.Resources.UnassignedDeviceDetails, systemIdentifier);
		}

		/// <summary>
		/// Device arrived event handler
		/// </summary>
		public void DeviceArrived(object sender, DeviceArrivedEventArgs args)
		{
			// Init subscribes the singleton, so Instance is this same form.
			Instance.DisplayConnectedDevicesDialog(args.PanelList, args.DeviceInfo);
		}

		/// <summary>
		/// Close connected device list
		/// </summary>
		/// <param name="deviceIdentifier">System identifier of the device to close</param>
		public static void DeviceRemove(Guid deviceIdentifier)
		{
			// This runs on the caller's thread with no marshaling, so callers must already be on
			// the UI thread.
			Instance.listView.BeginUpdate();
			Instance.RemoveItem(deviceIdentifier);
			Instance.listView.EndUpdate();
		}

		/// <summary>
		/// Compose a string with the details of an assigned device.
		/// </summary>
		private string AssignedDeviceDetails(int deviceIdentifier)
		{
			using (IDbConnection connection = appDbFactory.CreateConnection())
			using (IDbCommand selectCommand = connection.CreateCommand())
			{
				selectCommand.CommandText =
					"SELECT DISPLAYED_NAME " +
					"FROM $DEVICES$ " +
					"WHERE ID=@ID";

				selectCommand.AddParameter("@ID", DbType.Int32).Value = deviceIdentifier;

				// ExecuteScalar gives null when no row matches, and string.Format renders that as
				// an empty string.
				return string.Format(CultureInfo.CurrentCulture, Properties.Resources.AssignedDeviceDetails, selectCommand.ExecuteScalar());
			}
		}

		/// <summary>
		/// Compose a string with the details of an conflict device.
		/// </summary>
		private string ConflictDeviceDetails(object deviceIdentifier)
		{
			using (IDbConnection connection = appDbFactory.CreateConnection())
			using (IDbCommand selectCommand = connection.CreateCommand())
			{
				// A string is matched as a panel code and anything else as a panel id. The result
				// is the name plus the code in brackets when one exists, for example name "Lobby"
				// with code "1234" gives "Lobby (1234)".
				if (deviceIdentifier is string)
				{
					selectCommand.CommandText = 
						"SELECT D.[DISPLAYED_NAME] + CASE " +
						"WHEN C.[PANEL_CODE] Is Not Null " +
						"THEN ' ('+ C.[PANEL_CODE] +')' " +
						"ELSE '' " +
						"END " +
						"FROM $DEVICES$ D left JOIN [SYS_PANEL_CODE] C ON D.[ID] = C.[PANEL_ID] " +
						"WHERE C.[PANEL_CODE]=@PCODE";
					selectCommand.AddParameter("@PCODE", DbType.String).Value = deviceIdentifier;
				}
				else
				{
					selectCommand.CommandText = 
						"SELECT D.[DISPLAYED_NAME] + CASE " +
						"WHEN C.[PANEL_CODE] Is Not Null " +
						"THEN ' ('+ C.[PANEL_CODE] +')' " +
						"ELSE '' " +
						"END " +
						"FROM $DEVICES$ D left JOIN [SYS_PANEL_CODE] C ON D.[ID] = C.[PANEL_ID] " +
						"WHERE D.[ID]=@ID";
					selectCommand.AddParameter("@ID", DbType.Int32).Value = deviceIdentifier;
				}

				return string.Format(CultureInfo.CurrentCulture, Properties.Resources.ConflictDeviceDetails, selectCommand.ExecuteScalar());
			}
		}

		/// <summary>
		/// Add connected device.
		/// </summary>
		private void AddItem(ServiceDeviceInfo deviceInfo, Guid pluginType)
		{
			ListViewItem item = FindItem(deviceInfo.DeviceSystemIdentifier);
			// The lock is static and a Monitor is reentrant, so InitializeContent can call AddItem
			// while already holding it on the same thread.
			lock (locker)
			{
				item = FindItem(deviceInfo.DeviceSystemIdentifier);
				// A device identifier of 0 means no panel record, and many unassigned items can
				// share it. Matching on it would merge unrelated devices, so the second lookup
				// runs only for non-zero values.
				if (item == null && deviceInfo.DeviceIdentifier != 0)
				{
					item = FindItem(deviceInfo.DeviceIdentifier);
				}

				if (item == null)
				{
					item = this.listView.Items.Add(new ListViewItem());
				}

				// Associate the device info with the item
				item.Tag = deviceInfo;

				// Fill the other columns with their values
				UpdateItem(item, deviceInfo, pluginType);
			}
		}

		/// <summary>
		/// Remove connected device.
		/// </summary>
		private void RemoveItem(Guid systemIdentifier)
		{
			ListViewItem item = FindItem(systemIdentifier);
			lock (locker)
			{
				item = FindItem(systemIdentifier);
				if (item != null)
				{
					item.Remove();
				}
			}
		}
        
		/// <summary>
		/// Update connected device.
		/// </summary>
		private void UpdateItem(ListViewItem item, ServiceDeviceInfo deviceInfo, Guid pluginType)
		{
			// Clearing first stops repeated updates from appending extra columns. Sub-items must
			// then be added in column order: model, version, display identifier, custom
			// identifier, details.
			item.SubItems.Clear();
			try
			{
				item.Text = plugins.GetDisplayName(pluginType); // device label

				if (deviceInfo != null)
				{
					item.SubItems.Add(deviceInfo.Model); // device model
					item.SubItems.Add(deviceInfo.Version); // device firmware
					item.SubItems.Add((deviceInfo.DisplayIdentifier)); // device serial number
          item.SubItems.Add(deviceInfo.CustomIdentifier); // device object identifier
                    switch (deviceInfo.PanelCodeStatus)
                    {
                        case UdAccVerificationStatus.ExistDifferentCodes:
                        case UdAccVerificationStatus.ExistSameCode:
                            item.Group = groups[2]; // Conflict device group
                            // For these statuses the conflict is looked up by the numeric panel
                            // id. The future-device case below passes the string custom identifier
                            // instead, and ConflictDeviceDetails picks its query by that type.
                            item.SubItems.Add(ConflictDeviceDetails(deviceInfo.DeviceIdentifier)); // Device assigned to
                            break;
                        case UdAccVerificationStatus.ExistDifferentCodesForFutureDevice:
                            item.Group = groups[2]; // Conflict device group
                            item.SubItems.Add(ConflictDeviceDetails(deviceInfo.CustomIdentifier)); // Device assigned to
                            break;
                        case UdAccVerificationStatus.ReceivedFromUnassignedDevice:
                        case UdAccVerificationStatus.ReceivedFromDiscoveredDevice:
                            item.SubItems.Add(UnassingedDeviceDetails(deviceInfo.SystemIdentifier)); // Device assigned to
                            item.Group = groups[0]; // Device is unassigned
                            break;
                        default:
                            // With no recognised verification status, a zero device identifier is
                            // what marks the device as unassigned.
                            item.SubItems.Add(deviceInfo.DeviceIdentifier == 0 ? UnassingedDeviceDetails(deviceInfo.SystemIdentifier) : AssignedDeviceDetails(deviceInfo.DeviceIdentifier)); // Device assigned to
                            item.Group = deviceInfo.DeviceIdentifier == 0 ? groups[0] : groups[1]; // Device assigned?
                            break;
                    }
                }
			}
			catch (Exception ex)
			{
				if (failureLog.LogOn) failureLog.Write(string.Format("GUIClient.ConnectedDevices.UpdateItem( {0}, {1}, {2} ) FAILED. Exception: {3}", item, deviceInfo, pluginType, ex));
			}
		}

		/// <summary>
		/// Find connected device by system identifier.
		/// </summary>
		private ListViewItem FindItem(Guid universalIdentifier)
		{
			foreach (ListViewItem item in listView.Items)
			{
				ServiceDeviceInfo info = (ServiceDeviceInfo)item.Tag;
				if (universalIdentifier == info.DeviceSystemIdentifier)
				{
					return item;
				}
			}
            
			return null;
		}

		/// <summary>
		/// Find connected device by device identifier.
		/// </summary>
		private ListViewItem FindItem(int deviceIdentifier)
		{
			foreach (ListViewItem item in listView.Items)
			{
				ServiceDeviceInfo info = (ServiceDeviceInfo)item.Tag;
				if (deviceIdentifier == info.DeviceIdentifier)
				{
					return item;
				}
			}
            
			return null;
		}

		/// <summary>
		/// Assign physical device identifier to a panel identifier in the database.
		/// </summary>
		private void AssignPhysicalDevice(Int32 deviceIdentifier, Guid physicalIdentifier)
		{
			using (IDbConnection connection = appDbFactory.CreateConnection())
			using (IDbCommand insertCommand = connection.CreateCommand())
			{
				insertCommand.CommandText = "INSERT INTO [SYS_PANEL_UUID] ([PANEL_ID], [UUID]) VALUES (@DEVICE, @GUID)";
                
				insertCommand.AddParameter("@DEVICE", DbType.Int32).Value = deviceIdentifier;
				insertCommand.AddParameter("@GUID", DbType.Guid).Value = physicalIdentifier;                  

				insertCommand.ExecuteNonQuery();
			}
		}

		/// <summary>
		/// Unassign a panel device.
		/// </summary>
		private void UnassignPhysicalDevice(Int32 deviceId, Guid physicalId)
		{
			using (IDbConnection connection = appDbFactory.CreateConnection())
			using (IDbCommand insertCommand = connection.CreateCommand())
			{
				insertCommand.CommandText = "DELETE FROM [SYS_PANEL_UUID] WHERE (PANEL_ID=@DEVICE) AND (UUID=@GUID)";
				
				insertCommand.AddParameter("@DEVICE", DbType.Int32).Value = deviceId;
				insertCommand.AddParameter("@GUID", DbType.Guid).Value = physicalId;

				insertCommand.ExecuteNonQuery();
			}
		}

		/// <summary>
		/// Try to get the physical panel identifier of a panel.
		/// </summary>
		/// <param name="deviceId">the device identifier</param>
		/// <param name="physicalId">the physical identifier, set to <see cref="Guid.Empty"/> when return value is false</param>
		/// <returns>if the device is assigned it returns true, otherwise false</returns>
		private bool TryGetPhysicalDeviceAssignment(Int32 deviceId, out Guid physicalId)
		{
			using (IDbConnection connection = appDbFactory.CreateConnection())
			using (IDbCommand command = connection.CreateCommand())
			{
				command.CommandText = "SELECT [UUID] FROM [SYS_PANEL_UUID] WHERE PANEL_ID=@DEVICE"; 
                
				command.AddParameter("@DEVICE", DbType.Int32).Value = deviceId;

				object result = command.ExecuteScalar();

				// ExecuteScalar returns null when the panel has no row. If several rows exist,
				// only the first value is returned.
				if (result == null)
				{
					physicalId = Guid.Empty;
					return false;
				}
                
				physicalId = (Guid)result;
				return true;
			}
		}

		/// <summary>
		/// Populate the list of connected devices.
		/// </summary>
		private void InitializeContent(IDictionary<Int32, SysPanelData> panelList)
		{
			lock (locker)
			{
				// Remove panels that are assigned but not online
				foreach(ListViewItem item in listView.Items)
				{
					// The assigned group is rebuilt from panelList on every refresh. Only online
					// panels that carry device info come back.
					if (item.Group == groups[1])
					{
						item.Remove();
					}
				}

				// Add panels that are assigned and online
				foreach(SysPanelData data in panelList.Values)
				{
					if (data.DeviceInfo != null && data.IsOnline())
					{
						ListViewItem item = FindItem(data.DeviceInfo.DeviceIdentifier);
						if (item == null)
						{
							AddItem(data.DeviceInfo, data.PluginData.PluginType);
						}
						else
						{
							UpdateItem(item, data.DeviceInfo, data.PluginData.PluginType);
						}
					}
				}
			}
		}

		/// <summary>
		/// Remove connected devices that are not connected.
		/// </summary>
		private void ValidateUnassignedContent(IDictionary<Int32, SysPanelData> panelList)
		{
			foreach(ListViewItem item in listView.Items)
			{
				ServiceDeviceInfo info = (ServiceDeviceInfo)item.Tag;
				// Removes discovered devices, assigned items whose panel is no longer listed, and
				// unassigned items whose identifier now belongs to an online panel.
				if (info.Discovered || ((!panelList.ContainsKey(info.DeviceIdentifier)) && item.Group == groups[1]) 
					||	((panelList.ContainsKey(info.DeviceIdentifier) && item.Group == groups[0]) && panelList[info.DeviceIdentifier].IsOnline()))
				{
					RemoveItem(info.DeviceSystemIdentifier);
				}
			}
		}

		/// <summary>
		/// Remove devices common for both lists
		/// </summary>
		private void ValidateContent(IDictionary<int, SysPanelData> panelList)
		{
			foreach (ListViewItem
						item in listView.Items)
			{
				ServiceDeviceInfo info = (ServiceDeviceInfo)item.Tag;
				// Because && binds tighter than ||, this reads as: discovered, or (listed, in the
				// unassigned group and online).
				if (info.Discovered || (panelList.ContainsKey(info.DeviceIdentifier) && item.Group == groups[0]) && panelList[info.DeviceIdentifier].IsOnline())
				{
					RemoveItem(info.DeviceSystemIdentifier);
				}
			}
		}

		/// <summary>
		/// Decide if the dialog should be raised.
		/// </summary>
		private bool RaiseDialog(ServiceDeviceInfo device)
		{
			// The dialog is already displayed
			if (Visible) return false;

			// Nothing specific was found so there's nothing to do
			if (device == null) return true;

			// If device summed an exception to the service for a panel code verification
			// we have to inform this to the user.
			switch(device.PanelCodeStatus)
			{
				case UdAccVerificationStatus.DeviceTimeout:
				case UdAccVerificationStatus.ExistDifferentCodes:
				case UdAccVerificationStatus.ExistSameCode:
				case UdAccVerificationStatus.ExistDifferentCodesForFutureDevice:
				case UdAccVerificationStatus.ReceivedFromUnassignedDevice:
				case UdAccVerificationStatus.ReceivedFromDiscoveredDevice:
					return true;
				default:
                    // Ordinary arrivals raise the dialog only for newly arrived devices requested
                    // by this session, or by no client (identifier 0).
                    return device != null && device.NewDeviceArrived && (device.RequestingClientIdentifier == appSession.SessionIdentifier || device.RequestingClientIdentifier == 0);
			}
		}

		/// <summary>
		/// Set button states so that then only valid operations are available for the selected device.
		/// </summary>
		private void UpdateControls()
		{
			// While disabled, Toggle has already switched every button off. Selection changes must
			// not switch them back on.
			if (isDisabled) return;

			if (listView.SelectedItems.Count == 0)
			{
				buttonAssign.Enabled = false;
				buttonNew.Enabled = false;
                buttonResolve.Enabled = false;
			}
			else
			{
				// Assign and New apply only to unassigned devices, and New also needs the
				// EditDevices permission. Resolve applies only to conflicts.
				bool state = listView.SelectedItems[0].Group == groups[0];
				buttonAssign.Enabled = state;
				buttonNew.Enabled = state && this.authorizationManager.IsAuthorized(UdPermissionType.EditDevices);

                state = listView.SelectedItems[0].Group == groups[2];
                buttonResolve.Enabled = state;
            }
		}

		/// <summary>
		/// Disable the dialog buttons.
		/// </summary>
		public void MakeDisable()
		{
			Toggle(false);
		}

		/// <summary>
		/// Enable the dialog buttons.
		/// </summary>
		public void MakeEnable()
		{
			Toggle(true);
		}

		private void Toggle(bool state)
		{
			buttonAssign.Enabled = state;
			buttonNew.Enabled = state && this.authorizationManager.IsAuthorized(UdPermissionType.EditDevices);
            buttonResolve.Enabled = state;
			buttonClose.Enabled = state;
			ControlBox = state;
			// isDisabled is set before UpdateControls runs. On disable, UpdateControls returns
			// early and everything stays off; on enable, it narrows the buttons to the current
			// selection.
			isDisabled = !state;

			waitImg.Visible = !state;

			UpdateControls();
		}

		/// <summary>
		/// Import the selected device to the database.
		/// </summary>
		private void ImportSelectedDevice()
		{
			ServiceDeviceInfo deviceInfo = SelectedDeviceInfo();
			if (deviceInfo != null)
			{
				importDevice(this, deviceInfo);
			}
		}

		/// <summary>
		/// The device that is selected in the view
		/// </summary>
		/// <returns>Device infor tag associated with the selected listview item</returns>
		internal ServiceDeviceInfo SelectedDeviceInfo()
		{
			// Throws when nothing is selected. Callers are reached only through buttons that
			// UpdateControls enables with a selection, and MultiSelect is off, so index 0 is the
			// selection.
			return (ServiceDeviceInfo)listView.SelectedItems[0].Tag;
		}

		/// <summary>
		/// Raise the assign device form
		/// </summary>
		private void AssignSelectedDevice()
		{
			ServiceDeviceInfo info = (ServiceDeviceInfo)listView.SelectedItems[0].Tag;
			if (info == null)
			{
				return;
			}
			Guid systemIdentifier = info.DeviceSystemIdentifier;

			using (AssignConnectedDevice dialog = new AssignConnectedDevice(appDbFactory, plugins, appSession, deviceLocker, failureLog, this.authorizationManager, info, validateDevice))
			{
				switch (dialog.ShowDialog())
				{
					case DialogResult.OK:
						AssignDevice(systemIdentifier, dialog.SelectedDevice);
						break;

					// Yes from the assign dialog means importing the device as a new record, which
					// is subject to the licence limit check.
					case DialogResult.Yes:
						if (!limitReached())
						{
							ImportSelectedDevice();
						}

						break;

					default:
						// Do nothing
						break;
				}
			}
		}

		/// <summary>
		/// Raise the conflict device form
		/// </summary>
		private void ResolveSelectedDevice()
		{
			ServiceDeviceInfo info = (ServiceDeviceInfo)listView.SelectedItems[0].Tag;
			if (info == null)
			{
				return;
			}

            string outPanelCode = SysPanelData.GetPanelAccountCode(this.appDbFactory, this.failureLog, this.log, info.DeviceIdentifier);

            using (ConflictedDevices dialog = new ConflictedDevices(plugins, info, outPanelCode))
			{
				switch (dialog.ShowDialog())
				{
					case DialogResult.OK:
						{
							resolveDevice(dialog.resolvedDeviceInfo, dialog.Action);
							break;
						}

					default:
						// Do nothing
						break;
				}
			}
		}

		/// <summary>
		/// Inform the server that discovery process is cancelled for the selected device
		/// </summary>
		private void CancelDiscoveryDevice()
		{
			if (cancel != null)
			{
				List<ServiceDeviceInfo> devices= new List<ServiceDeviceInfo>();
				// Only discovered devices from the unassigned group, plus every conflict device,
				// are reported. Assigned devices are never cancelled.
				foreach (var item in listView.Groups[0].Items)
				{
					var device = (ServiceDeviceInfo)((ListViewItem)item).Tag;
					if (device.Discovered)
						devices.Add(device);
				}
				
				foreach (var itm in listView.Groups[2].Items)
				{
					var device = (ServiceDeviceInfo)((ListViewItem)itm).Tag;
					devices.Add(device);
				}

				cancel(devices);
			}
		}

		/// <summary>
		/// Assign the device to the selected panel and display a warning message if necessary
		/// </summary>
		/// <param name="physicalIdentifier">Panel physical identifier</param>
		/// <param name="selectedDevice">Selected panel</param>
		private void AssignDevice(Guid physicalIdentifier, Int32 selectedDevice)
		{
			try
			{
				Guid oldGuid;
				// oldGuid receives the panel's previous physical identifier whenever one exists,
				// and Guid.Empty otherwise. It is passed on to assignDevice in both cases.
				if (TryGetPhysicalDeviceAssignment(selectedDevice, out oldGuid) 
                    && deviceLocker.IsDeviceAvailable(selectedDevice, appSession.SessionIdentifier))
				{
					// The default button is No, so pressing Enter leaves the existing assignment
					// untouched and abandons the assignment.
					if (MessageBox.Show(
						this, 
						Properties.Resources.WarningReassingDevice, 
						Properties.Resources.WarningTitle, 
						MessageBoxButtons.YesNo, 
						MessageBoxIcon.Warning, 
						MessageBoxDefaultButton.Button2) != DialogResult.Yes)
					{
						return;
					}
					else
					{
						//Unassign panel.
						UnassignPhysicalDevice(selectedDevice, oldGuid);
					}
				}

				// This runs after the optional unassign. A device already tied to another panel is
				// refused with a message.
				if (SysPanelData.DeviceAlreadyAssigned(appDbFactory, log, deviceLocker, physicalIdentifier))
				{
					MessageBox.Show(Properties.Resources.DeviceAlreadyAssigned);
					return;
				}

				UpdateControls();

				ServiceDeviceInfo info = SelectedDeviceInfo();
				if (info != null)
				{
					assignDevice(info, selectedDevice, oldGuid);
					info.DeviceIdentifier = selectedDevice;
				}
			}
			catch (Exception exception)
			{
				if (failureLog.LogOn) failureLog.Write(string.Format("GUIClient.ConnectedDevices.AssignDevice( {0}, {1} ) FAILED. Exception: {2}", physicalIdentifier, selectedDevice, exception));
				exception.ShowError();
			}
		}

		/// <summary>
		/// Raise the import device form
		/// </summary>
		/// <param name="physicalIdentifier"></param>
		private void ImportDevice(Guid physicalIdentifier)
		{
			try
			{
				UpdateControls();
			}
			catch (Exception exception)
			{
				if (failureLog.LogOn) failureLog.Write(string.Format("GUIClient.ConnectedDevices.ImportDevice( {0} ) FAILED. Exception: {1}", physicalIdentifier, exception));
				exception.ShowError();
			}
		}

		#region Events handling

		private void NewClick(object sender, EventArgs e)
		{
			// Both the overall limit and the selected-panels limit must allow it before importing.
			if (limitReached())
				return;
			if (selectedPanelslimitReached())
				return;
			ImportSelectedDevice();
		}

		/// <summary>
		/// Assign click event handler.
		/// </summary>
		private void AssignClick(object sender, EventArgs e)
		{
			AssignSelectedDevice();
		}

        /// <summary>
        /// Resovle conflict click event handler.
        /// </summary>
        private void ResolveClick(object sender, EventArgs e)
        {
            ResolveSelectedDevice();
        }

		/// <summary>
		/// Close click event handler.
		/// </summary>
		private void CloseClick(object sender, EventArgs e)
		{
			// buttonClose is both AcceptButton and CancelButton, so Enter and Escape also arrive
			// here and cancel pending discovery.
			Close();
			CancelDiscoveryDevice();
		}

		/// <summary>
		/// Selected index changed event handler.
		/// </summary>
		private void SelectedIndexChanged(object sender, EventArgs e)
		{
			UpdateControls();
		}
        
		/// <summary>
		/// Sort items event handler.
		/// </summary>
		private void SortItems(object sender, ColumnClickEventArgs e)
		{
			comparer.SetColumn(e.Column);
            
			listView.SetSortIcon(e.Column, comparer.SortOrder);
			listView.Sort();
		}

		/// <summary>
		/// Size the columns in respect to value
		/// </summary>
		private void AutoSizeColumns()
		{
			//if the list is empty size the columns to fit the header
			//otherwise the columns sizes fit the content of the items
			if (listView.Items.Count > 0)
			{
				listView.AutoResizeColumns(ColumnHeaderAutoResizeStyle.ColumnContent);
			}
			else
			{
				listView.AutoResizeColumns(ColumnHeaderAutoResizeStyle.HeaderSize);
			}
		}

		#endregion

		/// <summary>
		/// Manage the display of the modeless dialog. It is actually used to force
		/// display of the form when it is not opend by the user. Caller of the public
		/// statics methods may not have control on display method of the main window from
		/// which they are called, thus a direct call to the Shoe methods on the singleton could
		/// fail to display the dialog. 
		/// </summary>
		internal void DisplayConnectedDevicesDialog(IDictionary<int, SysPanelData> panelList, ServiceDeviceInfo deviceInfo)
		{
			// The whole refresh runs on the UI thread. Invoke is synchronous, and the handler may
			// end in ShowDialog, so a background caller stays blocked until the modal dialog is
			// closed.
			MethodInvoker handler = delegate
									{
										try
										{
											listView.BeginUpdate();

											if (deviceInfo != null)
											{
												//The device will be removed and not added, since there is an exception without device identifier.
												//The conflicted or unassigned dialogs will not be useful.
												if (deviceInfo.PanelCodeStatus == UdAccVerificationStatus.Removed)
												{
													RemoveItem(deviceInfo.DeviceSystemIdentifier);
												}
												else
												{
													if (deviceInfo.PanelCodeStatus == UdAccVerificationStatus.ReceivedFromUnassignedDevice ||
													deviceInfo.PanelCodeStatus == UdAccVerificationStatus.ReceivedFromDiscoveredDevice)
													{
														ValidateContent(panelList);
													}
												}
											}

											ValidateUnassignedContent(panelList);

											InitializeContent(panelList);
											// The arriving device is added after the assigned
											// group has been rebuilt, so its newer status
											// overwrites any entry InitializeContent just wrote
											// for the same device.
											if (deviceInfo != null && deviceInfo.PanelCodeStatus != UdAccVerificationStatus.Removed)
											{
												AddItem(deviceInfo, deviceInfo.PluginType);
											}

											AutoSizeColumns();

											UpdateControls();
										}
										finally
										{
											// EndUpdate sits in finally so a failed refresh cannot
											// leave the list frozen. Exceptions from the refresh
											// itself are not caught here and reach the caller;
											// only the show step below is logged.
											listView.EndUpdate();
										}

										try
										{
											// Close on a form shown with ShowDialog hides it
											// rather than disposing it, which is what lets this
											// single instance be shown again later.
											if (RaiseDialog(deviceInfo))
											{
												ShowDialog(parent);
											}
										}
										catch (Exception exception)
										{
											if (failureLog.LogOn) failureLog.Write(string.Format("GUIClient.ConnectedDevices.DisplayConnectedDevicesDialog( {0}, {1} ) FAILED. Exception: {2}", panelList, deviceInfo, exception));
										}
									};

			if (listView.InvokeRequired)
			{
				listView.Invoke(handler);
			}
			else
			{
				handler();
			}
		}

		/// <summary>
		/// Checks the database for new connected devices and displays this dialog.
		/// </summary>
		internal static void Display(IDictionary<int, SysPanelData> panelList)
		{
			Instance.DisplayConnectedDevicesDialog(panelList, null);
		}

		/// <summary>
		/// Hide this dialog.
		/// </summary>
		public static void Hide()
		{
			Instance.Close();
		}

		/// <summary>
		/// Disable dialog buttons.
		/// </summary>
		public static void Disable()
		{
			Instance.MakeDisable();
		}

		/// <summary>
		/// Enable dialog buttons.
		/// </summary>
		public static void Enable()
		{
			Instance.MakeEnable();
		}
		#region Init & Done

		/// <summary>
		/// Create a singleton for this dialog.
		/// </summary>
		/// <param name="helpFile">tha help file</param>
		/// <param name="appDbFactory">the database connection factory</param>
		/// <param name="plugins">the running plugins</param>
		/// <param name="appSession">the application session</param>
		/// <param name="deviceLocker">the locker</param>
		/// <param name="failureLog">the failure log</param>
		/// <param name="authorizationManager">the authorization manager</param>
		/// <param name="log">log</param>
		/// <param name="parent">the parent form</param>
		public static void Init(IHelpFile helpFile, IUdDbConnectionFactory appDbFactory, IRunningPlugins plugins, IApplicationSession appSession, IDeviceLocker deviceLocker,  IUdFailureLog failureLog, IAuthorizationManager authorizationManager, ILog log, IPanelExplorer parent, Action<Form, ServiceDeviceInfo> importDevice, Action<ServiceDeviceInfo, Int32, Guid> assignDevice, Action<List<ServiceDeviceInfo>> cancel, Action<ServiceDeviceInfo, UdAccVerificationAction> resolveDevice, IsDeviceOnlineDelegate validator, System.Func<bool> checkLimits, System.Func<bool> limitOfSelectedPanelsReached)
		{
			// Create one instance of this form
			instance = new ConnectedDevices(helpFile, appDbFactory, plugins, appSession, deviceLocker, failureLog, authorizationManager, log, parent);

			// Set delegates
			Instance.importDevice = importDevice;
			Instance.assignDevice = assignDevice;
			Instance.resolveDevice = resolveDevice;
			Instance.limitReached = checkLimits;
			Instance.cancel = cancel;
		  instance.validateDevice = validator;
		    
			// Subscribe to device arrived event
			parent.DeviceArrived += Instance.DeviceArrived;
			Instance.selectedPanelslimitReached = limitOfSelectedPanelsReached;
		}

		/// <summary>
		/// Clean after singleton instance for this dialog.
		/// </summary>
		public static void Done()
		{
			// Unsubscribe from device arrived event
			IPanelExplorer panelExplorer = Instance?.parent;
			if (panelExplorer != null)
			{
				panelExplorer.DeviceArrived -= Instance.DeviceArrived;
			}
		}
		#endregion Init & Done

		/// <summary>
		/// Close protection - avoids closing the form using a device
		/// </summary>
		private void ConnectedDevices_FormClosing(object sender, FormClosingEventArgs e)
		{
			// While disabled, both the title-bar close and the static Hide are refused. The
			// control box is also hidden then.
			e.Cancel = isDisabled;
		}

		#region Windows Form Designer generated code

		private System.ComponentModel.IContainer components = null;
		private System.Windows.Forms.ListView listView;
		private System.Windows.Forms.Button buttonAssign;
		private System.Windows.Forms.Button buttonClose;
		private System.Windows.Forms.ColumnHeader columnHeaderPlugin;
		private System.Windows.Forms.ColumnHeader columnHeaderName;
		private System.Windows.Forms.ColumnHeader columnHeaderDetails;
		private System.Windows.Forms.Button buttonNew;
		private System.Windows.Forms.ColumnHeader columnHeaderModel;
		private System.Windows.Forms.ColumnHeader columnHeaderVersion;
		private System.Windows.Forms.HelpProvider helpProvider1;
		private System.Windows.Forms.Button buttonResolve;
		private System.Windows.Forms.PictureBox waitImg;
		private System.Windows.Forms.ColumnHeader columnHeaderPanelId;

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Required method for Designer support.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ConnectedDevices));
			this.listView = new System.Windows.Forms.ListView();
			this.columnHeaderPlugin = new System.Windows.Forms.ColumnHeader();
			this.columnHeaderModel = new System.Windows.Forms.ColumnHeader();
			this.columnHeaderVersion = new System.Windows.Forms.ColumnHeader();
			this.columnHeaderName = new System.Windows.Forms.ColumnHeader();
			this.columnHeaderDetails = new System.Windows.Forms.ColumnHeader();
			this.columnHeaderPanelId = new System.Windows.Forms.ColumnHeader();
			this.buttonAssign = new System.Windows.Forms.Button();
			this.buttonClose = new System.Windows.Forms.Button();
			this.buttonNew = new System.Windows.Forms.Button();
			this.helpProvider1 = new System.Windows.Forms.HelpProvider();
			this.buttonResolve = new System.Windows.Forms.Button();
			this.waitImg = new System.Windows.Forms.PictureBox();
			((System.ComponentModel.ISupportInitialize)(this.waitImg)).BeginInit();
			this.SuspendLayout();
			// 
			// listView
			// 
			resources.ApplyResources(this.listView, "listView");
			this.listView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
				this.columnHeaderPlugin,
				this.columnHeaderModel,
				this.columnHeaderVersion,
				this.columnHeaderName,
				this.columnHeaderPanelId,
				this.columnHeaderDetails});
			this.listView.FullRowSelect = true;
			this.helpProvider1.SetHelpKeyword(this.listView, resources.GetString("listView.HelpKeyword"));
			this.helpProvider1.SetHelpNavigator(this.listView, ((System.Windows.Forms.HelpNavigator)(resources.GetObject("listView.HelpNavigator"))));
			this.listView.HideSelection = false;
			this.listView.MultiSelect = false;
			this.listView.Name = "listView";
			this.helpProvider1.SetShowHelp(this.listView, ((bool)(resources.GetObject("listView.ShowHelp"))));
			this.listView.UseCompatibleStateImageBehavior = false;
			this.listView.View = System.Windows.Forms.View.Details;
			this.listView.ColumnClick += new System.Windows.Forms.ColumnClickEventHandler(this.SortItems);
			this.listView.SelectedIndexChanged += new System.EventHandler(this.SelectedIndexChanged);
			// 
			// columnHeaderPlugin
			// 
			resources.ApplyResources(this.columnHeaderPlugin, "columnHeaderPlugin");
			// 
			// columnHeaderModel
			// 
			resources.ApplyResources(this.columnHeaderModel, "columnHeaderModel");
			// 
			// columnHeaderVersion
			// 
			resources.ApplyResources(this.columnHeaderVersion, "columnHeaderVersion");
			// 
			// columnHeaderName
			// 
			resources.ApplyResources(this.columnHeaderName, "columnHeaderName");
			// 
			// columnHeaderDetails
			// 
			resources.ApplyResources(this.columnHeaderDetails, "columnHeaderDetails");
			// 
			// columnHeaderPanelId
			// 
			resources.ApplyResources(this.columnHeaderPanelId, "columnHeaderPanelId");
			// 
			// buttonAssign
			// 
			resources.ApplyResources(this.buttonAssign, "buttonAssign");
			this.buttonAssign.Name = "buttonAssign";
			this.buttonAssign.UseVisualStyleBackColor = true;
			this.buttonAssign.Click += new System.EventHandler(this.AssignClick);
			// 
			// buttonClose
			// 
			resources.ApplyResources(this.buttonClose, "buttonClose");
			this.buttonClose.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.buttonClose.Name = "buttonClose";
			this.buttonClose.UseVisualStyleBackColor = true;
			this.buttonClose.Click += new System.EventHandler(this.CloseClick);
			// 
			// buttonNew
			// 
			resources.ApplyResources(this.buttonNew, "buttonNew");
			this.buttonNew.Name = "buttonNew";
			this.buttonNew.UseVisualStyleBackColor = true;
			this.buttonNew.Click += new System.EventHandler(this.NewClick);
			// 
			// buttonResolve
			// 
			resources.ApplyResources(this.buttonResolve, "buttonResolve");
			this.buttonResolve.Name = "buttonResolve";
			this.buttonResolve.UseVisualStyleBackColor = true;
			this.buttonResolve.Click += new System.EventHandler(this.ResolveClick);
			// 
			// waitImg
			// 
			resources.ApplyResources(this.waitImg, "waitImg");
			this.waitImg.Image = Properties.Resources.Animation;
			this.waitImg.Name = "waitImg";
			this.waitImg.TabStop = false;
			// 
			// ConnectedDevices
			// 
			this.AcceptButton = this.buttonClose;
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.buttonClose;
			this.Controls.Add(this.waitImg);
			this.Controls.Add(this.buttonResolve);
			this.Controls.Add(this.buttonNew);
			this.Controls.Add(this.buttonClose);
			this.Controls.Add(this.buttonAssign);
			this.Controls.Add(this.listView);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.SizableToolWindow;
			this.helpProvider1.SetHelpKeyword(this, resources.GetString("$this.HelpKeyword"));
			this.helpProvider1.SetHelpNavigator(this, ((System.Windows.Forms.HelpNavigator)(resources.GetObject("$this.HelpNavigator"))));
			this.Name = "ConnectedDevices";
			this.helpProvider1.SetShowHelp(this, ((bool)(resources.GetObject("$this.ShowHelp"))));
			this.ShowIcon = false;
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.ConnectedDevices_FormClosing);
			((System.ComponentModel.ISupportInitialize)(this.waitImg)).EndInit();
			this.ResumeLayout(false);
		}

		#endregion
	}
}
