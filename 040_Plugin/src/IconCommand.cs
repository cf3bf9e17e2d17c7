using System;
using System.Diagnostics;
using System.Runtime.CompilerServices;

using UdPluginApi.Data;
using UdPluginApi.Framework;
using UdPluginApi.Plugin;

using ZalvaRel.IoC;

sealed class IconCommand : CommandBase, IUdCommandInfo
{
	#region Constructor

	public IconCommand()
	{
	}

	#endregion

	#region CommandBase

	/// <summary>Identificador seguro do tipo de mensagem.</summary>
	public override Int32 Identifier
	{
		get { return 5004; }
	}

	#endregion

	#region CommandBase internally

	internal override Boolean RequiresConfirmation()
	{
		// No confirmation is asked, since it is triggered from an icon.
		return false;
	}

	internal override String GetDisplayKey()
	{
		// Unlike the other commands it has a display key, used for the button parameters.
		return Resources.ReceiverButtonParameters;
	}

	internal override void Execute(CommandContext context, params Object[] parameters)
	{
		// The passed parameters are not forwarded here.
		context.ProcessEvaluation();
	}

	#endregion

	#region CommandBase internally - Security

	protected override CommandCategory GetCategory()
	{
		return CommandCategory.MapConnected;
	}

	#endregion

	#region IUdCommandIn

	/// <summary>Indica se o gerenciador é responsável pela serialização das solicitações que o comando pode gerar.</summary>
	Boolean IUdCommandInfo.IsSync
	{
		// False leaves serialization of the generated requests outside the manager.
		get { return false; }
	}

	/// <summary>Indica o prompt do comando.</summary>
	String IUdCommandInfo.Text
	{
		// Prompt and hint text come from localized resources.
		get { return Resources.ReceiverTriggeredPulse; }
	}

	/// <summary>Indica a descrição do comando pra usar no Monitor.</summary>
	String IUdCommandInfo.Hint
	{
		get { return Resources.ReceiverTriggeredPulseHint; }
	}

	/// <summary>Indica se o processamento do comando difere da identificação dele.</summary>
	Boolean IUdCommandInfo.Process
	{
		get { return false; }
	}

	/// <summary>Indica se o processamento do comando requer ícone (modo legado desabilitado).</summary>
	Boolean IUdCommandInfo.IconEnabled
	{
		// Only this command is icon-enabled, and its Process flag is false.
		get { return true; }
	}

	/// <summary>Indica se o comando é permitido como tarefa para a agenda de eventos.</summary>
	Boolean IUdCommandInfo.SchedulerEnabled
	{
		get { return false; }
	}

	/// <summary>Indica o elemento da permissão associada ao comando.</summary>
	UdPermissionType IUdCommandInfo.Permission
	{
		get { return UdPermissionType.MonitorCommand; }
	}

	/// <summary>Indica a permissão associada aos complementos do comando.</summary>
	UdComplexPermission IUdCommandInfo.ComplexPermissions
	{
		// No complementary permission is required beyond the monitor-command permission.
		get { return UdComplexPermission.None; }
	}

	#endregion
}
