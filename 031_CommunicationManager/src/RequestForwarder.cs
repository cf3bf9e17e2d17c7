using System;
using CommunicationManager.Properties;
using RalroLin.Api;
using UdPluginApi;
using UdPluginApi.Utilities;
using ZalvaRel.Extensions;

internal sealed class RequestForwarder : IRequestHandler
{
	private readonly ActivityLog activityLog;

	private readonly IUdFailureLog failureLog;

	private readonly ILog applicationLog;

	private readonly Func<IReportSender> getReportSender;

	private readonly Func<IDeviceReporter> getDeviceReporter;

	internal RequestForwarder(ActivityLog log, IUdFailureLog failure, ILog appLog, Func<IReportSender> getReportProcessorFunc, Func<IDeviceReporter> getQrProcessorFunc)
	{
		activityLog = log;
		failureLog = failure;
		applicationLog = appLog;
		getReportSender = getReportProcessorFunc;
		getDeviceReporter = getQrProcessorFunc;
	}

	void IRequestHandler.RequestReport(int clientId, int deviceId, DocumentType documentType, ContentType contentType, object[] args)
	{
		try
		{
			activityLog.LogEvent(LogCategory.Request, StringLookup.GetString(282931790), new object[] { clientId, deviceId, documentType.ToString(), contentType.ToString(), args.ToDelimitedString() });
			// Handles report requests by logging each one and routing it by document type.
			// Connection test reports go to the report sender, and device, diagnostic,
			// diagnostics-data and synchronization reports go to the device reporter. Both targets
			// are fetched through their delegates at request time, not held. Any exception is
			// caught, written to the failure log when that log is on, and recorded in the activity
			// log, and it is not rethrown.
			switch (documentType)
			{
			case DocumentType.ConnectionsTestReport:
				getReportSender().CreateReport(clientId, deviceId);
				break;
			case DocumentType.DevicesReport:
			case DocumentType.DiagnosticReport:
			case DocumentType.DiagnosticsDataReport:
			case DocumentType.SynchronizationReport:
				getDeviceReporter().SendDocument(deviceId, documentType, args);
				break;
			}
		}
		catch (Exception ex)
		{
			if (failureLog.LogOn)
			{
				failureLog.Write(string.Format(StringLookup.GetString(282932178), clientId, deviceId, documentType, contentType, args, ex));
			}
			activityLog.LogException(ex, Resources.FailedRequestDeviceReport + StringLookup.GetString(282950750) + ex.Message);
		}
	}
}
