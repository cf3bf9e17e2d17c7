/*
 * Watches for USB device arrival and removal through an invisible window that receives
 * WM_DEVICECHANGE broadcasts, and wraps devices as serial-style connections. The constructor
 * creates the window handle and registers for device-interface notifications. EnumerateDevices
 * walks the devices already present and queues a thread-pool probe for each device path. Each
 * DeviceEntry opens its device or the COM port found for it, keeps an asynchronous read loop
 * running, and can register a per-handle notification against the owner window. The shared
 * connections list is locked on itself, and the arrival and removal handler lists are swapped
 * lock-free and invoked on the thread pool.
 */
using System;
using System.Collections.Generic;
using System.Management;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;
using Ace.Communication;
using RalroLin.Api;
using UdPluginApi.Data;
using UdPluginApi.Framework;
using UdPluginApi.Plugin;
using UdPluginApi.Utilities;
using ZalvaRel;
using ZalvaRel.Extensions;
using ZalvaRel.IoC;
using ZalvaRel.Usb;
using Microsoft.Win32.SafeHandles;
using System.IO;

internal sealed partial class DeviceNotificationWindow : NativeWindow
{
    /// <summary>
    /// Byte offset of the name field inside DEV_BROADCAST_DEVICEINTERFACE, computed once per
    /// process; ReadDeviceName adds it to a broadcast pointer to reach the device path string.
    /// </summary>
    private static readonly int deviceNameOffset = Marshal.OffsetOf(typeof(NativeMethods.DEV_BROADCAST_DEVICEINTERFACE), StringLookup.GetString(282948818)).ToInt32();
    /// <summary>
    /// Open device connections; every add, remove or walk locks on this list itself, and
    /// DeviceEntry.Dispose removes its entry under the same lock.
    /// </summary>
    private readonly List<DeviceEntry> connections = new List<DeviceEntry>();
    private readonly IRunningPlugins runningPlugins;
    private readonly IUdFailureLog failureLog;
    private readonly ILog log;
    private readonly Guid interfaceGuid;
    /// <summary>
    /// Registration returned by RegisterDeviceNotification for the interface class;
    /// UnregisterNotification zeroes it when it is released.
    /// </summary>
    private nint notificationHandle;
    /// <summary>
    /// Set once by ReleaseResources; after that, WndProc ignores device broadcasts and
    /// EnumerateDevices throws.
    /// </summary>
    private bool isDisposed;
    /// <summary>
    /// Handler lists are replaced only through the Interlocked loops below, and they are read as a
    /// snapshot when an event is queued.
    /// </summary>
    private EventHandler<ConnectionEventArgs> deviceArrived;
    private EventHandler<ConnectionEventArgs> deviceRemoved;

