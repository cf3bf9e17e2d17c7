using System;
using System.Diagnostics;
using System.Runtime.CompilerServices;

using UdPluginApi.Data;
using UdPluginApi.Framework;
using UdPluginApi.Plugin;

using ZalvaRel.IoC;

sealed class SchedulerCommand : CommandBase, IUdCommandInfo
{
	#region Constructor

	public SchedulerCommand()
	{
	}

	#endregion

	#region CommandBase

	/// <summary>Identificador seguro do tipo de mensagem.</summary>
	public override Int32 Identifier
	{
		get { return 19; }
	}

	#endregion

	#region CommandBase internally

	internal override Boolean RequiresConfirmation()
	{
		// Confirmation is still requested when it runs.
		return true;
	}

	internal override String GetDisplayKey()
	{
		return null;
	}

	internal override void Execute(CommandContext context, params Object[] parameters)
	{
		// The task parameters are passed on to the scheduled evaluation.
		context.ProcessScheduledEvaluation(parameters);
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
		get { return false; }
	}

	/// <summary>Indica o prompt do comando.</summary>
	String IUdCommandInfo.Text
	{
		// Prompt and hint text come from localized resources.
		get { return Resources.ReceiverScheduledTask; }
	}

	/// <summary>Indica a descrição do comando pra usar no Monitor.</summary>
	String IUdCommandInfo.Hint
	{
		get { return Resources.ReceiverScheduledTaskHint; }
	}

	/// <summary>Indica se o processamento do comando difere da identificação dele.</summary>
	Boolean IUdCommandInfo.Process
	{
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
		// Only this command is allowed as a scheduler task.
		get { return true; }
	}

	/// <summary>Indica o elemento da permissão associada ao comando.</summary>
	UdPermissionType IUdCommandInfo.Permission
	{
		// Like the scheduled write and read-and-verify (16, 18), it needs the right to execute
		// commands.
		get { return UdPermissionType.ExecuteCommands; }
	}

	/// <summary>Indica a permissão associada aos complementos do comando.</summary>
	UdComplexPermission IUdCommandInfo.ComplexPermissions
	{
		get { return UdComplexPermission.None; }
	}

	#endregion
}
