/// <summary>
/// Asks a registered device to raise its connection state again; device number 0, unregistered
/// numbers and handles without a device are ignored.
/// </summary>
internal sealed class DeviceStateNotifier : DeviceStateTracker
{
    
    private readonly DeviceHandleRegistry deviceRegistry;
    
    internal DeviceStateNotifier(DeviceHandleRegistry deviceRegistry)
    {
        this.deviceRegistry = deviceRegistry;
    }
    
    void DeviceStateTracker.ResendConnectionState(int deviceId)
    {
        if (deviceId == 0)
        {
            return;
        }
        ConnectionHandle handle;
        if (deviceRegistry.TryGetDevice(deviceId, out handle))
        {
            handle.GetDevice()?.ConnectionStateChanged();
        }
    }
}
