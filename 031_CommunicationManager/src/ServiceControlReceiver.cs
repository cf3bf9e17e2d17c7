/*
 * Dispatches service control actions. Restarting modems reloads the servers through the notifier
 * and then resets the modem service. Suspend and resume pass the raw parameters to the modem
 * service, and restarting the service launches an external process. Unlisted actions are ignored.
 */
using System;
using System.Diagnostics;
using RalroLin.Contract.CommunicationManager;
using UdPluginApi.Utilities;

internal sealed class ServiceControlReceiver : IServiceControl
{
	private readonly ActivityLog _activityLog;
	private readonly IUdFailureLog _failureLog;
	private readonly IActionNotifier _actionNotifier;
	private readonly IModemService _modemService;

	internal ServiceControlReceiver(ActivityLog activityLog, IUdFailureLog failureLog, IActionNotifier actionNotifier, IModemService modemService)
	{
		_activityLog = activityLog;
		_failureLog = failureLog;
		_actionNotifier = actionNotifier;
		_modemService = modemService;
	}

	void IServiceControl.SendServiceControl(ServiceControlAction action, object[] parameters)
	{
		switch (action)
		{
			case ServiceControlAction.RestartModems:
				_actionNotifier.ReloadServers();
				_modemService.Reset();
				return;
			case ServiceControlAction.RestartService:
				RunControlProcess();
				return;
			case ServiceControlAction.SuspendModem:
				_modemService.Update(parameters);
				return;
			case ServiceControlAction.ResumeModem:
				_modemService.Apply(parameters);
				return;
			default:
				return;
		}
	}

	private void RunControlProcess()
	{
		// The launch is logged first. A failed Process.Start is written to the failure log when it
		// is enabled and to the Windows event log, and it is not rethrown, so the caller gets no
		// error.
		_activityLog.LogEvent(LogCategory.Request, StringLookup.GetString(282931441), Array.Empty<object>());
		try
		{
			Process.Start(StringLookup.GetString(282931439), StringLookup.GetString(282931229));
		}
		catch (Exception e)
		{
			if (_failureLog.LogOn)
			{
				_failureLog.Write(string.Format(StringLookup.GetString(282931291), e));
			}
			EventLog.WriteEntry(StringLookup.GetString(282931614), e.Message, EventLogEntryType.Error);
		}
	}
}
