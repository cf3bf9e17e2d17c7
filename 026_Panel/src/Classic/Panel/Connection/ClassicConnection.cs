/*
 * Manages one connection to a Classic panel, from opening and probing the link to closing it.
 * OpenConnection first builds a UdProbeData from the settings that IPanelConnectionEvents
 * supplies, then creates and opens the AtsClassicPanel. It probes the panel, falling back to a
 * password open, and then reads the host-interface record, the firmware version and the account
 * codes. Once open, the class is the gateway that other code sends through: ExecuteMessage and
 * SendToDevice send request/reply pairs using the probed timeout and retries, PanelEventListener
 * forwards unsolicited messages to DispatchLiveEvent, and the upload and download methods hand
 * this connection to Program inside an ExecutionContext. Only one ConnectionJob can be bound as
 * the active operation at a time; it is swapped with Interlocked calls and is cleared when the
 * link drops. CloseConnection sends a disconnect with a bounded wait, then closes and releases the
 * panel, so the next open starts from a freshly built UdProbeData.
 */
using Classic.Config;
using Classic.Utilities;
using Classic.Utilities.Configuration;
using Ace;
using Ace.Ats;
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using UdPluginApi;
using UdPluginApi.Data;
using UdPluginApi.Framework;
using UdPluginApi.Utilities;
using ZalvaRel;
using ZalvaRel.Configuration;

namespace Classic.Panel.Connection
{
    public partial class ClassicConnection : Classic.Utilities.IPanelConnection, Ace.IConnectionStateListener, Ace.IListener, Classic.Utilities.IActiveSystemControl
    {
        /// <summary>
        /// Both helpers are fetched once from the events object in the constructor and are returned
        /// unchanged by the internal getters further down.
        /// </summary>
        private readonly UdPluginApi.IUdAccountValidatorHelper
                   accountValidatorHelper;
        private readonly UdPluginApi.Framework.IUdAuthorizationParametersHelper
                   authorizationHelper;

        /// <summary>
        /// Created once from the message driver and kept across reopenings; ReadHostInterfaceInfo
        /// replaces its Encoding on every open, based on the panel's language code.
        /// </summary>
        private readonly Ace.IMessageFactory
            messageFactory;
        /// <summary>
        /// Null until InitializePanel first runs, and null again after CloseConnection; most
        /// members use it without a null check, so they need an open connection.
        /// </summary>
        private Ace.Ats.AtsClassicPanel
            panel;
        /// <summary>
        /// Rebuilt from the current settings whenever InitializePanel runs on a closed connection;
        /// it supplies the timeout, retry count and ping settings for most sends made here.
        /// </summary>
        private ClassicConnection.UdProbeData
            probeData;
        private readonly IPanelConnectionEvents
            events;
        private readonly int
            panelId;
        /// <summary>
        /// Set by a successful InitializePanel and cleared by CloseConnection;
        /// OnConnectionStateChanged reports a communication timeout only while this is true.
        /// </summary>
        private bool
            isOpen;
        /// <summary>
        /// Tracks whether eventListener is attached to the panel, so EstablishConnection can detach
        /// it for the probe and attach it again exactly once.
        /// </summary>
        private bool
            isListening;
        /// <summary>
        /// Guards the assignment of liveEventListener in AddLiveEventListener.
        /// </summary>
        private readonly object
            listenerLock = new object();
        private Classic.Utilities.ILiveEventListener
            liveEventListener;
        private readonly ResourceDefinitionLoader
            definitionLoader;
        /// <summary>
        /// Set by SetLiveEventLog and read through EnabledLiveLog.
        /// </summary>
        private bool
            liveLogEnabled;
        private PanelEventListener
           eventListener;
        /// <summary>
        /// Parameter values passed to every ExecutionContext. InitializePanel clears it on every
        /// open, and ReadHostInterfaceInfo then adds one entry; without that clear, the Add would
        /// throw a duplicate-key exception on the second open.
        /// </summary>
        private readonly System.Collections.Generic.Dictionary<string, object>
            devices;
        private readonly UdPluginApi.Utilities.IUdFailureLog
            failureLog;
        private readonly UdPluginApi.Utilities.IUdPocketCipher
            pocketCipher;
        private string
            info;
        private string
            version;
        private string
            csAcc;
        private string
            systemAcc;
        /// <summary>
        /// Iterator pairs that UploadAll, DownloadAll and DownloadAllButUsers pass to the context
        /// as pending iterators; callers assign it through SelectedNode before making those calls.
        /// </summary>
        private System.Collections.Generic.KeyValuePair<string, IntegerIterator>[]
            selectedNode;
        private int
            walkTestStatus;
        /// <summary>
        /// Updated from the first parsed value of each live event in DispatchLiveEvent, before the
        /// listener receives the data.
        /// </summary>
        private int
            eventSourceZone;
        /// <summary>
        /// The single job bound to this connection; in this class it is changed only through
        /// Interlocked calls (bind, unbind, loss of link and DropConnection).
        /// </summary>
        private ConnectionJob
            activeOperation;
        private bool
            walkTestFailed;

        /// <summary>
        /// Nothing is opened here; the panel and the probe settings are created later by
        /// InitializePanel, so the connection is unusable until an OpenConnection call.
        /// </summary>
        public ClassicConnection(
           UdPluginApi.Utilities.IUdFailureLog failureLog,
           UdPluginApi.Utilities.IUdPocketCipher pocketCipher,
           Ace.IMessageDriver
                   msgDriver,
           int
                   panelID,
           IPanelConnectionEvents
                   events)
        {
            this.failureLog = failureLog;
            this.pocketCipher = pocketCipher;
            panelId = panelID;
            this.events = events;
            isOpen = false;
            isListening = false;
            devices = new System.Collections.Generic.Dictionary<string, object>();
            definitionLoader = new ResourceDefinitionLoader();
            // The factory lives as long as this object, so messages created before and after a
            // reopen come from the same factory.
            messageFactory = msgDriver.CreateFactory();
            accountValidatorHelper = events.GetAccountCodeValidatorHelper();
            authorizationHelper = events.GetAuthorizationHelper();
        }

        public int DeviceIdentifier
        {
            get
            {
                return panelId;
            }
        }

        private UdPluginApi.Utilities.IUdFailureLog GetFailureLog()
        {
            return failureLog;
        }

        internal UdPluginApi.Utilities.IUdPocketCipher GetPocketCipher()
        {
            return pocketCipher;
        }

        /// <summary>
        /// These three read probeData, so they are valid only after InitializePanel has run; the
        /// connection timeout may already have been raised by AdjustTimeout.
        /// </summary>
        internal int GetConnectionTimeout()
        {
            return probeData.Timeout;
        }

        internal int GetWalkTestTimeout()
        {
            return probeData.WalkTestTimeout;
        }

        internal int GetRetries()
        {
            return probeData.Retries;
        }

        /// <summary>
        /// ReadPanelVersion fills Info and Version from the same property of the version reply, and
        /// clears both when its firmware check fails.
        /// </summary>
        public string Info
        {
            get
            {
                return info;
            }
        }

        private void SetInfo(string value)
        {
            info = value;
        }

        public string Version
        {
            get
            {
                return version;
            }
        }

        private void SetVersion(string value)
        {
            version = value;
        }

        public string CSAcc
        {
            get
            {
                return csAcc;
            }
        }

        private void SetCSAcc(string value)
        {
            csAcc = value;
        }

        public string SystemAcc
        {
            get
            {
                return systemAcc;
            }
        }

        private void SetSystemAcc(string value)
        {
            systemAcc = value;
        }

        public System.Collections.Generic.KeyValuePair<string, IntegerIterator>[] SelectedNode
        {
            get
            {
                return selectedNode;
            }
            set
            {
                selectedNode = value;
            }
        }

        public int WalkTestStatus
        {
            get
            {
                return walkTestStatus;
            }
        }

        private void SetWalkTestStatus(int value)
        {
            walkTestStatus = value;
        }

        public int EventSourceZone
        {
            get
            {
                return eventSourceZone;
            }
        }

        private void SetEventSourceZone(int value)
        {
            eventSourceZone = value;
        }

        public bool WalkTestFailed
        {
            get
            {
                return walkTestFailed;
            }
            set
            {
                walkTestFailed = value;
            }
        }

        public bool EnabledLiveLog
        {
            get
            {
                return liveLogEnabled;
            }
        }

        internal ConnectionJob GetActiveOperation()
        {
            return activeOperation;
        }

        internal UdPluginApi.IUdAccountValidatorHelper GetAccountCodeValidatorHelper()
        {
            return accountValidatorHelper;
        }

        internal UdPluginApi.Framework.IUdAuthorizationParametersHelper GetAuthorizationHelper()
        {
            return authorizationHelper;
        }

        /// <summary>
        /// Full open: always rereads the version and accounts, and checks the firmware, reporting
        /// to logto.
        /// </summary>
        public bool OpenConnection(System.Action<string> logto)
        {
            return OpenConnection(logto, true);
        }

        /// <summary>
        /// Reopen without a log target: the version and accounts are reread only when Info or
        /// Version is missing, and the firmware lookup in ReadPanelVersion is skipped.
        /// </summary>
        internal bool OpenConnectionSilently()
        {
            return OpenConnection(null, false);
        }

        /// <summary>
        /// Order matters: InitializePanel must create the panel before EstablishConnection probes
        /// it, and ReadHostInterfaceInfo sets the factory's encoding before the version and account
        /// requests are made. Failures surface as exceptions, so whenever the method returns, it
        /// returns true.
        /// </summary>
        private bool OpenConnection(System.Action<string> logTo, bool readAll)
        {
            InitializePanel();
            IMessage hostInfo = EstablishConnection();
            ReadHostInterfaceInfo(hostInfo);
            // Example: OpenConnectionSilently on a link that has already read a version skips both
            // reads; if Info was never read it is null, so both reads run anyway.
            if (readAll || string.IsNullOrEmpty(Info) || string.IsNullOrEmpty(Version))
            {
                ReadPanelVersion(logTo);
                ReadAccounts();
            }

            return true;
        }

