/*
 * Command 18. Its settings match command 16 except that executing it calls
 * CommandContext.ReadAndVerify, and its texts come from the read-and-verify resources. It is
 * asynchronous, can be scheduled, shows no icon and requires ExecuteCommands. Configuration calls
 * are forwarded to the inherited Configure, ReadParameters and WriteParameters.
 */
using System;
using System.Xml;
using UdPluginApi.Data;
using UdPluginApi.Plugin;

internal sealed class SchedulableCommandAlt : CommandBase, IUdCommandInfo, IUdCommandConfiguration
{
	public SchedulableCommandAlt()
	{

	}
	public override Int32 Identifier => 18;

	internal override Boolean IsEnabled() => true;

	internal override string GetAlias() => null;

	/// <summary>
	/// The arguments pass through unchanged. IsEnabled always returns true, so nothing in this
	/// class blocks execution.
	/// </summary>
	internal override void Execute(CommandContext context, params Object[] args)
	{
		context.ReadAndVerify(args);
	}

	#region Members of CommandBase

	protected override CommandCategory GetCategory() => CommandCategory.ZENBEZA_IR;

	#endregion

	#region Members of IUdCommandInfo

	Boolean IUdCommandInfo.IsSync => false;

	String IUdCommandInfo.Text => Resources.cmdReadAndVerifyCommand;

	String IUdCommandInfo.Hint => Resources.cmdReadAndVerifyCommandDesc;

	Boolean IUdCommandInfo.Process => true;

	Boolean IUdCommandInfo.IconEnabled => false;

	Boolean IUdCommandInfo.SchedulerEnabled => true;

	UdPermissionType IUdCommandInfo.Permission { get { return UdPermissionType.ExecuteCommands; } }

	UdComplexPermission IUdCommandInfo.ComplexPermissions { get { return UdComplexPermission.None; } }

	#endregion

	#region Members of IUdCommandConfiguration

	/// <summary>
	/// These explicit interface members forward to the inherited methods without changing the byte
	/// arrays or XML they handle.
	/// </summary>
	Byte[] IUdCommandConfiguration.Configure(Byte[] v, Object[] o) => Configure(v, o);

	Byte[] IUdCommandConfiguration.ReadParameters(XmlNode n) => ReadParameters(n);

	void IUdCommandConfiguration.WriteParameters(XmlWriter w, Byte[] v) => WriteParameters(w, v);

	#endregion
}
