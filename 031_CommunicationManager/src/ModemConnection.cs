using Ace;
using UdPluginApi.Data;
using UdPluginApi.Framework;
using UdPluginApi.Plugin;

/// <summary>
/// A connection carried by a modem that is online: data goes through the modem channel.
/// </summary>
internal sealed class ModemConnection : IUdConnection, ICommunicationChannel
{
    private readonly ModemChannel2 modem;

    internal ModemConnection(ModemChannel2 modem)
    {
        this.modem = modem;
    }

    public object Channel => modem;

    public IUdDeviceInfo ProbeInfo => null;

    public string Parameters => null;

    public UdConnectionType Type => UdConnectionType.Client;

    public UdConnectionMode Mode => UdConnectionMode.Stream;

    public bool IsReliable => false;

    public int Speed => 9600;

    public int Delay => 0;

    public void Disconnect()
    {
        modem.DetachChannel(true);
    }

    public void Write(byte[] buffer, int offset, int count)
    {
        modem.Write(buffer, offset, count);
    }

    public bool AddListener(ICommunicationChannelListener listener)
    {
        return modem.AddListener(listener);
    }

    public bool RemoveListener(ICommunicationChannelListener listener)
    {
        return modem.RemoveListener(listener);
    }
}
