using System.Collections.Generic;
using System.Data;
using ZalvaRel.Configuration;

namespace ZalvaRel.Extensions
{
  /// <summary>
  /// Helpers over ADO.NET commands.
  /// </summary>
  public static class IDbCommandExtensions
  {
    // The command each parameter was added to, so SafeSetValue can hand the command on.
    private static readonly System.Runtime.CompilerServices.ConditionalWeakTable<IDbDataParameter, IDbCommand> owners =
      new System.Runtime.CompilerServices.ConditionalWeakTable<IDbDataParameter, IDbCommand>();

    /// <summary>
    /// Creates a parameter with the name and type, adds it to the command and returns it.
    /// </summary>
    public static IDbDataParameter AddParameter(this IDbCommand command, string name, DbType type)
    {
      IDbDataParameter parameter = command.CreateParameter();
      parameter.ParameterName = name;
      parameter.DbType = type;
      command.Parameters.Add(parameter);
      owners.Add(parameter, command);
      return parameter;
    }

    /// <summary>
    /// As AddParameter, with the parameter's size.
    /// </summary>
    public static IDbDataParameter AddParameter(this IDbCommand command, string name, DbType type, int size)
    {
      IDbDataParameter parameter = command.AddParameter(name, type);
      parameter.Size = size;
      return parameter;
    }

    /// <summary>
    /// Sets the parameter's value (null as DBNull) and returns the command it belongs to, so further
    /// parameters can be chained.
    /// </summary>
    public static IDbCommand SafeSetValue(this IDbDataParameter parameter, object value)
    {
      parameter.Value = value ?? System.DBNull.Value;
      IDbCommand command;
      owners.TryGetValue(parameter, out command);
      return command;
    }

    /// <summary>
    /// Runs the SQL text on the command and returns its reader.
    /// </summary>
    public static IDataReader Fetch(this IDbConnection connection, string sql, IDbCommand command)
    {
      command.CommandText = sql;
      return command.ExecuteReader();
    }

    /// <summary>
    /// Runs the SQL text on the command; all rows, each as an array of its column values.
    /// </summary>
    public static List<object[]> GetArray(this IDbCommand command, string sql)
    {
      return DBMgr.GetArray(command, sql);
    }
  }
}
