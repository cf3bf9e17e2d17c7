using System.Collections.Generic;
using UdPluginApi.Framework;

namespace BraleNix.ConfigurationControl.Helpers.CommonUsers
{
    /// <summary>
    /// Represents a class that loads all privileges for common users.
    /// </summary>
    public class CommonUsersLoadAllPrivileges
    {
        /// <summary>
        /// Represents the common user devices.
        /// </summary>
        private readonly IDictionary<int, IUdContext> _commonUserDevices;

        /// <summary>
        /// Represents the user index.
        /// </summary>
        private int _userIndex;

        /// <summary>
        /// Initializes a new instance of the CommonUsersLoadAllPrivileges class.
        /// </summary>
        /// <param name="commonUserDevices">The common user devices.</param>
        /// <param name="userIndex">The user index.</param>
        public CommonUsersLoadAllPrivileges(IDictionary<int, IUdContext> commonUserDevices, int userIndex)
        {
            // The dictionary is kept as passed, so later changes made by the caller are seen
            // through this field.
            _commonUserDevices = commonUserDevices;
            // The user index is stored without range checks, and no method in this class reads it.
            _userIndex = userIndex;
        }
    }
}
