/*
 * Probe for device types without support: it reports discovery as unavailable, returns null from
 * Configure and throws NotSupportedException from every other operation.
 */
using System;
using UdPluginApi.Framework;
using UdPluginApi.Plugin;

/// <summary>
/// Probe used for device types that are not supported.
/// </summary>
internal sealed class UnsupportedProbe : IUdProbe
{
    /// <inheritdoc />
    bool IUdProbe.DiscoverSupported
    {
        // This is always false, whatever the device.
        get { return false; }
    }

    /// <inheritdoc />
    string IUdProbe.Configure(string connectionString, string configuration)
    {
        // Returns null instead of throwing, so callers of Configure receive no configuration.
        return null;
    }

    /// <inheritdoc />
    string IUdProbe.ConvertActivatorConfiguration(string configuration)
    {
        // Every call fails; nothing is converted, detected or found.
        throw new NotSupportedException();
    }

    /// <inheritdoc />
    IUdDeviceInfo IUdProbe.Detect(IUdConnection connection, string configuration)
    {
        throw new NotSupportedException();
    }

    /// <inheritdoc />
    int[] IUdProbe.Find(string configuration)
    {
        throw new NotSupportedException();
    }
}
