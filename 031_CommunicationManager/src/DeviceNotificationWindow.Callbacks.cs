using System;
using System.IO;
using UdPluginApi.Framework;

internal sealed partial class DeviceNotificationWindow
{
    private sealed partial class DeviceEntry
    {
        internal bool EqualsDeviceNotifyHandle(IntPtr handle)
        {
            return this.GetHandleValue() == handle;
        }

        internal sealed partial class WriteResult
        {
            internal IOException GetError()
            {
                return writeError;
            }

            internal void SetError(IOException error)
            {
                writeError = error;
            }
        }
    }

    private sealed partial class PresentDeviceProbe
    {
        /// <summary>
        /// A device found when the window enumerates the present ones is probed like an arrival.
        /// </summary>
        internal void Run(object state)
        {
            _ = watcher.ProbeDeviceAsync(instanceId, createdTick);
        }
    }

    private sealed partial class HandlerInvocation
    {
        internal void Invoke(object state)
        {
            handler(watcher, new ConnectionEventArgs(connection, connection.GetPluginData(), connection.ProbeInfo));
        }
    }
}
