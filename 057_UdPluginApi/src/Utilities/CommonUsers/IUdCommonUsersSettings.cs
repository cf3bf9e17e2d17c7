/*
 * Read-only settings: duress mode from UdCommonUsers.Duress, PIN length and minimum user number.
 */
namespace UdPluginApi.Utilities.CommonUsers
{
    public interface IUdCommonUsersSettings
    {
        UdCommonUsers.Duress Duress { get; }
        int PinLength { get; }
        int MinimumUserNumber { get; }
    }
}
