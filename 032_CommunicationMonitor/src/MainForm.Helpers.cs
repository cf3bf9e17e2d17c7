/*
 * Keeps the panel and service lists in step with the communication services. The public Device...
 * callbacks return at once with a thread-pool task and marshal their real work onto the UI thread
 * with InvokeIfRequired. There they find the matching lvPanels row by device identifier and
 * rebuild it through RefreshPanelItem. Every lvPanels row carries a DeviceItem in its Tag and
 * every lvServices row carries its service data, and the lookups cast those Tags directly. Service
 * rows are rebuilt from serviceManager, and RefreshPanels reconciles panel rows with panelList,
 * while the virtual log list reads FilteredLogList.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using System.ServiceModel;

using RalroLin.Api;
using RalroLin.Connection.Data;
using RalroLin.Contract.CommunicationManager;

using UdPluginApi;
using UdPluginApi.Utilities.Dbg;
using UdPluginApi.Framework;

using ZalvaRel;
using ZalvaRel.Extensions;
using UdPluginApi.Utilities;

using ClientConnectionData = RalroLin.Connection.Data.ClientConnectionData;
using ServiceDeviceInfo = RalroLin.Contract.CommunicationManager.ServiceDeviceInfo;
using ICommunicationService = RalroLin.Contract.CommunicationManager.ICommunicationService;
using ICommunicationServiceClientData = ServicesManager.ICommunicationServiceClientData;
using StatusEventArgs = ServicesManager.StatusEventArgs;
using ServiceStatus = ServicesManager.ServiceStatus;

namespace CommunicationMonitor
{
    internal partial class MainForm : Form
    {
        /// <summary>
        /// Returns the service only when exactly one row is selected, and null otherwise; callers
        /// such as serviceContextMenu_Opening treat null as nothing to act on.
        /// </summary>
        internal ICommunicationServiceClientData GetSelectedService()
        {
            if (lvServices.SelectedItems.Count == 1)
            {
                return lvServices.SelectedItems[0].Tag as ICommunicationServiceClientData;
            }
            return null;
        }

        /// <summary>
        /// Linear scan comparing addresses with the Uri equality operator, which compares address
        /// values rather than references; returns null when no row matches.
        /// </summary>
        private ListViewItem FindServiceItem(Uri address)
        {
            foreach (ListViewItem item in lvServices.Items)
            {
                if ((item.Tag as ICommunicationServiceClientData).Address == address)
                {
                    return item;
                }
            }
            return null;
        }

        /// <summary>
        /// Rows belonging to a service that faulted, is not found or is invalid are
        /// removed. Any other status leaves them in place.
        /// </summary>
        private void UpdateServiceDevices(ICommunicationServiceClientData instance)
        {
            foreach (ListViewItem panel in lvPanels.Items)
            {
                // Rows are matched by the service identifier stored in each row's DeviceItem, so
                // every row's Tag must be a DeviceItem.
                if ((panel.Tag as DeviceItem).Info.ServiceIdentifier == instance.ServiceId)
                {
                    switch (instance.Status)
                    {
                        case ServiceStatus.Faulted:
                        case ServiceStatus.NotFound:
                        case ServiceStatus.Invalid:
                            lvPanels.Items.Remove(panel);
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Runs the rebuild on the UI thread because it is reached from ServiceStatusChanged and
        /// from the service timer thread as well as from button clicks.
        /// </summary>
        private void UpdateServicesView()
        {
            Action del = () =>
            {
                lvServices.Items.Clear();
                try
                {
                    foreach (var service in serviceManager)
                    {
                        bool added = false;
                        // An existing row for the same address is reused; a new row is titled with
                        // the service name and added only after its status and Tag are set.
                        ListViewItem item = FindServiceItem(service.Address);
                        if (item == null)
                        {
                            item = new ListViewItem(service.ServiceName);
                            added = true;
                        }
                        else
                        {
                            item.SubItems.Clear();
                        }
                        item.SubItems.Add(service.StatusString());
                        // The Tag is what GetSelectedService, FindServiceItem and GetServiceByText
                        // read back.
                        item.Tag = service;
                        if (added)
                        {
                            lvServices.Items.Add(item);
                        }
                        // Each service's current status is also applied to its device rows, so a
                        // failed service loses its panels from the list.
                        UpdateServiceDevices(service);
                    }
                }
                catch (Exception ex)
                {
                    // An exception during enumeration is only written when the failure log is on,
                    // and the list keeps whatever rows were built before it.
                    if (failureLog.LogOn)
                    {
                        failureLog.Write(string.Format("CommnMonitor.MainForm.UpdateServicesView() FAILED. Exception: {0}", ex));
                    }
                }
            };
            this.InvokeIfRequired(del);
        }

        /// <summary>
        /// Progress for a device without a row is dropped. Errors inside the UI action and errors
        /// while dispatching it are logged separately, with all arguments in the text.
        /// </summary>
        public Task DeviceProgressChanged(int deviceIdentifier, bool active, string name, int progress, string message, UdProgressError errorState, int completeCommandId, int commServiceId, bool canceled)
        {
            return Task.Run((System.Action)(() =>
            {
                try
                {
                    Action del = () =>
                    {
                        try
                        {
                            log.Add(new LogEvent(983220, log.DefaultComponent, UdLogSeverity.Debug, 
                                string.Format("Incoming progress for device {0} - {1}, {2}", deviceIdentifier, progress, message)));
                            var item = FindDeviceItem(deviceIdentifier);
                            if (item != null)
                            {
                                item.Progress = progress;
                                // A null message keeps the current text, and a message equal to
                                // LastProgressMessage is ignored. Otherwise the current message
                                // moves to LastProgressMessage first: with current "A" and new
                                // "B", LastProgressMessage becomes "A" and ProgressMessage "B".
                                if (message != null && message != item.LastProgressMessage)
                                {
                                    item.LastProgressMessage = item.ProgressMessage;
                                    item.ProgressMessage = message;
                                }
                                // The row is refreshed while the message is still set; only then,
                                // when active is false, is ProgressMessage emptied, so the row
                                // keeps the final text until its next refresh.
                                RefreshPanelItem(item);
                                if (!active)
                                {
                                    item.ProgressMessage = string.Empty;
                                }
                            }
                        }

                        catch (Exception ex)
                        {
                            if (failureLog.LogOn)
                            {
                                failureLog.Write(string.Format("CommMonitor.MainForm.DeviceProgressChanged( {0}, {1}, {2}, {3}, {4}, {5}, {6}, {7}, {8} ) ACTION ERROR. Exception: {9}", deviceIdentifier, active, name, progress, message, errorState, completeCommandId, commServiceId, canceled, ex));
                            }
                        }
                        finally
                        {
                        }
                    };
                    this.InvokeIfRequired(del);
                }
                catch (Exception ex)
                {
                    if (failureLog.LogOn)
                    {
                        failureLog.Write(string.Format("CommMonitor.MainForm.DeviceProgressChanged( {0}, {1}, {2}, {3}, {4}, {5}, {6}, {7}, {8} ) Exception: {9}", deviceIdentifier, active, name, progress, message, errorState, completeCommandId, commServiceId, canceled, ex));
                    }
                }
                finally
                {
                }
            }));
        }
        /// <summary>
        /// A state from a service other than the one recorded for the device is ignored, unless the
        /// recorded identifier is 0. Example: a device bound to service 4 ignores a state from
        /// service 7 but applies one from service 4 and redraws its row.
        /// </summary>
        public Task DeviceStateChanged(int deviceIdentifier, UdDeviceState deviceState, int commServiceId)
        {
            return Task.Run((System.Action)(() =>
            {
                try
                {
                    Action del = () =>
                    {
                        try
                        {
                            log.Add(new LogEvent(983219, log.DefaultComponent, UdLogSeverity.Debug, 
                                string.Format("Device {0} state changed to {1}", deviceIdentifier, deviceState)));
                            DeviceItem item = FindDeviceItem(deviceIdentifier);
                            if (item != null)
                            {
                                if (item.Info.ServiceIdentifier != 0 && item.Info.ServiceIdentifier != commServiceId)
                                {
                                    return;
                                }
                                item.Info.DeviceState = deviceState;
                                RefreshPanelItem(item);
                            }
                        }

                        catch (Exception ex)
                        {
                            if (failureLog.LogOn)
                            {
                                failureLog.Write(string.Format("CommMonitor.MainForm.DeviceStateChanged( {0}, {1}, {2} ) ACTION ERROR Exception: {3}", deviceIdentifier, deviceState, commServiceId, ex));
                            }
                        }
                        finally
                        {
                        }
                    };
                    this.InvokeIfRequired(del);
                }
                catch (Exception ex)
                {
                    if (failureLog.LogOn)
                    {
                        failureLog.Write(string.Format("CommMonitor.MainForm.DeviceStateChanged( {0}, {1}, {2} ) Exception: {3}", deviceIdentifier, deviceState, commServiceId, ex));
                    }
                }
                finally
                {
                }
            }));
        }
        /// <summary>
        /// Replaces the stored info of a known device with a full record from a service; the check
        /// below only lets a different service through when the device is Offline or unbound.
        /// </summary>
        public Task PhysicalDeviceInfo(ServiceDeviceInfo info)
        {
            return Task.Run((System.Action)(() =>
            {
                try
                {
                    Action del = () =>
                    {
                        try
                        {
                            log.Add(new LogEvent(983218, log.DefaultComponent, UdLogSeverity.Debug, 
                                string.Format("Incoming device info {0}, state: {1}", info.DeviceIdentifier, info.DeviceState)));
                            DeviceItem item = FindDeviceItem(info.DeviceIdentifier);
                            if (item != null)
                            {
                                // refusing info from a service that is not working on device when device has been disconnected and reconnected with another service
                                if (item.Info.DeviceState != UdDeviceState.Offline 
                                    && item.Info.ServiceIdentifier != 0
                                    && item.Info.ServiceIdentifier != info.ServiceIdentifier)
                                {
                                    return;
                                }

                                // The whole info record is replaced, ServiceIdentifier included,
                                // so the device is rebound to the reporting service.
                                item.Info = info;
                            }
                            else
                            {
                                // An unknown device gets a fresh DeviceItem wrapping the incoming
                                // info.
                                item = new DeviceItem(info);
                            }
                            RefreshPanelItem(item);
                        }

                        catch (Exception ex)
                        {
                            if (failureLog.LogOn)
                            {
                                failureLog.Write(string.Format("CommMonitor.MainForm.PhysicalDeviceInfo( {0} ) ACTION ERROR (deviceIdentifier: {1}, deviceState: {2} EXCEPTION: {3}", info, info.DeviceIdentifier, info.DeviceState, ex));
                            }
                        }
                        finally
                        {
                        }
                    };
                    this.InvokeIfRequired(del);
                }
                catch (Exception ex)
                {
                    if (failureLog.LogOn)
                    {
                        failureLog.Write(string.Format("CommMonitor.MainForm.PhysicalDeviceInfo( {0} )  ERROR (deviceIdentifier: {1}, deviceState: {2} EXCEPTION: {3}", info, info.DeviceIdentifier, info.DeviceState, ex));
                    }
                }
                finally
                {
                }
            }));
        }
        /// <summary>
        /// Completes with no effect on the view; device rows come from PhysicalDeviceInfo and
        /// RefreshPanels instead.
        /// </summary>
        public Task DeviceArrived(ServiceDeviceInfo info)
        {
            return Task.Run(() =>
            {
            });
        }
        /// <summary>
        /// Returns the DeviceItem from the matching row's Tag, or null when no row has that
        /// identifier.
        /// </summary>
        private DeviceItem FindDeviceItem(int deviceIdentifier)
        {
            var listItem = FindListViewDeviceItem(deviceIdentifier);
            if (listItem != null)
            {
                return listItem.Tag as DeviceItem;
            }
            return null;
        }

        /// <summary>
        /// The first row whose DeviceItem has the identifier wins, so identifiers are expected to
        /// be unique across rows.
        /// </summary>
        private ListViewItem FindListViewDeviceItem(int deviceIdentifier)
        {
            foreach (ListViewItem panel in lvPanels.Items)
            {
                if ((panel.Tag as DeviceItem).Info.DeviceIdentifier == deviceIdentifier)
                {
                    return panel;
                }
            }
            return null;
        }

        /// <summary>
        /// Picks the row's state image from imageList: Locked and LockRequested give 3,
        /// ConnectFailed, ConnectFailedRetry and Disconnecting give 1, and every other state,
        /// Offline and Online included, keeps the default 2.
        /// </summary>
        private int GetDeviceImageIndex(DeviceItem item)
        {
            int index = 2;
            switch (item.Info.DeviceState)
            {
                case UdDeviceState.Locked:
                case UdDeviceState.LockRequested:
                    index = 3;
                    break;
                case UdDeviceState.ConnectFailed:
                case UdDeviceState.ConnectFailedRetry:
                case UdDeviceState.Disconnecting:
                    index = 1;
                    break;
                case UdDeviceState.Offline:
                case UdDeviceState.Online:
                    index = 2;
                    break;
            }
            return index;
        }

        /// <summary>
        /// Single-selection lookup used by Details; with no row or several rows selected it returns
        /// null and the caller does nothing.
        /// </summary>
        private DeviceItem GetSelectedDevice()
        {
            if (lvPanels.SelectedItems.Count == 1)
            {
                return (DeviceItem)lvPanels.SelectedItems[0].Tag;
            }
            return null;
        }

        /// <summary>
        /// Collects the DeviceItem of every selected row in selection order; an empty array means
        /// nothing is selected.
        /// </summary>
        private DeviceItem[] GetSelectedDevices()
        {
            var list = new List<DeviceItem>();
            foreach (ListViewItem item in lvPanels.SelectedItems)
            {
                list.Add((DeviceItem)item.Tag);
            }
            return list.ToArray();
        }

        /// <summary>
        /// Calls Register on each of the eight connection data types listed; being static, it needs
        /// no form instance.
        /// </summary>
        internal static void RegisterChannels()
        {
            SerialClientConnectionData.Register();
            ModemClientConnectionData.Register();
            TcpIpClientConnectionData.Register();
            UdpIpClientConnectionData.Register();
            SafetelClientConnectionData.Register();
            UCClientConnectionData.Register();
            WebSocketClientConnectionData.Register();
            UCx40ClientConnectionData.Register();
        }

        /// <summary>
        /// This and the callbacks below complete immediately without touching the view.
        /// </summary>
        public Task DeviceControlProgressChanged(int deviceIdentifier, int progress, string message, UdLogSeverity severity)
        {
            return Task.Run(() =>
            {
            });
        }

        public Task DeviceControlViewChanged(int deviceIdentifier, int deviceType, int command, int action, int step, object[] objectValue, int resultType, byte[] file)
        {
            return Task.Run(() =>
            {
            });
        }

        public Task DeviceFlagsChanged(int deviceIdentifier, int deviceType, int deviceIndex, System.Collections.Generic.IDictionary<string, bool> deviceFlags)
        {
            return Task.Run(() =>
            {
            });
        }

        public Task DeviceLiveLogChanged(int deviceIdentifier, DateTime timeStamp, int uniqueId, int category, int eventId, int eventSource,
            int sourceId, string sourceName, int? area, long? details)
        {
            return Task.Run(() =>
            {
            });
        }

        public Task DeviceTimeChanged(int deviceIdentifier, TimeSpan timeSpan, int startMonth, int startWeek, int endMonth, int endWeek, int utc)
        {
            return Task.Run(() =>
            {
            });
        }

        public Task FileInfo(int deviceIdentifier, byte[] content, ContentType type, DocumentType docType)
        {
            return Task.Run(() =>
            {
            });
        }

        public Task TestCall()
        {
            return Task.Run(() =>
            {
            });
        }

        /// <summary>
        /// Builds or rebuilds the lvPanels row for a device. The panel entry comes from panelList
        /// and is null when the identifier is missing, which an Offline row shows as "????". All
        /// sub-items are cleared and refilled in a fixed order, and then the state image and Tag
        /// are set. Offline rows show panel data and leave the channel and service columns empty.
        /// Other rows show the channel type, display identifier and the service's display name.
        /// </summary>
        void RefreshPanelItem(DeviceItem item)
        {
            var added = false;
            ListViewItem listViewItem = FindListViewDeviceItem(item.Info.DeviceIdentifier);
            if (!panelList.TryGetValue(item.Info.DeviceIdentifier, out var p))
            {
                p = null;
            }
            if (listViewItem == null)
            {
                listViewItem = new ListViewItem(string.Empty);
                added = true;
            }
            // Locking the row object keeps two refreshes that lock the same row from interleaving
            // their Clear and Add calls.
            lock (listViewItem)
            {
                listViewItem.SubItems.Clear();
                listViewItem.StateImageIndex = GetDeviceImageIndex(item);
                if (item.Info.DeviceState == UdDeviceState.Offline)
                {
                    listViewItem.SubItems.Add(item.Info.CustomIdentifier);
                    listViewItem.SubItems.Add("");
                    listViewItem.SubItems.Add((p != null) ? p.PanelName : "????");

                    listViewItem.SubItems.Add(item.Info.Model);
                    listViewItem.SubItems.Add(item.Info.Version);
                    listViewItem.SubItems.Add(item.StatusString);
                    listViewItem.SubItems.Add("");

                    listViewItem.SubItems.Add(deviceLocker.GetOperatorName(item.Info.DeviceIdentifier));

                    listViewItem.Tag = item;

                }
                else
                {
                    listViewItem.SubItems.Add(item.Info.CustomIdentifier);

                    //column panel id: use channel type from device info
                    string cT = item.Info.ChannelType;
                    // When the device reports no channel type, it is taken from the parsed
                    // connection string's type description; a string that cannot be parsed leaves
                    // cT as it was instead of failing the refresh.
                    if (string.IsNullOrWhiteSpace(cT) && (item.Info.ConnectionString != null))
                    {
                        try
                        {
                            cT = ClientConnectionData.ValueOf(item.Info.ConnectionString).TypeDescription;
                        }
                        catch (Exception) //if value cannot be parsed - even though we do not have a channel type - let's be tolerant to this error
                        {

                        }
                    }

                    listViewItem.SubItems.Add(cT);

                    listViewItem.SubItems.Add(item.Info.DisplayIdentifier);
                    listViewItem.SubItems.Add(item.Info.Model);
                    listViewItem.SubItems.Add(item.Info.Version);
                    listViewItem.SubItems.Add(item.StatusString);
                    listViewItem.SubItems.Add(serviceManager.GetServiceDisplayName(item.Info.ServiceIdentifier));
                    listViewItem.SubItems.Add(deviceLocker.GetOperatorName(item.Info.DeviceIdentifier));

                    listViewItem.Tag = item;
                    // Only a newly created row is added; an existing row was updated in place.
                    if (added)
                    {
                        lvPanels.Items.Add(listViewItem);
                    }
                }
            }
        }

        /// <summary>
        /// Reconciles lvPanels with panelList in two passes. Rows whose device identifier is no
        /// longer a key are removed first. Each key without a row then gets an Offline placeholder
        /// row showing the panel name and owner. Example: keys {1,2} with rows {2,3} removes row 3,
        /// adds row 1 and leaves row 2 untouched.
        /// </summary>
        void RefreshPanels()
        {
            IDictionary<int, IOwnerPanel> w = panelList;
            foreach (ListViewItem li in lvPanels.Items)
            {
                var item = li.Tag as DeviceItem;
                if (!w.ContainsKey(item.Info.DeviceIdentifier))
                {
                    li.Remove();
                }
            }
            foreach (var keyPair in w)
            {
                var item = FindListViewDeviceItem(keyPair.Key);
                if (item == null)
                {
                    // The placeholder carries only the identifier and the Offline state, so a
                    // later PhysicalDeviceInfo for it is accepted from any service.
                    var di = new DeviceItem(new ServiceDeviceInfo { DeviceIdentifier = keyPair.Key, DeviceState = UdDeviceState.Offline });
                    item = new ListViewItem(string.Empty);
                    item.SubItems.Add(string.Empty);
                    item.SubItems.Add("");
                    item.SubItems.Add(keyPair.Value.PanelName);
                    item.SubItems.Add("");
                    item.SubItems.Add("");
                    item.SubItems.Add(di.StatusString);
                    item.SubItems.Add("");
                    item.SubItems.Add(keyPair.Value.Owner);
                    item.StateImageIndex = GetDeviceImageIndex(di);
                    item.Tag = di;
                    lvPanels.Items.Add(item);
                }
            }
        }

        #region Logs
        /// <summary>
        /// Supplies rows for the virtual lvLog on demand. e.ItemIndex indexes FilteredLogList,
        /// which UpdateLogView sorts newest first and uses to size the list. Warnings use image 0
        /// and errors image 1 of the list set in InitializeView, and other severities get no image.
        /// A null entry leaves e.Item unset.
        /// </summary>
        private void listViewLog_RetrieveVirtualItem(object sender, RetrieveVirtualItemEventArgs e)
        {
            var log = FilteredLogList[e.ItemIndex];
            if (log != null)
            {
                var item = new ListViewItem(Convert.ToString(log.Timestamp.ToLocalTime()));
                item.Tag = log;
                switch (log.Severity)
                {
                    case UdLogSeverity.Warning:
                        item.ImageIndex = 0;
                        break;
                    case UdLogSeverity.Error:
                        item.ImageIndex = 1;
                        break;
                }

                item.SubItems.Add(log.ObjectIdentifier);
                item.SubItems.Add(log.ObjectName);
                item.SubItems.Add(log.Message);
                item.SubItems.Add(log.Operator);

                e.Item = item;
            }
        }
        #endregion
    }
}
