// The public access level the privilege loaders (CommonUsersLoadAllPrivileges/LoadSelectedPrivileges) list for every device.
namespace ZENBEZA.ConfigurationControl.Helpers.CommonUsers
{
    internal static class CommonUserData
    {
        /// <summary>
        /// The access level every user has on a device (DEVICE.TACCESSLEVEL 0): not a privilege one is given.
        /// </summary>
        internal const int PUBLIC_FIELDINDEX = 0;
    }
}
