using System;
using System.Diagnostics;
using System.Runtime.CompilerServices;

using UdPluginApi.Data;
using UdPluginApi.Framework;
using UdPluginApi.Plugin;

using ZalvaRel.IoC;

sealed class StandardCommand : CommandBase, IUdCommandInfo
{
	#region Constructor

	public StandardCommand()
	{
	}

	#endregion

	#region CommandBase

	/// <summary>Identificador seguro do tipo de mensagem.</summary>
	public override Int32 Identifier
	{
		get { return 10; }
	}

	#endregion

	#region CommandBase internally

	/// <summary>
	/// Operators must confirm before this command runs.
	/// </summary>
	internal override Boolean RequiresConfirmation()
	{
		return true;
	}

	internal override String GetDisplayKey()
	{
		return null;
	}

	internal override void Execute(CommandContext context, params Object[] parameters)
	{
		// This command ignores its parameters.
		context.ProcessStandardEvaluation();
	}

	#endregion

	#region CommandBase internally - Security

	protected override CommandCategory GetCategory()
	{
		return CommandCategory.MapConnected;
	}

	#endregion

	#region IUdCommandInfo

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
		get { return Resources.ReceiverTriggeredTresspassAlarm; }
	}

	/// <summary>Indica a descrição do comando pra usar no Monitor.</summary>
	String IUdCommandInfo.Hint
	{
		get { return Resources.ReceiverTriggeredTresspassAlarmHint; }
	}

	/// <summary>Indica se o processamento do comando difere da identificação dele.</summary>
	Boolean IUdCommandInfo.Process
	{
		// Process is true, so processing is handled apart from identification; the icon is off and
		// it cannot be scheduled.
		get { return true; }
	}

	/// <summary>Indica se o processamento do comando requer ícone (modo legado desabilitado).</summary>
	Boolean IUdCommandInfo.IconEnabled
	{
		get { return false; }
	}

	/// <summary>Indica se o comando é permitido como tarefa para a agenda de eventos.</summary>
	Boolean IUdCommandInfo.SchedulerEnabled
	{
		get { return false; }
	}

	/// <summary>Indica o elemento da permissão associada ao comando.</summary>
	UdPermissionType IUdCommandInfo.Permission
	{
		// It needs the general monitor-command permission, with acknowledgment complements.
		get { return UdPermissionType.MonitorCommand; }
	}

	/// <summary>Indica a permissão associada aos complementos do comando.</summary>
	UdComplexPermission IUdCommandInfo.ComplexPermissions
	{
		get { return UdComplexPermission.Acknowledgment; }
	}

	#endregion
}
