/*
 * Looks up a panel's account code and its name by device identifier.
 */
using UdPluginApi.Framework;
using UdPluginApi.Plugin;

namespace UdPluginApi.Framework
{
    public interface IUdAccountCodeHelper
    {
        string GetPanelAccountCode(int deviceIdentifier);
        string GetPanelName(int deviceIdentifier);
    }
}
