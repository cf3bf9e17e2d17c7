using System;
using System.Collections.Generic;
using System.Data;

/// <summary>
/// A command on an open connection that reads whole query results as rows of values.
/// </summary>
internal sealed class SqlCommands : IDisposable
{
    private readonly IDbCommand command;

    internal SqlCommands(IDbConnection connection)
    {
        command = connection.CreateCommand();
    }

    /// <summary>Runs the query and returns every row, read before the reader closes.</summary>
    internal List<object[]> PopulateResults(string query)
    {
        command.CommandText = query;
        var rows = new List<object[]>();
        using (var reader = command.ExecuteReader())
        {
            while (reader.Read())
            {
                var row = new object[reader.FieldCount];
                reader.GetValues(row);
                rows.Add(row);
            }
        }
        return rows;
    }

    public void Dispose()
    {
        command.Dispose();
    }
}

internal static class SqlCommandsExtensions
{
    /// <summary>A table or column name as a bracket-quoted SQL identifier.</summary>
    internal static string ConvertToSql(this string name, SqlCommands command)
    {
        return "[" + name.Replace("]", "]]") + "]";
    }
}