        /// <summary>
        /// Writes into the database the firmware version that matches the cached Version for this
        /// panel. It needs a Version from an earlier open, because the model name comes from the
        /// first character of Version; a null connection or an unknown firmware writes nothing.
        /// </summary>
        public void UpdateFirmwareVersion(IDbConnection conn)
        {
            IDbCommand command;
            string firmware;
            // The model enum name is built from a format string and the first character of
            // Version; Enum.Parse on the next line throws if no PanelModel member has that name.
            string modelName = string.Format(StringResolver.ResolveString(-296949703), Version.Substring(0, 1));
            PanelModelData model = PanelModelData.ValueOf((PanelModel)Enum.Parse(typeof(PanelModel), modelName));
            if (conn == null)
            {
                return;
            }
            firmware = model.FindFirmwareVersion(Version);
            if (string.IsNullOrEmpty(firmware))
            {
                return;
            }
            // The SQL template takes the firmware text as argument 0 and panelId as argument 1.
            string sql = StringResolver.ResolveString(-296949751);
            // The command is disposed in the finally block whether or not ModifyData succeeds.
            command = conn.CreateCommand();
            try
            {
                DBMgr.ModifyData(command, string.Format(sql, firmware, panelId));
            }
            finally
            {
                if (command != null)
                {
                    command.Dispose();
                }
            }
        }

        /// <summary>
        /// Does nothing when there is no panel, so repeated calls are harmless.
        /// </summary>
        public void CloseConnection()
        {
            if (panel != null)
            {
                try
                {
                    // Both flags are cleared first, so a loss-of-link notification raised while
                    // closing does not report a communication timeout, and the next
                    // InitializePanel builds a new panel.
                    isOpen = false;
                    isListening = false;
                    // The disconnect request runs on a worker task, and the caller waits either
                    // for it to finish or for 2000 ms, whichever comes first; the task may still
                    // be running when the panel is closed below.
                    Task disconnect = Task.Run(() => SendDisconnect());
                    Task delay = Task.Delay(2000);
                    Task.WaitAny(new Task[] { disconnect, delay });
                }
                finally
                {
                    // This runs even if the wait throws; dropping the reference makes the next
                    // open create a new panel.
                    panel.Close();
                    panel = null;
                }
            }
        }

        /// <summary>
        /// Messages come from the factory whose Encoding was set in ReadHostInterfaceInfo.
        /// </summary>
        public Ace.IMessage CreateMessage(string messageName)
        {
            if (messageFactory != null)
            {
                return messageFactory.CreateMessage(messageName);
            }

            return null;
        }

        /// <summary>
        /// The device wraps the current panel object, so it belongs to this open session; a later
        /// reopen creates a different panel.
        /// </summary>
        public Ace.Ats.AtsDgpDevice CreateDGPDevice(int adr)
        {
            return new Ace.Ats.AtsDgpDevice(panel, adr);
        }

        public Ace.Ats.AtsRasDevice CreateRASDevice(int adr)
        {
            return new Ace.Ats.AtsRasDevice(panel, adr);
        }

        /// <summary>
        /// Sends one request to the panel and returns its reply, using probeData's timeout and
        /// retries. An invalid message is rejected with ArgumentException before anything is sent.
        /// Timeouts and I/O errors are reported through events.CommunicationTimeout and then
        /// thrown; a timeout surfaces as a plain Exception that carries the localized text. Fault
        /// replies are rethrown, and any other exception is logged and yields a null result, so
        /// callers must handle null.
        /// </summary>
        public Ace.IMessage ExecuteMessage(Ace.IMessage msg)
        {
            if (!msg.Valid)
            {
                throw new ArgumentException();
            }

            Ace.IMessage response = null;
            try
            {
                response = panel.EndSend(panel.BeginSend(msg, probeData.Timeout, probeData.Retries, null, null));
            }
            catch (TimeoutException timeoutException)
            {
                if (GetFailureLog().LogOn)
                {
                    GetFailureLog().Write(string.Format(StringResolver.ResolveString(-296949691), msg, timeoutException));
                }
                events.CommunicationTimeout(ResourceStrings.GetLocalizedText39());
                throw new System.Exception(ResourceStrings.GetLocalizedText39());
            }
            catch (Ace.Ats.AtsFaultException faultException)
            {
                if (GetFailureLog().LogOn)
                {
                    GetFailureLog().Write(string.Format(StringResolver.ResolveString(-296948738), msg, faultException));
                }
                throw faultException;
            }
            catch (IOException ioException)
            {
                if (GetFailureLog().LogOn)
                {
                    GetFailureLog().Write(string.Format(StringResolver.ResolveString(-296948968), msg, ioException));
                }
                events.CommunicationTimeout(ioException.Message);
                throw ioException;
            }
            catch (Exception exception)
            {
                if (GetFailureLog().LogOn)
                {
                    GetFailureLog().Write(string.Format(StringResolver.ResolveString(-296949064), msg, exception));
                }
                return response;
            }
            return response;
        }

        /// <summary>
        /// DGP and RAS devices share SendToDevice; the device address is used only in the
        /// failure-log text.
        /// </summary>
        internal Ace.IMessage SendToDgpDevice(Ace.Ats.AtsDgpDevice device, Ace.IMessage message)
        {
            return SendToDevice(device, message, device.Address);
        }

        internal Ace.IMessage SendToRasDevice(Ace.Ats.AtsRasDevice device, Ace.IMessage message)
        {
            return SendToDevice(device, message, device.Address);
        }

        /// <summary>
        /// Sends through the given device rather than the panel. Unlike ExecuteMessage, an invalid
        /// message is not sent and null is returned. I/O errors fall into the general branch, which
        /// logs them and returns null; timeouts still notify events and throw.
        /// </summary>
        private Ace.IMessage SendToDevice(Ace.ISender sender, Ace.IMessage message, int address)
        {
            Ace.IMessage response = null;

            try
            {
                if (message.Valid)
                {
                    // The device gets 1000 ms more than the panel timeout. Example: with a 5000 ms
                    // timeout and 3 retries, BeginSend receives 6000 ms and 3 retries.
                    response = sender.EndSend(sender.BeginSend(message, probeData.Timeout + 1000, probeData.Retries, null, null));
                }
            }
            catch (System.TimeoutException timeoutException)
            {
                if (GetFailureLog().LogOn)
                {
                    GetFailureLog().Write(string.Format(StringResolver.ResolveString(-296949030), address, message, timeoutException));
                }
                events.CommunicationTimeout(ResourceStrings.GetLocalizedText39());
                throw new System.Exception(ResourceStrings.GetLocalizedText39());
            }
            catch (Ace.Ats.AtsFaultException faultException)
            {
                if (GetFailureLog().LogOn)
                {
                    GetFailureLog().Write(string.Format(StringResolver.ResolveString(-296949174), address, message, faultException));
                }
                throw faultException;
            }
            catch (Exception exception)
            {
                if (GetFailureLog().LogOn)
                {
                    GetFailureLog().Write(string.Format(StringResolver.ResolveString(-296946181), address, message, exception));
                }
                return response;
            }

            return response;
        }

        /// <summary>
        /// The split is materialized so callers get a fixed array rather than a lazy sequence.
        /// </summary>
        public Ace.IMessage[] SplitMessage(Ace.IMessage msg)
        {
            return System.Linq.Enumerable.ToArray(Ace.Ats.ClassicControlPanel.Split(msg));
        }

        public void RemoveListener(Ace.IEventListener listener)
        {
            panel.RemoveListener(listener);
        }

        /// <summary>
        /// Adds to the current panel directly, so the panel must exist; listeners added here are
        /// lost when CloseConnection discards the panel.
        /// </summary>
        public void AddListener(Ace.IEventListener listener)
        {
            panel.AddListener(listener);
        }

        /// <summary>
        /// Only a lost link is handled; a restored link does nothing here.
        /// </summary>
        private void OnConnectionStateChanged(bool connected)
        {
            try
            {
                if (!connected)
                {
                    panel.PingSettings = PingSettings.Disabled;
                    // CloseConnection clears isOpen before the panel goes down, so a deliberate
                    // close is not reported as a communication timeout.
                    if (isOpen)
                    {
                        events.CommunicationTimeout(ResourceStrings.GetLocalizedText31());
                    }

                    // The slot is emptied atomically whatever job it holds, but only a
                    // ConnectionWorker is shut down; any other job is just unbound. When that job
                    // later calls UnbindActiveOperation, it finds the slot empty and no exception
                    // is thrown.
                    ConnectionWorker worker = Interlocked.Exchange<ConnectionJob>(ref activeOperation, null) as ConnectionWorker;
                    if (worker != null)
                    {
                        worker.Shutdown();
                    }
                }
            }
            catch (ObjectDisposedException)
            {
            }
        }

        /// <summary>
        /// Builds and opens the panel only when the connection is closed; an already open
        /// connection keeps its panel, probe settings and listener.
        /// </summary>
        private void InitializePanel()
        {
            if (!isOpen)
            {
                // Settings are read from events at this moment, so changes made there take effect
                // at the next open after a close.
                probeData = new ClassicConnection.UdProbeData(
                    failureLog: GetFailureLog(),
                    connection: events.GetConnection(),
                    address: events.GetPanelAddress,
                    encryptionKey: events.GetMasterEncryptionKey(),
                    isMultiDrop: events.IsMultiDrop()
                    )
                {
                    IncomingPassword = events.GetConnectionPassword(),
                    OutgoingPassword = events.GetOutgoingPassword()

                };
                // The panel takes its addressing mode and address from probeData, and receives its
                // ping, polling and event-factory settings before it is opened.
                panel = probeData.CreatePanel();
                panel.PingSettings = probeData.CreatePingSettings();
                panel.Polling = probeData.PollingMode;
                panel.EventMessageFactory = messageFactory;
                // A new listener is created on each open and attached before Open;
                // EstablishConnection detaches it again while the probe runs.
                eventListener = new PanelEventListener(this);
                panel.AddListener(eventListener);
                // The channel is obtained with an 'as' cast, so a channel of another type is
                // passed as null.
                panel.Open(events.GetConnection().Channel as Ace.ICommunicationChannel, false);
                // ClassicSeries settings always carry a null key, and UD5Series uses whatever
                // master key events supplies, so the key is set only when one is present.
                if (probeData.IsEncrypted)
                {
                    panel.SetEncryptionKey(probeData.EncryptionKey);
                }
                isOpen = true;
                isListening = true;
            }
            // Runs on every call, including when the connection is already open, so
            // ReadHostInterfaceInfo can add its entry again on each open.
            devices.Clear();
        }

