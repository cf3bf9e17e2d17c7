// Joined from EvteTix 014 (PanelConnection.cs) into the IXRIREL family, with the members IXRIREL's plug-in (001) calls: the
// constructor takes the panel id and the events (which give the failure log, translator and cipher), BeginAcceptConnection a
// fast flag; the upload, panel-master synchronization and log upload run on the job-step framework joined from 014
// (src/PanelJob.Framework.cs and its steps).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using Ace;
using Ace.Ats;
using IXRIREL.Config;
using IXRIREL.Panel.Connection.Probe;
using IXRIREL.Panel.Connection.Synchronization;
using IXRIREL.Utilities;
using UdPluginApi.Utilities;
using ZalvaRel.Extensions;

namespace IXRIREL.Panel.Connection
{
    /// <summary>
    /// Class for BraleNixPanel management.
    /// </summary>
    public partial class PanelConnection: IDisposable, IConnectionStateListener, IListener, IEventListener, IActiveSystemControl
    {
        private DownloadOperation.DownloadOptions mode;

        private readonly IMessageFactory messageFactory = MessageFactoryProvider.GetPrimaryFactory();

        private readonly Ace.Ats.BraleNixPanel panel = new Ace.Ats.BraleNixPanel();
        private readonly ConnectionGuard transaction = new ConnectionGuard();
        private readonly IPanelConnectionEvents connectionEvents;

        /// <summary>
        /// Configuration: Prefer panel's dates.
        /// </summary>
        private readonly int preferDeviceDateTime;

        /// <summary>
        /// Configuration: Allow the local modem to use real phone number for this panel.
        /// </summary>
        private readonly bool allowRealModem;

        /// <summary>
        /// Configuration: Allow the local modem to use simulated phone number for this panel.
        /// </summary>
        private readonly bool allowVirtualModem;

        /// <summary>
        /// Configuration: Allow the system to use real phone numbers when operating real modem.
        /// </summary>
        private readonly bool preferRealModem;

        /// <summary>
        /// Configuration: Communication timeout in milliseconds.
        /// </summary>
        private readonly int communicationTimeout;

        /// <summary>
        /// Configuration: Number retries before timeout.
        /// </summary>
        private readonly int communicationRetriesBeforeTimeout;

        /// <summary>
        /// Panel identification from the database.
        /// </summary>
        private int panelId;

        /// <summary>
        /// Information about the panel identification, model and capabilities.
        /// </summary>
        private DeviceDiscoveryData deviceDiscoveryData;

        private MessageKeyCache responseHandler;

        /// <summary>
        /// Panel's timezone information.
        /// </summary>
        private AtsTimeZoneInfo panelTimeZoneInfo;

        private int timeOffset;
        private PanelState panelState;
        private ConnectionOperation activeOperation;
        private int sendRetries;
        private int sendTimeout;
        private IMessage networkVerificationMessage;

        /// <summary>
        /// Flags describing limitations on a connection.
        /// </summary>
        private ConnectionFlags connectionFlags;

        private bool isDisposed;
        private readonly IUdFailureLog failureLog;
        private readonly IValueTranslator valueTranslator;
        private readonly IUdPocketCipher pocketCipher;

        private readonly int encryptionRetryTimeout;
        private readonly int encryptionRetryOperationTimeout;
        private bool disconnectPending;

        [Flags]
        public enum ConnectionFlags
        {
            None = 0x00,

            RealModem = 0x0001,
            VirtualModem = 0x0002,

            // The plug-in's (010) flags for the link: none by default, and the low-speed links.
            Default = None,
            ReliableLowSpeed = 0x0004,
            UnreliableLowSpeed = 0x0008
        }

        /// <summary>
        /// Create BraleNixPanel management.
        /// </summary>
        /// <param name="panelId">Panel identification from the database.</param>
        /// <param name="connectionEvents">Connection events implemented by the application; the failure log, value
        /// translator and pocket cipher are read from it (IXRIREL's form of the constructor).</param>
        public PanelConnection(int panelId, IPanelConnectionEvents connectionEvents)
        {
            this.failureLog = connectionEvents.FailureLog;
            this.valueTranslator = connectionEvents.ValueTranslator;
            this.pocketCipher = connectionEvents.PocketCipher;

            this.panelId = panelId;
            this.connectionEvents = connectionEvents;

            // Construct limits on supported panels with protocol messages.
            panel.EventMessageFactory = messageFactory;
            panel.AddListener(this);

            // Define transfer timeout.
            communicationTimeout = connectionEvents.ReadConfigurationSetting("UDSbralenix-Downloader", 20000);

            // Define prefer panel's timestamp.
            preferDeviceDateTime = connectionEvents.ReadConfigurationSetting("UDSbralenix-PreferDeviceDateTime", 0);

            // Define priority for real or virtual phone numbers.
            allowRealModem = connectionEvents.ReadConfigurationSetting("UDSbralenix-AllowRealModem", 0) != 0;
            allowVirtualModem = connectionEvents.ReadConfigurationSetting("UDSbralenix-AllowVirtualModem", 0) != 0;
            communicationRetriesBeforeTimeout = connectionEvents.ReadConfigurationSetting("UDSbralenix-RetriesBeforeTimeout", 4);
            preferRealModem = connectionEvents.ReadConfigurationSetting("UDSbralenix-PreferRealModem", 0) != 0;

            // Clamped from below: a configured value under 40000 ms is raised to 40000, so the
            // setting can only lengthen this timeout, never shorten it.
            encryptionRetryTimeout = System.Math.Max(40000, connectionEvents.ReadConfigurationSetting("UDSbralenix-EncryptionRetryTimeout", 40000));
            // Clamped from below to 1800000 ms (30 minutes); a smaller configured value is ignored
            // and the floor is used.
            encryptionRetryOperationTimeout = System.Math.Max(1800000, connectionEvents.ReadConfigurationSetting("UDSbralenix-EncryptionRetryOperationTimeout", 1800000));
        }

        private static readonly RandomNumberGenerator prng = RandomNumberGenerator.Create();

        /// <summary>
        /// Change master encryption keys on the simulator.
        /// </summary>
        /// <param name="databaseConnection">Database connection to check update.</param>
        /// <param name="protocolVersion">Protocol version.</param>
        private void SetMasterEncryptionKeys(DbConnection databaseConnection, int protocolVersion)
        {
            // The simulator takes encryption flags only from protocol 4001 on; older protocols
            // skip the key update.
            if (protocolVersion < 4001) return;

            IMessage message = CreateMessage("Ats:GetPanelEncryptionKey");

            using (DbCommand command = databaseConnection.CreateCommand())
            {
                command.CommandText = "Select Aes, Prng, Transport From EncryptionKey_VW Where PanelId = @panelId";
                command.AddParameter("@panelId", DbType.Int32).Value = GetPanelId();

                command.Prepare();

                using (DbDataReader reader = command.ExecuteReader())
                {
                    // The return value of Read is not checked, so there must be an
                    // EncryptionKey_VW row for this panel or the reads below throw. A NULL flag is
                    // sent as false.
                    reader.Read();

                    int aesOrdinal = reader.GetOrdinal("Aes");
                    int prngOrdinal = reader.GetOrdinal("Prng");
                    int transportOrdinal = reader.GetOrdinal("Transport");

                    message.SetProperty("Aes", 0, !reader.IsDBNull(aesOrdinal) && reader.GetBoolean(aesOrdinal));
                    message.SetProperty("Prng", 0, !reader.IsDBNull(prngOrdinal) && reader.GetBoolean(prngOrdinal));
                    message.SetProperty("Transport", 0, !reader.IsDBNull(transportOrdinal) && reader.GetBoolean(transportOrdinal));
                }
            }

            SendSimulatorMessage(message);
        }

