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
    /// <summary>
    /// Creates a parameter with the name and type, adds it to the command and returns it.
    /// </summary>
    public static IDbDataParameter AddParameter(this IDbCommand command, string name, DbType type)
    {
      IDbDataParameter parameter = command.CreateParameter();
      parameter.ParameterName = name;
      parameter.DbType = type;
      command.Parameters.Add(parameter);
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
    /// Runs the SQL text on the command; all rows, each as an array of its column values.
    /// </summary>
    public static List<object[]> GetArray(this IDbCommand command, string sql)
    {
      return DBMgr.GetArray(command, sql);
    }
  }
}
