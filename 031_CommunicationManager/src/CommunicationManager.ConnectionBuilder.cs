/*
 * Turns a location URI into a live device connection, and passes device import requests to a
 * device store. ConnectAsync tests the location against each registered connection-data type in a
 * fixed order and sends the first match to its builder. Blocking builders run on the thread pool
 * through RunAsync, while the Safetel and WebSocket builders are awaited directly. Each builder
 * that returns a connection wraps its channel in a ChannelDeviceConnection. The relay builders
 * write step-by-step log events only when the server settings enable it.
 */
using System;
using System.Configuration;
using System.IO.Ports;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

using Ace;
using Ace.Communication;

using CommunicationManager.Properties;

using RalroLin.Connection;
using RalroLin.Connection.Data;

using UdPluginApi;
using UdPluginApi.Data;
using UdPluginApi.Framework;
using UdPluginApi.Plugin;
using UdPluginApi.Utilities;
using RalroLin.Contract.CommunicationManager;
using RalroLin.Api;

#region CommunicationManager

internal sealed partial class ConnectionFactory : DeviceFinder
{
	#region Fields

	/// <summary>
	/// Failure log; every write to it in this class is guarded by its LogOn flag.
	/// </summary>
	private readonly IUdFailureLog log;
	/// <summary>
	/// Receives the step-by-step LogEvent entries of the relay builders, added only when the server
	/// settings' IsIgnoreCaseEnabled returns true.
	/// </summary>
	private readonly ILog logs;
	
	/// <summary>
	/// Modem control that the modem builder uses to dial out, or to open a connection in callback
	/// mode.
	/// </summary>
	private readonly IConnectionControl modem;
	
	/// <summary>
	/// Server settings read for the primary and secondary relay addresses, the credentials and the
	/// verbose step-logging switch; built once in the constructor.
	/// </summary>
	private readonly ServerConfig uhssettings;
	/// <summary>
	/// Connection settings whose validity gates IsAvailable and the Safetel branch of ConnectAsync.
	/// </summary>
	private readonly ConnectionSettings dallatra;
	
	private readonly bool supporttestport;
	#endregion
	
	internal ConnectionFactory( IUdFailureLog l, ILog profileLog, IConnectionControl m, ConfigSource source )
	{
		this.log = l;
		this.logs = profileLog;
		
		this.modem = m;
		
		this.uhssettings = new ServerConfig();
		this.dallatra = new ConnectionSettings( l, source );
		
		// Only the text true, in any letter case, turns this on; a missing key gives null and
		// leaves it false.
		this.supporttestport = StringComparer.OrdinalIgnoreCase.Equals( ConfigurationManager.AppSettings[ "supporttestport" ], "true" );

		#region Auto Registration of Fixed Connection Classes

		// Each connection-data type is registered here, before ConnectAsync matches any location
		// against it.
		RalroLin.Connection.Data.SerialClientConnectionData.Register();
		RalroLin.Connection.Data.ModemClientConnectionData.Register();
		RalroLin.Connection.Data.TcpIpClientConnectionData.Register();
		RalroLin.Connection.Data.UdpIpClientConnectionData.Register();
		RalroLin.Connection.Data.SafetelClientConnectionData.Register();
		RalroLin.Connection.Data.UCClientConnectionData.Register();
		RalroLin.Connection.Data.WebSocketClientConnectionData.Register();
		RalroLin.Connection.Data.UCx40ClientConnectionData.Register();

		#endregion
	}

	/// <summary>
	/// The finder reports itself available exactly when the connection settings are valid, whatever
	/// the server settings hold.
	/// </summary>
	bool DeviceFinder.IsAvailable()
	{
		return this.dallatra.IsValid();
	}
	
