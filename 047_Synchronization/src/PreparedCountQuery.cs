/*
 * Wraps a prepared call to a worklist procedure whose format and offset are fixed when the object
 * is built, so ReadScalar can run it repeatedly.
 */
using System.Data;

internal sealed class PreparedCountQuery : ConnectionCommandBase
{
    internal PreparedCountQuery(IDbConnection connection, int format, int offset) : base(connection)
    {
        var sm = GetCommand().CreateParameter();
        sm.ParameterName = "@dataFormatValue";
        sm.DbType = DbType.Int32;
        sm.Value = format;
        GetCommand().Parameters.Add(sm);

        var sd = GetCommand().CreateParameter();
        sd.ParameterName = "@dataOffsetValue";
        sd.DbType = DbType.Int32;
        sd.Value = offset;
        GetCommand().Parameters.Add(sd);

        // Prepare runs last, after the text and both Int32 parameters are in place.
        GetCommand().CommandText = "AceAtsProc.GetWorklistQuery";
        GetCommand().Prepare();
    }

    internal object ReadScalar()
    {
        // Returns the first column of the first row, or null when no rows come back.
        return GetCommand().ExecuteScalar();
    }
}
