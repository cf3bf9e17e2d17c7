/*
 * Takes a connection from the factory and begins one transaction on it at construction. Commands
 * from CreateCommand run inside that transaction until Commit or Rollback, and Dispose releases
 * the transaction before the connection.
 */
using System.Data;
using UdPluginApi.Data;
using UdPluginApi.Framework;

internal sealed class DbTransactionScope : IUdTransaction
{
    private readonly IDbConnection connection;

    private readonly IDbTransaction transaction;

    internal DbTransactionScope(IUdDbConnectionFactory connectionFactory)
    {
        this.connection = connectionFactory.CreateConnection();
        this.transaction = this.connection.BeginTransaction();
    }

    internal IDbCommand CreateCommand()
    {
        // The command comes from the transaction's own connection, so it cannot target a different
        // connection than the one the transaction belongs to.
        IDbCommand result = transaction.Connection.CreateCommand();
        result.Transaction = transaction;
        return result;
    }

    public void Rollback()
    {
        transaction.Rollback();
    }

    public void Commit()
    {
        transaction.Commit();
    }

    public void Dispose()
    {
        transaction.Dispose();
        connection.Dispose();
    }
}
