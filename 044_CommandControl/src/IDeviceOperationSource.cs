/// <summary>
/// Source of device information and operation state.
/// </summary>
internal interface IDeviceOperationSource
{
    /// <summary>
    /// Builds a lookup over the given device set.
    /// </summary>
    IDeviceInfoLookup GetDeviceInfoLookup(IXRIREL.Utilities.ATSDevices devices);

    IDeviceStatusSource GetOperationState();

    /// <summary>
    /// Identifiers of the devices this source covers.
    /// </summary>
    int[] GetDeviceIds();
}
