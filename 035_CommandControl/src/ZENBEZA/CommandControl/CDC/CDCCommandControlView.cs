/*
 * Hosts a plugin view that shows a panel's devices in a status grid, lets the user filter which
 * device records are listed, and raises device-operation events for commands picked from
 * per-device context menus. IPluginControl.Show reads the panel from the database, loads every
 * device's records, then builds the grids, menus, filters and toggle items. Selection and filter
 * changes run through ApplyQueryType into the three-argument UpdateCommandControl, which refills
 * the grid, collects the shown record indexes in _checkedElementsIndex and announces them through
 * operationSource.Action, partly on thread-pool threads. _currentDevice, _checkedElementsIndex and
 * _allColumnsOrder are shared by all handlers, and several of them swap _checkedElementsIndex out
 * and back around a queued request. operationSource must be assigned before Show runs, because
 * each event path reads its Action without a null check on operationSource.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using UdPluginApi.Data;
using UdPluginApi.Framework;
using UdPluginApi.Utilities;
using ZalvaRel.Configuration;
using ZENBEZA.Config;
using ZENBEZA.Utilities;
using System.Threading;
using ZalvaRel.Extensions;
using System.Data;
using System.ComponentModel;
using System.Globalization;
using UdPluginApi.Events;

namespace ZENBEZA.CommandControl.CDC
{
    /// <summary>
    /// Exposes the view to the host through IPluginControl.Show, and receives panel flag updates
    /// through UpdateDeviceFlags.
    /// </summary>
    public class CDCCommandControlView : System.Windows.Forms.UserControl, IPluginControl
    {
        /// <summary>
        /// Operation code that CommandListClick puts in every execute-command event.
        /// </summary>
        private const int OperationExecuteCommand = 3;
        /// <summary>
        /// Operation code for the events that report a device id and its list of shown record
        /// indexes.
        /// </summary>
        private const int OperationInitializeCommandControl = 7;
        /// <summary>
        /// Command id that makes GetParametersFromMenu append the slider value for Doors and CCU3
        /// commands.
        /// </summary>
        private const int TimedCommandId = 2;
        /// <summary>
        /// For menus tagged DOR, this command and LatchCommandId are only enabled for a single
        /// selected row when the user also holds MechanicalControlPermission.
        /// </summary>
        private const int ReleaseCommandId = 6;
        private const int LatchCommandId = 8;
        /// <summary>
        /// Permission checked through _isAuthorized when the DOR menu opens.
        /// </summary>
        private const UdPermissionType MechanicalControlPermission = (UdPermissionType)2004;

        /// <summary>
        /// Sent as the device field of the initialization events; the real device id travels in the
        /// event's object payload.
        /// </summary>
        public static ZENBEZADevices NoneDevice = (ZENBEZADevices)(-1);

        private readonly IUdFailureLog _failureLog;
        private readonly IUdDbConnectionFactory _dbConnectionFactory;
        /// <summary>
        /// Its Action delegate is read each time an event is raised, so whatever handler is
        /// attached at that moment receives it.
        /// </summary>
        internal FormActionRequest operationSource;
        /// <summary>
        /// Built in Show from the panel's command-control definition; supplies the device list and
        /// the heading names used to resolve column flags.
        /// </summary>
        private StatusConfigReader _commandList;
        private bool _isPanelWithEncryptedInfo;
        private XmlLocationParser _locationDevice;
        private Types _types;
        /// <summary>
        /// Column orders keyed by ZENBEZADevices.ToString(), so each device and the voucher grid
        /// keep their own order; InitControl replaces it with the saved file's content when that
        /// file deserializes.
        /// </summary>
        private Dictionary<string, List<ColumnOrder>> _allColumnsOrder;
        private IStatusControl _deviceStatus;
        private IStatusControl _voucherStatus;
        /// <summary>
        /// Replaced with cloned devices by SelectDevices, so any code holding an older reference
        /// keeps the older records.
        /// </summary>
        private List<StatusDeviceData> _panelDeviceList;
        private FilterPanel _toolstripComboHeadingDevices;
        /// <summary>
        /// Id of the first device that got a context menu in InitControl; -1 until one is found.
        /// </summary>
        private int _firstPanel = -1;
        /// <summary>
        /// One context menu per device that has commands, rebuilt on each InitControl; indexing it
        /// with a device that has no menu throws KeyNotFoundException.
        /// </summary>
        private Dictionary<ZENBEZADevices, ContextMenuStrip> _idName = new Dictionary<ZENBEZADevices, ContextMenuStrip>();
        /// <summary>
        /// Slider bounded 1 to 255, so its value fits the byte cast done for the timed command.
        /// </summary>
        private readonly TimeSliderMenu _kPQuantity = new TimeSliderMenu(LocalizedStrings.GetResourceText065(), 1, 255);
        /// <summary>
        /// Filter entries: index 0 is Enabled, 1 is MatchingRange, 2 is All, set in InitControl.
        /// </summary>
        private LabeledValue[] _filters = new LabeledValue[3];
        /// <summary>
        /// Current filter; read by LoadDeviceUsingRage and the refresh paths.
        /// </summary>
        private DeviceInfo _queryType;
        private ZENBEZADevices _currentDevice;
        /// <summary>
        /// Becomes true only at the end of a successful InitControl; the selection handlers return
        /// early while it is false.
        /// </summary>
        private bool _enabledControl;
        private DateTimePicker _edtFrom;
        private DateTimePicker _edtTo;
        private ColumnState _columnState;
        private Predicate<UdPermissionType> _isAuthorized;
        private CheckBox _filterCheckBox;
        private Func<IUdContext> _getContext;
        private int _panelId;
        private int _devId;
        private int _devOnPanelIndex;
        /// <summary>
        /// Indexes of the records currently shown in the device grid; several methods save it, put
        /// temporary values in, queue a request and restore it.
        /// </summary>
        private List<int> _checkedElementsIndex = new List<int>();
        private DeviceLocationTable _entities;
        private IUserEditView _contextSettings;

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.SplitContainer splMain;
        private System.Windows.Forms.Panel panelDevices;
        private System.Windows.Forms.FlowLayoutPanel panelDevicesList;
        private System.Windows.Forms.Panel _panelContainer;
        private System.Windows.Forms.Panel _panelCommangList;
        private System.Windows.Forms.ToolStrip _toolbarContainer;
        private System.Windows.Forms.ToolStripLabel ToolStripFilterControl;
        private System.Windows.Forms.ToolStripComboBox QueryTypeData;
        private System.Windows.Forms.ToolStripComboBox _deviceStatusFilter;
        private System.Windows.Forms.ToolStripLabel _filterTextBoxLabel;
        private System.Windows.Forms.ToolStripTextBox _filterTextBoxRange;
        private System.Windows.Forms.ToolStripLabel _filterNoElement;
        private System.Windows.Forms.ToolStripTextBox _filterTextBoxRangeEnd;
        private System.Windows.Forms.ToolStripButton ReloadPanelDevices;
        private System.Windows.Forms.ToolStripButton RefreshPanelDevices;
        private System.Windows.Forms.SplitContainer _splitContainerVouchers;
        private System.Windows.Forms.Panel _panelVouchers;

        #region Constructors

        /// <summary>
        /// Stores the collaborators and the device ids used by the database queries;
        /// _allColumnsOrder must exist before Show, because InitControl clears it.
        /// </summary>
        public CDCCommandControlView(IUdFailureLog failureLog, IUdDbConnectionFactory dbConnectionFactory, Predicate<UdPluginApi.Data.UdPermissionType> isAuthorized, Func<IUdContext> getContext, int dgpId, int dgpOnPanelIndex)
        {
            _failureLog = failureLog;
            _dbConnectionFactory = dbConnectionFactory;
            InitializeComponent();
            _isAuthorized = isAuthorized;
            _getContext = getContext;
            _devId = dgpId;
            _devOnPanelIndex = dgpOnPanelIndex;
            InitControls();
            _allColumnsOrder = new Dictionary<string, List<ColumnOrder>>();
        }

        #endregion // Constructors

        /// <summary>
        /// Plain accessor pair for the settings view; nothing else in this class reads the field.
        /// </summary>
        internal IUserEditView GetContextSettings()
        {
            return _contextSettings;
        }

        internal void SetContextSettings(IUserEditView contextSettings)
        {
            _contextSettings = contextSettings;
        }

        /// <summary>
        /// Loads the panel and its firmware-specific definitions, fills every device's records,
        /// builds the event types, then builds the UI, and returns this control to the host.
        /// </summary>
        Control IPluginControl.Show(Int32 panelId, String extraClassName)
        {
            _panelId = panelId;

            DeviceItemData panel;
            String extraClass = null;

            // One connection serves both the panel lookup and the extra-class query below.
            using (IDbConnection connection = _dbConnectionFactory.CreateConnection())
            using (IDbCommand command = connection.CreateCommand())
            {
                panel = PanelModelData.GetPanelData(command, panelId);

                // Removes any parameters left on the reused command so the scalar query only binds
                // the two below.
                command.Parameters.Clear();
                command.CommandText = ResourceDecoder.GetString(1698624558);
                command.AddParameter(ResourceDecoder.GetString(1698624580), DbType.Int32).Value = panelId;
                command.AddParameter(ResourceDecoder.GetString(1698624587), DbType.Int32).Value = _devOnPanelIndex;

                // A failed query, a null result that Convert.ToInt32 cannot convert, or a failed
                // lookup leaves extraClass null, and the loader context is then built without an
                // extra class.
                try
                {
                    extraClass = PanelModelData.GetExtraClassForDgp(Convert.ToInt32(command.ExecuteScalar()));
                }
                catch (Exception)
                {

                }
            }

            PanelModel panelModel = (PanelModel)panel.Model;

            String commandControlDefinition = PanelModelData.ValueOf(panelModel).GetCDCControlDefinition(panel.FwVersion);
            // A firmware version with no command-control definition is reported as
            // NotSupportedException and stops Show before any control is built.
            if (commandControlDefinition == null)
            {
                throw new NotSupportedException
                (
                    String.Format
                    (
                        CultureInfo.CurrentCulture,
                        ResourceDecoder.GetString(1698624606),
                        panel.FwVersion
                    )
                );
            }

            PanelModelData panelModelData = PanelModelData.ValueOf(panelModel);
            ILoaderContext context = panelModelData.GetLoaderContext(panel.FwVersion, extraClass);
            // The same loader context feeds both the command list and the entity table, so both
            // read the same firmware's definitions.
            _commandList = new StatusConfigReader(context, commandControlDefinition);

            string entityDefinitions = panelModelData.GetEntitiesDefinition(panel.FwVersion);
            _entities = new DeviceLocationTable(entityDefinitions, context, ResourceDecoder.GetString(1698624750));

            _isPanelWithEncryptedInfo = context.IsClassDefined(ResourceDecoder.GetString(1698624716));

            _locationDevice = panelModelData.GetLocationDevice(panel.FwVersion);

            // First pass: fills DeviceList for every device that has a table, before the grids
            // exist.
            InitControl(_commandList.GetDevices(), _entities);

            TypeMaker typeMaker = panelModelData.GetTypeMaker(_failureLog, panel.FwVersion, extraClass);

            Types panelTypes = new Types();

            // Fixed arguments, not read from the panel.
            panelTypes.AtsTimeZone = new AtsTimeZoneInfo(1, 3, 4, 9, 4);

            panelTypes.EventTypeEnum = typeMaker.GetDefType(ResourceDecoder.GetString(1698624727));
            panelTypes.EventSourceEnum = typeMaker.GetDefType(ResourceDecoder.GetString(1698625319));
            panelTypes.EventCategoryEnum = typeMaker.GetDefType(ResourceDecoder.GetString(1698625328));
            panelTypes.EventDetailEnum = typeMaker.GetDefType(ResourceDecoder.GetString(1698625291));
            panelTypes.EventDetailTypes = new EventDetailsEnumTypes(typeMaker);

            // Second pass builds grids, menus and filters; its bool result is ignored because
            // failures are already logged and shown inside it.
            InitControl(_commandList.GetDevices(), panelTypes, _commandList.GetNames());

            return this;
        }

        /// <summary>
        /// Has no body, so calling it changes nothing.
        /// </summary>
        internal void ClearRefreshHook()
        {
        }

        #region Manage Devices

        /// <summary>
        /// Handler for the device combo; it expects every item to be an IdLabel, and the device is
        /// stored before UpdateSelectedDevice runs.
        /// </summary>
        private void cboDevices_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            IdLabel item = (sender as ToolStripComboBox).SelectedItem as IdLabel;
            _currentDevice = (ZENBEZADevices)item.GetId();
            UpdateSelectedDevice();
        }

        /// <summary>
        /// Switches the view to _currentDevice: caches column orders, refreshes the location list,
        /// shows or hides the voucher pane, applies the filter and restores the saved column order.
        /// </summary>
        private void UpdateSelectedDevice()
        {
            try
            {
                // Ignores changes that arrive while InitControl has not yet finished.
                if (!_enabledControl)
                {
                    return;
                }

                // Stores the grid's present column order under _currentDevice's name, which the
                // caller has already set to the newly chosen device.
                CacheColumnsOrder(ref _deviceStatus);
                // The voucher grid's order goes under the Vouchers key so it does not mix with the
                // device grid's order.
                if (_voucherStatus != null && _voucherStatus.GetColumnsOrder().Count > 0)
                {
                    _allColumnsOrder[ZENBEZADevices.Vouchers.ToString()] = _voucherStatus.GetColumnsOrder();
                }

                // Refreshes the location checklist from the first device entry with a matching id.
                foreach (StatusDeviceData deviceData in _panelDeviceList)
                {
                    if (deviceData.Id == (Int32)_currentDevice)
                    {
                        UpdateComboBoxDeviceItems(deviceData);
                        break;
                    }
                }

                // Only CCU3 shows the voucher pane; every other device collapses it.
                if (_currentDevice == ZENBEZADevices.CCU3)
                {
                    _splitContainerVouchers.Panel2Collapsed = false;

                    if (_voucherStatus == null)
                    {
                        CreateCommandMenu(null, out _voucherStatus, _panelVouchers);
                    }

                    // Needs a Vouchers menu in _idName, which InitControl creates only when the
                    // panel lists a Vouchers device.
                    _voucherStatus.SetContextMenu(_idName[ZENBEZADevices.Vouchers]);

                    if (_allColumnsOrder.ContainsKey(ZENBEZADevices.Vouchers.ToString()))
                    {
                        if (_allColumnsOrder[ZENBEZADevices.Vouchers.ToString()].Count > 0)
                        {
                            _voucherStatus.SetColumnsOrderList(_allColumnsOrder[ZENBEZADevices.Vouchers.ToString()]);
                        }
                    }
                }
                else
                {
                    _splitContainerVouchers.Panel2Collapsed = true;
                }

                // DORDevices forces NotMatchingCheckBox, which disables the location control;
                // other devices use the filter currently selected.
                if (_currentDevice == ZENBEZADevices.DORDevices)
                {
                    ApplyQueryType(DeviceInfo.NotMatchingCheckBox);
                }
                else
                {
                    ApplyQueryType(_toolstripComboHeadingDevices.GetSelectedLocation());
                }

                // Attaches the current device's menu; a device without a menu makes this lookup
                // throw and ends in the catch below.
                _deviceStatus.SetContextMenu(_idName[_currentDevice]);

                if (_deviceStatus == null)
                {
                    CreateCommandMenu(null, out _deviceStatus, _panelCommangList);
                }

                // An empty cached order is skipped so the grid keeps its present column order.
                if (_allColumnsOrder.ContainsKey(_currentDevice.ToString()))
                {
                    if (_allColumnsOrder[_currentDevice.ToString()].Count > 0)
                    {
                        _deviceStatus.SetColumnsOrderList(_allColumnsOrder[_currentDevice.ToString()]);
                    }
                }

                // Queues the initialization event with a copy of the shown indexes.
                UpdateCommandControl(_currentDevice);
            }
            catch (Exception ex)
            {
                // Errors are written to the failure log when logging is on and shown to the user;
                // they are not rethrown.
                if (_failureLog.LogOn)
                {
                    _failureLog.Write(String.Format(ResourceDecoder.GetString(1698625376), ex));
                }
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// Saves a grid's column order under _currentDevice's name; an empty order never overwrites
        /// one already cached, and a null grid does nothing.
        /// </summary>
        private void CacheColumnsOrder(ref IStatusControl statusControl)
        {

            if (statusControl == null)
            {
                return;
            }

            // Add and the indexer give the same result here; the split only exists because Add
            // throws on a key that already exists.
            if (!_allColumnsOrder.ContainsKey(_currentDevice.ToString()))
            {
                if (statusControl.GetColumnsOrder().Count > 0)
                {
                    _allColumnsOrder.Add(_currentDevice.ToString(), statusControl.GetColumnsOrder());
                }
            }
            else
            {
                if (statusControl.GetColumnsOrder().Count > 0)
                {
                    _allColumnsOrder[_currentDevice.ToString()] = statusControl.GetColumnsOrder();
                }
            }
        }

        /// <summary>
        /// Handles the changes to the selected query type.
        /// </summary>
        private void ApplyQueryType(DeviceInfo queryType)
        {
            StatusDeviceData deviceLocation = null;
            _queryType = queryType;

            // Re-enabled on every call so only NotMatchingCheckBox leaves the location control
            // disabled.
            _toolstripComboHeadingDevices.SetLocationEnabled(true);

            if (_queryType == DeviceInfo.NotMatchingCheckBox)
            {
                _toolstripComboHeadingDevices.SetLocationEnabled(false);
            }
            else if ((DeviceInfo.All == _queryType) || (DeviceInfo.Enabled == _queryType))
            {
                _toolstripComboHeadingDevices.SetOptionsEnabled(false);
            }
            else if (DeviceInfo.MatchingRange == _queryType)
            {
                // For MatchingRange, every location is checked and the range is reset to the
                // device's full Min..Max, e.g. a device with Min 1 and Max 64 gives offset 1 and
                // limit 64.
                _toolstripComboHeadingDevices.SetOptionsEnabled(true);
                _toolstripComboHeadingDevices.GetCheckList().ChangeSelectedList(CheckState.Checked);

                // If no entry matches _currentDevice, the offset and limit already held by the
                // filter panel are used, and .Value below throws if either is still null.
                for (Int32 i = 0; i < _panelDeviceList.Count; i++)
                {
                    if (_panelDeviceList[i].Id == (int)_currentDevice)
                    {
                        _toolstripComboHeadingDevices.SetOffsetValue(_panelDeviceList[i].Min);
                        _toolstripComboHeadingDevices.SetLimitValue(_panelDeviceList[i].Max);
                        break;
                    }
                }

                deviceLocation = UpdateDeviceLocation(_toolstripComboHeadingDevices.GetOffsetValue().Value, _toolstripComboHeadingDevices.GetLimitValue().Value, _toolstripComboHeadingDevices.GetSelectedLocations());
            }

            // Other filters pass a null selection; NotMatchingCheckBox matches none of the row
            // branches in the three-argument UpdateCommandControl, so no rows are added for it.
            UpdateCommandControl(_currentDevice, _queryType, deviceLocation);
        }

        /// <summary>
        /// Builds a row label from the record index, the names of every location that contains it
        /// and the record name; with no match it falls back to record.ToString().
        /// </summary>
        private String GetDeviceRecordName(RecordData record, List<LocationData> locationList)
        {
            List<string> names = new List<string>();

            if (locationList != null)
            {
                foreach (LocationData location in locationList)
                {
                    // && binds tighter than ||, so the index matches when it lies in either
                    // inclusive interval, e.g. index 15 matches Min 1, Max 10, Min2 15, Max2 16.
                    if (record.Index >= location.Min &&
                        record.Index <= location.Max ||
                        record.Index >= location.Min2 &&
                        record.Index <= location.Max2)
                    {
                        names.Add(location.Name);
                    }
                }
            }

            if (names.Count > 0)
            {
                return String.Format(ResourceDecoder.GetString(1698624315), record.Index, String.Join(ResourceDecoder.GetString(1698624278), names.ToArray()), record.Name);
            }

            return record.ToString();
        }

        /// <summary>
        /// Update the command control using the device and the 
        /// selected elements.
        /// </summary>
        /// <param name="device">Device type</param>
        /// <param name="elementsIndex">Element indexes</param>
        private void UpdateCommandControl(ZENBEZADevices device, IEnumerable<Int32> elementsIndex)
        {
            // Taking the delegate into a local means the null check and the call use the same
            // handler.
            EventHandler<EventUdDevicePerformOperationParameters> handler = operationSource.Action;

            if (handler != null)
            {
                System.Text.StringBuilder strBld = new System.Text.StringBuilder();
                foreach (Int32 elementIndex in elementsIndex)
                {
                    strBld.Append(elementIndex).Append(';');
                }
                // Addressed to the panel with NoneDevice; the device id and index string travel in
                // the payload.
                EventUdDevicePerformOperationParameters e = new EventUdDevicePerformOperationParameters(_panelId, (int)NoneDevice, OperationInitializeCommandControl, new int[0], 0, new Object[] { (int)device, strBld.ToString() });
                handler(this, e);
            }
        }

        /// <summary>
        /// Queues the initialization event on a thread-pool thread, so the handler runs off the UI
        /// thread.
        /// </summary>
        private void UpdateCommandControl(ZENBEZADevices device)
        {
            EventHandler<EventUdDevicePerformOperationParameters> handler = operationSource.Action;

            if (handler != null)
            {
                List<int> elementsIndex;
                // For AZ the payload carries only the DOR enum value, not the shown record
                // indexes.
                if (device == ZENBEZADevices.AZ)
                {
                    elementsIndex = new List<int>();
                    elementsIndex.Add((int)ZENBEZADevices.DOR);
                }
                else
                {
                    // This passes a copy of the shared list to the queued work.
                    elementsIndex = new List<int>(_checkedElementsIndex);
                }

                // Callers put _checkedElementsIndex back right after this returns, so the copy
                // above must be taken before queuing or the worker would see the restored list.
                ThreadPool.QueueUserWorkItem((object key) =>
                {
                    UpdateCommandControl(device, elementsIndex);
                });
            }
        }

        /// <summary>
        /// Update the command control using the device status service. The information
        /// that will be used to update the command control will be depending of the
        /// device version
        /// </summary>
        public void RequestServiceToGetVersion()
        {
            var device = ZENBEZADevices.Exit;
            EventHandler<EventUdDevicePerformOperationParameters> handler = operationSource.Action;

            if (handler != null)
            {
                ThreadPool.QueueUserWorkItem((object key) =>
                {
                    // The query text is built by formatting _devId into
                    // CDCConstants.QueryGetMADCustomerCode.
                    String madCustomerCode = String.Format(CDCConstants.QueryGetMADCustomerCode, _devId);

                    Int32 customerCode;

                    using (IDbConnection connection = _dbConnectionFactory.CreateConnection())
                    using (IDbCommand command = connection.CreateCommand())
                    {
                        customerCode = Convert.ToInt32(DBMgr.GetSingleValue(command, madCustomerCode));
                    }

                    // Addressed with _devId rather than _panelId; payload is the Exit id and a
                    // parity flag, e.g. code 10 gives true and 7 gives false.
                    EventUdDevicePerformOperationParameters e = new EventUdDevicePerformOperationParameters(_devId, (int)device, (int)DeviceOperationType.RequestService, new int[0], 0, new Object[] { (int)device, (customerCode % 2) == 0 });
                    handler(this, e);
                });
            }
        }

        /// <summary>
        /// Update the device menu using a device type.
        /// </summary>
        /// <param name="device">Device information</param>
        private void UpdateDeviceInformation(StatusDeviceData device, String heading)
        {
            Label label = new Label();
            label.Text = heading;
            label.AutoSize = true;
            panelDevicesList.Controls.Add(label);

            foreach (StatusData deviceStatus in device.DeviceStatusList)
            {
                ToggleItem option = new ToggleItem();
                option.Text = deviceStatus.Name;
                // DisablePanelHandler matches panel flags against this Tag's string form.
                option.Tag = deviceStatus.Id;
                panelDevicesList.Controls.Add(option);
            }
        }

        /// <summary>
        /// Update the combo box list items 
        /// </summary>
        /// <param name="device">Device information</param>
        private void UpdateComboBoxDeviceItems(StatusDeviceData device)
        {
            List<LocationItemData> deviceItems = new List<LocationItemData>();

            if (device.LocationList != null)
            {
                foreach (LocationData location in device.LocationList)
                {
                    // Locations are added with a parent value of 0.
                    deviceItems.Add(new LocationItemData(location.Id, 0, location.Name));
                }

                _toolstripComboHeadingDevices.SetDeviceButtonVisible(true);
            }
            else
            {
                _toolstripComboHeadingDevices.SetDeviceButtonVisible(false);
            }

            _toolstripComboHeadingDevices.GetCheckList().UpdateList(deviceItems);
        }

        /// <summary>
        /// Load the records of every device that has a table.
        /// </summary>
        private void InitControl(List<StatusDeviceData> panelDevices, DeviceLocationTable entities)
        {
            foreach (StatusDeviceData device in panelDevices)
            {
                if (device.TableName != null)
                {
                    GettingDeviceData(device, entities);
                }
            }
        }

        /// <summary>
        /// Getting the device data using the panels and DB.
        /// </summary>
        /// <param name="device">Device information</param>
        private void GettingDeviceData(StatusDeviceData device, DeviceLocationTable entities)
        {
            // A new list each call keeps repeated loads from appending duplicate records.
            device.DeviceList = new List<RecordData>();

            ZENBEZADevices statusDevice = (ZENBEZADevices)device.Id;

            // Doors and CCU3 read their records through GetDeviceExtentedData with kinds 0 and 1;
            // Vouchers are skipped here and loaded per selected CCU3 row by the other overload.
            if (statusDevice == ZENBEZADevices.Doors)
            {
                device.DeviceList.AddRange(GetDeviceExtentedData(_devId, 0));
                return;
            }

            if (statusDevice == ZENBEZADevices.CCU3)
            {
                device.DeviceList.AddRange(GetDeviceExtentedData(_devId, 1));
                return;
            }

            if (statusDevice == ZENBEZADevices.Vouchers)
            {
                return;
            }

            // The field names, table name and _devId are formatted into the query text.
            String query = String.Format(ResourceDecoder.GetString(1698624357), device.IndexField, device.NameField, device.TableName, _devId);

            Int32 value = 0;
            String entityName;
            // The entity count sets the record range, e.g. a count of 32 gives records 1 to 32.
            entities.GetEntityCount(statusDevice, out entityName, out value);

            device.Min = 1;
            device.Max = value;

            List<object[]> devices = null;

            using (IDbConnection connection = _dbConnectionFactory.CreateConnection())
            using (IDbCommand command = connection.CreateCommand())
            {
                devices = DBMgr.GetArray(command, query);
            }

            // A count of 0 gives Max 0, so the loop in GenerateDeviceData runs no times and the
            // list stays empty.
            GenerateDeviceData(device, 1, value, devices);
        }

        /// <summary>
        /// Get the records of the device from the database.
        /// </summary>
        /// <param name="dgpId">Device identification number</param>
        /// <param name="recordKind">Kind of records to read</param>
        /// <returns>List of information records</returns>
        private IEnumerable<RecordData> GetDeviceExtentedData(Int32 dgpId, Int32 recordKind)
        {
            using (IDbConnection connection = _dbConnectionFactory.CreateConnection())
            using (IDbCommand command = connection.CreateCommand())
            {

                command.CommandText = ResourceDecoder.GetString(1698626166);

                command.AddParameter(ResourceDecoder.GetString(1698624951), DbType.Int32).Value = dgpId;
                command.AddParameter(ResourceDecoder.GetString(1698624901), DbType.Int32).Value = recordKind;

                using (IDataReader reader = command.ExecuteReader())
                {
                    int indexOrdinal = reader.GetOrdinal(ResourceDecoder.GetString(1698624917));
                    int idOrdinal = reader.GetOrdinal(ResourceDecoder.GetString(1698624999));
                    int parentIdOrdinal = reader.GetOrdinal(ResourceDecoder.GetString(1698625014));
                    int parentNameOrdinal = reader.GetOrdinal(ResourceDecoder.GetString(1698624960));

                    while (reader.Read())
                    {
                        int index = reader.GetInt32(indexOrdinal);
                        // A null id becomes an empty string, so the Trim call below never sees
                        // null.
                        string id = reader.IsDBNull(idOrdinal) ? string.Empty : reader.GetString(idOrdinal);

                        // A row counts as a child when its parent id is not null; only child rows
                        // are enabled.
                        bool isChildRow = !reader.IsDBNull(parentIdOrdinal);
                        int parentId = isChildRow ? reader.GetInt32(parentIdOrdinal) : 0;
                        // Parent name is read only for child rows and stays null when the column
                        // is null.
                        string parentName = isChildRow ? reader.IsDBNull(parentNameOrdinal) ? null : reader.GetString(parentNameOrdinal) : null;

                        string name = id;

                        // The composite name is used only when the parent name differs from the id
                        // after trimming, ignoring case, e.g. id "Front" with parent "front "
                        // keeps the name "Front".
                        if (isChildRow && !string.IsNullOrWhiteSpace(parentName) && !string.Equals(id.Trim(), parentName.Trim(), StringComparison.OrdinalIgnoreCase))
                        {
                            name = String.Format(ResourceDecoder.GetString(1698624979), id, parentId, parentName);
                        }

                        RecordData record = new RecordData();
                        record.Index = index;
                        record.Name = name;
                        record.Enable = isChildRow;
                        record.Show = true;

                        yield return record;
                    }
                }
            }
        }

        /// <summary>
        /// Getting the records using the DB and the device information
        /// </summary>
        /// <param name="device">Device information</param>
        private void GettingDeviceData(StatusDeviceData device, DeviceLocationTable entities, Int32 deviceId)
        {
            device.DeviceList = new List<RecordData>();

            String strSQL = String.Format(ResourceDecoder.GetString(1698624343), _devId, _panelId, deviceId);

            List<object[]> devices = null;

            using (IDbConnection connection = _dbConnectionFactory.CreateConnection())
            using (IDbCommand command = connection.CreateCommand())
            {
                devices = DBMgr.GetArray(command, strSQL);
            }

            // Each returned row becomes one enabled record.
            GenerateVouchersData(device, devices);
        }

        /// <summary>
        /// Generate the device records using the 
        /// given min and max interval.
        /// </summary>
        /// <param name="device">Device information</param>
        /// <param name="min">minimum value</param>
        /// <param name="max">maximum value</param>
        /// <param name="index">Devices data</param>
        private static void GenerateDeviceData(StatusDeviceData device, Int32 min, Int32 max, IList<object[]> index)
        {
            for (int recordIndex = min; recordIndex <= max; recordIndex++)
            {
                RecordData devRecord = new RecordData();
                devRecord.Index = recordIndex;
                devRecord.Name = String.Empty;
                devRecord.Enable = false;
                devRecord.Show = true;
                foreach (object[] item in index)
                {
                    // The first column must hold a boxed int, or the cast throws
                    // InvalidCastException; rows whose index lies outside min..max are ignored.
                    if (recordIndex == (int)item[0])
                    {
                        devRecord.Name = item[1].ToString();
                        devRecord.Enable = true;
                        break;
                    }
                }
                device.DeviceList.Add(devRecord);
            }
        }

        /// <summary>
        /// Generate the device records from the database rows.
        /// </summary>
        /// <param name="device">Device information</param>
        /// <param name="index">Devices data</param>
        private static void GenerateVouchersData(StatusDeviceData device, IList<object[]> index)
        {
            foreach (object[] item in index)
            {
                RecordData devRecord = new RecordData();
                devRecord.Index = (int)item[0];
                devRecord.Name = (string)item[1];
                devRecord.Enable = true;
                devRecord.Show = true;
                device.DeviceList.Add(devRecord);
            }
        }

        #endregion // Manage devices

        #region events

        /// <summary>
        /// Apply the range of the filter to the device records.
        /// </summary>
        private void ApplyRange_Click(object sender, EventArgs e)
        {
            StatusDeviceData deviceRange = LoadDeviceUsingRage();
            UpdateCommandControl(_currentDevice, _queryType, deviceRange);
        }

        /// <summary>
        /// Refresh the device record menu
        /// </summary>
        private void SelectedDeviceMenu_Refresh(object sender, EventArgs e)
        {
            SelectedDeviceMenu_Refresh();
        }

        /// <summary>
        /// Refresh the device records
        /// </summary>
        private void SelectedDeviceMenu_Refresh()
        {
            try
            {
                UpdateCommandControl(_currentDevice, _queryType, null);

                // The saved indexes are put back after the request is queued, so the grid's list
                // of shown records survives the refresh.
                List<Int32> disableIndex = new List<int>(_checkedElementsIndex);
                _checkedElementsIndex.Clear();
                _checkedElementsIndex.Add(_devId);
                DisableControls(panelDevicesList.Controls);
                UpdateCommandControl(ZENBEZADevices.AZ);
                _checkedElementsIndex.Clear();
                _checkedElementsIndex.AddRange(disableIndex);
            }
            catch (Exception ex)
            {
                // On failure the view is rebuilt through UpdateSelectedDevice and the toggles are
                // marked again.
                if (_failureLog.LogOn)
                {
                    _failureLog.Write(String.Format(ResourceDecoder.GetString(1698624119), ex));
                }
                MessageBox.Show(ex.Message);
                UpdateSelectedDevice();
                DisableControls(panelDevicesList.Controls);
            }
        }

        /// <summary>
        /// Reset all device items in the given collection
        /// </summary>
        /// <param name="controls"></param>
        private void DisableControls(Control.ControlCollection controls)
        {
            foreach (Object control in controls)
            {
                ToggleItem dev = control as ToggleItem;
                if (dev != null)
                {
                    dev.MarkWarning();
                }
            }
        }

        #endregion // events

        #region Control Functions

        /// <summary>
        /// Handling the selection of device changes. When the CCU3 is selected
        /// the vouchers of the selected row are loaded.
        /// </summary>
        private void OnDeviceSelectionChangedHandler(object sender, EventArgs e)
        {
            if (_currentDevice == ZENBEZADevices.CCU3)
            {
                ((DataGridView)_voucherStatus).Rows.Clear();

                // No selected rows leave the voucher grid emptied by the line above.
                if (_deviceStatus.GetSelectedRows() != null && _deviceStatus.GetSelectedRows().Length > 0)
                {
                    InitControl(_commandList.GetDevices(), _entities);

                    StatusDeviceData voucherData = GetDeviceData(ZENBEZADevices.Vouchers);
                    GettingDeviceData(voucherData, _entities, _deviceStatus.GetSelectedRows()[0]);

                    _voucherStatus.CleanUp();

                    List<Int32> deviceIndex = new List<int>(_checkedElementsIndex);
                    _checkedElementsIndex.Clear();

                    foreach (RecordData record in voucherData.DeviceList)
                    {
                        // Show is set before the check, so every voucher index goes into the
                        // temporary list.
                        record.Show = true;

                        _voucherStatus.AddImageRow(GetDeviceRecordName(record, voucherData.LocationList), record.Index);

                        if (record.Show)
                        {
                            _checkedElementsIndex.Add(record.Index);
                        }
                    }

                    // Queues with a copy taken here, so restoring the device indexes on the next
                    // lines does not change the request.
                    UpdateCommandControl(ZENBEZADevices.Vouchers);
                    _checkedElementsIndex.Clear();
                    _checkedElementsIndex.AddRange(deviceIndex);
                }
            }
        }

        /// <summary>
        /// Intialize all the controls and elemensts.
        /// </summary>
        private void InitControls()
        {

            _filterCheckBox = new System.Windows.Forms.CheckBox();
            _filterCheckBox.Text = LocalizedStrings.GetResourceText126();
            _filterCheckBox.Checked = true;
            _filterCheckBox.CheckedChanged += new EventHandler(OnFilterChange);

            _filterCheckBox.BackColor = System.Drawing.Color.Transparent;

            _edtFrom = new System.Windows.Forms.DateTimePicker();
            _edtFrom.Format = DateTimePickerFormat.Short;
            _edtFrom.ShowUpDown = true;
            _edtTo = new System.Windows.Forms.DateTimePicker();
            _edtTo.Format = DateTimePickerFormat.Time;
            _edtTo.ShowUpDown = true;
            SetControlRadioButtons();
        }

        /// <summary>
        /// Set the filter control using the status of the check box,
        /// if it is checked the date pickers are disabled and set to now.
        /// </summary>
        private void SetControlRadioButtons()
        {
            bool disable = _filterCheckBox.Checked;

            _edtTo.Enabled = !disable;
            _edtFrom.Enabled = !disable;

            if (disable)
            {
                SetFilterDateTime();
            }
        }

        /// <summary>
        /// Set the date pickers to the current time.
        /// </summary>
        private void SetFilterDateTime()
        {
            // One DateTime.Now value is used so both pickers hold the same instant.
            DateTime now = DateTime.Now;
            _edtFrom.Value = now;
            _edtTo.Value = now;
        }

        /// <summary>
        /// Generate and update the information using the
        /// given required information
        /// </summary>
        /// <param name="panelDevices">Status devices information</param>
        /// <param name="types">Types for events</param>
        /// <param name="heading">Names read from the configuration</param>
        private bool InitControl(List<StatusDeviceData> panelDevices, Types types, ICollection<string> heading)
        {
            try
            {
                _columnState = ControlFlagResolver.ResolveFlags(heading);
                _types = types;

                // Cleared before the saved orders are read, so orders from a previous build do not
                // remain when the file cannot be read.
                _allColumnsOrder.Clear();
                _panelDeviceList = panelDevices;

                // Grids are created only once, so the selection handler is subscribed once even
                // when this runs again.
                if (_deviceStatus == null)
                {
                    CreateCommandMenu(null, out _deviceStatus, _panelCommangList);
                    ((ContextStatusControl)_deviceStatus).SelectionChanged += new EventHandler(OnDeviceSelectionChangedHandler);
                }

                if (_voucherStatus == null)
                {
                    CreateCommandMenu(null, out _voucherStatus, _panelVouchers);
                }

                // The same three status images are set on both grids.
                Image imgEnableIndication = ImageLoader.LoadBitmap(typeof(CommandControlView), "Resources.IcoEnable.ico");
                Image imgNotLoadedIndication = ImageLoader.LoadBitmap(typeof(CommandControlView), "Resources.IcoNotLoaded.ico");
                Image imgDisableIndication = ImageLoader.LoadBitmap(typeof(CommandControlView), "Resources.IcoDisable.ico");
                _deviceStatus.SetStatusImages(imgEnableIndication, imgNotLoadedIndication, imgDisableIndication);
                _voucherStatus.SetStatusImages(imgEnableIndication, imgNotLoadedIndication, imgDisableIndication);

                if (_toolstripComboHeadingDevices == null)
                {
                    _toolstripComboHeadingDevices = new FilterPanel(_toolbarContainer);
                }

                // Devices that appear in the device filter; Vouchers gets a menu but is left out,
                // as it has its own grid.
                var panelTypes = new List<IdLabel>();

                _firstPanel = -1;

                DeviceSelectionDialog.LoadSavedStatus(panelDevices);

                // The user's Personal folder is the base path of the saved column-order file.
                String appData = Environment.GetFolderPath(Environment.SpecialFolder.Personal);

                // Clears toggles and menus so a rebuild does not duplicate them or hit a duplicate
                // key in _idName.
                panelDevicesList.Controls.Clear();
                _idName.Clear();
                for (Int32 it = 0; it < panelDevices.Count; it++)
                {
                    // CUA, BUA and GMU only get toggle items; Exit gets both a menu and toggles
                    // below.
                    if (panelDevices[it].Id == (int)ZENBEZADevices.CUA)
                    {
                        UpdateDeviceInformation(panelDevices[it], CultureResources.GetString(ResourceDecoder.GetString(1698625147)));
                    }
                    else if (panelDevices[it].Id == (int)ZENBEZADevices.BUA)
                    {
                        UpdateDeviceInformation(panelDevices[it], CultureResources.GetString(ResourceDecoder.GetString(1698625109)));
                    }
                    else if (panelDevices[it].Id == (int)ZENBEZADevices.GMU)
                    {
                        UpdateDeviceInformation(panelDevices[it], CultureResources.GetString(ResourceDecoder.GetString(1698625190)));
                    }
                    else if (panelDevices[it].Id == (int)ZENBEZADevices.Doors ||
                        panelDevices[it].Id == (int)ZENBEZADevices.Exit ||
                        panelDevices[it].Id == (int)ZENBEZADevices.Readers ||
                        panelDevices[it].Id == (int)ZENBEZADevices.CCU3 ||
                        panelDevices[it].Id == (int)ZENBEZADevices.Vouchers)
                    {
                        IdLabel value = new IdLabel(panelDevices[it].Id, panelDevices[it].Name);
                        if (panelDevices[it].Id != (int)ZENBEZADevices.Vouchers)
                        {
                            panelTypes.Add(value);
                        }
                        ContextMenuStrip menu = CreateCommandMenu((ZENBEZADevices)panelDevices[it].Id, panelDevices[it].CommandList);
                        _idName.Add((ZENBEZADevices)panelDevices[it].Id, menu);

                        // The first device given a menu becomes the device shown first.
                        if (_firstPanel == -1)
                        {
                            _firstPanel = panelDevices[it].Id;
                        }

                        if (panelDevices[it].Id == (int)ZENBEZADevices.Exit)
                        {
                            UpdateDeviceInformation(panelDevices[it], CultureResources.GetString(ResourceDecoder.GetString(1698625202)));
                        }
                    }
                }

                _toolstripComboHeadingDevices.SetLocationList(panelTypes);

                _filters[2] = new LabeledValue(DeviceInfo.All, CultureResources.GetString(ResourceDecoder.GetString(1698625163)));
                _filters[1] = new LabeledValue(DeviceInfo.MatchingRange, CultureResources.GetString(ResourceDecoder.GetString(1698625254)));
                _filters[0] = new LabeledValue(DeviceInfo.Enabled, CultureResources.GetString(ResourceDecoder.GetString(1698625266)));
                _toolstripComboHeadingDevices.SetLocationItems(_filters);

                // Starts on Enabled, which matches disabling the range options below.
                _queryType = DeviceInfo.Enabled;

                _toolstripComboHeadingDevices.SetOffsetValue(null);
                _toolstripComboHeadingDevices.SetLimitValue(null);

                // The location checklist is filled from the first entry of panelDevices.
                UpdateComboBoxDeviceItems(panelDevices[0]);

                _toolstripComboHeadingDevices.SetOptionsEnabled(false);

                // This sets _currentDevice to _firstPanel; if no device got a menu it is -1, and
                // the _idName lookup below throws and ends in the catch.
                UpdateCommandControl((ZENBEZADevices)_firstPanel, _queryType, null);

                String pathToPriorityOrdedFile = String.Format(ResourceDecoder.GetString(1698625224), appData, ResourceDecoder.GetString(1698625246));
                // The `as` cast gives null for a missing file result or a different type, leaving
                // the cleared cache in place.
                Dictionary<String, List<ColumnOrder>> objetcs = Serializer.DeserializeData(pathToPriorityOrdedFile) as Dictionary<String, List<ColumnOrder>>;

                if (objetcs != null)
                {
                    _allColumnsOrder = objetcs;
                }

                if (_allColumnsOrder.ContainsKey(_currentDevice.ToString()))
                {
                    if (_allColumnsOrder[_currentDevice.ToString()].Count > 0)
                    {
                        _deviceStatus.SetColumnsOrderList(_allColumnsOrder[_currentDevice.ToString()]);
                    }
                }

                _deviceStatus.SetContextMenu(_idName[_currentDevice]);

                // Static assignment, so every LiveEventLogItem reads the types of the panel shown
                // last.
                LiveEventLogItem.Types = types;

                // Temporarily puts _devId in the list while the AZ request is queued, then
                // restores the shown indexes.
                List<Int32> disableIndex = new List<int>(_checkedElementsIndex);

                _checkedElementsIndex.Clear();
                _checkedElementsIndex.Add(_devId);

                DisableControls(panelDevicesList.Controls);
                UpdateCommandControl(ZENBEZADevices.AZ);

                _checkedElementsIndex.Clear();
                _checkedElementsIndex.AddRange(disableIndex);

                // Set last, so the selection handlers only act after a full successful build.
                _enabledControl = true;
                return true;
            }
            catch (Exception ex)
            {
                if (_failureLog.LogOn)
                {
                    _failureLog.Write(String.Format(ResourceDecoder.GetString(1698623799), panelDevices, types, heading, ex));
                }
                MessageBox.Show(ex.Message);
                return false;
            }
        }

        /// <summary>
        /// On any change of the selected filter update the device records.
        /// </summary>
        /// <param name="sender">Object sender</param>
        /// <param name="e">Event paramemters</param>
        private void cboFilters_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (!_enabledControl) return;

            LabeledValue item = (sender as ToolStripComboBox).SelectedItem as LabeledValue;
            ApplyQueryType(item.GetDevice());
        }

        /// <summary>
        /// Handles the on key press of the Devices numeric range.
        /// </summary>
        /// <param name="sender">Object which generate the event</param>
        /// <param name="e">The key press event</param>
        private void OnRangeTextBoxKeyPress(object sender, System.Windows.Forms.KeyPressEventArgs e)
        {
            Char key = e.KeyChar;

            if (!Char.IsDigit(key) && key != 8)
            {
                e.Handled = true;
            }
        }

        /// <summary>
        /// Build the command parameters using the given device and the selected command
        /// </summary>
        /// <param name="device">Device type</param>
        /// <param name="selectedIndex">Command identification</param>
        /// <returns>Values that will be used by the command control</returns>
        private object[] GetParametersFromMenu(ZENBEZADevices device, Int32 selectedIndex)
        {
            List<object> parameters = new List<object>();

            switch (device)
            {
                case ZENBEZADevices.Exit:
                case ZENBEZADevices.Readers:
                    parameters.Add((int)device);
                    parameters.Add(selectedIndex);
                    parameters.Add(_devOnPanelIndex);
                    break;
                case ZENBEZADevices.Doors:
                case ZENBEZADevices.CCU3:
                    {
                        parameters.Add((int)device);
                        parameters.Add(selectedIndex);

                        string query = String.Format(ResourceDecoder.GetString(1698623910), _panelId);
                        bool valid;

                        using (IDbConnection connection = _dbConnectionFactory.CreateConnection())
                        using (IDbCommand command = connection.CreateCommand())
                        {
                            // The first value returned must be a boxed Int32; only 1 counts as
                            // valid.
                            valid = (Int32)DBMgr.GetSingleValuesArray(command, query)[0] == 1;
                        }

                        parameters.Add(valid);

                        if (valid)
                        {
                            parameters.Add(_devOnPanelIndex);
                        }

                        if (selectedIndex == TimedCommandId)
                        {
                            // Slider values are 1 to 255, so the byte cast keeps them as they are.
                            parameters.Add((byte)_kPQuantity.CurrentValue());
                        }
                    }

                    break;
                // Vouchers send device, command, validity flag, the first selected device-grid row
                // as a byte, the panel index and the first translated device index as text.
                case ZENBEZADevices.Vouchers:
                    {
                        parameters.Add((int)device);
                        parameters.Add(selectedIndex);

                        String query = String.Format(ResourceDecoder.GetString(1698623910), _panelId);
                        bool valid;

                        using (IDbConnection connection = _dbConnectionFactory.CreateConnection())
                        using (IDbCommand command = connection.CreateCommand())
                        {
                            valid = (Int32)DBMgr.GetSingleValuesArray(command, query)[0] == 1;
                        }

                        parameters.Add(valid);

                        parameters.Add((byte)_deviceStatus.GetSelectedRows()[0]);
                        parameters.Add(_devOnPanelIndex);
                        parameters.Add(GetDeviceIndex(_deviceStatus.GetSelectedRows())[0].ToString());
                    }
                    break;
            }

            return parameters.ToArray();
        }

        /// <summary>
        /// Update a device with the selected location records.
        /// </summary>
        /// <param name="selectedLocationRecord">Locations</param>
        /// <returns>Device record</returns>
        private StatusDeviceData UpdateDeviceLocation(Int32 min, Int32 max, LocationItemData[] selectedLocationRecord)
        {
            StatusDeviceData deviceLocationData = new StatusDeviceData();
            deviceLocationData.Min = min;
            deviceLocationData.Max = max;

            if (selectedLocationRecord == null)
                return deviceLocationData;

            if (selectedLocationRecord.Length == 0)
            {
                deviceLocationData.Min = 0;
                deviceLocationData.Max = 0;
                return deviceLocationData;
            }

            deviceLocationData.LocationList = new List<LocationData>();

            // When locations are chosen, the current device must have a location list, or the
            // inner loop throws.
            StatusDeviceData panel = GetDeviceData(_currentDevice);

            // Locations are matched by id, e.g. selecting id 3 copies the current device's
            // location with id 3 into the selection.
            foreach (LocationItemData recordData in selectedLocationRecord)
            {
                foreach (LocationData locationData in panel.LocationList)
                {
                    if (recordData.Id == locationData.Id)
                    {
                        deviceLocationData.LocationList.Add(locationData);
                    }
                }
            }

            return deviceLocationData;
        }

        /// <summary>
        /// Get a device data using the given type
        /// </summary>
        /// <param name="device">Device type</param>
        /// <returns></returns>
        private StatusDeviceData GetDeviceData(ZENBEZADevices device)
        {
            if (_panelDeviceList == null) return null;

            foreach (StatusDeviceData deviceStatus in _panelDeviceList)
            {
                if (deviceStatus.Id == (int)device)
                {
                    return deviceStatus;
                }
            }

            return null;
        }

        /// <summary>
        /// Update the device status and record list controls
        /// using a device information, from the given device data.
        /// </summary>
        /// <param name="device">Device to be updated</param>
        /// <param name="queryType">Filter type</param>
        /// <param name="selection">Selected device status</param>
        private void UpdateCommandControl(ZENBEZADevices device, DeviceInfo queryType, StatusDeviceData selection)
        {
            // Set before the lookup, so _currentDevice changes even when the device has no data
            // and the method returns at once.
            _currentDevice = device;

            StatusDeviceData deviceData = GetDeviceData(device);

            if (deviceData == null)
            {
                return;
            }

            // Columns are rebuilt each call: a text column, then one column per status whose Show
            // is set.
            _deviceStatus.InitControl(true);
            _deviceStatus.AddTextColumn(CultureResources.GetString(ResourceDecoder.GetString(1698624294)), ResourceDecoder.GetString(1698624309));

            foreach (StatusData status in deviceData.DeviceStatusList)
            {
                if (status.Show)
                {
                    _deviceStatus.AddStatusColumn(status.Name, status.Id);
                }
            }

            // Nothing is added to this list here, so an empty array is passed to SetRowsToDisable.
            List<int> disableIndex = new List<int>();

            // Voucher indexes are added to the list and queued with a copy at the end of this
            // block, before the list is cleared below for the device rows.
            if (_currentDevice == ZENBEZADevices.CCU3)
            {
                _voucherStatus.InitControl(true);
                _voucherStatus.AddTextColumn(CultureResources.GetString(ResourceDecoder.GetString(1698624294)), ResourceDecoder.GetString(1698624309));

                StatusDeviceData voucherData = GetDeviceData(ZENBEZADevices.Vouchers);

                if (voucherData != null)
                {
                    foreach (StatusData status in voucherData.DeviceStatusList)
                    {
                        if (status.Show)
                        {
                            _voucherStatus.AddStatusColumn(status.Name, status.Id);
                        }
                    }

                    foreach (RecordData record in voucherData.DeviceList)
                    {
                        record.Show = true;

                        _voucherStatus.AddImageRow(GetDeviceRecordName(record, deviceData.LocationList), record.Index);

                        if (record.Show)
                        {
                            _checkedElementsIndex.Add(record.Index);
                        }
                    }
                }
                UpdateCommandControl(ZENBEZADevices.Vouchers);
            }

            // A device with no loaded records keeps its columns but gets no rows and no index
            // events.
            if (deviceData.DeviceList == null)
            {
                return;
            }

            _checkedElementsIndex.Clear();

            foreach (RecordData record in deviceData.DeviceList)
            {
                // MatchingRange shows a record only inside the selection's Min..Max and, when
                // locations are chosen, inside one of their intervals, e.g. range 1..20 and a
                // location with intervals 5..8 and 15..16 show 5 to 8 and 15 to 16. A null
                // selection shows nothing.
                if (queryType == DeviceInfo.MatchingRange)
                {
                    record.Show = false;


                    if (selection != null)
                    {
                        if (record.Index >= selection.Min && record.Index <= selection.Max)
                        {
                            if (selection.LocationList == null)
                            {
                                record.Show = true;
                            }
                            else
                            {
                                for (Int32 i = 0; i < selection.LocationList.Count; i++)
                                {
                                    LocationData location = selection.LocationList[i];
                                    if (record.Index >= location.Min &&
                                        record.Index <= location.Max
                                        || record.Index >= location.Min2 &&
                                        record.Index <= location.Max2)
                                    {
                                        record.Show = true;
                                        break;
                                    }
                                }
                            }
                        }
                    }

                    if (record.Show)
                    {
                        _deviceStatus.AddImageRow(GetDeviceRecordName(record, deviceData.LocationList), record.Index);
                    }
                }
                else if (queryType == DeviceInfo.Enabled)
                {
                    // Enabled shows only records marked Enable, which for table devices means a
                    // database row was found.
                    if (record.Enable)
                    {
                        record.Show = true;
                        _deviceStatus.AddImageRow(GetDeviceRecordName(record, deviceData.LocationList), record.Index);
                    }
                    else
                    {
                        record.Show = false;
                    }
                }
                else if (queryType == DeviceInfo.All)
                {
                    record.Show = true;
                    _deviceStatus.AddImageRow(GetDeviceRecordName(record, deviceData.LocationList), record.Index);
                }

                // For filters with no branch above, Show keeps its value from an earlier pass, so
                // those indexes are still listed.
                if (record.Show)
                {
                    _checkedElementsIndex.Add(record.Index);
                }
            }

            _deviceStatus.SetRowsToDisable(disableIndex.ToArray());
            // Raises the event synchronously with the live list, then the next call queues a
            // second event with a copy.
            UpdateCommandControl(device, _checkedElementsIndex);

            UpdateCommandControl(device);
        }

        /// <summary>
        /// Creates a status grid with the given menu and adds it to the panel; the grid is returned
        /// through the out parameter.
        /// </summary>
        private void CreateCommandMenu(ContextMenuStrip menu, out IStatusControl control, Panel panelTable)
        {
            control = ContextStatusControl.CreateControl(_failureLog, menu);
            panelTable.Controls.Add(control as Control);
        }

        /// <summary>
        /// Creating the devices menu using the device types and the command list.
        /// </summary>
        /// <param name="deviceType">Device type</param>
        /// <param name="list">Commands to be added to the menu</param>
        private ContextMenuStrip CreateCommandMenu(ZENBEZADevices deviceType, IList<IdName> list)
        {
            ContextMenuStrip menu = new ContextMenuStrip();
            menu.Tag = deviceType;
            menu.Opening += new CancelEventHandler(OnCommandMenu_Opening);

            if (list != null)
            {
                foreach (IdName value in list)
                {

                    ToolStripItem item = menu.Items.Add(value.Name, null, CommandListClick);
                    // Owner is the menu itself; CommandListClick reads the device type back from
                    // item.Owner.Tag.
                    item.Owner.Tag = deviceType;
                    item.Tag = value;
                }
                // The separator and the trailing selection item have no Tag, so the opening
                // handler always enables them.
                menu.Items.Add(new ToolStripSeparator());
            }

            if (deviceType == ZENBEZADevices.Doors)
            {
                menu.Items.Add(_kPQuantity.BuildMenuItem());
            }


            // The final item opens the device selection dialog for the current device.
            menu.Items.Add(CultureResources.GetString(ResourceDecoder.GetString(1698623831)), null, SelectedDeviceMenu_Click);

            return menu;
        }

        /// <summary>
        /// Event handler that ensures that the client don't select more than 
        /// one element on the device list in the lock commands, and disable some
        /// commands without the user permissions.
        /// </summary>
        /// <param name="sender">Object which generated the event</param>
        /// <param name="e">Cancel event arguments</param>
        private void OnCommandMenu_Opening(object sender, CancelEventArgs e)
        {
            OnCommandMenu_Opening(sender);

        }


        /// <summary>
        /// Event handler that ensures that the client don't select more than 
        /// one element on the device list in the lock commands, and disable some
        /// commands without the user permissions.
        /// </summary>
        /// <param name="sender">Object which generated the event</param>
        private void OnCommandMenu_Opening(Object sender)
        {
            ContextMenuStrip menu = sender as ContextMenuStrip;

            if (!HasSelectedDeviceRow())
            {
                foreach (ToolStripItem item in menu.Items)
                {
                    if (item.Tag != null)
                    {
                        item.Enabled = false;
                    }
                }

                return;
            }

            // selectOne is true when more than one row is selected.
            Boolean selectOne = _deviceStatus.GetSelectedRows().Length > 1;
            ZENBEZADevices deviceType = (ZENBEZADevices)menu.Tag;

            foreach (ToolStripItem item in menu.Items)
            {
                IdName itemValue = (IdName)item.Tag;

                if (itemValue == null)
                {
                    item.Enabled = true;
                    continue;
                }

                switch (deviceType)
                {
                    case ZENBEZADevices.Areas:
                        {
                            item.Enabled = !selectOne;
                        }
                        break;
                    case ZENBEZADevices.DOR:
                        {
                            // Other commands stay enabled; release and latch need a single row and
                            // the permission, e.g. two rows with release gives disabled, one row
                            // without permission and latch gives disabled.
                            item.Enabled = !selectOne && _isAuthorized(MechanicalControlPermission) || (itemValue.Id != ReleaseCommandId && itemValue.Id != LatchCommandId);
                        }
                        break;

                    default:
                        item.Enabled = true;
                        break;
                }
            }
        }

        /// <summary>
        /// Return false if the device table is null.
        /// </summary>
        /// <returns>True if the table is not null</returns>
        private bool HasSelectedDeviceRow()
        {
            return _deviceStatus.GetSelectedRows() != null;
        }

        private void SelectedDeviceMenu_Click(object sender, EventArgs e)
        {
            SelectDevices(_currentDevice);
        }

        /// <summary>
        /// Show the device selection dialog for the given device.
        /// </summary>
        /// <param name="device">Device type</param>
        private void SelectDevices(ZENBEZADevices device)
        {
            if (_panelDeviceList == null)
            {
                return;
            }

            DeviceSelectionDialog dialog = new DeviceSelectionDialog(_panelDeviceList, device);
            dialog.StartPosition = FormStartPosition.CenterParent;

            if (dialog.ShowDialog() == DialogResult.OK)
            {
                this._panelDeviceList = dialog.GetClonedDevices();
                StatusDeviceData deviceRange = LoadDeviceUsingRage();
                UpdateCommandControl(_currentDevice, _queryType, deviceRange);
            }
            else
            {
                _panelDeviceList = dialog.GetClonedDevices();
            }
        }

        /// <summary>
        /// Execute the command selected in the device menu
        /// </summary>
        private void CommandListClick(object sender, EventArgs e)
        {
            ToolStripItem item = (sender as ToolStripItem);

            try
            {
                EventHandler<EventUdDevicePerformOperationParameters> action = operationSource.Action;

                if (action != null)
                {
                    Int32 deviceType = (int)item.Owner.Tag;
                    int selectedIndex = (item.Tag as IdName).Id;
                    Object[] parameters = GetParametersFromMenu((ZENBEZADevices)deviceType, selectedIndex);

                    string query = String.Format(ResourceDecoder.GetString(1698623910), _panelId);

                    bool valid;
                    using (IDbConnection connection = _dbConnectionFactory.CreateConnection())
                    using (IDbCommand command = connection.CreateCommand())
                    {
                        // The same validity query as in GetParametersFromMenu is run again for
                        // this decision.
                        valid = (Int32)DBMgr.GetSingleValuesArray(command, query)[0] == 1;
                    }

                    EventUdDevicePerformOperationParameters extEvent;

                    // Doors and CCU3 without validity send database-translated device indexes
                    // instead of raw grid rows.
                    if ((deviceType == (int)ZENBEZADevices.Doors || deviceType == (int)ZENBEZADevices.CCU3) && !valid)
                    {
                        extEvent = new EventUdDevicePerformOperationParameters(_panelId, (int)ZENBEZADevices.AZ, OperationExecuteCommand, GetDeviceIndex(_deviceStatus.GetSelectedRows()), 0, parameters);
                    }
                    else
                    {
                        // Vouchers without validity send the voucher grid's selection.
                        if (deviceType == (int)ZENBEZADevices.Vouchers && !valid)
                        {
                            extEvent = new EventUdDevicePerformOperationParameters(_panelId, (int)ZENBEZADevices.AZ, OperationExecuteCommand, _voucherStatus.GetSelectedRows(), 0, parameters);
                        }
                        else
                        {

                            extEvent = new EventUdDevicePerformOperationParameters(_panelId, (int)ZENBEZADevices.AZ, OperationExecuteCommand, _deviceStatus.GetSelectedRows(), 0, parameters);
                        }
                    }

                    action(null, extEvent);
                }
            }
            catch (Exception ex)
            {
                if (_failureLog.LogOn)
                {
                    _failureLog.Write(String.Format(ResourceDecoder.GetString(1698623903), item, ex));
                }
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// Get the device indexes of the selected rows using a database query.
        /// </summary>
        /// <returns>Array of indexes</returns>
        private int[] GetDeviceIndex(int[] selectedRows)
        {
            String query = String.Format(ResourceDecoder.GetString(1698623491), _panelId, _devOnPanelIndex, String.Join(ResourceDecoder.GetString(1698623711), selectedRows));
            List<int> result = new List<int>();
            ArrayList array = null;
            using (IDbConnection connection = _dbConnectionFactory.CreateConnection())
            using (IDbCommand command = connection.CreateCommand())
            {
                array = DBMgr.GetSingleValuesArray(command, query);
            }

            foreach (Object value in array.ToArray())
            {
                result.Add((Int32)value);
            }

            return result.ToArray();
        }
      
        /// <summary>
        /// get the device data using the range max and min.
        /// </summary>
        /// <returns>Status device</returns>
        private StatusDeviceData LoadDeviceUsingRage()
        {
            if (_queryType != DeviceInfo.MatchingRange)
            {
                return null;
            }

            LocationItemData[] locationRecords = _toolstripComboHeadingDevices.GetSelectedLocations();

            if (!_toolstripComboHeadingDevices.GetOffsetValue().HasValue)
            {
                _toolstripComboHeadingDevices.SetOffsetValue(1);
            }

            if (!_toolstripComboHeadingDevices.GetLimitValue().HasValue)
            {
                _toolstripComboHeadingDevices.SetLimitValue(_toolstripComboHeadingDevices.GetOffsetValue());
            }

            return  UpdateDeviceLocation(_toolstripComboHeadingDevices.GetOffsetValue().Value, _toolstripComboHeadingDevices.GetLimitValue().Value, locationRecords);
        }

        /// <summary>
        /// Update the date filter controls when the check box changes.
        /// </summary>
        /// <param name="sender">Event sender</param>
        /// <param name="e">Event arguments</param>
        private void OnFilterChange(object sender, EventArgs e)
        {
            SetControlRadioButtons();
        }

        #endregion // Control Functions

        #region IUdControl Members

        /// <summary>
        /// Update the devices flags that are read from the ATS panel.
        /// </summary>
        /// <param name="deviceFlags">Device flag</param>
        /// <param name="deviceIndex">Id of the device</param>
        public void UpdateDeviceFlags(Int32 deviceType, Int32 deviceIndex, IDictionary<string, Boolean> deviceFlags)
        {
            try
            {
                MethodInvoker invoker = delegate
                {

                    switch (deviceType)
                    {
                        case (int)ZENBEZADevices.Readers:
                        case (int)ZENBEZADevices.DOR:
                        case (int)ZENBEZADevices.Exit:
                            {
                                DisablePanelHandler(panelDevicesList.Controls, deviceFlags);
                                break;
                            }
                        case (int)ZENBEZADevices.Vouchers:
                            {
                                DisablePanelHandler(_panelVouchers.Controls, deviceFlags);
                                break;
                            }
                    }
                };

                if (InvokeRequired)
                {
                    Invoke(invoker);
                }
                else
                {
                    invoker();
                }
            }
            catch (Exception ex)
            {
                if (_failureLog.LogOn)
                {
                    _failureLog.Write(String.Format(ResourceDecoder.GetString(1698625409), deviceType, deviceIndex, deviceFlags, ex));
                }
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// Update the status of the devices using read flags from
        /// the ATS panel
        /// </summary>
        /// <param name="controls">List of check boxes</param>
        /// <param name="deviceFlags">Flags from the ATS .</param>
        private void DisablePanelHandler(Control.ControlCollection controls, IDictionary<string, Boolean> deviceFlags)
        {
            foreach (Object control in controls)
            {
                ToggleItem device = control as ToggleItem;
                if (device != null)
                {
                    foreach (KeyValuePair<string, Boolean> flag in deviceFlags)
                    {
                        if (flag.Key.Equals(device.Tag.ToString(), StringComparison.CurrentCultureIgnoreCase))
                        {
                            if (flag.Value)
                            {
                                device.ActivateIcon();
                                break;
                            }
                            else
                            {
                                device.DeactivateIcon();
                                break;
                            }
                        }
                    }
                }
            }
        }
        #endregion

        /// <summary>
        /// Disposes the component container, then lets the base class dispose the child controls.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary>
        /// Builds the fixed layout and wires the handlers: device combo, filter combo, digit-only
        /// range boxes, range apply button and refresh button; the voucher pane starts collapsed.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CDCCommandControlView));
            this.splMain = new System.Windows.Forms.SplitContainer();
            this.panelDevices = new System.Windows.Forms.Panel();
            this.panelDevicesList = new System.Windows.Forms.FlowLayoutPanel();
            this._splitContainerVouchers = new System.Windows.Forms.SplitContainer();
            this._panelCommangList = new System.Windows.Forms.Panel();
            this._panelContainer = new System.Windows.Forms.Panel();
            this._toolbarContainer = new System.Windows.Forms.ToolStrip();
            this.ToolStripFilterControl = new System.Windows.Forms.ToolStripLabel();
            this.QueryTypeData = new System.Windows.Forms.ToolStripComboBox();
            this._deviceStatusFilter = new System.Windows.Forms.ToolStripComboBox();
            this._filterTextBoxLabel = new System.Windows.Forms.ToolStripLabel();
            this._filterTextBoxRange = new System.Windows.Forms.ToolStripTextBox();
            this._filterNoElement = new System.Windows.Forms.ToolStripLabel();
            this._filterTextBoxRangeEnd = new System.Windows.Forms.ToolStripTextBox();
            this.ReloadPanelDevices = new System.Windows.Forms.ToolStripButton();
            this.RefreshPanelDevices = new System.Windows.Forms.ToolStripButton();
            this._panelVouchers = new System.Windows.Forms.Panel();
            ((System.ComponentModel.ISupportInitialize)(this.splMain)).BeginInit();
            this.splMain.Panel1.SuspendLayout();
            this.splMain.Panel2.SuspendLayout();
            this.splMain.SuspendLayout();
            this.panelDevices.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this._splitContainerVouchers)).BeginInit();
            this._splitContainerVouchers.Panel1.SuspendLayout();
            this._splitContainerVouchers.Panel2.SuspendLayout();
            this._splitContainerVouchers.SuspendLayout();
            this._panelContainer.SuspendLayout();
            this._toolbarContainer.SuspendLayout();
            this.SuspendLayout();
            // 
            // splMain
            // 
            resources.ApplyResources(this.splMain, "splMain");
            this.splMain.Name = "splMain";
            // 
            // splMain.Panel1
            // 
            resources.ApplyResources(this.splMain.Panel1, "splMain.Panel1");
            this.splMain.Panel1.BackColor = System.Drawing.SystemColors.ButtonFace;
            this.splMain.Panel1.Controls.Add(this.panelDevices);
            // 
            // splMain.Panel2
            // 
            this.splMain.Panel2.Controls.Add(this._splitContainerVouchers);
            // 
            // panelDevices
            // 
            resources.ApplyResources(this.panelDevices, "panelDevices");
            this.panelDevices.Controls.Add(this.panelDevicesList);
            this.panelDevices.Name = "panelDevices";
            // 
            // panelDevicesList
            // 
            resources.ApplyResources(this.panelDevicesList, "panelDevicesList");
            this.panelDevicesList.BackColor = System.Drawing.SystemColors.Window;
            this.panelDevicesList.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.panelDevicesList.Name = "panelDevicesList";
            // 
            // _splitContainerVouchers
            // 
            resources.ApplyResources(this._splitContainerVouchers, "_splitContainerVouchers");
            this._splitContainerVouchers.Name = "_splitContainerVouchers";
            // 
            // _splitContainerVouchers.Panel1
            // 
            this._splitContainerVouchers.Panel1.Controls.Add(this._panelCommangList);
            this._splitContainerVouchers.Panel1.Controls.Add(this._panelContainer);
            // 
            // _splitContainerVouchers.Panel2
            // 
            this._splitContainerVouchers.Panel2.Controls.Add(this._panelVouchers);
            this._splitContainerVouchers.Panel2Collapsed = true;
            // 
            // _panelCommangList
            // 
            resources.ApplyResources(this._panelCommangList, "_panelCommangList");
            this._panelCommangList.Name = "_panelCommangList";
            // 
            // _panelContainer
            // 
            this._panelContainer.Controls.Add(this._toolbarContainer);
            resources.ApplyResources(this._panelContainer, "_panelContainer");
            this._panelContainer.Name = "_panelContainer";
            // 
            // _toolbarContainer
            // 
            this._toolbarContainer.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.ToolStripFilterControl,
            this.QueryTypeData,
            this._deviceStatusFilter,
            this._filterTextBoxLabel,
            this._filterTextBoxRange,
            this._filterNoElement,
            this._filterTextBoxRangeEnd,
            this.ReloadPanelDevices,
            this.RefreshPanelDevices});
            resources.ApplyResources(this._toolbarContainer, "_toolbarContainer");
            this._toolbarContainer.Name = "_toolbarContainer";
            // 
            // ToolStripFilterControl
            // 
            resources.ApplyResources(this.ToolStripFilterControl, "ToolStripFilterControl");
            this.ToolStripFilterControl.Name = "ToolStripFilterControl";
            // 
            // QueryTypeData
            // 
            this.QueryTypeData.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.QueryTypeData.Name = "QueryTypeData";
            resources.ApplyResources(this.QueryTypeData, "QueryTypeData");
            this.QueryTypeData.SelectedIndexChanged += new System.EventHandler(this.cboDevices_SelectedIndexChanged);
            // 
            // _deviceStatusFilter
            // 
            this._deviceStatusFilter.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this._deviceStatusFilter.Name = "_deviceStatusFilter";
            resources.ApplyResources(this._deviceStatusFilter, "_deviceStatusFilter");
            this._deviceStatusFilter.SelectedIndexChanged += new System.EventHandler(this.cboFilters_SelectedIndexChanged);
            // 
            // _filterTextBoxLabel
            // 
            this._filterTextBoxLabel.Name = "_filterTextBoxLabel";
            resources.ApplyResources(this._filterTextBoxLabel, "_filterTextBoxLabel");
            // 
            // _filterTextBoxRange
            // 
            this._filterTextBoxRange.Name = "_filterTextBoxRange";
            resources.ApplyResources(this._filterTextBoxRange, "_filterTextBoxRange");
            this._filterTextBoxRange.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.OnRangeTextBoxKeyPress);
            // 
            // _filterNoElement
            // 
            this._filterNoElement.Name = "_filterNoElement";
            resources.ApplyResources(this._filterNoElement, "_filterNoElement");
            // 
            // _filterTextBoxRangeEnd
            // 
            resources.ApplyResources(this._filterTextBoxRangeEnd, ResourceDecoder.GetString(1698622968));
            this._filterTextBoxRangeEnd.Name = ResourceDecoder.GetString(1698622968);
            this._filterTextBoxRangeEnd.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.OnRangeTextBoxKeyPress);
            // 
            // ReloadPanelDevices
            // 
            this.ReloadPanelDevices.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.ReloadPanelDevices, "ReloadPanelDevices");
            this.ReloadPanelDevices.Name = "ReloadPanelDevices";
            this.ReloadPanelDevices.Click += new System.EventHandler(this.ApplyRange_Click);
            // 
            // RefreshPanelDevices
            // 
            this.RefreshPanelDevices.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.RefreshPanelDevices, "RefreshPanelDevices");
            this.RefreshPanelDevices.Name = "RefreshPanelDevices";
            this.RefreshPanelDevices.Click += new System.EventHandler(this.SelectedDeviceMenu_Refresh);
            // 
            // _panelVouchers
            // 
            resources.ApplyResources(this._panelVouchers, "_panelVouchers");
            this._panelVouchers.Name = "_panelVouchers";
            // 
            // CDCCommandControlView
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            resources.ApplyResources(this, "$this");
            this.Controls.Add(this.splMain);
            this.Name = "CDCCommandControlView";
            this.splMain.Panel1.ResumeLayout(false);
            this.splMain.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splMain)).EndInit();
            this.splMain.ResumeLayout(false);
            this.panelDevices.ResumeLayout(false);
            this._splitContainerVouchers.Panel1.ResumeLayout(false);
            this._splitContainerVouchers.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this._splitContainerVouchers)).EndInit();
            this._splitContainerVouchers.ResumeLayout(false);
            this._panelContainer.ResumeLayout(false);
            this._panelContainer.PerformLayout();
            this._toolbarContainer.ResumeLayout(false);
            this._toolbarContainer.PerformLayout();

            this.ResumeLayout(false);

        }
        #endregion
    }
}
