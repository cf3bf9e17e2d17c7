// Execute joined from EvteTix 012 (CommonUsersLoadSelectedPrivileges.cs), over CommonUserPrivilegeLoader on BraleNix's tables.
using System.Collections.Generic;
using System.Linq;
using UdPluginApi.Framework;
using UdPluginApi.Utilities.CommonUsers;
using ZalvaRel.IoC;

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
            // No validation is done on the user index.
            _userIndex = userIndex;
        }

        public IEnumerable<IUdCommonUserPrivilege> Execute()
        {
            var fullPrivilegeData = new CommonUserPrivilegeData();
            // The transaction uses the first device's connection factory for every device in the
            // dictionary.
            using (var transaction = new DbSession(_commonUserDevices.Values.First().Resolve<IUdDbConnectionFactory>()))
            {
                foreach (var commonUserDevice in _commonUserDevices)
                {
                    // Devices not configured for a privilege load are skipped.
                    if (!CommonUserPrivilegeLoader.IsDeviceConfigured(transaction, commonUserDevice.Key))
                        continue;

                    // A shared user without a record on the panel holds none of its privileges.
                    if (PanelRecordWriter.TryFindRecord(transaction, commonUserDevice.Key, _userIndex, out var record))
                        CommonUserPrivilegeLoader.Load(transaction, commonUserDevice.Key, record, fullPrivilegeData);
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
