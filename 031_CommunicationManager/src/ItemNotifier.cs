/*
 * Passes the connection handle registered for an index to the device factory. ReportProgress does
 * this only while the client monitor reports that index online. ReportProgressFor first marks the
 * given device identifier offline and then passes the handle without an online check. In both
 * methods, an index with no registered handle does nothing.
 */
using System;

internal sealed class ItemNotifier : ConnectionReleaser
{
    private readonly ClientMonitor clientMonitor;
    private readonly DeviceHandleRegistry deviceRegistry;
    private readonly DeviceFactory deviceFactory;

    internal ItemNotifier(ClientMonitor clientMonitor, DeviceHandleRegistry deviceRegistry, DeviceFactory deviceFactory)
    {
        this.clientMonitor = clientMonitor;
        this.deviceRegistry = deviceRegistry;
        this.deviceFactory = deviceFactory;
    }

    void ConnectionReleaser.ReportProgress(int index)
    {
        ConnectionHandle handle;
        // The && short-circuits, so the handle lookup happens only for an online index.
        if (clientMonitor.IsDeviceOnline(index) && deviceRegistry.TryGetDevice(index, out handle))
        {
            deviceFactory.AddDevice(handle);
        }
    }

    void ConnectionReleaser.ReportProgressFor(int index, Guid deviceIdentifier)
    {
        clientMonitor.SetDeviceOffline(deviceIdentifier);
        ConnectionHandle handle;
        if (deviceRegistry.TryGetDevice(index, out handle))
        {
            deviceFactory.AddDevice(handle);
        }
    }
}
