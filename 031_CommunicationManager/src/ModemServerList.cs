/*
 * Presents the modem server entries of the service settings as IModemServerItem wrappers and
 * forwards change notification to a callback. Each enumeration reads the settings list afresh,
 * treats a missing list as empty and skips null entries. Callers therefore see the current
 * settings, with a new wrapper per entry every time.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using ZalvaRel.Settings;

internal sealed partial class ModemServerList : ModemServerListBase, IEnumerable<IModemServerItem>
{
    private readonly ServiceSettings _settings;
    private readonly Action _callback;

    internal ModemServerList(ServiceSettings settings, Action callback)
    {
        _settings = settings;
        _callback = callback;
    }

    IEnumerator<IModemServerItem> IEnumerable<IModemServerItem>.GetEnumerator()
    {
        return GetServers();
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
        return GetServers();
    }

    void ModemServerListBase.NotifyChanged()
    {
        // The callback is required: if a null one was passed to the constructor, this call throws.
        _callback.Invoke();
    }

    private IEnumerator<IModemServerItem> GetServers()
    {
        // The iterator body runs lazily, so ModemServers is read on the first MoveNext and not
        // when GetEnumerator is called.
        foreach (var server in _settings.ModemServers ?? Enumerable.Empty<ModemServerSettings>())
        {
            if (server != null)
            {
                yield return new ModemServerItem(server);
            }
        }
    }

    private sealed partial class ModemServerItem : IModemServerItem
    {
        private readonly ModemServerSettings _settings;

        internal ModemServerItem(ModemServerSettings settings)
        {
            _settings = settings;
        }
    }
}
