/*
 * Answers service-parameter queries by collecting counts and flags from the client registry,
 * device registry, modem service, OH server collection, device finder and session into one
 * ServiceParams object. Any exception is logged and turned into a null result.
 */
using System;
using System.Linq;
using RalroLin.Api;
using UdPluginApi.Utilities;
using RalroLin.Contract.CommunicationManager;

internal sealed class ServiceParamsProvider : IServiceParamsProvider {
	private readonly ActivityLog activityLog;
	private readonly IUdFailureLog failureLog;
	private readonly IModemService modems;
	private readonly ClientRegistry clients;
	private readonly DeviceHandleRegistry devices;
	private readonly IApplicationSession session;
	private readonly OhServerCollectionBase ohServers;
	private readonly DeviceFinder deviceFinder;
	internal ServiceParamsProvider( ActivityLog activityLog , IUdFailureLog failureLog , IModemService modems , ClientRegistry clients , DeviceHandleRegistry devices ,
	 IApplicationSession session , OhServerCollectionBase ohServers , DeviceFinder deviceFinder ) {
		this.activityLog = activityLog;
		this.failureLog = failureLog;
		this.modems = modems;
		this.clients = clients;
		this.devices = devices;
		this.session = session;
		this.ohServers = ohServers;
		this.deviceFinder = deviceFinder;
	}

	/// <summary>
	/// keyHandler affects only Registered and the log messages; every other field is computed the
	/// same way for any caller.
	/// </summary>
	ServiceParams IServiceParamsProvider.GetServiceParams( int keyHandler ) {
		try {
			this.activityLog.LogEvent( LogCategory.Request ,
			 string.Format( "\u0067\u0065\u0074\u0037\u0032\u0030\u0053\u0065\u0072\u0076\u0069\u0063\u0065\u0050\u0061\u0072\u0061\u006d\u0073\u0028\u0029\u003a\u006b\u0065\u0079\u0048\u0061\u006e\u0064\u006c\u0065\u0072\u003d\u007b\u0030\u007d" , ( object )keyHandler ) , Array.Empty<object>() );
			// OHChannelsDefined is the number of items the OH server collection yields when
			// enumerated; the PSTN fields come from the modem service counters, and
			// TDA75ChannelSupported mirrors the device finder's availability.
			return new ServiceParams() { ClientsNumber = this.clients.Count( ) , ConnectedPanels = this.devices.Count( ) , ServiceId = this.session.SessionIdentifier , Registered = this.clients.IsRegistered( keyHandler ) , OHChannelsDefined = Enumerable.Count<OhServerItemBase>((System.Collections.Generic.IEnumerable<OhServerItemBase>)this.ohServers) , PSTNChannelsDefined = this.modems.GetCounters( ) , PSTNModemsReady = this.modems.GetCounterPairs( ) , IsSchedulerAvailable = this.clients.IsSchedulerAvailable( ) , TDA75ChannelSupported =    this.deviceFinder.IsAvailable()} ;
		}
		catch( Exception exception ) {
			// The failure log entry is written only when enabled, while the activity log always
			// gets the exception prefixed with the FailedServiceParams resource text.
			if( this.failureLog.LogOn )
				this.failureLog.Write( string.Format( "\u0067\u0065\u0074\u0037\u0032\u0030\u0053\u0065\u0072\u0076\u0069\u0063\u0065\u0050\u0061\u0072\u0061\u006d\u0073\u0028\u0029\u003a\u006b\u0065\u0079\u0048\u0061\u006e\u0064\u006c\u0065\u0072\u003d\u007b\u0030\u007d\u002c\u0065\u0078\u0063\u0065\u0070\u0074\u0069\u006f\u006e\u003a\u0020\u007b\u0031\u007d" , ( object )keyHandler , exception ) );
			this.activityLog.LogException( exception , CommunicationManager.Properties.Resources.FailedServiceParams + "\u0020" + exception.Message );
		}
		// Reached only after an exception, so null tells the caller the query failed.
		return null;
	}
}