	/// <summary>
	/// The first branch whose IsSupported accepts the location wins, so the order of these tests
	/// decides which builder gets a location that more than one type would accept. A location that
	/// no type accepts ends in NotSupportedException, thrown synchronously rather than as a faulted
	/// task.
	/// </summary>
	System.Threading.Tasks.Task<DeviceConnection> DeviceFinder.ConnectAsync( System.Uri location )
	{
		#region Modem

		if ( RalroLin.Connection.Data.ModemClientConnectionData.IsSupported( location ) )
			return this.RunAsync<RalroLin.Connection.Data.ModemClientConnectionData>( Build, new RalroLin.Connection.Data.ModemClientConnectionData( location ) );

		#endregion // Modem

		#region UC Simulation / Network / Safetel

		if ( RalroLin.Connection.Data.UCClientConnectionData.IsSupported( location ) && this.uhssettings != null )
			return this.RunAsync<RalroLin.Connection.Data.UCClientConnectionData>( Build, new RalroLin.Connection.Data.UCClientConnectionData( location ) );

		// A Safetel location is taken only while the connection settings are valid, since the
		// dialer is built from them; otherwise the location falls through to the later tests.
		if ( RalroLin.Connection.Data.SafetelClientConnectionData.IsSupported( location ) && this.dallatra.IsValid() )
			return this.BuildAsync( new RalroLin.Connection.Data.SafetelClientConnectionData( location ) );

		#endregion

		#region Serial / Tcp / UdpIp / WebSocket

		// The serial, TCP and UDP builders block while opening, pinging or connecting, so they run
		// through RunAsync; the WebSocket builder is asynchronous and is called directly.
		if ( RalroLin.Connection.Data.SerialClientConnectionData.IsSupported( location ) )
			return this.RunAsync<RalroLin.Connection.Data.SerialClientConnectionData>( Build, new RalroLin.Connection.Data.SerialClientConnectionData( location ) );

		if ( RalroLin.Connection.Data.TcpIpClientConnectionData.IsSupported( location ) )
			return this.RunAsync<RalroLin.Connection.Data.TcpIpClientConnectionData>( Build, new RalroLin.Connection.Data.TcpIpClientConnectionData( location ) );
		
		if ( RalroLin.Connection.Data.UdpIpClientConnectionData.IsSupported( location ) )
			return this.RunAsync<RalroLin.Connection.Data.UdpIpClientConnectionData>( Build, new RalroLin.Connection.Data.UdpIpClientConnectionData( location ) );
		
		if ( RalroLin.Connection.Data.WebSocketClientConnectionData.IsSupported( location ) )
			return BuildAsync( new RalroLin.Connection.Data.WebSocketClientConnectionData( location ) );

		#endregion

		#region UC x40 Dual Billing

		if ( RalroLin.Connection.Data.UCx40ClientConnectionData.IsSupported( location ) )
			return this.RunAsync<RalroLin.Connection.Data.UCx40ClientConnectionData>( Build, new RalroLin.Connection.Data.UCx40ClientConnectionData( location ) );

		#endregion

		throw new NotSupportedException();
	}

	#region Connection Builders

	/// <summary>
	/// Rebuilds the location URI with a scheme chosen by the Secure flag and opens the socket
	/// asynchronously. The socket is wrapped with the same fixed speed and delay values used for
	/// the Safetel and relay connections.
	/// </summary>
	private static async Task<DeviceConnection> BuildAsync( RalroLin.Connection.Data.WebSocketClientConnectionData data )
	{
		var uri = new UriBuilder( ( (RalroLin.Connection.Data.ClientConnectionData) data ).Uri )
		{
			Scheme = data.Secure ? StringLookup.GetString( 282940188 ) : StringLookup.GetString( 282940181 )
		}.Uri;
		var socket = await WebSocketClient.OpenAsync( uri, data.Secure, false );

		var ci = new ChannelDeviceConnection( socket, ( (RalroLin.Connection.Data.ClientConnectionData) data ).TypeDescription, UdConnectionMode.Stream, true, 10000000, 2000 );
		// Registering the wrapper's OnDisconnected lets the wrapper learn when the socket closes.
		socket.AddClosedHandler( new EventHandler( ci.OnDisconnected ) );
		return ci;
	}

