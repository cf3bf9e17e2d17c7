/*
 * Helpers used by the backends. They add typed parameters to commands, open a connection with
 * retries and doubling delays, and write exceptions to the Windows event log. They also translate
 * between placeholder tokens and concrete database names, using the pair list each backend
 * supplies.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Diagnostics;
using System.Configuration;


static class DbExtensions
{
    internal static IDbDataParameter AddParameter(this IDbCommand command, string parameterName, DbType dbType)
    {
        IDbDataParameter parameter = command.CreateParameter();
        parameter.ParameterName = parameterName;
        parameter.DbType = dbType;
        command.Parameters.Add(parameter);
        return parameter;
    }

    internal static IDbDataParameter AddSizedParameter(this IDbCommand command, String parameterName, DbType dbType, int size)
    {
        IDbDataParameter parameter = command.CreateParameter();
        parameter.ParameterName = parameterName;
        parameter.DbType = dbType;
        parameter.Size = size;
        command.Parameters.Add(parameter);
        return parameter;
    }

    internal static DbConnection OpenWithRetry(ConnectionStringSettings connection)
    {
        if (connection == null)
            throw new ArgumentNullException(nameof(connection));

        // The loop runs for i = 0 to 3, which gives four attempts. It sleeps 1000, 2000 and 4000
        // ms before attempts two to four, so about 7 seconds pass before the last error is
        // rethrown.
        int sleepTime = 1000, repeatCount = 3;

        // The factory is looked up outside the loop. An unregistered provider name therefore fails
        // at once, with no retries.
        var providerFactory = System.Data.Common.DbProviderFactories.GetFactory(connection.ProviderName);

        for (int i = 0; i <= repeatCount; i++)
        {
            if (i > 0)
            {
                System.Threading.Thread.Sleep(sleepTime);
                sleepTime *= 2;
            }

            DbConnection dbConnection = null;

            try
            {
                dbConnection = providerFactory.CreateConnection();
                dbConnection.ConnectionString = connection.ConnectionString;
                dbConnection.Open();

                return dbConnection;
            }
            catch (Exception ex)
            {
                ex.LogException();

                // Each failed attempt's connection is disposed before the next one. The variable
                // is still null if CreateConnection itself threw.
                dbConnection?.Dispose();

                // A bare throw keeps the original stack trace of the last failure.
                if (i == repeatCount)
                    throw;
            }
        }

        // Not reached: when all four attempts fail, the last error is rethrown.
        return null;
    }

    internal static void LogException(this Exception ex)
    {
        // All logging errors are swallowed, so a failure to write the event log cannot replace the
        // exception being handled by the caller.
        try
        {
            using (EventLog log = new EventLog())
            {
                log.Source = "Dorbelia_License_Broker_DB_Provider";
                log.WriteEntry($"{ex.Message}\r\nStack trace:\r\n{ex.StackTrace}");
            }
        }
        catch (Exception)
        {
        }
    }

    internal static string ExpandPlaceholders(this IProviderBackend provider, string s)
    {
        if (String.IsNullOrWhiteSpace(s))
            return s;

        // The pairs are applied in the order the backend yields them, each as a plain substring
        // replace. For example, "SELECT * FROM $PLUGINS$" becomes "SELECT * FROM [UD].[PLUGINS]".
        // Null or whitespace input is returned unchanged.
        foreach (var item in provider.EnumParameterDBName())
            s = s.Replace(item.Key, item.Value);

        return s;
    }

    internal static string CollapsePlaceholders(this IProviderBackend provider, string s)
    {
        if (String.IsNullOrWhiteSpace(s))
            return s;

        // This is the reverse mapping: each concrete name is replaced by its token, in the same
        // pair order.
        foreach (var item in provider.EnumParameterDBName())
            s = s.Replace(item.Value, item.Key);

        return s;
    }

}