        /// <summary>
        /// Walk-test mode uses WalkTestTimeout for both time arguments and normal mode uses
        /// Timeout; the retry count is the same in both modes.
        /// </summary>
        private void ApplyPingSettings(bool walkTest)
        {
            panel.PingSettings = walkTest ? probeData.CreateWalkTestPingSettings() : probeData.CreatePingSettings();
        }

        /// <summary>
        /// Brings the link up. It first sends the probe request; if that gets no answer, it tries a
        /// password open instead. It returns the probe reply, or null when the password path was
        /// taken, in which case ReadHostInterfaceInfo requests the host information itself.
        /// </summary>
        private Ace.IMessage EstablishConnection()
        {
            Trace.WriteLine(StringResolver.ResolveString(-296946416));
            // The event listener is detached for the probe and attached again afterwards. If the
            // open fails it stays detached and isListening stays false, so the next successful
            // call reattaches it.
            if (isListening)
            {
                Trace.WriteLine(StringResolver.ResolveString(-296946319));
                panel.RemoveListener(eventListener);
                isListening = false;
            }
            Trace.WriteLine(StringResolver.ResolveString(-296946509));
            Ace.IMessage hostInfo;
            int frameLength;
            // frameLength records which path succeeded and feeds the scaling in AdjustTimeout: 7
            // when the probe answered, 8 when the password open was needed.
            if (probeData.ProbePanel(panel, messageFactory, out hostInfo) != ConnectionOpenResult.OK)
            {
                Trace.WriteLine(StringResolver.ResolveString(-296946539));
                if (probeData.OpenConnection(panel, messageFactory) != ConnectionOpenResult.OK)
                {
                    Trace.WriteLine(StringResolver.ResolveString(-296946475));
                    // A failure is handled as a lost link before the throw: a timeout event is
                    // raised while the connection is marked open, and a bound ConnectionWorker is
                    // shut down.
                    OnConnectionStateChanged(false);
                    throw new TimeoutException(ResourceStrings.GetLocalizedText39());
                }
                Trace.WriteLine(StringResolver.ResolveString(-296946677));
                frameLength = 8;
            }
            else
            {
                Trace.WriteLine(StringResolver.ResolveString(-296946669));
                frameLength = 7;
            }
            if (!isListening)
            {
                Trace.WriteLine(StringResolver.ResolveString(-296946571));
                panel.AddListener(eventListener);
                panel.EventMessageFactory = messageFactory;
                isListening = true;
            }
            Trace.Flush();
            // ConnectionOpenTime holds the round trip of whichever request just succeeded; a round
            // trip measured as 0 ms leaves the timeout unchanged.
            if (probeData.ConnectionOpenTime > 0)
            {
                AdjustTimeout(probeData.ConnectionOpenTime, frameLength);
            }
            return hostInfo;
        }

        /// <summary>
        /// Scales the measured round trip into a timeout: openTime times the integer part of 257 /
        /// (frameLength + 6). Example: frameLength 7 gives 257 / 13 = 19.77, truncated to 19, so a
        /// 300 ms round trip yields 5700 ms; frameLength 8 gives a factor of 18, so 300 ms yields
        /// 5400 ms. On an unreliable link the timeout only ever grows to that value, capped at
        /// 45000 ms; reliable links keep their timeout.
        /// </summary>
        private void AdjustTimeout(int openTime, int frameLength)
        {
            float divisor = frameLength + 2 + 4;
            divisor = 257f / divisor;
            int timeout = openTime;
            // The divisor is truncated before the multiplication, so the factor is always a whole
            // number.
            timeout *= (int)divisor;
            if (!events.GetConnection().IsReliable)
            {
                if (timeout > probeData.Timeout)
                {
                    probeData.Timeout = timeout;
                }
                // Example: a 2500 ms round trip at frameLength 7 gives 47500 ms, which is capped
                // to 45000 ms.
                if (probeData.Timeout > 45000)
                {
                    probeData.Timeout = 45000;
                }
            }
        }

        /// <summary>
        /// All failures here, including rejection of the device type, are logged and rethrown, so
        /// the open fails instead of continuing with the previous encoding and memory model.
        /// </summary>
        private void ReadHostInterfaceInfo(Ace.IMessage response)
        {
            try
            {
                Ace.IMessage hostInfo = response;
                // A reply kept from the probe is validated directly; when the password path left
                // it null, CheckAtsDevice sends the same request ProbePanel uses and validates
                // that reply.
                ConnectionOpenResult result = hostInfo != null ? probeData.ValidateAtsDevice(hostInfo) : probeData.CheckAtsDevice(panel, messageFactory, out hostInfo);
                if (result != ConnectionOpenResult.OK)
                {
                    // A rejected device or unexpected reply becomes the exception from
                    // PrepareErrorMessage; the catch below logs it and rethrows it.
                    throw probeData.PrepareErrorMessage(result);
                }
                // This same property supplies both the memory model and the entry added to devices
                // below.
                int memoryType = (int)hostInfo.GetProperty(StringResolver.ResolveString(-296945759), 0, (typeof(int)));
                int memoryVariant = (int)hostInfo.GetProperty(StringResolver.ResolveString(-296945737), 0, (typeof(int)));
                devices.Add(StringResolver.ResolveString(-296945787), (int)hostInfo.GetProperty(StringResolver.ResolveString(-296945759), 0, (typeof(int))));
                string encodingName;
                // SelectEncoding returns null for language codes it does not list, and the factory
                // then falls back to ASCII; a listed name that Encoding.GetEncoding does not know
                // throws and fails the open.
                encodingName = SelectEncoding((int)hostInfo.GetProperty(StringResolver.ResolveString(-296945689), 0, (typeof(int))));
                messageFactory.Encoding = encodingName != null ? Encoding.GetEncoding(encodingName) : Encoding.ASCII;
                // The memory model code is passed to events on each successful read.
                events.UpdateMemoryModel(GetMemoryModel(memoryType, memoryVariant));
            }
            catch (Exception exception)
            {
                if (GetFailureLog().LogOn)
                {
                    GetFailureLog().Write(string.Format(StringResolver.ResolveString(-296945674), response, exception));
                }
                throw;
            }
        }

        /// <summary>
        /// Maps the memory type and variant to a model code. Examples: type 0 with variant 1 gives
        /// 2, type 0 with any other variant gives 1, type 4 gives 3, and an unlisted type such as 7
        /// gives 1.
        /// </summary>
        private static int GetMemoryModel(int memoryType, int memoryVariant)
        {
            switch (memoryType)
            {
                case 0:
                    if (memoryVariant == 0)
                    {
                        return 1;
                    }
                    if (memoryVariant == 1)
                    {
                        return 2;
                    }

                    return 1;
                case 1:
                    return 4;

                case 2:
                    return 5;

                case 3:
                    return 6;

                case 4:
                    return 3;

                default:
                    return 1;
            }
        }

        /// <summary>
        /// Reads the version reply and derives the panel model from it. An error code becomes an
        /// exception before Info or Version change. When logTo is given, the firmware must be known
        /// for that model; otherwise Info and Version are cleared, the link is treated as lost and
        /// an AtsFaultException is thrown. A firmware that differs from the database value is only
        /// logged.
        /// </summary>
        private void ReadPanelVersion(System.Action<string> logTo)
        {
            string firmware, databaseFirmware, message;
            IMessage versionMessage;
            ConnectionOpenResult result;
            if ((result = probeData.GetPanelVersion(panel, messageFactory, out versionMessage)) != ConnectionOpenResult.OK)
            {
                throw probeData.PrepareErrorMessage(result);
            }
            // Info and Version get the same property of the version reply.
            SetInfo((string)(versionMessage.GetProperty(StringResolver.ResolveString(-296948055), 0, (typeof(string)))));
            SetVersion((string)(versionMessage.GetProperty(StringResolver.ResolveString(-296948055), 0, (typeof(string)))));
            string modelName = string.Format(StringResolver.ResolveString(-296949703), Version.Substring(0, 1));
            // Enum.Parse throws when the formatted name is not a PanelModel member, which also
            // fails the open.
            Classic.Utilities.Configuration.PanelModelData model = Classic.Utilities.Configuration.PanelModelData.ValueOf((Classic.Utilities.Configuration.PanelModel)Enum.Parse(typeof(Classic.Utilities.Configuration.PanelModel), modelName));
            if (logTo != null)
            {
                firmware = model.FindFirmwareVersion(Version);
                if (string.IsNullOrEmpty(firmware))
                {
                    message = string.Format(StringResolver.ResolveString(-296945894), Version);
                    SetInfo(null);
                    SetVersion(null);
                    logTo(message);
                    OnConnectionStateChanged(false);
                    throw new AtsFaultException(message);
                }
                // The comparison uses Equals on the known firmware, so a null database value
                // counts as a mismatch and is logged, not thrown.
                databaseFirmware = events.GetFirmwareFromDb();
                if (!firmware.Equals(databaseFirmware))
                {
                    logTo(string.Format(ResourceStrings.GetLocalizedText27(), firmware, databaseFirmware));
                }
            }
        }

        /// <summary>
        /// The GetSystemAcc result is stored as CSAcc and the GetEngAcc result as SystemAcc. A
        /// failure in the second request throws after CSAcc has already been updated, leaving the
        /// old SystemAcc.
        /// </summary>
        private void ReadAccounts()
        {
            string account = null;
            ConnectionOpenResult result;
            if ((result = probeData.GetSystemAcc(panel, messageFactory, out account)) != ConnectionOpenResult.OK)
            {
                throw probeData.PrepareErrorMessage(result);
            }
            SetCSAcc(account);
            string engineer;
            if ((result = probeData.GetEngAcc(panel, messageFactory, out engineer)) != ConnectionOpenResult.OK)
            {
                throw probeData.PrepareErrorMessage(result);
            }
            SetSystemAcc(engineer);
        }

        /// <summary>
        /// Identity mapping, handed to every ExecutionContext as its name resolver.
        /// </summary>
        private string ResolveName(string name)
        {
            return name;
        }

        /// <summary>
        /// Called from PanelEventListener for each unsolicited message. With no listener
        /// registered, the message is dropped before parsing; a null parse result is dropped too.
        /// </summary>
        internal void DispatchLiveEvent(Ace.IMessage message)
        {
            if (liveEventListener == null)
            {
                return;
            }
            ParsedRecord record = ParseEvent(message);
            if (record == null)
            {
                return;
            }
            // EventSourceZone is updated before the listener sees the data, so it reflects the
            // event being delivered.
            SetEventSourceZone(record.FirstValue());
            // The listener receives twelve values in this fixed order: eight parsed values, then
            // four raw values; its consumer must index them the same way.
            liveEventListener.SetEventData(new object[]
            {
                record.Rank(), record.Flags(), record.GetTimestamp(), record.FirstValue(), record.SecondValue(), record.ThirdValue(),
                record.FourthValue(), record.GetKey(), record.FirstRawValue(), record.SecondRawValue(), record.ThirdRawValue(), record.FourthRawValue()
            });
        }

