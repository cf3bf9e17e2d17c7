/*
 * Extension methods that write one value into a field of every row whose key is in a list, through
 * a single command parameter. The UPDATE text comes from SqlCommandBuilder, with the field name
 * joined to a string-table fragment as the target and an IN condition on the table-qualified key
 * field over keyValues.
 */
using System.Data;

internal static class DbCommandExtensions
{
    internal static void UpdateBinaryValue(this System.Data.IDbCommand command, string tableName, string keyFieldName, System.Collections.Generic.IList<long> keyValues, string fieldName, object value)
    {
        try
        {
            System.Data.IDbDataParameter parameter = command.CreateParameter();
            parameter.ParameterName = StringTable.ni(-593022527);
            parameter.Value = value;
            // Setting Binary explicitly stops the provider from inferring the type from the value,
            // so the parameter is typed binary whatever the value holds.
            parameter.DbType = System.Data.DbType.Binary;
            command.Parameters.Add(parameter);
            string sql = ZalvaRel.Configuration.SqlCommandBuilder.BuildUpdateSQLCommand(tableName, fieldName + StringTable.ni(-593022658), ZalvaRel.Configuration.SqlCommandBuilder.BuildINConditions(tableName + StringTable.ni(-593022676) + keyFieldName, (System.Collections.IEnumerable)keyValues));
            command.CommandText = sql;
            command.ExecuteNonQuery();
        }

        finally
        {
            // The command is shared by callers, so the parameter is removed even when
            // ExecuteNonQuery throws; otherwise the next statement on it would carry a stale
            // parameter.
            command.Parameters.Clear();
        }
    }

    internal static void UpdateValue(this System.Data.IDbCommand command, string tableName, string keyFieldName, System.Collections.Generic.IList<long> keyValues, string fieldName, object value)
    {
        try
        {
            // Same steps as UpdateBinaryValue, except that the parameter's type is left for the
            // provider to infer from value.
            System.Data.IDbDataParameter parameter = command.CreateParameter();
            parameter.ParameterName = StringTable.ni(-593022527);
            parameter.Value = value;
            command.Parameters.Add(parameter);
            string sql = ZalvaRel.Configuration.SqlCommandBuilder.BuildUpdateSQLCommand(tableName, fieldName + StringTable.ni(-593022658), ZalvaRel.Configuration.SqlCommandBuilder.BuildINConditions(tableName + StringTable.ni(-593022676) + keyFieldName, (System.Collections.IEnumerable)keyValues));
            command.CommandText = sql;
            command.ExecuteNonQuery();
        }

        finally
        {
            command.Parameters.Clear();
        }
    }
}
