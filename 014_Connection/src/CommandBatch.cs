/*
 * Holds one or more SQL texts that share one parameter list, sorted case-insensitively by name,
 * and turns them into prepared commands on a caller's connection. Constructors take either ready
 * CommandParameter objects or ParameterDefinition entries, which ToCommandParameters converts
 * first. CreateCommands builds one command per text and gives each command the full parameter set,
 * with a DbType chosen from each parameter's kind, before preparing it. CreateFirstCommand builds
 * the whole list and returns element 0, so a batch with no texts makes it throw
 * ArgumentOutOfRangeException.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;

internal sealed class CommandBatch {
    private readonly List<string> commandTexts = new List<string>();
    private readonly List<CommandParameter> parameters = new List<CommandParameter>();

    internal CommandBatch(string commandText, IList<CommandParameter> parameters) {
        this.commandTexts.Add(commandText);
        this.parameters.AddRange(parameters);
        // Sorting here means every command gets its parameters in name order, whatever order the
        // caller passed them in.
        this.parameters.Sort(CompareByName);
    }

    internal CommandBatch(IList<string> commandTexts, IList<CommandParameter> parameters) {
        this.commandTexts.AddRange(commandTexts);
        this.parameters.AddRange(parameters);
        this.parameters.Sort(CompareByName);
    }

    internal CommandBatch(string commandText, IList<ParameterDefinition> definitions) : this(commandText, ToCommandParameters(definitions)) { }

    internal CommandBatch(IList<string> commandTexts, IList<ParameterDefinition> definitions) : this(commandTexts, ToCommandParameters(definitions)) { }

    /// <summary>
    /// Calls to this method are compiled in only when DEBUG is defined. It rebuilds the expected
    /// list from the definitions and sorts it the same way, so entries pair up by index.
    /// </summary>
    [Conditional("DEBUG")]
    internal void ValidateParameters(IList<ParameterDefinition> definitions) {
        List<CommandParameter> expected = ToCommandParameters(definitions);
        expected.Sort(CompareByName);
        for (int count = expected.Count, i = 0; i < count; i++) {
            CommandParameter actual = this.parameters[i];
            CommandParameter wanted = expected[i];
        }
    }

    internal IDbCommand CreateFirstCommand(IDbConnection connection) { return this.CreateCommands(connection)[0]; }

    internal IList<IDbCommand> CreateCommands(IDbConnection connection) {
        IDbDataParameter parameter;
        IDbCommand command;
        List<IDbCommand> commands = new List<IDbCommand>();
        // Each text gets its own command object and its own new parameter objects, all built from
        // the same sorted list.
        foreach (string commandText in this.commandTexts) {
            command = connection.CreateCommand();
            command.CommandText = commandText;
            foreach (CommandParameter definition in this.parameters) {
                parameter = command.CreateParameter();
                parameter.ParameterName = definition.afs();
                switch (definition.bfi()) {
                    case ParameterKind.Boolean:
                        parameter.DbType = DbType.Boolean;
                        break;
                    case ParameterKind.Int32:
                        parameter.DbType = DbType.Int32;
                        break;
                    case ParameterKind.String:
                        parameter.DbType = DbType.String;
                        // String and Binary parameters take their size from bfj(), or 64 when it
                        // is zero: bfj()=200 gives Size 200, and bfj()=0 gives 64. Other kinds
                        // leave Size unset, and a kind not listed here gets no DbType.
                        parameter.Size = definition.bfj() != 0 ? definition.bfj() : 64;
                        break;
                    case ParameterKind.DateTime:
                        parameter.DbType = DbType.DateTime;
                        break;
                    case ParameterKind.Binary:
                        parameter.DbType = DbType.Binary;
                        parameter.Size = definition.bfj() != 0 ? definition.bfj() : 64;
                        break;
                }

                command.Parameters.Add(parameter);
            }

            // Prepare runs only after every parameter has been added to the command.
            command.Prepare();
            commands.Add(command);
        }

        return commands.AsReadOnly();
    }

    private static List<CommandParameter> ToCommandParameters(IList<ParameterDefinition> definitions) {
        List<CommandParameter> result = new List<CommandParameter>();
        // Each definition becomes one parameter built from aln() and from the bem() and ben()
        // results of bgg(), in input order.
        foreach (ParameterDefinition definition in definitions) result.Add(new CommandParameter(definition.aln(), definition.bgg().bem(), definition.bgg().ben()));
        return result;
    }

    /// <summary>
    /// Names that differ only by case compare equal, and List.Sort is unstable, so their relative
    /// order is not fixed.
    /// </summary>
    private static int CompareByName(CommandParameter first, CommandParameter second) { return StringComparer.OrdinalIgnoreCase.Compare(first.afs(), second.afs()); }
}