	/// <summary>
	/// Opens the serial port first, so a port that can't be opened throws before any connection
	/// object exists.
	/// </summary>
	private static DeviceConnection Build( RalroLin.Connection.Data.SerialClientConnectionData data )
	{
		var cm = new SerialPortChannel();
		cm.Open( data.Port, data.BaudRate, (Parity)data.Parity, data.DataBits, (StopBits)data.StopBits );

		// Channel Speed in Bytes
		var bits = data.DataBits + 1;
		// The frame size starts with the data bits plus one start bit. Parity adds one bit. Stop
		// bits add one for One and two for any other value except None, so OnePointFive counts as
		// two.
		if ( data.Parity != System.IO.Ports.Parity.None ) bits++;
		if ( data.StopBits != System.IO.Ports.StopBits.None )
		{
			if ( data.StopBits == System.IO.Ports.StopBits.One ) bits++;
			else bits += 2;
		}
		// Example: 9600 baud, 8 data bits, no parity and one stop bit give 10 frame bits, and 9600
		// * 8 / 10 = 7680. BigMul keeps the product in a long, so high baud rates can't overflow
		// before the division.
		var speed = (int) ( Math.BigMul( data.BaudRate, data.DataBits ) / bits );

		return new ChannelDeviceConnection( cm, Resources.Serial, UdConnectionMode.Stream, false, speed, 0 );
	}

	/// <summary>
	/// Resolves the address, measures the ping time, then connects a blocking TCP socket; the
	/// measured time becomes the connection delay.
	/// </summary>
	private static DeviceConnection Build( RalroLin.Connection.Data.TcpIpClientConnectionData data )
	{
		// A host name resolves to the first address DNS returns; an IPv4 or IPv6 literal is parsed
		// directly.
		var hostNameType = Uri.CheckHostName( data.Address );
		IPAddress addr = null;
		switch ( hostNameType )
		{
			case UriHostNameType.Dns:
				addr = Dns.GetHostAddresses( data.Address )[ 0 ];
				break;

			case UriHostNameType.IPv4:
			case UriHostNameType.IPv6:
				addr = IPAddress.Parse( data.Address );
				break;
		}

		// Response Time in mS
		var responseTimeValue = MeasureResponseTime( addr );

		// The doubled response time drives the optional socket tuning. A measured 40 ms gives 80,
		// which sets a send timeout of 80 ms and a linger of Math.Max(80 / 1000, 5) = 5 seconds.
		// The linger only exceeds five seconds once the doubled time reaches 6000 ms.
		var speedValue = responseTimeValue * 2;

		var ep = new IPEndPoint( addr, data.Port );
		// The socket is created for the address family of the address resolved or parsed above.
		var s = new System.Net.Sockets.Socket( addr.AddressFamily, SocketType.Stream, ProtocolType.Tcp );
		// Tuning applies only when the selisten setting is exactly true, compared
		// case-sensitively, unlike supporttestport.
		if ( StringComparer.Ordinal.Equals( ConfigurationManager.AppSettings[ "selisten" ], "true" ) )
		{
			s.LingerState = new LingerOption( true, Math.Max( speedValue / 1000, 5 ) );
			s.NoDelay = true;
			s.SendTimeout = speedValue;
			s.ReceiveBufferSize = 8192;
			s.SendBufferSize = 8192;
			s.Ttl = 42;
		}

		// Connect blocks until the TCP handshake finishes or fails; a failure surfaces as the
		// faulted task from RunAsync.
		s.Connect( ep );

		var channel = new SocketChannel( s );
		var ci = new ChannelDeviceConnection( channel, Resources.Tcp, UdConnectionMode.Stream, true, 10000000, responseTimeValue );

		// The closed event of the channel, not of the socket, is tied to the wrapper.
		channel.AddClosed( new EventHandler( ci.OnDisconnected ) );
		return ci;
	}

	/// <summary>
	/// Uses the same address resolution and ping as the TCP builder. UDP has no handshake, so the
	/// channel is opened with separate transmit and listen ports and marked as datagram-based and
	/// unreliable.
	/// </summary>
	private static DeviceConnection Build( RalroLin.Connection.Data.UdpIpClientConnectionData data )
	{
		var hostNameType = Uri.CheckHostName( data.Address );
		IPAddress addr = null;
		switch ( hostNameType )
		{
			case UriHostNameType.Dns:
				addr = Dns.GetHostAddresses( data.Address )[ 0 ];
				break;

			case UriHostNameType.IPv4:
			case UriHostNameType.IPv6:
				addr = IPAddress.Parse( data.Address );
				break;
		}

		// Response Time in mS
		var responseTimeValue = MeasureResponseTime( addr );

		var channel = new UdpChannel();
		channel.Open( addr.ToString(), data.TransmitPort, data.ListenPort );
		var ci = new ChannelDeviceConnection( channel, Resources.Udp, UdConnectionMode.Datagrams, false, 10000000, responseTimeValue );

		channel.AddClosed( new EventHandler( ci.OnDisconnected ) );
		return ci;
	}

