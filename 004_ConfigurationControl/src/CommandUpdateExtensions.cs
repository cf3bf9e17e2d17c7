// Joined from EvteTix 012 (CommandUpdateExtensions.cs) into the BraleNix family.
using System.Collections.Generic;
using System.Data;

internal static class CommandUpdateExtensions
{
    /// <summary>
    /// Sets column to value as binary on every row whose key is in keys, using one parameterized
    /// UPDATE.
    /// </summary>
    internal static void UpdateBinaryRows(this IDbCommand command, string table, string keyColumn, IList<long> keys, string column, object value)
    {
        try
        {
            var param = command.CreateParameter();
            param.ParameterName = "@" + column;
            param.Value = value;
            param.DbType = DbType.Binary;
            command.Parameters.Add(param);

            var cmdText = ZalvaRel.Configuration.SqlCommandBuilder.BuildUpdateSQLCommand(table, column + ""
                , ZalvaRel.Configuration.SqlCommandBuilder.BuildINConditions(table + "." + keyColumn, keys));
            command.CommandText = cmdText;
            command.ExecuteNonQuery();
        }
        finally
        {
            // Parameters are cleared even when the update fails, so the shared command can be
            // reused.
            command.Parameters.Clear();
        }
    }

    /// <summary>
    /// Same as UpdateBinaryRows, but leaves the parameter type to the provider.
    /// </summary>
    internal static void UpdateRows(this IDbCommand command, string table, string keyColumn, IList<long> keys, string column, object value)
    {
        try
        {
            var param = command.CreateParameter();
            param.ParameterName = "@" + column;
            param.Value = value;
            command.Parameters.Add(param);

            var cmdText = ZalvaRel.Configuration.SqlCommandBuilder.BuildUpdateSQLCommand(table, column + ""
                , ZalvaRel.Configuration.SqlCommandBuilder.BuildINConditions(table + "." + keyColumn, keys));
            command.CommandText = cmdText;
            command.ExecuteNonQuery();
        }
        finally
        {
            command.Parameters.Clear();
        }
    }
}
