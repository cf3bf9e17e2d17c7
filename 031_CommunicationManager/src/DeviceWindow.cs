/*
 * Handles Windows device-change messages for a native window and keeps the shared _devices list in
 * step with hardware arriving and leaving. OnDeviceChange filters each message and dispatches it
 * by broadcast header type. Interface arrivals are probed on the thread pool, where
 * OnDeviceArrived waits out the longest plugin arrival delay, then opens, probes and adds the
 * device. Handle events look up an existing entry by its notification handle and close,
 * unregister, remove or rebuild it. Every change to _devices happens under a lock on the list, and
 * DeviceAdded or DeviceRemoved is raised after the lock is released.
 */
#define TRACE

using System;
using System.Diagnostics;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;
using UdPluginApi.Plugin;
using ZalvaRel;

internal sealed partial class DeviceWindow : NativeWindow
{
    /// <summary>
    /// Event codes carried in WParam of WM_DEVICECHANGE, as defined by the Windows device broadcast
    /// API.
    /// </summary>
    private const int DbtDevNodesChanged = 0x0007;
    private const int DbtDeviceArrival = 0x8000;
    private const int DbtDeviceQueryRemove = 0x8001;
    private const int DbtDeviceQueryRemoveFailed = 0x8002;
    private const int DbtDeviceRemovePending = 0x8003;
    private const int DbtDeviceRemoveComplete = 0x8004;
    /// <summary>
    /// Values of dbch_devicetype in the broadcast header, which select how LParam is read.
    /// </summary>
    private const int DbtDevTypDeviceInterface = 5;
    private const int DbtDevTypHandle = 6;

    private void OnDeviceChange(ref Message message)
    {
        if (message.WParam.ToInt32() == DbtDevNodesChanged)
        {
            Trace.Write(ResourceStrings.GetString(423591492));
            message.Result = IntPtr.Zero;
            return;
        }

        // Only events whose top two WParam bits are 10 carry a broadcast structure here: 0x8004
        // masked with 0xC000 gives 0x8000 and passes, while 0x0019 gives 0 and is dropped. A zero
        // LParam is dropped too, because the header could not be read from it.
        if ((message.WParam.ToInt32() & 0xC000) != 0x8000 || message.LParam == IntPtr.Zero)
        {
            Trace.Write(string.Format(ResourceStrings.GetString(423590285), message.WParam.ToInt32(), message.LParam));
            message.Result = IntPtr.Zero;
            return;
        }

        // The common header is read first, so that the device type can decide which larger
        // structure LParam actually points to.
        var header = (NativeMethods.DEV_BROADCAST_HDR)Marshal.PtrToStructure(message.LParam, typeof(NativeMethods.DEV_BROADCAST_HDR));
        Trace.Write(string.Format(ResourceStrings.GetString(423590346), header.dbch_devicetype));

        switch (header.dbch_devicetype)
        {
            case DbtDevTypDeviceInterface:
                OnDeviceInterfaceChange(message.WParam.ToInt32(), message.LParam);
                break;
            case DbtDevTypHandle:
                OnDeviceHandleChange(message.WParam.ToInt32(), message.LParam);
                break;
            default:
                Trace.Write(string.Format(ResourceStrings.GetString(423590181), message.WParam));
                break;
        }

        message.Result = IntPtr.Zero;
    }

    private void OnDeviceInterfaceChange(int eventType, IntPtr data)
    {
        switch (eventType)
        {
            case DbtDeviceArrival:
            {
                // The tick is taken on the message thread, so the arrival delay is measured from
                // the notification and not from when the queued work item starts.
                var arrivalTick = Environment.TickCount;
                var deviceName = GetDeviceName(data);
                Trace.Write(string.Format(ResourceStrings.GetString(423590259), deviceName));
                // Probing can sleep and block, so it runs on the thread pool and the window's
                // message handling does not wait for it.
                ThreadPool.QueueUserWorkItem(state => OnDeviceArrived(deviceName, arrivalTick));
                return;
            }
            case DbtDeviceRemoveComplete:
                Trace.Write(string.Format(ResourceStrings.GetString(423590238), GetDeviceName(data)));
                return;
        }
    }

