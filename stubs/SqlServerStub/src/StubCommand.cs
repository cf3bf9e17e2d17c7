// SqlServerStub (a stand-in for SQL Server, which can't be had here): stands in for SqlClient's command, running
// the suite's T-SQL, rewritten, on SQLite.
using System.Data;
using System.Data.Common;
using Mono.Data.Sqlite;

namespace SqlServerStub
{
	/// <summary>
	/// Keeps the T-SQL text as given and hands the rewritten text on to a SQLite command at
	/// execution. Parameters are SQLite's own; "@name" and "name" both bind to @name. A
	/// StoredProcedure command runs the body its CREATE PROCEDURE kept (TSqlRewriter).
	/// </summary>
	public sealed class StubCommand : DbCommand
	{
		private readonly SqliteCommand m_Command = new SqliteCommand();
		private readonly SqliteCommand m_Bound = new SqliteCommand();
		private StubConnection m_Connection;
		private StubTransaction m_Transaction;

		public override string CommandText { get; set; }

		public override int CommandTimeout
		{
			get { return m_Command.CommandTimeout; }
			set { m_Command.CommandTimeout = value; }
		}

		public override CommandType CommandType { get; set; } = CommandType.Text;

		public override bool DesignTimeVisible { get; set; }

		public override UpdateRowSource UpdatedRowSource { get; set; }

		protected override DbConnection DbConnection
		{
			get { return m_Connection; }
			set { m_Connection = (StubConnection) value; }
		}

		protected override DbParameterCollection DbParameterCollection
		{
			get { return m_Command.Parameters; }
		}

		protected override DbTransaction DbTransaction
		{
			get { return m_Transaction; }
			set { m_Transaction = (StubTransaction) value; }
		}

		public override void Cancel()
		{
			m_Bound.Cancel();
		}

		/// <summary>
		/// SQLite prepares each statement when it runs.
		/// </summary>
		public override void Prepare()
		{
		}

		protected override DbParameter CreateDbParameter()
		{
			return m_Command.CreateParameter();
		}

		/// <summary>
		/// A script is run batch by batch (GO lines); the counts of the batches are added up, and
		/// text left empty after rewriting (USE alone) gives -1 as SQL Server does.
		/// </summary>
		public override int ExecuteNonQuery()
		{
			int result = -1;
			foreach (string batch in TSqlRewriter.SplitBatches(Text))
			{
				string sql = TSqlRewriter.Rewrite(batch, m_Connection.Database);
				if (string.IsNullOrWhiteSpace(sql))
					continue;

				int count = Bind(sql).ExecuteNonQuery();
				if (count >= 0)
					result = (result < 0 ? 0 : result) + count;
			}
			return result;
		}

		public override object ExecuteScalar()
		{
			string sql = TSqlRewriter.Rewrite(Text, m_Connection.Database);
			if (string.IsNullOrWhiteSpace(sql))
				return null;

			using (var reader = new StubDataReader(Bind(sql).ExecuteReader()))
				return reader.Read() ? reader.GetValue(0) : null;
		}

		protected override DbDataReader ExecuteDbDataReader(CommandBehavior behavior)
		{
			return new StubDataReader(Bind(TSqlRewriter.Rewrite(Text, m_Connection.Database)).ExecuteReader(behavior));
		}

		private string Text
		{
			get
			{
				if (CommandType != CommandType.StoredProcedure)
					return CommandText;
				using (SqliteCommand command = m_Connection.Inner.CreateCommand())
				{
					command.Transaction = m_Transaction?.Inner;
					command.CommandText = "SELECT [body] FROM [" + TSqlRewriter.Procedures + "] WHERE [name] = @name";
					command.Parameters.AddWithValue("@name", TSqlRewriter.ProcedureName(CommandText));
					return command.ExecuteScalar() as string ?? throw new SqliteException("Could not find stored procedure '" + CommandText + "'.");
				}
			}
		}

		/// <summary>
		/// Runs on copies of the parameters: as SqlClient, a binary value is sent up to its Size only, and the
		/// caller's buffer stays as it is.
		/// </summary>
		private SqliteCommand Bind(string sql)
		{
			m_Bound.Connection = m_Connection.Inner;
			m_Bound.Transaction = m_Transaction?.Inner;
			m_Bound.CommandText = sql;
			m_Bound.Parameters.Clear();
			foreach (SqliteParameter parameter in m_Command.Parameters)
			{
				var bound = (SqliteParameter) parameter.Clone();
				if (parameter.Value is byte[] bytes && parameter.Size > 0 && parameter.Size < bytes.Length)
				{
					System.Array.Resize(ref bytes, parameter.Size);
					bound.Value = bytes;
				}
				m_Bound.Parameters.Add(bound);
			}
			return m_Bound;
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				m_Command.Dispose();
				m_Bound.Dispose();
			}
			base.Dispose(disposing);
		}
	}
}
