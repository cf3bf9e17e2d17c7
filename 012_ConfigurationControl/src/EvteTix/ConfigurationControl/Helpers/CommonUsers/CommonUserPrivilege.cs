namespace EvteTix.ConfigurationControl.Helpers.CommonUsers
{
    using UdPluginApi.Utilities.CommonUsers;
    using ZalvaRel.Extensions;

    /// <summary>
    /// To store the common user privilege details.
    /// </summary>
    public class CommonUserPrivilege : IUdCommonUserPrivilege
    {
        /// <summary>
        /// Constant value of privilege group as user.
        /// </summary>
        public const int UserGroup = 1;

        /// <summary>
        /// Constants value of privilege group as door.
        /// </summary>
        public const int DoorGroup = 2;

        /// <summary>
        /// To store the BraleNix device identifier.
        /// </summary>
        private int deviceIdentifier = 0;

        /// <summary>
        /// To store the privilege index.
        /// </summary>
        private int privilegeIndex = 0;

        /// <summary>
        /// To store the privilege index description.
        /// </summary>
        private string privilegeIndexDescription = null;

        /// <summary>
        /// To store the privilege type description.
        /// </summary>
        private string privilegeTypeDescription = null;

        /// <summary>
        /// To store the privilege type.
        /// </summary>
        private int privilegeType = 0;

        /// <summary>
        /// Every field starts at zero or null until the internal setters are called.
        /// </summary>
        public CommonUserPrivilege()
        {
        }

        /// <summary>
        /// Gets the device identifier.
        /// </summary>
        public int DeviceIdentifier
        {
            get { return this.deviceIdentifier; }
        }

        /// <summary>
        /// Set the device identifier.
        /// </summary>
        /// <param name="value">The value to set.</param>
        internal void SetDeviceIdentifier(int value)
        {
            this.deviceIdentifier = value;
        }

        /// <summary>
        /// Gets the privilege index.
        /// </summary>
        public int PrivilegeIndex
        {
            get { return this.privilegeIndex; }
        }

        /// <summary>
        /// Set the privilege index.
        /// </summary>
        /// <param name="value">The value to set.</param>
        internal void SetPrivilegeIndex(int value)
        {
            this.privilegeIndex = value;
        }

        /// <summary>
        /// Gets the privilege index description.
        /// </summary>
        public string PrivilegeIndexDescription
        {
            get { return this.privilegeIndexDescription; }
        }

        /// <summary>
        /// Set privilege index description.
        /// </summary>
        /// <param name="value">The value to set.</param>
        internal void SetPrivilegeIndexDescription(string value)
        {
            this.privilegeIndexDescription = value;
        }

        /// <summary>
        /// Gets the privilege type description.
        /// </summary>
        public string PrivilegeTypeDescription
        {
            get { return this.privilegeTypeDescription; }
        }

        /// <summary>
        /// Set privilege type description.
        /// </summary>
        /// <param name="value">The value to set.</param>
        internal void SetPrivilegeTypeDescription(string value)
        {
            this.privilegeTypeDescription = value;
        }

        /// <summary>
        /// Gets the privilege type identifier.
        /// </summary>
        public int PrivilegeType
        {
            get { return this.privilegeType; }
        }

        /// <summary>
        /// Set the privilege type.
        /// </summary>
        /// <param name="value">The value to set.</param>
        internal void SetPrivilegeType(int value)
        {
            this.privilegeType = value;
        }
    }
}