    private void OnDeviceHandleChange(int eventType, IntPtr data)
    {
        var handle = (NativeMethods.DEV_BROADCAST_HANDLE)Marshal.PtrToStructure(data, typeof(NativeMethods.DEV_BROADCAST_HANDLE));
        Trace.Write(string.Format(ResourceStrings.GetString(423590066), eventType, handle.dbch_devicetype, handle.dbch_hdevnotify));

        DeviceEntry device;
        lock (_devices)
        {
            // Entries are matched by the notification handle carried in the broadcast; a handle
            // that matches no entry is ignored.
            device = _devices.Find(item => item.NotificationHandle == handle.dbch_hdevnotify);
        }
        if (device == null)
        {
            return;
        }

        switch (eventType)
        {
            case DbtDeviceQueryRemove:
                Trace.Write(string.Format(ResourceStrings.GetString(423590111), device.GetName()));
                // On a query-remove only the open handle is closed; the entry stays registered and
                // listed until a later removal event arrives.
                device.CloseHandle();
                return;
            case DbtDeviceRemoveComplete:
                Trace.Write(string.Format(ResourceStrings.GetString(423590238), device.GetName()));
                device.Unregister();
                device.CloseHandle();
                lock (_devices)
                {
                    _devices.Remove(device);
                }
                RaiseDeviceEvent(DeviceRemoved, device);
                return;
            case DbtDeviceRemovePending:
                Trace.Write(string.Format(ResourceStrings.GetString(423589950), device.GetName()));
                device.Unregister();
                lock (_devices)
                {
                    _devices.Remove(device);
                }
                RaiseDeviceEvent(DeviceRemoved, device);
                return;
            case DbtDeviceQueryRemoveFailed:
            {
                Trace.Write(string.Format(ResourceStrings.GetString(423589907), device.GetName()));
                device.Unregister();
                lock (_devices)
                {
                    _devices.Remove(device);
                }
                RaiseDeviceEvent(DeviceRemoved, device);
                var probeInfo = device.ProbeInfo;
                // A failed query-remove leaves the device present, but its handle was already
                // closed at the query. So the old entry is dropped, and a new one with the same
                // name, plugin and earlier probe info is opened and announced as added.
                device = new DeviceEntry(this, device.GetName(), device.GetPlugin());
                device.SetProbeInfo(probeInfo);
                device.Open();
                lock (_devices)
                {
                    _devices.Add(device);
                }
                RaiseDeviceEvent(DeviceAdded, device);
                return;
            }
            default:
                Trace.Write(string.Format(ResourceStrings.GetString(423589992), eventType, device.GetName()));
                return;
        }
    }

    private void OnDeviceArrived(string deviceName, int arrivalTick)
    {
        Trace.Write(string.Format(ResourceStrings.GetString(423590824), deviceName, arrivalTick));
        try
        {
            // The wait is the largest arrival delay over all plugins minus the time already spent.
            // For example, delays of 500 and 2000 with 300 ms elapsed give a sleep of 1700 ms. Max
            // throws on an empty plugin list, which the catch below logs.
            var delay = _plugins.Select(GetArrivalDelay).Max();
            var elapsed = Environment.TickCount - arrivalTick;
            if (delay > elapsed)
            {
                Thread.Sleep(delay - elapsed);
            }

            // Single requires exactly one plugin to claim the device name; if none or several do,
            // it throws and the device is not added.
            var plugin = _plugins.Single(item => IsPluginForDevice(item, deviceName));
            var device = new DeviceEntry(this, deviceName, plugin);
            device.Open();
            var connector = new PluginDeviceConnector(_plugins, plugin, device, null);
            var info = ZalvaRel.Utilities.FromTask<IUdDeviceInfo>(() => connector.ProbeAsync(), null);
            // A null probe result gives no device info, so the opened entry's registration and
            // handle are released and it is never added to the list.
            if (info == null)
            {
                Trace.Write(string.Format(ResourceStrings.GetString(423590904), deviceName));
                device.Unregister();
                device.CloseHandle();
                return;
            }

            Trace.Write(string.Format(ResourceStrings.GetString(423590850), deviceName, info.DisplayIdentifier));
            device.SetProbeInfo(info);
            lock (_devices)
            {
                _devices.Add(device);
            }
            RaiseDeviceEvent(DeviceAdded, device);
        }
        catch (Exception ex)
        {
            if (_failureLog.LogOn)
            {
                _failureLog.Write(string.Format(ResourceStrings.GetString(423590676), deviceName, arrivalTick, ex));
            }

            Trace.Write(string.Format(ResourceStrings.GetString(423590740), ex));
        }

        Trace.Write(string.Format(ResourceStrings.GetString(423590579), deviceName));
    }
}