	/// <summary>
	/// Modem connections are made by the shared modem control rather than by a channel built here.
	/// </summary>
	private DeviceConnection Build( RalroLin.Connection.Data.ModemClientConnectionData data )
	{
		var deadtime = (byte) data.RingingTime;
		switch ( data.Mode )
		{
			case ModemClientMode.Dial:
				{
					var c = this.modem.CreateConnection( data.NetworkId, data.PhoneNumber, deadtime, data.NumberOfCalls, data.AnswerMachineDefeat );
					// Dial mode copies the created connection's mode, reliability, speed and delay
					// into the wrapper and gives no type description.
					return new ChannelDeviceConnection( (ICommunicationChannel) c.Channel, null, c.Mode, c.IsReliable, c.Speed, c.Delay );
				}

			case ModemClientMode.Callback:
				// Callback mode only opens the connection on the modem control and returns null,
				// so the task from ConnectAsync completes with null instead of a connection.
				this.modem.OpenConnection( data.NetworkId, data.PhoneNumber, deadtime, data.NumberOfCalls, data.AnswerMachineDefeat );
				return null;

			default:
				// Any other mode value throws, which RunAsync reports as a faulted task.
				throw new InvalidOperationException( Resources.BadModemClientMode );
		}
	}

	/// <summary>
	/// FromAsync adapts the dialer's Begin/End pair to a task, passing the phone number and preset
	/// type as its two arguments. The wrapper is built only after the dial completes.
	/// </summary>
	private async Task<DeviceConnection> BuildAsync( RalroLin.Connection.Data.SafetelClientConnectionData data )
	{
		var rc = new SafetelDialer( this.log, this.dallatra );
		await Task.Factory.FromAsync<string, string>( rc.BeginConnect, rc.EndConnect, data.PhoneNumber, data.RemoteEquipmentPresetType, null );

		var ci = new ChannelDeviceConnection( rc, null, UdConnectionMode.Stream, true, 10000000, 2000 );
		rc.AddClosed( new EventHandler( ci.OnDisconnected ) );
		return ci;
	}

