/*
 * Handles device broadcast messages received by this native window and keeps the shared
 * connections list in step with them. HandleDeviceBroadcast filters each message and dispatches on
 * the header's device type. Interface arrivals are probed off the message thread by matching
 * exactly one running plugin and running discovery. Handle events look up an existing DeviceEntry
 * by its notification handle, then close, remove or re-create it. Every change to connections
 * happens under a lock on the list, because probes add entries from thread-pool threads.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Diagnostics;
using System.Text;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using UdPluginApi;
using RalroLin.Api;
using ZalvaRel;
using System.Threading;
using System.Threading.Tasks;

internal sealed partial class DeviceNotificationWindow : NativeWindow
{
    private void HandleDeviceBroadcast(ref Message m)
    {
        // Event 0x0007 is traced and acknowledged without reading LParam.
        if (m.WParam.ToInt32() == 0x0007)
        {
            Trace.Write(@"UpdateService: Win32 Message DBT_BUSQUERYREMOVE");
            m.Result = IntPtr.Zero;
            return;
        }

        // Only events in 0x8000 to 0xBFFF that have a non-null LParam get parsed; e.g. 0x8004 &
        // 0xC000 = 0x8000 passes, while 0x0018 & 0xC000 = 0 is traced and ignored.
        if ((m.WParam.ToInt32() & 0xC000) != 0x8000 || m.LParam == IntPtr.Zero)
        {
            Trace.Write(string.Format(@"UpdateService: Win32 Message 0x{0:X8}  0x{1}", m.WParam.ToInt32(), m.LParam));
            m.Result = IntPtr.Zero;
            return;
        }

        // Only the common header is marshalled here; its dbch_devicetype decides which full
        // structure the chosen handler reads from the same pointer.
        NativeMethods.DEV_BROADCAST_HDR _deviceBroadcastHeader = (NativeMethods.DEV_BROADCAST_HDR)Marshal.PtrToStructure(m.LParam,
            typeof(NativeMethods.DEV_BROADCAST_HDR));
        Trace.Write(string.Format(@"UpdateService: Win32 Message DEV_BROADCAST_HDR.dbcv_devicetype 0x{0:X8}", _deviceBroadcastHeader.dbch_devicetype));
        switch (_deviceBroadcastHeader.dbch_devicetype)
        {
            case 5:
                HandleDeviceInterfaceEvent(m.WParam.ToInt32(), m.LParam);
                break;
            case 6:
                HandleDeviceHandleEvent(m.WParam.ToInt32(), m.LParam);
                break;
            default:
                Trace.Write(string.Format(@"UpdateService: Win32 Message Unidentified 0x{0:X8} is not supported", m.WParam));
                break;
        }
        m.Result = IntPtr.Zero;
    }


    private void HandleDeviceInterfaceEvent(int _event, IntPtr lParam)
    {
        switch (_event)
        {
            case 0x8000:
                // The arrival tick count is captured on the message thread and passed to the probe
                // as its timeoutMs argument.
                var arrivalTime = Environment.TickCount;
                var path = ReadDeviceName(lParam);
                Trace.Write(string.Format(@"UpdateService: Win32 Message DBT_DEVICEARRIVAL {0}", path));

                // Probing calls plugins and awaits discovery, so it runs on the thread pool and
                // the message handler returns at once; ProbeDeviceAsync catches its own
                // exceptions.
                System.Threading.ThreadPool.QueueUserWorkItem((o) => ProbeDeviceAsync(path, arrivalTime));
                break;

            // Interface removals are only traced; entries leave connections through the handle
            // events below.
            case 0x8004:
                Trace.Write(string.Format(@"UpdateService: Win32 Message DBT_DEVICEREMOVECOMPLETE {0}", ReadDeviceName(lParam)));
                break;
        }
    }

    private async Task ProbeDeviceAsync(string deviceName, int timeoutMs)
    {
        Trace.Write(string.Format(StringLookup.GetString(282949181), deviceName, timeoutMs));
        DeviceEntry connection = null;
        try
        {
            // No plug-in names a settle time, so the probe starts at once.
            int t = Environment.TickCount - timeoutMs;
            // t is the time elapsed since arrival and wait is its negation: with arrival at 1000
            // ms and now at 1050 ms, t = 50 and wait = -50, so there is no delay.
            long wait = 0 - t;
            if (wait > 0)
                await Task.Delay((int)wait);
            // Single throws unless exactly one plugin recognizes the device; that exception is caught
            // and logged below.
            var desc = runningPlugins.Single(p => RecognizeDevice(failureLog, log, p, deviceName));
            // Until it is added to connections, HandleDeviceHandleEvent cannot find this entry, so
            // handle events for it are ignored during discovery.
            connection = new DeviceEntry(this, deviceName, desc);
            connection.RegisterNotifications();
            var infoSource = new DeviceInfoSource(runningPlugins, desc, connection, null);
            var info = await infoSource.DiscoverAsync(false);
            // A null result means no device info was found; setup is undone and the entry never
            // joins connections.
            if (info == null)
            {
                Trace.Write(string.Format(@"UpdateService: Win32 Message DBT_DEVICEARRIVAL Queued Exit {0}", deviceName));
                connection.UnregisterNotifications();
                connection.CloseStreams();
                return;
            }
            else
            {
                Trace.Write(string.Format(@"UpdateService: Win32 Message DBT_DEVICEARRIVAL Device Found {0}, Id {1}", deviceName, info.DisplayIdentifier));
                connection.SetProbeInfo(info);
                lock (connections)
                    connections.Add(connection);
                QueueHandlerInvocation(deviceArrived, connection);
                // The connections list now owns the entry, so clearing the local keeps the catch
                // block from closing a live entry.
                connection = null;
            }
        }
        catch (Exception e)
        {
            if (failureLog.LogOn)
                failureLog.Write(string.Format(@"Queued({0}, {1})\r\n{2}", deviceName, timeoutMs, e));
            Trace.Write(string.Format("UpdateService: Win32 Message DBT_DEVICEARRIVAL Queued Error {0}", e));
            // connection is still null when the failure came before the entry was created, for
            // example when Single found no matching plugin or several.
            if (connection != null)
            {
                connection.UnregisterNotifications();
                connection.CloseStreams();
            }
        }
        Trace.Write(string.Format("UpdateService: Win32 Message DBT_DEVICEARRIVAL Queued Exit {0}", deviceName));
    }

    private void HandleDeviceHandleEvent(int _event, IntPtr lParam)
    {
        NativeMethods.DEV_BROADCAST_HANDLE broadcastHandle = (NativeMethods.DEV_BROADCAST_HANDLE)Marshal.PtrToStructure(lParam,
            typeof(NativeMethods.DEV_BROADCAST_HANDLE));

        Trace.Write(string.Format(@"UpdateService: Win32 Message DEVICE0x{0:X8} STRUCT Ptr 0x{1:X8} Handle 0x{2:X8}",
             _event, broadcastHandle.dbch_devicetype, broadcastHandle.dbch_hdevnotify));

        DeviceEntry removeDeviceMessageItem;
        // Lookup uses the notification handle from the broadcast; events for handles not in
        // connections are ignored.
        lock (connections)
            removeDeviceMessageItem = connections.Find(d => d.EqualsDeviceNotifyHandle(broadcastHandle.dbch_hdevnotify));
        if (removeDeviceMessageItem == null)
            return;

        switch (_event)
        {
            // This case only closes the streams; the entry stays registered and listed, and no
            // handler is invoked.
            case 0x8001:
                Trace.Write(string.Format(StringLookup.GetString(282948263), removeDeviceMessageItem.GetDevicePath()));
                removeDeviceMessageItem.CloseStreams();
                return;
            case 0x8004:
                Trace.Write(string.Format(@"UpdateService: Win32 Message DBT_DEVICEREMOVECOMPLETE {0}", removeDeviceMessageItem.GetDevicePath()));
                removeDeviceMessageItem.UnregisterNotifications();
                removeDeviceMessageItem.CloseStreams();
                lock (connections)
                    connections.Remove(removeDeviceMessageItem);
                QueueHandlerInvocation(deviceRemoved, removeDeviceMessageItem);
                return;
            // Unlike the remove-complete case, the streams are not closed here before the entry is
            // dropped and deviceRemoved is raised.
            case 0x8003:
                Trace.Write(string.Format(@"UpdateService: Win32 Message DBT_DEVICEREMOVEPENDING {0}", removeDeviceMessageItem.GetDevicePath()));
                removeDeviceMessageItem.UnregisterNotifications();
                lock (connections)
                    connections.Remove(removeDeviceMessageItem);
                QueueHandlerInvocation(deviceRemoved, removeDeviceMessageItem);
                return;
            // The entry is replaced rather than dropped. deviceRemoved is raised for the old
            // object. A new DeviceEntry with the same path, plugin data and stored probe info is
            // then registered, listed and announced with deviceArrived, without running discovery
            // again.
            case 0x8002:
                Trace.Write(string.Format(StringLookup.GetString(282948323), removeDeviceMessageItem.GetDevicePath()));
                removeDeviceMessageItem.UnregisterNotifications();
                lock (connections)
                    connections.Remove(removeDeviceMessageItem);
                QueueHandlerInvocation(deviceRemoved, removeDeviceMessageItem);
                var probeInfo = removeDeviceMessageItem.ProbeInfo;
                removeDeviceMessageItem = new DeviceEntry(this, removeDeviceMessageItem.GetDevicePath(), removeDeviceMessageItem.GetPluginData());
                removeDeviceMessageItem.SetProbeInfo(probeInfo);
                removeDeviceMessageItem.RegisterNotifications();
                lock (connections)
                    connections.Add(removeDeviceMessageItem);
                QueueHandlerInvocation(deviceArrived, removeDeviceMessageItem);
                return;
            default:
                Trace.Write(string.Format(@"UpdateService: Win32 Message DBT_HANDLECHANGE {0} not supported", _event, removeDeviceMessageItem.GetDevicePath()));
                return;
        }
    }
}
