/*
 * Enumerates the TCP server entries of the service settings as IServerItem wrappers. The settings
 * list is read again on every enumeration. A missing list yields nothing and null entries are
 * skipped, so each pass creates fresh wrappers over the current entries.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using ZalvaRel.Settings;

internal sealed partial class TcpServerList : ServerListBase, IEnumerable<IServerItem>
{
    private readonly ServiceSettings _settings;

    internal TcpServerList(ServiceSettings settings)
    {
        _settings = settings;
    }

    IEnumerator<IServerItem> IEnumerable<IServerItem>.GetEnumerator()
    {
        return GetServers();
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
        return GetServers();
    }

    private IEnumerator<IServerItem> GetServers()
    {
        foreach (var server in _settings.TcpServers ?? Enumerable.Empty<TcpServerSettings>())
        {
            if (server != null)
            {
                yield return new TcpServerItem(server);
            }
        }
    }

    private sealed partial class TcpServerItem : IServerItem
    {
        private readonly TcpServerSettings _settings;

        public TcpServerItem(TcpServerSettings settings)
        {
            _settings = settings;
        }
    }
}
