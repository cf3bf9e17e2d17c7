// SqlServerStub: a stand-in for SQL Server on this machine, where no SQL Server can be had.
// It is an ADO.NET provider (factory, connection, command, transaction, reader) that hands the
// suite's T-SQL on to SQLite through Mono's Mono.Data.Sqlite, after TSqlRewriter has rewritten the
// T-SQL constructs the suite's code sends. One SQLite file holds one database; the connection
// string keeps the SqlClient form ("Data Source=<file>;Initial Catalog=<name>;...").
// Programs name it in App.config under <system.data><DbProviderFactories> with the invariant name
// "SqlServerStub". Run as a program it creates a database file and runs T-SQL scripts on it.
using System.Data.Common;
using Mono.Data.Sqlite;

namespace SqlServerStub
{
	public sealed class SqlServerStubFactory : DbProviderFactory
	{
		/// <summary>
		/// DbProviderFactories reads this field to get the factory.
		/// </summary>
		public static readonly SqlServerStubFactory Instance = new SqlServerStubFactory();

		public override DbConnection CreateConnection()
		{
			return new StubConnection();
		}

		public override DbCommand CreateCommand()
		{
			return new StubCommand();
		}

		public override DbParameter CreateParameter()
		{
			return new SqliteParameter();
		}
	}
}
