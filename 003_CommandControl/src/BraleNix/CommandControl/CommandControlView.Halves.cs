// The method halves of the view's nested request classes (their field halves are in
// CommandControlView.cs), and the small dialogs and items the view opens that exist in no part,
// written from the view's uses (plainest working form, only the members it calls).
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using BraleNix.Utilities;
using UdPluginApi;
using UdPluginApi.Events;
using UdPluginApi.Data;
using UdPluginApi.Framework;
using ZalvaRel.Configuration;

namespace BraleNix.CommandControl
{
    public partial class CommandControlView
    {
        private sealed partial class LiveLogRequest
        {
            /// <summary>
            /// Adds the event to the live log grid (runs on the UI thread).
            /// </summary>
            internal void AddToLog()
            {
                lock (owner.liveEventLogData)
                {
                    owner.liveEventLogData.Add(new LiveEventLogItem(timeStamp, uniqueId, category, eventId, eventSource, sourceId, eventText, area, details));
                }
            }
        }

        private sealed partial class FlagsRequest
        {
            /// <summary>
            /// Flags of the shown device class go to its row in the status grid; the others to the
            /// flag items of the left panel (runs on the UI thread).
            /// </summary>
            internal void Apply()
            {
                if (deviceType == (int)owner.currentDeviceType && owner.grid != null)
                {
                    owner.grid.UpdateStatuses(deviceIndex, deviceFlags);
                }
                else
                {
                    owner.UpdateFlags(owner.panelMenus.Controls, deviceFlags);
                }
            }
        }

        private sealed partial class FlagsUpdateRequest
        {
            /// <summary>
            /// Asks the host for the flags of the device class (runs on a pool thread).
            /// </summary>
            internal void Send(object state)
            {
                flagsHandler(owner, new EventUdDeviceFlagsChangedParameters(owner.deviceIdentifier, (int)deviceType, 0, new Dictionary<string, bool>()));
            }
        }

        private sealed partial class RecordCursor
        {
            internal bool IsCurrent(RecordData record)
            {
                return record.Index == currentIndex;
            }

            /// <summary>
            /// The location whose index range holds the current index.
            /// </summary>
            internal bool IsCurrent(LocationData location)
            {
                return location.Min <= currentIndex && currentIndex <= location.Max;
            }
        }

        private sealed partial class PermissionFilter
        {
            /// <summary>
            /// A user with the permission sees every value command; the others only those the
            /// filter lets through.
            /// </summary>
            internal bool Includes(IdName command)
            {
                return allowed || filter((ItemIndex)command.Id);
            }
        }

        private sealed partial class StaticCache
        {
            /// <summary>
            /// The view built only to load the status devices checks no permission.
            /// </summary>
            internal bool AllowPermission(UdPermissionType permission)
            {
                return true;
            }

            /// <summary>
            /// Without the permission the installer level can't be set.
            /// </summary>
            internal bool IsSelectableIndex(ItemIndex index)
            {
                return index != ItemIndex.Installer;
            }

            /// <summary>
            /// The device whose commands set values: the display (ATSDevices 16, as the value
            /// dialog's operation is sent to).
            /// </summary>
            internal bool IsValueDevice(StatusDeviceData device)
            {
                return device.Id == 16;
            }
        }

        private sealed partial class DeviceChoice
        {
            internal int GetId()
            {
                return this.id;
            }
        }
    }

    /// <summary>
    /// One flag of the left panel: its text shows the status name, its colour whether it is set.
    /// </summary>
    internal sealed class FlagMenuItem : Label
    {
        internal FlagMenuItem()
        {
            AutoSize = true;
        }

        /// <summary>The flag is set.</summary>
        internal void ShowSet()
        {
            ForeColor = Color.Red;
        }

        /// <summary>The flag is clear.</summary>
        internal void ShowClear()
        {
            ForeColor = Color.Green;
        }

        /// <summary>Not known yet.</summary>
        internal void ShowUnknown()
        {
            ForeColor = SystemColors.ControlText;
        }
    }

    /// <summary>
    /// Chooses which records of the device classes the grid shows (the Show flag of each record).
    /// </summary>
    internal sealed class DeviceFilterDialog : Form
    {
        private readonly List<StatusDeviceData> devices;
        private readonly CheckedListBox list = new CheckedListBox { Dock = DockStyle.Fill, CheckOnClick = true };
        private readonly StatusDeviceData device;

        internal DeviceFilterDialog(List<StatusDeviceData> devices, ATSDevices deviceType)
        {
            this.devices = devices;
            this.device = devices.FirstOrDefault(d => d.Id == (int)deviceType);
            var ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Dock = DockStyle.Bottom };
            Controls.Add(list);
            Controls.Add(ok);
            AcceptButton = ok;
            if (device != null && device.DeviceList != null)
            {
                foreach (RecordData record in device.DeviceList.Where(r => r.Enable))
                {
                    list.Items.Add(record.Index + ". " + record.Name, record.Show);
                }
            }
        }

        /// <summary>
        /// Every record is shown until the user filters.
        /// </summary>
        internal static void ShowAllRecords(List<StatusDeviceData> devices)
        {
            foreach (StatusDeviceData device in devices.Where(d => d.DeviceList != null))
            {
                foreach (RecordData record in device.DeviceList)
                {
                    record.Show = true;
                }
            }
        }

        /// <summary>
        /// The device list with the checked records shown.
        /// </summary>
        internal List<StatusDeviceData> GetFilteredDevices()
        {
            if (DialogResult == DialogResult.OK && device != null && device.DeviceList != null)
            {
                int i = 0;
                foreach (RecordData record in device.DeviceList.Where(r => r.Enable))
                {
                    record.Show = list.GetItemChecked(i++);
                }
            }
            return devices;
        }
    }

    /// <summary>
    /// Asks for the setup code (mode 0: change it, 1: enter it).
    /// </summary>
    internal sealed class PasswordEntryDialog : Form
    {
        private readonly TextBox code = new TextBox { Dock = DockStyle.Top, UseSystemPasswordChar = true };

        internal PasswordEntryDialog(TypeMaker typeMaker, int mode)
        {
            var ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Dock = DockStyle.Bottom };
            Controls.Add(code);
            Controls.Add(ok);
            AcceptButton = ok;
        }

        internal string GetCode()
        {
            return code.Text;
        }
    }
}

/// <summary>
/// The view's status images: the images are not in the tree, so each is a blank placeholder.
/// </summary>
internal static class ImageLoader
{
    internal static Image LoadImage(Type type, string name)
    {
        return new Bitmap(16, 16);
    }
}

partial class ResetCodeDialog
{
    /// <summary>
    /// The command chosen (0: none).
    /// </summary>
    internal int GetSelectedCommand()
    {
        return _selectedCommandId;
    }

    private sealed partial class LoadContext
    {
        internal void ApplyResults()
        {
            owner.UpdateQueryResults(rows);
        }
    }

    private sealed partial class RefreshRequest
    {
        internal void Execute(object state)
        {
            owner.ExecuteQuery(filterClause, requestTick, message);
        }
    }
}
