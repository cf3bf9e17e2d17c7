/*
 * Releases a user's device selection. The request is recorded in the activity log with both ids,
 * and then the selector gives the device up. Exceptions are swallowed: the failure log gets a
 * formatted entry only when it is on, while the activity log records every caught exception.
 */
using System;
using RalroLin.Api;
using UdPluginApi.Utilities;
using CommunicationManager.Properties;

sealed class DeviceUnselectHandler : IDeviceUnselectHandler
{
	readonly ActivityLog _security;
	readonly IUdFailureLog _failureLog;
	readonly ILog _log;
	readonly DeviceSelector _selections;
	
	internal DeviceUnselectHandler(
		ActivityLog security,
		IUdFailureLog failureLog,
		ILog log,
		DeviceSelector selections)
	{
		_security = security;
		_failureLog = failureLog;
		_log = log;
		_selections = selections;
	}

	void IDeviceUnselectHandler.DeviceUnselected(int userId, int deviceId)
	{
		try
		{
			_security.LogEvent(
				LogCategory.Request,
				StringLookup.GetString(282934948),
				new object[] { userId, deviceId });
			_selections.GiveUpDevice(userId, deviceId);
		}
		catch (Exception ex)
		{
			if (_failureLog.LogOn)
			{
				_failureLog.Write(string.Format(StringLookup.GetString(282926036), userId, deviceId, ex));
			}
			_security.LogException(
				ex,
				Resources.FailedUnselectDevice + StringLookup.GetString(282950750) + ex.Message);
		}
	}
}
