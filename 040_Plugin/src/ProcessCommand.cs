using System;
using System.Diagnostics;
using System.Runtime.CompilerServices;

using UdPluginApi.Data;
using UdPluginApi.Framework;
using UdPluginApi.Plugin;

using ZalvaRel.IoC;

sealed class ProcessCommand : CommandBase, IUdCommandInfo
{
	#region Constructor

	public ProcessCommand()
	{
	}

	#endregion

	#region CommandBase

	/// <summary>Identificador seguro do tipo de mensagem.</summary>
	public override Int32 Identifier
	{
		get { return 5011; }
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
		// The command parameters are forwarded unchanged to the evaluation.
		context.ProcessEvaluation(parameters);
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
		// Prompt and hint text come from localized resources shared with other receiver messages.
		get { return Resources.ReceiverScriptError; }
	}

	/// <summary>Indica a descrição do comando pra usar no Monitor.</summary>
	String IUdCommandInfo.Hint
	{
		get { return Resources.ReceiverScriptErrorHint; }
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
		// Running it needs the acknowledgment permission rather than the general monitor-command
		// one.
		get { return UdPermissionType.MonitorAcknowledgment; }
	}

	/// <summary>Indica a permissão associada aos complementos do comando.</summary>
	UdComplexPermission IUdCommandInfo.ComplexPermissions
	{
		get { return UdComplexPermission.Acknowledgment; }
	}

	#endregion
}
