/*
 * Manages one panel channel from discovery to logoff. The accept path (AcceptConnectionResult)
 * chains callbacks: probe, status, optional key exchange, keep-alive, and then Finish, which fills
 * in the shared info, timeZone, timeout and validator fields. ConnectAndAuthenticate logs in,
 * checks permissions and reads the user record. EndReceiveMessage checks every response from
 * BeginSendMessage against the validator. The public read, write, sync and upgrade methods each
 * build an operation object and start it; at most one ProtocolOperation is attached at a time
 * through AttachOperation and DetachOperation. Disconnect and AcceptConnectionResult share a
 * ConnectionStateGate, so neither can start while the other holds it; DropConnection and Dispose
 * bypass the gate.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using Ace;
using Ace.Ats;
using ZENBEZA.Config;
using ZENBEZA.Panel.Connection.Probe;
using ZENBEZA.Panel.Connection.Synchronization;
using ZENBEZA.Utilities;
using UdPluginApi.Framework;
using UdPluginApi.Framework.Context;
using UdPluginApi.Utilities;
using ZalvaRel.Configuration;
using ZalvaRel.Extensions;
using ZalvaRel.IoC;

namespace ZENBEZA.Panel.Connection
{
    /// <summary>
    ///     Handles communication with an ATS panel.
    /// </summary>
    public partial class PanelConnection : IDisposable, IConnectionStateListener, IListener, IEventListener, IServiceProvider, IActiveSystemControl
    {
        /// <summary>
        ///     The message factory used to create messages for the communication with the panel.
        /// </summary>
        private readonly IMessageFactory messageFactory;

        /// <summary>
        ///     The communication channel to the panel.
        /// </summary>
        private readonly BraleNixPanel panel = new BraleNixPanel();

        /// <summary>
        ///     Guards the connect and disconnect transitions.
        /// </summary>
        private readonly ConnectionStateGate stateGate = new ConnectionStateGate();

        /// <summary>
        /// Host callbacks used throughout: configuration reads, timeout reports, login credentials,
        /// master encryption keys and configuration verification.
        /// </summary>
        private readonly IPanelConnectionEvents events;

        /// <summary>
        /// Read once in the constructor with a default of 0 and never changed afterwards.
        /// </summary>
        private readonly int configuredAddress;

        /// <summary>
        ///     We need to distinguish between the modem communication and the direct one
        ///     because of the need to call in and call back to the panel.
        /// </summary>
        private readonly bool isModem;

        /// <summary>
        /// True when the configured value is nonzero; the default 0 leaves it false.
        /// </summary>
        private readonly bool diagnosticsEnabled;

        /// <summary>
        /// Send timeout in milliseconds, default 20000. Unlike the command timeouts it has no lower
        /// bound, so a configured 0 is returned as is.
        /// </summary>
        private readonly int sendTimeout;

        /// <summary>
        ///     Holds the minimal timeout when calling up the panel for callback.
        /// </summary>
        private readonly int minCallUpTimeout;

        /// <summary>
        ///     Holds the delay between callback attempts.
        /// </summary>
        private readonly int callupDelay;

        /// <summary>
        ///     Holds the maximum number of retries when sending a message in case of a communication timeout elapsed.
        /// </summary>
        private readonly int maxRetries;

        /// <summary>
        ///     The device context.
        /// </summary>
        private readonly IUdContext context;

        /// <summary>
        ///     Information about device.
        /// </summary>
        private DeviceDiscoveryData info;

        /// <summary>
        ///     Verifies the responses that are received from the panel.
        /// </summary>
        private IProtocolSession validator;

        /// <summary>
        ///     Communication time zone information.
        /// </summary>
        private AtsTimeZoneInfo timeZone;

        /// <summary>
        /// Raw configured value, default 100. GetPollInterval clamps it into 50..130 when it is
        /// read, so out-of-range settings are kept here unchanged.
        /// </summary>
        private int pollInterval;

        /// <summary>
        /// Filled lazily by GetOrCreateStatus and cleared by Disconnect and DropConnection, so the
        /// next request after a reconnect reads fresh values from the panel.
        /// </summary>
        private IPanelSettings panelSettings;

        /// <summary>
        ///     Holds the operation currently running on the connection.
        /// </summary>
        private ProtocolOperation activeOperation;

        /// <summary>
        ///     The number of retries in order to communicate.
        /// </summary>
        private int retries;

        /// <summary>
        ///     The communication timeout in ms.
        /// </summary>
        private int timeout;

        /// <summary>
        ///     Holds the user information of the connected account.
        /// </summary>
        private IMessage connectionIdentifier;

        /// <summary>
        ///     Holds the flags for the current connection.
        /// </summary>
        private ConnectionFlags connectionFlags;

        /// <summary>
        /// Set once by DisposeObject before logoff and disposal. DisablePingWhenDisconnected checks
        /// it so late disconnect notifications do not touch a disposed channel.
        /// </summary>
        private bool isDisposed;

        /// <summary>
        /// Initialised from configuration with default 1, so a session is treated as open unless
        /// the setting is explicitly 0.
        /// </summary>
        private bool sessionOpen;

        /// <summary>
        /// At least 40000 ms: the constructor raises lower configured values, e.g. 30000 becomes
        /// 40000 while 50000 stays 50000.
        /// </summary>
        private readonly int commandTimeout;

        /// <summary>
        /// At least 600000 ms (ten minutes); a lower configured value is raised to that floor.
        /// </summary>
        private readonly int longCommandTimeout;

        /// <summary>
        /// Taken from the context info at construction and only read afterwards.
        /// </summary>
        private readonly int deviceIdentifier;

        /// <summary>
        /// Cleared by BindConnection and set through SetBound. ConnectionState passes the
        /// lost-connection notice to FireAndForget only while this is false.
        /// </summary>
        private bool isBound;

        /// <summary>
        /// Null unless the logging setting read in the constructor is nonzero, so callers of
        /// GetLogCallback must check for null before invoking it.
        /// </summary>
        private readonly LogCallback logCallback;

        /// <summary>
        ///     Streams any log messages here.
        /// </summary>
        private readonly IUdFailureLog log;

        /// <summary>
        ///     Initializes a new instance of the <see cref="PanelConnection" /> class.
        /// </summary>
        /// <param name="context">The device context.</param>
        /// <param name="connectionEvents">The connection events.</param>
        public PanelConnection(IUdContext context, IPanelConnectionEvents connectionEvents)
        {
            // The events reference goes into a ConnectionContext so that the LogCallback delegate,
            // bound to its WriteLog, can reach the host without capturing this connection.
            var connectionContext = new ConnectionContext();
            connectionContext.connectionEvents = connectionEvents;
            this.log = context.Resolve<IUdFailureLog>();
            this.context = context;
            this.deviceIdentifier = context.Resolve<IUdContextInfo>().DeviceIdentifier;
            this.events = connectionEvents;
            // The panel decodes incoming event messages with the same factory used to build
            // requests. Registering this instance as a listener routes connection-state and event
            // messages to the explicit interface methods below.
            this.messageFactory = context.Resolve<IMessageFactoryProvider>().GetMessageFactory();
            this.panel.EventMessageFactory = this.messageFactory;
            this.panel.AddListener(this);
            // Each setting is read by key with a default. The Math.Max calls below set floors that
            // configuration cannot go under.
            this.configuredAddress = connectionEvents.ReadConfigurationSetting(StringResolver.Lookup(1061124394), 0);
            this.isModem = (connectionEvents.ReadConfigurationSetting(StringResolver.Lookup(1061124352), 0)) != 0;
            this.diagnosticsEnabled = (connectionEvents.ReadConfigurationSetting(StringResolver.Lookup(1061124452), 0)) != 0;
            this.sendTimeout = connectionEvents.ReadConfigurationSetting(StringResolver.Lookup(1061124422), 20000);
            this.maxRetries = connectionEvents.ReadConfigurationSetting(StringResolver.Lookup(1061124538), 4);
            this.pollInterval = connectionEvents.ReadConfigurationSetting(StringResolver.Lookup(1061124497), 100);
            this.commandTimeout = Math.Max(40000, connectionEvents.ReadConfigurationSetting(StringResolver.Lookup(1061124599), 40000));
            this.longCommandTimeout = Math.Max(600000, connectionEvents.ReadConfigurationSetting(StringResolver.Lookup(1061124588), 600000));
            // Nonzero, including the default 1, marks the session as open.
            this.SetSessionOpen((connectionEvents.ReadConfigurationSetting(StringResolver.Lookup(1061124557), 1)) != 0);
            // Floor of 1000 ms; GetConnectTimeout adds this to the current timeout.
            this.minCallUpTimeout = Math.Max(1000, connectionEvents.ReadConfigurationSetting(StringResolver.Lookup(1061124650), 1000));
            // Default 25000 ms with a floor of 3000 ms; GetConnectTimeout uses it as the minimum
            // connect timeout.
            this.callupDelay = Math.Max(3000, connectionEvents.ReadConfigurationSetting(StringResolver.Lookup(1061124618), 25000));
            // The log delegate is created only when this setting is nonzero; otherwise logCallback
            // stays null.
            if (connectionEvents.ReadConfigurationSetting(StringResolver.Lookup(1061124695), 0) != 0)
            {
                this.logCallback = new LogCallback(connectionContext.WriteLog);
            }
        }

        /// <summary>
        /// Same shape as string.Format: a format string followed by its arguments.
        /// </summary>
        internal delegate void LogCallback(string format, params object[] args);

        /// <summary>
        ///     Flags that determine the methods used to establish the connection.
        /// </summary>
        [Flags]
        public enum ConnectionFlags
        {
            None = 0,
            /// <summary>
            /// Bit values that can be combined. UsesVirtualModem tests only the VirtualModem bit.
            /// </summary>
            RealModem = 1,
            VirtualModem = 2,
        }

        /// <summary>
        /// Values stored as an int inside ConnectionStateGate. Idle is the initial state and the
        /// only one from which Acquire moves on. None serves as the "not acquired" placeholder that
        /// callers hold until Acquire returns.
        /// </summary>
        private enum GateState
        {
            None = 0,
            Idle = 1,
            Accepting = 2,
            Disconnecting = 3,
        }

        /// <summary>
        /// Picks the larger of callupDelay and timeout + minCallUpTimeout. With the defaults
        /// (callupDelay 25000, minCallUp 1000) and timeout 8000 the result is 25000; with timeout
        /// 30000 it is 31000. Until an accept sets timeout, it is 0 and callupDelay wins.
        /// </summary>
        internal int GetConnectTimeout()
        {
            return Math.Max(this.callupDelay, this.timeout + this.minCallUpTimeout);
        }

        /// <summary>
        ///     Gets the connected device information.
        /// </summary>
        public DeviceDiscoveryData Info => this.info;

        /// <summary>
        /// Null until an accept finishes or ConnectAndAuthenticate reads it, and cleared again by
        /// Disconnect and DropConnection.
        /// </summary>
        internal AtsTimeZoneInfo GetTimeZoneInfo()
        {
            return this.timeZone;
        }

        /// <summary>
        /// Clamps the configured interval into 50..130 ms: 20 returns 50, 200 returns 130 and the
        /// default 100 returns 100.
        /// </summary>
        internal int GetPollInterval()
        {
            if (this.pollInterval < 50)
            {
                return 50;
            }

            if (this.pollInterval > 130)
            {
                return 130;
            }

            return this.pollInterval;
        }

        internal int GetConfiguredAddress()
        {
            return this.configuredAddress;
        }

        /// <summary>
        /// True when the flags given to BeginAcceptConnection include VirtualModem or the modem
        /// setting is nonzero. RealModem alone does not count.
        /// </summary>
        internal bool UsesVirtualModem()
        {
            return (this.connectionFlags & ConnectionFlags.VirtualModem) == ConnectionFlags.VirtualModem || this.isModem;
        }

        internal bool IsDiagnosticsEnabled()
        {
            return this.diagnosticsEnabled;
        }

        internal int GetSendTimeout()
        {
            return this.sendTimeout;
        }

        internal int GetMaxRetries()
        {
            return this.maxRetries;
        }

        internal bool IsSessionOpen()
        {
            return this.sessionOpen;
        }

        private void SetSessionOpen(bool value)
        {
            this.sessionOpen = value;
        }

        internal int GetCommandTimeout()
        {
            return this.commandTimeout;
        }

        internal int GetLongCommandTimeout()
        {
            return this.longCommandTimeout;
        }

        /// <summary>
        /// Builds the subvariant key from the discovered version, intrusion, zone scheme, extended
        /// mode and OSDP support, then asks the model data for the definition. A null definition
        /// means the model/subvariant pair has none, and it surfaces as NotImplementedException.
        /// info must already be set by an accept or login.
        /// </summary>
        internal string ResolveSynchronizationDefinition()
        {
            var model = this.info.Model;
            var subvariant = PanelModelData.MakeSubvariant(this.info.Version, this.info.Intrusion, this.info.ZoneScheme, this.info.ExtendedMode, this.info.OsdpSupport);
            string result = PanelModelData.ValueOf(model).GetSynchronizationDefinition(subvariant);

            if (result == null)
            {
                throw new NotImplementedException();
            }

            return result;
        }

        /// <summary>
        /// Same lookup as ResolveSynchronizationDefinition but for the users definition; the same
        /// null rule and info precondition apply.
        /// </summary>
        internal string ResolveUsersDefinition()
        {
            var model = this.info.Model;
            var subvariant = PanelModelData.MakeSubvariant(this.info.Version, this.info.Intrusion, this.info.ZoneScheme, this.info.ExtendedMode, this.info.OsdpSupport);
            string result = PanelModelData.ValueOf(model).GetUsersDefinition(subvariant);

            if (result == null)
            {
                throw new NotImplementedException();
            }

            return result;
        }

        /// <summary>
        /// Same lookup pattern for the access definition; null leads to NotImplementedException.
        /// </summary>
        internal string ResolveAccessDefinition()
        {
            var model = this.info.Model;
            var subvariant = PanelModelData.MakeSubvariant(this.info.Version, this.info.Intrusion, this.info.ZoneScheme, this.info.ExtendedMode, this.info.OsdpSupport);
            string result = PanelModelData.ValueOf(model).GetAccessDefinition(subvariant);

            if (result == null)
            {
                throw new NotImplementedException();
            }

            return result;
        }

        /// <summary>
        /// Same lookup pattern for the notifications definition; null leads to
        /// NotImplementedException.
        /// </summary>
        internal string ResolveNotificationsDefinition()
        {
            var model = this.info.Model;
            var subvariant = PanelModelData.MakeSubvariant(this.info.Version, this.info.Intrusion, this.info.ZoneScheme, this.info.ExtendedMode, this.info.OsdpSupport);
            string result = PanelModelData.ValueOf(model).GetNotificationsDefinition(subvariant);

            if (result == null)
            {
                throw new NotImplementedException();
            }

            return result;
        }

        /// <summary>
        /// Plain read of a field that other threads swap with Interlocked, so the result can be
        /// stale by the time it is used.
        /// </summary>
        internal ProtocolOperation GetActiveOperation()
        {
            return this.activeOperation;
        }

        internal int GetDeviceIdentifier()
        {
            return this.deviceIdentifier;
        }

        /// <summary>
        /// Reads the index from the user record stored by ConnectAndAuthenticate. It is null when
        /// no user record is held, e.g. before login, after ResetConnection or DropConnection, or
        /// when the panel refused the user-info request.
        /// </summary>
        internal int? GetUserInfoIndex()
        {
            IMessage userInfo = this.connectionIdentifier;
            if (userInfo != null)
            {
                return (int?)userInfo.GetProperty(StringResolver.Lookup(1061059834), 0, typeof(int));
            }

            return null;
        }

        /// <summary>
        ///     Gets the user information name.
        /// </summary>
        /// <value>The user information name.</value>
        public string UserInfoName
        {
            // Reads the name from the same user record; null when no record is held.
            get
            {
                IMessage userInfo = this.connectionIdentifier;
                if (userInfo != null)
                {
                    return (string)userInfo.GetProperty(StringResolver.Lookup(1061124686), 0, typeof(string));
                }

                return null;
            }
        }

        /// <summary>
        /// Reads the limit from the stored user record, or null when there is none.
        /// </summary>
        internal int? GetUserInfoLimit()
        {
            IMessage userInfo = this.connectionIdentifier;
            if (userInfo != null)
            {
                return (int?)userInfo.GetProperty(StringResolver.Lookup(1061124799), 0, typeof(int));
            }

            return null;
        }

        /// <summary>
        /// Set in AcceptConnectionResult.Finish, cleared by Disconnect, DropConnection and a failed
        /// accept. EndReceiveMessage skips response comparison while it is null.
        /// </summary>
        internal IProtocolSession GetValidator()
        {
            return this.validator;
        }

        internal bool IsBound()
        {
            return this.isBound;
        }

        /// <summary>
        /// Only changes the flag; BindConnection clears it and ConnectionState reads it.
        /// </summary>
        internal void SetBound(bool value)
        {
            this.isBound = value;
        }

        /// <summary>
        /// May return null, because the delegate exists only when the logging setting is enabled.
        /// </summary>
        internal LogCallback GetLogCallback()
        {
            return this.logCallback;
        }

        internal IUdFailureLog GetFailureLog()
        {
            return this.log;
        }

        /// <summary>
        ///     Determines whether the specified version is the supported 125x.
        /// </summary>
        /// <param name="version">The version.</param>
        /// <returns><c>true</c> if the specified version is supported; otherwise, <c>false</c>.</returns>
        public static bool IsSupported125x(string version)
        {
            // Exact, case-sensitive match against the catalog's supported values.
            return PanelVersionCatalog.GetSupportedValues().Any(val => string.Equals(val, version));
        }

        /// <summary>
        ///     Determines whether the specified version is a supported SYTELOR.
        /// </summary>
        /// <param name="version">The version.</param>
        /// <returns><c>true</c> if the specified version is supported; otherwise, <c>false</c>.</returns>
        public static bool IsSupportedSYTELOR(string version)
        {
            // Exact, case-sensitive match against the names returned by
            // PanelPollingSession.AllModelNames.
            return PanelPollingSession.AllModelNames().Any(val => string.Equals(val, version));
        }

        /// <summary>
        ///     Disposes this instance.
        /// </summary>
        public void Dispose()
        {
            // DisposeObject ignores repeated calls through isDisposed, so calling Dispose twice
            // logs off and disposes the panel only once.
            this.DisposeObject(true);
            GC.SuppressFinalize(this);
        }

        #region Message interfaces implementation

        /// <summary>
        ///     Called when connection state is changed.
        /// </summary>
        /// <param name="sender">The message sender.</param>
        /// <param name="connected">The state of the connection.</param>
        void IConnectionStateListener.ConnectionState(ISender sender, bool connected)
        {
            // Only an unbound connection reports the loss to the host. The notice goes through
            // FireAndForget instead of being raised on the listener's thread.
            if (!connected && !this.IsBound())
            {
                ZalvaRel.Utilities.FireAndForget(this.log, StringResolver.Lookup(1061124768), this.NotifyConnectionLost, null);
            }

            // Runs for both connect and disconnect notifications. Interlocked.Exchange detaches
            // the operation atomically, so only one thread gets it to cancel; operations that are
            // not CancelableOperation are dropped without being cancelled.
            try
            {
                (Interlocked.Exchange(ref this.activeOperation, null) as CancelableOperation)?.Cancel();
                // Ping is turned off only when the notification reports a disconnect.
                this.DisablePingWhenDisconnected(connected);
            }
            catch (ObjectDisposedException ex)
            {
                // The channel may already be disposed when a late notification arrives; such a
                // failure is only logged.
                if (this.log.LogOn)
                {
                    this.log.Write(string.Format(StringResolver.Lookup(1061124752), sender, connected, ex));
                }
            }
        }

        /// <summary>
        ///     Called when an event message with a subscribed message type and message ID has been received.
        /// </summary>
        /// <param name="sender">The message sender.</param>
        /// <param name="message">The received message.</param>
        /// <returns><c>true</c> if the message was accepted and processed; otherwise, <c>false</c>.</returns>
        bool IEventListener.Received(ISender sender, IMessage message)
        {
            // Works on a local copy, so a concurrent detach cannot null the field between the
            // check and the call. With no attached operation the message is reported as not
            // handled.
            ProtocolOperation currentOperation = this.activeOperation;
            if (currentOperation == null)
            {
                return false;
            }

            return currentOperation.ProcessMessage(message);
        }

        /// <summary>
        ///     Gets the service object of a specified type.
        /// </summary>
        /// <param name="serviceType">The type of service to return.</param>
        /// <returns>A service object of type <paramref name="serviceType" />.</returns>
        object IServiceProvider.GetService(Type serviceType)
        {
            // Every Resolve call made on this connection in this file goes through here to the
            // device context.
            return this.context.GetService(serviceType);
        }

        /// <summary>
        ///     Adds event listeners. Is used to handle events from the panel.
        /// </summary>
        /// <param name="listener">Any object implementing <see cref="IEventListener" /> or <see cref="IConnectionStateListener" />.</param>
        /// <seealso cref="Ace.IEventListener" />
        public void AddListener(IListener listener)
        {
            // Listeners are attached to the panel channel itself, not to this connection.
            this.panel.AddListener(listener);
        }

        /// <summary>
        ///     Removes a previously added event listener.
        /// </summary>
        /// <param name="listener">The listener.</param>
        /// <seealso cref="Ace.IEventListener" />
        public void RemoveListener(IListener listener)
        {
            this.panel.RemoveListener(listener);
        }

        #endregion

        #region Connectivity

        /// <summary>
        ///     Binds the connection.
        /// </summary>
        /// <param name="connection">
        ///     The connection object over which the communication is handled. Depends on the concrete
        ///     connector.
        /// </param>
        public void BindConnection(ICommunicationChannel connection)
        {
            // The bound flag is cleared before the channel opens, so disconnects seen during this
            // connection's lifetime reach the host unless SetBound(true) is called later.
            this.SetBound(false);
            this.panel.Open(connection, false);
        }

        /// <summary>
        ///     Initiates the search for a message handling device on the local network.
        /// </summary>
        /// <param name="timeout">The initial timeout.</param>
        /// <param name="retries">The number of communication retries.</param>
        /// <param name="connectionFlags">
        ///     Flags that determine the methods used to read information from device and establish call
        ///     back.
        /// </param>
        /// <param name="accept">A callback that was invoked when a device was accepted.</param>
        /// <param name="completed">A callback that was called when the asynchronous operation completes.</param>
        /// <param name="state">A state information that was assigned to the operation.</param>
        /// <returns>An <see cref="System.IAsyncResult" /> object that was used to track the operation.</returns>
        public IAsyncResult BeginAcceptConnection(int timeout, int retries, ConnectionFlags connectionFlags, Action<DeviceDiscoveryData> accept, AsyncCallback completed, object state)
        {
            // Stored before the background work starts, so UsesVirtualModem already reflects these
            // flags during the accept.
            this.connectionFlags = connectionFlags;
            // Start queues the accept on the thread pool and returns at once. The result reports
            // completion through its callback, its wait handle or EndAcceptConnection.
            var result = new AcceptConnectionResult(this, timeout, retries, accept, completed, state);
            result.Start();
            return result;
        }

        /// <summary>
        ///     Waits for the pending asynchronous <see cref="BeginAcceptConnection" /> operation to complete.
        /// </summary>
        public void EndAcceptConnection(IAsyncResult asyncResult)
        {
            // Only results created by BeginAcceptConnection are accepted. The call blocks until
            // the accept chain completes and rethrows any error it stored.
            if (asyncResult == null)
            {
                throw new NullReferenceException();
            }

            var pn = asyncResult as AcceptConnectionResult;
            if (!(asyncResult is AcceptConnectionResult))
            {
                throw new ArgumentException();
            }

            pn.WaitForResult();
        }

        /// <summary>
        ///     Disconnects from the current connection communication.
        /// </summary>
        public void Disconnect()
        {
            // Refused while an operation is attached; the operation must detach first.
            if (this.activeOperation != null)
            {
                throw new InvalidOperationException(StringResolver.Lookup(1061124891));
            }

            // Without an open channel there is nothing to log off from, so the call does nothing.
            if (this.panel.Channel != null)
            {
                // Starts as None so that, if Acquire throws, the finally block sees a non-Idle
                // state and neither closes the channel nor releases the gate.
                GateState compare = GateState.None;

                try
                {
                    // Moves the gate from Idle to Disconnecting. If an accept currently holds it,
                    // the previous state is Accepting, ValidateTransition throws, and the finally
                    // block leaves the accept's hold untouched.
                    compare = this.stateGate.Acquire(GateState.Disconnecting);
                    this.ValidateTransition(compare);
                    // Ping is stopped before the logoff goes out, and cached discovery data, time
                    // zone, settings and validator are cleared. connectionIdentifier is not
                    // cleared here, unlike in DropConnection.
                    this.panel.PingSettings = PingSettings.Disabled;
                    this.info = null;
                    this.timeZone = null;
                    this.panelSettings = null;
                    this.validator = null;
                    // Logoff with zero retries at the current timeout. ResetConnection and
                    // SendVerifyPanel send the same message.
                    IAsyncResult result = this.panel.BeginSend(this.CreateMessage(StringResolver.Lookup(1061124969)), this.timeout, 0, null, null);

                    try
                    {
                        // The return inside try still runs the finally block, which closes the
                        // channel and releases the gate.
                        this.panel.EndSend(result);
                        return;
                    }
                    catch (TimeoutException ex)
                    {
                        // We ignore the exception. The panel may close the communication.
                        if (this.log.LogOn)
                        {
                            this.log.Write(string.Format(StringResolver.Lookup(1061124929), ex));
                        }

                        // A timed-out logoff is reported to the host with a null text, like other
                        // timeouts, but it does not abort the disconnect.
                        this.events.CommunicationTimeout(null);
                        return;
                    }
                    catch (Exception ex)
                    {
                        // We ignore the exception. The panel may close the communication.
                        if (this.log.LogOn)
                        {
                            this.log.Write(string.Format(StringResolver.Lookup(1061125115), ex));
                        }

                        return;
                    }
                }
                finally
                {
                    // Only the call that actually moved the gate from Idle closes the channel and
                    // puts the gate back to Idle.
                    if (this.stateGate.WasIdle(GateState.Disconnecting, compare))
                    {
                        this.panel.Close();
                        this.stateGate.Release(GateState.Disconnecting);
                    }
                }
            }
        }

        /// <summary>
        ///     Closes the connection forcibly.
        /// </summary>
        public void DropConnection()
        {
            // Forced close: it bypasses the gate, sends no logoff, and works even while an
            // operation is attached.
            try
            {
                if (this.panel.Channel != null)
                {
                    // The attached operation is only detached here, not cancelled as in
                    // ConnectionState.
                    Interlocked.Exchange(ref this.activeOperation, null);

                    // The channel is closed first, then ping, cached state, the user record, the
                    // validator and the session key are reset, so a new accept starts from
                    // scratch.
                    this.panel.Close();
                    this.panel.PingSettings = PingSettings.Disabled;
                    this.info = null;
                    this.timeZone = null;
                    this.panelSettings = null;
                    this.connectionIdentifier = null;
                    this.validator = null;
                    this.panel.SetEncryptionKey(null);
                }
            }
            catch (ObjectDisposedException ex)
            {
                // A channel already disposed is tolerated and only logged.
                if (this.log.LogOn)
                {
                    this.log.Write(string.Format(StringResolver.Lookup(1061125164), ex));
                }
            }
        }

        #endregion

        #region Session handling

        /// <summary>
        ///     Reads a configuration setting stored for the custom identifier of the connected device.
        /// </summary>
        /// <param name="key">The session key to read the value from.</param>
        /// <returns>A string with the value or null if the value was not found.</returns>
        internal string ReadCustomSetting(string key)
        {
            // Requires discovery data with a custom identifier. A missing identifier, a blank key
            // or a blank stored value all give null.
            string customIdentifier = this.info?.CustomIdentifier;
            if (string.IsNullOrWhiteSpace(key) || string.IsNullOrWhiteSpace(customIdentifier))
            {
                return null;
            }

            // The session key is a fixed prefix, the custom identifier, a slash and the key; for
            // identifier "A1" and key "x" it ends in "A1/x".
            string sessionKey = new StringBuilder(StringResolver.Lookup(1061125195)).Append(customIdentifier).Append('/').Append(key).ToString();
            string result = this.events.ReadConfigurationSetting(sessionKey);

            if (string.IsNullOrWhiteSpace(result))
            {
                return null;
            }

            return result;
        }

        /// <summary>
        ///     Clears the communication timeout indication.
        /// </summary>
        internal void ClearTimeoutMessage()
        {
            // Timeouts are reported with null; an empty string is what this method passes to clear
            // the indication.
            this.events.CommunicationTimeout(string.Empty);
        }

        /// <summary>
        /// Returns the settings that were in force so the caller can restore them later with a
        /// second call.
        /// </summary>
        internal PingSettings SwapPingSettings(PingSettings settings)
        {
            PingSettings previous = this.panel.PingSettings;
            this.panel.PingSettings = settings;
            return previous;
        }

        /// <summary>
        /// Builders share the connection's message factory and therefore its encoding and probe
        /// properties.
        /// </summary>
        internal IMessageBuilder CreateMessageBuilderFor(string name)
        {
            return AdvancedControlPanel.CreateMessageBuilder(this.messageFactory, name);
        }

        /// <summary>
        /// A non-null value from the attached operation wins. Otherwise the message factory's value
        /// at index 0 is returned, or defaultValue.
        /// </summary>
        internal object GetPropertyOrDefault(string name, object defaultValue)
        {
            ProtocolOperation operation = this.activeOperation;
            if (operation != null)
            {
                object value = operation.GetProperty(name, defaultValue);
                if (value != null)
                {
                    return value;
                }
            }

            return this.messageFactory.GetProperty(name, 0, defaultValue);
        }

        /// <summary>
        /// Needs an attached operation, whose ReportError is handed to the host as the error sink;
        /// discovery data is passed as is.
        /// </summary>
        internal void VerifyPanelConfiguration(bool first, bool second)
        {
            this.events.VerifyConfiguration(this.info, this.activeOperation.ReportError, first, second);
        }

        /// <summary>
        /// Packs this connection and the flag into a ReconnectContext and runs its Run method
        /// through FireAndForget, so the caller does not wait for it.
        /// </summary>
        internal void QueueDelayedOperation(bool reconnect)
        {
            var reconnectContext = new ReconnectContext();
            reconnectContext.target = this;
            reconnectContext.reconnect = reconnect;
            ZalvaRel.Utilities.FireAndForget(this.log, StringResolver.Lookup(1061125308), reconnectContext.Run, null);
        }

        /// <summary>
        /// CompareExchange installs the operation only when none is attached. Of two racing
        /// operations exactly one succeeds and the other gets InvalidOperationException.
        /// </summary>
        internal void AttachOperation(ProtocolOperation operation)
        {
            if (Interlocked.CompareExchange(ref this.activeOperation, operation, null) != null)
            {
                throw new InvalidOperationException(StringResolver.Lookup(1061125292));
            }
        }

        /// <summary>
        /// Clears the slot only if it still holds this operation. An already empty slot, e.g. after
        /// ConnectionState or DropConnection detached it, is accepted. A different operation in the
        /// slot causes an exception and is left in place.
        /// </summary>
        internal void DetachOperation(ProtocolOperation operation)
        {
            ProtocolOperation previous = Interlocked.CompareExchange(ref this.activeOperation, null, operation);
            if (previous != operation && previous != null)
            {
                throw new InvalidOperationException(StringResolver.Lookup(1061125368));
            }
        }

        /// <summary>
        /// The PanelStatusCache constructor itself queries the panel. On first use, two racing
        /// callers may each build one; CompareExchange stores the first, but each caller returns
        /// the instance it built. refresh replaces the stored instance unconditionally.
        /// </summary>
        internal IPanelSettings GetOrCreateStatus(bool refresh)
        {
            IPanelSettings settings = this.panelSettings;
            if (settings == null)
            {
                settings = new PanelStatusCache(this);
                Interlocked.CompareExchange(ref this.panelSettings, settings, null);
            }
            else if (refresh)
            {
                settings = new PanelStatusCache(this);
                this.panelSettings = settings;
            }

            return settings;
        }

        /// <summary>
        /// Device wrappers share this connection's channel rather than opening their own.
        /// </summary>
        internal AtsRasDevice CreateRasDevice(int address)
        {
            return new AtsRasDevice(this.panel, address);
        }

        internal AtsDgpDevice CreateDgpDeviceInternal(int address)
        {
            return new AtsDgpDevice(this.panel, address);
        }

        /// <summary>
        /// Gives at most one attempt: retries 0 gives 0 and retries 4 gives 1. The connect timeout
        /// (see GetConnectTimeout) is used in place of the plain timeout.
        /// </summary>
        internal IAsyncResult BeginSendDgp(ISender sender, IMessage message, AsyncCallback callback, object state)
        {
            int attempts = Math.Min(this.retries, 1);
            var send = new DeferredSend(this.log, sender, message, this.messageFactory, this.GetConnectTimeout(), attempts, callback, state);
            send.Start();
            return send;
        }

        /// <summary>
        /// Only results from BeginSendDgp are accepted; other IAsyncResult types throw
        /// InvalidOperationException.
        /// </summary>
        internal IMessage EndSendDgp(ISender sender, IAsyncResult asyncResult)
        {
            var send = asyncResult as DeferredSend;
            if (!(asyncResult is DeferredSend))
            {
                throw new InvalidOperationException();
            }

            return send.WaitForResponse();
        }

        /// <summary>
        ///     Logs in to the panel, reads the device information and checks the granted permissions.
        /// </summary>
        /// <param name="required">The permissions that must be granted.</param>
        /// <param name="optional">The permissions that are requested if available.</param>
        /// <param name="resourceKey">The resource key of the message reported when access is denied.</param>
        internal void ConnectAndAuthenticate(PanelPermissions required, PanelPermissions optional, string resourceKey)
        {
            // Credentials come from the attached operation's header when it supplies one;
            // otherwise the host is asked. Errors the host raises while supplying them are
            // collected here and reported only if the panel later rejects the login with fault
            // code 2.
            var exceptions = new List<Exception>();
            KeyValuePair<string, string> credentials = this.activeOperation?.GetHeader() ?? this.events.GetLoginCredentials(ex => exceptions.Add(ex));
            IMessage login = this.CreateMessage(StringResolver.Lookup(1061125428));
            // A failure while setting credentials is logged, reported to the operation and turned
            // into a NoAccessOnConnectException with the caller's localized text.
            try
            {
                login.SetProperty(StringResolver.Lookup(1061125397), 0, credentials.Key);
                login.SetProperty(StringResolver.Lookup(1061125381), 0, credentials.Value);
            }
            catch (Exception ex)
            {
                if (this.log.LogOn)
                {
                    this.log.Write(string.Format(StringResolver.Lookup(1061125502), required, optional, resourceKey, ex));
                }

                this.activeOperation?.ReportError(ex);
                throw new NoAccessOnConnectException(CultureResources.GetString(resourceKey), ex);
            }

            // The six lowest bits of required|optional become six boolean login properties. For a
            // combined value of 11 (binary 1011), the first, second and fourth are true and the
            // rest false.
            var permissions = (int)(required | optional);
            login.SetProperty(StringResolver.Lookup(1061125525), 0, (permissions & 1) != 0);
            login.SetProperty(StringResolver.Lookup(1061125517), 0, (permissions & 2) != 0);
            login.SetProperty(StringResolver.Lookup(1061125603), 0, (permissions & 4) != 0);
            login.SetProperty(StringResolver.Lookup(1061125594), 0, (permissions & 8) != 0);
            login.SetProperty(StringResolver.Lookup(1061125684), 0, (permissions & 16) != 0);
            login.SetProperty(StringResolver.Lookup(1061125678), 0, (permissions & 32) != 0);
            // A required firmware upgrade forces this property to true. Otherwise it is set to
            // false unless the new message already shows it as Modified.
            if ((required & PanelPermissions.FirmwareUpgrade) != 0)
            {
                login.SetProperty(StringResolver.Lookup(1061125637), 0, true);
            }
            else if (login.GetPropertyStatus(StringResolver.Lookup(1061125637), 0) != PropertyStatus.Modified)
            {
                login.SetProperty(StringResolver.Lookup(1061125637), 0, false);
            }

            // Both properties are filled with these values only when the first is not already
            // Modified on the message.
            if (login.GetPropertyStatus(StringResolver.Lookup(1061125744), 0) != PropertyStatus.Modified)
            {
                login.SetProperty(StringResolver.Lookup(1061125744), 0, 1);
                login.SetProperty(StringResolver.Lookup(1061125743), 0, 133);
            }

            // Unless SkipChangeEncryption is required and if the host has a key for the discovered
            // mode, a key exchange runs before login with keepKey true, so the channel key is
            // never cleared on failure. info must already be set.
            if ((required & PanelPermissions.SkipChangeEncryption) != PanelPermissions.SkipChangeEncryption)
            {
                byte[] encryptionKey = this.events.GetMasterEncryptionKey(this.info.EncryptionMode);
                if (encryptionKey != null)
                {
                    // Blocks this thread until the exchange's callback fires. WaitForKey then
                    // rethrows any error the exchange stored.
                    var completionEvent = new ManualResetEvent(false);
                    var exchange = new KeyExchangeResult(this, true, encryptionKey.Length, ar => completionEvent.Set(), null);
                    exchange.StartAsync();
                    completionEvent.WaitOne();
                    exchange.WaitForKey();
                }
            }

            IAsyncResult loginResult = null;
            try
            {
                // A failure to even queue the login is treated like a credential failure: logged,
                // reported and wrapped as no access.
                loginResult = this.panel.BeginSend(login, this.timeout, this.retries, null, null);
            }
            catch (Exception ex)
            {
                if (this.log.LogOn)
                {
                    this.log.Write(string.Format(StringResolver.Lookup(1061125723), required, optional, resourceKey, ex));
                }

                this.activeOperation?.ReportError(ex);
                throw new NoAccessOnConnectException(CultureResources.GetString(resourceKey), ex);
            }

            try
            {
                // A timeout is reported to the host and rethrown unchanged. Fault 2 first reports
                // the collected host errors, then becomes no access with the caller's text. Fault
                // 65 becomes no access with that fault's own text. Other faults are rethrown.
                this.panel.EndSend(loginResult);
            }
            catch (TimeoutException ex)
            {
                if (this.log.LogOn)
                {
                    this.log.Write(string.Format(StringResolver.Lookup(1061125875), required, optional, resourceKey, ex));
                }

                this.events.CommunicationTimeout(null);
                throw;
            }
            catch (AtsFaultException ex)
            {
                if (this.log.LogOn)
                {
                    this.log.Write(string.Format(StringResolver.Lookup(1061125907), required, optional, resourceKey, ex));
                }

                switch (ex.Code)
                {
                    case 2:
                        foreach (Exception pending in exceptions)
                        {
                            this.activeOperation?.ReportError(pending);
                        }

                        throw new NoAccessOnConnectException(CultureResources.GetString(resourceKey), ex);
                    case 65:
                        throw new NoAccessOnConnectException(CultureResources.GetString(PanelFaults.GetResourceName(65)), ex);
                    default:
                        throw;
                }
            }

            // After login the probe is sent again to refresh discovery data. Status and
            // acknowledge requests then supply the custom identifier and barcode, and the time
            // zone comes from the probe response. Each response passes through EndReceiveMessage
            // validation.
            IMessageFactoryProvider provider = ((IServiceProvider)this).Resolve<IMessageFactoryProvider>();
            IMessage probe = ProbePanel.CreateProbeMessage(provider);
            IMessage probeResponse = this.EndReceiveMessage(this.BeginSendMessage(probe, null));
            this.info = ProbePanel.ReadDiscoveryData(probeResponse);
            this.info.SetCustomIdentifier(ProbePanel.ReadOptionalText(this.EndReceiveMessage(this.BeginSendMessage(ProbePanel.CreateStatusMessage(provider), null))));
            this.info.SetBarcode(ProbePanel.ReadRequiredText(this.EndReceiveMessage(this.BeginSendMessage(ProbePanel.CreateAckMessage(provider), null))));
            this.timeZone = ProbePanel.ReadTimeZoneInfo(probeResponse);
            // The panel may refuse the user-info request. The user record is then cleared and
            // login ends quietly, unless Diagnostics is required, in which case the fault
            // propagates.
            IAsyncResult userInfoResult = this.BeginSendMessage(this.CreateMessage(StringResolver.Lookup(1061126066)), null);
            try
            {
                this.connectionIdentifier = this.EndReceiveMessage(userInfoResult);
            }
            catch (AtsFaultException)
            {
                this.connectionIdentifier = null;
                if ((required & PanelPermissions.Diagnostics) != PanelPermissions.Diagnostics)
                {
                    return;
                }

                throw;
            }

            // Reads one boolean right from the user record, which is non-null at this point.
            bool Granted(string key) => (bool)this.connectionIdentifier.GetProperty(key, 0, typeof(bool));

            // Each required permission must be granted by its matching property. Evaluation stops
            // at the first missing one.
            bool denied =
                ((required & PanelPermissions.Upload) != 0 && !Granted(StringResolver.Lookup(1061126063))) ||
                ((required & PanelPermissions.Download) != 0 && !Granted(StringResolver.Lookup(1061126044))) ||
                ((required & PanelPermissions.LogRead) != 0 && !Granted(StringResolver.Lookup(1061126135))) ||
                ((required & PanelPermissions.Control) != 0 && !Granted(StringResolver.Lookup(1061126115))) ||
                ((required & PanelPermissions.Diagnostics) != 0 && !Granted(StringResolver.Lookup(1061126098))) ||
                ((required & PanelPermissions.Monitor) != 0 && !Granted(StringResolver.Lookup(1061126081)));

            // Denied access first logs off and renegotiates encryption through ResetConnection,
            // then reports and throws an UnauthorizedAccessException wrapped as no access.
            if (denied)
            {
                this.ResetConnection();
                var denial = new UnauthorizedAccessException();
                this.activeOperation?.ReportError(denial);
                throw new NoAccessOnConnectException(CultureResources.GetString(resourceKey), denial);
            }
        }

        /// <summary>
        ///     Logs off from the panel and renegotiates the encryption.
        /// </summary>
        internal void ResetConnection()
        {
            // Logoff with zero retries. The user record is dropped as soon as the send is queued.
            // A timeout is reported and rethrown, while a fault answer is ignored and the reset
            // continues.
            IAsyncResult result = this.panel.BeginSend(this.CreateMessage(StringResolver.Lookup(1061124969)), this.timeout, 0, null, null);
            this.connectionIdentifier = null;
            try
            {
                this.panel.EndSend(result);
            }
            catch (TimeoutException ex)
            {
                if (this.log.LogOn)
                {
                    this.log.Write(string.Format(StringResolver.Lookup(1061093437), ex));
                }

                this.events.CommunicationTimeout(null);
                throw;
            }
            catch (AtsFaultException)
            {
            }

            // The session key is removed, and a new exchange with the master key for the
            // discovered mode runs when there is one. With mode None or no host key, the channel
            // stays unencrypted. info must be non-null.
            this.panel.SetEncryptionKey(null);
            result = this.PrepareSendingWithEncryptionCheck(this.info.EncryptionMode, null, null);
            if (result != null)
            {
                this.EndSendingWithEncryptionCheck(result);
            }
        }

        internal IAsyncResult BeginSendMessage(IMessage message, AsyncCallback callback)
        {
            // The request is stored as the exchange's AsyncState. EndReceiveMessage reads it back
            // from there to compare request and response.
            var exchange = new MessageExchange(this.log, this.panel, message, this.timeout, this.retries, 0, callback, message);
            exchange.Start();
            return exchange;
        }

        #endregion Session handling

        #region IActiveSystemControl Members

        /// <summary>
        /// Active only while the attached operation is a PanelDeviceCache.
        /// </summary>
        bool IActiveSystemControl.IsActive => this.ControlModeCheck(false) != null;

        /// <summary>
        /// Throws through ControlModeCheck when no command-and-control session is running.
        /// </summary>
        T IActiveSystemControl.BeginControl<T>(string[] bits)
        {
            return this.ControlModeCheck(true).CreateControlByName<T>(bits);
        }

        /// <summary>
        /// Same as the name-based overload, but the bits are given as indices.
        /// </summary>
        T IActiveSystemControl.BeginControl<T>(int[] bits)
        {
            return this.ControlModeCheck(true).CreateControl<T>(bits);
        }

        /// <summary>
        /// Updates the subscriptions of the running command-and-control session.
        /// </summary>
        void IActiveSystemControl.RequestStatus(int statusType, int[] nextRequestedIndices)
        {
            this.ControlModeCheck(true).SetSubscriptions(statusType, nextRequestedIndices);
        }

        /// <summary>
        /// With an observer a new PanelDeviceCache is built and started; without one, the
        /// PanelDeviceCache already attached is started again.
        /// </summary>
        void IActiveSystemControl.StartCommandAndControl(IPanelStatusObserver observer)
        {
            (observer != null ? new PanelDeviceCache(this, observer, null) : this.GetActiveOperation() as PanelDeviceCache).Start();
        }

        void IActiveSystemControl.StopCommandAndControl()
        {
            // Does nothing when no command-and-control session is attached.
            PanelDeviceCache commandAndControl = this.ControlModeCheck(false);
            commandAndControl?.Cancel();
        }

        IDictionary<string, bool> IActiveSystemControl.UpdateDeviceStatus(int statusType, int index)
        {
            // Wraps the single request in a one-element array and returns the first entry of the
            // result.
            return this.ControlModeCheck(true).ReadValues(new[] { new KeyValuePair<int, int>(statusType, index) })[0];
        }

        IList<IDictionary<string, bool>> IActiveSystemControl.UpdateDeviceStatuses(KeyValuePair<int, int>[] requests)
        {
            return this.ControlModeCheck(true).ReadValues(requests);
        }

        DateTime IActiveSystemControl.GetPanelDateTime()
        {
            return this.ControlModeCheck(true).GetServerTime();
        }

        /// <summary>
        /// With throwException false, callers get null when the attached operation is missing or of
        /// another type. With true, that case raises ArgumentNullException carrying a localized
        /// message.
        /// </summary>
        private PanelDeviceCache ControlModeCheck(bool throwException)
        {
            PanelDeviceCache result = this.GetActiveOperation() as PanelDeviceCache;
            if (result == null && throwException)
            {
                throw new ArgumentNullException(StringResolver.Lookup(1061094671), CultureResources.GetString(StringResolver.Lookup(1061094769)));
            }

            return result;
        }

        #endregion IActiveSystemControl Members

        #region Readins and Writings

        /// <summary>
        ///     Reads the selected tables.
        /// </summary>
        /// <param name="databaseConnection">The open connection to the FlexST database.</param>
        /// <param name="progressIndicator">The progress indicator that was created from the client.</param>
        /// <param name="config">if set to <c>true</c> the panel configuration will be included.</param>
        /// <param name="users">if set to <c>true</c> the users and their access will be included.</param>
        /// <param name="cdc4all">if set to <c>true</c> the additional SYTELOR data will be included.</param>
        /// <param name="cdc4comm">if set to <c>true</c> the additional SYTELOR communication data will be included.</param>
        public void SelectedRead(IDbConnection databaseConnection, IUdProgressIndicator progressIndicator, bool config, bool users, bool cdc4all, bool cdc4comm)
        {
            // The base flag depends on the mix: users only gives General|Users, config only gives
            // ResetCommunication|Panel, and neither gives ResetCommunication alone. CommonUser is
            // added whenever the host reports common users.
            PanelSyncFlags options = 0;

            options |= (config || !users) ? PanelSyncFlags.ResetCommunication : PanelSyncFlags.General;

            if (this.events.CommonUsers())
            {
                options |= PanelSyncFlags.CommonUser;
            }

            if (config)
            {
                options |= PanelSyncFlags.Panel;
            }

            if (users)
            {
                options |= PanelSyncFlags.Users;
            }

            if (cdc4all)
            {
                options |= PanelSyncFlags.SYTELOR;
            }

            if (cdc4comm)
            {
                options |= PanelSyncFlags.CDC4Communication;
            }

            // GC.KeepAlive keeps the session object reachable until StartSession has returned.
            var udSession = new PanelSyncOperation(databaseConnection, this, progressIndicator, options);

            udSession.StartSession(null);
            GC.KeepAlive(udSession);
        }

        /// <summary>
        ///     Writes the selected tables.
        /// </summary>
        /// <param name="databaseConnection">The open connection to the FlexST database.</param>
        /// <param name="progressIndicator">The progress indicator that was created from the client.</param>
        /// <param name="config">if set to <c>true</c> the panel configuration will be included.</param>
        /// <param name="users">if set to <c>true</c> the users and their access will be included.</param>
        /// <param name="sytelor">if set to <c>true</c> the additional SYTELOR data will be included.</param>
        /// <param name="cdc4comm">if set to <c>true</c> the additional SYTELOR communication data will be included.</param>
        public void SelectedWrite(IDbConnection databaseConnection, IUdProgressIndicator progressIndicator, bool config, bool users, bool sytelor, bool cdc4comm)
        {
            // Same base-flag rule as SelectedRead, but the write flags have no common-user option.
            DeviceSyncFlags options = 0;

            options |= (config || !users) ? DeviceSyncFlags.ResetCommunication : DeviceSyncFlags.General;

            if (config)
            {
                options |= DeviceSyncFlags.Panel;
            }

            if (users)
            {
                options |= DeviceSyncFlags.Users;
            }

            if (sytelor)
            {
                options |= DeviceSyncFlags.SYTELOR;
            }

            if (cdc4comm)
            {
                options |= DeviceSyncFlags.CDC4Communication;
            }

            var duSession = new DeviceSyncOperation(databaseConnection, this, progressIndicator, options);

            duSession.StartSession(null);
            GC.KeepAlive(duSession);
        }

        /// <summary>
        ///     Synchronizes the database using the panel as a master database.
        /// </summary>
        /// <param name="databaseConnection">The open connection to the FlexST database.</param>
        /// <param name="progressIndicator">The progress indicator that was created from the client.</param>
        /// <param name="config">if set to <c>true</c> the panel configuration will be included.</param>
        /// <param name="users">if set to <c>true</c> the users and their access will be included.</param>
        /// <param name="cdc4all">if set to <c>true</c> the additional SYTELOR data will be included.</param>
        /// <param name="cdc4comm">if set to <c>true</c> the additional SYTELOR communication data will be included.</param>
        public void SynchronizationPanelMaster(IDbConnection databaseConnection, IUdProgressIndicator progressIndicator, bool config, bool users, bool cdc4all, bool cdc4comm)
        {
            // Unlike SelectedRead, no ResetCommunication or General base flag is added, so with
            // all options false only CommonUser can be set.
            PanelSyncFlags options = 0;

            if (this.events.CommonUsers())
            {
                options |= PanelSyncFlags.CommonUser;
            }

            if (config)
            {
                options |= PanelSyncFlags.Panel;
            }

            if (users)
            {
                options |= PanelSyncFlags.Users;
            }

            if (cdc4all)
            {
                options |= PanelSyncFlags.SYTELOR;
            }

            if (cdc4comm)
            {
                options |= PanelSyncFlags.CDC4Communication;
            }

            // Uses the same operation type as SelectedRead; only the flag set differs.
            var udSession = new PanelSyncOperation(databaseConnection, this, progressIndicator, options);

            udSession.StartSession(null);
            GC.KeepAlive(udSession);
        }

        /// <summary>
        ///     Synchronizes the database using the database as a master database.
        /// </summary>
        /// <param name="databaseConnection">The open connection to the FlexST database.</param>
        /// <param name="progressIndicator">The progress indicator that was created from the client.</param>
        /// <param name="config">if set to <c>true</c> the panel configuration will be included.</param>
        /// <param name="users">if set to <c>true</c> the users and their access will be included.</param>
        /// <param name="sytelor">if set to <c>true</c> the additional SYTELOR data will be included.</param>
        /// <param name="cdc4comm">if set to <c>true</c> the additional SYTELOR communication data will be included.</param>
        public void SynchronizationDLMaster(IDbConnection databaseConnection, IUdProgressIndicator progressIndicator, bool config, bool users, bool sytelor, bool cdc4comm)
        {
            // Only the chosen content flags are set here, with no base flag, unlike SelectedWrite.
            DeviceSyncFlags options = 0;

            if (config)
            {
                options |= DeviceSyncFlags.Panel;
            }

            if (users)
            {
                options |= DeviceSyncFlags.Users;
            }

            if (sytelor)
            {
                options |= DeviceSyncFlags.SYTELOR;
            }

            if (cdc4comm)
            {
                options |= DeviceSyncFlags.CDC4Communication;
            }

            var duSession = new DeviceSyncOperation(databaseConnection, this, progressIndicator, options);

            duSession.StartSession(null);
            GC.KeepAlive(duSession);
        }

        /// <summary>
        ///     Reads the panel log.
        /// </summary>
        /// <param name="databaseConnection">The open connection to the FlexST database.</param>
        /// <param name="progressIndicator">The progress indicator that was created from the client.</param>
        public void UploadLog(IDbConnection databaseConnection, IUdProgressIndicator progressIndicator)
        {
            // Log upload runs as an EventDetails session against the given database.
            var udSession = new EventDetails(databaseConnection, this, progressIndicator);

            udSession.StartSession(null);
            GC.KeepAlive(udSession);
        }

        /// <summary>
        ///     Changes the master encryption key.
        /// </summary>
        /// <param name="progressIndicator">The progress indicator that was created from the client.</param>
        /// <param name="done">Action triggered upon successful completion of this method.</param>
        /// <param name="encryptionMode">The encryption mode to set in the panel.</param>
        /// <param name="passwords">The new passwords.</param>
        public void ChangeMasterEncryptionKey(IUdProgressIndicator progressIndicator, Action done, EncryptionMode encryptionMode, params string[] passwords)
        {
            // done is handed to StartSession, which decides when it runs.
            var mekSession = new MasterKeyChangeOperation(this, progressIndicator, encryptionMode, passwords);

            mekSession.StartSession(done);
            GC.KeepAlive(mekSession);
        }

        /// <summary>
        ///     Changes the account code.
        /// </summary>
        /// <param name="progressIndicator">The progress indicator that was created from the client.</param>
        /// <param name="done">Action triggered upon successful completion of this method.</param>
        /// <param name="accountCode">The new account code.</param>
        public void ChangeAccountCode(IUdProgressIndicator progressIndicator, Action done, string accountCode)
        {
            // Account code changes follow the same start pattern, with the completion action
            // passed through.
            var mekSession = new AccountCodeChangeOperation(this, progressIndicator, accountCode);

            mekSession.StartSession(done);
            GC.KeepAlive(mekSession);
        }

        /// <summary>
        ///     Prepares the synchronization report.
        /// </summary>
        /// <param name="databaseConnection">The open connection to the FlexST database.</param>
        /// <param name="progressIndicator">The progress indicator that was created from the client.</param>
        /// <returns>A collection of synchronization reports for each of the synchronized tables.</returns>
        public IList<SynchronizeReport> SynchronizeReport(IDbConnection databaseConnection, IUdProgressIndicator progressIndicator)
        {
            // result stays null unless StartSession invokes the completion action, which copies
            // the reports, before it returns.
            IList<SynchronizeReport> result = null;
            var sync = new SynchronizeReportOperation(databaseConnection, this, progressIndicator);

            sync.StartSession(() => result = sync.Reports);

            return result;
        }

        #endregion

        #region Firmware Upgrade

        /// <summary>
        ///     Upgrades the device firmware.
        /// </summary>
        /// <param name="progressIndicator">The progress indicator that was created from the client.</param>
        /// <param name="rfuDetails">The details of the RFU CDC.</param>
        /// <param name="imageData">The firmware package.</param>
        /// <param name="login">The RFU login setup in the panel.</param>
        /// <param name="password">The RFU password setup in the panel.</param>
        public void FirmwareUpgrade(IUdProgressIndicator progressIndicator, RfuDetails rfuDetails, byte[] imageData, string login, string password)
        {
            // Firmware upgrades run as a session with the RFU details, image and credentials.
            var upgraded = new FirmwareUpgradeOperation(this, progressIndicator, rfuDetails, imageData, login, password);

            upgraded.StartSession(null);
            GC.KeepAlive(upgraded);
        }

        /// <summary>
        ///     Upgrades the device firmware.
        /// </summary>
        /// <param name="progressIndicator">The progress indicator that was created from the client.</param>
        /// <param name="imageData">The firmware package.</param>
        /// <param name="login">Panel login.</param>
        /// <param name="password">Panel credentials.</param>
        public void DeviceUpgrade(IUdProgressIndicator progressIndicator, byte[] imageData, string login, string password)
        {
            // Device upgrades take only the image and panel credentials.
            var upgradeDv = new DeviceUpgradeOperation(this, progressIndicator, imageData, login, password);

            upgradeDv.StartSession(null);
            GC.KeepAlive(upgradeDv);
        }

        /// <summary>
        ///     Upgrades the device firmware.
        /// </summary>
        /// <param name="progressIndicator">The progress indicator that was created from the client.</param>
        /// <param name="imageData">The firmware package.</param>
        /// <param name="CdcIdentifier">The CDC identifier.</param>
        /// <param name="PCB">PCB</param>
        /// <param name="login">Panel login.</param>
        /// <param name="password">Panel credentials.</param>
        public void CDCUpgrade(IUdProgressIndicator progressIndicator, byte[] imageData, int CdcIdentifier, string PCB, string login, string password)
        {
            // CDC upgrades are started as a FileUploadTask for the given CDC identifier and PCB
            // text.
            var upgradeDv = new FileUploadTask(this, progressIndicator, imageData, CdcIdentifier, PCB, login, password);

            upgradeDv.StartSession(null);
            GC.KeepAlive(upgradeDv);
        }

        #endregion

        #region CDC Upload and download

        /// <summary>
        ///     Reads the selected CDC tables.
        /// </summary>
        /// <param name="databaseConnection">The open connection to the FlexST database.</param>
        /// <param name="progressIndicator">The progress indicator that was created from the client.</param>
        /// <param name="CdcIndexes">The indexes of the CDCs to read.</param>
        public void CDCRead(IDbConnection databaseConnection, IUdProgressIndicator progressIndicator, int[] CdcIndexes)
        {
            // Reads only the CDCs whose indexes are listed.
            var udSession = new CdcOperations.CdcReadOperation(databaseConnection, this, progressIndicator, CdcIndexes);

            udSession.StartSession(null);
            GC.KeepAlive(udSession);
        }

        /// <summary>
        ///     Writes the selected CDC tables.
        /// </summary>
        /// <param name="databaseConnection">The open connection to the FlexST database.</param>
        /// <param name="progressIndicator">The progress indicator that was created from the client.</param>
        /// <param name="CdcIndexes">The indexes of the CDCs to write.</param>
        public void CDCWrite(IDbConnection databaseConnection, IUdProgressIndicator progressIndicator, int[] CdcIndexes)
        {
            // Writes only the CDCs whose indexes are listed.
            var udSession = new CdcOperations.CdcWriteOperation(databaseConnection, this, progressIndicator, CdcIndexes);

            udSession.StartSession(null);
            GC.KeepAlive(udSession);
        }

        #endregion

        #region Message and Communication related

        /// <summary>
        ///     Creates a device interface for DGP from within the driver.
        /// </summary>
        /// <param name="adr">The device address.</param>
        /// <returns>The <see cref="Ace.Ats.AtsDgpDevice" />.</returns>
        public AtsDgpDevice CreateDGPDevice(int adr)
        {
            // Same construction as CreateDgpDeviceInternal, exposed publicly.
            return new AtsDgpDevice(this.panel, adr);
        }

        /// <summary>
        ///     Executes the message.
        /// </summary>
        /// <param name="msg">The message that should be sent.</param>
        /// <returns>The received response or null if no response has been received.</returns>
        /// <exception cref="ArgumentException"></exception>
        /// <exception cref="Exception">Generic exception due to serialization error or undetailed one.</exception>
        /// <exception cref="AtsFaultException">Ace generated exception.</exception>
        public IMessage ExecuteMessage(IMessage msg)
        {
            // Sends straight over the channel with the current timeout and retries, skipping
            // EndReceiveMessage, so no validator comparison takes place. An invalid message is
            // refused before sending.
            if (!msg.Valid)
            {
                throw new ArgumentException();
            }

            IMessage response = null;
            try
            {
                response = this.panel.EndSend(this.panel.BeginSend(msg, this.timeout, this.retries, null, null));
            }
            catch (TimeoutException ex)
            {
                if (this.log.LogOn)
                {
                    this.log.Write(string.Format(StringResolver.Lookup(1061093483), msg, ex));
                }

                throw new Exception();
            }
            catch (AtsFaultException ex)
            {
                if (this.log.LogOn)
                {
                    this.log.Write(string.Format(StringResolver.Lookup(1061093516), msg, ex));
                }

                throw;
            }
            catch (IOException ex)
            {
                if (this.log.LogOn)
                {
                    this.log.Write(string.Format(StringResolver.Lookup(1061093676), msg, ex));
                }

                throw;
            }
            catch (Exception ex)
            {
                if (this.log.LogOn)
                {
                    this.log.Write(string.Format(StringResolver.Lookup(1061093698), msg, ex));
                }

                return response;
            }

            return response;
        }

        /// <summary>
        ///     Executes the DGP message.
        /// </summary>
        /// <param name="dgp">The DGP device.</param>
        /// <param name="msg">The message that should be sent.</param>
        /// <returns>The received response or null if no response has been received.</returns>
        /// <exception cref="Exception">Generic exception due to serialization error or undetailed one.</exception>
        /// <exception cref="AtsFaultException">Ace generated exception.</exception>
        public IMessage ExecuteDgpMessage(AtsDgpDevice dgp, IMessage msg)
        {
            IMessage response = null;
            try
            {
                // An invalid message is not sent and gives null. Valid ones go through the DGP
                // send path, with the connect timeout and at most one attempt.
                if (msg.Valid)
                {
                    IAsyncResult ar = this.BeginSendDgp(dgp, msg, null, null);
                    response = this.EndSendDgp(dgp, ar);
                }
            }
            catch (TimeoutException ex)
            {
                if (this.log.LogOn)
                {
                    this.log.Write(string.Format(StringResolver.Lookup(1061093882), dgp.Address, msg, ex));
                }

                throw new Exception();
            }
            catch (AtsFaultException ex)
            {
                if (this.log.LogOn)
                {
                    this.log.Write(string.Format(StringResolver.Lookup(1061093891), dgp.Address, msg, ex));
                }

                throw;
            }
            catch (Exception ex)
            {
                if (this.log.LogOn)
                {
                    this.log.Write(string.Format(StringResolver.Lookup(1061094059), dgp.Address, msg, ex));
                }

                return response;
            }

            return response;
        }

        /// <summary>
        ///     Completes the current data operation.
        /// </summary>
        /// <param name="asyncResult">The result of the corresponding begin call.</param>
        /// <exception cref="AtsFaultException">Ace generated exception.</exception>
        /// <exception cref="InvalidOperationException">When the response does not match the request.</exception>
        /// <exception cref="TimeoutException">When communication timeout elapsed for the sent message.</exception>
        internal IMessage EndReceiveMessage(IAsyncResult asyncResult)
        {
            // AsyncState holds the original request because BeginSendMessage stored it there. The
            // cast to MessageExchange limits this method to results from BeginSendMessage or
            // SendKeepAlive-style exchanges.
            var message = (IMessage)asyncResult.AsyncState;
            try
            {
                IMessage response = ((MessageExchange)asyncResult).Complete();

                // A null response is returned as is, without validation.
                if (response == null)
                {
                    return null;
                }

                // With a validator, responses judged Different or Unexpected raise
                // InvalidOperationException. Its Data carries request id and hex, response id and
                // hex, and the expected values joined together. Any other comparison result is
                // accepted.
                IProtocolSession currentValidator = this.validator;
                if (currentValidator != null)
                {
                    switch (currentValidator.Compare(message, response))
                    {
                        case MessageComparison.Different:
                        case MessageComparison.Unexpected:
                            string mId = response.Info.Id;
                            throw new InvalidOperationException(CultureResources.GetString(StringResolver.Lookup(1061049358)))
                            {
                                Data =
                                {
                                    { StringResolver.Lookup(1061038379), message.Info.Id },
                                    { StringResolver.Lookup(1061038352), MessageSerializer.ToHexString(message) },
                                    { StringResolver.Lookup(1061049429), mId },
                                    { StringResolver.Lookup(1061094091), MessageSerializer.ToHexString(response) },
                                    { StringResolver.Lookup(1061049434), string.Join(StringResolver.Lookup(1061038793), currentValidator.GetExpectedValues(message).ToArray()) }
                                }
                            };
                    }
                }

                return response;
            }
            catch (TimeoutException ex)
            {
                // Timeouts are reported to the host with null text before being rethrown.
                if (this.log.LogOn)
                {
                    this.log.Write(string.Format(StringResolver.Lookup(1061094192), asyncResult, ex));
                }

                this.events.CommunicationTimeout(null);
                throw;
            }
            catch (AtsFaultException ex)
            {
                if (this.log.LogOn)
                {
                    this.log.Write(string.Format(StringResolver.Lookup(1061094248), asyncResult, ex));
                }

                // The request id and hex are added to the fault's Data. For a nonzero code,
                // HandleVerificationExceptions returns a fresh localized exception, so these
                // entries reach the caller only when the code is zero.
                ex.Data.Add(StringResolver.Lookup(1061038379), message.Info.Id);
                ex.Data.Add(StringResolver.Lookup(1061038352), MessageSerializer.ToHexString(message));
                throw HandleVerificationExceptions(ex);
            }
        }

        /// <summary>
        ///     Sends a keep alive message without verification.
        /// </summary>
        /// <param name="attempts">The number of communication retries.</param>
        internal void SendKeepAlive(int attempts)
        {
            // Keep-alive goes through MessageExchange with the current timeout and retries plus
            // the caller's attempts. It is completed directly, so the validator is not consulted.
            IMessage keepAlive = this.CreateMessage(StringResolver.Lookup(1061047416));
            var asyncResult = new MessageExchange(this.log, this.panel, keepAlive, this.timeout, this.retries, attempts, null, null);
            asyncResult.Start();

            try
            {
                asyncResult.Complete();
            }
            catch (TimeoutException ex)
            {
                // Timeouts are reported to the host and rethrown; faults are rebuilt with their
                // localized text.
                if (this.log.LogOn)
                {
                    this.log.Write(string.Format(StringResolver.Lookup(1061094287), attempts, ex));
                }

                this.events.CommunicationTimeout(null);
                throw;
            }
            catch (AtsFaultException ex)
            {
                if (this.log.LogOn)
                {
                    this.log.Write(string.Format(StringResolver.Lookup(1061094287), attempts, ex));
                }

                throw HandleVerificationExceptions(ex);
            }
        }

        /// <summary>
        ///     Creates a message with the given identifier.
        /// </summary>
        /// <returns>The newly created message.</returns>
        internal IMessage CreateMessage(string messageId)
        {
            return this.messageFactory.CreateMessage(messageId);
        }

        /// <summary>
        ///     Creates the exception for the given fault code.
        /// </summary>
        /// <param name="code">The fault code.</param>
        /// <returns>The exception instance.</returns>
        internal static AtsFaultException CreateFaultException(int code)
        {
            // A nonzero code gives a fault whose localized message is formatted with the code.
            // Code 0 gives a default fault.
            if (code != 0)
            {
                return new AtsFaultException(CultureResources.Format(PanelFaults.GetResourceName(code), code), code);
            }

            return new AtsFaultException();
        }

        /// <summary>
        ///     Handle verification exceptions.
        /// </summary>
        /// <param name="ex">The fault being analyzed.</param>
        /// <returns>The analyzed result exception instance.</returns>
        private static AtsFaultException HandleVerificationExceptions(AtsFaultException ex)
        {
            // Nonzero codes are replaced by a freshly built localized fault; code 0 keeps the
            // original exception and its Data.
            if (ex.Code != 0)
            {
                return CreateFaultException(ex.Code);
            }

            return ex;
        }

        /// <summary>
        /// Info must be set; before an accept or login this dereferences null.
        /// </summary>
        public void SetCustomIdentifier(string customIdentifier)
        {
            this.Info.SetCustomIdentifier(customIdentifier);
        }

        #endregion

        #region Private members

        /// <summary>
        ///     Prepares the asynchronous encryption key exchange.
        /// </summary>
        /// <param name="mode">The encryption mode.</param>
        /// <param name="asyncCallback">The callback to be called upon completion.</param>
        /// <param name="state">User-defined state managed by the callback.</param>
        /// <returns>The pending wait handle or null if no encryption is to be used.</returns>
        private IAsyncResult PrepareSendingWithEncryptionCheck(EncryptionMode mode, AsyncCallback asyncCallback, object state)
        {
            // Encryption is skipped, and null returned, when the mode is None or the host has no
            // key for it. Otherwise the master key is put on the channel before the exchange
            // starts, and keepKey false makes a failed exchange remove it again.
            if (mode != EncryptionMode.None)
            {
                byte[] encryptionKey = this.events.GetMasterEncryptionKey(mode);
                if (encryptionKey != null)
                {
                    this.panel.SetEncryptionKey(encryptionKey);
                    var asyncResult = new KeyExchangeResult(this, false, encryptionKey.Length, asyncCallback, state);
                    asyncResult.StartAsync();
                    return asyncResult;
                }
            }

            return null;
        }

        /// <summary>
        ///     Completes the asynchronous encryption key exchange.
        /// </summary>
        /// <param name="asyncResult">The pending wait handle.</param>
        /// <returns>The round trip time of the key confirmation in ms.</returns>
        private int EndSendingWithEncryptionCheck(IAsyncResult asyncResult)
        {
            // Blocks until the exchange ends, rethrows its error, and otherwise returns the
            // confirmation round trip in ms.
            return (asyncResult as KeyExchangeResult).WaitForKey();
        }

        /// <summary>
        ///     Checks that the connection was idle before the transition.
        /// </summary>
        /// <param name="state">The previous state.</param>
        /// <exception cref="System.InvalidOperationException"></exception>
        private void ValidateTransition(GateState state)
        {
            // Any previous state other than Idle means another transition holds the gate, so the
            // caller must not proceed.
            if (state != GateState.Idle)
            {
                throw new InvalidOperationException(StringResolver.Lookup(1061094435));
            }
        }

        /// <summary>
        /// Acts only on a disconnect and only before disposal; a disposed channel is tolerated and
        /// logged.
        /// </summary>
        private void DisablePingWhenDisconnected(bool connected)
        {
            if (!connected && !this.isDisposed)
            {
                try
                {
                    this.panel.PingSettings = PingSettings.Disabled;
                }
                catch (ObjectDisposedException ex)
                {
                    if (this.log.LogOn)
                    {
                        this.log.Write(string.Format(StringResolver.Lookup(1061094479), connected, ex));
                    }
                }
            }
        }

        /// <summary>
        /// isDisposed is set first, so disconnect notifications raised during shutdown skip the
        /// ping change. SendVerifyPanel runs before the channel is disposed, because it still needs
        /// the channel to log off.
        /// </summary>
        private void DisposeObject(bool disposing)
        {
            if (disposing && !this.isDisposed)
            {
                this.isDisposed = true;
                this.SendVerifyPanel();
                this.panel.Dispose();
            }
        }

        /// <summary>
        ///     Stops the command and control and logs off while an operation is active.
        /// </summary>
        private void SendVerifyPanel()
        {
            ((IActiveSystemControl)this).StopCommandAndControl();

            // After command-and-control is stopped, a logoff is sent only if an operation is still
            // attached. Any failure is logged and swallowed so disposal continues.
            if (this.GetActiveOperation() != null)
            {
                try
                {
                    this.panel.EndSend(this.panel.BeginSend(this.CreateMessage(StringResolver.Lookup(1061124969)), this.timeout, 0, null, null));
                }
                catch (Exception ex)
                {
                    if (this.log.LogOn)
                    {
                        this.log.Write(string.Format(StringResolver.Lookup(1061094610), ex));
                    }
                }
            }
        }

        /// <summary>
        /// Calls to these tracing hooks are kept only when DEBUG is defined, and their bodies are
        /// empty.
        /// </summary>
        [Conditional("DEBUG")]
        internal void TraceRequest(IMessage message)
        {
        }

        [Conditional("DEBUG")]
        internal void TraceResponse(IMessage response)
        {
        }

        [Conditional("DEBUG")]
        internal void TraceState()
        {
        }

        /// <summary>
        /// state is ignored. Unlike timeouts, which pass null, this passes a localized message to
        /// the host.
        /// </summary>
        private void NotifyConnectionLost(object state)
        {
            this.events.CommunicationTimeout(CultureResources.GetString(StringResolver.Lookup(1061094760)));
        }

        #endregion

        #region Nested types

        private sealed partial class ReconnectContext
        {
            /// <summary>
            /// Carries the connection and the reconnect flag to the queued work item started by
            /// QueueDelayedOperation.
            /// </summary>
            public PanelConnection target;
            public bool reconnect;
        }

        private sealed partial class ConnectionContext
        {
            /// <summary>
            /// Holds the host events for the WriteLog delegate created in the constructor.
            /// </summary>
            public IPanelConnectionEvents connectionEvents;
        }

        /// <summary>
        ///     Tracks the asynchronous discovery of the connected panel.
        /// </summary>
        private sealed class AcceptConnectionResult : IAsyncResult
        {
            /// <summary>
            /// probeWatch times the first probe and feeds both the timeout growth and the final
            /// timeout calculation. keepAliveWatch times the keep-alive used when encryption gives
            /// no round trip.
            /// </summary>
            private readonly Stopwatch probeWatch = new Stopwatch();
            private readonly Stopwatch keepAliveWatch = new Stopwatch();
            private readonly PanelConnection owner;
            private int timeout;
            private readonly int retries;
            private readonly Action<DeviceDiscoveryData> accept;
            private readonly AsyncCallback callback;
            private readonly object state;
            private GateState acquiredState;
            private bool succeeded;
            private Exception error;
            private ManualResetEvent waitHandle;
            private IMessage probeResponse;
            private IMessage statusResponse;
            private DeviceDiscoveryData discovery;
            private bool completed;

            /// <summary>
            /// Starts with nothing acquired (None) and not completed. timeout is not readonly
            /// because later steps raise it to measured values.
            /// </summary>
            internal AcceptConnectionResult(PanelConnection owner, int timeout, int retries, Action<DeviceDiscoveryData> accept, AsyncCallback callback, object state)
            {
                this.owner = owner;
                this.timeout = timeout;
                this.retries = retries;
                this.accept = accept;
                this.callback = callback;
                this.state = state;
                this.acquiredState = GateState.None;
                this.succeeded = false;
                this.error = null;
                this.completed = false;
            }

            /// <summary>
            /// Each accept runs its first step on a thread-pool thread; later steps run in send
            /// callbacks.
            /// </summary>
            internal void Start()
            {
                ThreadPool.QueueUserWorkItem(this.Run);
            }

            /// <summary>
            /// The completed flag is checked first, so no event is created after completion;
            /// otherwise the call waits. A stored error is rethrown on the caller's thread.
            /// </summary>
            internal void WaitForResult()
            {
                if (!this.completed)
                {
                    this.GetWaitHandle().WaitOne();
                }

                if (this.error != null)
                {
                    throw this.error;
                }
            }

            object IAsyncResult.AsyncState => this.state;

            WaitHandle IAsyncResult.AsyncWaitHandle => this.GetWaitHandle();

            bool IAsyncResult.CompletedSynchronously => false;

            bool IAsyncResult.IsCompleted => this.completed;

            /// <summary>
            /// A handle created after completion starts signalled because it is initialised from
            /// completed. CompareExchange makes racing callers share one event; the loser's event
            /// is discarded.
            /// </summary>
            private WaitHandle GetWaitHandle()
            {
                ManualResetEvent handle = this.waitHandle;
                if (handle == null)
                {
                    handle = new ManualResetEvent(this.completed);
                    if (Interlocked.CompareExchange(ref this.waitHandle, handle, null) != null)
                    {
                        handle = this.waitHandle;
                    }
                }

                return handle;
            }

            /// <summary>
            /// First step: take the gate for Accepting, copy timeout and retries to the owner, and
            /// clear the serial number. The probe is sent with a timeout of at least 8000 ms, so a
            /// configured 3000 becomes 8000.
            /// </summary>
            private void Run(object workItemState)
            {
                try
                {
                    this.acquiredState = this.owner.stateGate.Acquire(GateState.Accepting);
                    this.owner.ValidateTransition(this.acquiredState);
                    this.owner.timeout = this.timeout;
                    this.owner.retries = this.retries;
                    this.owner.panel.SerialNumber = null;
                    this.probeWatch.Start();
                    this.owner.panel.BeginSend(ProbePanel.CreateProbeMessage(((IServiceProvider)this.owner).Resolve<IMessageFactoryProvider>()), Math.Max(this.timeout, 8000), this.retries, this.OnProbeReceived, null);
                }
                catch (Exception ex)
                {
                    if (this.owner.GetFailureLog().LogOn)
                    {
                        this.owner.GetFailureLog().Write(string.Format(StringResolver.Lookup(1061121323), ex));
                    }

                    ex.PreserveStackTrace();
                    this.error = ex;
                    this.Complete();
                }
            }

            /// <summary>
            /// The accept callback sees the discovery data before anything else and can reject the
            /// panel by throwing. A failure to store probe properties becomes
            /// NotSupportedException. Once the loader context matches, the serial number is set and
            /// the probe time raises the timeout, e.g. timeout 3000 and a 4500 ms probe give 4500.
            /// </summary>
            private void OnProbeReceived(IAsyncResult ar)
            {
                this.probeWatch.Stop();
                try
                {
                    this.probeResponse = this.owner.panel.EndSend(ar);
                    this.discovery = ProbePanel.ReadDiscoveryData(this.probeResponse);
                    this.accept(this.discovery);
                    try
                    {
                        ProbePanel.WriteProbeProperties(this.owner.messageFactory, this.probeResponse);
                    }
                    catch (Exception ex)
                    {
                        throw new NotSupportedException(CultureResources.GetString(StringResolver.Lookup(1061121471)), ex);
                    }

                    this.VerifyLoaderContext();
                    this.owner.panel.SerialNumber = this.discovery.SerialNumber;
                    long elapsed = this.probeWatch.ElapsedMilliseconds;
                    if (elapsed > this.timeout)
                    {
                        this.timeout = (int)elapsed;
                    }

                    this.owner.panel.BeginSend(ProbePanel.CreateStatusMessage(((IServiceProvider)this.owner).Resolve<IMessageFactoryProvider>()), Math.Max(this.timeout, 8000), this.retries, this.OnStatusReceived, null);
                }
                catch (Exception ex)
                {
                    if (this.owner.GetFailureLog().LogOn)
                    {
                        this.owner.GetFailureLog().Write(string.Format(StringResolver.Lookup(1061121408), ar, ex));
                    }

                    ex.PreserveStackTrace();
                    this.error = ex;
                    this.Complete();
                }
            }

            /// <summary>
            ///     Compares the protocol settings of the message factory with the loader context of the panel model.
            /// </summary>
            private void VerifyLoaderContext()
            {
                // Compares protocol properties stored in the message factory with integer values
                // from the model's loader context. Every mismatch or failed lookup is added to
                // report, and a non-empty report ends the accept with NotSupportedException naming
                // model and version. If the model name does not parse, model keeps the enum's
                // default value.
                var report = new StringBuilder();
                ILoaderContext loaderContext;
                try
                {
                    PanelModel model;
                    Enum.TryParse(this.discovery.Model, out model);
                    string subvariant = PanelModelData.MakeSubvariant(this.discovery.Version, this.discovery.Intrusion, this.discovery.ZoneScheme, this.discovery.ExtendedMode, this.discovery.OsdpSupport);
                    loaderContext = PanelModelData.ValueOf(model).GetLoaderContext(subvariant, null);
                    // Each call pairs a factory property name with the loader key that holds its
                    // expected value.
                    CheckLoaderValue(StringResolver.Lookup(1061047401), StringResolver.Lookup(1061121564));
                    CheckLoaderValue(StringResolver.Lookup(1061056952), StringResolver.Lookup(1061121653));
                    CheckLoaderValue(StringResolver.Lookup(1061056912), StringResolver.Lookup(1061121647));
                    CheckLoaderValue(StringResolver.Lookup(1061121625), StringResolver.Lookup(1061121712));
                    CheckLoaderValue(StringResolver.Lookup(1061121705), StringResolver.Lookup(1061121674));
                    CheckLoaderValue(StringResolver.Lookup(1061121774), StringResolver.Lookup(1061121734));
                    CheckLoaderValue(StringResolver.Lookup(1061121840), StringResolver.Lookup(1061121809));
                    CheckLoaderValue(StringResolver.Lookup(1061121800), StringResolver.Lookup(1061121897));
                    CheckLoaderValue(StringResolver.Lookup(1061121858), StringResolver.Lookup(1061121955));
                    CheckLoaderValue(StringResolver.Lookup(1061121927), StringResolver.Lookup(1061122044));
                    CheckLoaderValue(StringResolver.Lookup(1061122003), StringResolver.Lookup(1061121994));
                    CheckLoaderValue(StringResolver.Lookup(1061048594), StringResolver.Lookup(1061122083));
                    CheckLoaderValue(StringResolver.Lookup(1061122052), StringResolver.Lookup(1061122169));
                    CheckLoaderValue(StringResolver.Lookup(1061122138), StringResolver.Lookup(1061122237));
                    int length;
                    // The expected value is the loader length plus 32 when it parses as positive,
                    // else 0; a loader value of 64 expects 96.
                    CheckValue(StringResolver.Lookup(1061122194), int.TryParse(loaderContext.TryLoadIntegerValue(StringResolver.Lookup(1061122293)), out length) && length > 0 ? length + 32 : 0);
                    CheckLoaderValue(StringResolver.Lookup(1061122283), StringResolver.Lookup(1061122244));
                    string modelName = this.discovery.Model;
                    // The family is 1 or 2 depending on which prefix the model name starts with,
                    // and -1 for any other name.
                    int family = modelName.StartsWith(StringResolver.Lookup(1061028450)) ? 1 : modelName.StartsWith(StringResolver.Lookup(1061122367)) ? 2 : -1;
                    CheckValue(StringResolver.Lookup(1061122340), family);
                }
                catch (Exception ex)
                {
                    report.AppendLine(StringResolver.Lookup(1061122327) + ex.Message);
                }

                if (report.Length > 0)
                {
                    throw new NotSupportedException(string.Format(StringResolver.Lookup(1061122381), this.discovery.Model, this.discovery.Version, Environment.NewLine, Environment.NewLine, report));
                }

                // A property that cannot be read as int is reported with the read error. A
                // differing value is reported with the property, actual and expected values.
                void CheckValue(string property, int expected)
                {
                    int actual;
                    try
                    {
                        actual = (int)this.owner.messageFactory.GetProperty(property, 0, typeof(int));
                    }
                    catch (Exception ex)
                    {
                        report.AppendLine(StringResolver.Lookup(1061123092) + property + StringResolver.Lookup(1061123086) + ex.Message);
                        return;
                    }

                    if (actual != expected)
                    {
                        report.AppendLine(string.Format(StringResolver.Lookup(1061123177), property, actual, expected));
                    }
                }

                // An unparseable loader value is reported, and that property is then not compared
                // at all.
                void CheckLoaderValue(string property, string key)
                {
                    int expected;
                    if (!int.TryParse(loaderContext.TryLoadIntegerValue(key), out expected))
                    {
                        report.AppendLine(StringResolver.Lookup(1061123240) + key + StringResolver.Lookup(1061123224) + property + StringResolver.Lookup(1061123324));
                        return;
                    }

                    CheckValue(property, expected);
                }
            }

            /// <summary>
            /// The status response supplies the custom identifier. Exceptions from starting
            /// encryption are caught here too and end the accept.
            /// </summary>
            private void OnStatusReceived(IAsyncResult ar)
            {
                try
                {
                    this.statusResponse = this.owner.panel.EndSend(ar);
                    this.discovery.SetCustomIdentifier(ProbePanel.ReadOptionalText(this.statusResponse));
                    this.StartEncryption();
                }
                catch (Exception ex)
                {
                    if (this.owner.GetFailureLog().LogOn)
                    {
                        this.owner.GetFailureLog().Write(string.Format(StringResolver.Lookup(1061122459), ar, ex));
                    }

                    ex.PreserveStackTrace();
                    this.error = ex;
                    this.Complete();
                }
            }

            /// <summary>
            /// Null from PrepareSendingWithEncryptionCheck means no encryption. A timed keep-alive
            /// then supplies the round trip; otherwise OnEncryptionChanged continues the chain.
            /// </summary>
            private void StartEncryption()
            {
                if (this.owner.PrepareSendingWithEncryptionCheck(this.discovery.EncryptionMode, this.OnEncryptionChanged, null) == null)
                {
                    IMessage keepAlive = this.owner.CreateMessage(StringResolver.Lookup(1061047416));
                    this.keepAliveWatch.Start();
                    this.owner.BeginSendMessage(keepAlive, this.OnKeepAliveReceived);
                }
            }

            /// <summary>
            /// A confirmation round trip of 0 ms or less gives nothing usable, so a keep-alive is
            /// timed instead. A positive round trip goes straight to Finish.
            /// </summary>
            private void OnEncryptionChanged(IAsyncResult ar)
            {
                try
                {
                    int roundTrip = this.owner.EndSendingWithEncryptionCheck(ar);
                    if (roundTrip <= 0)
                    {
                        IMessage keepAlive = this.owner.CreateMessage(StringResolver.Lookup(1061047416));
                        this.keepAliveWatch.Start();
                        this.owner.BeginSendMessage(keepAlive, this.OnKeepAliveReceived);
                        return;
                    }

                    this.Finish(roundTrip);
                }
                catch (Exception ex)
                {
                    if (this.owner.GetFailureLog().LogOn)
                    {
                        this.owner.GetFailureLog().Write(string.Format(StringResolver.Lookup(1061122601), ar, ex));
                    }

                    ex.PreserveStackTrace();
                    this.error = ex;
                    this.Complete();
                }
            }

            /// <summary>
            /// A fault answer still proves the panel replied, so its round trip is used and the
            /// accept finishes. Any other error, including a validation mismatch, fails the accept.
            /// </summary>
            private void OnKeepAliveReceived(IAsyncResult ar)
            {
                this.keepAliveWatch.Stop();
                int roundTrip = (int)this.keepAliveWatch.ElapsedMilliseconds;
                try
                {
                    this.owner.EndReceiveMessage(ar);
                    this.Finish(roundTrip);
                }
                catch (AtsFaultException ex)
                {
                    if (this.owner.GetFailureLog().LogOn)
                    {
                        this.owner.GetFailureLog().Write(string.Format(StringResolver.Lookup(1061122748), ar, ex));
                    }

                    this.Finish(roundTrip);
                }
                catch (Exception ex)
                {
                    if (this.owner.GetFailureLog().LogOn)
                    {
                        this.owner.GetFailureLog().Write(string.Format(StringResolver.Lookup(1061122765), ar, ex));
                    }

                    ex.PreserveStackTrace();
                    this.error = ex;
                    this.Complete();
                }
            }

            /// <summary>
            /// succeeded is set before the remaining steps, so a failure later in this method
            /// stores the error without Complete closing the channel. The timeout only grows here,
            /// raised to ProbePanel.CalculateTimeout when that value is larger.
            /// </summary>
            private void Finish(int roundTrip)
            {
                try
                {
                    this.succeeded = true;
                    int calculated = ProbePanel.CalculateTimeout((int)this.probeWatch.ElapsedMilliseconds, roundTrip);
                    if (calculated > this.timeout)
                    {
                        this.timeout = calculated;
                    }

                    this.owner.timeout = this.timeout;
                    // Ping uses 1.5 times the timeout as its first value and the timeout as its
                    // second; with timeout 8000 that gives 12000 and 8000.
                    var pingSettings = new PingSettings(this.timeout + this.timeout / 2, this.timeout, 0);
                    this.owner.panel.PingSettings = pingSettings;
                    string encodingName = DeviceDiscoveryData.SelectEncoding(this.discovery.Language);
                    // The panel language picks the text encoding for the factory, with ASCII when
                    // no encoding is mapped.
                    this.owner.messageFactory.Encoding = encodingName != null ? Encoding.GetEncoding(encodingName) : Encoding.ASCII;
                    this.owner.info = this.discovery;
                    this.owner.timeZone = ProbePanel.ReadTimeZoneInfo(this.probeResponse);
                    string subvariant = PanelModelData.MakeSubvariant(this.discovery.Version, this.discovery.Intrusion, this.discovery.ZoneScheme, this.discovery.ExtendedMode, this.discovery.OsdpSupport);
                    PanelModelData modelData = PanelModelData.ValueOf(this.discovery.Model);
                    // The validator is opened from the model's RPC check definition and the
                    // panel's protocol. From here on, EndReceiveMessage checks every response.
                    this.owner.validator = ((IServiceProvider)this.owner).Resolve<ISessionFactory>().OpenSession(modelData.GetRpcCheckDefinition(subvariant), this.discovery.PanelVersion.Protocol);
                    modelData.GetLoaderContext(subvariant, null);
                    this.Complete();
                }
                catch (Exception ex)
                {
                    if (this.owner.GetFailureLog().LogOn)
                    {
                        this.owner.GetFailureLog().Write(string.Format(StringResolver.Lookup(1061122902), roundTrip, ex));
                    }

                    ex.PreserveStackTrace();
                    this.error = ex;
                    this.Complete();
                }
            }

            /// <summary>
            /// completed is published with a memory barrier before the wait handle is read, so
            /// waiters either see the flag or get a signalled handle. On failure the validator is
            /// cleared and the channel closed. The gate is released only if this accept took it
            /// from Idle.
            /// </summary>
            private void Complete()
            {
                this.completed = true;
                Thread.MemoryBarrier();
                try
                {
                    if (!this.succeeded)
                    {
                        this.owner.validator = null;
                        this.owner.panel.Close();
                    }

                    if (this.owner.stateGate.WasIdle(GateState.Accepting, this.acquiredState))
                    {
                        this.owner.stateGate.Release(GateState.Accepting);
                    }
                }
                catch (ObjectDisposedException)
                {
                }

                // The handle is signalled before the callback runs. Callback exceptions are logged
                // and never reach the thread that completed the accept.
                ManualResetEvent handle = this.waitHandle;
                handle?.Set();

                if (this.callback != null)
                {
                    try
                    {
                        this.callback(this);
                    }
                    catch (Exception ex)
                    {
                        if (this.owner.GetFailureLog().LogOn)
                        {
                            this.owner.GetFailureLog().Write(string.Format(StringResolver.Lookup(1061123059), ex));
                        }
                    }
                }
            }
        }

        /// <summary>
        ///     Guards the transitions of the connection.
        /// </summary>
        private sealed class ConnectionStateGate
        {
            /// <summary>
            /// The single state shared by Disconnect and AcceptConnectionResult; it starts as Idle.
            /// </summary>
            private int state = (int)GateState.Idle;

            /// <summary>
            /// Returns the previous state and switches only if that state was Idle. Idle→Accepting
            /// returns Idle; a following Acquire(Disconnecting) returns Accepting and leaves the
            /// state unchanged.
            /// </summary>
            internal GateState Acquire(GateState newState)
            {
                return (GateState)Interlocked.CompareExchange(ref this.state, (int)newState, (int)GateState.Idle);
            }

            /// <summary>
            /// The decision rests on the previous state alone: only a caller whose Acquire returned
            /// Idle owns the gate.
            /// </summary>
            internal bool WasIdle(GateState newState, GateState previous)
            {
                if (previous == GateState.Idle)
                {
                    return true;
                }

                return false;
            }

            internal bool IsIdle()
            {
                return this.state == (int)GateState.Idle;
            }

            /// <summary>
            /// Resets the gate to Idle whatever state is passed, so only the owner should call it.
            /// </summary>
            internal void Release(GateState newState)
            {
                Interlocked.Exchange(ref this.state, (int)GateState.Idle);
            }
        }

        /// <summary>
        ///     Negotiates the session encryption key with the panel.
        /// </summary>
        private sealed class KeyExchangeResult : IAsyncResult
        {
            /// <summary>
            /// The stopwatch times only the confirmation round trip. key gets its first half from
            /// the local challenge and its second half from the panel's answer.
            /// </summary>
            private readonly Stopwatch stopwatch = new Stopwatch();
            private readonly byte[] key;
            private readonly PanelConnection owner;
            private bool keepKey;
            private readonly AsyncCallback callback;
            private readonly object state;
            private Exception error;
            private ManualResetEvent waitHandle;
            private bool completed;

            /// <summary>
            /// keepKey true means Complete never clears the channel key, even on failure; false
            /// clears it unless the exchange succeeds.
            /// </summary>
            internal KeyExchangeResult(PanelConnection owner, bool keepKey, int keyLength, AsyncCallback callback, object state)
            {
                this.key = new byte[keyLength];
                this.owner = owner;
                this.keepKey = keepKey;
                this.callback = callback;
                this.state = state;
            }

            internal void StartAsync()
            {
                ThreadPool.QueueUserWorkItem(this.Run);
            }

            /// <summary>
            /// Returns the confirmation round trip in ms. A failed exchange rethrows its stored
            /// error instead.
            /// </summary>
            internal int WaitForKey()
            {
                if (!this.completed)
                {
                    this.GetWaitHandle().WaitOne();
                }

                if (this.error != null)
                {
                    throw this.error;
                }

                return (int)this.stopwatch.ElapsedMilliseconds;
            }

            object IAsyncResult.AsyncState => this.state;

            WaitHandle IAsyncResult.AsyncWaitHandle => this.GetWaitHandle();

            bool IAsyncResult.CompletedSynchronously => false;

            bool IAsyncResult.IsCompleted => this.completed;

            private WaitHandle GetWaitHandle()
            {
                ManualResetEvent handle = this.waitHandle;
                if (handle == null)
                {
                    handle = new ManualResetEvent(this.completed);
                    if (Interlocked.CompareExchange(ref this.waitHandle, handle, null) != null)
                    {
                        handle = this.waitHandle;
                    }
                }

                return handle;
            }

            /// <summary>
            /// The payload processor fills a 16-byte challenge, and half of the key length is
            /// copied from it. A 16-byte key takes its first 8 bytes from the challenge. The full
            /// challenge is then sent to the panel.
            /// </summary>
            private void Run(object workItemState)
            {
                try
                {
                    var challenge = new byte[16];
                    ((IServiceProvider)this.owner).Resolve<IPayloadProcessor>().ProcessPayload(challenge);
                    int half = this.key.Length / 2;
                    Buffer.BlockCopy(challenge, 0, this.key, 0, half);
                    IMessage request = this.owner.CreateMessage(StringResolver.Lookup(1061123289));
                    request.SetProperty(StringResolver.Lookup(1061123388), 0, challenge);
                    this.owner.BeginSendMessage(request, this.OnChallengeReceived);
                }
                catch (Exception ex)
                {
                    if (this.owner.GetFailureLog().LogOn)
                    {
                        this.owner.GetFailureLog().Write(string.Format(StringResolver.Lookup(1061123361), ex));
                    }

                    ex.PreserveStackTrace();
                    this.error = ex;
                    this.Complete();
                }
            }

            /// <summary>
            /// The panel's answer fills the second half: for a 16-byte key, bytes 8..15 come from
            /// the answer's first 8 bytes. With an odd key length the last byte stays zero.
            /// </summary>
            private void OnChallengeReceived(IAsyncResult ar)
            {
                try
                {
                    IMessage response = this.owner.EndReceiveMessage(ar);
                    int half = this.key.Length / 2;
                    Buffer.BlockCopy((byte[])response.GetProperty(StringResolver.Lookup(1061054559), 0, typeof(byte[])), 0, this.key, half, half);
                    IMessage confirmation = this.owner.CreateMessage(StringResolver.Lookup(1061123488));
                    this.stopwatch.Start();
                    this.owner.BeginSendMessage(confirmation, this.OnConfirmed);
                }
                catch (Exception ex)
                {
                    if (this.owner.GetFailureLog().LogOn)
                    {
                        this.owner.GetFailureLog().Write(string.Format(StringResolver.Lookup(1061123461), ar, ex));
                    }

                    ex.PreserveStackTrace();
                    this.error = ex;
                    this.Complete();
                }
            }

            /// <summary>
            /// The combined key is installed on the channel only after the confirmation is
            /// answered, so the confirmation itself still travels under the previous key. keepKey
            /// is then set so Complete leaves the new key in place.
            /// </summary>
            private void OnConfirmed(IAsyncResult ar)
            {
                this.stopwatch.Stop();
                try
                {
                    this.owner.EndReceiveMessage(ar);
                    this.owner.panel.SetEncryptionKey(this.key);
                    this.keepKey = true;
                    this.Complete();
                }
                catch (Exception ex)
                {
                    if (this.owner.GetFailureLog().LogOn)
                    {
                        this.owner.GetFailureLog().Write(string.Format(StringResolver.Lookup(1061123587), ar, ex));
                    }

                    ex.PreserveStackTrace();
                    this.error = ex;
                    this.Complete();
                }
            }

            /// <summary>
            /// Unless the exchange succeeded or was created with keepKey, the channel key is
            /// cleared; a disposed channel is tolerated.
            /// </summary>
            private void Complete()
            {
                this.completed = true;
                Thread.MemoryBarrier();
                if (!this.keepKey)
                {
                    try
                    {
                        this.owner.panel.SetEncryptionKey(null);
                    }
                    catch (ObjectDisposedException)
                    {
                    }
                }

                ManualResetEvent handle = this.waitHandle;
                handle?.Set();

                if (this.callback != null)
                {
                    try
                    {
                        this.callback(this);
                    }
                    catch (Exception ex)
                    {
                        if (this.owner.GetFailureLog().LogOn)
                        {
                            this.owner.GetFailureLog().Write(string.Format(StringResolver.Lookup(1061123739), ex));
                        }
                    }
                }
            }
        }

        /// <summary>
        ///     Holds the communication settings read from the panel.
        /// </summary>
        private sealed class PanelStatusCache : IPanelSettings
        {
            /// <summary>
            /// The settings request must succeed, or the constructor throws. The host-name request
            /// is optional: its failure is logged, using owner.info, and leaves the name null.
            /// </summary>
            private readonly IMessage settings;
            private readonly string hostName;

            internal PanelStatusCache(PanelConnection owner)
            {
                this.settings = owner.EndReceiveMessage(owner.BeginSendMessage(owner.CreateMessage(StringResolver.Lookup(1061123874)), null));
                try
                {
                    this.hostName = (string)owner.EndReceiveMessage(owner.BeginSendMessage(owner.CreateMessage(StringResolver.Lookup(1061123856)), null)).GetProperty(StringResolver.Lookup(1061123849), 0, typeof(string));
                }
                catch (Exception ex)
                {
                    if (owner.GetFailureLog().LogOn)
                    {
                        owner.GetFailureLog().Write(string.Format(StringResolver.Lookup(1061123941), owner.info.Model, owner.info.Name, owner.info.Version, ex));
                    }

                    this.hostName = null;
                }
            }

            /// <summary>
            /// The four direct getters read their property without checking its status, unlike
            /// those that use ReadInt or ReadBool.
            /// </summary>
            int IPanelSettings.GetBaudRate()
            {
                return (int)this.settings.GetProperty(StringResolver.Lookup(1061124055), 0, typeof(int));
            }

            int IPanelSettings.GetDataBits()
            {
                return (int)this.settings.GetProperty(StringResolver.Lookup(1061124036), 0, typeof(int));
            }

            int IPanelSettings.GetTimeout()
            {
                return (int)this.settings.GetProperty(StringResolver.Lookup(1061124158), 0, typeof(int));
            }

            int IPanelSettings.GetRetryCount()
            {
                return (int)this.settings.GetProperty(StringResolver.Lookup(1061124142), 0, typeof(int));
            }

            /// <summary>
            /// Properties that are missing or not Valid read as false through GetValueOrDefault.
            /// </summary>
            bool IPanelSettings.IsEnabled()
            {
                return this.ReadBool(StringResolver.Lookup(1061124126)).GetValueOrDefault();
            }

            bool IPanelSettings.IsReadOnly()
            {
                return this.ReadBool(StringResolver.Lookup(1061124211)).GetValueOrDefault();
            }

            /// <summary>
            /// The first flag wins: first equal to 1 gives 1, otherwise second equal to 1 gives 2,
            /// and anything else, including missing values, gives 0.
            /// </summary>
            int IPanelSettings.GetPort()
            {
                int first = this.ReadInt(StringResolver.Lookup(1061124202)).GetValueOrDefault();
                int second = this.ReadInt(StringResolver.Lookup(1061124166)).GetValueOrDefault();
                if (first == 1)
                {
                    return 1;
                }

                if (second == 1)
                {
                    return 2;
                }

                return 0;
            }

            bool IPanelSettings.IsSecure()
            {
                return this.ReadBool(StringResolver.Lookup(1061124272)).GetValueOrDefault();
            }

            string IPanelSettings.GetHostName()
            {
                return this.hostName;
            }

            /// <summary>
            /// A missing value gives 0.
            /// </summary>
            int IPanelSettings.GetPollInterval()
            {
                return this.ReadInt(StringResolver.Lookup(1061124250)).GetValueOrDefault();
            }

            /// <summary>
            /// Absent gives 2; a present value is returned as is, including 0.
            /// </summary>
            int IPanelSettings.GetMaxRecords()
            {
                int? value = this.ReadInt(StringResolver.Lookup(1061124342));
                if (!value.HasValue)
                {
                    return 2;
                }

                return value.GetValueOrDefault();
            }

            bool IPanelSettings.IsAutoSync()
            {
                return this.ReadBool(StringResolver.Lookup(1061124333)).GetValueOrDefault();
            }

            bool IPanelSettings.IsLogging()
            {
                return this.ReadBool(StringResolver.Lookup(1061124290)).GetValueOrDefault();
            }

            bool? IPanelSettings.GetDuplexMode()
            {
                return this.ReadDuplexMode();
            }

            /// <summary>
            /// 1 means true and 2 means false. 0, any other number and an absent value all give
            /// null.
            /// </summary>
            private bool? ReadDuplexMode()
            {
                int? value = this.ReadInt(StringResolver.Lookup(1061124415));
                if (!value.HasValue)
                {
                    return null;
                }

                switch (value.Value)
                {
                    case 0:
                        return null;
                    case 1:
                        return true;
                    case 2:
                        return false;
                    default:
                        return null;
                }
            }

            /// <summary>
            /// Only properties whose status is Valid are read; every other status gives null rather
            /// than throwing.
            /// </summary>
            private int? ReadInt(string name)
            {
                if (this.settings.GetPropertyStatus(name, 0) != PropertyStatus.Valid)
                {
                    return null;
                }

                return (int)this.settings.GetProperty(name, 0, typeof(int));
            }

            /// <summary>
            /// Same status rule as ReadInt, but for booleans.
            /// </summary>
            private bool? ReadBool(string name)
            {
                if (this.settings.GetPropertyStatus(name, 0) != PropertyStatus.Valid)
                {
                    return null;
                }

                return (bool)this.settings.GetProperty(name, 0, typeof(bool));
            }
        }

        #endregion
    }
}