        /// <summary>
        /// Send a message to the simulator.
        /// </summary>
        /// <param name="message">Message to send.</param>
        /// <returns>Response.</returns>
        private IMessage SendSimulatorMessage(IMessage message)
        {
            // Simulator messages use a fixed 200 ms timeout with no retries.
            IAsyncResult asyncResult = panel.BeginSend(message, 200, 0, null, null);

            return panel.EndSend(asyncResult);
        }

        internal IUdFailureLog GetFailureLog()
        {
            return failureLog;
        }

        internal IValueTranslator GetValueTranslator()
        {
            return valueTranslator;
        }

        internal IUdPocketCipher GetPocketCipher()
        {
            return pocketCipher;
        }

        /// <summary>
        /// Device discovery result.
        /// </summary>
        public DeviceDiscoveryData Info => deviceDiscoveryData;

        internal AtsTimeZoneInfo GetTimeZoneInfo()
        {
            return panelTimeZoneInfo;
        }

        internal int GetTimeOffset()
        {
            return timeOffset;
        }

        internal int GetMaxRetries()
        {
            // Returns the PreferDeviceDateTime setting (default 0).
            return preferDeviceDateTime;
        }

        internal bool IsVirtualModemEnabled()
        {
            // Virtual modem use is allowed by either the per-connection flag or the configuration
            // setting.
            return ((connectionFlags & ConnectionFlags.VirtualModem) == ConnectionFlags.VirtualModem) || allowVirtualModem;
        }

        internal bool IsRealModemEnabled()
        {
            bool hasRealModem = (connectionFlags & ConnectionFlags.RealModem) == ConnectionFlags.RealModem;

            // A real modem is allowed by configuration, or by the connection flag unless
            // PreferRealModem is configured.
            return allowRealModem || (hasRealModem && !preferRealModem);
        }

        internal int GetResponseTimeout()
        {
            return communicationTimeout;
        }

        internal int GetMaxAttempts()
        {
            return communicationRetriesBeforeTimeout;
        }

        internal int GetMinPollInterval()
        {
            return encryptionRetryTimeout;
        }

        internal int GetMaxIdle()
        {
            return encryptionRetryOperationTimeout;
        }

        /// <summary>
        /// Each definition lookup needs discovery data from a completed connection. A model or
        /// variant with no definition throws NotImplementedException.
        /// </summary>
        internal string GetSynchronizationDefinition2()
        {
            // Define synchronization definition.
            string model = deviceDiscoveryData.Model;
            string definition = PanelModelData.ValueOf(model).GetSynchronizationDefinition(deviceDiscoveryData.Version);

            if (definition == null) throw new NotImplementedException();

            return definition;
        }

        internal ConnectionOperation GetActiveOperation()
        {
            return activeOperation;
        }

        internal int GetPanelId()
        {
            return panelId;
        }

        // The log upload's SQL and parameter names (LogUploadOperation, joined from EvteTix 014), which no part
        // declares: its statements are read by name from an embedded "<name>.sql"; none is in the tree.
        internal const string PanelIdName = "@panelId";

        internal const string CountLimit = "@countLimit";

        internal static string GetSql(string name)
        {
            return CultureResources.GetFormatedSql(name + ".sql", 0);
        }

        /// <summary>
        /// These three are null until the network-info query succeeds, and again after a disconnect
        /// or an encryption reset.
        /// </summary>
        internal int? GetUserInfoNumber()
        {
            return (int?)networkVerificationMessage?.GetProperty("Protocol", 0, typeof(int));
        }

        /// <summary>
        /// Connection information name.
        /// </summary>
        public string UserInfoName => (string)networkVerificationMessage?.GetProperty("UserName", 0, typeof(string));

        internal int? GetUserInfoCount()
        {
            return (int?)networkVerificationMessage?.GetProperty("ReconnectCount", 0, typeof(int));
        }

        internal MessageKeyCache GetResponseHandler()
        {
            return responseHandler;
        }

        internal bool IsDisconnectPendingState()
        {
            return disconnectPending;
        }

