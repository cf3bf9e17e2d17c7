using UdPluginApi.Framework;
using UdPluginApi.Utilities;

// The registry's commands (CommandRegistry.GetCommands) that exist nowhere but in its list,
// written from it in PlainCommand's form: none implements a command-info interface, so the host
// lists none of them; each runs the job of the device (CommandContext) its name tells. Their
// identifiers are not in the tree: they take the free numbers of the registry's order (which
// lists the known ones ascending: 1, 7, 10, 12, 13, 16-19, 22).

/// <summary>
/// A scheduled evaluation.
/// </summary>
internal sealed class SchedulableCommand3 : CommandBase
{
    public override int Identifier => 0;

    internal override void Execute(CommandContext context, params object[] args)
    {
        context.ProcessScheduledEvaluation(args);
    }

    protected override CommandCategory GetGroup() => CommandCategory.MapConnected;
}

/// <summary>
/// A panel command.
/// </summary>
internal sealed class DeviceCommand3 : CommandBase
{
    public override int Identifier => 2;

    internal override void Execute(CommandContext context, params object[] args)
    {
        context.ExecuteCommand(args);
    }

    protected override CommandCategory GetGroup() => CommandCategory.Panel;
}

/// <summary>
/// A panel command.
/// </summary>
internal sealed class DeviceCommand4 : CommandBase
{
    public override int Identifier => 3;

    internal override void Execute(CommandContext context, params object[] args)
    {
        context.ExecuteCommand(args);
    }

    protected override CommandCategory GetGroup() => CommandCategory.Panel;
}

/// <summary>
/// The device's maintenance run (a standard evaluation).
/// </summary>
internal sealed class DeviceMaintenanceCommand : CommandBase
{
    public override int Identifier => 4;

    internal override void Execute(CommandContext context, params object[] args)
    {
        context.ProcessStandardEvaluation();
    }

    protected override CommandCategory GetGroup() => CommandCategory.MapConnected;
}

/// <summary>
/// A panel action.
/// </summary>
internal sealed class ActionCommand2 : CommandBase
{
    public override int Identifier => 5;

    internal override void Execute(CommandContext context, params object[] args)
    {
        context.ExecuteCommand(args);
    }

    protected override CommandCategory GetGroup() => CommandCategory.Panel;
}

/// <summary>
/// Reads the panel's data.
/// </summary>
internal sealed class SyncDataCommand : CommandBase
{
    public override int Identifier => 6;

    internal override void Execute(CommandContext context, params object[] args)
    {
        context.Download();
    }

    protected override CommandCategory GetGroup() => CommandCategory.Configuration;
}

/// <summary>
/// Writes the device's configuration to the panel.
/// </summary>
internal sealed class ConfigurableCommand : CommandBase
{
    public override int Identifier => 9;

    internal override void Execute(CommandContext context, params object[] args)
    {
        context.Write(args);
    }

    protected override CommandCategory GetGroup() => CommandCategory.Configuration;
}

/// <summary>
/// Reads the panel's information.
/// </summary>
internal sealed class SyncCommandInfo : CommandBase
{
    public override int Identifier => 8;

    internal override void Execute(CommandContext context, params object[] args)
    {
        context.GetInfo();
    }

    protected override CommandCategory GetGroup() => CommandCategory.Panel;
}

/// <summary>
/// Takes the panel's status messages (event data).
/// </summary>
internal sealed class StatusMessageCommand : CommandBase
{
    public override int Identifier => 11;

    internal override void Execute(CommandContext context, params object[] args)
    {
        context.ReceiveEventData();
    }

    protected override CommandCategory GetGroup() => CommandCategory.Events;
}

/// <summary>
/// The device's icon state (the panel's information).
/// </summary>
internal sealed class DeviceIconCommand : CommandBase
{
    public override int Identifier => 15;

    internal override void Execute(CommandContext context, params object[] args)
    {
        context.GetInfo();
    }

    protected override CommandCategory GetGroup() => CommandCategory.Panel;
}

/// <summary>
/// A panel command.
/// </summary>
internal sealed class DeviceCommand : CommandBase
{
    public override int Identifier => 20;

    internal override void Execute(CommandContext context, params object[] args)
    {
        context.ExecuteCommand(args);
    }

    protected override CommandCategory GetGroup() => CommandCategory.Panel;
}

/// <summary>
/// A scheduled evaluation.
/// </summary>
internal sealed class SchedulableCommand4 : CommandBase
{
    public override int Identifier => 21;

    internal override void Execute(CommandContext context, params object[] args)
    {
        context.ProcessScheduledEvaluation(args);
    }

    protected override CommandCategory GetGroup() => CommandCategory.MapConnected;
}

/// <summary>
/// A panel command.
/// </summary>
internal sealed class DeviceCommand2 : CommandBase
{
    public override int Identifier => 23;

    internal override void Execute(CommandContext context, params object[] args)
    {
        context.ExecuteCommand(args);
    }

    protected override CommandCategory GetGroup() => CommandCategory.Panel;
}

/// <summary>
/// A scheduled evaluation.
/// </summary>
internal sealed class SchedulableCommand2 : CommandBase
{
    public override int Identifier => 24;

    internal override void Execute(CommandContext context, params object[] args)
    {
        context.ProcessScheduledEvaluation(args);
    }

    protected override CommandCategory GetGroup() => CommandCategory.MapConnected;
}

/// <summary>
/// A panel action.
/// </summary>
internal sealed class ActionCommand : CommandBase
{
    public override int Identifier => 5010;

    internal override void Execute(CommandContext context, params object[] args)
    {
        context.ExecuteCommand(args);
    }

    protected override CommandCategory GetGroup() => CommandCategory.Panel;
}

/// <summary>
/// The diagnostic report: its sections chosen in the diagnostics view (DiagnosticsView), with the
/// failure log and database the view lists the panel's report devices with.
/// </summary>
internal sealed class DiagnosticReportCommand : CommandBase
{
    private readonly IUdFailureLog log;
    private readonly IUdDbConnectionFactory dbFactory;

    internal DiagnosticReportCommand(IUdFailureLog log, IUdDbConnectionFactory dbFactory)
    {
        this.log = log;
        this.dbFactory = dbFactory;
    }

    public override int Identifier => 14;

    internal override void Execute(CommandContext context, params object[] args)
    {
        context.ShowDiagnostics(log, dbFactory);
    }

    protected override CommandCategory GetGroup() => CommandCategory.Panel;
}
