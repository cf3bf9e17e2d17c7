/*
 * Reads and writes rows of a session table named at construction, opening a connection from the
 * injected factory for each call and disposing it afterwards. CountSessions and GetRecentSessions
 * catch every exception and report failure as -1 and null respectively, while UpdateSessionState
 * lets exceptions propagate. The table name is concatenated into the SQL text, and values are
 * passed as parameters.
 */
using System;
using System.Collections.Generic;
using System.Data;
using DatabaseProvider;

internal sealed class SessionRepository
{
	private readonly Func<IDbConnection> m_CreateSqlConnection;
	private readonly string m_TableName;

	internal SessionRepository(Func<IDbConnection> createSqlConnection, string tableName)
	{
		m_CreateSqlConnection = createSqlConnection;
		m_TableName = tableName;
	}

	internal int CountSessions()
	{
		try
		{
			using (IDbConnection sqlConnection = m_CreateSqlConnection())
			using (IDbCommand sqlCommand = sqlConnection.CreateCommand())
			{
				// Counts all rows of the table. Any failure gives -1; a value that does not parse
				// as an int gives 0.
				sqlCommand.CommandText = "SELECT COUNT(*) FROM " + m_TableName;

				int status;
				int.TryParse(sqlCommand.ExecuteScalar().ToString(), out status);

				return status;
			}
		}
		catch (Exception)
		{
			return -1;
		}
	}

	internal IList<Tuple<long, DateTime, SessionType, string>> GetRecentSessions(int limit)
	{
		try
		{
			using (IDbConnection sqlConnection = m_CreateSqlConnection())
			using (IDbCommand sqlCommand = sqlConnection.CreateCommand())
			{
				// Returns at most limit rows, newest start_time first; with a limit of 5, at most
				// five sessions come back.
				sqlCommand.CommandText = "SELECT TOP (@limit) session_id,start_time,type,work FROM " + m_TableName + " ORDER BY start_time DESC";

				DbExtensions.AddParameter(sqlCommand, "limit", DbType.Int32).Value = limit;

				using (IDataReader reader = sqlCommand.ExecuteReader())
				{
					// Column ordinals are resolved once before the loop, not per row.
					int oSessId = reader.GetOrdinal("session_id");
					int oStart = reader.GetOrdinal("start_time");
					int oType = reader.GetOrdinal("type");
					int oWork = reader.GetOrdinal("work");

					// The limit also sets the initial capacity, so a negative limit makes the List
					// constructor throw, and the catch turns that into null.
					var result = new List<Tuple<long, DateTime, SessionType, string>>(limit);
					while (reader.Read())
					{
						// The type column is read as a byte and cast to SessionType; a NULL in any
						// of the four columns makes the typed getter throw, and the method returns
						// null.
						var tuple = new Tuple<long, DateTime, SessionType, string>(reader.GetInt64(oSessId), reader.GetDateTime(oStart), (SessionType)reader.GetByte(oType), reader.GetString(oWork));
						result.Add(tuple);
					}

					return result;
				}
			}
		}
		catch (Exception)
		{
			return null;
		}
	}

	internal void UpdateSessionState(string work, byte type)
	{
		using (IDbConnection sqlConnection = m_CreateSqlConnection())
		using (IDbCommand sqlCommand = sqlConnection.CreateCommand())
		using (IDbTransaction transaction = sqlConnection.BeginTransaction(IsolationLevel.Serializable))
		{
			sqlCommand.Transaction = transaction;

			// Only type and work are inserted, and the table supplies every other column.
			sqlCommand.CommandText = "IF NOT EXISTS (SELECT session_id FROM " + m_TableName + " WHERE work = @work AND type = @type) INSERT " + m_TableName + " (type,work) values (@type,@work)";

			// The byte value is sent as Int32, and work is sized to 4000 characters.
			DbExtensions.AddParameter(sqlCommand, "type", DbType.Int32).Value = type;
			DbExtensions.AddSizedParameter(sqlCommand, "work", DbType.String, 4000).Value = work;

			sqlCommand.ExecuteNonQuery();

			// Commits through the command's Transaction property, which is the same object; if any
			// earlier step throws, the transaction is disposed without a commit.
			sqlCommand.Transaction.Commit();
		}
	}
}
