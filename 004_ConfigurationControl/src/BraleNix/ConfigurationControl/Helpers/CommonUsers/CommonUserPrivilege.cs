// Joined from ZENBEZA 036 (Helpers/CommonUsers/CommonUserPrivilege.cs; EvteTix 012's is the same): one privilege the
// privilege loaders (CommonUsersLoadAllPrivileges/LoadSelectedPrivileges, via CommonUserPrivilegeLoader) hand out.
using UdPluginApi.Utilities.CommonUsers;

namespace BraleNix.ConfigurationControl.Helpers.CommonUsers
{
    /// <summary>
    /// Read-only view of one privilege. The setters are internal, so only this assembly fills it
    /// in.
    /// </summary>
    public class CommonUserPrivilege : IUdCommonUserPrivilege
    {
        /// <summary>
        /// PrivilegeType values: 1 means user group and 2 means door group.
        /// </summary>
        public const int UserGroup = 1;

        public const int DoorGroup = 2;

        private int m_DeviceIdentifier;

        private int m_PrivilegeIndex;

        private string m_PrivilegeIndexDescription;

        private string m_PrivilegeTypeDescription;

        private int m_PrivilegeType;

        public int DeviceIdentifier => m_DeviceIdentifier;

        internal void SetDeviceIdentifier(int value)
        {
            m_DeviceIdentifier = value;
        }

        public int PrivilegeIndex => m_PrivilegeIndex;

        internal void SetPrivilegeIndex(int value)
        {
            m_PrivilegeIndex = value;
        }

        public string PrivilegeIndexDescription => m_PrivilegeIndexDescription;

        internal void SetPrivilegeIndexDescription(string value)
        {
            m_PrivilegeIndexDescription = value;
        }

        public string PrivilegeTypeDescription => m_PrivilegeTypeDescription;

        internal void SetPrivilegeTypeDescription(string value)
        {
            m_PrivilegeTypeDescription = value;
        }

        public int PrivilegeType => m_PrivilegeType;

        internal void SetPrivilegeType(int value)
        {
            m_PrivilegeType = value;
        }
    }
}
