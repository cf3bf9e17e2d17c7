/*
 * Defines command 1, a readings command that shows the event log. It is retryable, takes no
 * argument and has IconEnabled true. IsSync, Process and SchedulerEnabled all stay false. It
 * requires event-log upload access with readings permission.
 */
using UdPluginApi.Data;
using UdPluginApi.Plugin;

internal sealed class ViewCommand : CommandBase, IUdCommandInfo
{
    public override int Identifier => 1;

    bool IUdCommandInfo.IsSync { get; }

    string IUdCommandInfo.Text => Resources.aad();

    string IUdCommandInfo.Hint => Resources.aab();

    bool IUdCommandInfo.Process { get; }

    bool IUdCommandInfo.IconEnabled => true;

    bool IUdCommandInfo.SchedulerEnabled { get; }

    UdPermissionType IUdCommandInfo.Permission => UdPermissionType.UploadingEventLogAccess;

    UdComplexPermission IUdCommandInfo.ComplexPermissions => UdComplexPermission.UcpReadings;

    internal override bool IsRetryable() => true;

    internal override string GetArgumentHint() => null;

    internal override void Execute(CommandContext context, params object[] external)
    {
        context.ShowEventLog();
    }

    protected override CommandCategory GetCategory()
    {
        return CommandCategory.Readings;
    }
}