        /// <summary>
        /// Ace calls this on every link state change; both directions go to
        /// OnConnectionStateChanged, which acts only on loss.
        /// </summary>
        void Ace.IConnectionStateListener.ConnectionState(
            Ace.ISender sender,
            bool         connected)
        {
            OnConnectionStateChanged(connected);
        }

        IFlagsUpdater IPanelConnection.CreateFlagsUpdater()
        {
            return new
                AtsFlagsUpdater(this);
        }

        /// <summary>
        /// MessageRouter chooses the handler by device and operation, using this connection as the
        /// transport.
        /// </summary>
        void IPanelConnection.PerformOperation(
            ATSDevices   device,
            int          operation,
            int[]        addresses,
            System.Action<int,string> progress,
            System.Action<System.Exception>               completed,
            object[]     arguments)
        {
            MessageRouter.Dispatch(
                device,
                operation,
                addresses,
                this,
                progress,
                completed,
                arguments);
        }

        /// <summary>
        /// Each operation runs a helper that sends through this connection and returns its success.
        /// value is cast to the type that operation needs (DateTime or int), so a value of another
        /// type throws. The live-log operations always return true, and an unlisted operation
        /// returns false.
        /// </summary>
        bool IPanelConnection.PerformSetOperation(
            SetOperation operation,
            object       value)
        {
            switch (operation)
            {
                case SetOperation.DateTimeOperation:
                    return PanelClock.WriteTime(GetFailureLog(), this, (System.DateTime)value);

                case SetOperation.DevicesIndex:
                    return PingProbe.TryPing(GetFailureLog(), this, (int)value);

                case SetOperation.PanelBatteryTestStart:
                    return PanelCommandSender.TrySendStatus(GetFailureLog(), this, (int)value);

                case SetOperation.PanelBatteryTestCancel:
                    return PanelCommandSender.TrySendReset(GetFailureLog(), this);

                case SetOperation.SetIUMSoftware:
                    return ConnectionHeartbeat.Probe(GetFailureLog(), this);

                case SetOperation.PanelInhibited:
                    return ConnectionProbe.TestConnection(GetFailureLog(), this);

                case SetOperation.PanelUninhibited:
                    return ConnectionProbe2.TryPing(GetFailureLog(), this);

                case SetOperation.EnableLiveEventsLog:
                    ((IPanelConnection)this).SetLiveEventLog(true);
                    return
                        true;

                case SetOperation.DisableLiveEventsLog:
                    ((IPanelConnection)this).SetLiveEventLog(false);
                    return true;
            }
            return
                false;
        }

        /// <summary>
        /// Only reading the date and time is supported; any other operation returns null.
        /// </summary>
        object IPanelConnection.PerformGetOperation(GetOperation operation)
        {
            if (operation == GetOperation.DateTimeOperation)
            {
                return PanelClock.ReadTime(GetFailureLog(), this);
            }
            return null;
        }

        /// <summary>
        /// Replaces any previous listener; passing null stops DispatchLiveEvent from delivering
        /// events.
        /// </summary>
        void IPanelConnection.AddLiveEventListener(Classic.Utilities.ILiveEventListener listener)
        {
            lock (listenerLock)
            {
                liveEventListener = listener;
            }
        }

        /// <summary>
        /// Enabling switches pings to the walk-test timings and panel polling to log mode;
        /// disabling restores the normal ping timings and default polling. A failure to switch to
        /// log mode is logged and ignored, leaving liveLogEnabled set.
        /// </summary>
        void IPanelConnection.SetLiveEventLog(bool enable)
        {
            liveLogEnabled = enable;
            ApplyPingSettings(enable);
            if (liveLogEnabled)
            {
                try
                {
                    panel.Polling = ClassicPollingMode.Log;
                }
                catch (Exception exception)
                {
                    if (GetFailureLog().LogOn)
                    {
                        GetFailureLog().Write(string.Format(StringResolver.ResolveString(-296945805), enable, exception));
                    }
                }
            }
            else
            {
                panel.Polling = ClassicPollingMode.Default;
            }
        }

        /// <summary>
        /// Needs an active ControlBinder; without one, GetControlBinder throws.
        /// </summary>
        T IPanelConnection.BeginControl<T>(int[] addresses)
        {
            return
                GetControlBinder(true).CreateControl<T>(addresses);
        }

        /// <summary>
        /// With required false, returns null when the active job is missing or is not a
        /// ControlBinder; with required true, that case throws ArgumentNullException.
        /// </summary>
        private ControlBinder GetControlBinder(bool required)
        {
            ControlBinder binder = GetActiveOperation() as ControlBinder;
            if (binder == null && required)
            {
                throw new ArgumentNullException(StringResolver.ResolveString(-296945949), Classic.Config.CultureResources.GetString(StringResolver.ResolveString(-296945931)));
            }
            return
                binder;
        }

        /// <summary>
        /// Binds a job only into an empty slot; binding a second job while one is bound throws
        /// InvalidOperationException, so only one job runs per connection.
        /// </summary>
        internal void BindActiveOperation(ConnectionJob operation)
        {
            if (Interlocked.CompareExchange(ref activeOperation, operation, null) != null)
            {
                throw new InvalidOperationException(StringResolver.ResolveString(-296945958));
            }
        }

        /// <summary>
        /// Clears the slot only if it still holds this job. If the slot is already empty, for
        /// example after a lost link or DropConnection cleared it, nothing happens; if another job
        /// holds it, InvalidOperationException is thrown.
        /// </summary>
        internal void UnbindActiveOperation(ConnectionJob operation)
        {
            ConnectionJob previous = Interlocked.CompareExchange(ref activeOperation, null, operation);
            if (!ReferenceEquals(previous, operation) && previous != null)
            {
                throw new InvalidOperationException(StringResolver.ResolveString(-296946170));
            }
        }

        /// <summary>
        /// Unlike CloseConnection, this sends no disconnect, keeps the panel reference and its
        /// flags, and unbinds the active job without shutting it down; it acts only while the panel
        /// still has a channel.
        /// </summary>
        public void DropConnection()
        {
            try
            {
                if (panel.Channel != null)
                {
                    Interlocked.Exchange<ConnectionJob>(ref activeOperation, null);
                    panel.Close();
                }
            }
            catch (ObjectDisposedException)
            {
            }
        }

        /// <summary>
        /// The work is queued through FireAndForget with state.Run as the callback and a null
        /// argument, so the state object is what carries this connection and the flag.
        /// </summary>
        internal void StartBackgroundPoll(bool enable)
        {
            FireAndForgetState state = new FireAndForgetState();
            state.owner = this;
            state.enabled = enable;
            ZalvaRel.Utilities.FireAndForget(GetFailureLog(), StringResolver.ResolveString(-296946062), new WaitCallback(state.Run), null);
        }

        /// <summary>
        /// Maps a panel language code to an encoding name resolved at run time. Codes without a
        /// case, such as 19, 30 to 63, 92 to 135 or anything above 239, return null, and
        /// ReadHostInterfaceInfo then uses ASCII. Many codes share a name; for example, 192 to 207
        /// all resolve the same string as 12.
        /// </summary>
        public static string SelectEncoding(int panelLanguage)
        {
            switch (panelLanguage)
            {
                case 1:
                    return StringResolver.ResolveString(-296946110);

                case 2:
                    return StringResolver.ResolveString(-296946110);

                case 3:
                    return StringResolver.ResolveString(-296946110);

                case 4:
                    return StringResolver.ResolveString(-296946093);

                case 5:
                    return StringResolver.ResolveString(-296946093);

                case 6:
                    return StringResolver.ResolveString(-296946110);

                case 7:
                    return StringResolver.ResolveString(-296947296);

                case 8:
                    return StringResolver.ResolveString(-296947296);

                case 9:
                    return StringResolver.ResolveString(-296946110);

                case 10:
                    return StringResolver.ResolveString(-296947279);

                case 11:
                    return StringResolver.ResolveString(-296946110);

                case 12:
                    return StringResolver.ResolveString(-296947298);

                case 13:
                    return StringResolver.ResolveString(-296946110);

                case 14:
                    return StringResolver.ResolveString(-296947217);

                case 15:
                    return StringResolver.ResolveString(-296947204);

                case 16:
                    return StringResolver.ResolveString(-296947296);

                case 17:
                    return StringResolver.ResolveString(-296946110);

                case 18:
                    return StringResolver.ResolveString(-296946110);

                case 20:
                    return StringResolver.ResolveString(-296947279);

                case 21:
                    return StringResolver.ResolveString(-296947279);

                case 22:
                    return StringResolver.ResolveString(-296947296);

                case 23:
                    return StringResolver.ResolveString(-296947296);

                case 24:
                    return StringResolver.ResolveString(-296946093);

                case 25:
                    return StringResolver.ResolveString(-296947296);

                case 26:
                    return StringResolver.ResolveString(-296947296);

                case 27:
                    return StringResolver.ResolveString(-296947251);

                case 28:
                    return StringResolver.ResolveString(-296947237);

                case 29:
                    return StringResolver.ResolveString(-296946093);

                case 64:

                case 65:

                case 66:

                case 67:
                    return StringResolver.ResolveString(-296946110);

                case 68:

                case 69:

                case 70:

                case 71:
                    return StringResolver.ResolveString(-296946110);

                case 76:

                case 77:

                case 78:

                case 79:
                    return StringResolver.ResolveString(-296946110);

                case 80:

                case 81:

                case 82:

                case 83:
                    return StringResolver.ResolveString(-296946110);

                case 84:

                case 86:
                    return StringResolver.ResolveString(-296947296);

                case 85:

                case 87:
                    return StringResolver.ResolveString(-296946093);

                case 88:

                case 89:

                case 90:

                case 91:
                    return StringResolver.ResolveString(-296946110);

                case 136:

                case 137:

                case 138:

                case 139:

                case 140:

                case 141:

                case 142:

                case 143:
                    return StringResolver.ResolveString(-296946110);

                case 144:

                case 145:

                case 146:

                case 147:

                case 148:

                case 149:

                case 150:

                case 151:
                    return StringResolver.ResolveString(-296946110);

                case 192:

                case 193:

                case 194:

                case 195:

                case 196:

                case 197:

                case 198:

                case 199:

                case 200:

                case 201:

                case 202:

                case 203:

                case 204:

                case 205:

                case 206:

                case 207:
                    return StringResolver.ResolveString(-296947298);

                case 208:

                case 209:

                case 210:

                case 211:

                case 212:

                case 213:

                case 214:

                case 215:

                case 216:

                case 217:

                case 218:

                case 219:

                case 220:

                case 221:

                case 222:

                case 223:
                    return StringResolver.ResolveString(-296946110);

                case 224:

                case 225:

                case 226:

                case 227:

                case 228:

                case 229:

                case 230:

                case 231:

                case 232:

                case 233:

                case 234:

                case 235:

                case 236:

                case 237:

                case 238:

                case 239:
                    return StringResolver.ResolveString(-296946110);
            }
            return
                null;
        }

