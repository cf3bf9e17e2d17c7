/// <summary>
/// Looks up device information.
/// </summary>
internal interface IDeviceInfoLookup
{
    /// <summary>
    /// Returns information for the device with the given identifier.
    /// </summary>
    IDeviceInfo GetInfo(int identifier);
}