	/// <summary>
	/// Tries the primary relay server and, if any step fails, a secondary server. Returns a stream
	/// connection over the relay client that succeeded.
	/// </summary>
	private DeviceConnection Build( RalroLin.Connection.Data.UCClientConnectionData data )
	{
		// isDefault and samePort compare the primary and secondary addresses. A secondary server
		// is prepared only when the URL or the port differs, so identical settings leave
		// defaultData null, and a primary failure is then final.
		var isDefault = StringComparer.Ordinal.Equals( this.uhssettings.GetPrimaryUrl(), this.uhssettings.GetSecondaryUrl() );
		var samePort = this.uhssettings.GetPrimaryPort() == this.uhssettings.GetSecondaryPort();
		var interfaceData = new DallatraServerInfo( this.uhssettings.GetPrimaryUrl(), this.uhssettings.GetPrimaryPort(), this.uhssettings.GetUserName(), this.uhssettings.GetPassword(), this.uhssettings.IsOrdinalEnabled() );
		var defaultData = !isDefault || !samePort
			? new DallatraServerInfo( this.uhssettings.GetSecondaryUrl(), this.uhssettings.GetSecondaryPort(), this.uhssettings.GetUserName(), this.uhssettings.GetPassword(), this.uhssettings.IsOrdinalEnabled() )
			: null;

		DallatraRelayClient cm;
		var relayData = default(Ace.Communication.DallatraCommunicationChannel.RelayData);
		var hasData = false;
		// stage records the last step reached so that the failure message can name it: 0 before
		// resolving, 1 while resolving the relay, 2 while opening it.
		var stage = 0;
		try
		{
			if ( this.uhssettings.IsIgnoreCaseEnabled() ) this.logs.Add( new LogEvent( 983258, this.logs.DefaultComponent, UdLogSeverity.Info, Resources.PreparingForDallatraConnection ) );

			cm = new DallatraRelayClient( this.log, interfaceData, CreateTcpClient() );

			if ( this.uhssettings.IsIgnoreCaseEnabled() ) this.logs.Add( new LogEvent( 983257, this.logs.DefaultComponent, UdLogSeverity.Info, Resources.DallatraSearchingForRelayServer + interfaceData.AuthServer ) );
			stage = 1;
			relayData = cm.ResolveRelay( data.SerialNumber, data.PassCode );
			// hasData marks that the primary server resolved the relay, which lets the fallback
			// reuse relayData.
			hasData = true;
			if ( this.uhssettings.IsIgnoreCaseEnabled() ) this.logs.Add( new LogEvent( 983256, this.logs.DefaultComponent, UdLogSeverity.Info, Resources.DallatraRelayFoundWithProductKey + relayData.Product + "]" ) );

			if ( this.uhssettings.IsIgnoreCaseEnabled() ) this.logs.Add( new LogEvent( 983255, this.logs.DefaultComponent, UdLogSeverity.Info, Resources.DallatraConnectingToRelayServer + relayData.RelayServer ) );
			stage = 2;
			cm.OpenRelay( data.SerialNumber, relayData, data.ResourcePort, true );
			if ( this.uhssettings.IsIgnoreCaseEnabled() ) this.logs.Add( new LogEvent( 983254, this.logs.DefaultComponent, UdLogSeverity.Info, Resources.DallatraConnectedToRelay ) );
			stage = 3;
		}
		catch ( Exception ex )
		{
			var msg = ex.Message;
			// Step-specific messages are used only when verbose logging is on; otherwise msg stays
			// the raw exception message.
			if ( this.uhssettings.IsIgnoreCaseEnabled() )
			{
				switch ( stage )
				{
					case 0:
						msg = String.Format( Resources.UdcInitiateFailed, ex.Message );
						break;
					case 1:
						msg = String.Format( Resources.UdcSearchFailed, ex.Message );
						break;
					case 2:
						msg = String.Format( Resources.UdcOpenFailed, ex.Message );
						break;
				}
			}

			if ( this.log.LogOn ) 
				log.Write( string.Format( Resources.DallatraConnectFailed, ex ) );

			// With no distinct secondary server, the primary failure is rethrown at once, wrapped
			// in the connection-error message.
			if ( defaultData == null )
				throw new Exception( string.Format( Resources.DallatraConnectionError, msg ), ex );

			#region Product Profile Search Failed

			var dstage = 0;
			try
			{
				if ( this.uhssettings.IsIgnoreCaseEnabled() ) this.logs.Add( new LogEvent( 983253, this.logs.DefaultComponent, UdLogSeverity.Info, Resources.TrySemiLanNetwork ) );

				cm = new DallatraRelayClient( this.log, defaultData, CreateTcpClient() );
				// Example: the same URL with a different port, after the primary resolved the
				// relay (isDefault and hasData both true), skips resolving and opens the earlier
				// relay through the secondary client. In every other case the secondary server
				// resolves the relay again.
				if ( !isDefault || !hasData )
				{
					if ( this.uhssettings.IsIgnoreCaseEnabled() ) this.logs.Add( new LogEvent( 983252, this.logs.DefaultComponent, UdLogSeverity.Info, Resources.DallatraSearchingForRelayServer + defaultData.AuthServer ) );
					dstage = 1;
					relayData = cm.ResolveRelay( data.SerialNumber, data.PassCode );
					if ( this.uhssettings.IsIgnoreCaseEnabled() ) this.logs.Add( new LogEvent( 983251, this.logs.DefaultComponent, UdLogSeverity.Info, Resources.DallatraRelayFoundWithProductKey + relayData.Product + "]" ) );
				}

				if ( this.uhssettings.IsIgnoreCaseEnabled() ) this.logs.Add( new LogEvent( 983250, this.logs.DefaultComponent, UdLogSeverity.Info, Resources.DallatraConnectingToRelayServer + relayData.RelayServer ) );
				dstage = 2;
				cm.OpenRelay( data.SerialNumber, relayData, data.ResourcePort, true );

				if ( this.uhssettings.IsIgnoreCaseEnabled() ) this.logs.Add( new LogEvent( 983249, this.logs.DefaultComponent, UdLogSeverity.Info, Resources.DallatraConnectedToRelay ) );
				dstage = 3;
			}
			catch ( Exception ex2 )
			{
				var msg2 = string.Empty;
				// msg2 stays empty unless verbose logging is on; TrimEnd then drops the trailing
				// newline, so only the primary message remains.
				if ( this.uhssettings.IsIgnoreCaseEnabled() )
				{
					switch ( dstage )
					{
						case 0:
							msg2 = String.Format( Resources.DallatraInitiateFailed, ex2.Message );
							break;
						case 1:
							msg2 = String.Format( Resources.DallatraSearchFailed, ex2.Message );
							break;
						case 2:
							msg2 = String.Format( Resources.DallatraOpenFailed, ex2.Message );
							break;

						default:
							msg2 = ex2.Message;
							break;
					}
				}

				if ( this.log.LogOn ) 
					log.Write( string.Format( Resources.DallatraConnectFailed, ex2 ) );

				// The combined message reports both attempts, while the inner exception is the
				// primary failure.
				throw new Exception( string.Format(
					Resources.DallatraConnectionError,
					( msg + Environment.NewLine + msg2 ).TrimEnd() ), ex );
			}

			#endregion
		}

		// Reached only when one attempt opened the relay; cm then holds that attempt's client.
		var ci2 = new ChannelDeviceConnection( cm, Resources.Relay, UdConnectionMode.Stream, true, 10000000, 2000 );
		cm.AddClosed( new EventHandler( ci2.OnDisconnected ) );

		return ci2;
	}