        /// <summary>
        /// True only while the active job is a ControlBinder.
        /// </summary>
        bool IActiveSystemControl.IsActive
        {
            get
            {
                return
                    GetControlBinder(false) != null;
            }
        }

        T IActiveSystemControl.BeginControl<T>(int[] addresses)
        {
            return
                GetControlBinder(true).CreateControl<T>(addresses);
        }

        /// <summary>
        /// With an observer, a new ControlBinder is built for it; with null, the ControlBinder
        /// already bound is started again, so one must be active.
        /// </summary>
        void IActiveSystemControl.StartCommandAndControl(Classic.Utilities.IPanelStatusObserver observer)
        {
            ((observer != null) ? new ControlBinder(this, observer, null) : (GetActiveOperation() as ControlBinder)).StartAndWait();
        }

        /// <summary>
        /// Shuts down only a ControlBinder; any other active job is left untouched.
        /// </summary>
        void IActiveSystemControl.StopCommandAndControl()
        {
            ControlBinder binder = GetControlBinder(false);
            if (binder != null)
            {
                binder.Shutdown();
            }
        }

        /// <summary>
        /// Each transfer builds a fresh ExecutionContext with the database connection, the progress
        /// sink, this connection, panelId (passed through SetPollInterval), the identity name
        /// resolver and the devices values, then runs one Program method. This one uses
        /// UpdateAllDevices.
        /// </summary>
        public void UploadFull(
           IDbConnection conn,
           IUdProgressIndicator   progress)
        {
            ExecutionContext context = new ExecutionContext(GetFailureLog());
            context.SetConnection(conn);
            context.SetProgressIndicator(progress);
            context.SetClassicConnection(this);
            context.SetPollInterval(panelId);
            context.SetNameResolver(ResolveName);
            context.SetParameterValues(devices);
            Program program = new Program();
            program.UpdateAllDevices(context);
        }

        /// <summary>
        /// Same context as UploadFull, plus SelectedNode as the pending iterators, so SelectedNode
        /// must be set beforehand.
        /// </summary>
        public void UploadAll(
           IDbConnection conn,
           IUdProgressIndicator   progress)
        {
            ExecutionContext context = new ExecutionContext(GetFailureLog());
            context.SetConnection(conn);
            context.SetProgressIndicator(progress);
            context.SetClassicConnection(this);
            context.SetPollInterval(panelId);
            context.SetNameResolver(ResolveName);
            context.SetPendingIterators(SelectedNode);
            context.SetParameterValues(devices);
            Program program = new Program();
            program.UpdateSelectedDevices(context);
        }

        /// <summary>
        /// Same context as UploadFull without iterators; Program.RunMaintenance does the work.
        /// </summary>
        public void UploadLog(
           IDbConnection conn,
           IUdProgressIndicator   progress)
        {
            ExecutionContext context = new ExecutionContext(GetFailureLog());
            context.SetConnection(conn);
            context.SetProgressIndicator(progress);
            context.SetClassicConnection(this);
            context.SetPollInterval(panelId);
            context.SetNameResolver(ResolveName);
            context.SetParameterValues(devices);
            Program program = new Program();
            program.RunMaintenance(context);
        }

        /// <summary>
        /// Same context as UploadFull; Program.DownloadAllDevices does the work.
        /// </summary>
        public void DownloadFull(
           IDbConnection conn,
           IUdProgressIndicator   progress)
        {
            ExecutionContext context = new ExecutionContext(GetFailureLog());
            context.SetConnection(conn);
            context.SetProgressIndicator(progress);
            context.SetClassicConnection(this);
            context.SetPollInterval(panelId);
            context.SetNameResolver(ResolveName);
            context.SetParameterValues(devices);
            Program program = new Program();
            program.DownloadAllDevices(context);
        }

        /// <summary>
        /// Differs from DownloadFull only in calling DownloadAllDevicesSafely.
        /// </summary>
        public void DownloadFullButUsers(
           IDbConnection conn,
           IUdProgressIndicator   progress)
        {
            ExecutionContext context = new ExecutionContext(GetFailureLog());
            context.SetConnection(conn);
            context.SetProgressIndicator(progress);
            context.SetClassicConnection(this);
            context.SetPollInterval(panelId);
            context.SetNameResolver(ResolveName);
            context.SetParameterValues(devices);
            Program program = new Program();
            program.DownloadAllDevicesSafely(context);
        }

        /// <summary>
        /// Uses SelectedNode like UploadAll and calls UpdateSelectedDevicesChecked with false;
        /// DownloadAllButUsers passes true, which is the only difference.
        /// </summary>
        public void DownloadAll(
           IDbConnection conn,
           IUdProgressIndicator   progress)
        {
            ExecutionContext context = new ExecutionContext(GetFailureLog());
            context.SetConnection(conn);
            context.SetProgressIndicator(progress);
            context.SetClassicConnection(this);
            context.SetPollInterval(panelId);
            context.SetNameResolver(ResolveName);
            context.SetPendingIterators(SelectedNode);
            context.SetParameterValues(devices);
            Program program = new Program();
            program.UpdateSelectedDevicesChecked(context, false);
        }

        public void DownloadAllButUsers(
           IDbConnection conn,
           IUdProgressIndicator   progress)
        {
            ExecutionContext context = new ExecutionContext(GetFailureLog());
            context.SetConnection(conn);
            context.SetProgressIndicator(progress);
            context.SetClassicConnection(this);
            context.SetPollInterval(panelId);
            context.SetNameResolver(ResolveName);
            context.SetPendingIterators(SelectedNode);
            context.SetParameterValues(devices);
            Program program = new Program();
            program.UpdateSelectedDevicesChecked(context, true);
        }

        /// <summary>
        /// Writes the account and engineer codes stored for this panel into the panel. It reads the
        /// combined identifier from the database, requests the account records, puts the stored
        /// account into the record that sorts first and sends it back. It then fetches the engineer
        /// record, sets the parsed engineer number and sends that back. An error reply or an empty
        /// account list throws, and every send uses the probed timeout and retries.
        /// </summary>
        public void DownloadAcc(
           IDbConnection         conn,
           IUdProgressIndicator  progress)
        {
            try
            {
                IMessage
                    response, engResponse;
                System.Collections.Generic.List<Ace.IMessage>
                    accountMessages;
                IMessage
                    request,
                    accountMessage,
                    engMessage;

                // The identifier has the form account-engineer; for example, "1234-5678" splits
                // into "1234" and "5678".
                string identifier = Classic.Utilities.AccCode.GetCustomIdentifier(panelId, conn.CreateCommand()), account = string.Empty, engineer = string.Empty;

                SplitCustomIdentifier(identifier, out account, out engineer);
                // Traces the current time, '<' for incoming or '>' for outgoing, and the message
                // id.
                System.Action<Ace.IMessage> traceMessage = delegate (Ace.IMessage message)
                {
                    char direction = message.Info.Direction == Ace.MessageDirection.Incomming ? '<' : '>';
                    DateTime dateTime = DateTime.Now;
                    System.Diagnostics.Trace.Write(
                        string.Format(
                        StringResolver.ResolveString(-296947940), dateTime, direction, message.Info.Id
                        ));
                    System.Diagnostics.Trace.WriteLine(StringResolver.ResolveString(-296947721));
                };

                request = messageFactory.CreateMessage(StringResolver.ResolveString(-296947984));
                accountMessage = null;
                response = null;
                // Both properties are set to 1, matching the request that GetSystemAcc builds.
                request.SetProperty(StringResolver.ResolveString(-296948008), 0, 1);
                request.SetProperty(StringResolver.ResolveString(-296948181), 0, 1);

                response = panel.EndSend(panel.BeginSend(request, probeData.Timeout, probeData.Retries, null, null));

                // A reply with this id is treated as a failed read, and the same localized message
                // is thrown as for an empty account list.
                if (StringComparer.InvariantCulture.Equals(response.Info.Id, StringResolver.ResolveString(-296950389)))
                {
                    throw new Exception(string.Format(ResourceStrings.GetLocalizedText30(), ResourceStrings.GetLocalizedText08()));
                }

                // The reply may hold several messages; only the account records are kept, sorted
                // by an integer property in ascending order, so the record with the smallest value
                // is the one rewritten.
                accountMessages = (from i in Ace.Ats.ClassicControlPanel.Split(response)
                       where i.Info.Id == StringResolver.ResolveString(-296948164)
                       select i).ToList<IMessage>();
                if (accountMessages.Count <= 0)
                {
                    throw new Exception(string.Format(ResourceStrings.GetLocalizedText30(), ResourceStrings.GetLocalizedText08()));
                }
                accountMessages.Sort((IMessage a, IMessage z) =>
                    ((int)a.GetProperty(StringResolver.ResolveString(-296948160), 0, typeof(int))).CompareTo((int)(z.GetProperty(StringResolver.ResolveString(-296948160), 0, typeof(int)))
                ));
                traceMessage(accountMessages[0]);

                accountMessage = accountMessages[0];
                // The record received from the panel is reused as the write request, with only its
                // account value replaced.
                accountMessage.SetProperty(StringResolver.ResolveString(-296948114), 0, account);

                response = panel.EndSend(panel.BeginSend(accountMessage, probeData.Timeout, probeData.Retries, null, null));

                traceMessage(response);

                // The engineer record is requested fresh, and its reply becomes the write request
                // once the number is set.
                IMessage engRequest = messageFactory.CreateMessage(StringResolver.ResolveString(-296948101));
                engResponse = null;
                engResponse = panel.EndSend(panel.BeginSend(engRequest, probeData.Timeout, probeData.Retries, null, null));
                if (StringComparer.InvariantCulture.Equals(engResponse.Info.Id, StringResolver.ResolveString(-296950389)))
                {
                    throw new Exception(string.Format(ResourceStrings.GetLocalizedText30(), ResourceStrings.GetLocalizedText08()));
                }

                engMessage = engResponse;
                // int.Parse throws FormatException when the engineer part is empty or not numeric,
                // for example for an identifier with three dash-separated parts.
                engMessage.SetProperty(StringResolver.ResolveString(-296949344), 0, int.Parse(engineer));
                engResponse = panel.EndSend(panel.BeginSend(engMessage, probeData.Timeout, probeData.Retries, null, null));

                traceMessage(engResponse);
            }
            catch (Exception exception)
            {
                throw exception;
            }
        }

