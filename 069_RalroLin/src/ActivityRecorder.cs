using System;
using RalroLin.Api;
using UdPluginApi.Data;
using UdPluginApi.Framework.Context;

/// <summary>
/// Records the activities a plugin performs on a locked device in the activity log.
/// </summary>
internal sealed class ActivityRecorder : IUdContextActivity
{
	private readonly bool attachedToDatabase;

	private readonly IUdContextInfo contextInfo;

	private readonly IActivityLogger activityLogger;

	private ActivityRecorder(bool attachedToDatabase, IUdContextInfo contextInfo, IActivityLogger activityLogger, ConnectionFactory connectionFactory)
	{
		this.attachedToDatabase = attachedToDatabase;
		this.contextInfo = contextInfo;
		this.activityLogger = activityLogger;
	}

	/// <summary>
	/// A context that is not attached to the database records nothing.
	/// </summary>
	void IUdContextActivity.LockedDeviceActivity(string panelCode, ActivityType activityType)
	{
		if (!attachedToDatabase)
		{
			return;
		}
		activityLogger.StoreEvent(new ActivityEvent(Environment.UserName, Environment.MachineName, contextInfo.GetDeviceDescription(false), panelCode, (int)activityType, null, null));
	}
}