	/// <summary>
	/// Connects a TCP socket, layers a modem-command channel over it, sends the init string and
	/// dials the serial number. Succeeds only if the dial command succeeds and the carrier check
	/// passes.
	/// </summary>
	private DeviceConnection Build( RalroLin.Connection.Data.UCx40ClientConnectionData data )
	{
		IPAddress addr = null;
		var hostNameType = Uri.CheckHostName( data.Address );
		switch ( hostNameType )
		{
			case UriHostNameType.Dns:
				var addresses = Dns.GetHostAddresses( data.Address );
				addr = addresses[ 0 ];
				break;

			case UriHostNameType.IPv4:
			case UriHostNameType.IPv6:
				addr = IPAddress.Parse( data.Address );
				break;
		}
		if ( this.uhssettings.IsIgnoreCaseEnabled() ) this.logs.Add( new LogEvent( 38408448, this.logs.DefaultComponent, UdLogSeverity.Info, Resources.UCSearchingForRelayServer + addr ) );
		var ep = new IPEndPoint( addr, data.Port );

		if ( this.uhssettings.IsIgnoreCaseEnabled() ) this.logs.Add( new LogEvent( 38408449, this.logs.DefaultComponent, UdLogSeverity.Info, Resources.UCConnectingToRelayServer ) );
		// Socket options are fixed here, independent of the selisten setting used by the plain TCP
		// builder.
		var s = new System.Net.Sockets.Socket( addr.AddressFamily, SocketType.Stream, ProtocolType.Tcp )
		{
			LingerState = new LingerOption( true, 5 ),
			NoDelay = true,
			SendTimeout = 2000,
			ReceiveBufferSize = 8192,
			SendBufferSize = 8192,
			Ttl = 42,
		};
		s.Connect( ep );

		if ( this.uhssettings.IsIgnoreCaseEnabled() ) this.logs.Add( new LogEvent( 38408451, this.logs.DefaultComponent, UdLogSeverity.Info, Resources.UCBuildingStack ) );
		var channel = new SocketChannel( s );
		var cm = new ModemChannel2( 1000 );
		cm.AddEchoHandler( new EventHandler<ModemEchoEventArgs>( this.OnModemEvent ) );
		cm.AttachChannel( (ICommunicationChannel) channel );

		if ( this.uhssettings.IsIgnoreCaseEnabled() ) this.logs.Add( new LogEvent( 38408454, this.logs.DefaultComponent, UdLogSeverity.Info, Resources.UCInitialisingRelay ) );
		// Commands end with a carriage return. A failed init leaves connected false and ends in
		// the echo-test exception below.
		bool ok = cm.SendCommand( data.InitString + "\r", 2000 );
		bool connected = false;
		bool carrier = false;
		if ( ok )
		{
			// TrySetResult lets whichever comes first, the line event or the timer below, settle
			// the task; later calls are ignored.
			var tcs = new TaskCompletionSource<bool>( TaskCreationOptions.RunContinuationsAsynchronously );
			EventHandler<ModemLineEventArgs> eh = ( sender, args ) => tcs.TrySetResult( args.DataMode );
			cm.AddEchoHandler( eh );
			if ( this.uhssettings.IsIgnoreCaseEnabled() ) this.logs.Add( new LogEvent( 38408456, this.logs.DefaultComponent, UdLogSeverity.Info, Resources.UCDialingHardwareSecurityModule ) );

			// The ring time is clamped to 1..100 seconds and converted to ms: 30 gives 30000, 0
			// gives 1000 and 250 gives 100000.
			var delay = 1000 * Math.Min( Math.Max( 1, data.RingTime ), 100 );
			// ATDT is the Hayes tone-dial command; the serial number is sent as the number to
			// dial.
			connected = cm.SendCommand( "ATDT" + data.SerialNumber + "\r", delay );

			if ( this.uhssettings.IsIgnoreCaseEnabled() ) this.logs.Add( new LogEvent( 38408458, this.logs.DefaultComponent, UdLogSeverity.Info, Resources.UCAwaitingUserMessage ) );
			if ( connected )
			{
				// If no line event arrives within 150 ms, the timer completes the task with true,
				// so carrier falls back to the dial result.
				var waiter = Task.Delay( 150 );
				waiter.ConfigureAwait( false );
				waiter.ContinueWith( t => tcs.TrySetResult( connected ) ).ConfigureAwait( false );

				// Result blocks this pool thread until the line event or the timer settles the
				// task.
				carrier = tcs.Task.Result;
			}

			// Removing the temporary handler keeps later line events from reaching the finished
			// task.
			cm.RemoveEchoHandler( eh );
		}
		// Both failure paths dispose the modem channel before throwing, so the half-built stack is
		// closed.
		if ( !connected )
		{
			if ( this.uhssettings.IsIgnoreCaseEnabled() ) this.logs.Add( new LogEvent( 38408461, this.logs.DefaultComponent, UdLogSeverity.Info, Resources.UCFailedToConnect ) );
			cm.Dispose();

			throw new Exception( Resources.UCEchoTestFailed );
		}
		if ( !carrier )
		{
			if ( this.uhssettings.IsIgnoreCaseEnabled() ) this.logs.Add( new LogEvent( 38408462, this.logs.DefaultComponent, UdLogSeverity.Info, Resources.UCFailedHWSMCarrierCheck ) );
			cm.Dispose();

			throw new Exception( Resources.UCFailedHWSMCarrierCheckError );
		}

		if ( this.uhssettings.IsIgnoreCaseEnabled() ) this.logs.Add( new LogEvent( 38408463, this.logs.DefaultComponent, UdLogSeverity.Info, Resources.UCConnecting ) );
		var nwc = new ModemConnection( cm );
		IUdConnection connection = nwc;

		if ( this.uhssettings.IsIgnoreCaseEnabled() ) this.logs.Add( new LogEvent( 38408463, this.logs.DefaultComponent, UdLogSeverity.Info, Resources.UCRegisteringSocketHandlers ) );
		// Mode, reliability, speed and delay come from the modem connection through its
		// IUdConnection view.
		var ci = new ChannelDeviceConnection( nwc, Resources.Stack, connection.Mode, connection.IsReliable, connection.Speed, connection.Delay );
		// The closed event of the underlying socket channel, not of the modem layer, is tied to
		// the wrapper.
		channel.AddClosed( new EventHandler( ci.OnDisconnected ) );
		cm.AddEchoHandler( new EventHandler<ModemLineEventArgs>( this.OnModemEvent ) );

		return ci;
	}

