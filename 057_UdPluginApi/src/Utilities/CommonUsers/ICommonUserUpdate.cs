/*
 * Sets one user property, addressed by device, user index, custom flag and id.
 */
namespace UdPluginApi.Utilities.CommonUsers
{
    public interface ICommonUserUpdate
    {
        void SetProperty(int deviceIdentifier, int userIndex, bool custom, int dataId, object value);
    }
}
