/*
 * Enumerates the OH server entries of the service settings as IOHServerItem wrappers. The settings
 * list is read again on every enumeration. A missing list yields nothing and null entries are
 * skipped, so each pass creates fresh wrappers over the current entries.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using ZalvaRel.Settings;

internal sealed partial class OHServerList : OHServerListBase, IEnumerable<IOHServerItem>
{
    private readonly ServiceSettings _settings;

    internal OHServerList(ServiceSettings settings)
    {
        _settings = settings;
    }

    IEnumerator<IOHServerItem> IEnumerable<IOHServerItem>.GetEnumerator()
    {
        return GetServers();
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
        return GetServers();
    }

    private IEnumerator<IOHServerItem> GetServers()
    {
        foreach (var server in _settings.OHServers ?? Enumerable.Empty<OHServerSettings>())
        {
            if (server != null)
            {
                yield return new OHServerItem(server);
            }
        }
    }

    private sealed partial class OHServerItem : IOHServerItem
    {
        private readonly OHServerSettings _settings;

        internal OHServerItem(OHServerSettings settings)
        {
            _settings = settings;
        }
    }
}
