// Joined from EvteTix's common-user helpers (012 CommonUserAddDoorGroup/CommonUserAddUserGroup): the texts those
// helpers throw at the same checks, for the messages ZENBEZA's CommonUserAddDoorGroup/AddUserGroup name P._72-_77.
namespace ZENBEZA.ConfigurationControl.Helpers.CommonUsers
{
    internal static class P
    {
        internal const string _72 = "Pin cannot be applied.";
        internal const string _73 = "The privilege was not found in the database.";
        internal const string _74 = "Master user only can be assigned to master level.";
        internal const string _75 = "Master level only can be assigned to master user.";
        internal const string _76 = "Pin cannot be applied.";
        internal const string _77 = "The privilege was not found in the database.";
    }
}
