/*
 * Wires one diagnostic test into the engine with two resolved names. ExecuteOnCommand always runs
 * a database command for the device, while ExecuteForConnection first asks the device for a status
 * and runs its command only when that status is 0.
 */
using System.Data;

using Classic.Panel.Connection;
using Classic.Panel.Diagnostics;
using Classic.Utilities;

using Ace;

internal sealed class DiagnosticsRecorder : DiagnosticTestBase
{
    #region Constructors
    internal DiagnosticsRecorder(DiagnosticsEngine engine)
        : base(engine, StringResolver.ResolveString(-296955608), StringResolver.ResolveString(-296955615))
    {
    }
    #endregion Constructors

    #region Methods
    internal override void ExecuteOnCommand(IDbCommand command, int deviceId)
    {
        // Clearing the parameters lets the same command object be reused across calls without
        // stale values.
        command.Parameters.Clear();
        command.CommandText = StringResolver.ResolveString(-296955641);
        command.AddParameter(StringResolver.ResolveString(-296954222), DbType.Int32).Value = deviceId;
        command.ExecuteNonQuery();
    }

    internal override void ExecuteForConnection(ClassicConnection connection, IDbCommand command, int deviceId)
    {
        IMessage request = connection.CreateMessage(StringResolver.ResolveString(-296955558));
        var response = connection.ExecuteMessage(request);
        // The status is read as an integer; only 0 leads to the database write below, and other
        // values do nothing.
        int status = (int)response.GetProperty(StringResolver.ResolveString(-296955716), 0, typeof(int));
        if (status == 0)
        {
            command.Parameters.Clear();
            command.CommandText = StringResolver.ResolveString(-296955763);
            command.AddParameter(StringResolver.ResolveString(-296954222), DbType.Int32).Value = deviceId;
            command.ExecuteNonQuery();
        }
    }
    #endregion
}
