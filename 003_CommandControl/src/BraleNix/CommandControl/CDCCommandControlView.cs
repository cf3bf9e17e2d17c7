/*
 * Shows the status devices of one data group panel in a grid, lets the user filter which device
 * rows are shown by mode, index range and location, and sends device commands picked from
 * per-device context menus. The host calls the explicit Show, which reads the panel model and
 * firmware version from the database, builds the control definition and device configuration, and
 * loads each device's records. Show then calls UpdateStatusControl, which creates the grids, flag
 * labels, context menus and mode items and sets initialized. After that, the device and mode
 * combos and the Apply and Refresh buttons all lead into ReloadDevice. ReloadDevice rebuilds the
 * grid, collects the shown record indices in visibleIndices and raises the DeviceEvents Action
 * handler with a mask of those indices. Commands go out through the same handler from
 * OnMenuItemClick, and UpdateDeviceFlags moves flag updates onto the UI thread before painting
 * them.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Reflection;
using System.Threading;
using BraleNix.Config;
using BraleNix.Utilities;
using UdPluginApi.Data;
using UdPluginApi.Events;
using UdPluginApi.Framework;
using UdPluginApi.Utilities;
using ZalvaRel;
using ZalvaRel.Configuration;
using ZalvaRel.Extensions;
using ZalvaRel.IoC;

namespace BraleNix.CommandControl
{
    /// <summary>
    /// Summary description for CDCCommandControlView.
    /// </summary>
    public class CDCCommandControlView : UserControl, ZalvaRel.Configuration.IPluginControl
    {
        /// <summary>
        /// The value -1 cast to the device enum. RequestDeviceMask passes it as the device argument
        /// of every mask request; the real device id travels in the command data instead.
        /// </summary>
        public static BraleNix.Utilities.ATSDevices NoneDevice = (BraleNix.Utilities.ATSDevices)(-1);

        /// <summary>
        /// Source of the Action handler that OnMenuItemClick, RequestDeviceMask, InitializeDevice
        /// and RequestServiceToGetVersion read before sending anything. When Action is null, each
        /// of them returns without building a request.
        /// </summary>
        internal DeviceOperation DeviceEvents;

        /// <summary>
        /// Built in Show from the loader context and the model's definition text. It supplies the
        /// status device list and the diagnostics items, and OnDeviceSelectionChanged reads the
        /// device list from it again to reload records.
        /// </summary>
        private ControlDefinition controlDefinition;

        internal ColumnSettings GetColumnSettings()
        {
            return this.columnSettings;
        }

        internal void SetColumnSettings(ColumnSettings settings)
        {
            this.columnSettings = settings;
        }

        /// <summary>
        /// Created in InitializeTimeControls and starts checked. While it is checked, both pickers
        /// are disabled and hold the current time.
        /// </summary>
        private CheckBox utcCheckBox;
        /// <summary>
        /// Holds the id of the first device in the status list that got a context menu, or -1 while
        /// none has matched. UpdateStatusControl resets it on every call and uses it as the device
        /// shown first.
        /// </summary>
        private int firstDeviceId = -1;

        /// <summary>
        /// Holds one menu per command-capable device, keyed by device id and filled only in
        /// UpdateStatusControl. Switching devices indexes this dictionary directly, so a device
        /// without an entry raises KeyNotFoundException, which the callers' catch blocks log and
        /// show.
        /// </summary>
        private Dictionary<BraleNix.Utilities.ATSDevices, ContextMenuStrip> contextMenus = new Dictionary<BraleNix.Utilities.ATSDevices, ContextMenuStrip>();
        /// <summary>
        /// Set in Show to whether the loader context defines a class named "Action".
        /// </summary>
        private bool hasActionClass;
        /// <summary>
        /// Location parser that Show takes from the panel model for the panel's firmware version.
        /// </summary>
        private ZalvaRel.Configuration.XmlLocationParser locationParser;
        /// <summary>
        /// Event type set handed to UpdateStatusControl. The same object is also assigned to
        /// LiveEventLogItem.Types there.
        /// </summary>
        private BraleNix.Utilities.Types types;
        /// <summary>
        /// Saved grid column layouts keyed by the device enum's name string, as produced by
        /// ToString(). UpdateStatusControl clears the dictionary and then replaces it with the
        /// deserialized one from the user's documents folder when that file yields a dictionary of
        /// this type.
        /// </summary>
        private Dictionary<string, List<BraleNix.Utilities.ColumnOrder>> columnOrders;
        /// <summary>
        /// Main grid that shows the records of currentDevice. It is created through GridFactory on
        /// the first UpdateStatusControl call and hosted in devicePanel.
        /// </summary>
        private BraleNix.Utilities.IStatusControl deviceGrid;
        /// <summary>
        /// Secondary grid in the lower split panel. It holds the entries of the row picked in the
        /// accelerator history device, and that panel is expanded only while that device is
        /// current.
        /// </summary>
        private BraleNix.Utilities.IStatusControl historyGrid;
        /// <summary>
        /// Device list taken from the control definition. ShowDeviceFilter replaces it with the
        /// dialog's filtered list, whichever button closes the dialog.
        /// </summary>
        private List<BraleNix.Utilities.StatusDeviceData> devicesStatusList;
        /// <summary>
        /// Wraps filterToolStrip and manages its device combo, mode combo, range boxes and location
        /// check list. It is created once, on the first UpdateStatusControl call.
        /// </summary>
        private StatusFilter statusFilter;
        /// <summary>
        /// Current row filter mode. UpdateStatusControl sets it to Enabled, and ApplyViewMode
        /// updates it on every mode change.
        /// </summary>
        private ViewMode2 viewMode;
        /// <summary>
        /// Shared slider menu with the constructor arguments 1 and 255. It is added only to the
        /// OccDevice context menu. Its value is cast to a byte and appended to command data for
        /// command 0x0002 of the OCC and accelerator history devices.
        /// </summary>
        private readonly SyncedSliderMenu channelMaskMenu = new SyncedSliderMenu(ConfigValues.agv(), 1, 255);
        /// <summary>
        /// Device whose rows the main grid shows. The device combo handler sets it, and so does
        /// every ReloadDevice call, before any lookup is made.
        /// </summary>
        private BraleNix.Utilities.ATSDevices currentDevice;
        /// <summary>
        /// Stays false until UpdateStatusControl has finished. RefreshCurrentDevice and
        /// OnModeSelectedIndexChanged check it so that combo events raised while the combos are
        /// being filled do nothing.
        /// </summary>
        private bool initialized;
        private System.Windows.Forms.DateTimePicker datePicker;
        private System.Windows.Forms.DateTimePicker timePicker;
        private TimeSpan timeOffset;
        /// <summary>
        /// Three mode entries for the mode combo, filled in UpdateStatusControl by index 2, 1, 0
        /// and then passed to the filter in array order.
        /// </summary>
        private ModeMenuItem[] modeItems = new ModeMenuItem[3];
        /// <summary>
        /// Built by ColumnFilterFactory from the diagnostics items that Show passes into
        /// UpdateStatusControl.
        /// </summary>
        private ColumnFilter columnFilter;
        /// <summary>
        /// Permission check consulted in UpdateContextMenuItems, for device value 16 only, with
        /// CutoutDetWriteMode.
        /// </summary>
        private Predicate<UdPluginApi.Data.UdPermissionType> isAuthorized;
        /// <summary>
        /// Called once for each query to resolve the connection factory. Each query opens its own
        /// connection and disposes it in a using block.
        /// </summary>
        private Func<UdPluginApi.Framework.IUdContext> getContext;
        /// <summary>
        /// Id given to Show. It is bound to DgpId in the Show, command and entry queries and is the
        /// first argument of every operation event.
        /// </summary>
        private int panelId;
        /// <summary>
        /// Data group id from the constructor. It filters the device table, accelerator and history
        /// queries, and it is the single index sent in the flag request after a load or refresh.
        /// </summary>
        private int dgpId;
        /// <summary>
        /// Block index from the constructor. It is bound in Show's collector query, filters the
        /// entry lookup and is appended to several command payloads.
        /// </summary>
        private int dgpOnPanelIndex;
        /// <summary>
        /// Indices of the records currently shown. Mask requests read it, and InitializeDevice and
        /// RequestServiceToGetVersion copy it before queuing work on the thread pool.
        /// </summary>
        private List<int> visibleIndices = new List<int>();
        /// <summary>
        /// Created in Show from the entities definition. LoadDeviceData asks it for each device's
        /// record count, and OnDeviceSelectionChanged passes it when reloading records.
        /// </summary>
        private DeviceConfigLoader deviceConfig;
        private ColumnSettings columnSettings;
        /// <summary>
        /// Set first in the constructor so it is already there while the rest of construction runs.
        /// Every catch block writes to it only when LogOn is true.
        /// </summary>
        private readonly IUdFailureLog failureLog;
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.SplitContainer mainSplitContainer;
        private System.Windows.Forms.Panel flagsPanel;
        private System.Windows.Forms.FlowLayoutPanel flagsFlowPanel;
        private System.Windows.Forms.Panel toolStripPanel;
        private System.Windows.Forms.Panel devicePanel;
        private System.Windows.Forms.ToolStrip filterToolStrip;
        private System.Windows.Forms.ToolStripLabel deviceLabel;
        private System.Windows.Forms.ToolStripComboBox deviceComboBox;
        private System.Windows.Forms.ToolStripComboBox modeComboBox;
        private System.Windows.Forms.ToolStripLabel fromLabel;
        private System.Windows.Forms.ToolStripTextBox fromTextBox;
        private System.Windows.Forms.ToolStripLabel toLabel;
        private System.Windows.Forms.ToolStripTextBox toTextBox;
        private System.Windows.Forms.ToolStripButton applyButton;
        private System.Windows.Forms.ToolStripButton refreshButton;
        private System.Windows.Forms.SplitContainer gridSplitContainer;
        private System.Windows.Forms.Panel historyPanel;

        /// <summary>
        /// Create a new instance for Cdc status command control
        /// </summary>
        /// <param name="failureLog">Log service</param>
        /// <param name="isAuthorized">Is user authorized for specific permission type</param>
        /// <param name="getContext">Function to get execution context</param>
        /// <param name="dgpId">The id of the data group panel</param>
        /// <param name="dgpOnPanelIndex">The data group panel block index in the panel</param>
        public CDCCommandControlView(IUdFailureLog failureLog, Predicate<UdPluginApi.Data.UdPermissionType> isAuthorized, Func<IUdContext> getContext, int dgpId, int dgpOnPanelIndex)
        {
            // Stored before InitializeComponent runs, so any later code that logs can reach it.
            this.failureLog = failureLog;

            // This call is required by the Windows Form Designer.
            this.InitializeComponent();

            // The delegates and ids are stored here, but nothing reads them until Show runs,
            // because only Show touches the database.
            this.isAuthorized = isAuthorized;
            this.getContext = getContext;
            this.dgpId = dgpId;
            this.dgpOnPanelIndex = dgpOnPanelIndex;
            // Runs after InitializeComponent and builds the UTC checkbox and both pickers, then
            // applies their enabled state once.
            this.InitializeTimeControls();

            // Restore the dictionary with all the columns changes information
            this.columnOrders = new Dictionary<string, List<BraleNix.Utilities.ColumnOrder>>();
        }

        private IUdFailureLog GetFailureLog()
        {
            return this.failureLog;
        }

        /// <summary>
        /// Reads the panel's model and firmware version for id and looks up the collector's extra
        /// class. It resolves the control and entity definitions for that version, loads every
        /// table-backed device's records, builds the event enum types and fills the UI. It throws
        /// NotSupportedException when the model has no control definition for the firmware version,
        /// and it returns this control so the host can place it.
        /// </summary>
        Control ZalvaRel.Configuration.IPluginControl.Show(int id, string arguments)
        {
            this.panelId = id;
            ZalvaRel.Configuration.DeviceItemData panelData = null;
            string extraClass = null;
            using (var connection = this.getContext().Resolve<IUdDbConnectionFactory>().CreateConnection())
            {
                using (var command = connection.CreateCommand())
                {
                    panelData = BraleNix.Utilities.PanelModelData.GetPanelData(command, id);
                    // The same command object was used by GetPanelData, so its parameters are
                    // cleared before the collector query binds its own two values.
                    command.Parameters.Clear();
                    command.CommandText = "SELECT " +
                                "RdcId," +
                                "DgpOnPanelIndex," +
                                "RdcSpecialConfig " +
                                "FROM RstDataCollector " +
                                "WHERE DgpId = ? AND DgpOnPanelIndex = ?";
                    // The two values bind to the ? placeholders by position: id to DgpId and
                    // dgpOnPanelIndex to DgpOnPanelIndex.
                    command.AddParameter("P1", DbType.Int32).Value = id;
                    command.AddParameter("P2", DbType.Int32).Value = this.dgpOnPanelIndex;
                    // ExecuteScalar returns the first column of the first row, RdcId. When no row
                    // matches, it returns null, and Convert.ToInt32 turns null into 0, which is
                    // then passed on. Any exception in the lookup leaves extraClass null, and the
                    // loader and type maker are then asked for the version without an extra class.
                    try
                    {
                        extraClass = BraleNix.Utilities.PanelModelData.GetExtraClassForDgp(Convert.ToInt32(command.ExecuteScalar()));
                    }
                    catch (Exception)
                    {
                        // Doesn't have extra info
                    }
                }
            }
            // The definition text depends only on the model and firmware version. A null result
            // stops the load with NotSupportedException before any UI is built.
            string definition = BraleNix.Utilities.PanelModelData.ValueOf((BraleNix.Utilities.PanelModel)panelData.Model).GetCDCControlDefinition(panelData.FwVersion);

            if (definition == null)
            {
                throw new NotSupportedException(string.Format(System.Globalization.CultureInfo.CurrentCulture,
                    "Control not supported for loader version {0}", panelData.FwVersion));
            }

            BraleNix.Utilities.PanelModelData panelModelData = BraleNix.Utilities.PanelModelData.ValueOf((BraleNix.Utilities.PanelModel)panelData.Model);
            // The same extra class, or null, feeds both the loader context and the type maker, so
            // both resolve classes from the same set.
            var loaderContext = panelModelData.GetLoaderContext(panelData.FwVersion, extraClass);

            this.controlDefinition = new ControlDefinition(loaderContext, definition);

            string entitiesDefinition = panelModelData.GetEntitiesDefinition(panelData.FwVersion);

            this.deviceConfig = new DeviceConfigLoader(entitiesDefinition, loaderContext, "UNKNOWN");

            // Set from the loader context before any device data is loaded.
            this.hasActionClass = loaderContext.IsClassDefined("Action");
            this.locationParser = panelModelData.GetLocationDevice(panelData.FwVersion);
            // Fills DeviceList for every device that has a table, through one query per device,
            // before the grids are built.
            this.LoadDevicesData(this.controlDefinition.GetStatusDevices(), this.deviceConfig);
            ZalvaRel.Configuration.TypeMaker typeMaker = panelModelData.GetTypeMaker(this.GetFailureLog(), panelData.FwVersion, extraClass);
            BraleNix.Utilities.Types loadedTypes = new BraleNix.Utilities.Types();
            // Built from fixed constructor arguments, not read from the panel or the database.
            loadedTypes.AtsTimeZone = new BraleNix.Utilities.AtsTimeZoneInfo(1, 3, 4, 9, 4);
            // Each event enum type is created by name from the firmware-specific type maker. A
            // missing name surfaces from GetDefType here, outside any catch in this method.
            loadedTypes.EventTypeEnum = typeMaker.GetDefType("EventTypeEnumV2");
            loadedTypes.EventSourceEnum = typeMaker.GetDefType("EventSourceEnumV2");
            loadedTypes.EventCategoryEnum = typeMaker.GetDefType("EventCategoryEnumV2");
            loadedTypes.EventDetailEnum = typeMaker.GetDefType("EventDetailEnumV2");
            loadedTypes.EventDetailTypes = new BraleNix.Utilities.EventDetailsEnumTypes(typeMaker);
            // UpdateStatusControl catches its own exceptions, shows them in a message box and
            // returns false. Show continues either way and returns this control.
            this.UpdateStatusControl(this.controlDefinition.GetStatusDevices(), loadedTypes, this.controlDefinition.GetDiagnosticsItems());
            return this;
        }

        internal void OnShown()
        {
        }

        /// <summary>
        /// Process on device type change
        /// </summary>
        /// <param name="sender">Source of event</param>
        /// <param name="e">Parameters of event</param>
        private void OnDeviceSelectedIndexChanged(object sender, System.EventArgs e)
        {
            // The combo items are DeviceMenuItem objects, and GetNumber gives the device id that
            // is stored as the new currentDevice before the view is rebuilt.
            DeviceMenuItem item = (sender as System.Windows.Forms.ToolStripComboBox).SelectedItem as DeviceMenuItem;
            this.currentDevice = (BraleNix.Utilities.ATSDevices)item.GetNumber();
            this.RefreshCurrentDevice();
        }

        /// <summary>
        /// Rebuilds the view after a device change. It saves the column layouts, reloads the
        /// location list for the device, shows or hides the history grid, applies the view mode and
        /// restores any saved column order. Any exception is logged and shown in a message box, not
        /// thrown.
        /// </summary>
        private void RefreshCurrentDevice()
        {
            try
            {
                // Combo selection events also fire while UpdateStatusControl fills the combos.
                // Returning here keeps those events from rebuilding a view that is only half set
                // up.
                if (this.initialized == false)
                {
                    return;
                }
                // Keep controls configuration, new devices are considered
                this.SaveColumnsOrder(ref this.deviceGrid);
                // Column layouts are captured before ApplyViewMode rebuilds the grids' columns, so
                // the order the user set is not lost.
                this.SaveColumnsOrder(ref this.historyGrid);
                // Only the first entry with a matching id updates the location check list. If no
                // entry matches, the previous list stays.
                foreach (BraleNix.Utilities.StatusDeviceData deviceData in this.devicesStatusList)
                {
                    if (deviceData.Id == (int)this.currentDevice)
                    {
                        this.UpdateLocationList(deviceData);
                        break;
                    }
                }
                // Only the accelerator history device uses the lower split panel. The history grid
                // gets the context menu of the history list device and that device's saved column
                // order. Every other device collapses the panel.
                if (this.currentDevice == BraleNix.Utilities.ATSDevices.AcceleratorHistoryDevice)
                {
                    this.gridSplitContainer.Panel2Collapsed = false;
                    if (this.historyGrid == null)
                    {
                        this.CreateStatusControl(null, ref this.historyGrid, this.historyPanel);
                    }
                    this.historyGrid.SetContextMenu(this.contextMenus[BraleNix.Utilities.ATSDevices.AcceleratorHistoryList]);
                    if (this.columnOrders.ContainsKey(BraleNix.Utilities.ATSDevices.AcceleratorHistoryList.ToString()))
                    {
                        if (this.columnOrders[BraleNix.Utilities.ATSDevices.AcceleratorHistoryList.ToString()].Count > 0)
                        {
                            this.historyGrid.SetColumnsOrderList(this.columnOrders[BraleNix.Utilities.ATSDevices.AcceleratorHistoryList.ToString()]);
                        }
                    }
                }
                else
                {
                    this.gridSplitContainer.Panel2Collapsed = true;
                }
                // This one device value always gets ViewMode2.None, which disables the mode combo.
                // Every other device uses the mode currently selected in the filter.
                if (this.currentDevice == (BraleNix.Utilities.ATSDevices)18)
                {
                    this.ApplyViewMode(ViewMode2.None);
                }
                else
                {
                    this.ApplyViewMode(this.statusFilter.GetSelectedItem());
                }
                this.deviceGrid.SetContextMenu(this.contextMenus[this.currentDevice]);
                if (this.deviceGrid == null)
                {
                    this.CreateStatusControl(null, ref this.deviceGrid, this.devicePanel);
                }
                // An empty saved list is ignored, so the grid keeps the column order it was just
                // built with.
                if (this.columnOrders.ContainsKey(this.currentDevice.ToString()) && this.columnOrders[this.currentDevice.ToString()].Count > 0)
                {
                    this.deviceGrid.SetColumnsOrderList(this.columnOrders[this.currentDevice.ToString()]);
                }
                // Queues a mask request for the rows now visible. It runs on a thread-pool thread
                // after this method returns.
                this.InitializeDevice(this.currentDevice);
            }
            catch (Exception ex)
            {
                // Errors are written to the failure log only when logging is on, and they are
                // always shown to the user.
                if (this.GetFailureLog().LogOn)
                {
                    this.GetFailureLog().Write(ex.ToString());
                }
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// Saves the grid's current column order under the currentDevice name. An empty order is
        /// never stored, so an earlier non-empty layout survives a grid that reports no columns. A
        /// null grid, which has not been created yet, is skipped. The ref parameter is only read,
        /// never reassigned.
        /// </summary>
        private void SaveColumnsOrder(ref BraleNix.Utilities.IStatusControl statusControl)
        {
            if (statusControl == null)
            {
                return;
            }
            // Save the columns order for the current device even if no changes were made
            if (!columnOrders.ContainsKey(currentDevice.ToString()))
            {
                if (statusControl.GetColumnsOrder().Count > 0)
                {
                    columnOrders.Add(currentDevice.ToString(), statusControl.GetColumnsOrder());
                }
            }
            else
            {
                if (statusControl.GetColumnsOrder().Count > 0)
                {
                    columnOrders[currentDevice.ToString()] = statusControl.GetColumnsOrder();
                }
            }
        }

        /// <summary>
        /// Stores the mode, sets which filter inputs are enabled, builds a range and location
        /// filter only for RangeMask, and then rebuilds the grid through ReloadDevice. For None,
        /// All and Enabled the filter passed on is null.
        /// </summary>
        private void ApplyViewMode(ViewMode2 mode)
        {
            BraleNix.Utilities.StatusDeviceData filterData = null;
            this.viewMode = mode;
            // The combo is re-enabled first, so that leaving the None mode enables it again. Only
            // None turns it back off.
            this.statusFilter.SetComboEnabled(true);
            if (this.viewMode == ViewMode2.None)
            {
                this.statusFilter.SetComboEnabled(false);
            }
            else if (this.viewMode == ViewMode2.All || this.viewMode == ViewMode2.Enabled)
            {
                this.statusFilter.SetInputsEnabled(false);
            }
            else if (this.viewMode == ViewMode2.RangeMask)
            {
                this.statusFilter.SetInputsEnabled(true);
                // The location check list is set to Checked before the selected locations are read
                // into the filter below.
                this.statusFilter.GetCheckList().ChangeSelectedList(CheckState.Checked);
                // The range boxes are preset from the current device's Min and Max. For
                // table-backed devices LoadDeviceData sets these to 1 and the table's record
                // count.
                for (int index = 0; index < this.devicesStatusList.Count; index++)
                {
                    if (this.devicesStatusList[index].Id == (int)this.currentDevice)
                    {
                        this.statusFilter.SetRangeStart(this.devicesStatusList[index].Min);
                        this.statusFilter.SetRangeEnd(this.devicesStatusList[index].Max);
                        break;
                    }
                }
                filterData = this.CreateStatusDeviceData(this.statusFilter.GetRangeStart().Value, this.statusFilter.GetRangeEnd().Value, this.statusFilter.GetSelectedLocations());
            }
            this.ReloadDevice(this.currentDevice, this.viewMode, filterData);
        }

        /// <summary>
        /// Synchronize the UI with the device flags for ten_sec_data_flag and hundred_ms_data_flag
        /// </summary>
        /// <param name="deviceType">Device type id</param>
        /// <param name="deviceIndex">Device index</param>
        /// <param name="deviceFlags">Device flags keys and values</param>
        public void UpdateDeviceFlags(int deviceType, int deviceIndex, IDictionary<string, bool> deviceFlags)
        {
            // Can be called from any thread. The work goes through Invoke, which runs it on the UI
            // thread and waits for it to finish, so an exception in the update comes back here and
            // is logged and shown. deviceType and deviceIndex appear only in the log text.
            try
            {
                MethodInvoker update = delegate
                {
                    UpdateFlagItems(this.flagsFlowPanel.Controls, deviceFlags);
                };
                if (this.InvokeRequired)
                {
                    this.Invoke(update);
                }
                else
                {
                    update();
                }
            }
            catch (Exception ex)
            {
                if (this.GetFailureLog().LogOn)
                {
                    this.GetFailureLog().Write(string.Format("deviceType={0}; deviceIndex={1};deviceFlags={2}; ex={3}", deviceType, deviceIndex, deviceFlags, ex));
                }
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// Each FlagMenuItem's Tag is the status id that AddFlagItems stored. A flag key matches
        /// when it equals Tag.ToString() under a current-culture comparison that ignores case. The
        /// first matching key decides set or clear, and items with no matching key keep their
        /// state. Other controls in the panel, such as the title labels, are skipped.
        /// </summary>
        private void UpdateFlagItems(System.Windows.Forms.Control.ControlCollection controls, IDictionary<string, bool> deviceFlags)
        {
            foreach (object control in controls)
            {
                FlagMenuItem flagItem = control as FlagMenuItem;
                if (flagItem != null)
                {
                    foreach (KeyValuePair<string, bool> flag in deviceFlags)
                    {
                        // Example: a flag key "Flag_A" and an item tagged "FLAG_A" match, so a
                        // true value calls ShowSet on that item.
                        if (flag.Key.Equals(flagItem.Tag.ToString(), StringComparison.CurrentCultureIgnoreCase))
                        {
                            if (flag.Value)
                            {
                                flagItem.ShowSet();
                            }
                            else
                            {
                                flagItem.ShowClear();
                            }
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Creates the UTC checkbox and the two pickers in code. The checkbox is set to checked
        /// before its CheckedChanged handler is attached, so no change event fires during setup,
        /// and UpdateTimeControls then applies the state once.
        /// </summary>
        private void InitializeTimeControls()
        {
            this.utcCheckBox = new CheckBox();
            this.utcCheckBox.Text = ConfigValues.ajd();
            this.utcCheckBox.Checked = true;
            this.utcCheckBox.CheckedChanged += new EventHandler(this.OnUtcCheckedChanged);
            this.utcCheckBox.BackColor = Color.Transparent;
            this.datePicker = new DateTimePicker();
            // One picker shows only the date and the other only the time, and both use up-down
            // buttons instead of a calendar drop-down.
            this.datePicker.Format = DateTimePickerFormat.Short;
            this.datePicker.ShowUpDown = true;
            this.timePicker = new DateTimePicker();
            this.timePicker.Format = DateTimePickerFormat.Time;
            this.timePicker.ShowUpDown = true;
            this.UpdateTimeControls();
        }

        /// <summary>
        /// When the checkbox is checked, both pickers are disabled and set to DateTime.Now. When it
        /// is unchecked, they are enabled and keep their last values.
        /// </summary>
        private void UpdateTimeControls()
        {
            bool isUtc = this.utcCheckBox.Checked;
            this.timePicker.Enabled = !isUtc;
            this.datePicker.Enabled = !isUtc;
            if (isUtc)
            {
                this.SetCurrentTime();
            }
        }

        /// <summary>
        /// Builds the whole view from the device list. It creates the grids once, rebuilds the flag
        /// labels, context menus, device and mode combos, selects the first command device,
        /// restores saved column orders and sends the first flag request. It returns true on
        /// success. On any exception it logs, shows the message and returns false, leaving
        /// initialized unchanged.
        /// </summary>
        private bool UpdateStatusControl(List<BraleNix.Utilities.StatusDeviceData> statusList, BraleNix.Utilities.Types typesData, ICollection<string> timeZoneLines)
        {
            try
            {
                // The column filter comes from the diagnostics items that Show passes in.
                this.columnFilter = ColumnFilterFactory.Create(timeZoneLines);
                this.types = typesData;
                // Layouts saved in memory are dropped here. They are replaced below only if the
                // saved file deserializes to a dictionary of the same type.
                this.columnOrders.Clear();
                this.devicesStatusList = statusList;
                // The grids are created only on the first call. SelectionChanged is therefore
                // attached only once, and a repeated call does not add a second handler. The cast
                // assumes GridFactory.Create returns a GridFactory instance.
                if (this.deviceGrid == null)
                {
                    this.CreateStatusControl(null, ref this.deviceGrid, this.devicePanel);
                    ((GridFactory)this.deviceGrid).SelectionChanged += new System.EventHandler(this.OnDeviceSelectionChanged);
                }
                if (this.historyGrid == null)
                {
                    this.CreateStatusControl(null, ref this.historyGrid, this.historyPanel);
                }

                // All three status images are loaded from resources next to this type and given to
                // both grids.
                Image onlineImage = ImageLoader.LoadImage(this.GetType(), "OnlineImage.Control16x16");
                Image historicImage = ImageLoader.LoadImage(this.GetType(), "HistoricImage.Control16x16");
                Image offlineImage = ImageLoader.LoadImage(this.GetType(), "OfflineImage.Control16x16");

                this.deviceGrid.SetStatusImages(onlineImage, historicImage, offlineImage);
                this.historyGrid.SetStatusImages(onlineImage, historicImage, offlineImage);

                if (this.statusFilter == null)
                {
                    this.statusFilter = new StatusFilter(this.filterToolStrip);
                }
                List<DeviceMenuItem> deviceItems = new List<DeviceMenuItem>();
                // Reset so the first command device found in this pass becomes the starting
                // device.
                this.firstDeviceId = -1;
                DeviceFilterDialog.ShowAllRecords(statusList);

                // SpecialFolder.Personal is the user's documents folder. The column layout file is
                // read from there.
                string folder = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
                // Flag controls and menus are cleared before the loop, so calling this again
                // rebuilds them. Without the clear, Dictionary.Add below would throw on a repeated
                // device id.
                this.flagsFlowPanel.Controls.Clear();
                this.contextMenus.Clear();
                // Three devices add only a group of flag items with their own title. Five devices
                // get a context menu, and all of them except the history list also get a device
                // combo entry. The accelerator device also adds a flag group. Devices in none of
                // these groups are not shown in the combo or given a menu.
                foreach (BraleNix.Utilities.StatusDeviceData deviceData in statusList)
                {
                    if (deviceData.Id == (int)BraleNix.Utilities.ATSDevices.AreaDevice)
                    {
                        this.AddFlagItems(deviceData, CultureResources.GetString("CommandControl_Label_Device_Specific_Indication_Flags"));
                    }
                    else if (deviceData.Id == (int)BraleNix.Utilities.ATSDevices.Dcu1Device)
                    {
                        this.AddFlagItems(deviceData, CultureResources.GetString("CommandControl_Label_Updatable_Data_Flags"));
                    }
                    else if (deviceData.Id == (int)BraleNix.Utilities.ATSDevices.BrakePipeDevice)
                    {
                        this.AddFlagItems(deviceData, CultureResources.GetString("CommandControl_Label_Brake_Pipe_Status"));
                    }
                    else if (deviceData.Id == (int)BraleNix.Utilities.ATSDevices.OccDevice ||
                             deviceData.Id == (int)BraleNix.Utilities.ATSDevices.AcceleratorDevice ||
                             deviceData.Id == (int)BraleNix.Utilities.ATSDevices.FsbDevice ||
                             deviceData.Id == (int)BraleNix.Utilities.ATSDevices.AcceleratorHistoryDevice ||
                             deviceData.Id == (int)BraleNix.Utilities.ATSDevices.AcceleratorHistoryList)
                    {
                        DeviceMenuItem deviceItem = new DeviceMenuItem(deviceData.Id, deviceData.Name);
                        // The history list device gets a menu but no combo entry. Its rows appear
                        // in the history grid only after a row of the accelerator history device
                        // is picked.
                        if (deviceData.Id != (int)BraleNix.Utilities.ATSDevices.AcceleratorHistoryList)
                        {
                            deviceItems.Add(deviceItem);
                        }
                        ContextMenuStrip contextMenu = this.CreateContextMenu((BraleNix.Utilities.ATSDevices)deviceData.Id, deviceData.CommandList);
                        this.contextMenus.Add((BraleNix.Utilities.ATSDevices)deviceData.Id, contextMenu);
                        // The first menu-bearing device in list order becomes the starting device.
                        // If none is found, -1 is passed to ReloadDevice.
                        if (this.firstDeviceId == -1)
                        {
                            this.firstDeviceId = deviceData.Id;
                        }
                        if (deviceData.Id == (int)BraleNix.Utilities.ATSDevices.AcceleratorDevice)
                        {
                            this.AddFlagItems(deviceData, CultureResources.GetString("CommandControl_Label_Accelerator_Information"));
                        }
                    }
                }
                this.statusFilter.SetComboListItems(deviceItems);
                // The array order fixes the combo order: index 0 pairs ViewMode2.Enabled with its
                // label, index 1 pairs RangeMask and index 2 pairs All.
                this.modeItems[2] = new ModeMenuItem(ViewMode2.All, CultureResources.GetString("CommandControl_Device_Status_All"));
                this.modeItems[1] = new ModeMenuItem(ViewMode2.RangeMask, CultureResources.GetString("CommandControl_Device_Status_Enabled"));
                this.modeItems[0] = new ModeMenuItem(ViewMode2.Enabled, CultureResources.GetString("CommandControl_Device_Status_None"));
                this.statusFilter.SetComboItems(this.modeItems);
                // The view starts in Enabled mode with empty range boxes and disabled range
                // inputs, so the first reload shows only records that have data.
                this.viewMode = ViewMode2.Enabled;
                this.statusFilter.SetRangeStart((int?)null);
                this.statusFilter.SetRangeEnd((int?)null);
                // The location list starts from the first device in the list. An empty list throws
                // here and makes the method return false.
                this.UpdateLocationList(statusList[0]);
                this.statusFilter.SetInputsEnabled(false);
                // Selects and shows the first command device. This sets currentDevice, which the
                // column order and context menu lookups below depend on.
                this.ReloadDevice((BraleNix.Utilities.ATSDevices)this.firstDeviceId, this.viewMode, null);
                string configPath = string.Format("{0}/{1}", folder, "CommColConfig.uni");
                // The path uses a forward slash after the documents folder. The "as" cast gives
                // null for a missing result or one of another type, and the cleared dictionary is
                // then kept.
                Dictionary<string, List<BraleNix.Utilities.ColumnOrder>> savedOrders = BraleNix.Utilities.Serializer.DeserializeData(configPath) as Dictionary<string, List<BraleNix.Utilities.ColumnOrder>>;
                if (savedOrders != null)
                {
                    this.columnOrders = savedOrders;
                }
                if (this.columnOrders.ContainsKey(this.currentDevice.ToString()) && this.columnOrders[this.currentDevice.ToString()].Count > 0)
                {
                    this.deviceGrid.SetColumnsOrderList(this.columnOrders[this.currentDevice.ToString()]);
                }
                this.deviceGrid.SetContextMenu(this.contextMenus[this.currentDevice]);
                // Assigned through the type name, so every user of LiveEventLogItem sees this type
                // set, not just this view.
                LiveEventLogItem.Types = typesData;
                // For the flag request, visibleIndices is swapped to hold only dgpId and the flag
                // items are reset to unknown. InitializeDevice copies the list at once, before
                // queuing, so the saved indices can be restored immediately afterwards without
                // changing the queued request.
                List<int> savedIndices = new List<int>(this.visibleIndices);
                this.visibleIndices.Clear();
                this.visibleIndices.Add(this.dgpId);
                this.ResetFlagItems(this.flagsFlowPanel.Controls);
                this.InitializeDevice((BraleNix.Utilities.ATSDevices)44);
                this.visibleIndices.Clear();
                this.visibleIndices.AddRange(savedIndices);
                // Set only after everything above succeeded, so combo events raised during the
                // build were ignored.
                this.initialized = true;
                return true;
            }
            catch (Exception ex)
            {
                // On failure initialized keeps its previous value. After a failed first load, the
                // device and mode combos stay inert.
                if (this.GetFailureLog().LogOn)
                {
                    this.GetFailureLog().Write(string.Format("updateStatusControl(devicesStatusList={0},types={1},timeZoneLines={2}); ex={3}", statusList, typesData, timeZoneLines, ex));
                }
                MessageBox.Show(ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Runs on every selection change in the main grid but acts only for the accelerator
        /// history device. It clears the history grid, reloads all table-backed device records from
        /// the database and fills the history list device with the entries of the first selected
        /// row. It then adds those rows to the history grid and queues a mask request for the
        /// history list.
        /// </summary>
        private void OnDeviceSelectionChanged(object sender, System.EventArgs e)
        {
            if (this.currentDevice == BraleNix.Utilities.ATSDevices.AcceleratorHistoryDevice)
            {
                ((DataGridView)this.historyGrid).Rows.Clear();
                // A null or empty selection leaves the history grid empty.
                if (this.deviceGrid.GetSelectedRows() != null && this.deviceGrid.GetSelectedRows().Length > 0)
                {
                    // Every table-backed device is re-queried here, not only the history list.
                    // This refreshes all device records on each selection.
                    this.LoadDevicesData(this.controlDefinition.GetStatusDevices(), this.deviceConfig);
                    BraleNix.Utilities.StatusDeviceData historyData = this.GetDeviceData(BraleNix.Utilities.ATSDevices.AcceleratorHistoryList);
                    this.LoadHistoryData(historyData, this.deviceConfig, this.deviceGrid.GetSelectedRows()[0]);

                    this.historyGrid.CleanUp();
                    foreach (BraleNix.Utilities.RecordData record in historyData.DeviceList)
                    {
                        record.Show = true;
                        // History rows are labelled with the history list device's own location
                        // list.
                        this.historyGrid.AddImageRow(GetDisplayText(record, historyData.LocationList), record.Index);
                        if (record.Show)
                        {
                            // History indices are appended to visibleIndices after the indices
                            // already there, and the list is not cleared first.
                            this.visibleIndices.Add(record.Index);
                        }
                    }
                    InitializeDevice(BraleNix.Utilities.ATSDevices.AcceleratorHistoryList);
                }
            }
        }

        /// <summary>
        /// Devices with a null TableName are skipped and keep whatever DeviceList they had. The
        /// accelerator devices load their records by id inside LoadDeviceData, but only when they
        /// also have a table name.
        /// </summary>
        private void LoadDevicesData(List<BraleNix.Utilities.StatusDeviceData> statusList, DeviceConfigLoader configLoader)
        {
            foreach (BraleNix.Utilities.StatusDeviceData deviceData in statusList)
            {
                if (deviceData.TableName != null)
                {
                    this.LoadDeviceData(deviceData, configLoader);
                }
            }
        }

        /// <summary>
        /// Prepare date time controls
        /// </summary>
        private void SetCurrentTime()
        {
            // Both pickers get the same local time. One displays its date part and the other its
            // time part.
            DateTime now = DateTime.Now;
            this.datePicker.Value = now;
            this.timePicker.Value = now;
        }

        /// <summary>
        ///  Create widget to control the status and command the device
        /// </summary>
        /// <param name="contextMenu">Context menu to control the status and command the device</param>
        /// <param name="statusControl">Control status and command</param>
        /// <param name="container">The container</param>
        private void CreateStatusControl(ContextMenuStrip contextMenu, ref BraleNix.Utilities.IStatusControl statusControl, Panel container)
        {
            // Assigns the new grid through the ref parameter, so the caller's field is set, and
            // docks it in the given panel. Callers pass a null menu and attach the device's menu
            // later with SetContextMenu.
            statusControl = GridFactory.Create(this.GetFailureLog(), contextMenu);
            container.Controls.Add(statusControl as Control);
        }

        /// <summary>
        /// This create the context menu list devices
        /// </summary>
        /// <param name="deviceId">Device Id</param>
        /// <param name="commands">The list of items</param>
        /// <returns>The full configured widget</returns>
        private ContextMenuStrip CreateContextMenu(BraleNix.Utilities.ATSDevices deviceId, IList<IdName> commands)
        {
            // The menu's Tag holds the device id that UpdateContextMenuItems reads. Each command
            // item is tagged with its IdName, and its Owner, which is this menu, is tagged with
            // the device id that OnMenuItemClick reads. Example for OccDevice with two commands:
            // both commands, a separator, the channel mask slider, then "Command status". The
            // separator appears only when a command list exists.
            ContextMenuStrip contextMenu = new ContextMenuStrip();
            contextMenu.Tag = deviceId;
            contextMenu.Opening += new System.ComponentModel.CancelEventHandler(this.OnContextMenuOpening);
            if (commands != null)
            {
                foreach (BraleNix.Utilities.IdName command in commands)
                {
                    ToolStripItem item = contextMenu.Items.Add(command.Name, null, this.OnMenuItemClick);
                    item.Owner.Tag = deviceId;
                    item.Tag = command;
                }
                contextMenu.Items.Add(new ToolStripSeparator());
            }
            if (deviceId == BraleNix.Utilities.ATSDevices.OccDevice)
            {
                contextMenu.Items.Add(this.channelMaskMenu.CreateMenuItem());
            }
            // This item has no Tag, so UpdateContextMenuItems always leaves it enabled. Clicking
            // it opens the filter dialog.
            contextMenu.Items.Add(BraleNix.Config.CultureResources.GetString("Command_Status"), null, this.OnCommandStatusClick);
            return contextMenu;
        }

        /// <summary>
        /// Update the command items before the context menu opens
        /// </summary>
        /// <param name="sender">Source of events</param>
        /// <param name="e">Event parameters</param>
        private void OnContextMenuOpening(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // The sender is the menu that is opening, so each device's menu is updated against the
            // current grid selection just before it is shown.
            this.UpdateContextMenuItems(sender);
        }

        /// <summary>
        /// Show the status selection for the current device
        /// </summary>
        /// <param name="sender">Source of events</param>
        /// <param name="e">Event parameters</param>
        private void OnCommandStatusClick(object sender, System.EventArgs e)
        {
            // The dialog opens for currentDevice, not for the device whose menu was clicked.
            this.ShowDeviceFilter(this.currentDevice);
        }

        /// <summary>
        /// Frames mode change handler
        /// </summary>
        /// <param name="sender">Source if event</param>
        /// <param name="e">Event parameters</param>
        private void OnModeSelectedIndexChanged(object sender, System.EventArgs e)
        {
            // Ignores selection events raised while UpdateStatusControl fills the mode combo.
            if (this.initialized == false)
            {
                return;
            }
            ModeMenuItem modeItem = (sender as System.Windows.Forms.ToolStripComboBox).SelectedItem as ModeMenuItem;
            this.ApplyViewMode(modeItem.GetMode());
        }

        /// <summary>
        /// Special range mask control for the location
        /// </summary>
        /// <param name="sender">Source if event</param>
        /// <param name="e">Event parameters</param>
        private void OnRangeKeyPress(object sender, System.Windows.Forms.KeyPressEventArgs e)
        {
            // Only digits and backspace (character code 8) reach the range boxes. Every other
            // typed character is marked handled and dropped.
            if (!Char.IsDigit(e.KeyChar) && e.KeyChar != 8)
            {
                e.Handled = true;
            }
        }

        /// <summary>
        /// Change the enable state for commands in the context menu
        /// </summary>
        /// <param name="sender">Context menu</param>
        private void UpdateContextMenuItems(object sender)
        {
            // With no selection, every command item is disabled and items without a Tag are left
            // as they are. With a selection, items without a Tag are enabled. The actuator device
            // allows commands only for a single row. Device value 16 allows a command when exactly
            // one row is selected and the user holds CutoutDetWriteMode, or when the command id is
            // neither 0x06 nor 0x08. Example: two rows and command 0x06 gives disabled, while two
            // rows and command 0x03 gives enabled.
            ContextMenuStrip contextMenu = sender as ContextMenuStrip;
            if (!this.IsDeviceSelected())
            {
                foreach (ToolStripItem item in contextMenu.Items)
                {
                    if (item.Tag != null)
                    {
                        item.Enabled = false;
                    }
                }
                return;
            }
            // An empty but non-null selection array passes IsDeviceSelected and counts here as a
            // single selection.
            bool multipleSelection = this.deviceGrid.GetSelectedRows().Length > 1;
            BraleNix.Utilities.IdName command;
            BraleNix.Utilities.ATSDevices deviceId = (BraleNix.Utilities.ATSDevices)contextMenu.Tag;
            foreach (ToolStripItem item in contextMenu.Items)
            {
                command = (BraleNix.Utilities.IdName)item.Tag;
                if (command == null)
                {
                    item.Enabled = true;
                    continue;
                }
                switch (deviceId)
                {
                    case BraleNix.Utilities.ATSDevices.Actuator1Device:
                        item.Enabled = !multipleSelection;
                        break;
                    case (BraleNix.Utilities.ATSDevices)16:
                        item.Enabled = (!multipleSelection && this.isAuthorized(UdPluginApi.Data.UdPermissionType.CutoutDetWriteMode)) || (command.Id != 0x06 && command.Id != 0x08);
                        break;
                    default:
                        item.Enabled = true;
                        break;
                }
            }
        }

        /// <summary>
        /// Verify if a row is selected in the device selector control
        /// </summary>
        /// <returns>If a device is selected</returns>
        private bool IsDeviceSelected()
        {
            // Only a null result counts as no selection. An empty array counts as selected.
            return this.deviceGrid.GetSelectedRows() != null;
        }

        /// <summary>
        /// This will open information for the specified device id
        /// </summary>
        /// <param name="deviceId">Id of the device</param>
        private void ShowDeviceFilter(BraleNix.Utilities.ATSDevices deviceId)
        {
            // The dialog works on the whole device list and returns the list with the user's
            // changes. The list is replaced whichever way the dialog closes, but the grid is
            // rebuilt with the current mode's filter only on OK.
            if (this.devicesStatusList == null)
            {
                return;
            }
            DeviceFilterDialog dialog = new DeviceFilterDialog(this.devicesStatusList, deviceId);
            dialog.StartPosition = FormStartPosition.CenterParent;
            if (dialog.ShowDialog() == DialogResult.OK)
            {
                this.devicesStatusList = dialog.GetFilteredDevices();
                BraleNix.Utilities.StatusDeviceData filterData = this.CreateFilterData();
                this.ReloadDevice(this.currentDevice, this.viewMode, filterData);
            }
            else
            {
                // Save the changes in columns order and visibility
                this.devicesStatusList = dialog.GetFilteredDevices();
            }
        }

        /// <summary>
        /// Generate action to request the device
        /// </summary>
        /// <param name="sender">Source if event</param>
        /// <param name="e">Event parameters</param>
        private void OnMenuItemClick(object sender, System.EventArgs e)
        {
            // Builds the payload for the clicked command, reads the data group's infinity flag and
            // then chooses which row indices to send. OCC and accelerator history device rows are
            // mapped to stored entry indices, history list rows are sent as history grid rows, and
            // all other cases send the main grid rows as they are. The event is raised with a null
            // sender. Any exception is logged and shown.
            ToolStripItem item = sender as ToolStripItem;
            try
            {
                EventHandler<EventUdDevicePerformOperationParameters> handler = this.DeviceEvents.Action;
                if (handler != null)
                {
                    // The device id comes from the menu that owns the item, which
                    // CreateContextMenu tagged with the device.
                    int deviceId = (int)item.Owner.Tag;
                    object[] commandData;
                    bool isInfinity;
                    int commandId = (item.Tag as BraleNix.Utilities.IdName).Id;
                    commandData = this.CreateCommandData((BraleNix.Utilities.ATSDevices)deviceId, commandId);
                    String query = String.Format("SELECT CONVERT(OprIsInfinity,SQL_INTEGER)" + " FROM OprRstDataGroup WHERE DgpId = {0}", this.panelId);
                    using (var connection = this.getContext().Resolve<IUdDbConnectionFactory>().CreateConnection())
                    {
                        using (var command = connection.CreateCommand())
                        {
                            // The first value of the single-column result is cast to int. Only 1
                            // counts as infinity, and any other integer counts as not infinity.
                            isInfinity = ((((int)DBMgr.GetSingleValuesArray(command, query)[0]) == 1) ? true : false);
                        }
                    }
                    EventUdDevicePerformOperationParameters parameters;
                    // When infinity is set, all three device cases fall through to the last branch
                    // and send the main grid rows as they are.
                    if ((deviceId == (int)BraleNix.Utilities.ATSDevices.OccDevice || deviceId == (int)BraleNix.Utilities.ATSDevices.AcceleratorHistoryDevice) && !isInfinity)
                    {
                        parameters = new EventUdDevicePerformOperationParameters(this.panelId, 44, 3, this.GetSelectedEntries(this.deviceGrid.GetSelectedRows()), 0, commandData);
                    }
                    else if (deviceId == (int)BraleNix.Utilities.ATSDevices.AcceleratorHistoryList && !isInfinity)
                    {
                        parameters = new EventUdDevicePerformOperationParameters(this.panelId, 44, 3, this.historyGrid.GetSelectedRows(), 0, commandData);
                    }
                    else
                    {
                        parameters = new EventUdDevicePerformOperationParameters(this.panelId, 44, 3, this.deviceGrid.GetSelectedRows(), 0, commandData);
                    }
                    // The handler runs on the UI thread here, unlike the mask requests that
                    // InitializeDevice queues on the thread pool.
                    handler(null, parameters);
                }
            }
            catch (Exception ex)
            {
                if (this.GetFailureLog().LogOn)
                {
                    this.GetFailureLog().Write(string.Format("MenuItem_Click(sender={0}; ex={1}", item, ex));
                }
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// Maps the selected grid row indices to the entry indices stored for this data group and
        /// block, sorted ascending. Example: rows {7, 3} become "Idx in (7,3)", and the result is
        /// the stored Idx values among 3 and 7. Rows with no stored entry are left out. Each value
        /// is unboxed as int, so a different numeric type from the driver throws.
        /// </summary>
        private int[] GetSelectedEntries(int[] selectedRows)
        {
            // Command the devices that are selected
            String query = String.Format("SELECT Idx FROM OprRstDataGroupEntry" +
                                " WHERE DgpId = {0}" +
                                " AND DgpOnPanelIndex = {1}" +
                                " AND Idx in ({2}) ORDER BY Idx", this.panelId, this.dgpOnPanelIndex, string.Join(",", selectedRows));
            List<int> entries = new List<int>();
            ArrayList values = null;
            using (var connection = this.getContext().Resolve<IUdDbConnectionFactory>().CreateConnection())
            {
                using (var command = connection.CreateCommand())
                {
                    values = DBMgr.GetSingleValuesArray(command, query);
                }
            }

            foreach (Object value in values.ToArray())
            {
                entries.Add((int)value);
            }

            return entries.ToArray();
        }

        /// <summary>
        /// Create the data for the command, since there are variations depending on the device type
        /// </summary>
        /// <param name="deviceId">Device Id</param>
        /// <param name="commandId">Command id</param>
        /// <returns>Object data for the command</returns>
        private object[] CreateCommandData(BraleNix.Utilities.ATSDevices deviceId, int commandId)
        {
            // Builds the command payload in a layout that depends on the device. Accelerator and
            // FSB devices send [device, command, block index]. OCC and accelerator history devices
            // send [device, command, isInfinity], then the block index only when infinity is set,
            // then the mask byte only for command 0x0002. The history list device sends [device,
            // command, isInfinity, first selected row as a byte, block index, first entry Idx as
            // text]. Any other device gets an empty array.
            List<object> data = new List<object>();
            switch (deviceId)
            {
                case BraleNix.Utilities.ATSDevices.AcceleratorDevice:
                case BraleNix.Utilities.ATSDevices.FsbDevice:
                    data.Add((int)deviceId);
                    data.Add(commandId);
                    data.Add(this.dgpOnPanelIndex);
                    break;
                case BraleNix.Utilities.ATSDevices.OccDevice:
                case BraleNix.Utilities.ATSDevices.AcceleratorHistoryDevice:
                    data.Add((int)deviceId);
                    data.Add(commandId);
                    // Switch sections share one scope, so query and isInfinity declared here are
                    // assigned, not declared again, in the history list case below.
                    String query = String.Format("SELECT CONVERT(OprIsInfinity,SQL_INTEGER)" + " FROM OprRstDataGroup WHERE DgpId = {0}", this.panelId);
                    bool isInfinity;
                    using (var connection = this.getContext().Resolve<IUdDbConnectionFactory>().CreateConnection())
                    {
                        using (var command = connection.CreateCommand())
                        {
                            // Get the dgp definition according to this table 
                            isInfinity = ((((int)DBMgr.GetSingleValuesArray(command, query)[0]) == 1) ? true : false);
                        }
                    }
                    data.Add(isInfinity);
                    if (isInfinity)
                    {
                        data.Add(this.dgpOnPanelIndex);
                    }
                    // Example: OCC, command 0x0002, not infinity, slider value 5 gives [device, 2,
                    // false, (byte)5].
                    if (commandId == 0x0002)
                    {
                        data.Add((byte)this.channelMaskMenu.GetValue());
                    }
                    break;
                case BraleNix.Utilities.ATSDevices.AcceleratorHistoryList:
                    data.Add((int)deviceId);
                    data.Add(commandId);
                    query = String.Format("SELECT CONVERT(OprIsInfinity,SQL_INTEGER)" + " FROM OprRstDataGroup WHERE DgpId = {0}", this.panelId);
                    using (var connection = this.getContext().Resolve<IUdDbConnectionFactory>().CreateConnection())
                    {
                        using (var command = connection.CreateCommand())
                        {
                            // Get the dgp definition according to this table 
                            isInfinity = ((((int)DBMgr.GetSingleValuesArray(command, query)[0]) == 1) ? true : false);
                        }
                    }
                    data.Add(isInfinity);
                    // The explicit byte cast keeps only the low 8 bits in the default unchecked
                    // context, so row 300 is sent as 44.
                    data.Add((byte)this.deviceGrid.GetSelectedRows()[0]);
                    data.Add(this.dgpOnPanelIndex);
                    // Uses the first of the sorted entry indices for the selected rows, converted
                    // to a string.
                    data.Add(this.GetSelectedEntries(this.deviceGrid.GetSelectedRows())[0].ToString());
                    break;
            }
            return data.ToArray();
        }

        /// <summary>
        /// Create the status device data from the form setup
        /// </summary>
        /// <returns>Status device data</returns>
        private BraleNix.Utilities.StatusDeviceData CreateFilterData()
        {
            // Only RangeMask produces a filter. A blank start is first set to 1, and a blank end
            // is then set to the start. Example: a blank start and an end of 10 give 1..10, and a
            // start of 5 with a blank end gives 5..5. Every other mode returns null, which
            // ReloadDevice treats as no filter.
            if (this.viewMode == ViewMode2.RangeMask)
            {
                BraleNix.Utilities.LocationItemData[] locations = this.statusFilter.GetSelectedLocations();
                if (this.statusFilter.GetRangeStart().HasValue == false)
                {
                    this.statusFilter.SetRangeStart(1);
                }
                if (this.statusFilter.GetRangeEnd().HasValue == false)
                {
                    this.statusFilter.SetRangeEnd(this.statusFilter.GetRangeStart());
                }
                return this.CreateStatusDeviceData(this.statusFilter.GetRangeStart().Value, this.statusFilter.GetRangeEnd().Value, locations);
            }
            else if (this.viewMode == ViewMode2.Enabled)
            {
                return null;
            }
            else if (this.viewMode == ViewMode2.None)
            {
                return null;
            }
            return null;
        }

        /// <summary>
        /// Create the status device data from the form parameters
        /// </summary>
        /// <param name="startIndex">Index to start the range</param>
        /// <param name="endIndex">Index to end the rage</param>
        /// <param name="locations">Selected locations</param>
        /// <returns>Status device data with data injected</returns>
        private BraleNix.Utilities.StatusDeviceData CreateStatusDeviceData(int startIndex, int endIndex, BraleNix.Utilities.LocationItemData[] locations)
        {
            // Builds a range filter. A null location array gives a range-only filter with a null
            // LocationList. An empty array gives Min = Max = 0. Otherwise the filter copies the
            // current device's LocationData entries whose ids match the selected items, in
            // selection order.
            BraleNix.Utilities.StatusDeviceData filterData = new BraleNix.Utilities.StatusDeviceData();
            filterData.Min = startIndex;
            filterData.Max = endIndex;
            if (locations == null)
            {
                return filterData;
            }
            // With no locations selected, the range collapses to 0..0. Records that FillRange
            // creates start at index 1, so none of them pass.
            if (locations.Length == 0)
            {
                // This is the case of all locations disabled
                filterData.Min = 0;
                filterData.Max = 0;
                return filterData;
            }
            // Recover locations data to be used in a static mask, maybe this info should be cached
            filterData.LocationList = new List<BraleNix.Utilities.LocationData>();
            StatusDeviceData deviceData = this.GetDeviceData(this.currentDevice);
            foreach (BraleNix.Utilities.LocationItemData locationItem in locations)
            {
                foreach (BraleNix.Utilities.LocationData location in deviceData.LocationList)
                {
                    if (locationItem.Id == location.Id)
                    {
                        filterData.LocationList.Add(location);
                    }
                }
            }
            return filterData;
        }

        /// <summary>
        /// Recover device data sheet for a device id
        /// </summary>
        /// <param name="deviceId">Device Id</param>
        /// <returns>Device datasheet</returns>
        private BraleNix.Utilities.StatusDeviceData GetDeviceData(BraleNix.Utilities.ATSDevices deviceId)
        {
            // Linear search by id. It returns the first match, or null when the list is missing or
            // no entry matches.
            if (this.devicesStatusList == null)
            {
                return null;
            }
            foreach (BraleNix.Utilities.StatusDeviceData deviceData in this.devicesStatusList)
            {
                if (deviceData.Id == (int)deviceId)
                {
                    return deviceData;
                }
            }
            return null;
        }

        /// <summary>
        /// Reloads the data from the device based on the specific display mask.
        /// </summary>
        /// <param name="deviceId">ATS device Id</param>
        /// <param name="mode">Display mask type</param>
        /// <param name="filterData">Range and locations to display</param>
        private void ReloadDevice(BraleNix.Utilities.ATSDevices deviceId, ViewMode2 mode, BraleNix.Utilities.StatusDeviceData filterData)
        {
            // currentDevice is updated before the lookup, so it changes even when the device is
            // unknown and the method returns early.
            this.currentDevice = deviceId;

            BraleNix.Utilities.StatusDeviceData deviceData = this.GetDeviceData(deviceId);
            if (deviceData == null)
            {
                return;
            }

            this.deviceGrid.InitControl(true);
            this.deviceGrid.AddTextColumn(CultureResources.GetString("CommandControl_Title_Location"), "Location");

            int locationIndex;
            BraleNix.Utilities.LocationData location;

            // Columns are rebuilt on every reload: the location text column first, then one status
            // column for each status whose Show flag is set.
            foreach (BraleNix.Utilities.StatusData status in deviceData.DeviceStatusList)
            {
                if (status.Show)
                {
                    this.deviceGrid.AddStatusColumn(status.Name, status.Id);
                }
            }

            {
                List<int> disabledRows = new List<int>();
                // For the accelerator history device, the history grid is also rebuilt. Its
                // columns come from the history list device and its rows from the history list's
                // current DeviceList, which the last grid selection filled. The history rows are
                // labelled with this device's location list, and a mask request is queued with
                // their indices before the main rows replace visibleIndices.
                if (this.currentDevice == BraleNix.Utilities.ATSDevices.AcceleratorHistoryDevice)
                {
                    this.historyGrid.InitControl(true);
                    this.historyGrid.AddTextColumn(CultureResources.GetString("CommandControl_Title_Location"), "Location");
                    BraleNix.Utilities.StatusDeviceData historyData = this.GetDeviceData(BraleNix.Utilities.ATSDevices.AcceleratorHistoryList);
                    if (historyData != null)
                    {
                        foreach (BraleNix.Utilities.StatusData status in historyData.DeviceStatusList)
                        {
                            if (status.Show)
                            {
                                this.historyGrid.AddStatusColumn(status.Name, status.Id);
                            }
                        }
                    }

                    foreach (BraleNix.Utilities.RecordData historyRecord in historyData.DeviceList)
                    {
                        historyRecord.Show = true;
                        this.historyGrid.AddImageRow(this.GetDisplayText(historyRecord, deviceData.LocationList), historyRecord.Index);
                        if (historyRecord.Show)
                        {
                            this.visibleIndices.Add(historyRecord.Index);
                        }
                    }
                    this.InitializeDevice(BraleNix.Utilities.ATSDevices.AcceleratorHistoryList);
                }
                // A device without loaded records stops here, before visibleIndices is rebuilt and
                // before any mask request is sent.
                if (deviceData.DeviceList == null)
                {
                    return;
                }
                // visibleIndices is rebuilt from the main device's rows. InitializeDevice above
                // had already copied the history indices.
                this.visibleIndices.Clear();
                foreach (BraleNix.Utilities.RecordData record in deviceData.DeviceList)
                {
                    // RangeMask shows a record only when its index lies in the filter range and,
                    // if locations were chosen, in either range of one of those locations.
                    // Example: filter 5..10 with a location 1..6 / 20..25 shows 5 and 6, hides 7
                    // to 10, and hides 22 because it is outside 5..10.
                    if (mode == ViewMode2.RangeMask)
                    {
                        record.Show = false;
                        if (filterData != null && record.Index >= filterData.Min && record.Index <= filterData.Max)
                        {
                            if (filterData.LocationList == null)
                            {
                                record.Show = true;
                            }
                            else
                            {
                                for (locationIndex = 0; locationIndex < filterData.LocationList.Count; locationIndex++)
                                {
                                    location = filterData.LocationList[locationIndex];
                                    if (record.Index >= location.Min && record.Index <= location.Max || record.Index >= location.Min2 && record.Index <= location.Max2)
                                    {
                                        record.Show = true;
                                        break;
                                    }
                                }
                            }
                        }
                        if (record.Show)
                        {
                            this.deviceGrid.AddImageRow(this.GetDisplayText(record, deviceData.LocationList), record.Index);
                        }
                    }
                    else if (mode == ViewMode2.Enabled)
                    {
                        if (record.Enable)
                        {
                            record.Show = true;
                            this.deviceGrid.AddImageRow(this.GetDisplayText(record, deviceData.LocationList), record.Index);
                        }
                        else
                        {
                            record.Show = false;
                        }
                    }
                    else if (mode == ViewMode2.All)
                    {
                        record.Show = true;
                        this.deviceGrid.AddImageRow(this.GetDisplayText(record, deviceData.LocationList), record.Index);
                    }
                    if (record.Show)
                    {
                        this.visibleIndices.Add(record.Index);
                    }
                }
                this.deviceGrid.SetRowsToDisable(disabledRows.ToArray());
                // The mask is sent directly on this thread, and InitializeDevice then queues a
                // second request on the thread pool with a copy of the same indices.
                this.RequestDeviceMask(deviceId, this.visibleIndices);
                this.InitializeDevice(deviceId);
            }
        }

        /// <summary>
        /// Generate the device display index with description
        /// </summary>
        /// <param name="record">Device record</param>
        /// <param name="locations">Locations for the displayed data</param>
        /// <returns>Display text</returns>
        private string GetDisplayText(BraleNix.Utilities.RecordData record, List<BraleNix.Utilities.LocationData> locations)
        {
            // Collects the name of every location whose first or second range contains the record
            // index. Example: index 42 inside locations "A" and "B" for a record named "X" gives
            // "000042, A - B, X". The d6 format pads to six digits but does not cut off longer
            // indices. With no match the record's own ToString() is used.
            List<string> locationNames = new List<string>();
            if (locations != null)
            {
                foreach (BraleNix.Utilities.LocationData location in locations)
                {
                    if (record.Index >= location.Min && record.Index <= location.Max || record.Index >= location.Min2 && record.Index <= location.Max2)
                    {
                        locationNames.Add(location.Name);
                    }
                }
            }
            if (locationNames.Count > 0)
            {
                return string.Format("{0:d6}, {1}, {2}", record.Index, string.Join(" - ", locationNames.ToArray()), record.Name);
            }
            return record.ToString();
        }

        /// <summary>
        /// Generate the mask only for actually enabled devices
        /// </summary>
        /// <param name="deviceId">Device type</param>
        /// <param name="indices">List of indices to request</param>
        private void RequestDeviceMask(BraleNix.Utilities.ATSDevices deviceId, IEnumerable<int> indices)
        {
            // Joins the indices with a semicolon after each one, so {3, 7} becomes "3;7;" and an
            // empty list becomes an empty string. It sends the data as [device id, mask] with
            // NoneDevice as the device argument and an empty row array. This may run on a
            // thread-pool thread, and the Action handler is read again at that moment.
            EventHandler<EventUdDevicePerformOperationParameters> handler = this.DeviceEvents.Action;
            if (handler != null)
            {
                System.Text.StringBuilder mask = new System.Text.StringBuilder();
                foreach (int index in indices)
                {
                    mask.Append(index).Append(';');
                }
                EventUdDevicePerformOperationParameters parameters = new EventUdDevicePerformOperationParameters(this.panelId, (int)NoneDevice, 7,
                        new int[0],
                        0,
                        new object[] { (int)deviceId, mask.ToString() });
                handler(this, parameters);
            }
        }

        /// <summary>
        /// This method perform the operation to initialize for some device
        /// </summary>
        /// <param name="deviceId">Device ATS Id</param>
        private void InitializeDevice(BraleNix.Utilities.ATSDevices deviceId)
        {
            // Execute initialize
            EventHandler<EventUdDevicePerformOperationParameters> handler = this.DeviceEvents.Action;
            // The handler is checked here and again inside RequestDeviceMask when the work item
            // runs, so a handler removed in between means nothing is sent.
            if (handler != null)
            {
                // The work item uses a copy of visibleIndices taken when it is queued, so later
                // changes to the list do not affect it.
                List<int> indices = new List<int>(this.visibleIndices);
                System.Threading.ThreadPool.QueueUserWorkItem(
                    delegate
                    {
                        RequestDeviceMask(deviceId, indices);
                    }
                );
            }
        }

        /// <summary>
        /// Retrieve the version from the communications control
        /// </summary>
        public void RequestServiceToGetVersion()
        {
            // Same pattern as InitializeDevice but always for the accelerator device. The current
            // visible indices are copied at the time of the call and sent from a thread-pool
            // thread.
            BraleNix.Utilities.ATSDevices deviceId = BraleNix.Utilities.ATSDevices.AcceleratorDevice;
            EventHandler<EventUdDevicePerformOperationParameters> handler = this.DeviceEvents.Action;
            if (handler != null)
            {
                List<int> indices = new List<int>(this.visibleIndices);
                System.Threading.ThreadPool.QueueUserWorkItem(
                    delegate
                    {
                        this.RequestDeviceMask(deviceId, indices);
                    }
                );
            }
        }

        /// <summary>
        /// Adds a title label and then one FlagMenuItem for every status of the device, whatever
        /// its Show flag, in list order. Each item's Tag is the status id that UpdateFlagItems
        /// matches against flag keys.
        /// </summary>
        private void AddFlagItems(BraleNix.Utilities.StatusDeviceData deviceData, string title)
        {
            Label titleLabel = new Label();
            titleLabel.Text = title;
            titleLabel.AutoSize = true;
            this.flagsFlowPanel.Controls.Add(titleLabel);
            foreach (BraleNix.Utilities.StatusData status in deviceData.DeviceStatusList)
            {
                FlagMenuItem flagItem = new FlagMenuItem();
                flagItem.Text = status.Name;
                flagItem.Tag = status.Id;
                this.flagsFlowPanel.Controls.Add(flagItem);
            }
        }

        /// <summary>
        /// Update the location list and its visibility for the device status data
        /// </summary>
        /// <param name="deviceData">Device status data</param>
        private void UpdateLocationList(BraleNix.Utilities.StatusDeviceData deviceData)
        {
            // Every location becomes a check list item with its id, a fixed 0 and its name. The
            // location control is visible only when the device has a location list, and the check
            // list is updated even when it ends up empty.
            List<LocationItemData> locationItems = new List<LocationItemData>();
            if (deviceData.LocationList != null)
            {
                foreach (BraleNix.Utilities.LocationData location in deviceData.LocationList)
                {
                    locationItems.Add(new BraleNix.Utilities.LocationItemData(location.Id, 0, location.Name));
                }
                this.statusFilter.SetLocationVisible(true);
            }
            else
            {
                this.statusFilter.SetLocationVisible(false);
            }
            this.statusFilter.GetCheckList().UpdateList(locationItems);
        }

        /// <summary>
        /// Recover data and inject it in status device data sheet
        /// </summary>
        /// <param name="deviceData">Device data sheet</param>
        /// <param name="configLoader">Relation data</param>
        private void LoadDeviceData(StatusDeviceData deviceData, DeviceConfigLoader configLoader)
        {
            // A new list replaces any earlier records on each load. OCC and accelerator history
            // records come from the accelerator table with the block index values 0 and 1. The
            // history list stays empty until a row is selected. Every other device gets one record
            // per index from 1 to the table's count in the device configuration.
            deviceData.DeviceList = new List<BraleNix.Utilities.RecordData>();
            BraleNix.Utilities.ATSDevices deviceId = (BraleNix.Utilities.ATSDevices)deviceData.Id;
            if (deviceId == BraleNix.Utilities.ATSDevices.OccDevice)
            {
                // GetAcceleratorRecords is a lazy iterator. AddRange reads it to the end, so its
                // connection and reader are opened and closed inside this call.
                deviceData.DeviceList.AddRange(this.GetAcceleratorRecords(this.dgpId, 0));
                return;
            }
            else if (deviceId == BraleNix.Utilities.ATSDevices.AcceleratorHistoryDevice)
            {
                deviceData.DeviceList.AddRange(this.GetAcceleratorRecords(this.dgpId, 1));
                return;
            }
            else if (deviceId == BraleNix.Utilities.ATSDevices.AcceleratorHistoryList)
            {
                // This device is filled when a row of the accelerator history device is selected
                return;
            }
            // The index field, name field and table name are taken from the device data and
            // formatted into the query, and the rows are ordered by the index field.
            string query = String.Format(
                "SELECT {0},{1}" +
                " FROM {2}" +
                " WHERE DgpId = {3} Order By {0}", deviceData.IndexField, deviceData.NameField, deviceData.TableName, this.dgpId);
            int count = 0;
            string tableName;
            // Only the count is used. The records cover 1..count even when the table holds indices
            // outside that range.
            configLoader.FindTable(deviceId, out tableName, out count);
            deviceData.Min = 1;
            deviceData.Max = count;
            List<object[]> rows = null;
            using (var connection = this.getContext().Resolve<IUdDbConnectionFactory>().CreateConnection())
            {
                using (var command = connection.CreateCommand())
                {
                    rows = DBMgr.GetArray(command, query);
                }
            }
            FillRange(deviceData, 1, count, rows);
        }

        /// <summary>
        /// Read the accelerator records of a data group
        /// </summary>
        /// <param name="groupId">Data group id</param>
        /// <param name="panelIndex">Data group block index in the panel</param>
        /// <returns>Accelerator records</returns>
        private IEnumerable<BraleNix.Utilities.RecordData> GetAcceleratorRecords(int groupId, int panelIndex)
        {
            // Yields one enabled, visible record per accelerator index for the data group and
            // block, in ascending order, named "Accelerator chan " plus the index. Because this is
            // an iterator, the connection stays open until the caller finishes or abandons the
            // enumeration.
            using (var connection = this.getContext().Resolve<IUdDbConnectionFactory>().CreateConnection())
            {
                using (var command = connection.CreateCommand())
                {
                    command.CommandText = "SELECT OprAccIdx " +
                                      "FROM   UoIdAccDevice " +
                                      "WHERE  UDOId = ?   AND" +
                                      "       DGPOnPanelIndex = ? " +
                                      "ORDER BY OprAccIdx";
                    command.AddParameter("P1", DbType.Int32).Value = groupId;
                    command.AddParameter("P2", DbType.Int32).Value = panelIndex;
                    using (IDataReader reader = command.ExecuteReader())
                    {
                        int accIdx = reader.GetOrdinal("OprAccIdx");
                        while (reader.Read())
                        {
                            yield return new BraleNix.Utilities.RecordData
                            {
                                Index = reader.GetInt32(accIdx),
                                Name = "Accelerator chan " + reader.GetInt32(accIdx),
                                Enable = true,
                                Show = true
                            };
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Fill the status device data with the history records of the selected entry
        /// </summary>
        /// <param name="deviceData">Device status data</param>
        /// <param name="configLoader">Configuration and relations data</param>
        /// <param name="selectedIndex">Id for the device to recover the information</param>
        private void LoadHistoryData(StatusDeviceData deviceData, DeviceConfigLoader configLoader, int selectedIndex)
        {
            // selectedIndex is used as the DgpOnPanelIndex filter, so the history list holds the
            // entries stored under that block of this data group, ordered by Idx. configLoader is
            // passed in but not read here.
            deviceData.DeviceList = new List<BraleNix.Utilities.RecordData>();

            string query = string.Format("SELECT Idx, Descrip FROM OprRstDataGroupEntry WHERE DgpId = {0} AND DgpOnPanelIndex = {1} Order By Idx", this.dgpId, selectedIndex);

            List<object[]> rows = null;
            using (var connection = this.getContext().Resolve<IUdDbConnectionFactory>().CreateConnection())
            {
                using (var command = connection.CreateCommand())
                {
                    rows = DBMgr.GetArray(command, query);
                }
            }

            FillRecords(deviceData, rows);
        }

        /// <summary>
        /// This help to put all the elements from a range
        /// </summary>
        /// <param name="deviceData">Device data sheet</param>
        /// <param name="startIndex">Start index</param>
        /// <param name="endIndex">End index</param>
        /// <param name="rows">Data with index and Name</param>
        private static void FillRange(StatusDeviceData deviceData, int startIndex, int endIndex, IList<object[]> rows)
        {
            // Creates one record for each index from startIndex to endIndex inclusive. A record is
            // enabled and named only when a row has that index, and otherwise it is disabled with
            // an empty name. Example: range 1..4 with rows (2, "A") and (4, "B") gives 1 off, 2
            // "A" on, 3 off, 4 "B" on. An end below the start adds nothing. Each index scans all
            // rows, and row[0] must be a boxed int.
            for (int index = startIndex; index <= endIndex; index++)
            {
                BraleNix.Utilities.RecordData record = new BraleNix.Utilities.RecordData
                {
                    Index = index,
                    Name = string.Empty,
                    Enable = false,
                    Show = true
                };
                foreach (object[] row in rows)
                {
                    if (index == (int)row[0])
                    {
                        record.Name = row[1].ToString();
                        record.Enable = true;
                        break;
                    }
                }
                deviceData.DeviceList.Add(record);
            }
        }

        /// <summary>
        /// Create data record from a data set where we have all records enabled
        /// </summary>
        /// <param name="deviceData">Device data sheet</param>
        /// <param name="rows">Name and index records data</param>
        private static void FillRecords(StatusDeviceData deviceData, IList<object[]> rows)
        {
            // Every row becomes an enabled, visible record in row order. The casts need row[0] to
            // be a boxed int and row[1] a string.
            foreach (object[] row in rows)
            {
                BraleNix.Utilities.RecordData record = new BraleNix.Utilities.RecordData
                {
                    Index = (int)row[0],
                    Name = (string)row[1],
                    Enable = true,
                    Show = true
                };
                deviceData.DeviceList.Add(record);
            }
        }

        private void OnApplyClick(object sender, System.EventArgs e)
        {
            // Uses the current mode and the filter inputs as they are now. The mode combo is not
            // read again.
            BraleNix.Utilities.StatusDeviceData filterData = this.CreateFilterData();
            this.ReloadDevice(this.currentDevice, this.viewMode, filterData);
        }

        /// <summary>
        /// Refresh button click handler.
        /// </summary>
        /// <param name="sender">Source of event</param>
        /// <param name="e">Event parameters</param>
        private void OnRefreshClick(object sender, System.EventArgs e)
        {
            this.RefreshDevice();
        }

        /// <summary>
        /// Reload the current device and request the data group flags again.
        /// </summary>
        private void RefreshDevice()
        {
            // Rebuilds the current device with no range filter and then sends a fresh flag request
            // with the same temporary visibleIndices swap as UpdateStatusControl. If anything
            // throws, the error is logged and shown, the view is rebuilt through
            // RefreshCurrentDevice and the flags are reset to unknown.
            try
            {
                this.ReloadDevice(this.currentDevice, this.viewMode, null);

                List<int> savedIndices = new List<int>(this.visibleIndices);
                this.visibleIndices.Clear();
                this.visibleIndices.Add(this.dgpId);
                this.ResetFlagItems(this.flagsFlowPanel.Controls);
                this.InitializeDevice((BraleNix.Utilities.ATSDevices)44);
                this.visibleIndices.Clear();
                this.visibleIndices.AddRange(savedIndices);
            }
            catch (Exception ex)
            {
                if (this.GetFailureLog().LogOn)
                {
                    this.GetFailureLog().Write(ex.ToString());
                }
                MessageBox.Show(ex.Message);
                this.RefreshCurrentDevice();
                this.ResetFlagItems(this.flagsFlowPanel.Controls);
            }
        }

        /// <summary>
        /// Only FlagMenuItem children are reset to unknown, and the title labels are left as they
        /// are. UpdateFlagItems sets them again when flag data arrives.
        /// </summary>
        private void ResetFlagItems(System.Windows.Forms.Control.ControlCollection controls)
        {
            foreach (object control in controls)
            {
                FlagMenuItem flagItem = control as FlagMenuItem;
                if (flagItem != null)
                {
                    flagItem.ShowUnknown();
                }
            }
        }

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Disposes the designer component container only during an explicit dispose. The
            // grids, menus and pickers created in code are not placed in it.
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer
        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CDCCommandControlView));
            this.mainSplitContainer = new System.Windows.Forms.SplitContainer();
            this.flagsPanel = new System.Windows.Forms.Panel();
            this.flagsFlowPanel = new System.Windows.Forms.FlowLayoutPanel();
            this.gridSplitContainer = new System.Windows.Forms.SplitContainer();
            this.devicePanel = new System.Windows.Forms.Panel();
            this.toolStripPanel = new System.Windows.Forms.Panel();
            this.filterToolStrip = new System.Windows.Forms.ToolStrip();
            this.deviceLabel = new System.Windows.Forms.ToolStripLabel();
            this.deviceComboBox = new System.Windows.Forms.ToolStripComboBox();
            this.modeComboBox = new System.Windows.Forms.ToolStripComboBox();
            this.fromLabel = new System.Windows.Forms.ToolStripLabel();
            this.fromTextBox = new System.Windows.Forms.ToolStripTextBox();
            this.toLabel = new System.Windows.Forms.ToolStripLabel();
            this.toTextBox = new System.Windows.Forms.ToolStripTextBox();
            this.applyButton = new System.Windows.Forms.ToolStripButton();
            this.refreshButton = new System.Windows.Forms.ToolStripButton();
            this.historyPanel = new System.Windows.Forms.Panel();
            ((System.ComponentModel.ISupportInitialize)(this.mainSplitContainer)).BeginInit();
            this.mainSplitContainer.Panel1.SuspendLayout();
            this.mainSplitContainer.Panel2.SuspendLayout();
            this.mainSplitContainer.SuspendLayout();
            this.flagsPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.gridSplitContainer)).BeginInit();
            this.gridSplitContainer.Panel1.SuspendLayout();
            this.gridSplitContainer.Panel2.SuspendLayout();
            this.gridSplitContainer.SuspendLayout();
            this.toolStripPanel.SuspendLayout();
            this.filterToolStrip.SuspendLayout();
            this.SuspendLayout();
            // 
            // mainSplitContainer
            // 
            resources.ApplyResources(this.mainSplitContainer, "bwp");
            this.mainSplitContainer.Name = "bwp";
            // 
            // mainSplitContainer.Panel1
            // 
            resources.ApplyResources(this.mainSplitContainer.Panel1, "bwp.Panel1");
            this.mainSplitContainer.Panel1.BackColor = System.Drawing.SystemColors.ButtonFace;
            this.mainSplitContainer.Panel1.Controls.Add(this.flagsPanel);
            // 
            // mainSplitContainer.Panel2
            // 
            this.mainSplitContainer.Panel2.Controls.Add(this.gridSplitContainer);
            // 
            // flagsPanel
            // 
            resources.ApplyResources(this.flagsPanel, "bwq");
            this.flagsPanel.Controls.Add(this.flagsFlowPanel);
            this.flagsPanel.Name = "bwq";
            // 
            // flagsFlowPanel
            // 
            resources.ApplyResources(this.flagsFlowPanel, "bwr");
            this.flagsFlowPanel.BackColor = System.Drawing.SystemColors.Window;
            this.flagsFlowPanel.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.flagsFlowPanel.Name = "bwr";
            // 
            // gridSplitContainer
            // 
            resources.ApplyResources(this.gridSplitContainer, "bxe");
            this.gridSplitContainer.Name = "bxe";
            // 
            // gridSplitContainer.Panel1
            // 
            this.gridSplitContainer.Panel1.Controls.Add(this.devicePanel);
            this.gridSplitContainer.Panel1.Controls.Add(this.toolStripPanel);
            // 
            // gridSplitContainer.Panel2
            // 
            this.gridSplitContainer.Panel2.Controls.Add(this.historyPanel);
            this.gridSplitContainer.Panel2Collapsed = true;
            // 
            // devicePanel
            // 
            resources.ApplyResources(this.devicePanel, "bwt");
            this.devicePanel.Name = "bwt";
            // 
            // toolStripPanel
            // 
            this.toolStripPanel.Controls.Add(this.filterToolStrip);
            resources.ApplyResources(this.toolStripPanel, "bws");
            this.toolStripPanel.Name = "bws";
            // 
            // filterToolStrip
            // 
            this.filterToolStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.deviceLabel,
            this.deviceComboBox,
            this.modeComboBox,
            this.fromLabel,
            this.fromTextBox,
            this.toLabel,
            this.toTextBox,
            this.applyButton,
            this.refreshButton});
            resources.ApplyResources(this.filterToolStrip, "bwu");
            this.filterToolStrip.Name = "bwu";
            // 
            // deviceLabel
            // 
            this.deviceLabel.Name = "bwv";
            resources.ApplyResources(this.deviceLabel, "bwv");
            // 
            // deviceComboBox
            // 
            this.deviceComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.deviceComboBox.Name = "bww";
            resources.ApplyResources(this.deviceComboBox, "bww");
            this.deviceComboBox.SelectedIndexChanged += new System.EventHandler(this.OnDeviceSelectedIndexChanged);
            // 
            // modeComboBox
            // 
            this.modeComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.modeComboBox.Name = "bwx";
            resources.ApplyResources(this.modeComboBox, "bwx");
            this.modeComboBox.SelectedIndexChanged += new System.EventHandler(this.OnModeSelectedIndexChanged);
            // 
            // fromLabel
            // 
            this.fromLabel.Name = "bwy";
            resources.ApplyResources(this.fromLabel, "bwy");
            // 
            // fromTextBox
            // 
            resources.ApplyResources(this.fromTextBox, "bwz");
            this.fromTextBox.Name = "bwz";
            this.fromTextBox.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.OnRangeKeyPress);
            // 
            // toLabel
            // 
            this.toLabel.Name = "bxa";
            resources.ApplyResources(this.toLabel, "bxa");
            // 
            // toTextBox
            // 
            resources.ApplyResources(this.toTextBox, "bxb");
            this.toTextBox.Name = "bxb";
            this.toTextBox.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.OnRangeKeyPress);
            // 
            // applyButton
            // 
            this.applyButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.applyButton, "bxc");
            this.applyButton.Name = "bxc";
            this.applyButton.Click += new System.EventHandler(this.OnApplyClick);
            // 
            // refreshButton
            // 
            this.refreshButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.refreshButton, "bxd");
            this.refreshButton.Name = "bxd";
            this.refreshButton.Click += new System.EventHandler(this.OnRefreshClick);
            // 
            // historyPanel
            // 
            resources.ApplyResources(this.historyPanel, "bxf");
            this.historyPanel.Name = "bxf";
            // 
            // CDCCommandControlView
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            resources.ApplyResources(this, "$this");
            this.Controls.Add(this.mainSplitContainer);
            this.Name = "CDCCommandControlView";
            this.mainSplitContainer.Panel1.ResumeLayout(false);
            this.mainSplitContainer.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.mainSplitContainer)).EndInit();
            this.mainSplitContainer.ResumeLayout(false);
            this.flagsPanel.ResumeLayout(false);
            this.gridSplitContainer.Panel1.ResumeLayout(false);
            this.gridSplitContainer.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.gridSplitContainer)).EndInit();
            this.gridSplitContainer.ResumeLayout(false);
            this.toolStripPanel.ResumeLayout(false);
            this.toolStripPanel.PerformLayout();
            this.filterToolStrip.ResumeLayout(false);
            this.filterToolStrip.PerformLayout();
            this.ResumeLayout(false);

        }
        #endregion

        /// <summary>
        /// Re-applies the picker state whenever the UTC box changes. Checking it resets both
        /// pickers to the current time.
        /// </summary>
        private void OnUtcCheckedChanged(object sender, System.EventArgs e)
        {
            this.UpdateTimeControls();
        }
    }
}
