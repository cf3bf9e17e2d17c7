/*
 * Writes one field value to every row whose id is in a list, by building an UPDATE statement with
 * an IN condition and binding the value as one named parameter. The two methods differ only in
 * that UpdateBinaryField sets the parameter type to DbType.Binary. Both clear the command's
 * parameters in a finally block, even when the update fails, so the same command can be reused for
 * the next query.
 */
using System.Data;
using System.Collections.Generic;
using System.Windows.Forms;
using ZalvaRel.Configuration;
using ZalvaRel.Extensions;
using ZENBEZA.Utilities.common;
using UdPluginApi.Utilities;

internal static class DbCommandExtensions
{
    /// <summary>
    /// Database exceptions reach the caller; the finally block still runs first.
    /// </summary>
    internal static void UpdateBinaryField(this IDbCommand dbCmd, string tName, string fromTableName, IList<long> conditionRowIDs, string fieldName, object fieldValue)
    {
        try
        {
            IDbDataParameter par = dbCmd.CreateParameter();
            par.ParameterName = StringTable.GetString2(908882510);
            par.Value = fieldValue;
            par.DbType = DbType.Binary;
            dbCmd.Parameters.Add(par);
            // The parameter name and the text appended to fieldName come from fixed string-table
            // entries, so the SET clause and the bound parameter stay paired in both methods.
            string sqlCmd = SqlCommandBuilder.BuildUpdateSQLCommand(tName, fieldName + StringTable.GetString2(908882513), SqlCommandBuilder.BuildINConditions(tName + StringTable.GetString2(908882531) + fromTableName, conditionRowIDs));
            dbCmd.CommandText = sqlCmd;
            dbCmd.ExecuteNonQuery();
        }
        finally
        {
            dbCmd.Parameters.Clear();
        }
    }// end

    /// <summary>
    /// The parameter type is left unset here, so the provider derives it from fieldValue.
    /// </summary>
    internal static void UpdateField(this IDbCommand dbCmd, string tName, string fromTableName, IList<long> conditionRowIDs, string fieldName, object fieldValue)
    {
        try
        {
            IDbDataParameter par = dbCmd.CreateParameter();
            par.ParameterName = StringTable.GetString2(908882510);
            par.Value = fieldValue;

            dbCmd.Parameters.Add(par);
            string sqlCmd = SqlCommandBuilder.BuildUpdateSQLCommand(tName, fieldName + StringTable.GetString2(908882513), SqlCommandBuilder.BuildINConditions(tName + StringTable.GetString2(908882531) + fromTableName, conditionRowIDs));
            dbCmd.CommandText = sqlCmd;
            dbCmd.ExecuteNonQuery();
        }
        finally
        {
            dbCmd.Parameters.Clear();
        }
    }// end
}// end
