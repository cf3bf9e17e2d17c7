/*
 * Defines command 100, a configuration command that runs the diagnostic report. It is sync,
 * processed, schedulable and retryable, and its IconEnabled stays false. It requires read-write
 * panel access with settings permission. It is the only command here that supplies an argument
 * hint, taken from resources.
 */
using UdPluginApi.Data;
using UdPluginApi.Plugin;

internal sealed class SyncCommand : CommandBase, IUdCommandInfo
{
    public override int Identifier => 100;

    bool IUdCommandInfo.IsSync => true;

    string IUdCommandInfo.Text => Resources.vx();

    string IUdCommandInfo.Hint => Resources.vv();

    bool IUdCommandInfo.Process { get; } = true;

    bool IUdCommandInfo.IconEnabled { get; }

    bool IUdCommandInfo.SchedulerEnabled { get; } = true;

    UdPermissionType IUdCommandInfo.Permission => UdPermissionType.ReadAndWriteToPanelAccess;

    UdComplexPermission IUdCommandInfo.ComplexPermissions => UdComplexPermission.UcpSettings;

    internal override bool IsRetryable() => true;

    internal override string GetArgumentHint()
    {
        return Resources.yj();
    }

    internal override void Execute(CommandContext context, params object[] external)
    {
        context.RunDiagnosticReport();
    }

    protected override CommandCategory GetCategory()
    {
        return CommandCategory.Configuration;
    }
}
