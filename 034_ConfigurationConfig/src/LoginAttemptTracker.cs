/*
 * Tracks attempts per user in dbo.UserSessions, where each row holds a Session counter that this
 * code caps at 20. Both public methods run all their statements in one transaction and start by
 * flagging every row with a positive Session as Leaving. AreAllFailuresAllowed then advances the
 * user's counter, or inserts a first row, and returns false once the user's highest counter has
 * reached 20; LoginSuccessful deletes the rows holding the user's lowest counter. Each helper sets
 * the command's Transaction because the connection already has one open.
 */
using System;
using System.Data;
using ConfigurationConfig.Models;
using UdPluginApi.Framework;
using ZalvaRel.Extensions;

internal sealed class LoginAttemptTracker
{
    private readonly IUdDbConnectionFactory _dbConnectionFactory;
    private readonly User _user;

    internal LoginAttemptTracker(
        IUdDbConnectionFactory dbConnectionFactory, User user)
    {
        _dbConnectionFactory = dbConnectionFactory;
        _user = user;
    }

    /// <summary>
    /// Trace: a highest counter of 5 becomes 6; 19 is set straight to 20, and the next call then
    /// reads 20 and returns false without changing anything. With no rows, GetLastSession gives 0,
    /// the update touches nothing, and a row with Session 1 is inserted.
    /// </summary>
    internal bool AreAllFailuresAllowed()
    {
        bool operationSucces = false;

        using (var connection = _dbConnectionFactory.CreateConnection())
        {
            using (var transaction = connection.BeginTransaction())
            {
                MakingCurrentTheOnly(transaction);
                int currentSession = GetLastSession(transaction);

                if (currentSession < 20)
                {
                    if (!MakeCurrentSessionForCurrentUnique(
                        transaction, currentSession + 1 == 20))
                    {
                        ReAssigningSessionIdentifier(transaction);
                    }
                    operationSucces = true;
                }

                transaction.Commit();
            }
        }

        return operationSucces;
    }

    internal bool LoginSuccessful()
    {
        // Deletes and returns true only when the user's highest counter is below 20; at 20 or
        // above nothing is deleted and false is returned.
        bool applicationExit = false;

        using (var connection = _dbConnectionFactory.CreateConnection())
        {
            using (var transaction = connection.BeginTransaction())
            {
                MakingCurrentTheOnly(transaction);
                if (GetLastSession(transaction) < 20)
                {
                    DeletedWastedSessionsAndDeniesOtherToEnterTheSession(transaction);
                    applicationExit = true;
                }

                transaction.Commit();
            }
        }

        return applicationExit;
    }

    private static void MakingCurrentTheOnly(IDbTransaction transaction)
    {
        using (var command = transaction.Connection.CreateCommand())
        {
            command.Transaction = transaction;

            // Has no user filter, so rows of every user with Session above 0 are flagged.
            command.CommandText = "UPDATE dbo.UserSessions SET Leaving = 1 WHERE Session > 0";

            command.ExecuteNonQuery();
        }
    }

    private bool MakeCurrentSessionForCurrentUnique(
        IDbTransaction transaction, bool ifWriteConfirmation)
    {
        using (var command = transaction.Connection.CreateCommand())
        {
            command.Transaction = transaction;

            command.CommandText =
ifWriteConfirmation ?
@"UPDATE dbo.UserSessions
   SET Session = 20, Refreshing = 0, Leaving = 0
 WHERE UserId = @userId"
:
@"UPDATE dbo.UserSessions
   SET Session = Session + 1, Refreshing = 0, Leaving = 0
 WHERE UserId = @userId";

            command.AddParameter("@userId", System.Data.DbType.Int32).Value = _user.Id;

            // False means the user has no rows yet, which sends the caller to the insert.
            return command.ExecuteNonQuery() > 0;
        }
    }

    private void ReAssigningSessionIdentifier(IDbTransaction transaction)
    {
        using (var command = transaction.Connection.CreateCommand())
        {
            command.Transaction = transaction;

            // COALESCE turns the MIN over no rows into 0, so a user's first row gets Session 1.
            command.CommandText =
@"INSERT INTO dbo.UserSessions (UserId, Session)
     SELECT @userId, COALESCE(MIN(Session), 0) + 1
       FROM dbo.UserSessions
      WHERE UserId = @userId";

            command.AddParameter("@userId", System.Data.DbType.Int32).Value = _user.Id;

            command.ExecuteNonQuery();
        }
    }

    private int GetLastSession(IDbTransaction transaction)
    {
        using (var command = transaction.Connection.CreateCommand())
        {
            command.Transaction = transaction;

            command.CommandText = "SELECT MAX(Session) FROM dbo.UserSessions WHERE UserId = @userId";

            command.AddParameter("@userId", System.Data.DbType.Int32).Value = _user.Id;

            object ret = command.ExecuteScalar();

            // MAX over no rows returns NULL, read here as 0.
            return (ret == null || ret == DBNull.Value) ? 0 : Convert.ToInt32(ret);
        }
    }

    private void DeletedWastedSessionsAndDeniesOtherToEnterTheSession(IDbTransaction transaction)
    {
        using (var command = transaction.Connection.CreateCommand())
        {
            command.Transaction = transaction;

            // The subquery picks the user's lowest Session value; the outer DELETE matches rows by
            // that value alone, not by user.
            command.CommandText = 
@"DELETE
  FROM dbo.UserSessions
 WHERE Session =
(
  SELECT MIN(Session)
    FROM dbo.UserSessions
   WHERE UserId = @userId)";

            command.AddParameter("@userId", System.Data.DbType.Int32).Value = _user.Id;

            command.ExecuteNonQuery();
        }
    }
}
