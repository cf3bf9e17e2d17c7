/*
 * Wraps an open DbConnection so that command text is expanded through the provider's placeholder
 * routine on the way in and collapsed on the way out, and so that open transactions are tracked
 * per inner connection. On construction it switches the connection to the given catalog, reads
 * @@DBTS, and stores that value with an empty transaction set in the static Verifications map,
 * keyed by the inner connection. BeginTransaction adds each inner transaction to that set, and
 * ProtectedTransaction removes it on commit, rollback or dispose. Close and Dispose run
 * CheckConsistency, which removes the map entry, disposes any transactions still tracked and
 * reruns the @@DBTS query.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;

internal sealed partial class ProtectedConnection : DbConnection
{
	/// <summary>
	/// Shared by every instance and guarded by locking the dictionary itself, while each entry's
	/// transaction set is guarded by its own lock; the key is the inner connection object.
	/// </summary>
	private static readonly IDictionary<DbConnection, KeyValuePair<byte[], HashSet<DbTransaction>>> Verifications = new Dictionary<DbConnection, KeyValuePair<byte[], HashSet<DbTransaction>>>();

	private readonly StandaloneDbProvider m_Provider;
	private readonly DbConnection m_Connection;

	internal ProtectedConnection(StandaloneDbProvider provider, string catalog, DbConnection connection)
	{
		m_Provider = provider;
		// Runs before m_Connection is assigned; Dictionary.Add throws ArgumentException if the
		// same inner connection is wrapped again while its entry is still present.
		VerifyParams(connection, catalog);
		m_Connection = connection;
	}

	private static void VerifyParams(DbConnection connection, string catalog)
	{
		using (DbCommand command = connection.CreateCommand())
		{
			// USE switches the session's database for all later commands on this connection; the
			// cast to binary makes ExecuteScalar hand back a byte[].
			command.CommandText = string.Format("USE [{0}];\nSELECT CAST(@@DBTS as binary);", catalog);
			byte[] tmstmp = (byte[]) command.ExecuteScalar();

			lock (Verifications)
				Verifications.Add(connection, new KeyValuePair<byte[], HashSet<DbTransaction>>(tmstmp, new HashSet<DbTransaction>()));
		}
	}

	public override string ConnectionString
	{
		get { return m_Connection.ConnectionString; }
		set { throw new NotSupportedException(); }
	}

	public override string DataSource
	{
		get { return m_Connection.DataSource; }
	}

	public override string Database
	{
		get { return m_Connection.Database; }
	}

	public override string ServerVersion
	{
		get { return m_Connection.ServerVersion; }
	}

	public override ConnectionState State
	{
		get { return m_Connection.State; }
	}

	public override int ConnectionTimeout
	{
		get { return m_Connection.ConnectionTimeout; }
	}

	public override void ChangeDatabase(string databaseName)
	{
		throw new NotSupportedException();
	}

	public override void Close()
	{
		// The check runs first because it needs the connection still open; after Close it does
		// nothing.
		CheckConsistency();
		m_Connection.Close();
	}

	public override void Open()
	{
		throw new NotSupportedException();
	}

	internal string EncryptName(string statement)
	{
		// Used by the command's CommandText setter; DecryptName below is its reverse, used by the
		// getter.
		return DbExtensions.ExpandPlaceholders(m_Provider, statement);
	}

	internal string DecryptName(string statement)
	{
		return DbExtensions.CollapsePlaceholders(m_Provider, statement);
	}

	protected override void Dispose(bool disposing)
	{
		try
		{
			// m_Connection is null only if VerifyParams threw in the constructor, and then the
			// check is skipped.
			if (m_Connection != null)
				CheckConsistency();
		}
		finally
		{
			// The finally block disposes the inner connection even when the check throws, but only
			// on an explicit Dispose, not from finalization.
			if (disposing)
				m_Connection.Dispose();
			base.Dispose(disposing);
		}
	}

	protected override DbTransaction BeginDbTransaction(IsolationLevel isolationLevel)
	{
		// The inner transaction starts first, so a failed begin leaves nothing tracked.
		DbTransaction transaction = m_Connection.BeginTransaction(isolationLevel);

		HashSet<DbTransaction> transactionsSet;

		// The map lock is released before the set lock is taken, so the two locks are never held
		// together.
		lock (Verifications)
			transactionsSet = Verifications[m_Connection].Value;

		lock (transactionsSet)
			transactionsSet.Add(transaction);

		// Callers receive the wrapper, and ProtectedCommand unwraps it again when it is assigned
		// as a command's transaction.
		return new ProtectedTransaction(this, transaction);
	}

	protected override DbCommand CreateDbCommand()
	{
		return new ProtectedCommand(this, m_Connection.CreateCommand());
	}

	/// <summary>
	/// Forwards everything to the inner command except CommandText, which is translated in both
	/// directions, and Connection and Transaction, which expose the wrappers.
	/// </summary>
	private sealed class ProtectedCommand : DbCommand
	{
		private readonly ProtectedConnection m_Connection;
		private readonly DbCommand m_Command;
		private ProtectedTransaction m_Transaction;

		internal ProtectedCommand(ProtectedConnection connection, DbCommand command)
		{
			m_Connection = connection;
			m_Command = command;
		}

		public override string CommandText
		{
			get { return m_Connection.DecryptName(m_Command.CommandText); }
			set { m_Command.CommandText = m_Connection.EncryptName(value); }
		}

		public override int CommandTimeout
		{
			get { return m_Command.CommandTimeout; }
			set { m_Command.CommandTimeout = value; }
		}

		public override CommandType CommandType
		{
			get { return m_Command.CommandType; }
			set { m_Command.CommandType = value; }
		}

		public override bool DesignTimeVisible
		{
			get { return m_Command.DesignTimeVisible; }
			set { m_Command.DesignTimeVisible = value; }
		}

		public override UpdateRowSource UpdatedRowSource
		{
			get { return m_Command.UpdatedRowSource; }
			set { m_Command.UpdatedRowSource = value; }
		}

		protected override DbConnection DbConnection
		{
			// Returns the wrapper, which is what the DbTransaction setter compares against.
			get { return m_Connection; }
			set { throw new NotSupportedException(); }
		}

		protected override DbParameterCollection DbParameterCollection
		{
			get { return m_Command.Parameters; }
		}

		protected override DbTransaction DbTransaction
		{
			get { return m_Transaction; }
			set {
				if (value == null)
				{
					m_Transaction = null;
					m_Command.Transaction = null;
				}
				else
				{
					// Only a transaction whose Connection is this same wrapper is accepted; a raw
					// inner transaction reports the inner connection and is rejected.
					if (value.Connection != Connection)
						throw new NotSupportedException();
					m_Transaction = (ProtectedTransaction) value;
					// The inner command needs the inner transaction, not the wrapper.
					m_Command.Transaction = m_Transaction.Transaction;
				}
			}
		}

		public override void Cancel()
		{
			m_Command.Cancel();
		}

		public override int ExecuteNonQuery()
		{
			return m_Command.ExecuteNonQuery();
		}

		public override object ExecuteScalar()
		{
			return m_Command.ExecuteScalar();
		}

		public override void Prepare()
		{
			m_Command.Prepare();
		}

		protected override DbParameter CreateDbParameter()
		{
			return m_Command.CreateParameter();
		}

		protected override DbDataReader ExecuteDbDataReader(CommandBehavior behavior)
		{
			return m_Command.ExecuteReader(behavior);
		}
	}

	private sealed partial class ProtectedTransaction : DbTransaction
	{
		private readonly ProtectedConnection m_Connection;
		private readonly DbTransaction m_Transaction;

		internal ProtectedTransaction(ProtectedConnection connection, DbTransaction transaction)
		{
			m_Connection = connection;
			m_Transaction = transaction;
		}

		/// <summary>
		/// With disposing false, Dispose skips both the inner dispose and untracking.
		/// </summary>
		~ProtectedTransaction()
		{
			Dispose(false);
		}

		public override IsolationLevel IsolationLevel
		{
			get { return m_Transaction.IsolationLevel; }
		}

		protected override DbConnection DbConnection
		{
			get { return m_Connection; }
		}

		public override void Commit()
		{
			m_Transaction.Commit();
			// Untracking happens only after the commit succeeds, so a failed commit leaves the
			// transaction in the set for CheckConsistencyOnline to dispose.
			m_Connection.UntrackTransaction(m_Transaction);
		}

		public override void Rollback()
		{
			m_Transaction.Rollback();
			m_Connection.UntrackTransaction(m_Transaction);
		}

		protected override void Dispose(bool disposing)
		{
			try
			{
				if (disposing)
				{
					m_Transaction.Dispose();
					m_Connection.UntrackTransaction(m_Transaction);
				}
			}
			finally
			{
				base.Dispose(disposing);
			}
		}
	}

	/// <summary>
	/// Returns false when the transaction was already removed, for example on Dispose after Commit;
	/// it requires the connection's entry to still be in Verifications.
	/// </summary>
	internal bool UntrackTransaction(DbTransaction transaction)
	{
		HashSet<DbTransaction> transactionsSet;

		lock (Verifications)
			transactionsSet = Verifications[m_Connection].Value;

		lock (transactionsSet)
			return transactionsSet.Remove(transaction);
	}

	private void CheckConsistency()
	{
		if (m_Connection.State != ConnectionState.Closed)
			CheckConsistencyOnline();
	}

	private void CheckConsistencyOnline()
	{
		KeyValuePair<byte[], HashSet<DbTransaction>> entry = default(KeyValuePair<byte[], HashSet<DbTransaction>>);
		HashSet<DbTransaction> transactions;

		bool removed = false;
		// Lookup and removal happen under one lock, so only the first of Close or Dispose gets
		// removed set to true and runs the rest; later calls return early.
		lock (Verifications)
			if (Verifications.TryGetValue(m_Connection, out entry))
				removed = Verifications.Remove(m_Connection);

		if (!removed)
			return;

		lock (transactions = entry.Value)
			if (transactions.Count > 0)
			{
				// Each leftover inner transaction is disposed, and exceptions are swallowed so one
				// failure does not stop the others.
				foreach (DbTransaction transaction in transactions)
					try
					{
						transaction.Dispose();
					}
					catch (Exception)
					{
					}
			}

		using (DbCommand command = m_Connection.CreateCommand())
		{
			// Rereads @@DBTS with the value stored at construction bound as the timestamp
			// parameter; the result is discarded and any error is swallowed.
			command.CommandText = "SELECT CAST(@@DBTS as binary)";
			DbParameter parameter = command.CreateParameter();
			parameter.ParameterName = "timestamp";
			parameter.DbType = DbType.Binary;
			parameter.Value = entry.Key;
			command.Parameters.Add(parameter);

			try
			{
				command.ExecuteNonQuery();
			}
			catch (Exception)
			{
			}
		}

		GC.KeepAlive(entry);
	}
}
