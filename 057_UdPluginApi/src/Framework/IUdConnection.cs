/*
 * Describes an open link to a device: an untyped channel object, probed device info, parameter
 * string, type, mode, reliability, speed and delay. Disconnect closes it.
 */
using UdPluginApi.Data;
using UdPluginApi.Plugin;

namespace UdPluginApi.Framework
{
    public interface IUdConnection
    {
        object Channel { get; }
        IUdDeviceInfo ProbeInfo { get; }
        string Parameters { get; }
        UdConnectionType Type { get; }
        UdConnectionMode Mode { get; }
        bool IsReliable { get; }
        int Speed { get; }
        int Delay { get; }
        void Disconnect();
    }
}