        /// <summary>
        /// Splits on '-'. One part gives the account plus the same fixed default engineer value
        /// that GetEngAcc starts with; two parts give both values; more than two leave engineer
        /// empty. A null or empty identifier leaves both values empty.
        /// </summary>
        private void SplitCustomIdentifier(string identifier, out string account, out string engineer)
        {
            account = engineer = string.Empty;
            if (string.IsNullOrEmpty(identifier))
            {
                return;
            }
            string[] parts = identifier.Split(
                new char[]
                {
                    '-'
                });
            account = parts[0];
            if (parts.Length == 1)
            {
                engineer = StringResolver.ResolveString(-296948125);
            }
            if (parts.Length == 2)
            {
                engineer = parts[1];
            }
        }

        /// <summary>
        /// Sends the disconnect request with a 1000 ms timeout and no retries; every error is only
        /// logged, so closing continues regardless.
        /// </summary>
        private void SendDisconnect()
        {
            try
            {
                // The panel is read once into a local, so BeginSend and EndSend act on the same
                // object.
                Ace.Ats.AtsClassicPanel target = panel;
                System.IAsyncResult result = target.BeginSend(
                    messageFactory.CreateMessage(
                        StringResolver.ResolveString(
                            -296947416)),
                            1000,
                            0,
                            null,
                            null);
                target.EndSend(result);
            }
            catch (TimeoutException timeoutException)
            {
                if (GetFailureLog().LogOn)
                {
                    GetFailureLog().Write(
                        string.Format(
                            StringResolver.ResolveString(
                                -296947425),
                            timeoutException));
                }
            }
            catch (Exception exception)
            {
                if (GetFailureLog().LogOn)
                {
                    GetFailureLog().Write(
                        string.Format(
                            StringResolver.ResolveString(
                                -296947524),
                            exception));
                }
            }
        }

        private sealed partial class FireAndForgetState
        {
            /// <summary>
            /// Carries the connection and the flag to the callback queued by StartBackgroundPoll.
            /// </summary>
            public ClassicConnection owner;
            public bool enabled;
        }

        private sealed partial class PanelEventListener :
            Ace.IEventListener, Ace.IListener
        {
            private ClassicConnection owner;

            internal PanelEventListener(
                ClassicConnection connection)
            {
                owner = connection;
            }

            // A live event from the panel is handed to the connection, which passes on the ones it has definitions for.
            bool Ace.IEventListener.Received(Ace.ISender device, Ace.IMessage message)
            {
                owner.DispatchLiveEvent(message);
                // Returns true for every message, whether DispatchLiveEvent delivered it or
                // dropped it.
                return true;
            }
        }

        /// <summary>
        /// Holds the per-open link settings derived from the connection mode, and implements the
        /// handshake requests: probe, password open, device check, version and account reads. Send
        /// records the ids of the last request and reply for error messages, while ProbePanel and
        /// TryOpen record the round-trip time that EstablishConnection uses to adjust the timeout.
        /// </summary>
        public class UdProbeData
        {
            private int timeout;
            private int walkTestTimeout;
            private int retries;
            private int probeTimeout;
            /// <summary>
            /// Ids of the last request and reply that went through Send; they appear only in the
            /// ConnectionUnexpected error message.
            /// </summary>
            private string lastRequest;
            private string lastResponse;
            /// <summary>
            /// Milliseconds taken by the last successful probe or password open; reset to 0 at the
            /// start of each TryOpen.
            /// </summary>
            private int connectionOpenTime;

            private readonly UdPluginApi.Data.UdConnectionType connectionType;
            private readonly UdPluginApi.Utilities.IUdFailureLog failureLog;

            private Ace.Ats.ClassicAddressingMode addressingMode;

            private Ace.Ats.ClassicPollingMode pollingMode;

            private int panelAddress;

            private byte[] encryptionKey;

            private string incomingPassword;

            private string outgoingPassword;

            /// <summary>
            /// The password that last opened the link; it is tried first on the next OpenConnection
            /// and cleared after open errors.
            /// </summary>
            private string lastPassword = string.Empty;

            public UdProbeData(
                UdPluginApi.Utilities.IUdFailureLog failureLog,
                UdPluginApi.Framework.IUdConnection connection,
                System.Func<bool, int> address,
                byte[] encryptionKey,
                bool isMultiDrop)
            {
                this.failureLog = failureLog;
                // Settings depend on the link mode. For any other mode the constructor returns
                // before the shared settings below, leaving Timeout, Retries and ProbeTimeout at 0
                // and the last ids null.
                switch (connection.Mode)
                {
                    case UdPluginApi.Data.UdConnectionMode.UD5Series:
                        SetAddressingMode(Ace.Ats.ClassicAddressingMode.Serial);
                        SetAddress(address(true));
                        SetEncryptionKey(encryptionKey);
                        SetPollingMode(Ace.Ats.ClassicPollingMode.Default);
                        // UD5Series walk-test timeout: 5000 ms on an unreliable link, 20000 ms on
                        // a reliable one.
                        WalkTestTimeout = ((!connection.IsReliable) ? 5000 : 20000);
                        break;
                    case UdPluginApi.Data.UdConnectionMode.ClassicSeries:
                        {
                            // Stand-alone panels use address 0; multidrop asks the address
                            // delegate with false, while UD5Series asks it with true.
                            if (!isMultiDrop)
                            {
                                SetAddressingMode(Ace.Ats.ClassicAddressingMode.Stand_alone);
                                SetAddress(0);
                            }
                            else
                            {
                                SetAddressingMode(Ace.Ats.ClassicAddressingMode.Multidrop);
                                SetAddress(address(false));
                            }
                            SetPollingMode(Ace.Ats.ClassicPollingMode.Default);
                            SetEncryptionKey(null);
                            WalkTestTimeout = 1000;
                            break;
                        }
                    default:
                        return;
                }
                connectionType = connection.Type;
                // Example: a reliable link gets Timeout 20000, Retries 0 and ProbeTimeout 20000;
                // an unreliable one gets 5000, 3 and 10000.
                Timeout = (connection.IsReliable ? 20000 : 5000);
                Retries = ((!connection.IsReliable) ? 3 : 0);
                SetProbeTimeout((!connection.IsReliable) ? 10000 : 20000);
                SetLastRequest(string.Empty);
                SetLastResponse(string.Empty);
            }

            public string IncomingPassword
            {
                get
                {
                    return incomingPassword;
                }
                set
                {
                    incomingPassword = value;
                }
            }

            public string OutgoingPassword
            {
                get
                {
                    return outgoingPassword;
                }
                set
                {
                    outgoingPassword = value;
                }
            }

            public Ace.Ats.ClassicAddressingMode AddressingMode
            {
                get
                {
                    return addressingMode;
                }
            }

            private void SetAddressingMode(Ace.Ats.ClassicAddressingMode value)
            {
                addressingMode = value;
            }

            public Ace.Ats.ClassicPollingMode PollingMode
            {
                get
                {
                    return pollingMode;
                }
            }

            private void SetPollingMode(Ace.Ats.ClassicPollingMode value)
            {
                pollingMode = value;
            }

            public int Address
            {
                get
                {
                    return panelAddress;
                }
            }

            private void SetAddress(int value)
            {
                panelAddress = value;
            }

            public byte[] EncryptionKey
            {
                get
                {
                    return encryptionKey;
                }
            }

            private void SetEncryptionKey(byte[] value)
            {
                encryptionKey = value;
            }

            /// <summary>
            /// Any non-null key counts, whatever its content.
            /// </summary>
            public bool IsEncrypted
            {
                get
                {
                    if (EncryptionKey != null)
                    {
                        return true;
                    }
                    return false;
                }
            }

            public int Timeout
            {
                get
                {
                    return timeout;
                }
                set
                {
                    timeout = value;
                }
            }

            public int WalkTestTimeout
            {
                get
                {
                    return walkTestTimeout;
                }
                set
                {
                    walkTestTimeout = value;
                }
            }

            public int Retries
            {
                get
                {
                    return retries;
                }
                set
                {
                    retries = value;
                }
            }

            public int ProbeTimeout
            {
                get
                {
                    return probeTimeout;
                }
            }

            private void SetProbeTimeout(int value)
            {
                probeTimeout = value;
            }

            public int ConnectionOpenTime
            {
                get
                {
                    return connectionOpenTime;
                }
            }

            private void SetConnectionOpenTime(int value)
            {
                connectionOpenTime = value;
            }

            public string LastRequest
            {
                get
                {
                    return lastRequest;
                }
            }

            private void SetLastRequest(string value)
            {
                lastRequest = value;
            }

            public string LastResponse
            {
                get
                {
                    return lastResponse;
                }
            }

            private void SetLastResponse(string value)
            {
                lastResponse = value;
            }

            /// <summary>
            /// Incoming connections use the incoming password and outgoing ones the outgoing
            /// password; any other connection type has no password, so the result is null.
            /// </summary>
            private string GetPrimaryPassword()
            {
                switch (connectionType)
                {
                    case UdPluginApi.Data.UdConnectionType.Incoming:
                        return IncomingPassword;

                    case UdPluginApi.Data.UdConnectionType.Outgoing:
                        return OutgoingPassword;
                }
                return null;
            }

