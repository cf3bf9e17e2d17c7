/*
 * Loads one user index's privileges across a set of devices and returns them through a reader,
 * using the same sequence as CommonUsersLoadAllPrivileges. The combined privilege data is built
 * first. Devices failing IsDeviceConfiguredForPrivilegeLoad are skipped, and the number of loaded
 * devices is passed to CommonUserPrivilegesReader with that data.
 */
using System.Collections.Generic;
using System.Linq;
using UdPluginApi.Framework;
using UdPluginApi.Utilities.CommonUsers;
using ZalvaRel.IoC;
using EvteTix.Config;

namespace EvteTix.ConfigurationControl.Helpers.CommonUsers
{
    public partial class CommonUsersLoadSelectedPrivileges
    {
        private readonly int _userIndex;
        private readonly IDictionary<int, IUdContext> _commonUserDevices;

        public CommonUsersLoadSelectedPrivileges(IDictionary<int, IUdContext> commonUserDevices, int userIndex)
        {
            _commonUserDevices = commonUserDevices;
            _userIndex = userIndex;
        }

        /// <summary>
        /// As an iterator this runs lazily: the first device's connection is used only when
        /// enumeration starts, and the transaction lives until it finishes.
        /// </summary>
        public IEnumerable<IUdCommonUserPrivilege> Execute()
        {
            var fullPrivilegeData = LoadCommonUserPrivilegeData();
            using (var transaction = new DbTransactionScope(_commonUserDevices.Values.First().Resolve<IUdDbConnectionFactory>()))
            {
                // Only devices that actually loaded are counted, so skipped devices do not add to
                // the figure passed to the reader.
                var deviceCountLoaded = 0;
                foreach (var commonUserDevice in _commonUserDevices)
                {
                    if (!IsDeviceConfiguredForPrivilegeLoad(transaction, commonUserDevice.Key))
                        continue;
                    
                    deviceCountLoaded++;
                    LoadCommonUserPrivileges(transaction, commonUserDevice.Key, _userIndex, fullPrivilegeData);
                }

                var privilegeReader = new CommonUserPrivilegesReader(fullPrivilegeData, deviceCountLoaded);

                // Indexes start at 1 and run up to PrivilegesCount inclusive.
                for (int i = 1; i <= privilegeReader.PrivilegesCount; i++)
                {
                    yield return privilegeReader.GetPrivilege(i);
                }
            }
        }
    }
}
