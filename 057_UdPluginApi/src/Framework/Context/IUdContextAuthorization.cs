/*
 * Answers whether the current context holds a given permission type.
 */
using UdPluginApi.Data;

namespace UdPluginApi.Framework.Context
{
    public interface IUdContextAuthorization
    {
        bool IsAuthorized(UdPermissionType permissionType);
    }
}
