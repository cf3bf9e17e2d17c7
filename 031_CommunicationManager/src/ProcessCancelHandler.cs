/*
 * Cancels a device's running process for a user. The request is logged first, then the handle
 * registry is searched by device id. Exceptions go to the failure log if it is on and to the
 * activity log, and are then swallowed.
 */
using System;
using RalroLin.Api;
using UdPluginApi.Utilities;

sealed class ProcessCancelHandler : IProcessEventHandler
{
	readonly ActivityLog _security;
	readonly IUdFailureLog _failureLog;
	readonly ILog _log;
	readonly DeviceHandleRegistry _db;
	
	internal ProcessCancelHandler(
		ActivityLog security,
		IUdFailureLog failureLog,
		ILog log,
		DeviceHandleRegistry db)
	{
		_security = security;
		_failureLog = failureLog;
		_log = log;
		_db = db;
	}

	void IProcessEventHandler.Cancel(int userId, int deviceId)
	{
		try
		{
			_security.LogEvent(
				LogCategory.Request,
				StringLookup.GetString(282920204),
				new object[] { userId, deviceId });

			// An unknown device id is not treated as an error; only the request log entry remains.
			if (_db.TryGetDevice(deviceId, out ConnectionHandle procables))
			{
				((IUdProcess)procables.GetProcess()).Cancel();
			}
		}
		catch (Exception ex)
		{
			if (_failureLog.LogOn)
			{
				_failureLog.Write(string.Format(StringLookup.GetString(282920269), userId, deviceId, ex));
			}
			_security.LogException(
				ex,
				StringLookup.GetString(282919554));
		}
	}
}
