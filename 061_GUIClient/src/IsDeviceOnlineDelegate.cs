namespace GUIClient
{
    /// <summary>
    /// Tells whether a device is connected through the communication service.
    /// </summary>
    internal delegate bool IsDeviceOnlineDelegate(int deviceIdentifier);
}
