using System;
using System.Xml;
using UdPluginApi;
using UdPluginApi.Data;
using UdPluginApi.Plugin;

/// <summary>
/// What a command acts on; the registry's commands name one each.
/// </summary>
internal enum CommandCategory
{
    Configuration,
    Readings,
    Panel,
    MapConnected,
    ServerSettings,
    ZENBEZA_IR,
    Events,
    Internal,
}

/// <summary>
/// Base of the plug-in's commands (CommandRegistry). Written from its callers and overriders: the
/// commands override one bool, one text and one category slot, each under one of the names below.
/// A command that is IUdCommandInfo is configurable, so the host lists it.
/// </summary>
internal abstract class CommandBase
{
    public abstract int Identifier { get; }

    public bool DeactivationRequired => false;

    internal bool IsConfigurable => this is IUdCommandInfo;

    /// <summary>
    /// Whether the host may offer the command; the commands decide it themselves (IsEnabled or
    /// CanExecute), whatever the device's state.
    /// </summary>
    internal bool IsEnabled(UdDeviceState state) => IsEnabled() && CanExecute();

    internal abstract void Execute(CommandContext context, params object[] args);

    /// <summary>
    /// The stored parameters of a configurable command (IUdCommandConfiguration): kept as they are,
    /// and in the scheduler's XML as Base64 text.
    /// </summary>
    internal static byte[] Configure(byte[] value, params object[] args) => value;

    internal static byte[] ReadParameters(XmlNode node) => Convert.FromBase64String(node.InnerText);

    internal static void WriteParameters(XmlWriter writer, byte[] value) => writer.WriteString(Convert.ToBase64String(value ?? new byte[0]));

    internal static byte[] Configure(XmlNode node) => ReadParameters(node);

    internal static void Configure(XmlWriter writer, byte[] value) => WriteParameters(writer, value);

    internal virtual bool IsEnabled() => true;

    internal virtual bool IsRetryable() => true;

    internal virtual bool RequiresConfirmation() => false;

    internal virtual bool CanExecute() => true;

    internal virtual string GetArgumentHint() => null;

    internal virtual string GetDisplayKey() => null;

    internal virtual string GetDescription() => null;

    internal virtual string GetAlias() => null;

    protected virtual CommandCategory GetCategory() => GetGroup();

    protected virtual CommandCategory GetGroup() => CommandCategory.Internal;
}

/// <summary>
/// The device's side of a command: the jobs the commands start (CommandBase.Execute). The device
/// class that carries them out is DatabaseQueries, on 038's panel session; four of the jobs are named
/// only by their hidden names.
/// </summary>
internal abstract class CommandContext
{
    internal abstract void ProcessEvaluation(params object[] args);

    internal abstract void ProcessStandardEvaluation();

    internal abstract void ProcessScheduledEvaluation(params object[] args);

    internal abstract void GetInfo();

    internal abstract void Download();

    internal abstract void Write(params object[] args);

    internal abstract void ReadAndVerify(params object[] args);

    internal abstract void GenerateC4Users(params object[] args);

    internal abstract void ExecuteCommand(params object[] args);

    internal abstract void Associate(params object[] args);

    internal abstract void ReceiveEventData();

    internal abstract void ShowCommandAndControl();

    internal abstract void ShowEventLog();

    internal abstract void RunDiagnosticReport();

    internal abstract void PassThroughOperation(params object[] args);

    /// <summary>
    /// The diagnostics view, with the failure log and database the report is written with.
    /// </summary>
    internal abstract void ShowDiagnostics(UdPluginApi.Utilities.IUdFailureLog log, UdPluginApi.Framework.IUdDbConnectionFactory dbFactory);
}
