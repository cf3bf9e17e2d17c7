/*
 * Updates one column in every row whose key is in a given list, binding the new value as a single
 * command parameter rather than writing it into the SQL text. Both methods attach the parameter to
 * the caller's command, build and run the UPDATE with an IN condition over the key values, then
 * remove the parameter again.
 */
using System;
using System.Collections.Generic;
using System.Data;
using ZalvaRel.Configuration;

internal static partial class DbCommandExtensions
{
    internal static void SetBinaryAndUpdate(this IDbCommand dbCommand, String tableName, String keyFieldName, IList<long> keyValues, String columnName, object dataValues)
    {
        try
        {
            IDbDataParameter dbParameter = dbCommand.CreateParameter();
            dbParameter.ParameterName = ParamName;
            dbParameter.Value = dataValues;
            // Forcing Binary is the only difference from UpdateWithValue, which leaves the
            // parameter type to whatever the provider sets.
            dbParameter.DbType = DbType.Binary;
            dbCommand.Parameters.Add(dbParameter);

            String commandText = SqlCommandBuilder.BuildUpdateSQLCommand(tableName, columnName + "=" + ParamName,
                                    SqlCommandBuilder.BuildINConditions(tableName + "." + keyFieldName, keyValues));
            dbCommand.CommandText = commandText;
            dbCommand.ExecuteNonQuery();
        }
        finally
        {
            // Runs even when building or executing throws, so the caller's command is left with no
            // parameters for its next use.
            dbCommand.Parameters.Clear();
        }
    }

    /// <summary>
    /// Same steps as SetBinaryAndUpdate, but the parameter's DbType is left as the provider sets
    /// it.
    /// </summary>
    internal static void UpdateWithValue(this IDbCommand dbCommand, String tableName, String keyFieldName, IList<long> keyValues, String columnName, object dataValues)
    {
        try
        {
            IDbDataParameter dbParameter = dbCommand.CreateParameter();
            dbParameter.ParameterName = ParamName;
            dbParameter.Value = dataValues;
            dbCommand.Parameters.Add(dbParameter);

            String commandText = SqlCommandBuilder.BuildUpdateSQLCommand(tableName, columnName + "=" + ParamName,
                                    SqlCommandBuilder.BuildINConditions(tableName + "." + keyFieldName, keyValues));
            dbCommand.CommandText = commandText;
            dbCommand.ExecuteNonQuery();
        }
        finally
        {
            dbCommand.Parameters.Clear();
        }
    }
}
