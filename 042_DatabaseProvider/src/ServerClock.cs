using System;
using System.Data.Common;
using System.Globalization;

/// <summary>
/// Reads the database server's current time, over a connection opened for each call.
/// </summary>
internal sealed class ServerClock
{
	private readonly Func<DbConnection> m_CreateSqlConnection;

	internal ServerClock(Func<DbConnection> createSqlConnection)
	{
		m_CreateSqlConnection = createSqlConnection;
	}

	internal DateTime EvalGSYSDATETIME()
	{
		using (DbConnection sqlConnection = m_CreateSqlConnection())
		using (DbCommand sqlCommand = sqlConnection.CreateCommand())
		{
			sqlCommand.CommandText = "SELECT SYSDATETIME()";

			return Convert.ToDateTime(sqlCommand.ExecuteScalar(), CultureInfo.InvariantCulture);
		}
	}
}