    /// <summary>
    /// The window handle has to exist before registering, because device-interface notifications
    /// are addressed to that handle.
    /// </summary>
    internal DeviceNotificationWindow(IRunningPlugins runningPlugins, IUdFailureLog failureLog, ILog log)
    {
        this.runningPlugins = runningPlugins;
        this.failureLog = failureLog;
        this.log = log;
        this.interfaceGuid = NativeMethods.DEVINTERFACE_USB_DEVICE;
        this.CreateHandle(new CreateParams());
        this.notificationHandle = RegisterInterfaceNotification(this.Handle, this.interfaceGuid);
    }
    ~DeviceNotificationWindow()
    {
        this.ReleaseResources(false);
    }
    /// <summary>
    /// Lock-free add: it reads the current list, builds a combined one, and publishes it only if
    /// the field still holds the list that was read. If another thread changed the field in
    /// between, CompareExchange returns the newer list and the loop retries from that list.
    /// </summary>
    internal void AddArrivedHandler(EventHandler<ConnectionEventArgs> handler)
    {
        EventHandler<ConnectionEventArgs> hl;
        EventHandler<ConnectionEventArgs> obj = this.deviceArrived;
        do
        {
            hl = obj;
            var hl2 = (EventHandler<ConnectionEventArgs>) Delegate.Combine(hl, handler);
            obj = Interlocked.CompareExchange(ref this.deviceArrived, hl2, hl);
        } while (!ReferenceEquals(obj, hl));
    }
    /// <summary>
    /// Same retry loop as AddArrivedHandler; removing a handler that is not in the list leaves the
    /// list unchanged, and removing the last one leaves the field null.
    /// </summary>
    internal void RemoveArrivedHandler(EventHandler<ConnectionEventArgs> handler)
    {
        EventHandler<ConnectionEventArgs> hl;
        EventHandler<ConnectionEventArgs> obj = this.deviceArrived;
        do
        {
            hl = obj;
            var hl2 = (EventHandler<ConnectionEventArgs>) Delegate.Remove(hl, handler);
            obj = Interlocked.CompareExchange(ref this.deviceArrived, hl2, hl);
        } while (!ReferenceEquals(obj, hl));
    }
    /// <summary>
    /// Same compare-and-swap loop, applied to the removal handler list.
    /// </summary>
    internal void AddRemovedHandler(EventHandler<ConnectionEventArgs> handler)
    {
        EventHandler<ConnectionEventArgs> hl;
        EventHandler<ConnectionEventArgs> obj = this.deviceRemoved;
        do
        {
            hl = obj;
            var hl2 = (EventHandler<ConnectionEventArgs>) Delegate.Combine(hl, handler);
            obj = Interlocked.CompareExchange(ref this.deviceRemoved, hl2, hl);
        } while (!ReferenceEquals(obj, hl));
    }
    internal void RemoveRemovedHandler(EventHandler<ConnectionEventArgs> handler)
    {
        EventHandler<ConnectionEventArgs> hl;
        EventHandler<ConnectionEventArgs> obj = this.deviceRemoved;
        do
        {
            hl = obj;
            var hl2 = (EventHandler<ConnectionEventArgs>) Delegate.Remove(hl, handler);
            obj = Interlocked.CompareExchange(ref this.deviceRemoved, hl2, hl);
        } while (!ReferenceEquals(obj, hl));
    }
    /// <summary>
    /// Walks each present device with the watched interface class and queues one probe per device
    /// path on the thread pool; the probes run independently of this loop, so no device is opened
    /// here.
    /// </summary>
    internal void EnumerateDevices()
    {
        if (this.isDisposed)
        {
            throw new ObjectDisposedException(StringLookup.GetString(282948802));
        }

        Guid interfaceClass = this.interfaceGuid;
        IntPtr deviceInfoSet = IntPtr.Zero;
        try
        {
            // Flags 18 combine DIGCF_PRESENT and DIGCF_DEVICEINTERFACE, so only devices that are
            // currently attached and expose the interface GUID are listed.
            deviceInfoSet = NativeMethods.SetupDiGetClassDevs(ref interfaceClass, null, IntPtr.Zero, 18);
            if (deviceInfoSet == IntPtr.Zero)
            {
                Marshal.ThrowExceptionForHR(Marshal.GetHRForLastWin32Error());
            }
            int detailSize = Marshal.SizeOf(typeof(NativeMethods.SP_DEVICE_INTERFACE_DETAIL_DATA));
            int pathOffset = Marshal.OffsetOf(typeof(NativeMethods.SP_DEVICE_INTERFACE_DETAIL_DATA), StringLookup.GetString(282948862)).ToInt32();
            int index = 0;
            while (true)
            {
                // A fresh probe for each index carries this window and the tick count at
                // discovery; the probe built on the final pass is dropped when enumeration ends.
                PresentDeviceProbe entry = new PresentDeviceProbe();
                entry.watcher = this;
                entry.createdTick = Environment.TickCount;
                NativeMethods.SP_DEVICE_INTERFACE_DATA interfaceData = default(NativeMethods.SP_DEVICE_INTERFACE_DATA);
                interfaceData.cbSize = Marshal.SizeOf(interfaceData);
                if (!NativeMethods.SetupDiEnumDeviceInterfaces(deviceInfoSet, IntPtr.Zero, ref interfaceClass, index, ref interfaceData))
                {
                    // 259 is ERROR_NO_MORE_ITEMS, the normal end of the list; any other error code
                    // is turned into an exception, and the outer finally still destroys the info
                    // set.
                    if (Marshal.GetLastWin32Error() == 259)
                    {
                        break;
                    }
                    Marshal.ThrowExceptionForHR(Marshal.GetHRForLastWin32Error());
                }
                int requiredSize = 0;
                // The first call passes no buffer only to learn requiredSize, so
                // ERROR_INSUFFICIENT_BUFFER (122) is the expected failure here.
                if (!NativeMethods.SetupDiGetDeviceInterfaceDetail(deviceInfoSet, ref interfaceData, IntPtr.Zero, 0, ref requiredSize, IntPtr.Zero) && Marshal.GetLastWin32Error() != 122)
                {
                    Marshal.ThrowExceptionForHR(Marshal.GetHRForLastWin32Error());
                }
                IntPtr detailBuffer = IntPtr.Zero;
                try
                {
                    detailBuffer = Marshal.AllocHGlobal(requiredSize);
                    // cbSize has to hold the size of the fixed structure, not the size of the
                    // whole buffer.
                    Marshal.WriteInt32(detailBuffer, detailSize);
                    if (!NativeMethods.SetupDiGetDeviceInterfaceDetail(deviceInfoSet, ref interfaceData, detailBuffer, requiredSize, ref requiredSize, IntPtr.Zero))
                    {
                        // 1784 is ERROR_INVALID_USER_BUFFER, returned when cbSize does not match
                        // what the API expects in this process; the retry uses the path offset
                        // plus one character instead.
                        if (Marshal.GetLastWin32Error() != 1784)
                        {
                            Marshal.ThrowExceptionForHR(Marshal.GetHRForLastWin32Error());
                        }
                        // Example: with the path at offset 4 and 2-byte characters, cbSize becomes
                        // 6. detailSize keeps the new value, so later devices in the loop start
                        // with the size that worked.
                        detailSize = pathOffset + Marshal.SystemDefaultCharSize;
                        Marshal.WriteInt32(detailBuffer, detailSize);
                        if (!NativeMethods.SetupDiGetDeviceInterfaceDetail(deviceInfoSet, ref interfaceData, detailBuffer, requiredSize, ref requiredSize, IntPtr.Zero))
                        {
                            Marshal.ThrowExceptionForHR(Marshal.GetHRForLastWin32Error());
                        }
                    }
                    // The path is copied into a managed string before the finally frees the
                    // buffer, so the queued probe holds no pointer into unmanaged memory.
                    entry.instanceId = Marshal.PtrToStringAuto(new IntPtr(detailBuffer.ToInt64() + (long)pathOffset));
                    ThreadPool.QueueUserWorkItem(new WaitCallback(entry.Run));
                }
                finally
                {
                    // FreeHGlobal does nothing for IntPtr.Zero, so this also covers a failed
                    // allocation.
                    Marshal.FreeHGlobal(detailBuffer);
                }
                index++;
            }
        }
        finally
        {
            if (deviceInfoSet != IntPtr.Zero)
            {
                NativeMethods.SetupDiDestroyDeviceInfoList(deviceInfoSet);
            }
        }
    }
    /// <summary>
    /// 0x219 is WM_DEVICECHANGE; it is dispatched only while the window is not disposed, and every
    /// message still reaches the base window procedure.
    /// </summary>
    protected override void WndProc(ref Message m)
    {
        if (m.Msg == /*WM_DEVICECHANGE*/0x219 && !this.isDisposed)
        {
            this.HandleDeviceBroadcast(ref m);
        }
        base.WndProc(ref m);
    }
    /// <summary>
    /// Registers the window for events on any device exposing the given interface class. Device
    /// type 5 is DBT_DEVTYP_DEVICEINTERFACE, and flags 0 send notifications to a window handle. The
    /// unmanaged copy of the filter is freed whether registration succeeds or throws.
    /// </summary>
    private static IntPtr RegisterInterfaceNotification(IntPtr handle, Guid guid)
    {
        NativeMethods.DEV_BROADCAST_DEVICEINTERFACE broadcastInterface = default(NativeMethods.DEV_BROADCAST_DEVICEINTERFACE);
        broadcastInterface.dbcc_size = Marshal.SizeOf(typeof(NativeMethods.DEV_BROADCAST_DEVICEINTERFACE));
        broadcastInterface.dbcc_devicetype = 5;
        broadcastInterface.dbcc_classguid = guid;
        IntPtr buffer = IntPtr.Zero;
        try
        {
            buffer = Marshal.AllocHGlobal(broadcastInterface.dbcc_size);
            Marshal.StructureToPtr(broadcastInterface, buffer, true);
            IntPtr registration = NativeMethods.RegisterDeviceNotification(handle, buffer, 0);
            if (registration == IntPtr.Zero)
            {
                Marshal.ThrowExceptionForHR(Marshal.GetHRForLastWin32Error());
            }
            return registration;
        }
        finally
        {
            Marshal.FreeHGlobal(buffer);
        }
    }
    /// <summary>
    /// Works like RegisterInterfaceNotification but filters on one open file handle (type 6,
    /// DBT_DEVTYP_HANDLE), so the window receives events for that specific handle.
    /// </summary>
    private static IntPtr RegisterHandleNotification(IntPtr handle, IntPtr fileHandle)
    {
        NativeMethods.DEV_BROADCAST_HANDLE dev_BROADCAST_HANDLE = default(NativeMethods.DEV_BROADCAST_HANDLE);
        dev_BROADCAST_HANDLE.dbch_size = Marshal.SizeOf(typeof(NativeMethods.DEV_BROADCAST_HANDLE));
        dev_BROADCAST_HANDLE.dbch_devicetype = 6;
        dev_BROADCAST_HANDLE.dbch_handle = fileHandle;
        IntPtr buffer = IntPtr.Zero;
        try
        {
            buffer = Marshal.AllocHGlobal(dev_BROADCAST_HANDLE.dbch_size);
            Marshal.StructureToPtr(dev_BROADCAST_HANDLE, buffer, true);
            IntPtr registration = NativeMethods.RegisterDeviceNotification(handle, buffer, 0);
            if (registration == IntPtr.Zero)
            {
                Marshal.ThrowExceptionForHR(Marshal.GetHRForLastWin32Error());
            }
            return registration;
        }
        finally
        {
            Marshal.FreeHGlobal(buffer);
        }
    }
    /// <summary>
    /// Clears the caller's field before unregistering, so a second call passes zero instead of a
    /// stale registration.
    /// </summary>
    private static void UnregisterNotification(ref nint hDevNotify)
    {
        nint registration = hDevNotify;
        hDevNotify = IntPtr.Zero;
        NativeMethods.UnregisterDeviceNotification(registration);
    }
    /// <summary>
    /// Reads the path at deviceNameOffset; the header is read but its device type is not checked,
    /// so lParam has to point at a DEV_BROADCAST_DEVICEINTERFACE.
    /// </summary>
    private static string ReadDeviceName(IntPtr lParam)
    {
        _ = (NativeMethods.DEV_BROADCAST_HDR)Marshal.PtrToStructure(lParam, typeof(NativeMethods.DEV_BROADCAST_HDR));
        return Marshal.PtrToStringAuto(new IntPtr(lParam.ToInt64() + (long)deviceNameOffset));
    }
    /// <summary>
    /// Asks the plugin's IUdUsb service whether it handles the probe id. Returns false when IUdUsb
    /// is missing or null, or when IUdProbe cannot be resolved. An exception from Recognize is
    /// written to the failure log when that log is on, then to the general log, and the method also
    /// returns false.
    /// </summary>
    private static bool RecognizeDevice(IUdFailureLog failureLog, ILog log, PluginData data, string probeId)
    {
        IUdUsb usb;
        IUdProbe probe;
        if (!ServiceProviderExtensions.TryResolve<IUdUsb>(data, out usb) || usb == null || !ServiceProviderExtensions.TryResolve<IUdProbe>(data, out probe))
        {
            return false;
        }
        try
        {
            return usb.Recognize(probeId);
        }
        catch (Exception ex)
        {
            if (failureLog.LogOn)
            {
                failureLog.Write(string.Format(StringLookup.GetString(282948841), data, probeId, ex));
            }
            LogExtensions.LogException(log, 13114624, ex);
            return false;
        }
    }
    /// <summary>
    /// The caller passes a snapshot of an event field, and when it has no subscribers (null)
    /// nothing is queued. Handlers run on a thread-pool thread, not on the window thread that
    /// received the broadcast.
    /// </summary>
    private void QueueHandlerInvocation(EventHandler<ConnectionEventArgs> handler, DeviceEntry conn)
    {
        HandlerInvocation invocation = new HandlerInvocation();
        invocation.handler = handler;
        invocation.watcher = this;
        invocation.connection = conn;
        if (invocation.handler != null)
        {
            ThreadPool.QueueUserWorkItem(new WaitCallback(invocation.Invoke));
        }
    }
    /// <summary>
    /// Runs at most once, and the flag is set first so WndProc stops handling broadcasts. Under the
    /// list lock, each entry has its stream closed and its handle notification dropped, then the
    /// list is cleared. No removal event is raised here. A later Dispose of a cleared entry finds
    /// nothing to remove, so it raises none either. The interface registration is released last.
    /// </summary>
    private void ReleaseResources(bool disposing)
    {
        if (!this.isDisposed)
        {
            this.isDisposed = true;
            lock (this.connections)
            {
                foreach (DeviceEntry connection in this.connections)
                {
                    connection.CloseStreams();
                    connection.UnregisterNotifications();
                }
                this.connections.Clear();
            }
            UnregisterNotification(ref this.notificationHandle);
        }
    }
    private sealed partial class DeviceEntry : AbstractCommunicationChannel, IUdConnection, IIsUsb, IUdDefaultParameters
    {
        private readonly DeviceNotificationWindow owner;
        private readonly string devicePath;
        private readonly PluginData pluginData;
        /// <summary>
        /// Opened in the constructor, either on the device path or on its COM port; CloseStreams
        /// marks it invalid after the stream is closed.
        /// </summary>
        private readonly SafeFileHandle portHandle;
        private readonly Stream stream;
        /// <summary>
        /// Handle-notification registration; it is zero until RegisterNotifications runs and again
        /// after UnregisterNotifications.
        /// </summary>
        private nint handleValue = IntPtr.Zero;
        /// <summary>
        /// Set at the start of Dispose so the read callback ends its loop quietly instead of
        /// forwarding the errors caused by closing the stream.
        /// </summary>
        private bool isDisposing;
        private IUdDeviceInfo deviceInfo;
        /// <summary>
        /// Opens the device for exclusive read/write and configures it as a serial port. If WMI
        /// finds a COM port under a serial enumerator bus for this device, the first such port is
        /// opened with overlapped I/O only. Otherwise, the device path itself is opened with the
        /// write-through, overlapped and unbuffered flags.
        /// </summary>
        internal DeviceEntry(DeviceNotificationWindow hd, string ip, PluginData pd)
        {
            var lpFileName = ip;
            var flag = NativeMethods.FileAttributes.FILE_FLAG_WRITE_THROUGH | NativeMethods.FileAttributes.FILE_FLAG_OVERLAPPED | NativeMethods.FileAttributes.FILE_FLAG_NO_BUFFERING;
            var devices = QueryPortNames(UsbDevice.FindDevices(ip, NativeMethods.GUID_DEVINTERFACE_SERENUM_BUS_ENUMERATOR));
            if (devices.Length > 0)
            {
                lpFileName = StringLookup.GetString(282949471) + devices[0];
                flag = NativeMethods.FileAttributes.FILE_FLAG_OVERLAPPED;
            }
            this.owner = hd;
            this.devicePath = ip;
            this.pluginData = pd;
            this.portHandle = NativeMethods.CreateFile(lpFileName, NativeMethods.FileAccess.GENERIC_READ | NativeMethods.FileAccess.GENERIC_WRITE, NativeMethods.FileShare.None, IntPtr.Zero, NativeMethods.CreationDisposition.OPEN_EXISTING, flag, IntPtr.Zero);
            var dCB = default(NativeMethods.DCB);
            // Starts from the current settings and changes only the frame: 8 data bits, StopBits 0
            // (one stop bit) and Parity 0 (none).
            NativeMethods.GetCommState(this.portHandle, ref dCB);
            dCB.DCBlength = (uint)Marshal.SizeOf(dCB);
            dCB.ByteSize = 8;
            dCB.StopBits = 0;
            dCB.Parity = 0;
            dCB.Flags = 4113u;
            NativeMethods.SetCommState(this.portHandle, ref dCB);
            // EscapeCommFunction codes 5 and 3 are SETDTR and SETRTS, raising both lines after the
            // state is applied.
            NativeMethods.EscapeCommFunction(this.portHandle, 5);
            NativeMethods.EscapeCommFunction(this.portHandle, 3);
            IUdDefaultParameters param;
            // A read interval timeout is set only when the default parameters, taken from the
            // plugin if it provides them, give a value above zero; every other timeout field stays
            // zero.
            if (new DefaultParameters(new IUdDefaultParameters[1] {
                ServiceProviderExtensions.TryResolve<IUdDefaultParameters>(pd, out param) ? param : null
            }).UsbCommReadInternalTimeout is uint num && num > 0)
            {
                var commtimeouts = default(NativeMethods.COMMTIMEOUTS);
                commtimeouts.ReadIntervalTimeout = num;
                NativeMethods.SetCommTimeouts(this.portHandle, ref commtimeouts);
            }
            // Buffer size 1 with async true sends each read and write straight through to the
            // overlapped handle.
            this.stream = new FileStream(this.portHandle, FileAccess.ReadWrite, 1, true);
            byte[] array = new byte[4096];
            // Starts the read loop; the 4096-byte array travels as the async state and is reused
            // by every later read in OnReadCompleted.
            this.stream.BeginRead(array, 0, array.Length, this.OnReadCompleted, array);
        }
        object IUdConnection.Channel => this;
        string IUdConnection.Parameters => null;
        UdConnectionType IUdConnection.Type => UdConnectionType.Client;
        UdConnectionMode IUdConnection.Mode => UdConnectionMode.Stream;
        bool IUdConnection.IsReliable => false;
        int IUdConnection.Speed => 12000000;
        int IUdConnection.Delay => 0;
        internal string GetDevicePath()
        {
            return this.devicePath;
        }
        internal PluginData GetPluginData()
        {
            return this.pluginData;
        }
        internal nint GetHandleValue()
        {
            return this.handleValue;
        }
        public IUdDeviceInfo ProbeInfo => this.deviceInfo;
        internal void SetProbeInfo(IUdDeviceInfo deviceInfo)
        {
            this.deviceInfo = deviceInfo;
        }
        /// <summary>
        /// Disconnecting closes the stream and handle but leaves the entry in the owner's list;
        /// only Dispose removes it and raises the removal event.
        /// </summary>
        void IUdConnection.Disconnect()
        {
            this.CloseStreams();
        }
        /// <summary>
        /// Turns the asynchronous write into a blocking call. The lock on result is held when
        /// BeginWrite starts, and OnWriteCompleted has to take the same lock to pulse. So even a
        /// write that completes at once cannot pulse before Monitor.Wait releases the lock. An
        /// IOException stored by the callback is rethrown here with its stack trace kept; other
        /// errors go to ForwardException and Write returns normally.
        /// </summary>
        public override void Write(byte[] data, int offset, int count)
        {
            WriteResult result = new WriteResult();
            lock (result)
            {
                this.stream.BeginWrite(data, offset, count, OnWriteCompleted, result);
                Monitor.Wait(result);
            }
            Exception ex = result.GetError();
            if (ex != null)
            {
                ExceptionExtensions.PreserveStackTrace(ex);
                throw ex;
            }
        }
        /// <summary>
        /// Needs the port opened by the constructor and an owner window with a handle; events for
        /// this port handle are then delivered to the owner's WndProc.
        /// </summary>
        internal void RegisterNotifications()
        {
            this.handleValue = DeviceNotificationWindow.RegisterHandleNotification(this.owner.Handle, this.portHandle.DangerousGetHandle());
        }
        internal void UnregisterNotifications()
        {
            DeviceNotificationWindow.UnregisterNotification(ref this.handleValue);
        }
        /// <summary>
        /// Closes the stream, then marks the SafeFileHandle invalid so it does not close the handle
        /// a second time.
        /// </summary>
        internal void CloseStreams()
        {
            this.stream.Close();
            this.portHandle.SetHandleAsInvalid();
        }
        /// <summary>
        /// Order matters: isDisposing is set first so the read callback swallows errors from the
        /// closing stream. The removal event is queued only when this call actually took the entry
        /// out of the list. So disposing twice, or disposing after ReleaseResources cleared the
        /// list, raises no second event.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            try
            {
                this.isDisposing = true;
                if (disposing)
                {
                    this.CloseStreams();
                    this.UnregisterNotifications();
                    bool removed;
                    lock (this.owner.connections)
                        removed = this.owner.connections.Remove(this);
                    if (removed)
                    {
                        this.owner.QueueHandlerInvocation(this.owner.deviceRemoved, this);
                    }
                }
            }
            finally
            {
                base.Dispose(disposing);
            }
        }
        /// <summary>
        /// For each address, rewrites it with a looked-up replacement, runs the formatted WMI
        /// query, and collects every string value of the looked-up property. Results keep query
        /// order, and the array is empty when nothing matches.
        /// </summary>
        private static string[] QueryPortNames(string[] addresses)
        {
            List<string> list = new List<string>();
            foreach (string text in addresses)
            {
                string search = text.Replace(StringLookup.GetString(282949440), StringLookup.GetString(282949448));
                ManagementObjectSearcher obj = new ManagementObjectSearcher(string.Format(StringLookup.GetString(282949491), search));
                foreach (ManagementBaseObject managementBaseObject in obj.Get())
                {
                    PropertyData propertyData = managementBaseObject.Properties[StringLookup.GetString(282948795)];
                    if (propertyData != null && propertyData.Value is string item)
                    {
                        list.Add(item);
                    }
                }
            }
            return list.ToArray();
        }
        /// <summary>
        /// Completes one read, hands the bytes to DataReceived, then starts the next read on the
        /// same array, so one read is pending at a time. While disposing, any error ends the loop
        /// silently. Otherwise the error is forwarded and the next read is still attempted.
        /// </summary>
        private void OnReadCompleted(IAsyncResult ar)
        {
            byte[] array = (byte[])ar.AsyncState;
            try
            {
                int count = this.stream.EndRead(ar);
                base.DataReceived(array, 0, count);
            }
            catch (Exception e)
            {
                if (this.isDisposing)
                {
                    return;
                }
                base.ForwardException(e);
            }
            try
            {
                this.stream.BeginRead(array, 0, array.Length, this.OnReadCompleted, array);
            }
            catch (Exception e2)
            {
                if (this.isDisposing)
                {
                    return;
                }
                base.ForwardException(e2);
            }
        }
        /// <summary>
        /// Only an IOException is kept for Write to rethrow; other exceptions are forwarded. The
        /// pulse sits in finally, so the waiting Write wakes on success and on failure alike.
        /// </summary>
        private void OnWriteCompleted(IAsyncResult ar)
        {
            WriteResult result = ar.AsyncState as WriteResult;
            try
            {
                this.stream.EndWrite(ar);
            }
            catch (IOException ex)
            {
                result.SetError(ex);
            }
            catch (Exception e)
            {
                base.ForwardException(e);
            }
            finally
            {
                lock (result)
                {
                    Monitor.Pulse(result);
                }
            }
        }
        /// <summary>
        /// Answers one looked-up parameter name with a fixed looked-up value; any other name yields
        /// null.
        /// </summary>
        string IUdDefaultParameters.this[string name] => name == StringLookup.GetString(282940618) ? StringLookup.GetString(282948776) : null;
        internal sealed partial class WriteResult
        {
            /// <summary>
            /// Set by OnWriteCompleted and read by Write after it wakes; null means the write
            /// succeeded.
            /// </summary>
            private IOException writeError;
        }
    }
    private sealed partial class PresentDeviceProbe
    {
        /// <summary>
        /// Tick count taken when EnumerateDevices built this probe, before the device path was
        /// read.
        /// </summary>
        public int createdTick;
        /// <summary>
        /// Device interface path copied from the detail buffer.
        /// </summary>
        public string instanceId;
        public DeviceNotificationWindow watcher;
    }
    private sealed class PendingNotification
    {
        public DeviceNotificationWindow watcher;
        public string path;
        public int tickCount;
    }
    private sealed class ProbeContext
    {
        public DeviceNotificationWindow watcher;
        public string deviceId;
    }
    private sealed class HandleBuffer
    {
        public NativeMethods.DEV_BROADCAST_HANDLE broadcastHandle;
    }
    private sealed partial class HandlerInvocation
    {
        /// <summary>
        /// Snapshot of the event list taken when the invocation was queued, so later subscriptions
        /// do not change this delivery.
        /// </summary>
        public EventHandler<ConnectionEventArgs> handler;
        public DeviceNotificationWindow watcher;
        public DeviceNotificationWindow.DeviceEntry connection;
    }
}
