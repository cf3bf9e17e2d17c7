// Joined from EvteTix's common-user helpers (012 CommonUserAddDoorGroup/CommonUserAddUserGroup): the texts those
// helpers throw at the same checks, for the messages ZENBEZA's CommonUserAddDoorGroup/AddUserGroup throw.
namespace ZENBEZA.ConfigurationControl.Helpers.CommonUsers
{
    internal static class CommonUserMessages
    {
        internal const string DoorGroupPinNotApplicable = "Pin cannot be applied.";
        internal const string DoorGroupPrivilegeNotFound = "The privilege was not found in the database.";
        internal const string MasterUserOnlyAtMasterLevel = "Master user only can be assigned to master level.";
        internal const string MasterLevelOnlyForMasterUser = "Master level only can be assigned to master user.";
        internal const string UserGroupPinNotApplicable = "Pin cannot be applied.";
        internal const string UserGroupPrivilegeNotFound = "The privilege was not found in the database.";
    }
}
