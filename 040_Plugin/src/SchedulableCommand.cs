/*
 * Command 16, an asynchronous command from the CommandBase family that the scheduler can run.
 * Executing it passes its arguments to CommandContext.Write. It requires ExecuteCommands
 * permission, shows no icon and takes its text and hint from the Write resources. Configuration
 * calls are forwarded to the inherited Configure, ReadParameters and WriteParameters.
 */
using System;
using System.Xml;
using UdPluginApi.Data;
using UdPluginApi.Plugin;

internal sealed class SchedulableCommand : CommandBase, IUdCommandInfo, IUdCommandConfiguration
{
	public SchedulableCommand() { }

	/// <summary>
	/// Differs from SchedulableCommandAlt's 18. Apart from the execute call and the texts, the two
	/// classes have the same settings.
	/// </summary>
	public override int Identifier => 16;

	internal override Boolean IsEnabled() => true;

	internal override string GetAlias() => null;

	internal override void Execute(CommandContext context, params Object[] args)
	{
		context.Write(args);
	}
	#region Members of CommandBase

	protected override CommandCategory GetCategory() => CommandCategory.ZENBEZA_IR;

	#endregion

	#region Members of IUdCommandInfo

	Boolean IUdCommandInfo.IsSync => false;

	String IUdCommandInfo.Text => Resources.cmdWriteCommand;

	String IUdCommandInfo.Hint => Resources.cmdWriteCommandDesc;

	Boolean IUdCommandInfo.Process => true;

	Boolean IUdCommandInfo.IconEnabled => false;

	Boolean IUdCommandInfo.SchedulerEnabled => true;

	UdPermissionType IUdCommandInfo.Permission { get { return UdPermissionType.ExecuteCommands; } }

	UdComplexPermission IUdCommandInfo.ComplexPermissions { get { return UdComplexPermission.None; } }

	#endregion

	#region Members of IUdCommandConfiguration

	/// <summary>
	/// These explicit interface members forward to the inherited methods, so callers through the
	/// interface get the base class behaviour.
	/// </summary>
	Byte[] IUdCommandConfiguration.Configure(Byte[] v, Object[] o) => Configure(v, o);

	Byte[] IUdCommandConfiguration.ReadParameters(XmlNode n) => ReadParameters(n);

	void IUdCommandConfiguration.WriteParameters(XmlWriter w, Byte[] v) => WriteParameters(w, v);

	#endregion
}
