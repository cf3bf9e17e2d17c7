/// <summary>
/// Builds prepared database commands from one or more command texts that all share one parameter
/// list. Each constructor copies the texts and parameter definitions, converting ParameterSource
/// items through ToParameterDefinitions where needed, then sorts the definitions by name, ignoring
/// case. CreateCommands makes one command per text on the given connection, adds one typed
/// parameter per definition in that sorted order, and prepares each command. CreateCommand returns
/// only the first of those commands.
/// </summary>
internal sealed class CommandBuilder
{
    private readonly System.Collections.Generic.List<string> commandTexts = new System.Collections.Generic.List<string>();

    private readonly System.Collections.Generic.List<ParameterDefinition> parameters = new System.Collections.Generic.List<ParameterDefinition>();

    internal CommandBuilder(System.Collections.Generic.IList<string> texts, System.Collections.Generic.IList<ParameterDefinition> definitions)
    {
        this.commandTexts.AddRange(texts);
        this.parameters.AddRange(definitions);
        // Sorting makes the parameter order independent of the caller's list order, so every
        // command created later binds parameters in the same name order.
        this.parameters.Sort(CompareByName);
    }

    internal CommandBuilder(string text, System.Collections.Generic.IList<ParameterDefinition> definitions)
    {
        this.commandTexts.Add(text);
        this.parameters.AddRange(definitions);
        this.parameters.Sort(CompareByName);
    }

    internal CommandBuilder(string text, System.Collections.Generic.IList<ParameterSource> sources)
        : this(text, ToParameterDefinitions(sources))
    {
    }

    internal CommandBuilder(System.Collections.Generic.IList<string> texts, System.Collections.Generic.IList<ParameterSource> sources)
        : this(texts, ToParameterDefinitions(sources))
    {
    }

    /// <summary>
    /// Because of the Conditional attribute, calls to this method are compiled only where the DEBUG
    /// symbol is defined, and are dropped from other builds.
    /// </summary>
    [System.Diagnostics.Conditional("DEBUG")]
    internal void ValidateParameters(System.Collections.Generic.IList<ParameterSource> sources)
    {
        System.Collections.Generic.List<ParameterDefinition> expected = ToParameterDefinitions(sources);
        // The expected list is sorted with the same comparer as the stored list, so items at the
        // same index refer to the same name.
        expected.Sort(CompareByName);
        int count = expected.Count;
        for (int index = 0; index < count; index++)
        {
            ParameterDefinition current = this.parameters[index];
            ParameterDefinition other = expected[index];
        }
    }

    internal System.Data.IDbCommand CreateCommand(System.Data.IDbConnection connection)
    {
        // All commands are built and prepared, and only the first is returned; with no command
        // texts the indexer throws ArgumentOutOfRangeException.
        return this.CreateCommands(connection)[0];
    }

    internal System.Collections.Generic.IList<System.Data.IDbCommand> CreateCommands(System.Data.IDbConnection connection)
    {
        System.Collections.Generic.List<System.Data.IDbCommand> commands = new System.Collections.Generic.List<System.Data.IDbCommand>();
        foreach (string text in this.commandTexts)
        {
            System.Data.IDbCommand command = connection.CreateCommand();
            command.CommandText = text;
            // Each command gets its own parameter objects for the full shared definition list.
            foreach (ParameterDefinition definition in this.parameters)
            {
                System.Data.IDbDataParameter parameter = command.CreateParameter();
                parameter.ParameterName = definition.qi();
                ParameterDataType dataType = definition.qj();
                if (dataType == ParameterDataType.Boolean)
                {
                    parameter.DbType = System.Data.DbType.Boolean;
                }
                else if (dataType == ParameterDataType.Integer)
                {
                    parameter.DbType = System.Data.DbType.Int32;
                }
                else if (dataType == ParameterDataType.String)
                {
                    parameter.DbType = System.Data.DbType.String;
                    // A zero size from qk() falls back to 32, so 0 gives 32 and 50 gives 50.
                    parameter.Size = ((definition.qk() != 0) ? definition.qk() : 32);
                }
                else if (dataType == ParameterDataType.DateTime)
                {
                    parameter.DbType = System.Data.DbType.DateTime;
                }
                // Data types other than the four above leave DbType at the provider's default.
                command.Parameters.Add(parameter);
            }
            // Prepare runs only after all parameters are added, because the provider may use their
            // types and sizes when it prepares the command.
            command.Prepare();
            commands.Add(command);
        }
        return commands.AsReadOnly();
    }

    private static System.Collections.Generic.List<ParameterDefinition> ToParameterDefinitions(System.Collections.Generic.IList<ParameterSource> sources)
    {
        System.Collections.Generic.List<ParameterDefinition> definitions = new System.Collections.Generic.List<ParameterDefinition>();
        foreach (ParameterSource source in sources)
        {
            definitions.Add(new ParameterDefinition(source.of(), source.og().ayu()));
        }
        return definitions;
    }

    private static int CompareByName(ParameterDefinition first, ParameterDefinition second)
    {
        // Names that differ only in case compare as equal, so "Id" and "ID" sort in no fixed order
        // relative to each other.
        return System.StringComparer.OrdinalIgnoreCase.Compare(first.qi(), second.qi());
    }
}
