/*
 * Defines command 5009 in the Panel category, which passes its arguments unchanged to
 * context.Associate. Through IUdCommandInfo it is an asynchronous process command with no icon or
 * scheduler entry, gated by the Associate permission with Slave complex permission.
 */
using UdPluginApi.Data;
using UdPluginApi.Plugin;

internal sealed class ProcessCommand2 : CommandBase, IUdCommandInfo
{
    public override int Identifier
    {
        get { return 5009 /*0x1391*/; }
    }

    internal override bool CanExecute()
    {
        return true;
    }

    internal override string GetDescription()
    {
        return null;
    }

    internal override void Execute(CommandContext context, params object[] args)
    {
        // The whole args array goes to Associate; this class checks neither its length nor its
        // contents.
        context.Associate(args);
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
        get { return Resources.GetAssociateText(); }
    }

    string IUdCommandInfo.Hint
    {
        get { return Resources.GetAssociateHint(); }
    }

    bool IUdCommandInfo.Process
    {
        get { return true; }
    }

    bool IUdCommandInfo.IconEnabled
    {
        get { return false; }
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
