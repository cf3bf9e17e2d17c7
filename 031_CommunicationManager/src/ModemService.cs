using System;
using System.Collections.Generic;
using System.Linq;
using Ace.Communication;
using CommunicationManager.Connections;
using RalroLin.Contract.CommunicationManager;
using UdPluginApi;
using UdPluginApi.Data;
using UdPluginApi.Framework;
using UdPluginApi.Utilities;

/// <summary>
/// The service's PSTN modems, as configured in the service settings (one entry per modem). Gives
/// their status and counts per network to the clients, suspends and resumes them on request, and
/// dials panels through a free modem of the requested network.
/// </summary>
internal sealed class ModemService : IModemService, IConnectionControl
{
    private const int CommandTimeout = 5000;

    private readonly IUdFailureLog failureLog;
    private readonly IActionNotifier modems;
    private readonly HashSet<int> suspended = new HashSet<int>();
    private readonly object sync = new object();

    internal ModemService(IUdFailureLog failureLog, IActionNotifier modems)
    {
        this.failureLog = failureLog;
        this.modems = modems;
    }

    /// <summary>
    /// Restart: every modem is taken back into service; the notifier has already reread the list.
    /// </summary>
    void IModemService.Reset()
    {
        lock (sync)
        {
            suspended.Clear();
        }
    }

    /// <summary>
    /// Suspends the modem whose identifier is the first argument.
    /// </summary>
    void IModemService.Update(object[] args)
    {
        lock (sync)
        {
            suspended.Add(Convert.ToInt32(args[0]));
        }
    }

    /// <summary>
    /// Resumes the modem whose identifier is the first argument.
    /// </summary>
    void IModemService.Apply(object[] args)
    {
        lock (sync)
        {
            suspended.Remove(Convert.ToInt32(args[0]));
        }
    }

    ModemStatus[] IModemService.GetModemStatuses()
    {
        lock (sync)
        {
            return modems.Select((modem, identifier) => new ModemStatus
            {
                Identifier = identifier,
                Description = modem.Description(),
                NetworkIdentifier = modem.Label(),
                Status = suspended.Contains(identifier) ? 1 : 0,
                Suspended = suspended.Contains(identifier),
                Ready = !suspended.Contains(identifier),
            }).ToArray();
        }
    }

    /// <summary>
    /// Number of modems defined per network.
    /// </summary>
    KeyValuePair<string, int>[] IModemService.GetCounters()
    {
        return modems.GroupBy(modem => modem.Label() ?? string.Empty)
            .Select(group => new KeyValuePair<string, int>(group.Key, group.Count()))
            .ToArray();
    }

    /// <summary>
    /// Number of modems ready (not suspended) per network.
    /// </summary>
    KeyValuePair<string, int>[] IModemService.GetCounterPairs()
    {
        lock (sync)
        {
            return modems.Select((modem, identifier) => new { Network = modem.Label() ?? string.Empty, Ready = !suspended.Contains(identifier) })
                .GroupBy(modem => modem.Network)
                .Select(group => new KeyValuePair<string, int>(group.Key, group.Count(modem => modem.Ready)))
                .ToArray();
        }
    }

    IUdConnection IConnectionControl.CreateConnection(string networkId, string phoneNumber, byte ringingTime, int numberOfCalls, bool answerMachineDefeat)
    {
        ModemInfo modem = FindModem(networkId);
        SerialPortChannel port = new SerialPortChannel();
        port.Open(modem.PortName(), modem.Index(), (object)modem.Parity(), 8, (object)modem.StopBits());
        ModemChannel2 channel = new ModemChannel2(CommandTimeout);
        channel.AttachChannel(port);
        try
        {
            foreach (string init in modem.Names() ?? Enumerable.Empty<string>())
            {
                if (!channel.SendCommand(init + "\r", CommandTimeout))
                {
                    throw new ModemNotRespondingException(init);
                }
            }
            bool connected = false;
            for (int call = 0; call < Math.Max(1, numberOfCalls) && !connected; call++)
            {
                connected = channel.SendCommand("ATD" + phoneNumber + "\r", Math.Max(1, (int)ringingTime) * 1000);
            }
            if (!connected)
            {
                throw new ModemNoAnswerException();
            }
        }
        catch
        {
            channel.DetachChannel(true);
            throw;
        }
        return new ChannelDeviceConnection(channel, modem.PortName(), UdConnectionMode.Stream, false, modem.Index(), 0);
    }

    void IConnectionControl.OpenConnection(string networkId, string phoneNumber, byte ringingTime, int numberOfCalls, bool answerMachineDefeat)
    {
        ModemInfo modem = FindModem(networkId);
        SerialPortChannel port = new SerialPortChannel();
        port.Open(modem.PortName(), modem.Index(), (object)modem.Parity(), 8, (object)modem.StopBits());
        ModemChannel2 channel = new ModemChannel2(CommandTimeout);
        channel.AttachChannel(port);
        foreach (string init in modem.Names() ?? Enumerable.Empty<string>())
        {
            channel.SendCommand(init + "\r", CommandTimeout);
        }
    }

    private ModemInfo FindModem(string networkId)
    {
        lock (sync)
        {
            ModemInfo modem = modems.Where((item, identifier) => item.Label() == networkId && !suspended.Contains(identifier)).FirstOrDefault();
            if (modem == null)
            {
                throw new ModemNotRespondingException(networkId);
            }
            return modem;
        }
    }
}
