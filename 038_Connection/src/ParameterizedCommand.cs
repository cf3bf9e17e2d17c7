/*
 * Wraps one prepared SQL command whose two Int32 parameters are fixed at construction.
 * ExecuteScalarValue runs it and returns the first column of the first row, or null when no rows
 * come back.
 */
using System;
using System.Data;

internal sealed class ParameterizedCommand : DbCommandHolder
{
    internal ParameterizedCommand(IDbConnection connection, int firstValue, int secondValue) : base(connection)
    {
        var first = GetCommand().CreateParameter();
        first.ParameterName = StringResolver.Lookup(1061048732);
        first.DbType = DbType.Int32;
        first.Value = firstValue;
        GetCommand().Parameters.Add(first);

        var second = GetCommand().CreateParameter();
        second.ParameterName = StringResolver.Lookup(1061114460);
        second.DbType = DbType.Int32;
        second.Value = secondValue;
        GetCommand().Parameters.Add(second);

        GetCommand().CommandText = StringResolver.Lookup(1061119167);
        // Prepare is called only after both parameters and the command text are set.
        GetCommand().Prepare();
    }

    internal object ExecuteScalarValue()
    {
        return GetCommand().ExecuteScalar();
    }
}