        internal void SetDisconnectPending(bool pending)
        {
            disconnectPending = pending;
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        #region IConnectionStateListener implementation

        /// <summary>
        /// A close that was not announced through SetDisconnectPending is reported to the
        /// application as a timeout. This happens on the thread pool so this listener callback does
        /// not block.
        /// </summary>
        void IConnectionStateListener.ConnectionState(ISender sender, bool open)
        {
            if (open == false && IsDisconnectPendingState() == false)
            {
                ZalvaRel.Utilities.FireAndForget(GetFailureLog(), "Async-DisconnectMessage", SendMessageCallback, null);
            }

            try
            {
                // Exchange access not to allow command and control signals.
                ContextBase current = Interlocked.Exchange(ref activeOperation, null) as ContextBase;

                // Release command and control.
                if (current != null)
                {
                    current.Stop();
                }

                DisablePing(open);
            }
            catch (ObjectDisposedException exception)
            {
                if (GetFailureLog().LogOn)
                {
                    GetFailureLog().Write(string.Format(CultureInfo.InvariantCulture, Resources.Log_Described_CaughtExceptionFormat, sender, open, exception));
                }
            }
        }

        private void SendMessageCallback(object state)
        {
            connectionEvents.CommunicationTimeout(CultureResources.GetString("InvalidPinTimeoutMessage"));
        }

        #endregion

        #region IEventListener implementation

        /// <summary>
        /// Unsolicited messages are claimed only while an operation is active and only when that
        /// operation finds them relevant; otherwise they go to other listeners.
        /// </summary>
        bool IEventListener.Received(ISender sender, IMessage message)
        {
            ConnectionOperation operation = activeOperation;

            if (operation == null)
            {
                return false;
            }

            return operation.IsRelevant(message);
        }

        #endregion

        #region Protocol communications members

        /// <summary>
        /// Bind communication channel to the ATS panel.
        /// </summary>
        /// <param name="connection">Communication channel to the device.</param>
        public void BindConnection(ICommunicationChannel connection)
        {
            SetDisconnectPending(false);

            // Open protocol communications with specific connector.
            panel.Open(connection, false);
        }

        /// <summary>
        /// Begin asynchronous connection acceptance.
        /// </summary>
        /// <param name="timeout">Timeout for each retry.</param>
        /// <param name="retries">Number of retries if timeout.</param>
        /// <param name="fast">A reliable link of at most 115200 (IXRIREL's form of the connection flags: the
        /// plug-in passes no modem flags).</param>
        /// <param name="accept">Accept identification found on panel.</param>
        /// <param name="completed">Completion procedure.</param>
        /// <param name="state">The object passed to the completion procedure.</param>
        /// <returns>Asynchronous result.</returns>
        public IAsyncResult BeginAcceptConnection(int timeout, int retries, bool fast, Action<DeviceDiscoveryData> accept, AsyncCallback completed, object state)
        {
            // The flags stay on the instance after the accept completes, and the modem checks keep
            // using them.
            this.connectionFlags = fast ? ConnectionFlags.ReliableLowSpeed : ConnectionFlags.None;

            AcceptConnectionResult asyncResult = new AcceptConnectionResult(this, timeout, retries, accept, completed, state);

            asyncResult.Start();

            return asyncResult;
        }

        /// <summary>
        /// Conclude an asynchronous connection acceptance.
        /// </summary>
        /// <param name="result">Object holding the state of an asynchronous operation.</param>
        public void EndAcceptConnection(IAsyncResult result)
        {
            // A null result raises NullReferenceException, and a result not made by
            // BeginAcceptConnection raises ArgumentException.
            if (result == null) throw new NullReferenceException();

            if (result is AcceptConnectionResult == false) throw new ArgumentException();

            AcceptConnectionResult asyncResult = result as AcceptConnectionResult;

            asyncResult.EnsureCompleted();
        }

        /// <summary>
        /// Notify the ATS panel that connection between the meter read configuration and the panel
        /// is cancelled.
        /// </summary>
        /// <exception cref="InvalidOperationException">SubSystem already exists.</exception>
        [SuppressMessage("Microsoft.Reliability", "CA2000:Dispose objects before losing scope", Justification = "No other solution available.")]
        public void Disconnect()
        {
            // Disconnecting is refused while any operation is attached; such an operation has to
            // be detached or stopped first.
            if (activeOperation != null)
            {
                throw new InvalidOperationException("Command and Control subsystem was instantiated.");
            }

            // If bound connection to the ATS panel, then disconnect.
            if (panel.Channel != null)
            {
                ConnectionPhase phase = ConnectionPhase.None;

                try
                {
                    // The guard lets only one phase change run at a time. The phase must be Ready,
                    // or the connection is reported busy.
                    phase = transaction.Enter(ConnectionPhase.Disconnecting);

                    // Check first.
                    EnsurePhaseAccepted(phase);

                    // Disable ping.
                    panel.PingSettings = PingSettings.Disabled;

                    // Forget device information.
                    deviceDiscoveryData = null;
                    panelTimeZoneInfo = null;
                    panelState = null;
                    responseHandler = null;

                    timeOffset = 0;

                    // Send disconnect message to the panel.
                    IMessage message = CreateMessage("Ats:Disconnect");

                    // Sent with zero retries, so a disconnect that gets no answer costs one
                    // timeout at most.
                    IAsyncResult asyncResult = panel.BeginSend(message, sendTimeout, 0, null, null);

                    try
                    {
                        panel.EndSend(asyncResult);
                    }
                    catch (TimeoutException exception)
                    {
                        if (GetFailureLog().LogOn)
                        {
                            GetFailureLog().Write(string.Format(CultureInfo.InvariantCulture, Resources.Log_PanelDisconnectMessage_TimeoutFormat, exception));
                        }

                        // Disconnect.
                        connectionEvents.CommunicationTimeout(null);
                    }
                    catch (Exception exception)
                    {
                        if (GetFailureLog().LogOn)
                        {
                            GetFailureLog().Write(string.Format(CultureInfo.InvariantCulture, Resources.Log_PanelDisconnectMessageFormat, exception));
                        }
                    }
                }
                finally
                {
                    // The channel is closed and the guard unlocked only when Exit confirms that
                    // this call owns the Disconnecting phase. This also runs when
                    // EnsurePhaseAccepted threw.
                    if (transaction.Exit(ConnectionPhase.Disconnecting, phase))
                    {
                        panel.Close();

                        transaction.Unlock(ConnectionPhase.Disconnecting);
                    }
                }
            }
        }

        /// <summary>
        /// Drop the protocol connection from the ATS panel.
        /// </summary>
        public void DropConnection()
        {
            // A hard drop: no disconnect message is sent, all cached panel state is forgotten and
            // the encryption key is cleared. A panel that is already disposed is only logged.
            try
            {
                // If bound connection to the ATS panel, then disconnect.
                if (panel.Channel != null)
                {
                    // Exchange access not to allow command and control signals.
                    Interlocked.Exchange(ref activeOperation, null);

                    panel.Close();
                    panel.PingSettings = PingSettings.Disabled;

                    deviceDiscoveryData = null;
                    panelTimeZoneInfo = null;
                    timeOffset = 0;
                    panelState = null;
                    networkVerificationMessage = null;
                    responseHandler = null;
                    panel.SetEncryptionKey(null);
                }
            }
            catch (ObjectDisposedException exception)
            {
                if (GetFailureLog().LogOn)
                {
                    GetFailureLog().Write(string.Format(CultureInfo.InvariantCulture, Resources.Log_DropConnection_CaughtExceptionFormat, exception));
                }
            }
        }

        internal void ClearCommunicationTimeout()
        {
            // An empty message clears the application's timeout state, while null used elsewhere
            // reports a timeout.
            connectionEvents.CommunicationTimeout(string.Empty);
        }

        /// <summary>
        /// Set the Ping settings for this connection.
        /// </summary>
        /// <param name="pingSettings">The new values for the Ping settings.</param>
        /// <returns>The previous values for the Ping settings.</returns>
        internal PingSettings SwapPingSettings(PingSettings pingSettings)
        {
            PingSettings previous = panel.PingSettings;

            panel.PingSettings = pingSettings;

            return previous;
        }

        /// <summary>
        /// Create protocol message builder.
        /// </summary>
        /// <param name="id">Protocol message identification.</param>
        /// <returns>Protocol message builder.</returns>
        internal IMessageBuilder CreateMessageBuilder(string id)
        {
            return AdvancedControlPanel.CreateMessageBuilder(messageFactory, id);
        }

        /// <summary>
        /// The active operation's value is preferred; the factory default is used when there is no
        /// operation or it returns null.
        /// </summary>
        internal object GetPropertyValue(string name, object interested)
        {
            // First access to the command and control.
            ConnectionOperation operation = activeOperation;

            if (operation != null)
            {
                object result = operation.TryGetProperty(name, interested);

                if (result != null)
                {
                    return result;
                }
            }

            return messageFactory.GetProperty(name, 0, interested);
        }

        /// <summary>
        /// Verify that the panel configuration appears to be reasonable.
        /// </summary>
        /// <param name="verifyPanelCode">true, Verify the read session pin code with the original when true, default is false.</param>
        /// <param name="isReadConfiguration">true, Verify the read configuration or false for database information only.</param>
        internal void VerifyConfigurationOptions(bool verifyPanelCode, bool isReadConfiguration)
        {
            connectionEvents.VerifyConfiguration(deviceDiscoveryData, activeOperation.ReportFault, verifyPanelCode, isReadConfiguration);
        }

        internal void StartBackgroundSend(bool forceRestart)
        {
            // The ping change runs on the thread pool; forceRestart selects the default settings,
            // otherwise ping is disabled.
            WaitCallback pingConnection = delegate
            {
                try
                {
                    panel.PingSettings = forceRestart ? PingSettings.Default : PingSettings.Disabled;
                }
                catch (ObjectDisposedException exception)
                {
                    if (GetFailureLog().LogOn)
                    {
                        GetFailureLog().Write(string.Format(CultureInfo.InvariantCulture, Resources.Log_PingConnection_CaughtExceptionFormat, exception));
                    }
                }
            };

            ZalvaRel.Utilities.FireAndForget(GetFailureLog(), "Async-EnablePingConnection", pingConnection, null);
        }

        /// <summary>
        /// Only one operation can be attached at a time; attaching while another is active throws
        /// and leaves the first one in place.
        /// </summary>
        internal void AttachOperation(ConnectionOperation value)
        {
            if (Interlocked.CompareExchange(ref activeOperation, value, null) != null)
            {
                throw new InvalidOperationException("Existing command and control was found.");
            }
        }

        /// <summary>
        /// Detaching succeeds when the value was attached or when nothing is attached. It throws
        /// only when a different operation is active, which is then left in place.
        /// </summary>
        internal void DetachOperation(ConnectionOperation value)
        {
            ConnectionOperation actual = Interlocked.CompareExchange(ref activeOperation, null, value);

            if (!ReferenceEquals(actual, value) && (actual != null))
            {
                throw new InvalidOperationException("Invalid command and control was removed from running state.");
            }
        }

        /// <summary>
        /// Built on first use, which costs a round trip to the panel. Concurrent first calls may
        /// each query, but only the first result is stored; the others still return their own copy.
        /// forceCreate always queries again and overwrites the stored state.
        /// </summary>
        internal PanelState GetPanelInfo(bool forceCreate)
        {
            PanelState current = panelState;

            if (current == null)
            {
                current = new PanelProbeInfo(this);

                Interlocked.CompareExchange(ref panelState, current, null);
            }
            else if (forceCreate)
            {
                current = new PanelProbeInfo(this);

                panelState = current;
            }

            return current;
        }

        internal AtsRasDevice CreateRasDevice(int outputAddress)
        {
            return new AtsRasDevice(panel, outputAddress);
        }

        internal AtsDgpDevice CreateDgpDevice(int outputAddress)
        {
            return new AtsDgpDevice(panel, outputAddress);
        }

        internal IAsyncResult BeginSendOnSender(ISender connector, IMessage message, AsyncCallback callback, object state)
        {
            // One extra second is allowed over the normal send timeout for sends through a given
            // connector.
            return connector.BeginSend(message, sendTimeout + 1000, sendRetries, callback, state);
        }

        /// <summary>
        /// Setup security and exchange access code.
        /// </summary>
        /// <param name="permissions">Requested command privileges.</param>
        /// <param name="privileges">Requested administrative privileges.</param>
        /// <param name="resource">Faulty resource identification.</param>
        internal void ConnectWithOptions(ConnectOptions permissions, ConnectOptions privileges, string resource)
        {
            List<Exception> exceptions = new List<Exception>();

            // Retrieve pin code.

            string pinCode = connectionEvents.GetPin(error => exceptions.Add(error));

            IMessage message = CreateMessage("Ats:ChangeAccess");

            // Prepare message.

            try
            {
                message.SetProperty("PinCode", 0, pinCode);
            }
            catch (Exception exception)
            {
                // A PIN the message rejects is logged, reported to the active operation and raised
                // as a connect failure; activeOperation must be attached before this is called.
                if (GetFailureLog().LogOn)
                {
                    GetFailureLog().Write(string.Format(CultureInfo.InvariantCulture, Resources.Log_PrivilegesAccessForbiddenFormat, permissions, privileges, resource, exception));
                }

                activeOperation.ReportFault(exception);

                throw new NoAccessOnConnectException(CultureResources.GetString(resource), exception);
            }

            message.SetProperty("Download", 0, (((permissions | privileges) & ConnectOptions.Download) != 0));
            message.SetProperty("Upload", 0, (((permissions | privileges) & ConnectOptions.Upload) != 0));

            message.SetProperty("LogRead", 0, (((permissions | privileges) & ConnectOptions.LogRead) != 0));

            message.SetProperty("Control", 0, (((permissions | privileges) & ConnectOptions.Control) != 0));

            message.SetProperty("Diagnostics", 0, (((permissions | privileges) & ConnectOptions.Diagnostics) != 0));

            message.SetProperty("Monitor", 0, (((permissions | privileges) & ConnectOptions.Monitor) != 0));

            // A firmware upgrade forces user mode on. Otherwise user mode is set to false only
            // when the message has no value assigned for it yet.
            if ((permissions & ConnectOptions.FirmwareUpgrade) != 0)
            {
                message.SetProperty("Set_UserMode", 0, true);
            }
            else if (message.GetPropertyStatus("Set_UserMode", 0) != PropertyStatus.Assigned)
            {
                message.SetProperty("Set_UserMode", 0, false);
            }

            // Defaults are applied only when the factory has not already assigned an access code,
            // so an assigned value is left untouched.
            if (message.GetPropertyStatus("AccessCode", 0) != PropertyStatus.Assigned)
            {
                message.SetProperty("AccessCode", 0, 1);
                message.SetProperty("Command", 0, 0x85);
            }

            // The session key is renegotiated unless SkipChangeEncryption is set. This needs
            // deviceDiscoveryData to be present already, from an earlier connection step.
            if ((permissions & ConnectOptions.SkipChangeEncryption) != ConnectOptions.SkipChangeEncryption)
            {
                byte[] key = connectionEvents.GetMasterEncryptionKey(deviceDiscoveryData.EncryptionMode);

                if (key != null)
                {
                    // The connect path waits here until the session-key exchange finishes before
                    // sending the access change. WaitForKeyTransfer then rethrows any failure from
                    // the exchange.
                    ManualResetEvent completedEvent = new ManualResetEvent(false);

                    // Constructed with isConfirmed true, so a failed exchange does not clear the
                    // panel's current encryption key.
                    KeyTransferResult keyTransfer = new KeyTransferResult(this, true, key.Length, asyncResult => completedEvent.Set(), null);

                    keyTransfer.StartKeyTransfer();

                    completedEvent.WaitOne();

                    keyTransfer.WaitForKeyTransfer();
                }
            }

            IAsyncResult sendResult = null;

            try
            {
                MessageSerializer.Validate(message);

                sendResult = panel.BeginSend(message, sendTimeout, sendRetries, null, null);
            }
            catch (Exception exception)
            {
                if (GetFailureLog().LogOn)
                {
                    GetFailureLog().Write(string.Format(CultureInfo.InvariantCulture, Resources.Log_PrivilegesAccessForbiddenFormat, permissions, privileges, resource, exception));
                }

                activeOperation.ReportFault(exception);

                throw new NoAccessOnConnectException(CultureResources.GetString(resource), exception);
            }

            try
            {
                panel.EndSend(sendResult);
            }
            catch (TimeoutException exception)
            {
                if (GetFailureLog().LogOn)
                {
                    GetFailureLog().Write(string.Format(CultureInfo.InvariantCulture, Resources.Log_PrivilegesAccessTimeoutFormat, permissions, privileges, resource, exception));
                }

                connectionEvents.CommunicationTimeout(null);

                throw;
            }
            catch (AtsFaultException exception)
            {
                if (GetFailureLog().LogOn)
                {
                    GetFailureLog().Write(string.Format(CultureInfo.InvariantCulture, Resources.Log_PrivilegesAccessFaultFormat, permissions, privileges, resource, exception));
                }

                switch (exception.Code)
                {
                    // Fault code 2 is handled by replaying the errors collected while the PIN was
                    // retrieved into the active operation's fault report before failing. Code 65
                    // maps to its own fault resource; any other code is rethrown unchanged.
                    case 2:
                        foreach (Exception pinError in exceptions)
                        {
                            activeOperation.ReportFault(pinError);
                        }

                        throw new NoAccessOnConnectException(CultureResources.GetString(resource), exception);

                    case 65:
                        throw new NoAccessOnConnectException(CultureResources.GetString(PanelFaults.GetResourceName(65)), exception);

                    default:
                        throw;
                }
            }

            IMessage deviceInfoMessage = ProbePanel.CreateProbeRequest();
            IMessage discoveryMessage = EndSendRequest(BeginSendRequest(deviceInfoMessage, null));

            // Store device information.

            deviceDiscoveryData = ProbePanel.ReadDeviceDiscoveryData(discoveryMessage);
            deviceDiscoveryData.SetCustomIdentifier(ProbePanel.ReadOptionalText(EndSendRequest(BeginSendRequest(ProbePanel.CreateStatusRequest(), null))));
            deviceDiscoveryData.SetProtocol(ProbePanel.ReadProtocol(EndSendRequest(BeginSendRequest(ProbePanel.CreateQueryProtocol(), null))));

            // Store timezone information.

            panelTimeZoneInfo = ProbePanel.ReadTimeZoneInfo(discoveryMessage);

            // Store connection information.

            IAsyncResult verificationResult = BeginSendRequest(CreateMessage("Ats:QueryNetworkInfo"), null);

            // If the network-info query faults, the connection is kept without verification data
            // and the access checks below are skipped. This holds unless Diagnostics access was
            // requested, in which case the fault is passed on.
            try
            {
                networkVerificationMessage = EndSendRequest(verificationResult);
            }
            catch (AtsFaultException)
            {
                networkVerificationMessage = null;

                if ((permissions & ConnectOptions.Diagnostics) != ConnectOptions.Diagnostics)
                {
                    return;
                }

                throw;
            }

            // Verify access rights.

            bool denied = true;

            if (((permissions & ConnectOptions.Upload) == 0 || (bool)networkVerificationMessage.GetProperty("GrantedUpload", 0, typeof(bool)))
                && ((permissions & ConnectOptions.Download) == 0 || (bool)networkVerificationMessage.GetProperty("GrantedDownload", 0, typeof(bool)))
                && ((permissions & ConnectOptions.LogRead) == 0 || (bool)networkVerificationMessage.GetProperty("GrantedLogRead", 0, typeof(bool)))
                && ((permissions & ConnectOptions.Control) == 0 || (bool)networkVerificationMessage.GetProperty("GrantedControl", 0, typeof(bool)))
                && ((permissions & ConnectOptions.Diagnostics) == 0 || (bool)networkVerificationMessage.GetProperty("GrantedDiagnostics", 0, typeof(bool))))
            {
                denied = (permissions & ConnectOptions.Monitor) != 0 && !(bool)networkVerificationMessage.GetProperty("GrantedMonitor", 0, typeof(bool));
            }

            // On denial the session is dropped and encryption renegotiated before the error is
            // raised, so the channel does not stay open with the requested access.
            if (denied)
            {
                // Release all access and report the fault.

                ResetEncryption();

                UnauthorizedAccessException inner = new UnauthorizedAccessException();

                activeOperation.ReportFault(inner);

                throw new NoAccessOnConnectException(CultureResources.GetString(resource), inner);
            }
        }

        /// <summary>
        /// Sends a disconnect to drop the granted access, clears the local key, and then
        /// renegotiates the session key for the current encryption mode. A fault reply to the
        /// disconnect is ignored, but a timeout is reported and rethrown.
        /// </summary>
        internal void ResetEncryption()
        {
            IAsyncResult asyncResult = panel.BeginSend(CreateMessage("Ats:Disconnect"), sendTimeout, 0, null, null);

            networkVerificationMessage = null;

            try
            {
                panel.EndSend(asyncResult);
            }
            catch (TimeoutException exception)
            {
                if (GetFailureLog().LogOn)
                {
                    GetFailureLog().Write(string.Format(CultureInfo.InvariantCulture, Resources.Log_RealseSecurityTimeoutFormat, exception));
                }

                connectionEvents.CommunicationTimeout(null);

                throw;
            }
            catch (AtsFaultException)
            {
                // Not designed for exceptions.
            }

            // The key must be cleared before renegotiation so the new exchange does not run under
            // the old key.
            panel.SetEncryptionKey(null);

            // BeginSetEncryption returns null when the mode is None or no master key exists, so
            // there may be nothing to wait for.
            asyncResult = BeginSetEncryption(deviceDiscoveryData.EncryptionMode, null, null);

            if (asyncResult != null)
            {
                EndSetEncryption(asyncResult);
            }
        }

        internal IAsyncResult BeginSendRequest(IMessage message, AsyncCallback callback)
        {
            // The message doubles as the async state, which EndSendRequest depends on.
            MessageSendOperation asyncResult = new MessageSendOperation(GetFailureLog(), panel, message, sendTimeout, sendRetries, 0, callback, message);

            asyncResult.StartSending();

            return asyncResult;
        }

        internal IMessage EndSendRequest(IAsyncResult asyncResult)
        {
            // The request message travels as AsyncState so the reply can be validated against it.
            IMessage state = (IMessage)asyncResult.AsyncState;

            try
            {
                IMessage result = ((MessageSendOperation)asyncResult).EndSending();

                // A null reply is returned as is and skips validation.
                if (result == null)
                {
                    return null;
                }

                // Replies are checked against the request only once a response handler exists. A
                // mismatch or fault becomes an InvalidOperationException carrying both messages in
                // hex for diagnosis.
                MessageKeyCache handler = responseHandler;

                if (handler != null)
                {
                    switch (handler.Validate(state, result))
                    {
                        case ValidationResult.EncryptionIgnorableResponse:
                        case ValidationResult.EncryptionAcceptableResponse:
                        case ValidationResult.AcceptableResponse:
                            break;

                        case ValidationResult.EncryptionMismatch:
                        case ValidationResult.Fault:

                            string channelResponse = result.Info.Id;

                            InvalidOperationException exception = new InvalidOperationException(CultureResources.GetString("SevteTix.Connection_SendAsyncResult_Invalid"))
                            {
                                Data =
                                {
                                    { "Current", state.Info.Id },
                                    { "Hex", MessageSerializer.ToHexString(state) },
                                    { "ChannelResponse", channelResponse },
                                    { "ChannelResponseHex", MessageSerializer.ToHexString(result) },
                                    { "Aggregate", string.Join(", ", handler.GetKeys(state).ToArray()) }
                                }
                            };

                            throw exception;
                    }
                }

                return result;
            }
            catch (TimeoutException exception)
            {
                if (GetFailureLog().LogOn)
                {
                    GetFailureLog().Write(string.Format(CultureInfo.InvariantCulture, Resources.Log_SendToC_TimeoutFormat, asyncResult, exception));
                }

                connectionEvents.CommunicationTimeout(null);

                throw;
            }
            catch (AtsFaultException exception)
            {
                if (GetFailureLog().LogOn)
                {
                    GetFailureLog().Write(string.Format(CultureInfo.InvariantCulture, Resources.Log_SendTo_ExceptionFormat, asyncResult, exception));
                }

                exception.Data.Add("Current", state.Info.Id);
                exception.Data.Add("Hex", MessageSerializer.ToHexString(state));

                // Fault code 0 keeps the original exception; any other code is replaced by a new
                // exception with a localised message, which drops the Data entries added just
                // above.
                throw TranslateFault(exception);
            }
        }

        /// <summary>
        /// Send message to check connection and accept faults as exceptions.
        /// </summary>
        /// <param name="messageType">Message type number.</param>
        internal void SendCommand(int messageType)
        {
            // Probes the connection with a message of the given type; faults come back translated
            // by fault code.
            IMessage message = CreateMessage("Logs:GetMessage");
            MessageSendOperation operation = new MessageSendOperation(GetFailureLog(), panel, message, sendTimeout, sendRetries, messageType, null, null);

            operation.StartSending();

            try
            {
                operation.EndSending();
            }
            catch (TimeoutException exception)
            {
                if (GetFailureLog().LogOn)
                {
                    GetFailureLog().Write(string.Format(CultureInfo.InvariantCulture, Resources.Log_SendMessage_TimeoutFormat, messageType, exception));
                }

                connectionEvents.CommunicationTimeout(null);

                throw;
            }
            catch (AtsFaultException exception)
            {
                if (GetFailureLog().LogOn)
                {
                    GetFailureLog().Write(string.Format(CultureInfo.InvariantCulture, Resources.Log_SendMessage_ExceptionFormat, messageType, exception));
                }

                throw TranslateFault(exception);
            }
        }

        /// <summary>
        /// Create protocol message.
        /// </summary>
        /// <param name="id">Protocol message identification.</param>
        /// <returns>Protocol message.</returns>
        internal IMessage CreateMessage(string id)
        {
            return messageFactory.CreateMessage(id);
        }

        /// <summary>
        /// Code 0 gives a generic fault; any other code is looked up in PanelFaults for its
        /// localised message.
        /// </summary>
        internal static AtsFaultException CreateFaultException(int faultCode)
        {
            if (faultCode == 0)
            {
                return new AtsFaultException();
            }

            return new AtsFaultException(CultureResources.Format(PanelFaults.GetResourceName(faultCode), faultCode), faultCode);
        }

        private static AtsFaultException TranslateFault(AtsFaultException exception)
        {
            int faultCode = exception.Code;

            if (faultCode == 0)
            {
                return exception;
            }

            return CreateFaultException(faultCode);
        }

        #endregion

        #region Connection operations

        /// <summary>
        /// Define the identification on the connection.
        /// </summary>
        /// <param name="customIdentifier">Custom identifier value.</param>
        public void SetCustomIdentifier(string customIdentifier)
        {
            Info.SetCustomIdentifier(customIdentifier);
        }

        /// <summary>
        /// Installs the master key locally before the exchange, so the session-key messages travel
        /// encrypted with the master key. The result is null when no exchange is needed.
        /// </summary>
        private IAsyncResult BeginSetEncryption(EncryptionMode encryptionMethod, AsyncCallback callback, object state)
        {
            if (encryptionMethod != EncryptionMode.None)
            {
                byte[] key = connectionEvents.GetMasterEncryptionKey(encryptionMethod);

                if (key != null)
                {
                    panel.SetEncryptionKey(key);

                    KeyTransferResult asyncResult = new KeyTransferResult(this, false, key.Length, callback, state);

                    asyncResult.StartKeyTransfer();

                    return asyncResult;
                }
            }

            return null;
        }

        private int EndSetEncryption(IAsyncResult result)
        {
            return (result as KeyTransferResult).WaitForKeyTransfer();
        }

        private void EnsurePhaseAccepted(ConnectionPhase phase)
        {
            if (phase != ConnectionPhase.Ready)
            {
                throw new InvalidOperationException("Connection is busy.");
            }
        }

        /// <summary>
        /// Ping is disabled only when the channel closes and this object is not disposed.
        /// </summary>
        private void DisablePing(bool open)
        {
            if (open == false && isDisposed == false)
            {
                try
                {
                    panel.PingSettings = PingSettings.Disabled;
                }
                catch (ObjectDisposedException exception)
                {
                    if (GetFailureLog().LogOn)
                    {
                        GetFailureLog().Write(string.Format(CultureInfo.InvariantCulture, Resources.Log_DisablePingFormat, open, exception));
                    }
                }
            }
        }

        /// <summary>
        /// Asynchronous exchange of a session key with the panel, in three steps: send local random
        /// bytes, receive the panel's sample, then send the key change and confirm it. When
        /// isConfirmed is passed as true at construction, failure does not clear the encryption
        /// key.
        /// </summary>
        private sealed class KeyTransferResult : IAsyncResult
        {
            private readonly byte[] key;
            private readonly PanelConnection transition;
            private bool isConfirmed;
            private readonly AsyncCallback callback;
            private readonly object asyncState;
            private Exception exception;
            private ManualResetEvent asyncEvent;
            private bool isCompleted;
            private readonly Stopwatch watch = new Stopwatch();

            internal KeyTransferResult(PanelConnection value, bool isConfirmed, int length, AsyncCallback callback, object asyncState)
            {
                key = new byte[length];
                transition = value;
                this.isConfirmed = isConfirmed;
                this.callback = callback;
                this.asyncState = asyncState;
            }

            private IUdFailureLog GetFailureLog()
            {
                return transition.GetFailureLog();
            }

            internal void StartKeyTransfer()
            {
                ZalvaRel.Utilities.FireAndForget(GetFailureLog(), "Async-SetEncryption", GenerateRandom, null);
            }

            /// <summary>
            /// Blocks until the transfer ends, then rethrows any failure captured on the worker
            /// thread. On success it returns the round-trip time of the cipher-key change in
            /// milliseconds.
            /// </summary>
            internal int WaitForKeyTransfer()
            {
                if (isCompleted == false)
                {
                    GetWaitHandle().WaitOne();
                }

                if (exception != null)
                {
                    throw exception;
                }

                return (int)watch.ElapsedMilliseconds;
            }

            object IAsyncResult.AsyncState => asyncState;

            WaitHandle IAsyncResult.AsyncWaitHandle => GetWaitHandle();

            bool IAsyncResult.CompletedSynchronously => false;

            bool IAsyncResult.IsCompleted => isCompleted;

            /// <summary>
            /// The event is created lazily and published with CompareExchange, so two racing
            /// callers share one handle. It starts signalled when the transfer has already
            /// completed.
            /// </summary>
            private WaitHandle GetWaitHandle()
            {
                ManualResetEvent current = asyncEvent;

                if (current == null)
                {
                    current = new ManualResetEvent(isCompleted);

                    if (Interlocked.CompareExchange(ref asyncEvent, current, null) != null)
                    {
                        current = asyncEvent;
                    }
                    else if (isCompleted)
                    {
                        current.Set();
                    }
                }

                return current;
            }

            private void GenerateRandom(object state)
            {
                try
                {
                    // The request always carries 16 random bytes, but only key.Length / 2 of them
                    // are copied into the key, so a key longer than 32 bytes would make this
                    // BlockCopy throw.
                    byte[] data = new byte[16];

                    prng.GetBytes(data);

                    // The key is built in two halves: the first half comes from these local random
                    // bytes and the second from the panel's reply. For a 32-byte key, 16 bytes are
                    // local (the whole buffer) and 16 come from the "Sample" property.
                    int count = key.Length / 2;

                    Buffer.BlockCopy(data, 0, key, 0, count);

                    IMessage request = transition.CreateMessage("Ats:ChangeGenerator");

                    request.SetProperty("Url", 0, data);

                    transition.BeginSendRequest(request, MatchResponse);
                }
                catch (Exception exception)
                {
                    if (GetFailureLog().LogOn)
                    {
                        GetFailureLog().Write(string.Format(CultureInfo.InvariantCulture, Resources.Log_SetEncryption_GenerateExceptionFormat, exception));
                    }

                    ExceptionExtensions.PreserveStackTrace(exception);

                    this.exception = exception;

                    Complete();
                }
            }

            private void MatchResponse(IAsyncResult asyncResult)
            {
                try
                {
                    IMessage response = transition.EndSendRequest(asyncResult);

                    int count = key.Length / 2;
                    byte[] data = (byte[])response.GetProperty("Sample", 0, typeof(byte[]));

                    // The panel's sample fills the second half of the key at offset count. The
                    // reply must hold at least count bytes, or BlockCopy throws and the transfer
                    // completes with that exception.
                    Buffer.BlockCopy(data, 0, key, count, count);

                    IMessage request = transition.CreateMessage("Ats:ChangeCipherKey");

                    // Timing starts only when the cipher-key change is sent, so the elapsed
                    // milliseconds returned by WaitForKeyTransfer cover this last round trip
                    // alone.
                    watch.Start();

                    transition.BeginSendRequest(request, ConfirmResponse);
                }
                catch (Exception exception)
                {
                    if (GetFailureLog().LogOn)
                    {
                        GetFailureLog().Write(string.Format(CultureInfo.InvariantCulture, Resources.Log_SetEncryption_MatchExceptionFormat, asyncResult, exception));
                    }

                    ExceptionExtensions.PreserveStackTrace(exception);

                    this.exception = exception;

                    Complete();
                }
            }

            private void ConfirmResponse(IAsyncResult asyncResult)
            {
                watch.Stop();

                try
                {
                    transition.EndSendRequest(asyncResult);

                    // The local cipher switches to the new key only after the panel has
                    // acknowledged the change, so both ends change keys at the same step.
                    transition.panel.SetEncryptionKey(key);

                    // Marks success so Complete does not clear the encryption key again.
                    isConfirmed = true;

                    Complete();
                }
                catch (Exception exception)
                {
                    if (GetFailureLog().LogOn)
                    {
                        GetFailureLog().Write(string.Format(CultureInfo.InvariantCulture, Resources.Log_SetEncryption_ConfirmExceptionFormat, asyncResult, exception));
                    }

                    ExceptionExtensions.PreserveStackTrace(exception);

                    this.exception = exception;

                    Complete();
                }
            }

            /// <summary>
            /// Every path of the key transfer ends here exactly once, whether it succeeds or fails.
            /// isCompleted is written before the barrier so a waiter that creates its event later
            /// sees the completed state and starts it signalled.
            /// </summary>
            private void Complete()
            {
                isCompleted = true;

                Thread.MemoryBarrier();

                // Any transfer that did not reach confirmation leaves the channel unencrypted
                // rather than with a half-built key. ObjectDisposedException is ignored because
                // the panel may already be closed during shutdown.
                if (isConfirmed == false)
                {
                    try
                    {
                        transition.panel.SetEncryptionKey(null);
                    }
                    catch (ObjectDisposedException)
                    {
                    }
                }

                var completed = asyncEvent;

                if (completed != null)
                {
                    completed.Set();
                }

                // The callback runs after the wait handle is set, so EndSetEncryption can return
                // before the callback finishes. Exceptions from the callback are logged and not
                // passed on, because nothing above this thread-pool work would catch them.
                if (callback != null)
                {
                    try
                    {
                        callback(this);
                    }
                    catch (Exception exception)
                    {
                        if (GetFailureLog().LogOn)
                        {
                            GetFailureLog().Write(string.Format(CultureInfo.InvariantCulture, Resources.Log_SetEncryption_CompletionExceptionFormat, exception));
                        }
                    }
                }
            }
        }

        private sealed class PanelProbeInfo : PanelState
        {
            private readonly IMessage statusMessage;
            private readonly string customText;

            internal PanelProbeInfo(PanelConnection connection)
            {
                statusMessage = connection.EndSendRequest(connection.BeginSendRequest(connection.CreateMessage("Ats:QueryPanelEncryptionKey"), null));

                // Custom text is queried only from protocol 4000 on; failure is logged and leaves
                // it null instead of failing the probe.
                if (connection.Info.PanelVersion.Protocol >= 4000)
                {
                    try
                    {
                        customText = (string)connection.EndSendRequest(connection.BeginSendRequest(connection.CreateMessage("Ats:QueryCustomText"), null)).GetProperty("Text", 0, typeof(string));
                    }
                    catch (Exception exception)
                    {
                        if (connection.GetFailureLog().LogOn)
                        {
                            connection.GetFailureLog().Write(string.Format(CultureInfo.InvariantCulture, Resources.Log_ProbeCustomTextFormat, connection.deviceDiscoveryData.Model, connection.deviceDiscoveryData.Name, connection.deviceDiscoveryData.Version, exception));
                        }

                        customText = null;
                    }
                }
            }

            int PanelState.GetEncryptionLevel()
            {
                return ReadInteger("EncryptionLevel");
            }

            int PanelState.GetKeyIndex()
            {
                return ReadInteger("KeyIndex");
            }

            int PanelState.GetKeyCount()
            {
                return ReadInteger("KeyCount");
            }

            int PanelState.GetStatus()
            {
                return ReadInteger("Status");
            }

            bool PanelState.IsAesEnabled()
            {
                return ReadBoolean("Aes");
            }

            bool PanelState.IsPrngEnabled()
            {
                return ReadBoolean("Prng");
            }

            int PanelState.GetKeyLength()
            {
                return ReadInteger("KeyLength");
            }

            bool PanelState.IsTransportEnabled()
            {
                return ReadBoolean("Transport");
            }

            string PanelState.GetCustomText()
            {
                return customText;
            }

            /// <summary>
            /// Properties that are not Valid read as 0 or false instead of throwing.
            /// </summary>
            private int ReadInteger(string name)
            {
                if (statusMessage.GetPropertyStatus(name, 0) != PropertyStatus.Valid)
                {
                    return 0;
                }

                return (int)statusMessage.GetProperty(name, 0, typeof(int));
            }

            private bool ReadBoolean(string name)
            {
                if (statusMessage.GetPropertyStatus(name, 0) != PropertyStatus.Valid)
                {
                    return false;
                }

                return (bool)statusMessage.GetProperty(name, 0, typeof(bool));
            }
        }

        private sealed partial class AcceptConnectionResult : IAsyncResult
        {
            private readonly PanelConnection owner;
            private int timeout;
            private readonly int retries;
            private readonly Action<DeviceDiscoveryData> accept;
            private readonly AsyncCallback callback;
            private readonly object asyncState;
            private ConnectionPhase phase;
            private bool isCompleted;
            private Exception exception;
            private ManualResetEvent asyncEvent;
            private IMessage request;
            private IMessage response;
            private DeviceDiscoveryData discoveryData;
            private bool accepted;
            private readonly Stopwatch totalWatch = new Stopwatch();
            private readonly Stopwatch retryWatch = new Stopwatch();

            internal AcceptConnectionResult(PanelConnection owner, int timeout, int retries, Action<DeviceDiscoveryData> accept, AsyncCallback callback, object asyncState)
            {
                this.owner = owner;
                this.timeout = timeout;
                this.retries = retries;
                this.accept = accept;
                this.callback = callback;
                this.asyncState = asyncState;
                phase = ConnectionPhase.None;
                isCompleted = false;
                exception = null;
                accepted = false;
            }
        }

        private sealed partial class ConnectionGuard
        {
            private int state = 1;
        }
        #endregion

        #region Download

        /// <summary>
        /// Download configuration from the panel.
        /// </summary>
        /// <param name="databaseConnection">Destination connection.</param>
        /// <param name="progressIndicator">User interface to display download progress.</param>
        public void Download(IDbConnection databaseConnection, IUdProgressIndicator progressIndicator)
        {
            // Combines the simulator mode, if one was set, with full download and the download
            // record handler.
            DownloadOperation.DownloadOptions mode = (this.mode | DownloadOperation.DownloadOptions.Download | DownloadOperation.DownloadOptions.UseDownloadRecordHandler);

            DownloadOperation task = new DownloadOperation(databaseConnection, this, progressIndicator, mode);

            task.Start(null);

            // Keeps the task reachable until Start returns, so it is not collected while its work
            // is still running.
            GC.KeepAlive(task);
        }

        /// <summary>
        /// Download configuration from the panel.
        /// </summary>
        /// <param name="databaseConnection">Destination connection.</param>
        /// <param name="progressIndicator">User interface to display download progress.</param>
        public void DownloadWithoutUsers(IDbConnection databaseConnection, IUdProgressIndicator progressIndicator)
        {
            DownloadOperation task = new DownloadOperation(databaseConnection, this, progressIndicator, DownloadOperation.DownloadOptions.Download);

            task.Start(null);

            GC.KeepAlive(task);
        }
        #endregion

        #region Upload and Synchronization

        /// <summary>
        /// Upload configuration to the panel.
        /// </summary>
        /// <param name="databaseConnection">Source connection.</param>
        /// <param name="progressIndicator">User interface to display upload progress.</param>
        public void Upload(IDbConnection databaseConnection, IUdProgressIndicator progressIndicator)
        {
            DiagnosticPanelJob task = new DiagnosticPanelJob(databaseConnection, this, progressIndicator, true, connectionEvents.CommonUsers());

            task.Start(null);

            GC.KeepAlive(task);
        }

        /// <summary>
        /// Synchronize the whole configuration with the database.
        /// </summary>
        /// <param name="databaseConnection">Source connection.</param>
        /// <param name="progressIndicator">User interface to display synchronization progress.</param>
        public void SynchronizationPanelMaster(IDbConnection databaseConnection, IUdProgressIndicator progressIndicator)
        {
            DiagnosticPanelJob task = new DiagnosticPanelJob(databaseConnection, this, progressIndicator, false, connectionEvents.CommonUsers());

            task.Start(null);

            GC.KeepAlive(task);
        }

        /// <summary>
        /// Synchronize the whole configuration with the download.
        /// </summary>
        /// <param name="databaseConnection">Source connection.</param>
        /// <param name="progressIndicator">User interface to display synchronization progress.</param>
        public void SynchronizationDLMaster(IDbConnection databaseConnection, IUdProgressIndicator progressIndicator)
        {
            DownloadOperation task = new DownloadOperation(databaseConnection, this, progressIndicator, DownloadOperation.DownloadOptions.UseDownloadRecordHandler);

            task.Start(null);

            GC.KeepAlive(task);
        }

        /// <summary>
        /// Synchronize definitions to the panel.
        /// </summary>
        /// <param name="databaseConnection">Source connection.</param>
        /// <param name="progressIndicator">User interface to display synchronization progress.</param>
        public void SynchronizationDLMasterWithoutUsers(IDbConnection databaseConnection, IUdProgressIndicator progressIndicator)
        {
            DownloadOperation task = new DownloadOperation(databaseConnection, this, progressIndicator, DownloadOperation.DownloadOptions.None);

            task.Start(null);

            GC.KeepAlive(task);
        }

        #endregion

        #region Log

        /// <summary>
        /// Upload log to the database.
        /// </summary>
        /// <param name="databaseConnection">Source connection.</param>
        /// <param name="progressIndicator">User interface to display upload progress.</param>
        public void UploadLog(IDbConnection databaseConnection, IUdProgressIndicator progressIndicator)
        {
            LogUploadOperation task = new LogUploadOperation(databaseConnection, this, progressIndicator);

            task.Start(null);

            GC.KeepAlive(task);
        }

        #endregion

        #region Maintenance and control

        /// <summary>
        /// Change the master encryption keys.
        /// </summary>
        /// <param name="progressIndicator">User interface to display upload progress.</param>
        /// <param name="done">Call back when completed successfully.</param>
        /// <param name="passwords">Encryption passwords</param>
        public void ChangeMasterEncryptionKey(IUdProgressIndicator progressIndicator, Action done, params string[] passwords)
        {
            BuildRequestCommand technician = new BuildRequestCommand(this, progressIndicator, passwords);

            technician.Start(done);

            GC.KeepAlive(technician);
        }

        /// <summary>
        /// Change the account code.
        /// </summary>
        /// <param name="progressIndicator">User interface to display upload progress.</param>
        /// <param name="done">Call back when completed successfully.</param>
        /// <param name="accountCode">Account code.</param>
        public void ChangeAccountCode(IUdProgressIndicator progressIndicator, Action done, string accountCode)
        {
            AccountCodeChange technician = new AccountCodeChange(this, progressIndicator, accountCode);

            technician.Start(done);

            GC.KeepAlive(technician);
        }
        #endregion

        #region Synchronization

        /// <summary>
        /// Compare the panel configuration and database configuration.
        /// </summary>
        /// <param name="databaseConnection">Source connection for the panel configuration.</param>
        /// <param name="progressIndicator">User interface to display upload progress.</param>
        /// <returns>Synchronization difference.</returns>
        public IList<SynchronizeReport> SynchronizeReport(IDbConnection databaseConnection, IUdProgressIndicator progressIndicator)
        {
            IList<SynchronizeReport> report = null;

            SynchronizeOperation synchronizer = new SynchronizeOperation(databaseConnection, this, progressIndicator);

            // The report is set only by the completion delegate; if Start returns before that
            // delegate runs, null is returned.
            synchronizer.Start(delegate { report = synchronizer.Result; });

            return report;
        }
        #endregion

        #region Partial Download

        
        #endregion

        #region IActiveSystemControl

        bool IActiveSystemControl.IsActive => GetActiveControl(throwIfInactive: false) != null;

        /// <summary>
        /// Submit send commands to the panel.
        /// </summary>
        /// <typeparam name="T">Return type IDictionary of string and bool</typeparam>
        /// <param name="commands">Selected commands on the remote control</param>
        /// <returns>Result of the commands</returns>
        T IActiveSystemControl.BeginControl<T>(string[] commands)
        {
            return GetActiveControl(throwIfInactive: true).BeginControl<T>(commands);
        }

        /// <summary>
        /// Submit send commands to the panel.
        /// </summary>
        /// <typeparam name="T">Interface</typeparam>
        /// <param name="onOff">Selected commands on the remote control</param>
        /// <returns>Result of the commands</returns>
        T IActiveSystemControl.BeginControl<T>(int[] onOff)
        {
            return GetActiveControl(throwIfInactive: true).BeginControl<T>(onOff);
        }

        void IActiveSystemControl.RequestStatus(int outputType, int[] outputAddresses)
        {
            GetActiveControl(throwIfInactive: true).RequestStatus(outputType, outputAddresses);
        }

        /// <summary>
        /// Prepare to start retrieving output statuses from the panel.
        /// </summary>
        /// <param name="observer">Observer for panel status</param>
        void IActiveSystemControl.StartCommandAndControl(IPanelStatusObserver observer)
        {
            // A null observer restarts the operation already attached; if none is attached, this
            // throws NullReferenceException.
            ControlRegistry current = observer != null ? new ControlRegistry(this, observer, null) : GetActiveOperation() as ControlRegistry;

            current.Start();
        }

        /// <summary>
        /// Stop retrieving output statuses from the panel.
        /// </summary>
        void IActiveSystemControl.StopCommandAndControl()
        {
            ControlRegistry context = GetActiveControl(throwIfInactive: false);

            context?.Stop();
        }

        /// <summary>
        /// Schedule a reading of specified outputs.
        /// </summary>
        /// <param name="outputType">Type of output.</param>
        /// <param name="outputAddress">Output address.</param>
        /// <returns>Present output state.</returns>
        IDictionary<string, bool> IActiveSystemControl.UpdateDeviceStatus(int outputType, int outputAddress)
        {
            return GetActiveControl(throwIfInactive: true).BeginUpdateRequest(new[] { new KeyValuePair<int, int>(outputType, outputAddress) })[0];
        }

        /// <summary>
        /// Potential query current date and time on the panel.
        /// </summary>
        /// <returns>Present time off the panel.</returns>
        DateTime IActiveSystemControl.GetPanelDateTime()
        {
            return GetActiveControl(throwIfInactive: true).QueryPanelTime();
        }

        private ControlRegistry GetActiveControl(bool throwIfInactive)
        {
            ControlRegistry result = GetActiveOperation() as ControlRegistry;

            // An inactive control raises ArgumentNullException with the "NoPanel" message, so
            // control calls fail clearly and do not return null.
            if (result == null && throwIfInactive)
            {
                // Exception to block control commands for inactive controls.
                throw new ArgumentNullException(nameof(result), CultureResources.GetString("NoPanel"));
            }

            return result;
        }

        #endregion

        #region Tracing

        /// <summary>
        /// Trace outbound message.
        /// </summary>
        /// <param name="message">The message to be traced.</param>
        [Conditional("DEBUG")]
        internal void TraceRequest(IMessage message)
        {
        }

        /// <summary>
        /// Trace inbound message.
        /// </summary>
        /// <param name="message">The message to be traced.</param>
        [Conditional("DEBUG")]
        internal void TraceResponse(IMessage message)
        {
        }

        /// <summary>
        /// Trace connection state.
        /// </summary>
        [Conditional("DEBUG")]
        internal void TraceState()
        {
        }
        #endregion

        #region Private members

        /// <summary>
        /// Dispose object.
        /// </summary>
        /// <param name="disposing">True when called from Dispose.</param>
        private void Dispose(bool disposing)
        {
            // Runs once. The active operation is released before the panel is disposed so that the
            // disconnect can still be sent.
            if (disposing && (isDisposed == false))
            {
                isDisposed = true;

                ReleaseActiveOperation();

                panel.Dispose();
            }
        }

        /// <summary>
        /// Stops command and control first. If another operation is still attached, a single
        /// disconnect is sent with no retries, and failures are logged only.
        /// </summary>
        private void ReleaseActiveOperation()
        {
            ((IActiveSystemControl)this).StopCommandAndControl();

            // Left if operation before shutting down.

            if (GetActiveOperation() != null)
            {
                try
                {
                    panel.EndSend(panel.BeginSend(CreateMessage("Ats:Disconnect"), sendTimeout, 0, null, null));
                }
                catch (Exception exception)
                {
                    if (GetFailureLog().LogOn)
                    {
                        GetFailureLog().Write(string.Format(CultureInfo.InvariantCulture, Resources.Log_DisposeTimeout, exception));
                    }
                }
            }
        }
        #endregion
    }
}
