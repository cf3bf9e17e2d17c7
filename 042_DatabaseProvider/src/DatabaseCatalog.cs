using System;
using System.Data;

/// <summary>
/// Reads the unique identifier the database was given when it was created, from its one-row
/// DatabaseCatalog table; the service and its clients compare it to know they share a database.
/// </summary>
internal sealed class DatabaseCatalog
{
	private readonly Func<IDbConnection> m_CreateSqlConnection;

	internal DatabaseCatalog(Func<IDbConnection> createSqlConnection)
	{
		m_CreateSqlConnection = createSqlConnection;
	}

	internal string Uid()
	{
		using (IDbConnection sqlConnection = m_CreateSqlConnection())
		using (IDbCommand sqlCommand = sqlConnection.CreateCommand())
		{
			sqlCommand.CommandText = "SELECT TOP (1) Uid FROM DatabaseCatalog";

			return Convert.ToString(sqlCommand.ExecuteScalar());
		}
	}
}
