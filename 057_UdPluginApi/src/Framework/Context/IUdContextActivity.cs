/*
 * Records an ActivityType activity for a locked device, identified by panel code.
 */
using UdPluginApi.Data;

namespace UdPluginApi.Framework.Context
{
    public interface IUdContextActivity
    {
        void LockedDeviceActivity(string panelCode, ActivityType activityType);
    }
}
