/*
 * Presents the OH server entries of ServiceSettings as OhServerItemBase items, each wrapping one
 * settings object. The list is read again on each enumeration; a null list yields nothing and null
 * entries are skipped.
 */
using System.Collections.Generic;
using System.Linq;
using System.Net.Sockets;

using UdPluginApi.Utilities;
using UdPluginApi.Plugin;

using RalroLin.Api;
using ZalvaRel;
using ZalvaRel.IoC;
using ZalvaRel.Settings;

internal sealed class OhServerEnumerable : OhServerCollectionBase, IEnumerable<OhServerItemBase>
{
    private readonly ServiceSettings m_settings;

    internal OhServerEnumerable(ServiceSettings settings)
    {
        m_settings = settings;
    }

    IEnumerator<OhServerItemBase> IEnumerable<OhServerItemBase>.GetEnumerator()
    {
        return EnumerateServers();
    }

    System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
    {
        return EnumerateServers();
    }

    private IEnumerator<OhServerItemBase> EnumerateServers()
    {
        foreach (var info in m_settings.OHServers ?? Enumerable.Empty<OHServerSettings>())
        {
            if (info != null)
                yield return new OhServerItem(info);
        }
    }

    private sealed class OhServerItem : OhServerItemBase
    {
        private readonly OHServerSettings UdContext;

        internal OhServerItem(OHServerSettings settings)
        {
            UdContext = settings;
        }

        public string Title() => UdContext.Description;

        /// <summary>
        /// Joins host and port with a colon, e.g. AppHost "srv" and AppPort 5000 give "srv:5000"; a
        /// null AppHost concatenates as empty, giving ":5000".
        /// </summary>
        public string Summary() => UdContext.AppHost + ":" + UdContext.AppPort;
    }
}
