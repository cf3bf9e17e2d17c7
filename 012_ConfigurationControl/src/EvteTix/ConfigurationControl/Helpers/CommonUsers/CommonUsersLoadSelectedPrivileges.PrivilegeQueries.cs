/*
 * Lazily streams common-user privilege records for a single TABLE_ID taken from userIndex, running
 * two queries per lookup-table group over one connection reached through the first device entry.
 * Rows from the USERNAME query are yielded as type 2 before rows from the CSE_USERNAME query as
 * type 1, and the connection stays open until enumeration ends or is abandoned.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;
using EvteTix.Config;
using UdPluginApi.Framework;
using ZalvaRel.IoC;
using ZalvaRel.Extensions;
using UdPluginApi.Utilities.CommonUsers;

namespace EvteTix.ConfigurationControl.Helpers.CommonUsers
{
    public partial class CommonUsersLoadSelectedPrivileges
    {
        IEnumerable<UdPluginApi.Utilities.CommonUsers.IUdCommonUserPrivilege> GetPrivilegesFor()
        {
            using (var conn = commonUserDevices.First().Value.Resolve<IUdDbConnectionFactory>().CreateConnection())
            using (var cmd = conn.CreateCommand())
            {
                // The parameter is added once and stays on the command, so each later CommandText
                // change reuses the same @tableId value.
                cmd.AddParameter("@tableId", DbType.Int32).Value = userIndex;

                // Same grouping as the all-privileges loader: names with equal underscore part
                // counts are joined by underscores into one table name.
                var lookupTables = commonUserDevices.Keys.Select(lt => SessionTables.GetLookupTableName(lt))
                    .Select((s, i) => new { parts = s.Split('_').Length, lookupTable = s })
                    .GroupBy(s => s.parts)
                    .Select(g => g.Select(s => s.lookupTable).ToArray())
                    .ToList();

                var caseSensitiveDescription = CultureResources.GetString(StringIds.CommonUserPrivilegeCaseSensitive);
                var caseInsensitiveDescription = CultureResources.GetString(StringIds.CommonUserPrivilegeCaseInsensitive);

                foreach (var lookupTableGroup in lookupTables)
                {
                    var lookupTableName = string.Join("_", lookupTableGroup);
                    // Unlike the all-privileges variant, both queries here filter on TABLE_ID
                    // rather than on a role column.
                    cmd.CommandText = string.Format("SELECT USERNAME, USER_ID, TABLE_ID FROM {0}, ALL_PRIVILEGES WHERE TABLE_ID = @tableId",
                        lookupTableName);

                    using (var reader = cmd.ExecuteReader())
                    {
                        var usernameOrdinal = reader.GetOrdinal("USERNAME");
                        var userIdOrdinal = reader.GetOrdinal("USER_ID");
                        var tableIdOrdinal = reader.GetOrdinal("TABLE_ID");

                        while (reader.Read())
                        {
                            var privilege = new CommonUserPrivilege();
                            // A null USERNAME becomes an empty string; USER_ID and TABLE_ID are
                            // read with no null check.
                            privilege.SetPrivilegeIndexDescription(reader.IsDBNull(usernameOrdinal) ? string.Empty : reader.GetString(usernameOrdinal));
                            privilege.SetPrivilegeIndex(reader.GetInt32(userIdOrdinal));
                            privilege.SetDeviceIdentifier(reader.GetInt32(tableIdOrdinal));
                            // The type codes 2 and 1 are paired with the two descriptions fetched
                            // once before the loop.
                            privilege.SetPrivilegeType(2);
                            privilege.SetPrivilegeTypeDescription(caseSensitiveDescription);
                            yield return privilege;
                        }
                    }

                    // The first reader's using block has closed it before this command executes
                    // again with the new text.
                    cmd.CommandText = string.Format("SELECT CSE_USERNAME, USER_ID, TABLE_ID FROM {0}, ALL_PRIVILEGES WHERE TABLE_ID = @tableId",
                        lookupTableName);

                    using (var reader = cmd.ExecuteReader())
                    {
                        var caseSensitiveUsernameOrdinal = reader.GetOrdinal("CSE_USERNAME");
                        var userIdOrdinal = reader.GetOrdinal("USER_ID");
                        var tableIdOrdinal = reader.GetOrdinal("TABLE_ID");

                        while (reader.Read())
                        {
                            var privilege = new CommonUserPrivilege();
                            // A null CSE_USERNAME also becomes an empty string, and these rows
                            // carry type 1 with the other description.
                            privilege.SetPrivilegeIndexDescription(reader.IsDBNull(caseSensitiveUsernameOrdinal) ? string.Empty : reader.GetString(caseSensitiveUsernameOrdinal));
                            privilege.SetPrivilegeIndex(reader.GetInt32(userIdOrdinal));
                            privilege.SetDeviceIdentifier(reader.GetInt32(tableIdOrdinal));
                            privilege.SetPrivilegeType(1);
                            privilege.SetPrivilegeTypeDescription(caseInsensitiveDescription);
                            yield return privilege;
                        }
                    }
                }
            }
        }
    }
}
