using System.Collections.Generic;
using UdPluginApi.Framework;

namespace BraleNix.ConfigurationControl.Helpers.CommonUsers
{
    /// <summary>
    /// Represents a class that loads selected privileges for common users.
    /// </summary>
    public class CommonUsersLoadSelectedPrivileges
    {
        /// <summary>
        /// Represents the index of the user.
        /// </summary>
        private readonly int _userIndex;

        /// <summary>
        /// Represents a dictionary of common user devices.
        /// </summary>
        private readonly IDictionary<int, IUdContext> _commonUserDevices;

        /// <summary>
        /// Initializes a new instance of the CommonUsersLoadSelectedPrivileges class.
        /// </summary>
        /// <param name="commonUserDevices">The dictionary of common user devices.</param>
        /// <param name="userIndex">The index of the user.</param>
        public CommonUsersLoadSelectedPrivileges(IDictionary<int, IUdContext> commonUserDevices, int userIndex)
        {
            // The dictionary reference is held as given, so the caller's later additions or
            // removals show up here.
            _commonUserDevices = commonUserDevices;
            // No validation is done on the user index, and nothing in this class uses it yet.
            _userIndex = userIndex;
        }
    }
}
