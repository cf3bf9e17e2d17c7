/*
 * Asks the database whether any row matches a cookie, an index and one of a set of integer values.
 * The values are bound as numbered parameters, and their names are substituted into a query
 * format. One instance built from a transaction scope can be reused for repeated checks over the
 * same value set. The static Exists builds a throwaway instance holding one value and disposes its
 * command afterwards. Every call clears and rebuilds the command's parameters, so calls on one
 * instance must not overlap.
 */
using System;
using System.Collections.Generic;
using System.Data;
using ZalvaRel.Extensions;

internal sealed partial class ExistenceChecker : IDisposable
{
    private readonly IDbCommand command;
    private readonly HashSet<int> set;

    internal ExistenceChecker(DbTransactionScope transactionScope, IEnumerable<int> operationModeValueCollection)
    {
        this.command = transactionScope.CreateCommand();
        // The HashSet drops duplicate values, so each value is bound only once.
        this.set = new HashSet<int>(operationModeValueCollection);

    }

    private ExistenceChecker(IDbConnection dbConnection, int operationModeValue)
    {
        this.command = dbConnection.CreateCommand();
        this.set = new HashSet<int>() { operationModeValue };
    }

    internal static bool Exists(string cookie, int deviceIndex, IDbConnection dbConnection)
    {
        // The given deviceIndex goes into the value set, and the @index parameter is then bound to
        // 0.
        using (ExistenceChecker identifyPanelId = new ExistenceChecker(dbConnection, deviceIndex))
        {
            return identifyPanelId.Exists(cookie, 0);
        }
    }

    internal bool Exists(string cookie, int deviceIndex)
    {
        this.command.Parameters.Clear();

        // Parameter names start at @sw_2 and count upward.
        const int FIRST_PARAM_CODE = 2;
        int paramCode = FIRST_PARAM_CODE;
        List<string> paramNameList = new List<string>();
        string paramName;
        foreach (int operationModeValue in this.set)
        {
            paramName = string.Format("@sw_{0}", paramCode++);
            paramNameList.Add(paramName);
            this.command.AddParameter(paramName, DbType.Int32).Value = operationModeValue;
            // After @sw_999 is added, paramCode reaches 1000, so a batch holds 998 values. That
            // batch is queried, true is returned on its first row, and otherwise the parameters
            // reset. For example, 2000 values run as batches of 998, 998 and 4.
            if (paramCode >= 1000)
            {
                // @cookie and @index are added after the @sw parameters, because the list was
                // cleared for each batch.
                this.SetParameter(cookie, deviceIndex);
                this.command.CommandText = string.Format(SQL_GET_DEVICE_INDEXES_NON_EMPTY_WITH_SW_NON_ZERO, string.Join(", ", paramNameList));
                using (IDataReader reader = this.command.ExecuteReader())
                {
                    if (reader.Read())
                    {
                        return true;
                    }
                }
                this.command.Parameters.Clear();
                paramNameList.Clear();
                paramCode = FIRST_PARAM_CODE;
            }
        }
        // paramCode above 2 means unqueried values remain. An empty set returns false without
        // touching the database.
        if (paramCode > FIRST_PARAM_CODE)
        {
            this.SetParameter(cookie, deviceIndex);
            this.command.CommandText = string.Format(SQL_GET_DEVICE_INDEXES_NON_EMPTY_WITH_SW_NON_ZERO, string.Join(", ", paramNameList));
            using (IDataReader reader = this.command.ExecuteReader())
            {
                return reader.Read();
            }
        }
        return false;
    }

    private void SetParameter(string cookie, int deviceIndex)
    {
        this.command.AddParameter("@cookie", DbType.String, 59).Value = cookie;
        this.command.AddParameter("@index", DbType.Int32).Value = deviceIndex;
    }

    /// <summary>
    /// Explicit implementation, so disposal happens only through IDisposable, as in a using block.
    /// </summary>
    void IDisposable.Dispose()
    {
        this.command.Dispose();
    }
}
