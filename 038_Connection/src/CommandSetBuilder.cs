/*
 * Builds prepared commands for one or more query texts that all share one set of typed parameter
 * definitions. The definitions come either directly or from batch rows through convertParameters.
 * They are sorted by name in every constructor, so each command gets its parameters in the same
 * case-insensitive name order whatever the input order. CreateCommands is the main path: it
 * creates, types and prepares one command per query on the given connection. The caller then sets
 * parameter values and executes.
 */
using System;
using System.Collections.Generic;
using System.Data;

internal sealed class CommandSetBuilder
{
    /// <summary>
    /// Query texts in the order given; CreateCommands emits one command per entry, in this order.
    /// </summary>
    readonly List<string> _queries = new List<string>();
    /// <summary>
    /// Kept sorted by Compare after construction, so that parameter order is deterministic.
    /// </summary>
    readonly List<ParameterDefinition> _parameters = new List<ParameterDefinition>();

    internal CommandSetBuilder(string firstQuery, IList<ParameterDefinition> parameters)
    {
        _queries.Add(firstQuery);
        _parameters.AddRange(parameters);
        // For example, definitions named "b" and "A" end up as "A", "b".
        _parameters.Sort(Compare);
    }

    internal CommandSetBuilder(IList<string> queries, IList<ParameterDefinition> parameters)
    {
        _queries.AddRange(queries);
        _parameters.AddRange(parameters);
        _parameters.Sort(Compare);
    }

    /// <summary>
    /// Chains to the list-based constructor after turning each batch row into a definition, so rows
    /// and definitions are sorted the same way.
    /// </summary>
    internal CommandSetBuilder(string firstQuery, IList<BatchItem> defRows)
        :this(firstQuery,
                convertParameters(defRows))
    {
    }

    internal CommandSetBuilder(IList<string> queries, IList<BatchItem> defRows)
        : this(queries,
                convertParameters(defRows))
    {
    }

    /// <summary>
    /// Calls to this method are removed by the compiler unless DEBUG is defined. It rebuilds and
    /// sorts definitions from the rows the same way the constructor did, then pairs them with
    /// _parameters by index.
    /// </summary>
    [System.Diagnostics.Conditional(@"DEBUG")]
    internal void ValidateParameters(IList<BatchItem> defRows)
    {
        var setPnbCallbackParams = convertParameters(defRows);
        setPnbCallbackParams.Sort(Compare);

        var count = setPnbCallbackParams.Count;
        for (int i = 0; i < count; i++)
        {
            var defRow = setPnbCallbackParams[i];
            var parameter = _parameters[i];
        }
    }

    internal IDbCommand CreateFirstCommand(IDbConnection db)
    {
        // Builds and prepares a command for every query, then returns the one for the first query;
        // with no queries the index 0 lookup throws.
        return CreateCommands(db)[0];
    }

    internal IList<IDbCommand> CreateCommands(IDbConnection db)
    {

        List<IDbCommand> cmds = new List<IDbCommand>();
        foreach (var query in _queries)
        {
            var cmd = db.CreateCommand();
            cmd.CommandText = query;
            // Every command gets the full parameter set, created fresh per command, with only
            // name, type and size set; values are left to the caller.
            foreach (var location in _parameters)
            {
                var param = cmd.CreateParameter();
                param.ParameterName = location.GetName();
                switch (location.GetKind())
                {
                    case DbParameterKind.Boolean:
                        param.DbType = DbType.Boolean;
                        break;
                    case DbParameterKind.Int:
                        param.DbType = DbType.Int32;
                        break;
                    case DbParameterKind.String:
                        param.DbType = DbType.String;
                        // A size of 0 means unspecified and falls back to 64; for example, size 0
                        // gives 64 and size 200 gives 200. Kinds not listed in this switch keep
                        // the provider's default DbType.
                        param.Size = location.GetSize() != 0 ? location.GetSize() : 64;
                        break;
                    case DbParameterKind.DbDateTime:
                        param.DbType = DbType.DateTime;
                        break;
                    case DbParameterKind.ByteArray:
                        param.DbType = DbType.Binary;
                        param.Size = location.GetSize() != 0 ? location.GetSize() : 64;
                        break;
                }
                cmd.Parameters.Add(param);
            }
            // Prepare is called after the text and all parameters are in place.
            cmd.Prepare();
            cmds.Add(cmd);
        }
        return cmds.AsReadOnly();
    }

    static List<ParameterDefinition> convertParameters(IList<BatchItem> defRows)
    {
        List<ParameterDefinition> parameters = new List<ParameterDefinition>();
        foreach (var row in defRows)
        {
            // Kind and size come from the row's value source, and the name from the row itself.
            parameters.Add(new ParameterDefinition(row.GetName(), row.GetValueSource().GetKind(), row.GetValueSource().GetSize()));
        }
        return parameters;
    }
    static int Compare(ParameterDefinition a, ParameterDefinition b)
    {
        // Ordinal, case-insensitive, so "siteId" and "SITEID" sort as equal.
        return StringComparer.OrdinalIgnoreCase.Compare(a.GetName(), b.GetName());
    }
}
