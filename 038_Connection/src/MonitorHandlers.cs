// Joined from EvteTix 014 (LearnCardControl.cs, the root copy of PanelConnection, whose MonitorPanelControl is left out there) into
// ZENBEZA under the name ControlResolver gives it: the monitor's commands go through the connection
// the control cache runs on. EvteTix names the commands by its PropertyIds constants, which no part
// holds: they are named here in the family's "$." form (a real panel may differ); a reply is
// operable when the panel acknowledged it (ControlProxyBase's check).
using System;
using Ace;
using Ace.Ats;
using ZENBEZA.Panel.Connection;
using ZENBEZA.Utilities;

internal sealed class MonitorHandlers : IMonitorControl
{
	private readonly PanelConnection parent;

	#region IMonitorControl Members

	bool IMonitorControl.Start()
	{
		return CommandExecutionSucceed("$.PanelMonitorStart");
	}

	bool IMonitorControl.Stop()
	{
		return CommandExecutionSucceed("$.PanelMonitorStop");
	}

	bool IMonitorControl.Pause()
	{
		return CommandExecutionSucceed("$.PanelMonitorPause");
	}
	#endregion

	#region IDisposable Members

	void IDisposable.Dispose()
	{
		ReleaseResources(true);
		// Release does nothing yet, but suppressing finalization keeps dispose cheap if a
		// finalizer is added.
		GC.SuppressFinalize(this);
	}

	#endregion

	#region Construction

	private MonitorHandlers(PanelConnection client)
	{
		parent = client;
	}

	internal static IMonitorControl Create(PanelDeviceCache session, int[] subscribedPanelIds)
	{
		// The monitor ignores the subscribed panel ids and sends its commands through the
		// session's connection.
		return new MonitorHandlers(session.GetConnection());
	}

	#endregion

	#region Implementation

	internal void ReleaseResources(bool disposing)
	{
	}

	private bool CommandExecutionSucceed(string commandProperty)
	{
		IMessage sent = null;

		try
		{
			PanelConnection cn = parent;
			// Begin and end are called back to back, so this blocks until the panel replies.
			sent = cn.EndReceiveMessage(cn.BeginSendMessage(cn.CreateMessage(commandProperty), null));
		}
		catch (AtsFaultException ex)
		{
			// Fault code 2 gives false; any other fault reaches the caller.
			if (ex.Code == 2)
				return false;
			else
				throw;
		}

		return ControlProxyBase.CheckAckAccess(sent);
	}

	#endregion
}
