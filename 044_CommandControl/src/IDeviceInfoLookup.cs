/// <summary>
/// Looks up device information.
/// </summary>
internal interface IDeviceInfoLookup
{
    /// <summary>
    /// Returns information for the device with the given identifier.
    /// </summary>
    IDeviceInfo GetInfo(int identifier);

    /// <summary>
    /// The identifiers of the devices it knows (the range test's cameras when none is chosen).
    /// </summary>
    int[] GetCameraIds();
}