            /// <summary>
            /// Returns the password of the other direction, or null when both passwords are equal
            /// (including both null) or the type is neither incoming nor outgoing.
            /// </summary>
            private string GetAlternatePassword()
            {
                switch (connectionType)
                {
                    case UdPluginApi.Data.UdConnectionType.Incoming:
                        if (object.Equals(IncomingPassword, OutgoingPassword))
                        {
                            return null;
                        }
                        return
                            OutgoingPassword;

                    case UdPluginApi.Data.UdConnectionType.Outgoing:
                        if (object.Equals(IncomingPassword, OutgoingPassword))
                        {
                            return null;
                        }
                        return
                            IncomingPassword;
                }
                return
                    null;
            }

            /// <summary>
            /// Uses the addressing mode and address chosen in the constructor.
            /// </summary>
            public Ace.Ats.AtsClassicPanel CreatePanel()
            {
                return
                    new
                    Ace.Ats.AtsClassicPanel(AddressingMode, Address);
            }

            /// <summary>
            /// Timeout fills both time arguments. InitializePanel creates these settings before
            /// AdjustTimeout runs, so a raised timeout reaches the pings only when
            /// ApplyPingSettings next creates them.
            /// </summary>
            public Ace.PingSettings CreatePingSettings()
            {
                return
                    new
                    Ace.PingSettings(Timeout, Timeout, Retries);
            }

            public Ace.PingSettings CreateWalkTestPingSettings()
            {
                return
                    new
                    Ace.PingSettings(WalkTestTimeout, WalkTestTimeout, Retries);
            }

            /// <summary>
            /// Sends the probe request once, with ProbeTimeout and no retries, and times the round
            /// trip with Environment.TickCount; the int subtraction still gives the right elapsed
            /// time across a TickCount wraparound. Any exception yields Unknown and a null reply,
            /// leaving ConnectionOpenTime unchanged.
            /// </summary>
            internal ConnectionOpenResult ProbePanel(Ace.Ats.AtsClassicPanel panel, Ace.IMessageFactory factory, out Ace.IMessage response)
            {
                Ace.IMessage request = factory.CreateMessage(StringResolver.ResolveString(-296948704));
                try
                {
                    int start = Environment.TickCount;
                    response = panel.EndSend(panel.BeginSend(request, ProbeTimeout, 0, null, null));
                    int end = Environment.TickCount;
                    SetConnectionOpenTime(end - start);
                    return ConnectionOpenResult.OK;
                }
                catch (Exception exception)
                {
                    response = null;
                    if (failureLog.LogOn)
                    {
                        failureLog.Write(string.Format(StringResolver.ResolveString(-296948728), panel, factory, exception));
                    }
                    return ConnectionOpenResult.Unknown;
                }
            }

            /// <summary>
            /// Tries passwords in this order: the one that worked last time, then the primary, then
            /// the alternate. TryOpen maps a timeout to ConnectionRefused and any other error to
            /// ConnectionOpenError; the latter stops the sequence. Example: on an outgoing link
            /// whose primary password times out, the incoming password is tried, and if it succeeds
            /// it is cached for the next open.
            /// </summary>
            public ConnectionOpenResult OpenConnection(Ace.Ats.AtsClassicPanel panel, Ace.IMessageFactory factory)
            {
                Ace.IMessage msg = factory.CreateMessage(StringResolver.ResolveString(-296947835));
                // A failed cached password falls through to the normal sequence, even when it
                // equals the primary password.
                if (!string.IsNullOrEmpty(lastPassword))
                {
                    if (TryOpen(panel, msg, lastPassword) == ConnectionOpenResult.OK)
                    {
                        return ConnectionOpenResult.OK;
                    }
                }
                ConnectionOpenResult result = TryOpen(panel, msg, GetPrimaryPassword());
                switch (result)
                {
                    case ConnectionOpenResult.OK:
                        {
                            // On success the primary password is cached, so the next open tries it
                            // first.
                            lastPassword = GetPrimaryPassword();
                            return ConnectionOpenResult.OK;
                        }
                    case ConnectionOpenResult.ConnectionOpenError:
                        {
                            lastPassword = string.Empty;
                            return result;
                        }
                    default:
                        {
                            // With no alternate password, or one equal to the primary, the method
                            // returns ConnectionRefused without a second attempt, and the cached
                            // password stays as it was.
                            if (string.IsNullOrEmpty(GetAlternatePassword()))
                            {
                                return ConnectionOpenResult.ConnectionRefused;
                            }
                            if (GetAlternatePassword().Equals(GetPrimaryPassword()))
                            {
                                return ConnectionOpenResult.ConnectionRefused;
                            }
                            result = TryOpen(panel, msg, GetAlternatePassword());
                            if (result == ConnectionOpenResult.OK)
                            {
                                lastPassword = GetAlternatePassword();
                                return ConnectionOpenResult.OK;
                            }
                            lastPassword = string.Empty;
                            return result;
                        }
                }
            }

            public ConnectionOpenResult CheckAtsDevice(
                 Ace.Ats.AtsClassicPanel  panel,
                 Ace.IMessageFactory      factory,
                 out Ace.IMessage         nodeType)
            {
                // Send turns a timeout into a plain Exception, so this method throws in that case
                // instead of returning a code.
                nodeType = Send(panel, factory.CreateMessage(StringResolver.ResolveString(-296948704)), Timeout, Retries);

                return
                    ValidateAtsDevice(nodeType);
            }

            /// <summary>
            /// A reply is accepted only if its id matches and one of its properties equals 32; a
            /// matching reply with any other value gives ConnectionNonATSDevice.
            /// </summary>
            internal ConnectionOpenResult ValidateAtsDevice(Ace.IMessage response)
            {
                if (CheckResponse(response, StringResolver.ResolveString(-296947718)) != ConnectionOpenResult.OK)
                {
                    return
                        CheckResponse(response, StringResolver.ResolveString(-296947718));
                }
                if (32 != (int)response.GetProperty(StringResolver.ResolveString(-296947773), 0, typeof(int)))
                {
                    return
                        ConnectionOpenResult.ConnectionNonATSDevice;
                }
                return
                    ConnectionOpenResult.OK;
            }

            /// <summary>
            /// The out address is 0 whenever the result is not OK.
            /// </summary>
            [Obsolete("Check if the function might be removed")]
            public ConnectionOpenResult GetComputerAddress(
                  Ace.Ats.AtsClassicPanel  panel,
                  Ace.IMessageFactory      factory,
                  out int                  address)
            {
                address = 0;
                Ace.IMessage request = factory.CreateMessage(StringResolver.ResolveString(-296947754));
                Ace.IMessage response = Send(panel, request, Timeout, Retries);
                ConnectionOpenResult result = CheckResponse(response, StringResolver.ResolveString(-296947916));
                if (result != ConnectionOpenResult.OK)
                {
                    return
                        result;
                }
                address = (int)response.GetProperty(StringResolver.ResolveString(-296947947), 0, typeof(int));
                return
                    ConnectionOpenResult.OK;
            }

            /// <summary>
            /// Sends the same request as the message overload but returns only the version text,
            /// which is empty on failure.
            /// </summary>
            public ConnectionOpenResult GetPanelVersion(
                  Ace.Ats.AtsClassicPanel panel,
                  Ace.IMessageFactory factory,
                  out string version)
            {
                version = string.Empty;
                IMessage request = factory.CreateMessage(StringResolver.ResolveString(-296947865));
                // Both overloads set this property to the same 0x20 value.
                request.SetProperty(StringResolver.ResolveString(-296947893), 0, (int)((byte)0x20));
                IMessage res = Send(panel, request, Timeout, Retries);
                ConnectionOpenResult result = CheckResponse(res, StringResolver.ResolveString(-296947874));
                if (result != ConnectionOpenResult.OK)
                {
                    return
                        result;
                }
                version =

                    (string)
                    res.GetProperty(
                        StringResolver.ResolveString(-296948055),
                        0,
                        typeof(string));
                return
                    ConnectionOpenResult.OK;
            }

            /// <summary>
            /// Returns the whole reply, or null on failure; ReadPanelVersion uses this overload.
            /// </summary>
            public ConnectionOpenResult GetPanelVersion(
                  Ace.Ats.AtsClassicPanel panel,
                  Ace.IMessageFactory factory,
                  out Ace.IMessage version)
            {
                Ace.IMessage request = factory.CreateMessage(StringResolver.ResolveString(-296947865));
                version = null;
                request.SetProperty(StringResolver.ResolveString(-296947893), 0, (int)((byte)0x20));
                Ace.IMessage res = Send(panel, request, Timeout, Retries);
                ConnectionOpenResult result = CheckResponse(res, StringResolver.ResolveString(-296947874));
                if (result != ConnectionOpenResult.OK)
                {
                    return
                        result;
                }
                version = res;
                return
                    ConnectionOpenResult.OK;
            }

            /// <summary>
            /// The out name is empty whenever the result is not OK.
            /// </summary>
            [Obsolete("Check if the function might be removed")]
            public ConnectionOpenResult GetPanelName(
                 Ace.Ats.AtsClassicPanel  panel,
                 Ace.IMessageFactory      factory,
                 out string               name)
            {
                name = string.Empty;
                IMessage
                    res = Send(panel, factory.CreateMessage(StringResolver.ResolveString(-296948036)), Timeout, Retries);
                ConnectionOpenResult result = CheckResponse(res, StringResolver.ResolveString(-296948067));
                if (result != ConnectionOpenResult.OK)
                {
                    return
                        result;
                }
                name = (string)res.GetProperty(StringResolver.ResolveString(-296947971), 0, typeof(string));
                return
                    ConnectionOpenResult.OK;
            }

