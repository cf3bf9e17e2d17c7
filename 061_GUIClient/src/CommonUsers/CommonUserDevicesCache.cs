using System.Collections.Generic;

namespace GUIClient.CommonUsers
{
    /// <summary>
    /// The customer's panels (panel identifier, plug-in identifier) as read at a given stamp of the
    /// customer's common users settings. A new cache has stamp -1, which no stored stamp matches.
    /// </summary>
    internal sealed class CommonUserDevicesCache
    {
        internal CommonUserDevicesCache()
            : this(-1, new List<KeyValuePair<int, int>>())
        {
        }

        internal CommonUserDevicesCache(int stamp, ICollection<KeyValuePair<int, int>> devices)
        {
            this.Stamp = stamp;
            this.Devices = devices;
        }

        internal int Stamp { get; }

        internal ICollection<KeyValuePair<int, int>> Devices { get; }
    }
}
