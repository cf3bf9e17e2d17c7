/*
 * Maps the ZENBEZA device kinds to localized names and back, using one static dictionary filled
 * from CultureResources when the type is first initialized.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZENBEZA.Config;
using ZENBEZA.Utilities;

internal sealed class ZenbezaDeviceNames
{
    public ZenbezaDeviceNames()
    {
    }

    private static IDictionary<ZENBEZADevices, string> deviceNames = new Dictionary<ZENBEZADevices, string>()
    {
        { ZENBEZADevices.TENANT, CultureResources.GetString("gateTypeTenant") },
        { ZENBEZADevices.COMMON, CultureResources.GetString("gateTypeCommon") },
        { ZENBEZADevices.VEHICLE, CultureResources.GetString("gateTypeVehicle") },
        { ZENBEZADevices.ELEVATOR, CultureResources.GetString("gateTypeElevator") },
        { ZENBEZADevices.SCANNER, CultureResources.GetString("gateTypeScanner") },
        { ZENBEZADevices.BOX, CultureResources.GetString("gateTypeBox") }
    };

    public static ZENBEZADevices? FindDeviceByName(string name)
    {
        // The lookup is an exact ordinal match on the localized name. No match gives null, and
        // SingleOrDefault throws if two kinds share the same text.
        return ZenbezaDeviceNames.deviceNames
            .Where(d => StringComparer.Ordinal.Equals(d.Value, name))
            .Select(d => (ZENBEZADevices?)d.Key)
            .SingleOrDefault();
    }

    public static string GetDeviceName(ZENBEZADevices? device)
    {
        // A null device returns this empty string. TryGetValue sets name to null for a kind
        // missing from the map, so that case returns null.
        string name = string.Empty;

        if (device.HasValue)
        {
            ZenbezaDeviceNames.deviceNames.TryGetValue(device.Value, out name);
        }

        return name;
    }
}
