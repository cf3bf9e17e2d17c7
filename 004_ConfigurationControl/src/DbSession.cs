// Joined from EvteTix 012 (DbTransactionScope.cs): the common-user helpers call it DbSession.
using System;
using System.Data;
using UdPluginApi.Data;
using UdPluginApi.Framework;

/// <summary>
/// Owns a connection and one transaction on it. Dispose releases the transaction first, then the
/// connection.
/// </summary>
internal sealed class DbSession : IUdTransaction, IDisposable
{
	private readonly IDbConnection connection;

	private readonly IDbTransaction transaction;

	internal DbSession(IUdDbConnectionFactory factory)
	{
		this.connection = factory.CreateConnection();
		this.transaction = this.connection.BeginTransaction();
	}

	internal IDbCommand CreateCommand()
	{
		IDbCommand dbCommand = this.transaction.Connection.CreateCommand();
		// Each command must be enlisted in the transaction explicitly, or it runs outside it.
		dbCommand.Transaction = this.transaction;
		return dbCommand;
	}

	public void Rollback()
	{
		this.transaction.Rollback();
	}

	public void Commit()
	{
		this.transaction.Commit();
	}

	public void Dispose()
	{
		this.transaction.Dispose();
		this.connection.Dispose();
	}
}
