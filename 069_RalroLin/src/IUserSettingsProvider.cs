/*
 * Looks up the common-users settings object for a given numeric user id.
 */
using UdPluginApi.Utilities.CommonUsers;

internal interface IUserSettingsProvider
{
    IUdCommonUsersSettings GetCommonUsersSettings(int userId);
}
