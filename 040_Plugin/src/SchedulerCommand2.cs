/*
 * Defines registry command 17, a configurable, scheduler-enabled server-settings command for
 * upload conditions. Running it passes its arguments straight to the command context. Its
 * parameter bytes are built, read from XML and written to XML by CommandBase's shared helpers.
 */
using System.Xml;
using UdPluginApi.Data;
using UdPluginApi.Plugin;

internal sealed class SchedulerCommand2 : CommandBase, IUdCommandInfo, IUdCommandConfiguration
{
    public SchedulerCommand2()
    {

    }

    public override int Identifier
    {
        // This number is the key in CommandRegistry's lookup, so it must differ from every other
        // command's identifier.
        get { return 17; }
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
        // Execution is handed to the context with the arguments unchanged.
        context.ExecuteCommand(args);
    }

    protected override CommandCategory GetCategory()
    {
        return CommandCategory.ServerSettings;
    }

    bool IUdCommandInfo.IsSync
    {
        get { return false; }
    }

    string IUdCommandInfo.Text
    {
        get { return Resources.UploadConditionText(); }
    }

    string IUdCommandInfo.Hint
    {
        get { return Resources.UploadConditionHint(); }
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
        get { return true; }
    }

    UdPermissionType IUdCommandInfo.Permission
    {
        // Access is gated by the upload-conditions permission alone, with no complex permission
        // added.
        get { return UdPermissionType.Panel_ServerSettings_UploadConditions; }
    }

    UdComplexPermission IUdCommandInfo.ComplexPermissions
    {
        get { return UdComplexPermission.None; }
    }

    byte[] IUdCommandConfiguration.Configure(byte[] value, object[] args)
    {
        // All three configuration members use CommandBase's static overloads, so the byte layout
        // is defined there, not here.
        return CommandBase.Configure(value, args);
    }

    byte[] IUdCommandConfiguration.ReadParameters(XmlNode node)
    {
        return CommandBase.Configure(node);
    }

    void IUdCommandConfiguration.WriteParameters(XmlWriter writer, byte[] value)
    {
        CommandBase.Configure(writer, value);
    }
}
