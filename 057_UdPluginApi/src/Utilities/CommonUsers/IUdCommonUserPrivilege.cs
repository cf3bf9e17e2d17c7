/*
 * Read-only privilege record tied to a device: numeric type and index, each paired with a
 * descriptive string.
 */
namespace UdPluginApi.Utilities.CommonUsers
{
    public interface IUdCommonUserPrivilege
    {
        int DeviceIdentifier { get; }

        int PrivilegeType { get; }
        
        int PrivilegeIndex { get; }

        string PrivilegeTypeDescription { get; }

        string PrivilegeIndexDescription { get; }
    }
}
