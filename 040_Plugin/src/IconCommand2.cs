/*
 * Defines command 13, a configuration command that opens the command-and-control view. It is
 * retryable and takes no argument. IsSync and SchedulerEnabled are never set, so both stay false.
 * It requires read-write panel access plus tag permission.
 */
using UdPluginApi.Data;
using UdPluginApi.Plugin;

internal sealed class IconCommand2 : CommandBase, IUdCommandInfo
{
    public override int Identifier => 13;

    bool IUdCommandInfo.IsSync { get; }

    string IUdCommandInfo.Text => Resources.zg();

    string IUdCommandInfo.Hint => Resources.zf();

    bool IUdCommandInfo.Process => true;

    bool IUdCommandInfo.IconEnabled => true;

    bool IUdCommandInfo.SchedulerEnabled { get; }

    UdPermissionType IUdCommandInfo.Permission => UdPermissionType.ReadAndWriteToPanelAccess;

    UdComplexPermission IUdCommandInfo.ComplexPermissions => UdComplexPermission.UcpTags;

    internal override bool IsRetryable() => true;

    internal override string GetArgumentHint() => null;

    internal override void Execute(CommandContext context, params object[] external)
    {
        context.ShowCommandAndControl();
    }

    protected override CommandCategory GetCategory()
    {
        return CommandCategory.Configuration;
    }
}
