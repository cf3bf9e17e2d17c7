/*
 * Reads one user property as an object, chosen by custom flag and id.
 */
namespace UdPluginApi.Utilities.CommonUsers
{
    public interface IUdCommonUserData
    {
        object GetProperty(bool custom, int id);
    }
}
