/*
 * Returns the door ids recorded for one user id in a temporary door-group table. It uses a command
 * from the given session and yields ids lazily as the caller enumerates.
 */
using System;
using System.Collections.Generic;
using System.Data;
using ZalvaRel.Extensions;

namespace ZENBEZA.ConfigurationControl.Helpers.CommonUsers {
    /// <summary>
    /// Defines the <see cref="CommonUserAddDoorGroup" />.
    /// </summary>
	public class CommonUserAddDoorGroup
    {

	    /// <summary>
	    /// The GetDoorGroupIds.
	    /// </summary>
	    /// <returns>The <see cref="IEnumerable{int}"/>.</returns>
	    internal static IEnumerable<int> GetDoorGroupIds(DatabaseSession session, int userId)
	    {
		    using (IDbCommand command = session.CreateCommand()){

		        command.CommandText = "SELECT Door_ID FROM tZENBEZA_TempUSER_DOOR_GROUP WHERE ID = @IDParam";

		        command.AddParameter("@IDParam", DbType.Int32).Value = userId;


		        using (IDataReader sqlReader = command.ExecuteReader())
		        {
		            // The column position is looked up once by name before the loop. It stays
		            // correct even if the query's column order changes.
		            int columnIndex = sqlReader.GetOrdinal("Door_ID");
			        while (sqlReader.Read())
			        {
				        // An empty result yields nothing. Stopping the enumeration early disposes
				        // the reader and the command.
				        yield return sqlReader.GetInt32(columnIndex);
			        }
		        }
		    }
	    }
    }
}
