using UdPluginApi.Data;

/// <summary>
/// The NativeManagerInfo is used to identify the base resources associated with the device.
/// </summary>
internal sealed class NativeManagerInfo : UdNativeManagerInfo
{
    #region Internal Constructors

    /// <summary>
    /// Uses the same format id that the export manager matches for device configurations and
    /// backups.
    /// </summary>
    internal NativeManagerInfo() : base(CdcDeviceConfigFormatInfo.FormatId, "Spectra-Cap")
    {
    }

    #endregion
}