	#endregion Connection Builders

	#region Helper Functions

	/// <summary>
	/// Pings up to six times and returns the slowest successful round trip in ms, or 0 if no ping
	/// succeeds.
	/// </summary>
	private static int MeasureResponseTime( IPAddress address )
	{
		long lo = 0;
		
		using ( var ping = new Ping() )
		{
			var options = new PingOptions()
			{
				DontFragment = true
			};

			var data = Encoding.ASCII.GetBytes( "UltimateNetwork" );
			// The timeout starts at 100 ms and doubles only on failures before the first reply,
			// while it is below 1000: 100, 200, 400, 800, then 1600, where it stays.
			var timeout = 100;
			var replies = 0;

			// At most six attempts, stopping after three replies.
			for ( var ping_count = 0; ping_count++ < 6 && replies < 3; )
			{
				var pr = ping.Send( address, timeout, data, options );
				if ( pr.Status == IPStatus.Success )
				{
					replies++;
					// Keeping the largest round trip makes the result the worst case among at most
					// three replies.
					if ( lo < pr.RoundtripTime )
						lo = pr.RoundtripTime;
				}
				else if ( replies == 0 && timeout < 1000 )
				{
					timeout *= 2;
				}
			}
		}

		// RoundtripTime is a long; the cap keeps the int cast from wrapping.
		if ( lo >= int.MaxValue )
			return int.MaxValue;

		return (int) lo;
	}

