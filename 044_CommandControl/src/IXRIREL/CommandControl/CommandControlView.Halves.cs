using System;
using System.Collections.Generic;
using IXRIREL.Utilities;
using UdPluginApi.Events;

namespace IXRIREL.CommandControl
{
    /// <summary>
    /// The members of CommandControlView and its nested classes that the view calls but the file
    /// doesn't hold (written from their callers).
    /// </summary>
    public partial class CommandControlView
    {
        /// <summary>
        /// The rows selected in the status list (the devices an operation applies to).
        /// </summary>
        int[] IDeviceOperationSource.GetDeviceIds()
        {
            return _statusControl == null ? new int[0] : _statusControl.GetSelectedRows();
        }

        private sealed partial class LogEventState
        {
            /// <summary>
            /// Adds the event as a row of the live event log.
            /// </summary>
            internal void AddLogItem()
            {
                view._deviceLogList.Add(new LiveEventLogItem(timeStamp, uniqueId, category, eventId, eventSource, sourceId, eventText, area, details));
            }
        }

        private sealed partial class DeviceFlagsUpdateState
        {
            /// <summary>
            /// Shows the flags in the status list when they belong to the device type shown.
            /// </summary>
            internal void ApplyFlags()
            {
                if (view._statusControl != null && deviceType == (int)view._currentDevice)
                {
                    view._statusControl.UpdateStatuses(deviceIndex, deviceFlags);
                }
            }
        }

        private sealed partial class FireAndForgetState
        {
            /// <summary>
            /// Asks the host for the flags of the device type (no index, no flags).
            /// </summary>
            internal void RaiseFlagsRequest(object state)
            {
                handler(view, new EventUdDeviceFlagsChangedParameters(view._deviceId, (int)device, 0, null));
            }
        }

        private sealed partial class LocationCursor
        {
            internal bool Matches(RecordData record)
            {
                return record.Index == currentNo;
            }

            internal bool Matches(LocationData location)
            {
                return (currentNo >= location.Min && currentNo <= location.Max) || (currentNo >= location.Min2 && currentNo <= location.Max2);
            }
        }

        private sealed partial class DeviceEntry
        {
            internal int GetId()
            {
                return _id;
            }
        }
    }
}
