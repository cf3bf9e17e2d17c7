/*
 * Loads a user's common-user settings by running one prepared query with the user id as an Int32
 * parameter. It builds a UserSettings from three integer columns of the first row, or returns null
 * when no row comes back.
 */
using System.Data;
using UdPluginApi.Utilities.CommonUsers;
using ZalvaRel.Extensions;

internal sealed class CommonUsersProvider : IUserSettingsProvider
{
    private readonly ConnectionFactory _connectionFactory;

    private CommonUsersProvider(ConnectionFactory connectionFactory)
    {
        _connectionFactory = connectionFactory;
    }

    IUdCommonUsersSettings IUserSettingsProvider.GetCommonUsersSettings(int userId)
    {
        using (IDbConnection connection = _connectionFactory.CreateConnection())
        using (IDbCommand command = connection.CreateCommand())
        {
            command.CommandText = StringLookup.ResolveString(-1350914016);
            command.AddParameter(StringLookup.ResolveString(-1350912216), DbType.Int32).Value = userId;
            command.Prepare();
            using (IDataReader reader = command.ExecuteReader())
            {
                // Ordinals are looked up before Read, so a missing column throws even when the
                // query returns no row.
                int firstOrdinal = reader.GetOrdinal(StringLookup.ResolveString(-1350912163));
                int secondOrdinal = reader.GetOrdinal(StringLookup.ResolveString(-1350912178));
                int thirdOrdinal = reader.GetOrdinal(StringLookup.ResolveString(-1350912130));
                if (reader.Read())
                {
                    int firstValue = reader.GetInt32(firstOrdinal);
                    int secondValue = reader.GetInt32(secondOrdinal);
                    int thirdValue = reader.GetInt32(thirdOrdinal);
                    // The constructor receives the first, third and second column values, in that
                    // order.
                    return new UserSettings(firstValue, thirdValue, secondValue);
                }
            }
        }

        return null;
    }
}
