/*
 * Adds one typed, named parameter to any IDbCommand in a single call, creating it through the
 * command's own CreateParameter.
 */
using System.Data;

namespace InstallApi
{
    internal static class DbCommandExtensions
    {
        internal static void AddParameter(this IDbCommand command, string Name, DbType Type, object Value)
        {
            IDbDataParameter p = command.CreateParameter();
            p.ParameterName = Name;
            p.DbType = Type;
            p.Value = Value;
            command.Parameters.Add(p);
        }
    }
}
