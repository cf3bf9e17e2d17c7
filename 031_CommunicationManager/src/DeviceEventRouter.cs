/*
 * Routes events raised by a device-event source to registered client sessions. BindEvents
 * subscribes one private handler per event kind. Each handler walks the ClientRegistry and
 * delivers the event to clients allowed to see that device; when no such client takes it, the
 * event goes to every Scheduler client instead. Monitor clients get connection-state and progress
 * events before any device-access check. Per-event context objects carry the arguments and a
 * cached WaitCallback into thread-pool work items, and progress events wait on lock-protected
 * counters until enough clients have answered.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using RalroLin.Api;
using UdPluginApi;
using UdPluginApi.Events;
using UdPluginApi.Plugin;
using RalroLin.Contract.CommunicationManager;
using UdPluginApi.Utilities;
using CommunicationManager.Properties;
using RalroLin.Contract;

internal sealed partial class DeviceEventRouter : DeviceEventDispatcher {

	private readonly ActivityLog activityLog;
	private readonly IUdFailureLog failureLog;
	/// <summary>
	/// Only OnFile writes here, adding at most one entry per event: the first delivery failure,
	/// with the device identifier as ObjectIndex.
	/// </summary>
	private readonly ILog log;
	/// <summary>
	/// Source of client sessions; each handler calls GetClients again for each pass, except
	/// OnProgress, which copies one snapshot into a list.
	/// </summary>
	private readonly ClientRegistry clients;
	internal DeviceEventRouter( ActivityLog activityLog , IUdFailureLog failureLog , ILog log , ClientRegistry clients ) {
		this.activityLog = activityLog;
		this.failureLog = failureLog;
		this.log = log;
		this.clients = clients;
	}

	/// <summary>
	/// Attaches the handlers of this router to the given source; a null source is ignored. Each
	/// call adds handlers, so binding the same source twice delivers each event twice.
	/// </summary>
	void DeviceEventDispatcher.BindEvents( IUdDeviceEvents events ) {
		if( events != null )
			{
			events.OnConnectionStateChanged += new EventHandler<
			UdPluginApi.Events.EventUdConnectionStateChangedParameters>( this.OnConnectionStateChanged );
			events.OnProgress += new EventHandler<EventUdProgressParameters>(
			this.OnProgress );
			events.OnFile += new EventHandler<EventUdFileParameters>(
			this.OnFile );
			events.OnDeviceFlagsChanged += new EventHandler<
			EventUdDeviceFlagsChangedParameters>( this.OnDeviceFlagsChanged );
			events.OnDeviceTimeChanged += new EventHandler<
			EventUdDeviceTimeChangedParameters>( this.OnDeviceTimeChanged );
			events.OnDeviceLiveLogChanged += new EventHandler<
			EventUdDeviceLiveLogChangedParameters>( this.OnDeviceLiveLogChanged );
			events.OnDeviceControlProgressChanged += new EventHandler<
			EventUdDeviceControlProgressChangedParameters>( this.OnDeviceControlProgressChanged );
			events.OnDeviceControlViewChanged += new EventHandler<
			EventUdDeviceControlViewChangedParameters>( this.OnDeviceControlViewChanged );
			}
	}

	/// <summary>
	/// Lets callers push a connection-state change through the same routing as a source-raised one,
	/// with a null sender.
	/// </summary>
	void DeviceEventDispatcher.NotifyConnectionState( EventUdConnectionStateChangedParameters
	 e ) {
		this.OnConnectionStateChanged( null , e );
	}

	/// <summary>
	/// Monitor clients are always notified and do not count as delivery; any other client needs
	/// ReadAccess to the device. Scheduler clients are reached on the thread pool only if no
	/// ReadAccess client was notified. Nothing here catches exceptions, so a throwing Notify stops
	/// the loop and propagates to the caller.
	/// </summary>
	private void OnConnectionStateChanged( object sender , EventUdConnectionStateChangedParameters e
	 ) {
		var context = new ConnectionStateContext();
		context.Args = e;
		bool handled = false;
		foreach( IClientSession client in this.clients.GetClients() ) {
			if( client.ClientKind() == ClientType.Monitor ) {
				this.activityLog.LogEvent( LogCategory.Callback , "\u004f\u006e\u0043\u006f\u006e\u006e\u0065\u0063\u0074\u0069\u006f\u006e\u0053\u0074\u0061\u0074\u0065\u0043\u0068\u0061\u006e\u0067\u0065\u0064\u0043\u006c\u0069\u0065\u006e\u0074\u003d\u007b\u0030\u007d\u002c\u0050\u0061\u0072\u0061\u006d\u0065\u0074\u0065\u0072\u0044\u0061\u0074\u0061\u003d\u007b\u0031\u007d" , new object[] { client.ClientId( ) , context.Args } );
				client.GetCallbacks().Notify( context.Args );
				// Skips the access check, so a Monitor client is never notified twice and never
				// sets handled.
				continue;
			}
			if( client.GetAccess().HasAccess( context.Args.DeviceIdentifier , AccessType.ReadAccess ) ) {
				this.activityLog.LogEvent( LogCategory.Callback , "\u004f\u006e\u0043\u006f\u006e\u006e\u0065\u0063\u0074\u0069\u006f\u006e\u0053\u0074\u0061\u0074\u0065\u0043\u0068\u0061\u006e\u0067\u0065\u0064\u0043\u006c\u0069\u0065\u006e\u0074\u003d\u007b\u0030\u007d\u002c\u0050\u0061\u0072\u0061\u006d\u0065\u0074\u0065\u0072\u0044\u0061\u0074\u0061\u003d\u007b\u0031\u007d" , new object[] { client.ClientId( ) , context.Args } );
				client.GetCallbacks().Notify( context.Args );
				handled = true;
			}
		}
		// Notify's return value is ignored here: reaching one ReadAccess client is enough to keep
		// the event from the Scheduler clients.
		if( handled )
			return;
		foreach( IClientSession other in this.clients.GetClients() )
			if( other.ClientKind() == ClientType.Scheduler ) {
				this.activityLog.LogEvent( LogCategory.Callback , "\u004f\u006e\u0043\u006f\u006e\u006e\u0065\u0063\u0074\u0069\u006f\u006e\u0053\u0074\u0061\u0074\u0065\u0043\u0068\u0061\u006e\u0067\u0065\u0064\u0043\u006c\u0069\u0065\u006e\u0074\u003d\u007b\u0030\u007d\u002c\u0050\u0061\u0072\u0061\u006d\u0065\u0074\u0065\u0072\u0044\u0061\u0074\u0061\u003d\u007b\u0031\u007d" , new object[] { other.ClientId( ) , context.Args } );
				// The delegate is created on the first Scheduler client and cached in the context,
				// so all Scheduler work items of this event share it; the client is the work-item
				// state.
				ThreadPool.QueueUserWorkItem( context.ForwardCallback ?? (
				context.ForwardCallback = new WaitCallback( context.Forward ) ) , other );
			}
	}

	/// <summary>
	/// Monitor clients are sent the event on the thread pool without being waited for. ReadAccess
	/// clients are notified in parallel through ProcessClient while this thread waits; once one
	/// accepts, the method returns, and only if none accepts do Scheduler clients get the event.
	/// Example: three ReadAccess clients where two decline and the third accepts leave
	/// AcceptedCount 1 after the last pulse, so no Scheduler is used; if all three decline, the
	/// wait ends at CompletedCount 3 and the Scheduler pass follows.
	/// </summary>
	private void OnProgress( object sender , EventUdProgressParameters e ) {
		ProgressWorkContext work;
		var context = new ProgressContext();
		context.Args = e;
		context.Owner = this;
		try {
			work = new ProgressWorkContext();
			work.Context = context;
			// Lock object shared with every ProcessClient work item of this event; they take it to
			// raise CompletedCount and pulse.
			work.Gate = new object();
			work.AcceptedCount = 0;
			work.CompletedCount = 0;
			WaitCallback callback;
			// One snapshot serves both passes, so the Scheduler pass sees the same clients as the
			// first pass.
			var list = new List<IClientSession>( this.clients.GetClients() );
			// The lock is held before any work item is queued, so no completion can be counted and
			// pulsed before this thread starts waiting; the loop re-reads CompletedCount after
			// every wake-up, so pulses that find no waiter do no harm.
			lock( work.Gate ) {
				// Counts only the ReadAccess clients handed to ProcessClient; Monitor work items
				// are not waited for.
				int maxThreadedClientsToCompleteBeforeStarting = 0;
				foreach( IClientSession item in list ) {
					if( item.ClientKind() == ClientType.Monitor ) {
						// The Monitor delegate is made once per event and reused for every Monitor
						// client.
						if( work.Context.DeviceCallback == null ) {
							work.Context.DeviceCallback = callback = new WaitCallback( work.Context.ForwardToDevice );
						}
						callback = work.Context.DeviceCallback;
						ThreadPool.QueueUserWorkItem( callback , item );
						continue;
					}
					if( item.GetAccess().HasAccess( work.Context.Args.DeviceIdentifier , AccessType.ReadAccess ) ){
						Interlocked.Increment( ref maxThreadedClientsToCompleteBeforeStarting);
						ThreadPool.QueueUserWorkItem( work.ProcessClient , item );
					}
				}
				// With no ReadAccess clients the count is 0 and the loop is skipped, so the event
				// goes straight to the Scheduler clients. AcceptedCount is checked only after a
				// wake-up, and returning exits the lock so the remaining workers can finish their
				// finally blocks.
				while( maxThreadedClientsToCompleteBeforeStarting > work.CompletedCount ) {
					Monitor.Wait( work.Gate );
					if( work.AcceptedCount > 0 )
						return;
				}
			}
			// Reached only when every counted client completed without accepting, or when no
			// client was counted.
			foreach( IClientSession client in list ) {
				if (client.ClientKind() == ClientType.Scheduler) {
					if( work.Context.ClientCallback == null ) {
						work.Context.ClientCallback = callback = new WaitCallback( work.Context.ForwardToClient );
					}
					callback = work.Context.ClientCallback;
					ThreadPool.QueueUserWorkItem( callback , client );
				}
			}
			
		} catch( Exception exception ) {
			// Failures while queuing or waiting are written only when the failure log is on and
			// are otherwise dropped; a client's own Notify failure is caught in ProcessClient
			// instead.
			if( this.failureLog.LogOn )
				this.failureLog.Write( string.Format( "\u004f\u006e\u0050\u0072\u006f\u0067\u0072\u0065\u0073\u0073\u0043\u0068\u0061\u006e\u0067\u0065\u0064\u003a\u0020\u007b\u0030\u007d\u002c\u0065\u0076\u0065\u006e\u0074\u0050\u0061\u0072\u0061\u006d\u0065\u0074\u0065\u0072\u0073\u003a\u0020\u007b\u0031\u007d\u002c\u0065\u0078\u0063\u0065\u0070\u0074\u0069\u006f\u006e\u003a\u0020\u007b\u0032\u007d" , sender , context.Args , exception ) );
		}
	}

	/// <summary>
	/// Delivers the file event synchronously to clients with ReadAccess, in registry order, and
	/// stops at the first one whose Notify does not throw. A client that throws is logged and the
	/// next eligible client is tried. If none succeeds, every Scheduler client is notified in turn,
	/// with each failure logged separately.
	/// </summary>
	private void OnFile( object sender , EventUdFileParameters e ) {
		// Shared by both passes so that only the first failure of this event reaches log,
		// whichever pass it happens in.
		bool logged = false;
		foreach( IClientSession client in this.clients.GetClients() ) {
			if( client.GetAccess().HasAccess( e.DeviceIdentifier , AccessType.ReadAccess ) ) {
				this.activityLog.LogEvent( LogCategory.Callback , "\u004f\u006e\u0046\u0069\u006c\u0065\u003d\u007b\u0030\u007d\u002c\u0050\u0061\u0072\u0061\u006d\u0065\u0074\u0065\u0072\u0044\u0061\u0074\u0061\u003d\u007b\u0031\u007d" , new object[] { client.ClientId( ) , e } );
				try {
					client.GetCallbacks().Notify( e );
					// The return inside try means any delivery that does not throw skips the
					// Scheduler pass.
					return;
				}
				catch( Exception exception ) {
					if( this.failureLog.LogOn )
						this.failureLog.Write( string.Format( "\u004f\u006e\u0046\u0069\u006c\u0065\u003a\u0020\u007b\u0030\u007d\u002c\u0065\u0076\u0065\u006e\u0074\u0050\u0061\u0072\u0061\u006d\u0065\u0074\u0065\u0072\u0073\u003a\u0020\u007b\u0031\u007d\u002c\u0065\u0078\u0063\u0065\u0070\u0074\u0069\u006f\u006e\u003a\u0020\u007b\u0032\u007d" , sender , e , exception ) );
					this.activityLog.LogEvent( LogCategory.Exception , "\u004f\u006e\u0046\u0069\u006c\u0065\u0043\u006c\u0069\u0065\u006e\u0074\u003d\u007b\u0030\u007d\u002c\u0050\u0061\u0072\u0061\u006d\u0065\u0074\u0065\u0072\u0044\u0061\u0074\u0061\u003d\u007b\u0031\u007d\u002c\u0045\u0078\u0063\u0065\u0070\u0074\u0069\u006f\u006e\u003d\u007b\u0032\u007d" , new object[] { client.ClientId( ) , e , exception.Message } );
					// Activity and failure logs record every failed client, but this structured
					// entry is added once per event.
					if( !logged ) {
						this.log.Add( new LogEvent( 656128 , this.log.DefaultComponent , UdLogSeverity.Error , exception ) {
							ObjectIndex = e.DeviceIdentifier
						} );
						logged = true;
					}
				}
			}
		}
		// Unlike in the other handlers, Scheduler clients are notified here on the calling thread,
		// one after another.
		foreach( IClientSession other in this.clients.GetClients() )
			if( other.ClientKind() == ClientType.Scheduler ) {
				this.activityLog.LogEvent( LogCategory.Callback , "\u004f\u006e\u0046\u0069\u006c\u0065\u003d\u007b\u0030\u007d\u002c\u0050\u0061\u0072\u0061\u006d\u0065\u0074\u0065\u0072\u0044\u0061\u0074\u0061\u003d\u007b\u0031\u007d" , new object[] { other.ClientId( ) , e } );
				try {
					other.GetCallbacks().Notify( e );
				}
				catch( Exception exception1 ) {
					if( this.failureLog.LogOn )
						this.failureLog.Write( string.Format( "\u004f\u006e\u0046\u0069\u006c\u0065\u003a\u0020\u007b\u0030\u007d\u002c\u0065\u0076\u0065\u006e\u0074\u0050\u0061\u0072\u0061\u006d\u0065\u0074\u0065\u0072\u0073\u003a\u0020\u007b\u0031\u007d\u002c\u0065\u0078\u0063\u0065\u0070\u0074\u0069\u006f\u006e\u003a\u0020\u007b\u0032\u007d" , sender , e , exception1 ) );
					this.activityLog.LogEvent( LogCategory.Exception , "\u004f\u006e\u0046\u0069\u006c\u0065\u0043\u006c\u0069\u0065\u006e\u0074\u003d\u007b\u0030\u007d\u002c\u0050\u0061\u0072\u0061\u006d\u0065\u0074\u0065\u0072\u0044\u0061\u0074\u0061\u003d\u007b\u0031\u007d\u002c\u0045\u0078\u0063\u0065\u0070\u0074\u0069\u006f\u006e\u003d\u007b\u0032\u007d" , new object[] { other.ClientId( ) , e , exception1.Message } );
					if( !logged ) {
						this.log.Add( new LogEvent( 656368 , this.log.DefaultComponent , UdLogSeverity.Error , exception1 ) {
							ObjectIndex = e.DeviceIdentifier
						} );
						logged = true;
					}
				}
			}
	}

	/// <summary>
	/// Clients with ReadAccess are tried synchronously in registry order until one's Notify returns
	/// true; if none does, every Scheduler client gets the event on the thread pool. An exception
	/// from any Notify jumps to the catch, so later clients and the Scheduler pass are skipped for
	/// that event.
	/// </summary>
	private void OnDeviceFlagsChanged( object sender , EventUdDeviceFlagsChangedParameters e ) {
		var context = new FlagsChangedContext();
		context.Args = e;
		context.Owner = this;
		try {
			foreach( IClientSession client in this.clients.GetClients() ) {
				if( client.GetAccess().HasAccess( context.Args.DeviceIdentifier , AccessType.ReadAccess ) ) {
					this.activityLog.LogEvent( LogCategory.Callback , "\u004f\u006e\u0046\u006c\u0061\u0067\u0073\u0043\u0068\u0061\u006e\u0067\u0065\u0064\u003d\u007b\u0030\u007d\u002c\u0050\u0061\u0072\u0061\u006d\u0065\u0074\u0065\u0072\u0044\u0061\u0074\u0061\u003d\u007b\u0031\u007d" , new object[] { client.ClientId( ) , context.Args } );
					// A true result means the client took the event, which also keeps it from the
					// Scheduler clients.
					if( client.GetCallbacks().Notify( context.Args ) )
						return;
				}
			}
			foreach( IClientSession other in this.clients.GetClients() )
				if( other.ClientKind() == ClientType.Scheduler ) {
					this.activityLog.LogEvent( LogCategory.Callback , "\u004f\u006e\u0046\u006c\u0061\u0067\u0073\u0043\u0068\u0061\u006e\u0067\u0065\u0064\u003d\u007b\u0030\u007d\u002c\u0050\u0061\u0072\u0061\u006d\u0065\u0074\u0065\u0072\u0044\u0061\u0074\u0061\u003d\u007b\u0031\u007d" , new object[] { other.ClientId( ) , context.Args } );
					// One cached delegate serves all Scheduler work items of this event, with the
					// client as state.
					ThreadPool.QueueUserWorkItem( context.ForwardCallback ?? (
					context.ForwardCallback = new WaitCallback( context.Forward ) ) , other );
				}
		}
		catch( Exception exception ) {
			if( this.failureLog.LogOn )
				this.failureLog.Write( string.Format( "\u004f\u006e\u0043\u0068\u0061\u006e\u0067\u0065\u0064\u0045\u0076\u0065\u006e\u0074\u003a\u0020\u007b\u0030\u007d\u002c\u0065\u0076\u0065\u006e\u0074\u0050\u0061\u0072\u0061\u006d\u0065\u0074\u0065\u0072\u0073\u003a\u0020\u007b\u0031\u007d\u002c\u0065\u0078\u0063\u0065\u0070\u0074\u0069\u006f\u006e\u003a\u0020\u007b\u0032\u007d" , sender , context.Args , exception ) );
		}
	}

	/// <summary>
	/// Same pattern as flag changes, but a client qualifies when HasDevice reports the device
	/// rather than when it holds ReadAccess.
	/// </summary>
	private void OnDeviceTimeChanged( object sender , EventUdDeviceTimeChangedParameters e ) {
		var context = new TimeChangedContext();
		context.Args = e;
		context.Owner = this;
		try {
			foreach( IClientSession client in this.clients.GetClients() ) {
				if( client.GetAccess().HasDevice( context.Args.DeviceIdentifier ) ) {
					this.activityLog.LogEvent( LogCategory.Callback , "\u004f\u006e\u0054\u0069\u006d\u0065\u0043\u0068\u0061\u006e\u0067\u0065\u0064\u003d\u007b\u0030\u007d\u002c\u0050\u0061\u0072\u0061\u006d\u0065\u0074\u0065\u0072\u0044\u0061\u0074\u0061\u003d\u007b\u0031\u007d" , new object[] { client.ClientId( ) , context.Args } );
					if( client.GetCallbacks().Notify( context.Args ) )
						return;
				}
			}
			foreach( IClientSession other in this.clients.GetClients() )
				if( other.ClientKind() == ClientType.Scheduler ) {
					this.activityLog.LogEvent( LogCategory.Callback , "\u004f\u006e\u0054\u0069\u006d\u0065\u0043\u0068\u0061\u006e\u0067\u0065\u0064\u003d\u007b\u0030\u007d\u002c\u0050\u0061\u0072\u0061\u006d\u0065\u0074\u0065\u0072\u0044\u0061\u0074\u0061\u003d\u007b\u0031\u007d" , new object[] { other.ClientId( ) , context.Args } );
					ThreadPool.QueueUserWorkItem( context.ForwardCallback ?? (
					context.ForwardCallback = new WaitCallback( context.Forward ) ) , other );
				}
		}
		catch( Exception exception ) {
			if( this.failureLog.LogOn )
				this.failureLog.Write( string.Format( "\u004f\u006e\u0054\u0069\u006d\u0065\u0043\u0068\u0061\u006e\u0067\u0065\u0064\u003a\u0020\u007b\u0030\u007d" , exception ) );
		}
	}

	/// <summary>
	/// Routes live-log changes like time changes: HasDevice decides eligibility, the first true
	/// Notify ends routing, and otherwise Scheduler clients are queued on the thread pool.
	/// </summary>
	private void OnDeviceLiveLogChanged( object sender , EventUdDeviceLiveLogChangedParameters e ) {
		var context = new LiveLogContext();
		context.Args = e;
		context.Owner = this;
		try {
			foreach( IClientSession client in this.clients.GetClients() ) {
				if( client.GetAccess().HasDevice( context.Args.DeviceIdentifier ) ) {
					this.activityLog.LogEvent( LogCategory.Callback , "\u004f\u006e\u004c\u0069\u0076\u0065\u004c\u006f\u0067\u003d\u007b\u0030\u007d\u002c\u0050\u0061\u0072\u0061\u006d\u0065\u0074\u0065\u0072\u0044\u0061\u0074\u0061\u003d\u007b\u0031\u007d" , new object[] { client.ClientId( ) , context.Args } );
					if( client.GetCallbacks().Notify( context.Args ) )
						return;
				}
			}
			foreach( IClientSession other in this.clients.GetClients() )
				if( other.ClientKind() == ClientType.Scheduler ) {
					this.activityLog.LogEvent( LogCategory.Callback , "\u004f\u006e\u004c\u0069\u0076\u0065\u004c\u006f\u0067\u003d\u007b\u0030\u007d\u002c\u0050\u0061\u0072\u0061\u006d\u0065\u0074\u0065\u0072\u0044\u0061\u0074\u0061\u003d\u007b\u0031\u007d" , new object[] { other.ClientId( ) , context.Args } );
					ThreadPool.QueueUserWorkItem( context.ForwardCallback ?? (
					context.ForwardCallback = new WaitCallback( context.Forward ) ) , other );
				}
		}
		catch( Exception exception ) {
			if( this.failureLog.LogOn )
				this.failureLog.Write( string.Format( "\u004f\u006e\u004c\u0069\u0076\u0065\u004c\u006f\u0067\u003a\u0020\u007b\u0030\u007d" , exception ) );
		}
	}

	/// <summary>
	/// Same routing as the other device handlers with HasDevice as the filter, but deliveries here
	/// write no Callback entries to the activity log.
	/// </summary>
	private void OnDeviceControlProgressChanged( object sender , EventUdDeviceControlProgressChangedParameters
	 e ) {
		var context = new ControlProgressContext();
		context.Args = e;
		context.Owner = this;
		try {
			// The && short-circuits, so Notify is called only for clients that report the device.
			foreach( IClientSession client in this.clients.GetClients() )
				if( client.GetAccess().HasDevice( context.Args.DeviceIdentifier ) && client.GetCallbacks().Notify( context.Args ) )
					return;

			foreach( IClientSession other in this.clients.GetClients() )
				if( other.ClientKind() == ClientType.Scheduler )
					ThreadPool.QueueUserWorkItem( context.ForwardCallback ?? (
					context.ForwardCallback = new WaitCallback( context.Forward ) ) , other );
		}
		catch( Exception exception ) {
			if( this.failureLog.LogOn )
				this.failureLog.Write( string.Format( "\u004f\u006e\u0055\u0073\u0065\u0072\u0049\u0043\u006f\u006e\u0072\u006f\u006c\u0050\u0072\u006f\u0067\u0072\u0065\u0073\u0073\u003a\u0020\u007b\u0030\u007d" , exception ) );
		}
	}

	/// <summary>
	/// Routes control-view changes with HasDevice as the filter; the first Notify returning true
	/// ends routing, otherwise Scheduler clients are queued.
	/// </summary>
	private void OnDeviceControlViewChanged( object sender , EventUdDeviceControlViewChangedParameters e ) {
		var context = new ControlViewContext();
		context.Args = e;
		context.Owner = this;
		try {
			foreach( IClientSession client in this.clients.GetClients() ) {
				if( client.GetAccess().HasDevice( context.Args.DeviceIdentifier ) ) {
					this.activityLog.LogEvent( LogCategory.Callback , "\u004f\u006e\u0055\u0073\u0065\u0072\u0049\u0043\u006f\u006e\u0072\u006f\u006c\u0056\u0069\u0065\u0077\u0043\u0068\u0061\u006e\u0067\u0065\u0064\u003d\u007b\u0030\u007d\u002c\u0050\u0061\u0072\u0061\u006d\u0065\u0074\u0065\u0072\u0044\u0061\u0074\u0061\u003d\u007b\u0031\u007d" , new object[] { client.ClientId( ) , context.Args } );
					if( client.GetCallbacks().Notify( context.Args ) )
						return;
				}
			}
			foreach( IClientSession other in this.clients.GetClients() )
				if( other.ClientKind() == ClientType.Scheduler ) {
					this.activityLog.LogEvent( LogCategory.Callback , "\u004f\u006e\u0043\u006f\u006e\u006e\u0065\u0063\u0074\u0069\u006f\u006e\u0053\u0074\u0061\u0074\u0065\u0043\u0068\u0061\u006e\u0067\u0065\u0064\u0043\u006c\u0069\u0065\u006e\u0074\u003d\u007b\u0030\u007d\u002c\u0050\u0061\u0072\u0061\u006d\u0065\u0074\u0065\u0072\u0044\u0061\u0074\u0061\u003d\u007b\u0031\u007d" , new object[] { other.ClientId( ) , context.Args } );
					ThreadPool.QueueUserWorkItem( context.ForwardCallback ?? (
					context.ForwardCallback = new WaitCallback( context.Forward ) ) , other );
				}
		}
		catch( Exception exception ) {
			if( this.failureLog.LogOn )
				this.failureLog.Write( string.Format( "\u004f\u006e\u0055\u0073\u0065\u0072\u0049\u0043\u006f\u006e\u0072\u006f\u006c\u0043\u006f\u006d\u0070\u006c\u0065\u0074\u0065\u003a\u0020\u007b\u0030\u007d" , exception ) );
		}
	}

	private sealed partial class FlagsChangedContext {
		/// <summary>
		/// Arguments of one flags event; a new context is created for each event.
		/// </summary>
		public EventUdDeviceFlagsChangedParameters Args;
		public DeviceEventRouter Owner;
		/// <summary>
		/// Set on the first Scheduler client and reused for the rest of the same event.
		/// </summary>
		public WaitCallback ForwardCallback;
		public FlagsChangedContext() {
		}
	}

	/// <summary>
	/// State shared between OnProgress and the ProcessClient work items of one progress event: two
	/// counters and the lock that guards the wait on them.
	/// </summary>
	private sealed class ProgressWorkContext {
		/// <summary>
		/// Number of clients whose Notify returned true; any value above zero ends the wait in
		/// OnProgress.
		/// </summary>
		public int AcceptedCount;
		public object Gate;
		/// <summary>
		/// Incremented under Gate by every work item, whether Notify accepted, declined or threw.
		/// </summary>
		public int CompletedCount;
		public ProgressContext Context;
		public ProgressWorkContext() {
		}

		/// <summary>
		/// Runs on the thread pool with the client session as state. A throwing Notify is logged
		/// and counted as completed but not accepted, so it never leaves OnProgress waiting.
		/// </summary>
		internal void ProcessClient( object state ) {
			try {
				// AcceptedCount is raised before CompletedCount, so when OnProgress wakes for this
				// item it already sees the acceptance.
				if( ( ( IClientSession )state ).GetCallbacks().Notify( Context.Args ) )
					Interlocked.Increment( ref AcceptedCount );
			}
			catch( Exception exception ) {
				if( Context.Owner.failureLog.LogOn )
					Context.Owner.failureLog.Write( string.Format( "\u004f\u006e\u0050\u0072\u006f\u0067\u0072\u0065\u0073\u0073\u0043\u0068\u0061\u006e\u0067\u0065\u0064\u003a\u0020\u007b\u0030\u007d" , exception ) );
			}
			finally {
				// Counting and pulsing under Gate pairs with the Monitor.Wait in OnProgress; Pulse
				// requires the caller to hold the lock.
				lock( Gate ) {
					Interlocked.Increment( ref CompletedCount );
					Monitor.Pulse( Gate );
				}
			}
		}
	}

	private sealed partial class TimeChangedContext {
		public EventUdDeviceTimeChangedParameters Args;
		public DeviceEventRouter Owner;
		public WaitCallback ForwardCallback;
		public TimeChangedContext() {
		}
	}

	private sealed partial class LiveLogContext {
		public EventUdDeviceLiveLogChangedParameters Args;
		public DeviceEventRouter Owner;
		public WaitCallback ForwardCallback;
		public LiveLogContext() {
		}
	}

	private sealed partial class ControlViewContext {
		public EventUdDeviceControlViewChangedParameters Args;
		public DeviceEventRouter Owner;
		public WaitCallback ForwardCallback;
		public ControlViewContext() {
		}
	}

	private sealed partial class ControlProgressContext {
		public EventUdDeviceControlProgressChangedParameters Args;
		public DeviceEventRouter Owner;
		public WaitCallback ForwardCallback;
		public ControlProgressContext() {
		}
	}

	private sealed partial class ConnectionStateContext {
		/// <summary>
		/// Holds only the arguments and the cached Scheduler delegate of one connection-state
		/// event, with no Owner.
		/// </summary>
		public EventUdConnectionStateChangedParameters Args;
		public WaitCallback ForwardCallback;
		public ConnectionStateContext() {
		}
	}

	private sealed partial class ProgressContext {
		public EventUdProgressParameters Args;
		public DeviceEventRouter Owner;
		/// <summary>
		/// Cached delegate for the Monitor clients of one progress event.
		/// </summary>
		public WaitCallback DeviceCallback;
		/// <summary>
		/// Cached delegate for Scheduler clients, created only when no ReadAccess client accepted.
		/// </summary>
		public WaitCallback ClientCallback;
		public ProgressContext() {
		}
	}
}
