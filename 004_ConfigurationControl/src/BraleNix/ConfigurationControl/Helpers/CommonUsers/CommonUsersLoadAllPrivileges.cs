// Execute joined from EvteTix 012 (CommonUsersLoadAllPrivileges.cs), over CommonUserPrivilegeLoader on BraleNix's tables.
using System.Collections.Generic;
using System.Linq;
using UdPluginApi.Framework;
using UdPluginApi.Utilities.CommonUsers;
using ZalvaRel.IoC;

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

        public IEnumerable<IUdCommonUserPrivilege> Execute()
        {
            var fullPrivilegeData = new CommonUserPrivilegeData();
            // The transaction uses the first device's connection factory for every device in the
            // dictionary.
            using (var transaction = new DbSession(_commonUserDevices.Values.First().Resolve<IUdDbConnectionFactory>()))
            {
                foreach (var commonUserDollar in _commonUserDevices)
                {
                    // Devices not configured for a privilege load are skipped.
                    if (!CommonUserPrivilegeLoader.IsDeviceConfigured(transaction, commonUserDollar.Key))
                        continue;

                    CommonUserPrivilegeLoader.Load(transaction, commonUserDollar.Key, null, fullPrivilegeData);
                }

                // Because this is an iterator, nothing runs until the result is enumerated, and
                // the transaction stays open until enumeration ends or is stopped.
                foreach (var privilege in fullPrivilegeData)
                {
                    yield return privilege;
                }
            }
        }
    }
}