	/// <summary>
	/// Builds the TCP client handed to each relay client; its options are set only when selisten is
	/// exactly true.
	/// </summary>
	private static TcpClient CreateTcpClient()
	{
		// Create the instance
		var m = new TcpClient();

		var selisten = StringComparer.Ordinal.Equals( ConfigurationManager.AppSettings[ "selisten" ], "true" );

		// Tune for high-speed network
		if ( selisten )
		{
			m.LingerState = new LingerOption( true, 5 );
			m.NoDelay = true;
			m.SendTimeout = 4000;
			m.ReceiveBufferSize = 8192;
			m.SendBufferSize = 8192;
		}

		return m;
	}

	#endregion

	#region Fixed Resolution Implementation

	/// <summary>
	/// Runs the connection construction on the thread pool and completes the returned task with its result.
	/// </summary>
	private Task<DeviceConnection> RunAsync<T>( Func<T, DeviceConnection> construction, T data )
	{
		// RunContinuationsAsynchronously keeps awaiting code from running on the pool thread
		// inside SetResult.
		var completion = new TaskCompletionSource<DeviceConnection>( TaskCreationOptions.RunContinuationsAsynchronously );
		ThreadPool.QueueUserWorkItem( state =>
		{
			try
			{
				var result = construction( data );
				completion.SetResult( result );
			}
			catch ( Exception ex )
			{
				// The exception is logged only when the task could not take it.
				if ( !completion.TrySetException( ex ) && this.log.LogOn )
					this.log.Write( string.Format( StringLookup.GetString( 282940381 ), ex ) );
			}
		} );
		return completion.Task;
	}

	#endregion
}

/// <summary>
/// Passes device import requests to the state store, adding the live device's event sink when the
/// device is registered. Any exception is logged and turned into an Error status.
/// </summary>
internal sealed class ImportDeviceHandler : IImportDeviceHandler
{
	private readonly ActivityLog activity;
	private readonly IUdFailureLog log;
	
	private readonly ILog logs;
	
	private readonly DeviceHandleRegistry service;
	private readonly DeviceStateStore repository;

	internal ImportDeviceHandler( ActivityLog a, IUdFailureLog l, ILog profileLog, DeviceHandleRegistry s, DeviceStateStore r )
	{
		this.activity = a;
		this.log = l;

		this.logs = profileLog;
		
		this.service = s;
		this.repository = r;
	}

	ImportDeviceStatus IImportDeviceHandler.ImportDevice( int identity, ServiceDeviceInfo info, UdAccVerificationAction action )
	{
		try
		{
			this.activity.LogEvent( LogCategory.Request, String.Format( Resources.ImportDeviceRequest, identity, info, action ) );

			IUdDeviceEvents deviceEvents;
			ConnectionHandle device;
			// A device not found in the registry is imported with null events.
			deviceEvents = this.service.TryGetDevice( info.DeviceIdentifier, out device ) ? device.GetDeviceEvents() : null;
			
			return this.repository.ImportDevice( identity, deviceEvents, info.PluginType, info.DeviceSystemIdentifier, info.CustomIdentifier, info.DeviceIdentifier, info.ConnectionString, true, action );
		}
		catch ( Exception ex )
		{
			// Failures reach the failure log only when it is on, but are always recorded in the
			// activity log; the caller sees Error rather than an exception.
			if ( this.log.LogOn )
				this.log.Write( string.Format( Resources.ImportDeviceResponseFailed, identity, info, action, ex ) );
			
			this.activity.LogException( ex, Resources.ImportDeviceFailed );
			return ImportDeviceStatus.Error;
		}
	}
}

#endregion
