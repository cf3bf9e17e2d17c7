using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using IXRIREL.Utilities;
using UdPluginApi.Utilities;

// The pieces of the command & control view that were not in the tree, written from the view's
// calls in their plainest form.

namespace IXRIREL.CommandControl
{
    /// <summary>
    /// Chooses which status flags of a device type the status list shows (StatusData.Show).
    /// </summary>
    internal sealed class DeviceStatusDialog : Form
    {
        private readonly List<StatusDeviceData> devices;
        private readonly StatusDeviceData device;
        private readonly CheckedListBox statusList = new CheckedListBox { Dock = DockStyle.Fill, CheckOnClick = true };

        /// <summary>
        /// A new device list shows each device's default flags.
        /// </summary>
        internal static void Initialize(List<StatusDeviceData> devices)
        {
            foreach (StatusData status in devices.Where(d => d.DeviceStatusList != null).SelectMany(d => d.DeviceStatusList))
            {
                status.Show = status.Show || status.Default;
            }
        }

        internal DeviceStatusDialog(List<StatusDeviceData> devices, ATSDevices deviceType)
        {
            this.devices = devices;
            device = devices.FirstOrDefault(d => d.Id == (int)deviceType);
            Text = device == null ? deviceType.ToString() : device.Name;
            var ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Dock = DockStyle.Bottom };
            var cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Dock = DockStyle.Bottom };
            Controls.Add(statusList);
            Controls.Add(ok);
            Controls.Add(cancel);
            AcceptButton = ok;
            CancelButton = cancel;
            if (device != null && device.DeviceStatusList != null)
            {
                foreach (StatusData status in device.DeviceStatusList)
                {
                    statusList.Items.Add(status, status.Show);
                }
            }
            ok.Click += (sender, e) => Apply();
        }

        private void Apply()
        {
            for (int i = 0; i < statusList.Items.Count; i++)
            {
                ((StatusData)statusList.Items[i]).Show = statusList.GetItemChecked(i);
            }
        }

        internal List<StatusDeviceData> GetDeviceList()
        {
            return devices;
        }
    }

    /// <summary>
    /// One status flag of the selected row: its name, coloured when the flag is set.
    /// </summary>
    internal sealed class StatusItemControl : Label
    {
        internal StatusItemControl()
        {
            AutoSize = true;
            ResetStatus();
        }

        internal void StatusOn() => BackColor = Color.Red;

        internal void StatusOff() => BackColor = Color.LightGreen;

        internal void ResetStatus() => BackColor = SystemColors.Control;
    }

    /// <summary>
    /// The records of one device type, for the command dialogs' lookups: code is the record's
    /// index, name its name, description the device type's name.
    /// </summary>
    internal sealed class DeviceStatusItem : IDeviceInfoLookup
    {
        private readonly ATSDevices deviceType;
        private readonly StatusDeviceData data;

        internal DeviceStatusItem(ATSDevices deviceType, StatusDeviceData data)
        {
            this.deviceType = deviceType;
            this.data = data;
        }

        IDeviceInfo IDeviceInfoLookup.GetInfo(int identifier)
        {
            RecordData record = data == null || data.DeviceList == null ? null : data.DeviceList.FirstOrDefault(r => r.Index == identifier);
            return record == null ? null : new RecordInfo(record, data.Name ?? deviceType.ToString());
        }

        int[] IDeviceInfoLookup.GetCameraIds()
        {
            return data == null || data.DeviceList == null ? new int[0] : data.DeviceList.Where(r => r.Enable).Select(r => r.Index).ToArray();
        }

        private sealed class RecordInfo : IDeviceInfo
        {
            private readonly RecordData record;
            private readonly string description;

            internal RecordInfo(RecordData record, string description)
            {
                this.record = record;
                this.description = description;
            }

            int IDeviceInfo.GetCode() => record.Index;

            string IDeviceInfo.GetName() => record.Name;

            string IDeviceInfo.GetDescription() => description;

            string IDeviceInfo.GetLabel() => string.Format("{0} {1}", record.Index, record.Name);
        }
    }

    /// <summary>
    /// Creates the view's status list (StatusGrid, joined from EvteTix's).
    /// </summary>
    internal static class StatusControlFactory
    {
        internal static IStatusControl Create(IUdFailureLog failureLog, ContextMenuStrip contextMenu)
        {
            return StatusGrid.Create(failureLog, contextMenu);
        }
    }
}