            /// <summary>
            /// The reply is either a single account record or a message holding several. In the
            /// second case it is split, the records are sorted by an integer property, and the
            /// account text of the first one is returned; a combined reply without any account
            /// record returns Unknown. Example: records with values 3, 1 and 2 yield the account of
            /// the record with 1.
            /// </summary>
            public ConnectionOpenResult GetSystemAcc(
                  Ace.Ats.AtsClassicPanel    panel,
                  Ace.IMessageFactory        factory,
                  out string                 csAcc)
            {
                csAcc = null;

                IMessage msg = factory.CreateMessage(StringResolver.ResolveString(-296947984));
                msg.SetProperty(StringResolver.ResolveString(-296948008), 0, 1);

                msg.SetProperty(StringResolver.ResolveString(-296948181), 0, 1);
                IMessage res = Send(panel, msg, Timeout, Retries);
                ConnectionOpenResult err = CheckResponse(res, new string[] { StringResolver.ResolveString(-296948164), StringResolver.ResolveString(-296948219) });

                if (err != ConnectionOpenResult.OK)
                {
                    return
                        err;
                }
                // An invalid reply is passed to MsgDiagnostics, but parsing continues.
                if (!res.Valid)
                {
                    MsgDiagnostics.ShowInvalidMessage(res).ToString();
                }

                if (res.Info.Id == StringResolver.ResolveString(-296948164))
                {
                    csAcc =
                        (string)
                        res.GetProperty(
                            StringResolver.ResolveString(-296948114),
                            0,
                            typeof(string));
                }
                else
                {
                    System.Collections.Generic.List<Ace.IMessage>
                        accounts = (
                            from i in Ace.Ats.ClassicControlPanel.Split(res)
                            where i.Info.Id == StringResolver.ResolveString(-296948164)
                            select i).ToList<Ace.IMessage>();
                    if (accounts.Count <= 0)
                    {
                        return
                            ConnectionOpenResult.Unknown;
                    }
                    accounts.Sort(

                        delegate (Ace.IMessage a, Ace.IMessage z)
                        {
                            int first = (int)

                                a.GetProperty(StringResolver.ResolveString(-296948160), 0, typeof(int));
                            int second = (int)

                                z.GetProperty(StringResolver.ResolveString(-296948160), 0, typeof(int));
                            return
                                first.
                                   CompareTo(second);
                        }
                   );
                    foreach (Ace.IMessage account in accounts)
                    {
                        csAcc =
                            (string)
                            account.GetProperty(
                                StringResolver.ResolveString(-296948114),
                                0,
                                typeof(string));
                        break;
                    }
                }
                return
                    ConnectionOpenResult.OK;
            }

            /// <summary>
            /// eng starts at a fixed default, so an error result leaves that value; on success the
            /// integer property is returned as text.
            /// </summary>
            public ConnectionOpenResult GetEngAcc(
                Ace.Ats.AtsClassicPanel panel,
                Ace.IMessageFactory factory,
                out string eng)
            {
                eng = StringResolver.ResolveString(-296948125);
                Ace.IMessage request = factory.CreateMessage(StringResolver.ResolveString(-296948101));
                Ace.IMessage res = Send(panel, request, Timeout, Retries);
                ConnectionOpenResult result = CheckResponse(res, StringResolver.ResolveString(-296948132));
                if (result != ConnectionOpenResult.OK)
                {
                    return
                        result;
                }
                eng =
                    res.GetProperty(StringResolver.ResolveString(-296949344), 0, typeof(int)).ToString();
                return
                    ConnectionOpenResult.OK;
            }

            /// <summary>
            /// Builds, but does not throw, the exception for a result code; callers throw it. Every
            /// message starts from the same localized heading. Fault codes add a localized reason,
            /// ConnectionUnexpected adds the last reply and request ids recorded by Send, refused
            /// and open errors add nothing, and unlisted codes (OK included) give the heading
            /// alone.
            /// </summary>
            public System.Exception PrepareErrorMessage(ConnectionOpenResult code)
            {
                switch (code)
                {
                    case ConnectionOpenResult.Code2:
                        return new System.Exception(string.Format(StringResolver.ResolveString(-296949366), ResourceStrings.GetLocalizedText16(), string.Format(ResourceStrings.GetLocalizedText30(), ResourceStrings.GetLocalizedText06())));
                    case ConnectionOpenResult.Code3:
                        return new System.Exception(string.Format(StringResolver.ResolveString(-296949366), ResourceStrings.GetLocalizedText16(), string.Format(ResourceStrings.GetLocalizedText30(), ResourceStrings.GetLocalizedText07())));
                    case ConnectionOpenResult.Code5:
                        return new System.Exception(string.Format(StringResolver.ResolveString(-296949366), ResourceStrings.GetLocalizedText16(), string.Format(ResourceStrings.GetLocalizedText30(), ResourceStrings.GetLocalizedText08())));
                    case ConnectionOpenResult.Code6:
                        return new System.Exception(string.Format(StringResolver.ResolveString(-296949366), ResourceStrings.GetLocalizedText16(), string.Format(ResourceStrings.GetLocalizedText30(), ResourceStrings.GetLocalizedText09())));
                    case ConnectionOpenResult.Code8:
                        return new System.Exception(string.Format(StringResolver.ResolveString(-296949366), ResourceStrings.GetLocalizedText16(), string.Format(ResourceStrings.GetLocalizedText30(), ResourceStrings.GetLocalizedText11())));
                    case ConnectionOpenResult.Code9:
                        return new System.Exception(string.Format(StringResolver.ResolveString(-296949366), ResourceStrings.GetLocalizedText16(), string.Format(ResourceStrings.GetLocalizedText30(), ResourceStrings.GetLocalizedText12())));

                    case ConnectionOpenResult.ConnectionNonATSDevice:
                        return new System.Exception(string.Format(StringResolver.ResolveString(-296949366), ResourceStrings.GetLocalizedText16(), StringResolver.ResolveString(-296949348)));
                    case ConnectionOpenResult.ConnectionUnexpected:
                        return new System.Exception(string.Format(StringResolver.ResolveString(-296949366), ResourceStrings.GetLocalizedText16(), string.Format(StringResolver.ResolveString(-296949255), LastResponse, LastRequest)));
                    case ConnectionOpenResult.ConnectionRefused:
                    case ConnectionOpenResult.ConnectionOpenError:
                        return new System.Exception(string.Format(StringResolver.ResolveString(-296949366), ResourceStrings.GetLocalizedText16(), string.Empty));
                    case ConnectionOpenResult.Unknown:
                        return new System.Exception(string.Format(StringResolver.ResolveString(-296949366), ResourceStrings.GetLocalizedText16(), StringResolver.ResolveString(-296949294)));
                    default:
                        return new System.Exception(ResourceStrings.GetLocalizedText16());
                }
            }

            /// <summary>
            /// Sets the password on the shared request message and sends it with ProbeTimeout and
            /// the normal retry count. ConnectionOpenTime is reset first, so a failed attempt
            /// leaves it at 0; the password is masked in the failure log.
            /// </summary>
            private ConnectionOpenResult TryOpen(Ace.Ats.AtsClassicPanel panel, Ace.IMessage request, string password)
            {
                int start = 0;
                int end = 0;
                SetConnectionOpenTime(0);
                try
                {
                    request.SetProperty(StringResolver.ResolveString(-296951513), 0, password);
                    start = Environment.TickCount;
                    panel.EndSend(panel.BeginSend(request, ProbeTimeout, Retries, null, null));
                    end = Environment.TickCount;
                    SetConnectionOpenTime(end - start);
                    return ConnectionOpenResult.OK;
                }
                catch (System.TimeoutException timeoutException)
                {
                    if (failureLog.LogOn)
                    {
                        failureLog.Write(string.Format(StringResolver.ResolveString(-296949446), new object[] { panel, request, "****", timeoutException }));
                    }

                    // A timeout is reported as ConnectionRefused, which lets OpenConnection go on
                    // to the alternate password.
                    return ConnectionOpenResult.ConnectionRefused;
                }
                catch (Exception exception)
                {
                    if (failureLog.LogOn)
                    {
                        failureLog.Write(string.Format(StringResolver.ResolveString(-296949571), new object[] { panel, request, "****", exception }));
                    }

                    return ConnectionOpenResult.ConnectionOpenError;
                }
            }

            /// <summary>
            /// Records the request id before sending and the reply id afterwards, so LastResponse
            /// keeps the previous id when a send fails. A timeout becomes a plain Exception with
            /// the localized timeout text; other exceptions pass through unchanged.
            /// </summary>
            private Ace.IMessage Send(Ace.Ats.AtsClassicPanel panel, Ace.IMessage request, int timeout, int retries)
            {
                SetLastRequest(request.Info.Id);
                try
                {
                    Ace.IMessage response = panel.EndSend(panel.BeginSend(request, timeout, retries, null, null));
                    SetLastResponse(response.Info.Id);
                    return
                        response;
                }
                catch (TimeoutException)
                {
                    throw new System.Exception(ResourceStrings.GetLocalizedText39());
                }
            }

            /// <summary>
            /// Any reply id other than expectedId gives ConnectionUnexpected before the fault
            /// check.
            /// </summary>
            private ConnectionOpenResult CheckResponse(Ace.IMessage response, string expectedId)
            {
                if (!response.Info.Id.Equals(expectedId))
                {
                    return
                        ConnectionOpenResult.ConnectionUnexpected;
                }
                if (response.Info.Id.Equals(StringResolver.ResolveString(-296949723)))
                {
                    int faultCode = (int)
                        response.GetProperty(
                            StringResolver.ResolveString(
                                -296950372),
                            0,
                            typeof(int));
                    return
                        MapFaultCode(faultCode);
                }
                return
                    ConnectionOpenResult.OK;
            }

            private ConnectionOpenResult CheckResponse(Ace.IMessage response, string[] expectedIds)
            {
                bool found = false;
                foreach (string expectedId in expectedIds)
                {
                    if (!response.Info.Id.Equals(expectedId))
                    {
                        found = true;
                        break;
                    }
                }
                if (!found)
                {
                    return ConnectionOpenResult.ConnectionUnexpected;
                }
                if (response.Info.Id.Equals(StringResolver.ResolveString(-296949723)))
                {
                    int faultCode = (int)response.GetProperty(StringResolver.ResolveString(-296950372), 0, typeof(int));
                    return
                        MapFaultCode(faultCode);
                }
                return
                    ConnectionOpenResult.OK;
            }

            /// <summary>
            /// Fault codes 2, 3, 5, 6, 8 and 9 each map to their own result; anything else, for
            /// example 4, maps to ConnectionRefused.
            /// </summary>
            private ConnectionOpenResult MapFaultCode(int faultCode)
            {
                switch (faultCode)
                {
                    case 2:
                        return ConnectionOpenResult.Code2;
                    case 3:
                        return ConnectionOpenResult.Code3;
                    case 5:
                        return ConnectionOpenResult.Code5;
                    case 6:
                        return ConnectionOpenResult.Code6;
                    case 8:
                        return ConnectionOpenResult.Code8;
                    case 9:
                        return ConnectionOpenResult.Code9;
                    default:
                        return
                            ConnectionOpenResult.ConnectionRefused;
                }
            }
        }
    }
}
