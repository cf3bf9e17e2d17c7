/*
 * Returns the group ids recorded for one user id in a temporary user-membership table. It reads
 * them lazily through a command from the given session.
 */
using System;
using System.Collections.Generic;
using System.Data;
using ZalvaRel.Extensions;

namespace ZENBEZA.ConfigurationControl.Helpers.CommonUsers {
    /// <summary>
    /// Defines the <see cref="CommonUserAddUserGroup" />.
    /// </summary>
	public class CommonUserAddUserGroup {
		/// <summary>
		/// The GetUserGroupIds.
		/// </summary>
		/// <returns>The <see cref="IEnumerable{int}"/>.</returns>
		internal static IEnumerable<int> GetUserGroupIds(DatabaseSession session, int userId) {
			using (IDbCommand command = session.CreateCommand()) {

				command.CommandText = "SELECT Group_ID FROM tZENBEZA_TempUSER_USER_MEMBERSHIP WHERE ID = @IDParam";

				command.AddParameter("@IDParam", DbType.Int32).Value = userId;


				using (IDataReader sqlReader = command.ExecuteReader()) {
					// The ordinal is resolved once by column name, not read by fixed position for
					// every row.
					int columnIndex = sqlReader.GetOrdinal("Group_ID");
					while (sqlReader.Read()) {
						// The reader stays open between yields, so the session must stay usable
						// until enumeration ends.
						yield return sqlReader.GetInt32(columnIndex);
					}
				}
			}
		}
	}
}
