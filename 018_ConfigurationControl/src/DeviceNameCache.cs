/*
 * Builds, on request, a map from each CDC4Devices value to a dotted title key string.
 * CreateInstance overrides the base class hook and returns a new dictionary on each call.
 */
using System.Collections.Generic;

/// <summary>
/// Lazily created lookup of device titles.
/// </summary>
internal sealed class DeviceNameCache : SYTELOR.Utilities.Cache.LazyWeakReference<IDictionary<SYTELOR.Utilities.CDC4Devices, string>>
{
    /// <summary>
    /// Creates the lookup of device titles.
    /// </summary>
    /// <returns> The instance. </returns>
    protected override IDictionary<SYTELOR.Utilities.CDC4Devices, string> CreateInstance()
    {
        // Six entries in all. A CDC4Devices value outside these six has no entry, so an indexer
        // lookup throws KeyNotFoundException while TryGetValue returns false.
        return new System.Collections.Generic.Dictionary<SYTELOR.Utilities.CDC4Devices, string>
        {
            { SYTELOR.Utilities.CDC4Devices.CDC11, "SYTELOR.ConfigurationControl.BusAddressDeviceDropDown.Title.CDC11" },
            { SYTELOR.Utilities.CDC4Devices.CDC14, "SYTELOR.ConfigurationControl.BusAddressDeviceDropDown.Title.CDC14" },
            { SYTELOR.Utilities.CDC4Devices.CDC16, "SYTELOR.ConfigurationControl.BusAddressDeviceDropDown.Title.CDC16" },
            { SYTELOR.Utilities.CDC4Devices.CDC12, "SYTELOR.ConfigurationControl.BusAddressDeviceDropDown.Title.CDC12" },
            { SYTELOR.Utilities.CDC4Devices.CDC18, "SYTELOR.ConfigurationControl.BusAddressDeviceDropDown.Title.CDC18" },
            { SYTELOR.Utilities.CDC4Devices.Unknown, "SYTELOR.ConfigurationControl.BusAddressDeviceDropDown.Title.Unknown" },
        };
    }
}
