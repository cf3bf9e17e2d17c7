/*
 * Defines command 22 in the Panel category, which passes its arguments to context.GenerateC4Users.
 * Through IUdCommandInfo it is marked synchronous and as a process command, with no icon or
 * scheduler entry. It requires the GenerateC4Users permission with Slave complex permission, and
 * its description, text and hint come from the resources.
 */
using UdPluginApi.Data;
using UdPluginApi.Plugin;

internal sealed class SyncCommand2 : CommandBase, IUdCommandInfo
{
    public override int Identifier
    {
        get { return 22; }
    }

    internal override bool CanExecute()
    {
        return true;
    }

    internal override string GetDescription()
    {
        return Resources.GetGenerateC4UsersDescription();
    }

    internal override void Execute(CommandContext context, params object[] args)
    {
        // The whole args array is forwarded without checks on its length or contents.
        context.GenerateC4Users(args);
    }

    protected override CommandCategory GetGroup()
    {
        return CommandCategory.Panel;
    }

    bool IUdCommandInfo.IsSync
    {
        get { return true; }
    }

    string IUdCommandInfo.Hint
    {
        get { return Resources.GetGenerateC4UsersHint(); }
    }

    bool IUdCommandInfo.IconEnabled
    {
        get { return false; }
    }

    UdPermissionType IUdCommandInfo.Permission
    {
        get { return UdPermissionType.GenerateC4Users; }
    }

    UdComplexPermission IUdCommandInfo.ComplexPermissions
    {
        get { return UdComplexPermission.Slave; }
    }

    bool IUdCommandInfo.Process
    {
        get { return true; }
    }

    bool IUdCommandInfo.SchedulerEnabled
    {
        get { return false; }
    }

    string IUdCommandInfo.Text
    {
        get { return Resources.GetGenerateC4UsersText(); }
    }
}
