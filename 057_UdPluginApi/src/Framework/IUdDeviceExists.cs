/*
 * Tests whether a device with the given identifier exists.
 */
namespace UdPluginApi.Framework
{
    public interface IUdDeviceExists
    {
        bool Test(int deviceIdentifier);
    }
}
