namespace ZENBEZA.ConfigurationControl.Helpers.CommonUsers
{
    using System.Collections.Generic;
    using System.Data;
    using System.Linq;

    using UdPluginApi.Framework;
    using UdPluginApi.Utilities;
    using UdPluginApi.Utilities.CommonUsers;

    using ZalvaRel.Extensions;
    using ZalvaRel.IoC;

    /// <summary>Load all common user privileges.</summary>
    public class CommonUsersLoadAllPrivileges
    {
        /// <summary>Gets a collection of common user devices together with matching data base connection factory.</summary>
        private readonly IDictionary<int, IUdContext> commonUserDevices;
        /// <summary>Current user index.</summary>
        private int userIndex;

        /// <summary>Initializes a new instance of the <see cref="CommonUsersLoadAllPrivileges"/> class.</summary>
        /// <param name="commonUserDevices"> A collection of common user devices together with matching data base connection factory. </param>
        /// <param name="userIndex"> A current user index. </param>
        public CommonUsersLoadAllPrivileges(IDictionary<int, IUdContext> commonUserDevices, int userIndex)
        {
            this.commonUserDevices = commonUserDevices;
            this.userIndex = userIndex;
        }

        /// <summary>Execute common user privileges loading.</summary>
        /// <returns> The collection of all common user privileges. </returns>
        public IEnumerable<IUdCommonUserPrivilege> Execute()
        {
            // Descriptions come from the first device's context only.
            var privileges = this.commonUserDevices.Values.First().Resolve<IOnlineDeviceTypeDescriptionsProvider>().GetCardIdentificationFormats();
            var privilegeIndexToDescription = privileges.ToDictionary(_ => _.Key, _ => _.Value.PrivilegeDescription);

            var result = new List<IUdCommonUserPrivilege>();

            // Pairs are grouped by access level, so each privilege lists every device using it.
            foreach (var devices in this.GetAllDeviceIndexesByAccessLevel().GroupBy(_ => _.Item1, _ => _.Item2))
            {
                // Access levels with no description are skipped, as in the
                // selected-privileges loader.
                if (!privilegeIndexToDescription.TryGetValue(devices.Key, out var description))
                {
                    continue;
                }

                result.Add(new CommonUserPrivilege(description, devices.ToArray()));
            }

            return result;
        }

        /// <summary>Collects access level of all devices, that have a common user relation in database.</summary>
        /// <returns> A collection of pair, where first is an access level(privilege index id), and second is an index of device with such access level. </returns>
        private IEnumerable<(int, int)> GetAllDeviceIndexesByAccessLevel()
        {
            var idDevices = this.commonUserDevices.Keys.ToArray();
            int userIndex = this.userIndex;
            bool publicDeviceExists = false;
            var pairs = new LinkedList<(int, int)>();

            // One query runs per distinct connection factory, each filtered by all device ids, so
            // devices sharing a database are read once.
            foreach (var connectionFactory in this.commonUserDevices.Values.Select(_ => _.Resolve<IUdDbConnectionFactory>()).Distinct())
            {
                using (IDbConnection connection = connectionFactory.CreateConnection())
                using (IDbCommand command = connection.CreateCommand())
                {
                    var deviceParameters = new List<string>();
                    foreach (var idDevice in idDevices)
                    {
                        var parameterName = string.Format("@ID_DEVICE{0}", deviceParameters.Count);
                        deviceParameters.Add(parameterName);
                        command.AddParameter(parameterName, DbType.Int32).Value = idDevice;
                    }

                    // The left join keeps every device whether or not the user holds a privilege
                    // there, so this lists all privileges available on these devices.
                    command.CommandText = string.Format(
                        @"
                        select du.TACCESSLEVEL, du.ID_DEVICE
                        from device du
                        left join CDH_UCOM_PRIVILEGE cup on cup.TACCESSLEVEL = du.TACCESSLEVEL and cup.ID_USER_COMMON = @ID_USER_COMMON
                        where du.ID_DEVICE in ({0})
                        order by du.ID_DEVICE asc",
                        string.Join(", ", deviceParameters));

                    command.AddParameter("@ID_USER_COMMON", DbType.Int32).Value = userIndex;

                    using (var reader = command.ExecuteReader())
                    {
                        int accessLevelOrdinal = reader.GetOrdinal("TACCESSLEVEL");
                        int deviceIndexOrdinal = reader.GetOrdinal("ID_DEVICE");

                        while (reader.Read())
                        {
                            int accessLevel = reader.GetInt32(accessLevelOrdinal);
                            // If any device carries the public access level, it is added below for
                            // every device.
                            publicDeviceExists |= accessLevel == CommonUserData.PUBLIC_FIELDINDEX;

                            int deviceIndex = reader.GetInt32(deviceIndexOrdinal);
                            pairs.AddLast((accessLevel, deviceIndex));
                        }
                    }
                }
            }

            if (publicDeviceExists)
            {
                // Devices are added in ascending id order, so the public group is listed for all
                // devices even if only one reported it.
                foreach (var deviceIndex in idDevices.OrderBy(_ => _))
                {
                    if (!pairs.Contains((CommonUserData.PUBLIC_FIELDINDEX, deviceIndex)))
                    {
                        pairs.AddLast((CommonUserData.PUBLIC_FIELDINDEX, deviceIndex));
                    }
                }
            }

            return pairs;
        }
    }
}
