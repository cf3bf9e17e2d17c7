// LookupTables, moved out of FunctionValidator.cs (whose FunctionValidator stays out) so IocExtensions' IDeviceResolver builds.
using System;
using System.Collections.Generic;
using ZENBEZA.Utilities;
using ZalvaRel.Configuration;

internal sealed class LookupTables : IDeviceResolver
{
    private readonly IDictionary<ELocation, string> locationConfigNames = new Dictionary<ELocation, string>
    {
        {
            ELocation.DIGITAL_IN_JUMPERS_1_8,
            StringTable.GetString2(908974394)
        },
        {
            ELocation.DIGITAL_IN_JUMPERS_1_4,
            StringTable.GetString2(908974797)
        },
        {
            ELocation.DIGITAL_OUT_JUMPERS_1_4,
            StringTable.GetString2(908974800)
        },
        {
            ELocation.DIGITAL_OUT_JUMPERS_5_8,
            StringTable.GetString2(908974819)
        },
        {
            ELocation.DIGITAL_OUT_JUMPERS_9_16,
            StringTable.GetString2(908974836)
        },
        {
            ELocation.BROADCAST_SWITCHES,
            StringTable.GetString2(908974725)
        }
    };

    private readonly IDictionary<ZENBEZADevices, string> deviceConfigNames = new Dictionary<ZENBEZADevices, string>
    {
        {
            ZENBEZADevices.Spirix,
            StringTable.GetString2(908904653)
        },
        {
            ZENBEZADevices.SyncSwitcher,
            StringTable.GetString2(908904701)
        },
        {
            ZENBEZADevices.IEEE1394_AV,
            StringTable.GetString2(908904540)
        },
        {
            ZENBEZADevices.Virtual_HDCAM_SR,
            StringTable.GetString2(908904619)
        },
        {
            ZENBEZADevices.COM_221,
            StringTable.GetString2(908904513)
        },
        {
            ZENBEZADevices.ives_GPIInterface_1_,
            StringTable.GetString2(908904534)
        },
        {
            ZENBEZADevices.VLevel,
            StringTable.GetString2(908904638)
        }
    };

    private readonly IDictionary<ZENBEZADevices, Func<int, bool>> deviceIndexFilters = new Dictionary<ZENBEZADevices, Func<int, bool>>
    {
        {
            ZENBEZADevices.IEEE1394_AV,
            IsIeeeAvIndex
        },
        {
            ZENBEZADevices.Virtual_HDCAM_SR,
            IsHdcamIndex
        },
        {
            ZENBEZADevices.COM_221,
            IsComIndex
        },
        {
            ZENBEZADevices.VLevel,
            IsVideoLevelIndex
        }
    };

    private readonly HashSet<string> jumperIds = new HashSet<string>
    {
        StringTable.GetString2(908974742),
        StringTable.GetString2(908974744),
        StringTable.GetString2(908974762),
        StringTable.GetString2(908974780),
        StringTable.GetString2(908974670),
        StringTable.GetString2(908974672)
    };

    bool IDeviceResolver.TryResolve(ELocation location, out string configNameId)
    {
        return locationConfigNames.TryGetValue(location, out configNameId);
    }

    bool IDeviceResolver.TryResolve(ZENBEZADevices device, out string configNameId)
    {
        return deviceConfigNames.TryGetValue(device, out configNameId);
    }

    bool IDeviceResolver.TryResolve(ZENBEZADevices device, out Func<int, bool> func)
    {
        return deviceIndexFilters.TryGetValue(device, out func);
    }

    bool IDeviceResolver.TryResolve(string jumperId)
    {
        return jumperIds.Contains(jumperId);
    }

    private static bool IsIeeeAvIndex(int id)
    {
        return id == 3 || id == 7 || id == 4;
    }

    private static bool IsHdcamIndex(int id)
    {
        return id == 4;
    }

    private static bool IsComIndex(int id)
    {
        return id == 5 || id == 8 || id == 10;
    }

    private static bool IsVideoLevelIndex(int id)
    {
        return id == 5;
    }
}
