// Joined from SYTELOR 018 (EditorServices.cs, DbCommandExtensions: the fullest plain copy; ZENBEZA 036 and Classic 025
// have it with hidden fragments) into the BraleNix family as PropertyWriter, the name AtsDeviceConfigurator calls when
// it writes a new user's code and area and a door's defaults: WriteSecureValue is UpdateWithBinary, WriteValue UpdateWithValue.
using ZalvaRel.Configuration;

internal static class PropertyWriter
{
    internal static void WriteSecureValue(this System.Data.IDbCommand dbCommand, string tableName, string fieldIdentifier, System.Collections.Generic.IList<long> keys, string columnName, object uiImage)
    {
        try
        {
            var param = dbCommand.CreateParameter();
            param.ParameterName = "@uiImage";
            param.Value = uiImage;
            param.DbType = System.Data.DbType.Binary;
            dbCommand.Parameters.Add(param);

            var sql = SqlCommandBuilder.BuildUpdateSQLCommand(tableName, $"{columnName}=@uiImage", SqlCommandBuilder.BuildINConditions($"{tableName}.{fieldIdentifier}", keys)); // construct the query.

            dbCommand.CommandText = sql;
            dbCommand.ExecuteNonQuery();
        }
        finally
        {
            dbCommand.Parameters.Clear();
        }
    }

    internal static void WriteValue(this System.Data.IDbCommand dbCommand, string tableName, string fieldIdentifier, System.Collections.Generic.IList<long> keys, string columnName, object newValue)
    {
        try
        {
            var param = dbCommand.CreateParameter();
            param.ParameterName = "@uiImage";
            param.Value = newValue;
            dbCommand.Parameters.Add(param);

            var sql = SqlCommandBuilder.BuildUpdateSQLCommand(tableName, $"{columnName}=@uiImage", SqlCommandBuilder.BuildINConditions($"{tableName}.{fieldIdentifier}", keys)); // construct the query.
            dbCommand.CommandText = sql;
            dbCommand.ExecuteNonQuery();
        }
        finally
        {
            dbCommand.Parameters.Clear();
        }
    }
}
