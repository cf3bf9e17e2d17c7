/*
 * Immutable value carrying the common-users options handed over as IUdCommonUsersSettings: the
 * duress mode, the PIN length and the user number range. Each option is set once in the
 * constructor. Enabled is not stored but derived from the duress mode.
 */
using UdPluginApi.Utilities.CommonUsers;

namespace ConfigurationConfig.Customers
{
    public struct CommonUsersSettings : IUdCommonUsersSettings
    {
        private readonly UdCommonUsers.Duress duress;
        private readonly int pinLength;
        private readonly int minimumUserNumber;
        private readonly int? maximumUserNumber;

        public CommonUsersSettings(UdCommonUsers.Duress duress, int pinLength, int minimumUserNumber, int? maximumUserNumber)
        {
            this.duress = duress;
            this.pinLength = pinLength;
            this.minimumUserNumber = minimumUserNumber;
            this.maximumUserNumber = maximumUserNumber;
        }

        public bool Enabled
        {
            // Any duress mode other than Disabled counts as enabled, so that one value alone
            // switches the feature off.
            get { return this.duress != UdCommonUsers.Duress.Disabled; }
        }

        public UdCommonUsers.Duress Duress
        {
            get { return this.duress; }
        }

        public int PinLength
        {
            get { return this.pinLength; }
        }

        public int MinimumUserNumber
        {
            get { return this.minimumUserNumber; }
        }

        public int? MaximumUserNumber
        {
            get { return this.maximumUserNumber; }
        }
    }
}
