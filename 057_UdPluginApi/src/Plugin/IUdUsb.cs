/*
 * Decides from a path string alone whether it is recognized.
 */
namespace UdPluginApi.Plugin
{
    public interface IUdUsb
    {
        bool Recognize(string path);
    }
}
