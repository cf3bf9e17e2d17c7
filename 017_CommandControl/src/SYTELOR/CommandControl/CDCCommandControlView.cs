/*
 * Shows the command and status screen for one panel device and forwards the user's commands to the
 * host. Show reads the panel row from the database, builds a ControlLoader for its model and
 * firmware, loads each device's records and calls RefreshData, which builds the two status grids,
 * the filter bar, the per-device context menus and the panel status buttons. Device, mode and
 * filter changes all go through BindStatus, which fills the main grid and queues a status request
 * through PerformOperationHandler.Action on the thread pool. Menu clicks build an object[] payload
 * and call the same Action directly. Flag updates arrive through AddObject or UpdateDeviceFlags
 * and are marshalled to the UI thread. A one-second timer refreshes the device clock shown beside
 * the button list.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using SYTELOR.Config;
using SYTELOR.Utilities;
using SYTELOR.Utilities.Api;
using SYTELOR.Utilities.Configuration;
using UdPluginApi.Data;
using UdPluginApi.Events;
using UdPluginApi.Framework;
using UdPluginApi.Framework.Context;
using UdPluginApi.Utilities;
using ZalvaRel.Configuration;
using ZalvaRel.Extensions;
using ZalvaRel.IoC;

namespace SYTELOR.CommandControl
{
    /// <summary>
    /// Command control device configuration/status view
    /// </summary>
    public partial class CDCCommandControlView : UserControl, IPluginControl, IControlForm
    {
        /// <summary>
        /// Holds the callback and the device, type and command identifiers given to Setup. Every
        /// status request and command reads .Action from it without checking the holder itself, so
        /// Setup or SetFormAction must run before Show.
        /// </summary>
        public AsyncControlFormAction PerformOperationHandler;

        #region Variables

        /// <summary>
        /// Device value -1, the same number used as the "no device yet" marker for _firstDeviceId.
        /// </summary>
        public static CDC4Devices NoneDevice = (CDC4Devices)(-1);

        /// <summary>
        /// Trigger load status flag. True then load status/ False not load data
        /// </summary>
        private bool _loadStatus;

        /// <summary>
        /// Selected device index
        /// </summary>
        private int _deviceIndex;

        /// <summary>
        /// First device with commands in the device list
        /// </summary>
        private int _firstDeviceId = -1;

        /// <summary>
        /// Column order per grid, keyed by the device's enum name from ToString. RefreshData clears
        /// it and may replace it with the dictionary read from ColumnsOrder.xml;
        /// SaveColumOrderStatus adds to it when the device changes.
        /// </summary>
        private Dictionary<string, List<ColumnOrder>> _columnsOrder;

        /// <summary>
        /// Device list status control
        /// </summary>
        private IStatusControl _statusList;

        /// <summary>
        /// Event log data status control
        /// </summary>
        private IStatusControl _statusData;

        /// <summary>
        /// Device status data list
        /// </summary>
        private List<StatusDeviceData> _statusDeviceData;

        /// <summary>
        /// Range filter control
        /// </summary>
        private ToolStripDeviceBar _statusRange;

        /// <summary>
        /// Device time span. Offset from utc time
        /// </summary>
        private TimeSpan _timeSpan;

        /// <summary>
        /// Used to resolve the database connection factory, authorization, failure log and dialog
        /// helpers each time they are needed.
        /// </summary>
        private readonly IUdContext _context;
        /// <summary>
        /// Written to only when LogOn is true; every error path here also shows a message box
        /// either way.
        /// </summary>
        private readonly IUdFailureLog _failureLog;

        /// <summary>
        /// List device status
        /// </summary>
        private DeviceSelection _listStatus;

        /// <summary>
        /// current device selected
        /// </summary>
        private CDC4Devices _statusDevice;

        /// <summary>
        /// One context menu per device id, rebuilt by RefreshData. A value is null when the user
        /// has neither command nor clear permission. Panel entries are skipped in that loop, so
        /// Panel has no key and indexing it throws KeyNotFoundException.
        /// </summary>
        private readonly Dictionary<CDC4Devices, ContextMenuStrip> _menus = new Dictionary<CDC4Devices, ContextMenuStrip>();

        /// <summary>
        /// Menu item to pick a value sent with the hardware configuration commands
        /// </summary>
        private readonly TimeOffsetMenuBuilder _timeOffsetMenu = new TimeOffsetMenuBuilder(Labels.TimeOffsetTitle(), 1, 255);

        /// <summary>
        /// Selection modes shown in the device type combo
        /// </summary>
        private readonly DeviceItem[] Range_AllOne = new DeviceItem[3];

        /// <summary>
        /// device configuration definition
        /// </summary>
        private ControlLoader _panelDevicedef;

        /// <summary>
        /// Panel device information
        /// </summary>
        private DeviceInfo _panelDevice;

        /// <summary>
        /// Sync time controls. The check box selects the current workstation time for sync
        /// </summary>
        private DateTimePicker _syncDateTimePicker;
        /// <summary>
        /// Picker for the time part; paired with _syncDateTimePicker by GetSelectedSyncTime.
        /// </summary>
        private DateTimePicker _syncTimeTimePicker;
        /// <summary>
        /// Checked means commands carry DateTime.Now and both pickers are disabled and follow the
        /// clock.
        /// </summary>
        private CheckBox _syncWorkStationTimeCheckBox;
        /// <summary>
        /// Set from the "Common_ExtendedPanel" restricted operation; picks the extended dialog and
        /// the longer payload for panel data.
        /// </summary>
        private bool _useHardwareModel;

        #endregion

        /// <summary>
        /// InitializeComponent must run before InitializeSyncTimeControls, because the latter
        /// inserts controls into menuAskPassword, which the designer code creates.
        /// </summary>
        public CDCCommandControlView(IUdContext context)
        {
            this._context = context;
            this._failureLog = context.Resolve<IUdFailureLog>();
            this.InitializeComponent();
            this.InitializeSyncTimeControls();
            // Created here so RefreshData can call Clear on it during the first Show.
            this._columnsOrder = new Dictionary<string, List<ColumnOrder>>();
        }

        AsyncControlFormAction IControlForm.GetFormAction()
        {
            // Returns whatever Setup or SetFormAction last stored; null until then.
            return this.PerformOperationHandler;
        }

        void IControlForm.SetFormAction(AsyncControlFormAction action)
        {
            this.PerformOperationHandler = action;
        }

        #region Plugin implementations

        /// <summary>
        /// Show the device UI. 
        /// </summary>
        /// <param name="index">device index</param>
        /// <param name="controlId">control Id</param>
        /// <returns>control status</returns>
        Control IPluginControl.Show(int index, string controlId)
        {
            // Kept for the whole view: every query filters on it and every payload and request
            // carries it.
            this._deviceIndex = index;

            DeviceItemData pd;

            // The connection and command are disposed as soon as the panel row is read; later
            // queries open their own.
            using (var connection = this._context.Resolve<IUdDbConnectionFactory>().CreateConnection())
            using (var comm = connection.CreateCommand())
            {
                pd = PanelModelData.GetPanelData(comm, index);
            }

            var controls = PanelModelData.ValueOf((PanelModel)pd.Model)
                .GetControlDefinition(pd.FwVersion);
            // No control definition for this firmware means the model has nothing to show, so Show
            // fails instead of returning an empty view.
            if (controls == null)
            {
                throw new NotSupportedException(string.Format(CultureInfo.CurrentCulture,
                    "Common_NotSupportedBecauseFW", pd.FwVersion));
            }

            var loader = PanelModelData.ValueOf((PanelModel)pd.Model)
                .GetLoaderContext(pd.FwVersion);

            this._panelDevicedef = new ControlLoader(loader, controls);

            this._panelDevice = new DeviceInfo(pd);

            // Records must be loaded before RefreshData, because RefreshData calls BindStatus,
            // which reads each device's DeviceList to build rows.
            this.LoadDeviceData(this._panelDevicedef.SelectDeviceList(), this._panelDevice);

            this.RefreshData(this._panelDevicedef.SelectDeviceList(), this._panelDevicedef.GetRestrictedOperations());

            // The view itself is the control handed back to the host.
            return this;
        }

        #endregion 

        #region Device status control related methods

        internal void ResetView()
        {
        }

        /// <summary>
        /// Select device to watch status
        /// </summary>
        /// <param name="sender">object that event triggered</param>
        /// <param name="e">data sent by the event</param>
        private void CboDevice_SelectedIndexChanged(object sender, EventArgs e)
        {
            // The selected item must be a LabeledId; its id becomes the current device before the
            // refresh.
            var item = ((ToolStripComboBox)sender).SelectedItem as LabeledId;
            this._statusDevice = (CDC4Devices)item.GetId();
            this.RefreshStatus();
        }

        /// <summary>
        /// Update watching devices data
        /// </summary>
        private void RefreshStatus()
        {
            try
            {
                // Combo events raised while RefreshData is still filling the bar are ignored,
                // since _loadStatus is set only as its last step.
                if (!this._loadStatus)
                {
                    return;
                }

                // Both grids are saved under the key of _statusDevice as it stands at this call;
                // the second save replaces the first when it has columns.
                this.SaveColumOrderStatus(ref this._statusList);
                this.SaveColumOrderStatus(ref this._statusData);

                // Reloads the location check list from the first entry whose id matches the
                // current device.
                foreach (StatusDeviceData status in this._statusDeviceData)
                {
                    if (status.Id == (int)this._statusDevice)
                    {
                        this.InitStatusRange(status);
                        break;
                    }
                }

                // EventLogData uses a second grid in Panel2 for the event log records of the
                // selected row; any other device collapses that panel.
                if (this._statusDevice == CDC4Devices.EventLogData)
                {
                    // Add second list for Event Log data view
                    this.splitStatus.Panel2Collapsed = false;
                    if (this._statusData == null)
                    {
                        this.CreateStatusControl(null, ref this._statusData, this.pnStatusData2);
                    }

                    // The detail grid shows EventLog records, so it uses the EventLog menu and the
                    // column order saved under the EventLog key.
                    this._statusData.SetContextMenu(this._menus[CDC4Devices.EventLog]);
                    if (this._columnsOrder.Keys.Contains(CDC4Devices.EventLog.ToString()))
                    {
                        if (this._columnsOrder[CDC4Devices.EventLog.ToString()].Count > 0)
                        {
                            this._statusData.SetColumnsOrderList(this._columnsOrder[CDC4Devices.EventLog.ToString()]);
                        }
                    }
                }
                else
                {
                    this.splitStatus.Panel2Collapsed = true;
                }

                // Rebinds the main grid with the mode currently chosen in the bar; ShowRange ends
                // in BindStatus, which also queues a status request.
                this.ShowRange(this._statusRange.GetSelectedDeviceType());

                this._statusList.SetContextMenu(this._menus[this._statusDevice]);
                if (this._statusList == null)
                {
                    this.CreateStatusControl(null, ref this._statusList, this.panel1);
                }

                // Only a saved, non-empty order is applied, so a device seen for the first time
                // keeps the grid's default columns.
                if (this._columnsOrder.Keys.Contains(this._statusDevice.ToString()) 
                    && this._columnsOrder[this._statusDevice.ToString()].Count > 0)
                {
                    this._statusList.SetColumnsOrderList(this._columnsOrder[this._statusDevice.ToString()]);
                }

                this.RequestDeviceStatus(this._statusDevice);
            }
            catch (Exception ex)
            {
                // Any failure in the refresh is logged when logging is on and shown to the user,
                // leaving the view as far as it got.
                if (this._failureLog.LogOn)
                {
                    this._failureLog.Write(string.Format(CultureInfo.CurrentCulture, "Error refreshing status: {0}", ex));
                }

                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// Stores the grid's current column order under the current device key. An empty order is
        /// never stored, so a grid with no columns cannot wipe an order saved earlier. A null grid
        /// is skipped, which covers the detail grid before it exists.
        /// </summary>
        private void SaveColumOrderStatus(ref IStatusControl statuscontrol)
        {
            if (statuscontrol == null)
            {
                return;
            }

            if (!this._columnsOrder.ContainsKey(this._statusDevice.ToString()))
            {
                if (statuscontrol.GetColumnsOrder().Count > 0)
                {
                    this._columnsOrder.Add(this._statusDevice.ToString(), statuscontrol.GetColumnsOrder());
                }
            }
            else
            {
                if (statuscontrol.GetColumnsOrder().Count > 0)
                {
                    this._columnsOrder[this._statusDevice.ToString()] = statuscontrol.GetColumnsOrder();
                }
            }
        }

        /// <summary>
        /// Show range filter on the list
        /// </summary>
        private void ShowRange(DeviceSelection status)
        {
            // Stays null for every mode but Range; BindStatus then shows rows by mode alone.
            StatusDeviceData selectedDevice = null;
            this._listStatus = status;

            // Filters are enabled first so each mode only has to switch off what it does not use.
            this._statusRange.SetFiltersEnabled(true);

            switch (this._listStatus)
            {
                // FromDeviceIndex switches off the whole filter bar; BindStatus has no branch for
                // this mode, so the grid gets columns but no rows.
                case DeviceSelection.FromDeviceIndex:
                    this._statusRange.SetFiltersEnabled(false);
                    break;
                // Name and id modes keep the filters but lock the min and max boxes; the rows come
                // from the record flags, not from a range.
                case DeviceSelection.WithNames:
                case DeviceSelection.WithId:
                    this._statusRange.SetInputsEnabled(false);
                    break;
                // Range mode unlocks the boxes, checks every location and reloads min and max from
                // the device's own limits, so each switch into Range starts from the full range.
                case DeviceSelection.Range:
                    this._statusRange.SetInputsEnabled(true);

                    // Set list to defaults and enable
                    this._statusRange.GetCheckList().ChangeSelectedList(CheckState.Checked);

                    foreach (var t in this._statusDeviceData)
                    {
                        if (t.Id == (int)this._statusDevice)
                        {
                            this._statusRange.SetMinimumValue(t.Min);
                            this._statusRange.SetMaximumValue(t.Max);
                            break;
                        }
                    }

                    // Value is read without a HasValue check, so both boxes must hold a number
                    // here; after the loop they do whenever the current device is in
                    // _statusDeviceData.
                    selectedDevice = this.CreateSelection(this._statusRange.GetMinimumValue().Value, this._statusRange.GetMaximumValue().Value,
                        this._statusRange.GetSelectedLocations());

                    break;
            }

            this.BindStatus(this._statusDevice, this._listStatus, selectedDevice);
        }

        /// <summary>
        /// Host event adapter: unpacks the parameters and passes them on.
        /// </summary>
        public void UpdateDeviceFlags(object sender, EventUdDeviceFlagsChangedParameters args)
        {
            this.UpdateDeviceFlags(args.DeviceType, args.DeviceIndex, args.DeviceFlags);
        }

        /// <summary>
        /// It updates the screen based on the flags provided
        /// </summary>
        /// <param name="deviceType"></param>
        /// <param name="deviceIndex"></param>
        /// <param name="deviceFlags"></param>
        public void UpdateDeviceFlags(int deviceType, int deviceIndex, IDictionary<string, bool> deviceFlags)
        {
            // Can be called from a worker thread; Invoke runs the update on the UI thread and
            // blocks until it is done. The type and index only appear in the error log.
            try
            {
                MethodInvoker invoker = delegate
                {
                    this.FillItems(this.flpButtonList.Controls, deviceFlags);
                };

                if (this.InvokeRequired)
                {
                    this.Invoke(invoker);
                }
                else
                {
                    invoker();
                }
            }
            catch (Exception ex)
            {
                if (this._failureLog.LogOn)
                {
                    this._failureLog.Write(string.Format(CultureInfo.CurrentCulture, "Error in UpdateDeviceFlag, deviceType:{0}, deviceIndex:{1}, deviceFlags:{2} - {3}", deviceType, deviceIndex, deviceFlags, ex));
                }

                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// It enables or disables the status buttons according to the flags
        /// </summary>
        /// <param name="ct"></param>
        /// <param name="objList"></param>
        private void FillItems(Control.ControlCollection ct, IDictionary<string, bool> objList)
        {
            // For each StatusItemButton, looks for a flag whose key equals the button Tag as text,
            // ignoring case by the current culture, and enables or disables it by the flag's
            // value; the first match wins. Example: flags {"k1": true, "k2": false} with a button
            // tagged "K2" disables that button. Buttons with no matching key and non-button
            // controls such as the title label are left as they are.
            foreach (var items in ct)
            {
                var buttonItem = items as StatusItemButton;
                if (buttonItem != null)
                {
                    foreach (var it in objList)
                    {
                        if (it.Key.Equals(buttonItem.Tag.ToString(), StringComparison.CurrentCultureIgnoreCase))
                        {
                            if (it.Value)
                            {
                                buttonItem.Enable();
                            }
                            else
                            {
                                buttonItem.Disable();
                            }

                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Rebuilds the whole view from the device list: permissions, grids, images, filter bar,
        /// menus and panel buttons, then binds the first device and restores column order. Returns
        /// false when any step throws; the error is logged and shown.
        /// </summary>
        private bool RefreshData(List<StatusDeviceData> statusDeviceData, ICollection<string> restrictedOperations)
        {
            try
            {
                // Without the command permission the product menu is hidden and disabled as a
                // whole.
                var isAuthorized = this._context.Resolve<IUdContextAuthorization>().IsAuthorized(UdPermissionType.CommandAndControlActionsAccess);
                this.productMenu.Visible = isAuthorized;
                this.productMenu.Enabled = isAuthorized;

                // The restricted operation names come from the control definition; only the
                // privileged entry gates menuAskPassword here.
                this.menuAskPassword.Enabled = restrictedOperations.Contains("Common_PrivilegedOperations");
                this._useHardwareModel = restrictedOperations.Contains("Common_ExtendedPanel");

                // Saved orders from a previous Show are dropped; the file read further down may
                // replace the dictionary.
                this._columnsOrder.Clear();
                this._statusDeviceData = statusDeviceData;
                // The grid and its SelectionChanged handler are set up only once, so calling
                // RefreshData again does not add a second subscription.
                if (this._statusList == null)
                {
                    this.CreateStatusControl(null, ref this._statusList, this.panel1);
                    ((StatusGrid)this._statusList).SelectionChanged += this.RefreshDataDeviceStatus;
                }

                if (this._statusData == null)
                {
                    this.CreateStatusControl(null, ref this._statusData, this.pnStatusData2);
                }

                // The same three images are given to both grids.
                var checkedImage = EmbeddedResourceLoader.LoadBitmap(this.GetType(), "check.ico");
                var unCheckedImage = EmbeddedResourceLoader.LoadBitmap(this.GetType(), "uncheck.ico");
                var buttonImage = EmbeddedResourceLoader.LoadBitmap(this.GetType(), "battery-35.png");

                this._statusList.SetStatusImages(checkedImage, unCheckedImage, buttonImage);
                this._statusData.SetStatusImages(checkedImage, unCheckedImage, buttonImage);

                // The filter bar wraps the designer's toolStatus and is created once for the life
                // of the view.
                if (this._statusRange == null)
                {
                    this._statusRange = new ToolStripDeviceBar(this.toolStatus);
                }

                var deviceComboBoxItems = new List<LabeledId>();

                // Reset so the loop below picks the first device of this list, not one kept from
                // an earlier Show.
                this._firstDeviceId = -1;

                DeviceStatusForm.LoadSavedStatus(statusDeviceData);

                // Folder where ColumnsOrder.xml is looked for.
                var myDocuments = Environment.GetFolderPath(Environment.SpecialFolder.Personal);                
                // Buttons and menus are rebuilt from scratch, so entries left from an earlier list
                // are removed first.
                this.flpButtonList.Controls.Clear();
                this._menus.Clear();
                // Panel entries become status buttons and get no combo entry or menu. EventLog
                // gets a menu but no combo entry, since it is reached through EventLogData. Every
                // other device gets both. Example: [Panel, EventLog, Cartridge] gives Panel
                // buttons, combo [Cartridge], menus for EventLog and Cartridge, and EventLog as
                // the first device.
                for (var i = 0; i < statusDeviceData.Count; i++)
                {
                    if (statusDeviceData[i].Id == (int)CDC4Devices.Panel) // It is a none command device 
                    {
                        this.LoadPanelData(statusDeviceData[i], statusDeviceData[i].Name);
                        continue;
                    }

                    var data = new LabeledId(statusDeviceData[i].Id, statusDeviceData[i].Name);
                    if (statusDeviceData[i].Id != (int)CDC4Devices.EventLog)
                    {
                        deviceComboBoxItems.Add(data);
                    }

                    // Get list of commands to apply based on the currently selected device
                    var commands = this.GetDeviceMenuCommands((CDC4Devices)statusDeviceData[i].Id, statusDeviceData[i].CommandList);
                    // Add throws on a repeated device id, which ends the refresh in the catch
                    // block.
                    this._menus.Add((CDC4Devices)statusDeviceData[i].Id, commands);

                    if (this._firstDeviceId == -1)
                    {
                        this._firstDeviceId = statusDeviceData[i].Id;
                    }
                }

                this._statusRange.SetLocations(deviceComboBoxItems);
                // The three modes fill the array in index order 0, 1, 2 and are handed to the
                // bar's mode combo together.
                this.Range_AllOne[2] = new DeviceItem(DeviceSelection.WithNames, CultureResources.GetString("From Device Selected"));
                this.Range_AllOne[1] = new DeviceItem(DeviceSelection.Range, CultureResources.GetString("With ID"));
                this.Range_AllOne[0] = new DeviceItem(DeviceSelection.WithId, CultureResources.GetString("With Names"));
                this._statusRange.SetDeviceTypes(this.Range_AllOne);

                // The view opens in WithId mode with empty min and max boxes and the inputs
                // locked.
                this._listStatus = DeviceSelection.WithId;
                this._statusRange.SetMaximumValue(null);
                this._statusRange.SetMinimumValue(null);

                // Uses the first entry of the list, which may be the Panel entry; an empty list
                // throws here and RefreshData returns false.
                this.InitStatusRange(statusDeviceData[0]);

                this._statusRange.SetInputsEnabled(false);

                // If every entry was Panel, _firstDeviceId is still -1, GetStatusDeviceData finds
                // nothing and BindStatus returns without rows.
                this.BindStatus((CDC4Devices)this._firstDeviceId, this._listStatus, null);

                // set columns
                var columnsXmlPath = string.Format(CultureInfo.InvariantCulture, "{0}\\{1}", myDocuments, "ColumnsOrder.xml");
                // Anything other than the expected dictionary, including a missing file if the
                // serializer returns null, leaves the empty dictionary from the Clear above.
                var xmlData = Serializer.DeserializeData(columnsXmlPath) as Dictionary<string, List<ColumnOrder>>;

                if (xmlData != null)
                {
                    this._columnsOrder = xmlData;
                }

                if (this._columnsOrder.ContainsKey(this._statusDevice.ToString())
                    && this._columnsOrder[this._statusDevice.ToString()].Count > 0)
                {
                    this._statusList.SetColumnsOrderList(this._columnsOrder[this._statusDevice.ToString()]);
                }

                // _statusDevice was set by BindStatus; if it has no menu key, this throws and the
                // refresh reports failure.
                this._statusList.SetContextMenu(this._menus[this._statusDevice]);
                // The clock starts only once the view is built.
                this.timer1.Enabled = true;
                // Last step: combo events are handled only from here on.
                this._loadStatus = true;

                return true;
            }
            catch (Exception ex)
            {
                if (this._failureLog.LogOn)
                {
                    this._failureLog.Write(string.Format(CultureInfo.CurrentCulture, "Error in RefreshData, statusDeviceData:{0}, restrictedOperations:{1} - {2}", statusDeviceData, restrictedOperations, ex));
                }

                MessageBox.Show(ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Device list selection changed: show the event log data of the selected row
        /// </summary>
        /// <param name="sender">object to send event, sender</param>
        /// <param name="e">parameters for selection event</param>
        private void RefreshDataDeviceStatus(object sender, EventArgs e)
        {
            // Only EventLogData has a detail list; selection changes for other devices do nothing
            // here.
            if (this._statusDevice == CDC4Devices.EventLogData)
            {
                ((DataGridView)this._statusData).Rows.Clear();
                // Null means no row is selected, so the detail grid stays empty.
                if (this._statusList.GetSelectedRows() == null)
                {
                    return; // get out if no selection to avoid runtime errors
                }

                // Reloads every device's records from the database on each selection change before
                // the event log rows are read.
                this.LoadDeviceData(this._panelDevicedef.SelectDeviceList(), this._panelDevice);

                StatusDeviceData statusData = this.GetStatusDeviceData(CDC4Devices.EventLog);
                // Uses the first selected row as the event index; LoadEventLogRecords replaces the
                // EventLog device's DeviceList with the matching record ids.
                this.LoadEventLogRecords(statusData, this._statusList.GetSelectedRows()[0]);

                this._statusData.CleanUp();
                foreach (RecordData t in statusData.DeviceList)
                {
                    t.Show = true;
                    // These records carry no name, so the text is built from the EventLog
                    // locations or from the record's own ToString.
                    this._statusData.AddImageRow(GetRecordName(t, statusData.LocationList), t.Index);
                }

                this.RequestDeviceStatus(CDC4Devices.EventLogData);
            }
        }

        /// <summary>
        /// Load the records of every device that has a table
        /// </summary>
        /// <param name="statusDeviceData">Device list</param>
        /// <param name="deviceInfo">Panel device information</param>
        private void LoadDeviceData(List<StatusDeviceData> statusDeviceData, DeviceInfo deviceInfo)
        {
            // Devices without a table name keep their current records.
            foreach (StatusDeviceData device in statusDeviceData)
            {
                if (device.TableName != null)
                {
                    this.LoadRecordData(device, deviceInfo);
                }
            }
        }

        /// <summary>
        /// It returns data for a specific status device requested
        /// </summary>
        /// <param name="device">device to look for</param>
        /// <returns>device data or null</returns>
        private StatusDeviceData GetStatusDeviceData(CDC4Devices device)
        {
            if (this._statusDeviceData == null)
            {
                return null;
            }

            // Returns the first entry with the device's id, or null when none matches or no list
            // is loaded yet.
            return this._statusDeviceData.Where(it => it.Id == (int)device).FirstOrDefault();
        }

        /// <summary>
        /// Fill the device list
        /// </summary>
        /// <param name="device">device to show</param>
        /// <param name="listStatus">selection mode</param>
        /// <param name="statusDevice">range and locations selected</param>
        private void BindStatus(CDC4Devices device, DeviceSelection listStatus, StatusDeviceData statusDevice)
        {
            // device data grid populate
            this._statusDevice = device;

            // _statusDevice is already updated even when no data is found and the method returns.
            StatusDeviceData myStatusDeviceData = this.GetStatusDeviceData(device);
            if (myStatusDeviceData == null)
            {
                return;
            }

            // Resets the grid before columns and rows are added again, so rebinding never stacks
            // rows.
            this._statusList.InitControl(true);

            // Add image column and rest of columns
            this._statusList.AddTextColumn(CultureResources.GetString("Common_Item"), "RecordName");

            // Only status fields marked Show get a column; their ids become the column keys.
            foreach (StatusData statusField in myStatusDeviceData.DeviceStatusList)
            {
                if (statusField.Show)
                {
                    this._statusList.AddStatusColumn(statusField.Name, statusField.Id);
                }
            }

            // For EventLogData the detail grid is rebuilt too, with the EventLog columns and all
            // of its current records.
            if (this._statusDevice == CDC4Devices.EventLogData)
            {
                this._statusData.InitControl(true);
                // Add image column and rest of columns
                this._statusData.AddTextColumn(CultureResources.GetString("Common_Item"), "RecordName");

                var eventlog = this.GetStatusDeviceData(CDC4Devices.EventLog);
                if (eventlog != null)
                { 
                    foreach (StatusData statusField in eventlog.DeviceStatusList)
                    {
                        if (statusField.Show)
                        {
                            this._statusData.AddStatusColumn(statusField.Name, statusField.Id);
                        }
                    }

                    foreach (RecordData rdata in eventlog.DeviceList)
                    {
                        rdata.Show = true;
                        // Names use the location list of the bound device, not that of EventLog.
                        this._statusData.AddImageRow(GetRecordName(rdata, myStatusDeviceData.LocationList), rdata.Index);
                    }
                }
            }

            // A device without records gets columns only, and no status request is queued.
            if (myStatusDeviceData.DeviceList == null)
            {
                return;
            }

            foreach (RecordData recordData in myStatusDeviceData.DeviceList)
            {
                // Range mode shows a record only when its index lies in [Min, Max] and, if
                // locations were chosen, inside either interval of one of them. Example: Min 1,
                // Max 10 and a location 3–5 / 8–9 show indexes 3, 4, 5, 8 and 9. A null selection
                // shows nothing, and an empty location choice gives Min = Max = 0.
                if (listStatus == DeviceSelection.Range)
                {
                    recordData.Show = false;

                    if ((statusDevice != null) && (recordData.Index >= statusDevice.Min) && (recordData.Index <= statusDevice.Max))
                    {
                        if (statusDevice.LocationList == null)
                        {
                            recordData.Show = true;
                        }
                        else
                        {
                            for (int i = 0; i < statusDevice.LocationList.Count; i++)
                            {
                                var items = statusDevice.LocationList[i];
                                if ((recordData.Index >= items.Min && recordData.Index <= items.Max)
                                 || (recordData.Index >= items.Min2 && recordData.Index <= items.Max2))
                                {
                                    recordData.Show = true;
                                    break;
                                }
                            }
                        }
                    }

                    if (recordData.Show)
                    {
                        this._statusList.AddImageRow(GetRecordName(recordData, myStatusDeviceData.LocationList), recordData.Index);
                    }
                }
                else if (listStatus == DeviceSelection.WithId)
                {
                    // Id mode lists only records enabled by the load, that is indexes found in the
                    // device's table.
                    if (recordData.Enable)
                    {
                        recordData.Show = true;
                        this._statusList.AddImageRow(GetRecordName(recordData, myStatusDeviceData.LocationList), recordData.Index);
                    }
                    else
                    {
                        recordData.Show = false;
                    }
                }
                else if (listStatus == DeviceSelection.WithNames)
                {
                    // Name mode lists every record, enabled or not.
                    recordData.Show = true;
                    this._statusList.AddImageRow(GetRecordName(recordData, myStatusDeviceData.LocationList), recordData.Index);
                }
            }

            // Clears any rows marked disabled by an earlier binding.
            this._statusList.SetRowsToDisable(new int[0]);
            // The grid is ready, so the host is asked to send fresh status for it.
            this.RequestDeviceStatus(device);
        }

        /// <summary>
        /// Get name of device from status device data and location names.
        /// If a device is mapped to locations, the location names are appended (separated by ; )
        /// </summary>
        /// <param name="rdata">Device data</param>
        /// <param name="locationList">Locations for status device</param>
        /// <returns>Device index, location names and device name, or the device text if no location matches</returns>
        private static string GetRecordName(RecordData rdata, List<LocationData> locationList)
        {
            // Collects the name of every location whose first or second interval holds the index;
            // && binds tighter than ||, so each interval is checked on its own. Example: index 7
            // in a location "L1" spanning 5–9 with record name "R" gives "7 - L1 - R"; two
            // matching locations are joined with "; ".
            List<String> locNames = new List<string>();
            if (locationList != null)
            {
                foreach (var ld in locationList)
                {
                    if (rdata.Index >= ld.Min && rdata.Index <= ld.Max || rdata.Index >= ld.Min2 && rdata.Index <= ld.Max2)
                    {
                        locNames.Add(ld.Name);
                    }
                }
            }

            if (locNames.Count > 0)
            {
                return String.Format(CultureInfo.CurrentCulture, "{0} - {1} - {2}", rdata.Index, String.Join("; ", locNames.ToArray()), rdata.Name);
            }
            return rdata.ToString();
        }

        /// <summary>
        /// Request the status of a device in the background
        /// </summary>
        /// <param name="device">Device to request the status of</param>
        private void RequestDeviceStatus(CDC4Devices device)
        {
            // Read on the UI thread so the worker only gets the delegate. The parameters carry
            // command 0, no rows and an empty payload; exceptions thrown by the handler on the
            // worker are not caught here.
            var handler = this.PerformOperationHandler.Action;
            if (handler != null)
            {
                ThreadPool.QueueUserWorkItem(state => handler(this, new EventUdDevicePerformOperationParameters(this._deviceIndex, (int)device, 0, null, 1, new object[0])));
            }
        }

        /// <summary>
        /// Show the status buttons of the panel
        /// </summary>
        /// <param name="device">panel device data</param>
        /// <param name="name">panel title</param>
        private void LoadPanelData(StatusDeviceData device, string name)
        {
            // The panel's name is shown as a label ahead of its buttons.
            var label = new Label { Text = name, AutoSize = true };
            this.flpButtonList.Controls.Add(label);

            foreach (StatusData status in device.DeviceStatusList)
            {
                // The Tag holds the status id, which FillItems compares as text with incoming flag
                // keys.
                var button = new StatusItemButton { Text = status.Name, Tag = status.Id };
                this.flpButtonList.Controls.Add(button);
            }
        }

        /// <summary>
        /// Init status list
        /// </summary>
        /// <param name="menu">Context menu list</param>
        /// <param name="status">status list control</param>
        /// <param name="panel">Parent control</param>
        private void CreateStatusControl(ContextMenuStrip menu, ref IStatusControl status, Panel panel)
        {
            // Assigns the new grid through the ref parameter so the caller's field is set, and
            // hosts it in the given panel. Every call here passes a null menu; menus are set later
            // with SetContextMenu.
            status = StatusGrid.Create(this._failureLog, menu);
            panel.Controls.Add(status as Control);
        }

        /// <summary>
        /// Init device context menu
        /// </summary>
        /// <param name="device">device</param>
        /// <param name="devices">device commands</param>
        /// <returns>device context menu</returns>
        private ContextMenuStrip GetDeviceMenuCommands(CDC4Devices device, IList<IdName> devices)
        {
            // Command items need the actions permission and at least one command; the clear item
            // needs the flags setup permission. With neither, the device gets a null menu.
            var userPrivilegeService = this._context.Resolve<IUdContextAuthorization>();
            var userMayPerformOperation = userPrivilegeService.IsAuthorized(UdPermissionType.CommandAndControlActionsAccess) && devices != null && devices.Count > 0;
            var userMayClearData = userPrivilegeService.IsAuthorized(UdPermissionType.CommandAndControlFlagsSetupAccess);

            if (!userMayPerformOperation && !userMayClearData)
            {
                return null;
            }

            ContextMenuStrip menuItem = new ContextMenuStrip
            {
                Tag = device
            };
            // Opening checks the selection each time, so command items are enabled only while rows
            // are selected.
            menuItem.Opening += this.MenuOpening;

            if (userMayPerformOperation)
            {
                foreach (IdName menu in devices)
                {
                    // The command's IdName goes in the item Tag and the device in the owner's Tag;
                    // Menu_Click reads both, and MenuVisibility treats any item with a Tag as a
                    // command.
                    var item = menuItem.Items.Add(menu.Name, null, this.Menu_Click);
                    item.Owner.Tag = device;
                    item.Tag = menu;
                }
            }

            // A separator is added after the commands only when something follows them: the clear
            // item, or the offset item for HardwareConfiguration.
            if (userMayPerformOperation)
            {
                if (userMayClearData || device == CDC4Devices.HardwareConfiguration)
                {
                    menuItem.Items.Add(new ToolStripSeparator());
                }
            }

            if (userMayPerformOperation && device == CDC4Devices.HardwareConfiguration)
            {
                // HardwareConfiguration also gets the offset picker, whose value GetPayload adds
                // for command 3.
                menuItem.Items.Add(this._timeOffsetMenu.BuildMenuItem());
            }

            if (userMayClearData)
            {
                // This item has no Tag, so MenuVisibility leaves it enabled even with no rows
                // selected.
                menuItem.Items.Add(CultureResources.GetString("Common_ClearStatus"), null, this.MenuClearDeviceStatus);
            }

            return menuItem;
        }

        /// <summary>
        /// Context menu opening on the device status list
        /// </summary>
        /// <param name="sender">sender object</param>
        /// <param name="e">arguments</param>
        private void MenuOpening(object sender, CancelEventArgs e)
        {
            // Runs on every opening, so the enabled state always matches the selection at that
            // moment.
            this.MenuVisibility(sender);
        }

        /// <summary>
        /// Clear current device status
        /// </summary>
        /// <param name="sender">object that triggered event</param>
        /// <param name="e">send data</param>
        private void MenuClearDeviceStatus(object sender, EventArgs e)
        {
            // Clears status for the device currently shown, whichever menu was opened.
            this.RunClearStatus(this._statusDevice);
        }

        /// <summary>
        /// Selection mode changed
        /// </summary>
        /// <param name="sender">selection mode combo</param>
        /// <param name="e">data sent by the event</param>
        private void CboStatus_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Ignored while RefreshData is still filling the combos.
            if (!this._loadStatus)
            {
                return;
            }

            // The selected item must be a DeviceItem; its selection mode rebinds the grid.
            var item = ((ToolStripComboBox)sender).SelectedItem as DeviceItem;
            this.ShowRange(item.GetSelection());
        }

        /// <summary>
        /// Accept only digits in the range boxes
        /// </summary>
        private void TxtNumber_KeyPress(object sender, KeyPressEventArgs e)
        {
            // Drops every key except digits and backspace, so the range boxes only get unsigned
            // whole numbers by typing.
            if (!char.IsDigit(e.KeyChar) && e.KeyChar != '\b')
            {
                e.Handled = true;
            }
        }

        /// <summary>
        /// Enable the command items only when rows are selected
        /// </summary>
        /// <param name="sender">context menu</param>
        private void MenuVisibility(object sender)
        {
            // Without a selection only the tagged command items are disabled; with one every item
            // is enabled again, including items disabled on an earlier opening.
            var menu = sender as ContextMenuStrip;
            if (!this.HasSelectedRows())
            {
                foreach (ToolStripItem item in menu.Items)
                {
                    if (item.Tag != null)
                    {
                        item.Enabled = false;
                    }
                }
            }
            else
            {
                foreach (ToolStripItem item in menu.Items)
                {
                    item.Enabled = true;
                }
            }
        }

        private bool HasSelectedRows()
        {
            // Null means no row is selected in the main grid.
            return this._statusList.GetSelectedRows() != null;
        }

        /// <summary>
        /// It runs the clear status dialog
        /// </summary>
        /// <param name="device"></param>
        private void RunClearStatus(CDC4Devices device)
        {
            // Nothing to clear before RefreshData has loaded the device list.
            if (this._statusDeviceData == null)
            {
                return;
            }

            // The dialog edits the shared device list; its result is taken back whether the user
            // accepts or cancels.
            DeviceStatusForm form = new DeviceStatusForm(this._statusDeviceData, device)
            {
                StartPosition = FormStartPosition.CenterParent
            };

            // On OK the grid is rebuilt with the current filter so the cleared data shows at once;
            // on cancel only the list is taken back.
            if (form.ShowDialog() == DialogResult.OK)
            {
                this._statusDeviceData = form.GetDevices();
                var data = this.GetRangeSelection();
                this.BindStatus(this._statusDevice, this._listStatus, data);

                return;
            }

            this._statusDeviceData = form.GetDevices();
        }

        /// <summary>
        /// Context menu actions
        /// </summary>
        /// <param name="sender">context menu item</param>
        /// <param name="e">arguments available in this event</param>
        private void Menu_Click(object sender, EventArgs e)
        {
            ToolStripItem item = sender as ToolStripItem;

            try
            {
                EventHandler<EventUdDevicePerformOperationParameters> handler = this.PerformOperationHandler.Action;
                if (handler != null)
                {
                    // The owner Tag holds the device and the item Tag the IdName set when the menu
                    // was built.
                    int deviceType = (int)item.Owner.Tag;
                    int deviceId = (item.Tag as IdName).Id;

                    var payload = this.GetPayload((CDC4Devices)deviceType, deviceId);

                    EventUdDevicePerformOperationParameters args;
                    // OutputBoard, EventLogData and the default case use rows selected in the main
                    // grid; EventLog commands use the detail grid, since EventLog records are
                    // shown there.
                    if ((deviceType == (int)CDC4Devices.OutputBoard) || (deviceType == (int)CDC4Devices.EventLogData))
                    {
                        args = new EventUdDevicePerformOperationParameters(this._deviceIndex, deviceType, deviceId,
                            this._statusList.GetSelectedRows(), 2, payload);
                    }
                    else if (deviceType == (int)CDC4Devices.EventLog)
                    {
                        args = new EventUdDevicePerformOperationParameters(this._deviceIndex, deviceType, deviceId,
                           this._statusData.GetSelectedRows(), 2, payload);
                    }
                    else
                    {
                        args = new EventUdDevicePerformOperationParameters(this._deviceIndex, deviceType, deviceId,
                           this._statusList.GetSelectedRows(), 2, payload);
                    }

                    // Called directly on the UI thread with a null sender, unlike status requests,
                    // which go through the thread pool.
                    handler(null, args);
                }
            }
            catch (Exception ex)
            {
                if (this._failureLog.LogOn)
                {
                    this._failureLog.Write(string.Format(CultureInfo.CurrentCulture, "Error in Menu_Click, sender:{0} - {1}", item, ex));
                }

                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// Build up data payload to send with the command. Data depends on devices and commands
        /// </summary>
        /// <param name="device">Device type</param>
        /// <param name="commandId">command data</param>
        /// <returns>Data object</returns>
        private object[] GetPayload(CDC4Devices device, int commandId)
        {
            // Each payload starts with the device as an int and the command id. Cartridge and Kdc
            // add the device index. HardwareConfiguration and EventLogData add the device index
            // and, for command 3, the offset. EventLog adds the first selected row of the main
            // grid, then the device index. Panel adds the device index and the sync time. Any
            // other device sends an empty array.
            List<object> datalist = new List<object>();
            switch (device)
            {
                case CDC4Devices.Cartridge:
                case CDC4Devices.Kdc:
                    datalist.Add((int)device);
                    datalist.Add(commandId);
                    datalist.Add(this._deviceIndex);
                    break;
                case CDC4Devices.HardwareConfiguration:
                case CDC4Devices.EventLogData:
                    datalist.Add((int)device);
                    datalist.Add(commandId);
                    datalist.Add(this._deviceIndex);
                    // Example: command 3 on HardwareConfiguration with device index 4 and offset
                    // 12 gives [(int)HardwareConfiguration, 3, 4, (byte)12]; the cast sends the
                    // offset as one byte.
                    if (commandId == 3)
                    {
                        datalist.Add((byte)this._timeOffsetMenu.GetCurrentValue());
                    }
                    break;
                case CDC4Devices.EventLog:
                    datalist.Add((int)device);
                    datalist.Add(commandId);
                    // Takes the first selected row; with no selection GetSelectedRows gives null
                    // and this throws, which Menu_Click catches.
                    datalist.Add(this._statusList.GetSelectedRows()[0]);
                    datalist.Add(this._deviceIndex);
                    break;
                case CDC4Devices.Panel:
                    datalist.Add((int)device);
                    datalist.Add(commandId);
                    datalist.Add(this._deviceIndex);
                    // With the checkbox checked the local workstation time is sent; otherwise the
                    // time built from the two pickers.
                    datalist.Add(!this._syncWorkStationTimeCheckBox.Checked ? this.GetSelectedSyncTime() : DateTime.Now);
                    break;
            }

            return datalist.ToArray();
        }

        /// <summary>
        /// Range and locations entered in the filter bar
        /// </summary>
        /// <returns>selection, or null if not in range mode</returns>
        private StatusDeviceData GetRangeSelection()
        {
            // Outside Range mode there is no selection and BindStatus lists rows by mode alone.
            if (this._listStatus == DeviceSelection.Range)
            {
                LocationItemData[] locations = this._statusRange.GetSelectedLocations();
                // An empty max becomes 1 and an empty min copies the max, and both are written
                // back into the bar. Example: both empty give 1..1; min empty and max 20 give
                // 20..20.
                if (!this._statusRange.GetMaximumValue().HasValue)
                {
                    this._statusRange.SetMaximumValue(1);
                }

                if (!this._statusRange.GetMinimumValue().HasValue)
                {
                    this._statusRange.SetMinimumValue(this._statusRange.GetMaximumValue());
                }

                return this.CreateSelection(this._statusRange.GetMinimumValue().Value, this._statusRange.GetMaximumValue().Value, locations);
            }

            return null;
        }

        /// <summary>
        /// Build a selection from a range and the selected locations
        /// </summary>
        /// <param name="min">first index</param>
        /// <param name="max">last index</param>
        /// <param name="locations">selected locations</param>
        /// <returns>selection</returns>
        private StatusDeviceData CreateSelection(int min, int max, LocationItemData[] locations)
        {
            // Null locations mean no location filter, so every index in the range is shown.
            var selection = new StatusDeviceData { Min = min, Max = max };
            if (locations == null)
            {
                return selection;
            }

            // An empty location choice sets the range to 0..0, so at most index 0 can show.
            if (locations.Length == 0)
            {
                selection.Min = 0;
                selection.Max = 0;
                return selection;
            }

            // Each chosen location id is mapped to the device's LocationData with the same id. If
            // none match, the list stays empty but not null, and BindStatus then shows no rows.
            // The current device must have a location list here.
            selection.LocationList = new List<LocationData>();
            StatusDeviceData device = this.GetStatusDeviceData(this._statusDevice);
            foreach (LocationItemData location in locations)
            {
                foreach (LocationData data in device.LocationList)
                {
                    if (location.Id == data.Id)
                    {
                        selection.LocationList.Add(data);
                    }
                }
            }

            return selection;
        }

        /// <summary>
        /// Init the location list of the range filter
        /// </summary>
        /// <param name="device">device data</param>
        private void InitStatusRange(StatusDeviceData device)
        {
            // The check list gets one entry per device location, and is hidden when the device has
            // none.
            var locations = new List<LocationItemData>();
            if (device.LocationList != null)
            {
                foreach (LocationData it in device.LocationList)
                {
                    locations.Add(new LocationItemData(it.Id, 0, it.Name));
                }

                this._statusRange.SetCheckListVisible(true);
            }
            else
            {
                this._statusRange.SetCheckListVisible(false);
            }

            // The list is always replaced, even with no entries, so locations of the previous
            // device never remain.
            this._statusRange.GetCheckList().UpdateList(locations);
        }

        /// <summary>
        /// Read the records of a device from the database
        /// </summary>
        /// <param name="statusDevice">device to query</param>
        /// <param name="deviceInfo">panel device information</param>
        private void LoadRecordData(StatusDeviceData statusDevice, DeviceInfo deviceInfo)
        {
            // Records are rebuilt on each load; EventLog matches none of the branches below and
            // keeps this empty list until LoadEventLogRecords fills it.
            statusDevice.DeviceList = new List<RecordData>();

            CDC4Devices dtype = (CDC4Devices)statusDevice.Id;
            // HardwareConfiguration records come from the unit join and hold only the ids the
            // query returns.
            if (dtype == CDC4Devices.HardwareConfiguration)
            {
                string query = string.Format(CultureInfo.InvariantCulture,
                "SELECT p.vPhoto0Index as RecordId, u.vUdoUnitName as RecordName FROM [ProcessStatus] p " +
                "JOIN [UdoUnit] u ON u.lUdoUnitIndex = p.vPhoto0Index WHERE cPhotoorkIndex = {0}", this._deviceIndex);

                List<object[]> reader;
                using (var connection = this._context.Resolve<IUdDbConnectionFactory>().CreateConnection())
                using (var comm = connection.CreateCommand())
                {
                    reader = DBMgr.GetArray(comm, query);
                }

                GetRecordDataFromReader(statusDevice, reader);
                return;
            }

            // EventLogData records come from the EventLog table of this device, one per row.
            if (dtype == CDC4Devices.EventLogData)
            {
                string query = string.Format(CultureInfo.InvariantCulture,
                    "SELECT RecordId, RecordName FROM [EventLog] WHERE DeviceIndex = {0}", this._deviceIndex);

                List<object[]> reader;
                using (var connection = this._context.Resolve<IUdDbConnectionFactory>().CreateConnection())
                using (var comm = connection.CreateCommand())
                {
                    reader = DBMgr.GetArray(comm, query);
                }

                GetRecordDataFromReader(statusDevice, reader);
                return;
            }

            // Any other device gets a record for each index from 1 to the maximum that DeviceInfo
            // reports for its type name, named from matching table rows.
            if (dtype != CDC4Devices.EventLog)
            {
                string query = string.Format(CultureInfo.InvariantCulture,
                    "SELECT {0}, {1} FROM {2} WHERE DeviceIndex = {3}",
                    statusDevice.IndexField, statusDevice.NameField, statusDevice.TableName, this._deviceIndex);

                int maximum;
                string deviceName;
                deviceInfo.GetDeviceRange(dtype.ToString(), out deviceName, out maximum);
                // These limits are also what ShowRange puts in the min and max boxes when Range
                // mode is picked.
                statusDevice.Min = 1;
                statusDevice.Max = maximum;

                List<object[]> reader;
                using (var connection = this._context.Resolve<IUdDbConnectionFactory>().CreateConnection())
                using (var comm = connection.CreateCommand())
                {
                    reader = DBMgr.GetArray(comm, query);
                }

                GetRecordDataFromReader(statusDevice, 1, maximum, reader);
            }
        }

        /// <summary>
        /// Read the event log records of a selected device
        /// </summary>
        /// <param name="statusDevice">event log device data</param>
        /// <param name="selectedIndex">selected device row</param>
        private void LoadEventLogRecords(StatusDeviceData statusDevice, int selectedIndex)
        {
            // The previous event's records are replaced by the ids stored for this device and
            // event index.
            statusDevice.DeviceList = new List<RecordData>();
            string query = string.Format(CultureInfo.InvariantCulture,
                "SELECT RecordId FROM [EventLogData] WHERE DeviceIndex = {0} AND EventIndex = {1}", this._deviceIndex, selectedIndex);

            List<object[]> reader = null;
            using (var connection = this._context.Resolve<IUdDbConnectionFactory>().CreateConnection())
            using (var comm = connection.CreateCommand())
            {
                reader = DBMgr.GetArray(comm, query);
            }

            GetIndexRecordsFromReader(statusDevice, reader);
        }

        /// <summary>
        /// Fill a record for every index of the range from reader object
        /// </summary>
        /// <param name="statusDevice">device data</param>
        /// <param name="mininumIndex">first index</param>
        /// <param name="maximumIndex">last index</param>
        /// <param name="reader">Reader object</param>
        private static void GetRecordDataFromReader(StatusDeviceData statusDevice, int mininumIndex, int maximumIndex, IList<object[]> reader)
        {
            // One record per index, whether or not a row exists. Example: range 1..3 with rows
            // {(2, "R")} gives 1 unnamed and disabled, 2 "R" and enabled, 3 unnamed and disabled.
            // Rows outside the range are ignored, and the first row for an index wins.
            for (int recordId = mininumIndex; recordId <= maximumIndex; recordId++)
            {
                RecordData data = new RecordData
                {
                    Index = recordId,
                    Name = string.Empty,
                    Enable = false,
                    Show = true
                };

                foreach (object[] record in reader)
                {
                    // Unboxing with (int) needs the id column to arrive as Int32; any other
                    // numeric type throws InvalidCastException.
                    if (recordId == (int)record[0])
                    {
                        data.Name = record[1].ToString();
                        data.Enable = true;
                        break;
                    }
                }
                statusDevice.DeviceList.Add(data);
            }
        }

        /// <summary>
        /// Fill list for status from reader object
        /// </summary>
        /// <param name="statusDevice">device data</param>
        /// <param name="reader">Data from database</param>
        private static void GetRecordDataFromReader(StatusDeviceData statusDevice, IList<object[]> reader)
        {
            foreach (object[] itemlist in reader)
            {
                // A null, DBNull or non-string name gives an empty name, and the record is then
                // disabled.
                string name = itemlist[1] as string ?? string.Empty;

                RecordData data = new RecordData
                {
                    Index = (int)itemlist[0],
                    Name = name,
                    Enable = !string.IsNullOrEmpty(name),
                    Show = true
                };

                statusDevice.DeviceList.Add(data);
            }
        }

        /// <summary>
        /// Fill list of indexes from reader object
        /// </summary>
        /// <param name="statusDevice">device data</param>
        /// <param name="reader">Data from database</param>
        private static void GetIndexRecordsFromReader(StatusDeviceData statusDevice, IList<object[]> reader)
        {
            foreach (object[] itemlist in reader)
            {
                // Each id becomes an enabled, unnamed record.
                RecordData data = new RecordData
                {
                    Index = (int)itemlist[0],
                    Name = string.Empty,
                    Enable = true,
                    Show = true
                };

                statusDevice.DeviceList.Add(data);
            }
        }

        #region Clear Status

        /// <summary>
        /// Apply the range filter to the list
        /// </summary>
        /// <param name="sender">object that generate event</param>
        /// <param name="e">data pass to this event</param>
        private void BtnAccept_Click(object sender, EventArgs e)
        {
            // Outside Range mode the selection is null, so this only rebinds the grid with the
            // current mode.
            StatusDeviceData info = this.GetRangeSelection();
            this.BindStatus(this._statusDevice, this._listStatus, info);
        }

        /// <summary>
        /// Reload the list and clear the status buttons
        /// </summary>
        /// <param name="sender">object that generate event</param>
        /// <param name="e">data pass to this event</param>
        private void BtnRestore_Click(object sender, EventArgs e)
        {
            this.ClearStatus();
        }

        /// <summary>
        /// Clear status list
        /// </summary>
        private void ClearStatus()
        {
            try
            {
                // Rebinds with no selection; in Range mode that leaves the grid empty until Accept
                // is used.
                this.BindStatus(this._statusDevice, this._listStatus, null);
                this.ClearStatusControl(this.flpButtonList.Controls);
                // After the buttons are cleared, the host is asked for fresh device status.
                this.RequestDeviceStatus(CDC4Devices.CdcDeviceStatus);
            }
            catch (Exception ex)
            {
                if (this._failureLog.LogOn)
                {
                    this._failureLog.Write(string.Format(CultureInfo.CurrentCulture, "Error clearing status: {0}", ex));
                }
                MessageBox.Show(ex.Message);

                // On failure the view is refreshed and the buttons cleared once more, so they do
                // not keep the old state.
                this.RefreshStatus();
                this.ClearStatusControl(this.flpButtonList.Controls);
            }
        }

        /// <summary>
        /// Clear status list button
        /// </summary>
        /// <param name="cmdControl">Button status list</param>
        private void ClearStatusControl(Control.ControlCollection cmdControl)
        {
            // Only StatusItemButton controls are cleared; the panel label is skipped.
            foreach (Control items in cmdControl)
            {
                StatusItemButton btnItem = items as StatusItemButton;
                if (btnItem != null)
                {
                    btnItem.Clear();
                }
            }
        }

        #endregion

        public void AddObject(object[] obj)
        {
            // Expected layout: [device type as int, device index as int, object[] of alternating
            // flag keys and values].
            var deviceType = obj[0];
            var deviceIndex = (int)obj[1];
            var deviceFlags = GetParameter((object[])obj[2]);

            this.UpdateDeviceFlags((int)deviceType, deviceIndex, deviceFlags);
        }

        private static Dictionary<string, bool> GetParameter(object[] obj)
        {
            var dictionary = new Dictionary<String, Boolean>();

            // The index moves by two each step, reading key, value pairs. Example: ["a", true,
            // "b", "false"] gives {a: true, b: false}. An odd length throws
            // IndexOutOfRangeException on the last key, and a repeated key throws
            // ArgumentException.
            for (var i = 0; i < obj.Length; i++, i++)
            {
                dictionary.Add(obj[i].ToString(), Convert.ToBoolean(obj[i + 1]));
            }
            return dictionary;
        }

        /// <summary>
        /// Store the device time offset
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="param">time change data</param>
        public void UpdateTime(object sender, EventUdDeviceTimeChangedParameters param)
        {
            // Offset from UTC that SetSyncTimeUi adds on every tick.
            this._timeSpan = param.TimeSpan;
        }

        /// <summary>
        /// Run the action given in setup
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="args">args</param>
        public void RunAction(object sender, EventArgs args)
        {
            // Uses the identifiers stored by Setup; called synchronously with an empty payload.
            if (this.PerformOperationHandler.Action == null)
            {
                return;
            }

            EventHandler<EventUdDevicePerformOperationParameters> handler = this.PerformOperationHandler.Action;
            handler?.Invoke(this, new EventUdDevicePerformOperationParameters(this.PerformOperationHandler.DeviceIdentifier,
                this.PerformOperationHandler.DeviceType, this.PerformOperationHandler.CommandIdentifier, null, 6, Array.Empty<object>()));
        }

        #endregion

        #region Sync time

        /// <summary>
        /// Update device time and sync pickers every tick
        /// </summary>
        /// <param name="sender">object that triggered the event</param>
        /// <param name="e">generic information</param>
        private void Time_Tick(object sender, EventArgs e)
        {
            // Runs every second, at the interval set in the designer: the device clock is
            // refreshed, and the pickers follow the clock while workstation time is selected.
            this.SetSyncTimeUi();
            if (this._syncWorkStationTimeCheckBox.Checked)
            {
                this.SetSyncPickersToNow();
            }
        }

        private void SetSyncTimeUi()
        {
            // Adds the device offset to UTC now and marks the result as UTC. Example: UTC 10:00:00
            // with a +2 h offset shows 12:00:00.
            DateTime date = DateTime.SpecifyKind(DateTime.Now.ToUniversalTime() + this._timeSpan, DateTimeKind.Utc);
            this.syncTime.Text = date.ToString();
            // The Tag keeps the DateTime so the drop-down can reuse it without parsing the text.
            this.syncTime.Tag = date;
        }

        /// <summary>
        /// Show the view
        /// </summary>
        /// <param name="owner">window owner</param>
        public void Show(IWin32Window owner)
        {
            ControlExtensions.InvokeIfRequired(this, () =>
            {
            });
        }

        #endregion

        #region IPlugin members

        /// <summary>
        /// It sets up the action performed for the given device and command
        /// </summary>
        /// <param name="deviceIdentifier">device identifier</param>
        /// <param name="deviceType">device type</param>
        /// <param name="commandIdentifier">command Identifier</param>
        /// <param name="action">action that performs a specific requested action by the user</param>
        public void Setup(int deviceIdentifier, int deviceType, int commandIdentifier, EventHandler<EventUdDevicePerformOperationParameters> action)
        {
            ((IControlForm)this).SetFormAction(new AsyncControlFormAction(deviceIdentifier, deviceType, commandIdentifier, action));
        }

        /// <summary>
        /// Not supported
        /// </summary>
        /// <param name="warning">warning</param>
        public void Warn(Exception warning)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Not supported
        /// </summary>
        /// <param name="timeStamp">time when warning occured</param>
        /// <param name="uniqueId">unique id of the log  entry</param>
        /// <param name="type">log type</param>
        /// <param name="eventId">event Id</param>
        /// <param name="eventSource">event Source</param>
        /// <param name="sourceId">source Id</param>
        /// <param name="eventText">event text</param>
        /// <param name="area">area</param>
        /// <param name="details">details</param>
        /// <returns>true if the event was successfully logged</returns>
        public bool LogEvent(DateTime timeStamp, int uniqueId, int type, int eventId, int eventSource, int sourceId, string eventText, int? area, long? details)
        {
            throw new NotSupportedException();
        }

        #endregion

        #region Device commands

        /// <summary>
        /// Add the sync time controls to the menu
        /// </summary>
        private void InitializeSyncTimeControls()
        {
            // Checked by default, so the pickers start disabled and set to the current time.
            this._syncWorkStationTimeCheckBox = new CheckBox();
            this._syncWorkStationTimeCheckBox.Text = Labels.UseWorkstationTime();
            this._syncWorkStationTimeCheckBox.Checked = true;
            this._syncWorkStationTimeCheckBox.CheckedChanged += this.SyncWorkStationTimeCheckBox_CheckedChanged;
            this._syncWorkStationTimeCheckBox.BackColor = Color.Transparent;

            this._syncDateTimePicker = new DateTimePicker();
            this._syncDateTimePicker.Format = DateTimePickerFormat.Short;
            this._syncDateTimePicker.ShowUpDown = true;

            this._syncTimeTimePicker = new DateTimePicker();
            this._syncTimeTimePicker.Format = DateTimePickerFormat.Time;
            this._syncTimeTimePicker.ShowUpDown = true;

            // The three controls go above the designer's ledMenu item, in this order.
            this.menuAskPassword.DropDownItems.Insert(0, new ToolStripControlHost(this._syncWorkStationTimeCheckBox));
            this.menuAskPassword.DropDownItems.Insert(1, new ToolStripControlHost(this._syncDateTimePicker));
            this.menuAskPassword.DropDownItems.Insert(2, new ToolStripControlHost(this._syncTimeTimePicker));

            this.UpdateSyncControlsState();
        }

        private void UpdateSyncControlsState()
        {
            // The pickers can be edited only when workstation time is not used; switching back to
            // it also moves them to now.
            bool useWorkStationTime = this._syncWorkStationTimeCheckBox.Checked;
            this._syncTimeTimePicker.Enabled = !useWorkStationTime;
            this._syncDateTimePicker.Enabled = !useWorkStationTime;
            if (useWorkStationTime)
            {
                this.SetSyncPickersToNow();
            }
        }

        private void SetSyncPickersToNow()
        {
            DateTime now = DateTime.Now;
            this._syncDateTimePicker.Value = now;
            this._syncTimeTimePicker.Value = now;
        }

        /// <summary>
        /// Set the sync pickers to the workstation or device time when the menu opens
        /// </summary>
        private void AskPasswordToolStripMenuItem_DropDownOpening(object sender, EventArgs e)
        {
            DateTime time;
            try
            {
                // Workstation mode uses local now. Otherwise the device time kept in the Tag is
                // used, or the text is parsed when the Tag does not hold a DateTime yet, before
                // the first tick; a parse failure falls back to local now.
                time = this._syncWorkStationTimeCheckBox.Checked
                    ? DateTime.Now
                    : this.syncTime.Tag is DateTime ? (DateTime)this.syncTime.Tag : Convert.ToDateTime(this.syncTime.Text);
            }
            catch (Exception)
            {
                time = DateTime.Now;
            }

            this._syncDateTimePicker.Value = time;
            this._syncTimeTimePicker.Value = time;
        }

        private DateTime GetSelectedSyncTime()
        {
            // Takes the date part from one picker and the time of day from the other. The result
            // has Unspecified kind and no milliseconds, for example the chosen day at 14:05:09.
            DateTime date = this._syncDateTimePicker.Value;
            DateTime time = this._syncTimeTimePicker.Value;
            return new DateTime(date.Year, date.Month, date.Day, time.Hour, time.Minute, time.Second);
        }

        /// <summary>
        /// Send command to sync the panel time
        /// </summary>
        private void MenuLed_Click(object sender, EventArgs e)
        {
            // Sends command 1 to the panel with the Panel payload, which holds the chosen sync
            // time; called directly on the UI thread.
            EventUdDevicePerformOperationParameters args =
                   new EventUdDevicePerformOperationParameters(this._deviceIndex, (int)CDC4Devices.Panel, 1, null, 2,
                   this.GetPayload(CDC4Devices.Panel, 1));

            this.PerformOperationHandler.Action?.Invoke(this, args);
        }

        /// <summary>
        /// Send panel data
        /// </summary>
        /// <param name="data">data to send</param>
        private void SendPanelData(IPanelData data)
        {
            // The receiver reads these ten values by position: device, command 2, device index,
            // then the data's validity, length, key index, header, body, footer and checksum.
            List<object> datalist = new List<object>
            {
                (int)CDC4Devices.Panel,
                2,
                this._deviceIndex,
                data.IsValid(),
                data.GetLength(),
                data.GetKeyIndex(),
                data.ReadHeader(),
                data.ReadBody(),
                data.ReadFooter(),
                data.GetChecksum()
            };

            EventUdDevicePerformOperationParameters args =
                   new EventUdDevicePerformOperationParameters(this._deviceIndex, (int)CDC4Devices.Panel, 2, null, 2,
                   datalist.ToArray());

            this.PerformOperationHandler.Action?.Invoke(this, args);
        }

        /// <summary>
        /// Send extended panel data
        /// </summary>
        /// <param name="data">data to send</param>
        private void SendExtendedPanelData(IExtendedPanelData data)
        {
            // Same first ten positions as SendPanelData with command 4, then the status, mode and
            // option bytes and the visibility flag.
            List<object> datalist = new List<object>
            {
                (int)CDC4Devices.Panel,
                4,
                this._deviceIndex,
                data.IsValid(),
                data.GetLength(),
                data.GetKeyIndex(),
                data.ReadHeader(),
                data.ReadBody(),
                data.ReadFooter(),
                data.GetChecksum(),
                data.GetStatusByte(),
                data.GetModeByte(),
                data.GetOptionByte(),
                data.IsVisible()
            };

            EventUdDevicePerformOperationParameters args =
                   new EventUdDevicePerformOperationParameters(this._deviceIndex, (int)CDC4Devices.Panel, 4, null, 2,
                   datalist.ToArray());

            this.PerformOperationHandler.Action?.Invoke(this, args);
        }

        /// <summary>
        /// Enter panel data in hex and send it
        /// </summary>
        /// <param name="sender">event source</param>
        /// <param name="e">event data</param>
        private void MenuPowerControl_Click(object sender, EventArgs e)
        {
            var converter = this._context.Resolve<IHexBytesConverter>();
            var generator = this._context.Resolve<IRandomGenerator>();

            // The extended dialog and payload are used when the control definition lists the
            // extended panel operation.
            if (this._useHardwareModel)
            {
                using (var options = new AdvancedHexInputDialog(converter, generator))
                {
                    // Data is sent only when the dialog returns OK; the dialog itself supplies the
                    // panel data.
                    if (options.ShowDialog() == DialogResult.OK)
                    {
                        this.SendExtendedPanelData(options);
                    }
                }
            }
            else
            {
                using (var options = new HexInputDialog(converter, generator))
                {
                    if (options.ShowDialog() == DialogResult.OK)
                    {
                        this.SendPanelData(options);
                    }
                }
            }
        }

        /// <summary>
        /// Send the default panel data after confirmation
        /// </summary>
        /// <param name="sender">event source</param>
        /// <param name="e">event data</param>
        private void MenuRemoteCommands_Click(object sender, EventArgs e)
        {
            // The dialog defaults to No, so a stray Enter sends nothing.
            if (MessageBox.Show(this, Labels.DefaultKeysPrompt(), Labels.DefaultKeysTitle(),
                MessageBoxButtons.YesNo, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button2) == DialogResult.Yes)
            {
                // A new default CipherParameters is sent in the extended or plain layout, matching
                // _useHardwareModel.
                var defaults = new CipherParameters();
                if (this._useHardwareModel)
                {
                    this.SendExtendedPanelData(defaults);
                    return;
                }

                this.SendPanelData(defaults);
            }
        }

        /// <summary>
        /// Edit a record and send it
        /// </summary>
        /// <param name="sender">event source</param>
        /// <param name="e">event data</param>
        private void MenuEngineeringControl_Click(object sender, EventArgs e)
        {
            using (EditRecordDialog options = new EditRecordDialog())
            {
                if (options.ShowDialog() == DialogResult.OK)
                {
                    // The same record value fills both the fourth and the fifth position of the
                    // payload.
                    List<object> datalist = new List<object> { (int)CDC4Devices.Panel, 3, this._deviceIndex, options.GetRecordValue(), options.GetRecordValue() };

                    EventUdDevicePerformOperationParameters args =
                           new EventUdDevicePerformOperationParameters(this._deviceIndex, (int)CDC4Devices.Panel, 3, null, 2,
                           datalist.ToArray());

                    EventHandler<EventUdDevicePerformOperationParameters> handler = this.PerformOperationHandler.Action;
                    // The payload is built first, but nothing is sent when no action is set.
                    if (handler == null)
                    {
                        return;
                    }

                    handler(this, args);
                }
            }
        }

        private void SyncWorkStationTimeCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            // Keeps the pickers' enabled state and value in step with the checkbox.
            this.UpdateSyncControlsState();
        }

        #endregion
    }
}
