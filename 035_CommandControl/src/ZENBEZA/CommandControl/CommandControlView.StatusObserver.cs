using System;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;
using ZalvaRel.Configuration;
using UdPluginApi;
using UdPluginApi.Framework;
using ZENBEZA.Config;
using ZENBEZA.Utilities;
using UdPluginApi.Events;
using UdPluginApi.Utilities;

namespace ZENBEZA.CommandControl
{
    /// <summary>
    /// The rest of the command and control view: the panel observer's live log and flag updates,
    /// the flag request for the shown entity, and the status device list the reports read.
    /// </summary>
    public partial class CommandControlView
    {
        /// <summary>
        /// Adds the event to the live log grid on the UI thread; a failure is logged and shown.
        /// </summary>
        public bool LogEvent(DateTime timeStamp, int uniqueId, int type, int eventId, int eventSource, int sourceId, string eventText, int? area, long? details)
        {
            try
            {
                UiExtensions.InvokeSafely(this, this.GetFailureLog(), delegate
                {
                    lock (liveLogItems)
                    {
                        liveLogItems.Add(new LiveEventLogItem(timeStamp, uniqueId, type, eventId, eventSource, sourceId, area, new EventLogUtils(null, details.GetValueOrDefault(0), eventText)));
                    }
                });
            }
            catch (Exception exception)
            {
                if (this.GetFailureLog().LogOn)
                {
                    this.GetFailureLog().Write(exception.ToString());
                }

                MessageBox.Show(exception.Message);
            }

            return true;
        }

        /// <summary>
        /// Flags of the panel, system and calendar devices (ids 8, 17 and 20) go to their indicators
        /// in the left panel; flags of the shown entity go to its row in the status grid.
        /// </summary>
        public void UpdateDeviceFlags(int deviceType, int deviceIndex, IDictionary<string, bool> deviceFlags)
        {
            try
            {
                UiExtensions.InvokeSafely(this, this.GetFailureLog(), delegate
                {
                    if (deviceType == 8 || deviceType == 17 || deviceType == 20)
                    {
                        this.UpdateDeviceFlagsList(layoutPanel.Controls, deviceFlags);
                    }
                    else if (deviceType == (int)currentEntity && currentDataGrid != null)
                    {
                        currentDataGrid.UpdateStatuses(deviceIndex, deviceFlags);
                    }
                });
            }
            catch (Exception exception)
            {
                if (this.GetFailureLog().LogOn)
                {
                    this.GetFailureLog().Write(exception.ToString());
                }

                MessageBox.Show(exception.Message);
            }
        }

        /// <summary>
        /// Asks the host for the flags of the given entity through UpdateSelectedFlagsHandler.
        /// </summary>
        private void RequestSelectedFlags(ZENBEZADevices dev)
        {
            var handler = UpdateSelectedFlagsHandler;
            if (handler != null)
            {
                handler(this, new EventUdDeviceFlagsChangedParameters(this.deviceIdentifier, (int)dev, 0, new Dictionary<string, bool>()));
            }
        }

        /// <summary>
        /// The lookup values the device control windows offer: the records of the status devices,
        /// keyed by their index.
        /// </summary>
        private static ICollection<KeyValuePair<short, string>> BuildMastersPool(List<StatusDeviceData> statusDeviceDataList)
        {
            var pool = new List<KeyValuePair<short, string>>();
            foreach (var statusDeviceData in statusDeviceDataList)
            {
                if (statusDeviceData.DeviceList == null)
                {
                    continue;
                }

                foreach (var record in statusDeviceData.DeviceList)
                {
                    if (record.Enable)
                    {
                        pool.Add(new KeyValuePair<short, string>((short)record.Index, record.Name));
                    }
                }
            }

            return pool;
        }

        /// <summary>
        /// The status devices of the panel's model and firmware, read from its control definition
        /// (CommandControlReporter's report devices).
        /// </summary>
        public static List<StatusDeviceData> LoadStatusDevices(int deviceIdentifier, IUdDbConnectionFactory dbConnectionFactory, IUdFailureLog failureLog)
        {
            return LoadStatusConfig(failureLog, deviceIdentifier, dbConnectionFactory).GetDevices();
        }

        /// <summary>
        /// The panel's control definition: its status devices and diagnostics items.
        /// </summary>
        internal static StatusConfigReader LoadStatusConfig(IUdFailureLog failureLog, int deviceIdentifier, IUdDbConnectionFactory dbConnectionFactory)
        {
            DeviceItemData panelData;
            using (IDbConnection conn = dbConnectionFactory.CreateConnection())
            using (var cmd = conn.CreateCommand())
            {
                panelData = PanelModelData.GetPanelData(cmd, deviceIdentifier);
            }

            var pd = PanelModelData.ValueOf((PanelModel)panelData.Model);
            string xmlResourceOfDevice = pd.GetControlDefinition(panelData.FwVersion);
            if (xmlResourceOfDevice == null)
            {
                throw new NotSupportedException(string.Format(ResourceDecoder.GetString(1527011194), panelData.FwVersion));
            }

            return new StatusConfigReader(pd.GetLoaderContext(panelData.FwVersion), xmlResourceOfDevice);
        }

        private sealed partial class DeviceItem
        {
            internal int GetId()
            {
                return this.id;
            }
        }
    }
}
