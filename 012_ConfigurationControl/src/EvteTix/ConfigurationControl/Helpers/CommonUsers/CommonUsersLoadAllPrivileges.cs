/*
 * Loads one user index's privileges from several devices and yields them one by one through a
 * privilege reader. Execute gathers the privilege data first, then opens a transaction on the
 * first device's connection factory. Only devices that pass IsDeviceConfiguredForPrivilegeLoad
 * have their privileges merged into that data, and the count of those devices goes to the reader.
 */
using System.Collections.Generic;
using System.Linq;
using UdPluginApi.Framework;
using UdPluginApi.Utilities.CommonUsers;
using ZalvaRel.IoC;
using EvteTix.Config;

namespace EvteTix.ConfigurationControl.Helpers.CommonUsers
{
    public partial class CommonUsersLoadAllPrivileges
    {
        private readonly IDictionary<int, IUdContext> _commonUserDevices;
        private int _userIndex;

        public CommonUsersLoadAllPrivileges(IDictionary<int, IUdContext> commonUserDevices, int userIndex)
        {
            _commonUserDevices = commonUserDevices;
            _userIndex = userIndex;
        }

        /// <summary>
        /// This is an iterator, so nothing runs until enumeration starts, and the transaction stays
        /// open until enumeration ends or the enumerator is disposed. An empty device dictionary
        /// makes Values.First() throw when enumeration begins.
        /// </summary>
        public IEnumerable<IUdCommonUserPrivilege> Execute()
        {
            var fullPrivilegeData = LoadCommonUserPrivilegeData();
            using (var transaction = new DbTransactionScope(_commonUserDevices.Values.First().Resolve<IUdDbConnectionFactory>()))
            {
                var deviceCountLoaded = 0;
                foreach (var commonUserDollar in _commonUserDevices)
                {
                    if (!IsDeviceConfiguredForPrivilegeLoad(transaction, commonUserDollar.Key))
                        continue;
                    
                    deviceCountLoaded++;
                    LoadCommonUserPrivileges(transaction, commonUserDollar.Key, _userIndex, fullPrivilegeData);
                }

                var privilegeReader = new CommonUserPrivilegesReader(fullPrivilegeData, deviceCountLoaded);

                // Privileges are requested by 1-based position, from 1 up to PrivilegesCount
                // inclusive.
                for (int i = 1; i <= privilegeReader.PrivilegesCount; i++)
                {
                    yield return privilegeReader.GetPrivilege(i);
                }
            }
        }
    }
}
