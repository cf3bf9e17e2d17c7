/*
 * Handles disconnect requests by logging the request to the activity log and releasing the
 * device's connection through the DeviceSelector. Failures are reported and swallowed, so callers
 * of CloseDevice never see an exception.
 */
using System;
using RalroLin.Api;
using UdPluginApi.Utilities;
using RalroLin.Contract.CommunicationManager;

internal sealed class RequestHandler : IDisconnectHandler {

	private readonly ActivityLog activityLog;
	private readonly IUdFailureLog failureLog;
	private readonly ILog log;
	private readonly DeviceSelector selector;
	internal RequestHandler( ActivityLog activityLog , IUdFailureLog failureLog , ILog log , DeviceSelector selector ) {
		this.activityLog = activityLog;
		this.failureLog = failureLog;
		this.log = log;
		this.selector = selector;
	}

	void IDisconnectHandler.CloseDevice( int deviceId ) {
		try {
			this.activityLog.LogEvent( LogCategory.Request , "\u0049\u0053\u0053\u0065\u0072\u0076\u0069\u0063\u0065\u004d\u0061\u006e\u0061\u0067\u0065\u0072\u002e\u0063\u006f\u006d\u006d\u0061\u006e\u0064\u0028\u0029\u002c\u004d\u0065\u0074\u0068\u006f\u0064\u004e\u0061\u006d\u0065\u003d\u007b\u0030\u007d" , new object[] {
				deviceId
			} );
			// Runs after the request is logged, so a request entry exists even when the release
			// fails.
			this.selector.ReleaseConnection( deviceId );
		}
		catch( Exception exception ) {
			// The failure log gets the device id and exception only when it is on, while the
			// activity log always receives the exception.
			if( this.failureLog.LogOn )
				this.failureLog.Write( string.Format( "\u0063\u006f\u006d\u006d\u0061\u006e\u0064\u0041\u0073\u0079\u006e\u0063\u0028\u0029\u002c\u0063\u006f\u006d\u0070\u006f\u006e\u0065\u006e\u0074\u0049\u0064\u0065\u006e\u0074\u0069\u0066\u0069\u0065\u0072\u003d\u007b\u0030\u007d\u002c\u0065\u0078\u0063\u0065\u0070\u0074\u0069\u006f\u006e\u003d\u007b\u0031\u007d" , deviceId , exception ) );
			this.activityLog.LogException( exception , exception.Message );
		}
	}
}
