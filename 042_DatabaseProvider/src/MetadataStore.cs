using System;
using System.Data;
using System.Data.Common;

/// <summary>
/// Reads the row of one plug-in class from the plug-in table: its installed VERSION and its
/// CONTEXT, the application context the programs open the database with.
/// </summary>
internal sealed class MetadataStore
{
	private readonly Func<DbConnection> m_CreateSqlConnection;
	private readonly string m_TableName;

	internal MetadataStore(Func<DbConnection> createSqlConnection, string tableName)
	{
		m_CreateSqlConnection = createSqlConnection;
		m_TableName = tableName;
	}

	/// <summary>
	/// Null when the class has no row or no version.
	/// </summary>
	internal Version CiPluginVersion(Guid pluginClass)
	{
		string version = ReadColumn("VERSION", pluginClass);
		return version == null ? null : new Version(version);
	}

	/// <summary>
	/// Null when the class has no row.
	/// </summary>
	internal string CiAppTypeUID(Guid applicationClass)
	{
		return ReadColumn("CONTEXT", applicationClass);
	}

	private string ReadColumn(string columnName, Guid pluginClass)
	{
		using (DbConnection sqlConnection = m_CreateSqlConnection())
		using (DbCommand sqlCommand = sqlConnection.CreateCommand())
		{
			sqlCommand.CommandText = "SELECT " + columnName + " FROM " + m_TableName + " WHERE CLASS = @class";

			DbExtensions.AddParameter(sqlCommand, "class", DbType.Guid).Value = pluginClass;

			object value = sqlCommand.ExecuteScalar();
			return value == null || value == DBNull.Value ? null : (string) value;
		}
	}
}
