namespace GUIClient
{
    /// <summary>
    /// Event codes of the application log entries written by the connected-device and service
    /// handling of the main window.
    /// </summary>
    internal enum AppEvntIds
    {
        DeviceTaken = 983153,
        ResolveDeviceException = 983154,
        ConnectDeviceException = 983155,
        AssignDeviceTaken = 983156,
        DeviceUpdateException = 983157,
        ImportDeviceTaken = 983158,
        DeviceImportException = 983159,
        CancelConnectingToService = 983160,
        CommServiceDown = 983161,
        AppExit = 983162,
        DeviceStateChanged = 983163,
    }
}
