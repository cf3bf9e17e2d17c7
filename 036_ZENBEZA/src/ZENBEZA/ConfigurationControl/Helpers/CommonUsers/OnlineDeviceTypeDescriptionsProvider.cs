// The card identification formats by access level the privilege loaders (CommonUsersLoadAllPrivileges/LoadSelectedPrivileges)
// describe their privileges with, written from them over 059's DEVICE table; 040's plug-in class registers it.
namespace ZENBEZA.ConfigurationControl.Helpers.CommonUsers
{
    using System.Collections.Generic;
    using System.Data;
    using System.Globalization;

    using UdPluginApi.Framework;

    /// <summary>Reads the devices' access levels and the card identification format each one stands for.</summary>
    public class OnlineDeviceTypeDescriptionsProvider : IOnlineDeviceTypeDescriptionsProvider
    {
        /// <summary>The data base connection factory.</summary>
        private readonly IUdDbConnectionFactory connectionFactory;

        /// <summary>Initializes a new instance of the <see cref="OnlineDeviceTypeDescriptionsProvider"/> class.</summary>
        /// <param name="connectionFactory"> A data base connection factory. </param>
        public OnlineDeviceTypeDescriptionsProvider(IUdDbConnectionFactory connectionFactory)
        {
            this.connectionFactory = connectionFactory;
        }

        /// <summary>Gets the card identification formats by access level.</summary>
        /// <returns> Each access level with its card identification format, described by the format's number. </returns>
        public IDictionary<int, CardIdentificationFormat> GetCardIdentificationFormats()
        {
            var result = new Dictionary<int, CardIdentificationFormat>();

            using (IDbConnection connection = this.connectionFactory.CreateConnection())
            using (IDbCommand command = connection.CreateCommand())
            {
                command.CommandText = "select TACCESSLEVEL, ID_CARDIDENTIFICATIONFORMAT from DEVICE where TACCESSLEVEL is not null order by ID_DEVICE asc";

                using (var reader = command.ExecuteReader())
                {
                    int accessLevelOrdinal = reader.GetOrdinal("TACCESSLEVEL");
                    int formatOrdinal = reader.GetOrdinal("ID_CARDIDENTIFICATIONFORMAT");

                    while (reader.Read())
                    {
                        int accessLevel = reader.GetInt32(accessLevelOrdinal);
                        if (result.ContainsKey(accessLevel))
                        {
                            continue;
                        }

                        string description = reader.IsDBNull(formatOrdinal) ? string.Empty : reader.GetInt32(formatOrdinal).ToString(CultureInfo.InvariantCulture);
                        result.Add(accessLevel, new CardIdentificationFormat { PrivilegeDescription = description });
                    }
                }
            }

            return result;
        }
    }
}
