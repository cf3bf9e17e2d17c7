using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Sockets;

using RalroLin.Api;
using UdPluginApi.Utilities;
using UdPluginApi.Plugin;
using ZalvaRel;
using ZalvaRel.IoC;
using ZalvaRel.Settings;

/// <summary>
/// Exposes the modem server entries of ServiceSettings as ModemInfo objects and passes reload
/// requests on to an action supplied by the caller. Both GetEnumerator forms share one iterator. It
/// reads settings.ModemServers anew on each enumeration, yields nothing when the list is null and
/// skips null entries.
/// </summary>
internal sealed class ModemServerEnumerable : IActionNotifier, IEnumerable<ModemInfo>
{
    private readonly ServiceSettings m_settings;
    private readonly Action m_handler;

    internal ModemServerEnumerable(ServiceSettings settings, Action handler)
    {
        m_settings = settings;
        m_handler = handler;
    }

    IEnumerator<ModemInfo> IEnumerable<ModemInfo>.GetEnumerator()
    {
        return EnumerateServers();
    }

    System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
    {
        return EnumerateServers();
    }

    void IActionNotifier.ReloadServers()
    {
        // Runs the handler given to the constructor, synchronously on the caller's thread.
        m_handler();
    }

    private IEnumerator<ModemInfo> EnumerateServers()
    {
        foreach (var info in m_settings.ModemServers ?? Enumerable.Empty<ModemServerSettings>())
        {
            if (info != null)
                yield return new ModemServerItem(info);
        }
    }

    /// <summary>
    /// Each accessor reads the wrapped settings object on every call rather than copying values;
    /// note the mapping, e.g. Index returns BaudRate, Provider returns PluginParameters and Label
    /// returns NetworkId.
    /// </summary>
    private sealed class ModemServerItem : ModemInfo
    {
        private readonly ModemServerSettings UdContext;

        internal ModemServerItem(ModemServerSettings settings)
        {
            UdContext = settings;
        }

        public string PortName() => UdContext.SerialPort;

        public string Description() => UdContext.Description;

        public Guid Identifier() => UdContext.PluginType;

        public string Provider() => UdContext.PluginParameters;

        public int Index() => UdContext.BaudRate;

        public IEnumerable<string> Names() => UdContext.InitString;

        public System.IO.Ports.Parity Parity() => UdContext.Parity;

        public string Label() => UdContext.NetworkId;

        public System.IO.Ports.StopBits StopBits() => UdContext.StopBits;
    }
}
