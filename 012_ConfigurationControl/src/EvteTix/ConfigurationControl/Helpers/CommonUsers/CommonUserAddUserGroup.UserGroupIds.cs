/*
 * Lazily yields the integer user group ids returned by a looked-up query for the given id. The
 * result column's ordinal is resolved once before the row loop.
 */
using System.Collections.Generic;
using System.Data;

using ZalvaRel.Extensions;

namespace EvteTix.ConfigurationControl.Helpers.CommonUsers
{
    public partial class CommonUserAddUserGroup
    {
        private IEnumerable<int> GetUserGroupIds(int id)
        {
            using (var command = CreateCommand())
            {
                command.CommandText = StringLookup.Lookup(653533905);
                command.AddParameter(StringLookup.Lookup(653534167), DbType.Int32).Value = id;

                using (var reader = command.ExecuteReader())
                {
                    var ordinal = reader.GetOrdinal(StringLookup.Lookup(653533547));
                    // The reader and command are disposed when enumeration completes or stops
                    // early.
                    while (reader.Read())
                        yield return reader.GetInt32(ordinal);
                }
            }
        }
    }
}
