namespace ZENBEZA.ConfigurationControl.Helpers.CommonUsers
{
    using System.Collections.Generic;
    using System.Data;
    using System.Linq;

    using UdPluginApi.Data;
    using UdPluginApi.Framework;
    using UdPluginApi.Utilities;
    using UdPluginApi.Utilities.CommonUsers;

    using ZalvaRel.Extensions;
    using ZalvaRel.IoC;

    /// <summary>Load selected common user privileges.</summary>
    public class CommonUsersLoadSelectedPrivileges
    {
        /// <summary>Current user index.</summary>
        private readonly int userIndex;

        /// <summary>Gets a collection of common user devices together with matching data base connection factory.</summary>
        private readonly IDictionary<int, IUdContext> commonUserDevices;

        /// <summary>Initializes a new instance of the <see cref="CommonUsersLoadSelectedPrivileges"/> class.</summary>
        /// <param name="commonUserDevices"> A collection of common user devices together with matching data base connection factory. </param>
        /// <param name="userIndex"> A current user index. </param>
        public CommonUsersLoadSelectedPrivileges(IDictionary<int, IUdContext> commonUserDevices, int userIndex)
        {
            this.commonUserDevices = commonUserDevices;
            this.userIndex = userIndex;
        }

        /// <summary>Execute common user privileges loading.</summary>
        /// <returns>
        /// The collection of selected common user privileges.
        /// </returns>
        public IEnumerable<IUdCommonUserPrivilege> Execute()
        {
            var privileges = this.commonUserDevices.Values.First().Resolve<IOnlineDeviceTypeDescriptionsProvider>().GetCardIdentificationFormats();
            var privilegeIndexToDescription = privileges.ToDictionary(_ => _.Key, _ => _.Value.PrivilegeDescription);

            var result = new List<IUdCommonUserPrivilege>();

            foreach (var devices in this.GetAllDeviceIndexesByAccessLevel().GroupBy(_ => _.Item1, _ => _.Item2))
            {
                // Access levels without a description are skipped rather than failing.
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
            var pairs = new LinkedList<(int, int)>();

            // One query runs per distinct connection factory; devices sharing a database are
            // queried together.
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

                    command.CommandText = string.Format(
                    @"
                    select du.TACCESSLEVEL, du.ID_DEVICE
                    from device du
                    inner join CDH_UCOM_PRIVILEGE cup on cup.TACCESSLEVEL = du.TACCESSLEVEL and cup.ID_USER_COMMON = @ID_USER_COMMON
                    where du.ID_DEVICE in ({0}) and du.TACCESSLEVEL <> @TACCESSLEVEL
                    order by du.ID_DEVICE asc",
                    string.Join(", ", deviceParameters));

                    command.AddParameter("@ID_USER_COMMON", DbType.Int32).Value = userIndex;
                    command.AddParameter("@TACCESSLEVEL", DbType.Int32).Value = CommonUserData.PUBLIC_FIELDINDEX;

                    using (var reader = command.ExecuteReader())
                    {
                        int accessLevelOrdinal = reader.GetOrdinal("TACCESSLEVEL");
                        int deviceIndexOrdinal = reader.GetOrdinal("ID_DEVICE");

                        while (reader.Read())
                        {
                            int accessLevel = reader.GetInt32(accessLevelOrdinal);

                            int deviceIndex = reader.GetInt32(deviceIndexOrdinal);
                            pairs.AddLast((accessLevel, deviceIndex));
                        }
                    }
                }
            }

            return pairs;
        }
    }
}
