/*
 * Lazily streams common-user privilege records built from SQL rows, with two queries per
 * lookup-table group. One connection and one command serve every query. Both are reached through
 * the first device entry, and they stay open until enumeration finishes or the enumerator is
 * disposed. For each group, rows from the USERNAME query are yielded as type 2 before rows from
 * the CSE_USERNAME query as type 1.
 */
using System.Collections.Generic;
using System.Linq;
using EvteTix.Config;
using UdPluginApi.Framework;
using ZalvaRel.IoC;
using ZalvaRel.Extensions;
using UdPluginApi.Utilities.CommonUsers;

namespace EvteTix.ConfigurationControl.Helpers.CommonUsers
{
    public partial class CommonUsersLoadAllPrivileges
    {
        /// <summary>
        /// As an iterator, it runs nothing, not even the connection lookup, until first enumerated;
        /// stopping early disposes the reader, command and connection through the using blocks.
        /// </summary>
        IEnumerable<UdPluginApi.Utilities.CommonUsers.IUdCommonUserPrivilege> GetPrivilegesFor()
        {
            using (var conn = commonUserDevices.First().Value.Resolve<IUdDbConnectionFactory>().CreateConnection())
            using (var cmd = conn.CreateCommand())
            {
                // Names are grouped by their count of underscore-separated parts, and each group
                // is joined back with underscores: A_B and C_D both have two parts, so the query
                // targets A_B_C_D.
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
                    // Without a WHERE clause, the comma join pairs every lookup-table row with
                    // every ALL_PRIVILEGES row.
                    cmd.CommandText = string.Format("SELECT USERNAME, USER_ID, TABLE_ID FROM {0}, ALL_PRIVILEGES", lookupTableName);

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
                            privilege.SetPrivilegeType(2);
                            privilege.SetPrivilegeTypeDescription(caseSensitiveDescription);
                            yield return privilege;
                        }
                    }

                    // userIndex picks the filter: 0 keeps all rows, 1 requires PROVIDER_ROLE to
                    // equal the literal 1 placed in {1}, and any other value requires
                    // CONSUMER_ROLE to equal 1; the earlier reader is already closed, so the same
                    // command can run again.
                    cmd.CommandText = string.Format(this.userIndex switch
                    {
                        0 => "SELECT USERNAME, CSE_USERNAME, USER_ID, TABLE_ID FROM {0}, ALL_PRIVILEGES",
                        1 => "SELECT USERNAME, CSE_USERNAME, USER_ID, TABLE_ID FROM {0}, ALL_PRIVILEGES WHERE {0}.PROVIDER_ROLE = {1}",
                        _ => "SELECT USERNAME, CSE_USERNAME, USER_ID, TABLE_ID FROM {0}, ALL_PRIVILEGES WHERE {0}.CONSUMER_ROLE = {1}",
                    }, lookupTableName, 1);

                    using (var reader = cmd.ExecuteReader())
                    {
                        var caseSensitiveUsernameOrdinal = reader.GetOrdinal("CSE_USERNAME");
                        var userIdOrdinal = reader.GetOrdinal("USER_ID");
                        var tableIdOrdinal = reader.GetOrdinal("TABLE_ID");

                        while (reader.Read())
                        {
                            var privilege = new CommonUserPrivilege();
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
