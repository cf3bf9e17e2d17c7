/*
 * Defines command 7 in the Panel category, which starts context.Download and ignores its
 * arguments. Through IUdCommandInfo it is an asynchronous process command, offered both as an icon
 * and in the scheduler. It requires the DownloadTemplates permission and no complex permission,
 * and it takes its description, text and hint from the resources.
 */
using UdPluginApi.Data;
using UdPluginApi.Plugin;

internal sealed class ScheduledCommand : CommandBase, IUdCommandInfo
{
    public override int Identifier
    {
        get { return 7; }
    }

    internal override bool CanExecute()
    {
        return true;
    }

    internal override string GetDescription()
    {
        return Resources.GetDownloadDescription();
    }

    internal override void Execute(CommandContext context, params object[] args)
    {
        // No value in args is read; any arguments passed are ignored.
        context.Download();
    }

    protected override CommandCategory GetGroup()
    {
        return CommandCategory.Panel;
    }

    bool IUdCommandInfo.IsSync
    {
        get { return false; }
    }

    string IUdCommandInfo.Text
    {
        get { return Resources.GetDownloadText(); }
    }

    string IUdCommandInfo.Hint
    {
        get { return Resources.GetDownloadHint(); }
    }

    bool IUdCommandInfo.Process
    {
        get { return true; }
    }

    bool IUdCommandInfo.IconEnabled
    {
        get { return true; }
    }

    bool IUdCommandInfo.SchedulerEnabled
    {
        get { return true; }
    }

    UdPermissionType IUdCommandInfo.Permission
    {
        get { return UdPermissionType.DownloadTemplates; }
    }

    UdComplexPermission IUdCommandInfo.ComplexPermissions
    {
        get { return UdComplexPermission.None; }
    }
}
