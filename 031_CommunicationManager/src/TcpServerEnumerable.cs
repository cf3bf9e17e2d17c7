/*
 * Presents the TCP server entries of ServiceSettings as TcpServerItemBase items. Each enumeration
 * re-reads settings.TcpServers, yields nothing when the list is null, skips null entries and
 * creates a fresh wrapper for each remaining entry.
 */
using System.Collections.Generic;
using System.Linq;
using System.Net.Sockets;

using UdPluginApi.Utilities;

using RalroLin.Api;
using ZalvaRel;
using ZalvaRel.IoC;
using ZalvaRel.Settings;

internal sealed class TcpServerEnumerable : TcpServerCollectionBase, IEnumerable<TcpServerItemBase>
{
    private readonly ServiceSettings m_settings;

    internal TcpServerEnumerable(ServiceSettings settings)
    {
        m_settings = settings;
    }


    IEnumerator<TcpServerItemBase> IEnumerable<TcpServerItemBase>.GetEnumerator()
    {
        return EnumerateServers();
    }

    System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
    {
        return EnumerateServers();
    }

    /// <summary>
    /// The iterator body runs lazily, so the settings are first read on the first MoveNext, not
    /// when GetEnumerator is called.
    /// </summary>
    private IEnumerator<TcpServerItemBase> EnumerateServers()
    {
        foreach (var info in m_settings.TcpServers ?? Enumerable.Empty<TcpServerSettings>())
        {
            if (info != null)
                yield return new TcpServerItem(info);
        }
    }

    private sealed class TcpServerItem : TcpServerItemBase
    {
        private readonly TcpServerSettings UdContext;

        public TcpServerItem(TcpServerSettings settings)
        {
            UdContext = settings;
        }

        /// <summary>
        /// Accessors read the wrapped settings on each call: Name returns Description, Identifier
        /// returns PluginType and Index returns the Port number.
        /// </summary>
        public string Name() => UdContext.Description;

        public System.Guid Identifier() => UdContext.PluginType;

        public int Index() => UdContext.Port;
    }
}
