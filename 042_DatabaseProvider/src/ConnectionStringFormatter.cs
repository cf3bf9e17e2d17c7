using System.Data.SqlClient;

/// <summary>
/// The informative form of a connection string: its server and database only, so that no
/// credentials are shown or passed on.
/// </summary>
internal sealed class ConnectionStringFormatter
{
	private readonly string m_ConnectionString;

	internal ConnectionStringFormatter(string connectionString)
	{
		m_ConnectionString = connectionString;
	}

	public override string ToString()
	{
		var source = new SqlConnectionStringBuilder(m_ConnectionString);
		var informative = new SqlConnectionStringBuilder { DataSource = source.DataSource, InitialCatalog = source.InitialCatalog };
		return informative.ConnectionString;
	}
}
