/*
 * Answers an engineer reset code request by logging it, finding the device in deviceRegistry and
 * asking its IUdCommandAndControl events for the code. An unknown device gives 0. Any exception is
 * written to the failure log when LogOn is set and to the activity log, and then also gives 0.
 */
using System;
using Ace;
using RalroLin.Api;

sealed class ResetCodeRequest : IResetCodeProvider
{
	private readonly ActivityLog activityLog;
	private readonly UdPluginApi.Utilities.IUdFailureLog failureLog;
	private readonly ILog log;
	private readonly DeviceHandleRegistry deviceRegistry;

	internal ResetCodeRequest(ActivityLog activityLog, UdPluginApi.Utilities.IUdFailureLog failureLog, ILog log, DeviceHandleRegistry deviceRegistry)
	{
		this.activityLog = activityLog;
		this.failureLog = failureLog;
		this.log = log;
		this.deviceRegistry = deviceRegistry;
	}

	int IResetCodeProvider.RequestEngineerResetCode(int flagsLoUshort, int deviceId)
	{
		try
		{
			activityLog.LogEvent(LogCategory.Request, "Flags [0x{0:X8}]" + " " + "DeviceId [{1}]", new object[] { flagsLoUshort, deviceId });
			ConnectionHandle connection;
			// If GetDeviceEvents returns something other than IUdCommandAndControl, the as cast
			// yields null and the call throws, which the catch turns into 0.
			return deviceRegistry.TryGetDevice(deviceId, out connection) ?
				(connection.GetDeviceEvents() as UdPluginApi.Plugin.IUdCommandAndControl).RequestResetCode() : 0;
		}
		catch (Exception error)
		{
			if (failureLog.LogOn)
			{
				failureLog.Write(string.Format("Flags [0x{0:X8}] DeviceId [{1}] Exception [{2}]", flagsLoUshort, deviceId, error));
			}
			activityLog.LogException(error, CommunicationManager.Properties.Resources.FailedRequestCCEngCode + " " + error.Message);
			return 0;
		}
	}
}
