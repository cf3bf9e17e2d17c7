/*
 * Maps a fixed set of device enum values to localized display names, built once by the static
 * constructor, and looks them up in both directions or as an ordered list.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;
using EvteTix.Config;
using EvteTix.Utilities;
using ZalvaRel.Extensions;

internal sealed class DeviceNames
{
    static IDictionary<ATSDevices, string> str;

    static DeviceNames()
    {
        str = new Dictionary<ATSDevices, string>
        {
            { ATSDevices.IPlatformSupervisor, CultureResources.GetString("Dev_UdSupervisor") },
            { ATSDevices.UdLocalControler, CultureResources.GetString("Dev_UdLocalControler") },
            { ATSDevices.EVOUdSecondary, CultureResources.GetString("Dev_EVOUdSecondary") },
            { ATSDevices.SATUdCommunication, CultureResources.GetString("Dev_SATUdCommunication")},
            { ATSDevices.LOGICPD, CultureResources.GetString("Dev_LogicPD") },
            { ATSDevices.LOGICPDSIGN, CultureResources.GetString("Dev_LogicPDSign") }
        };
    }

    public static ATSDevices? FindDeviceByName(string str_)
    {
        // Reverse lookup by exact, case-sensitive text; returns null when no name matches, and
        // SingleOrDefault throws if two devices share the same localized text.
        return str.Where(x => x.Value == str_).
                   Select(x => (ATSDevices?)x.Key).SingleOrDefault();
    }

    public static string GetDeviceName(ATSDevices? id)
    {
        string res = string.Empty;
        // A null id gives the empty string, but an id missing from the map gives null, because
        // TryGetValue overwrites res with its default.
        if (id.HasValue)
            str.TryGetValue(id.Value, out res);

        return res;
    }

    public static List<string> GetDeviceNames()
    {
        // Sorted by the enum's integer value, not alphabetically.
        return str.OrderBy(x => (int)x.Key).Select(x => x.Value).ToList();
    }
}
