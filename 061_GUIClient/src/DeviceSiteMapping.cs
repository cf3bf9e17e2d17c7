/*
 * Caches each device's site in one static dictionary shared by all callers, locking on the
 * dictionary for every access. Include and Exclude set or remove entries, Clear empties the cache,
 * and GetSite fills a missing entry from the database.
 */
using System.Collections.Generic;
using System.Linq;
using ConfigurationConfig.Customers;
using UdPluginApi.Framework;

namespace GUIClient
{
    internal static class DeviceSiteMapping
    {
        internal static void Include(int device, int? site)
        {
            lock (mapDeviceToSite)
            {
                mapDeviceToSite[device] = site;
            }
        }

        internal static void Exclude(int device)
        {
            lock (mapDeviceToSite)
            {
                mapDeviceToSite.Remove(device);
            }
        }

        /// <summary>
        /// The database read runs outside the lock, so other callers are not blocked during the
        /// query. The entry is checked again before storing, so one added in the meantime wins. A
        /// device without site info is cached as null, so later calls skip the query. Single throws
        /// unless the read returns exactly one entry.
        /// </summary>
        internal static int? GetSite(IUdDbConnectionFactory appDbFactory, int deviceIdentifier)
        {
            int? site;
            bool b;
            lock (mapDeviceToSite)
            {
                b = mapDeviceToSite.TryGetValue(deviceIdentifier, out site);
            }
            if (!b)
            {
                var siteInfo = SiteData.ReadPanelSiteList(appDbFactory, Enumerable.Repeat(deviceIdentifier, 1)).Single().Value;
                lock (mapDeviceToSite)
                {
                    if (!mapDeviceToSite.TryGetValue(deviceIdentifier, out site))
                    {
                        site = siteInfo?.Id;
                        mapDeviceToSite[deviceIdentifier] = site;
                    }
                }
            }
            return site;
        }

        internal static void Clear()
        {
            lock (mapDeviceToSite)
            {
                mapDeviceToSite.Clear();
            }
        }

        private static readonly IDictionary<int, int?> mapDeviceToSite = new Dictionary<int, int?>();
    }
}
