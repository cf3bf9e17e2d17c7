/*
 * Defines command 12 in the Panel category, which calls context.GetInfo and ignores its arguments.
 * Through IUdCommandInfo it is asynchronous and icon-enabled, has no scheduler entry and no
 * process flag, and is gated by the Associate permission with Slave complex permission.
 */
using UdPluginApi.Data;
using UdPluginApi.Plugin;

internal sealed class IconCommand3 : CommandBase, IUdCommandInfo
{
    public override int Identifier
    {
        get { return 12; }
    }

    /// <summary>
    /// Reports the command as not executable, while Execute still forwards to GetInfo whenever it
    /// is called.
    /// </summary>
    internal override bool CanExecute()
    {
        return false;
    }

    internal override string GetDescription()
    {
        return null;
    }

    internal override void Execute(CommandContext context, params object[] args)
    {
        context.GetInfo();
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
        get { return Resources.GetInfoText(); }
    }

    string IUdCommandInfo.Hint
    {
        get { return Resources.GetInfoHint(); }
    }

    bool IUdCommandInfo.Process
    {
        get { return false; }
    }

    bool IUdCommandInfo.IconEnabled
    {
        get { return true; }
    }

    bool IUdCommandInfo.SchedulerEnabled
    {
        get { return false; }
    }

    UdPermissionType IUdCommandInfo.Permission
    {
        get { return UdPermissionType.Associate; }
    }

    UdComplexPermission IUdCommandInfo.ComplexPermissions
    {
        get { return UdComplexPermission.Slave; }
    }
}
