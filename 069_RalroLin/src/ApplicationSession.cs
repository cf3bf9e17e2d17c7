using System;
using System.Collections.Generic;
using System.Diagnostics;
using RalroLin.Api;

/// <summary>
/// The session of the running application; it is identified by the id of the process.
/// </summary>
internal sealed class ApplicationSession : IApplicationSession
{
	private readonly SessionType sessionType;

	private readonly int sessionIdentifier;

	private volatile bool ended;

	private ApplicationSession(IAppType appType) : this(appType.Type)
	{
	}

	private ApplicationSession(SessionType sessionType)
	{
		this.sessionType = sessionType;
		sessionIdentifier = Process.GetCurrentProcess().Id;
	}

	SessionType IApplicationSession.SessionType => sessionType;

	int IApplicationSession.SessionIdentifier => sessionIdentifier;

	/// <summary>
	/// Device locks are kept by this process only, so the lock table of the database never changes.
	/// </summary>
	int IApplicationSession.GetTableChecksum(string tableName)
	{
		return 0;
	}

	IApplicationSession IApplicationSession.StartNew(SessionType type)
	{
		return new ApplicationSession(type);
	}

	bool IApplicationSession.KeepAlive()
	{
		return !ended;
	}

	void IApplicationSession.End()
	{
		ended = true;
	}

	/// <summary>
	/// Device locks are kept by this process only, so no panel is locked by another session.
	/// </summary>
	IDictionary<int, IOwnerPanel> IApplicationSession.GetOccupiedPanelsList()
	{
		return new Dictionary<int, IOwnerPanel>();
	}

	/// <summary>
	/// A session is alive while its process runs.
	/// </summary>
	bool IApplicationSessionStatus.IsSessionAlive(int sessionId)
	{
		try
		{
			return !Process.GetProcessById(sessionId).HasExited;
		}
		catch (ArgumentException)
		{
			return false;
		}
	}
}
