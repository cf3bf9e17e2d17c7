// SqlServerStub (a stand-in for SQL Server, which can't be had here): stands in for SqlClient's connection and
// transaction, over one SQLite file per database.
using System;
using System.Data;
using System.Data.Common;
using System.IO;
using Mono.Data.Sqlite;

namespace SqlServerStub
{
	/// <summary>
	/// Connection over one SQLite file. The SqlClient connection string is kept as given; only its
	/// data source (the file) and initial catalog are used, the other SqlClient keys are ignored.
	/// </summary>
	public sealed class StubConnection : DbConnection
	{
		private SqliteConnection m_Connection;
		private string m_ConnectionString = string.Empty;
		private string m_Database = string.Empty;

		public override string ConnectionString
		{
			get { return m_ConnectionString; }
			set
			{
				m_ConnectionString = value ?? string.Empty;
				m_Database = ReadKey(m_ConnectionString, "Initial Catalog", "Database");
			}
		}

		public override string Database
		{
			get { return m_Database; }
		}

		public override string DataSource
		{
			get { return ReadKey(m_ConnectionString, "Data Source", "Server"); }
		}

		public override string ServerVersion
		{
			get { return m_Connection.ServerVersion; }
		}

		public override ConnectionState State
		{
			get { return m_Connection == null ? ConnectionState.Closed : m_Connection.State; }
		}

		internal SqliteConnection Inner
		{
			get { return m_Connection; }
		}

		public override void Open()
		{
			// A relative file name is taken from the program's folder, so the programs started
			// from one folder share one database file. SQLite creates a missing file.
			string file = DataSource;
			if (!Path.IsPathRooted(file))
				file = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, file);

			var builder = new DbConnectionStringBuilder();
			builder["Data Source"] = file;
			// Guids are kept as text, as the T-SQL scripts write them.
			builder["BinaryGUID"] = "False";

			m_Connection = new SqliteConnection(builder.ConnectionString);
			m_Connection.Open();

			// SQL Server checks foreign keys; SQLite only does when asked to.
			using (var command = m_Connection.CreateCommand())
			{
				command.CommandText = "PRAGMA foreign_keys = ON";
				command.ExecuteNonQuery();
			}
		}

		public override void Close()
		{
			m_Connection?.Close();
		}

		/// <summary>
		/// One file holds one database, so USE and ChangeDatabase only record the name.
		/// </summary>
		public override void ChangeDatabase(string databaseName)
		{
			m_Database = databaseName;
		}

		protected override DbTransaction BeginDbTransaction(IsolationLevel isolationLevel)
		{
			// SQLite transactions are serializable; Mono.Data.Sqlite takes only Serializable
			// (locks at once) and ReadCommitted (locks on first write), so stronger levels are
			// run as Serializable.
			if (isolationLevel != IsolationLevel.ReadCommitted && isolationLevel != IsolationLevel.Unspecified)
				isolationLevel = IsolationLevel.Serializable;

			return new StubTransaction(this, m_Connection.BeginTransaction(isolationLevel));
		}

		protected override DbCommand CreateDbCommand()
		{
			return new StubCommand { Connection = this };
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
				m_Connection?.Dispose();
			base.Dispose(disposing);
		}

		private static string ReadKey(string connectionString, string key, string alias)
		{
			var builder = new DbConnectionStringBuilder { ConnectionString = connectionString };
			object value;
			if (builder.TryGetValue(key, out value) || builder.TryGetValue(alias, out value))
				return Convert.ToString(value);
			return string.Empty;
		}
	}

	internal sealed class StubTransaction : DbTransaction
	{
		private readonly StubConnection m_Connection;

		internal StubTransaction(StubConnection connection, SqliteTransaction transaction)
		{
			m_Connection = connection;
			Inner = transaction;
		}

		internal SqliteTransaction Inner { get; }

		public override IsolationLevel IsolationLevel
		{
			get { return Inner.IsolationLevel; }
		}

		protected override DbConnection DbConnection
		{
			get { return m_Connection; }
		}

		public override void Commit()
		{
			Inner.Commit();
		}

		public override void Rollback()
		{
			Inner.Rollback();
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
				Inner.Dispose();
			base.Dispose(disposing);
		}
	}
}
