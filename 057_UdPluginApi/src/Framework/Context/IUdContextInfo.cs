/*
 * Gives the context's device identifier and a short or full device description.
 */
namespace UdPluginApi.Framework.Context
{
    public interface IUdContextInfo
    {
        int DeviceIdentifier { get; }
        string GetDeviceDescription(bool full);
    }
}
