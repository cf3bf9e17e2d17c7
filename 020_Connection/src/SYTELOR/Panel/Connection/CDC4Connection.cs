/*
 * Manages one session with a SYTELOR panel over the host's channel. Opening builds an
 * Ace.Ats.AtsCDCPanel with settings chosen from the connection mode, then probes passwords. When
 * discovery supplied an encryption key, it also runs an image upload, and it reads the panel
 * identity into Info. Messages go out through SendMessage or SendWithTimeout, which log failures,
 * report timeouts to IPanelConnectionEvents, and then rethrow or return null. Panel
 * connection-state callbacks disable pinging and end any active control session on disconnect, and
 * an Interlocked compare-exchange lets only one ControlSession own active control at a time.
 * Configuration upload and download, log upload, firmware upgrade and key changes are handed to
 * operation objects that receive this connection.
 */
using SYTELOR.Config;
using SYTELOR.Panel.Connection.Probe;
using SYTELOR.Utilities;
using SYTELOR.Utilities.Api;
using SYTELOR.Utilities.Configuration;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using UdPluginApi.Data;
using UdPluginApi.Framework;
using UdPluginApi.Utilities;
using ZalvaRel;
using ZalvaRel.Extensions;

namespace SYTELOR.Panel.Connection
{
    /// <summary>
    /// Encapsulates a connection to a SYTELOR panel
    /// </summary>
    public partial class CDC4Connection : IActiveSystemControl, IPanelConnection
    {
        /// <summary>
        /// Added to the panel when OpenConnection creates it and removed in CloseConnection, so
        /// state changes only arrive while a panel is attached.
        /// </summary>
        private readonly ConnectionStateListener connectionListener;
        /// <summary>
        /// Registered alongside connectionListener; it stays silent until it is enabled and given a
        /// target.
        /// </summary>
        private readonly EventListener liveEventListener;
        /// <summary>
        /// Builds every outgoing message through CreateMessage and is also installed as the panel's
        /// event message factory.
        /// </summary>
        private readonly Ace.IMessageFactory msgFactory;
        /// <summary>
        /// Host callback object that supplies the connection, panel address, master encryption key
        /// and database firmware, and receives communication-timeout notices.
        /// </summary>
        private readonly IPanelConnectionEvents events;
        /// <summary>
        /// Connection to the SYTELOR panel
        /// </summary>
        private Ace.Ats.AtsCDCPanel cdcPanel;
        /// <summary>
        /// Probe settings
        /// </summary>
        private ProbeSettings probeSettings;
        /// <summary>
        /// True if the connection is open
        /// </summary>
        private bool connectionOpen;
        /// <summary>
        /// The active system controller
        /// </summary>
        private ControlSession activeSystem;
        /// <summary>
        /// The panel password provided by device discovery
        /// </summary>
        private string panelPassword;
        /// <summary>
        /// The communication timeout
        /// </summary>
        private int commTimeout;
        /// <summary>
        /// Attributes stored for communication within a configuration node depends
        /// </summary>
        private readonly Dictionary<string, object> configNodeComms;

        /// <summary>
        /// Information discovered during device discovery.
        /// </summary>
        private DeviceDiscoveryData info;
        /// <summary>Currently selected top level node in SYTELOR config tree.</summary>
        private KeyValuePair<string, IntegerIterator>[] selectedNode;
        /// <summary>
        /// Each send path checks LogOn before writing, so nothing is formatted while logging is
        /// off.
        /// </summary>
        private readonly IUdFailureLog failureLog;
        private readonly IHexBytesConverter hexConverter;
        private readonly IAscii2BytesEncoder ascii2Bytes; 
        /// <summary>
        /// Supplied once at construction; ReadPanelSetting binds it as the query parameter.
        /// </summary>
        private readonly int panelID;

        /// <summary>
        /// Creates a new instance for the indicated panel and panel connection.
        /// </summary>
        /// <param name="msgFactory">The message factory to use in creating messages</param>
        /// <param name="panelID">The panel ID</param>
        public CDC4Connection(IUdFailureLog failureLog, Ace.IMessageFactory msgFactory, int panelID, IPanelConnectionEvents events, IHexBytesConverter hexConverter, IAscii2BytesEncoder ascii2Bytes)
        {
            // The two listener objects are created here and reused across every reopen, so
            // removing and re-adding them always refers to the same instances.
            this.failureLog = failureLog;
            connectionListener = new ConnectionStateListener(this);
            liveEventListener = new EventListener();
            this.panelID = panelID;
            this.events = events;
            this.hexConverter = hexConverter;
            this.ascii2Bytes = ascii2Bytes;
            connectionOpen = false;
            configNodeComms = new Dictionary<string, object>();
            this.msgFactory = msgFactory;
            // The default of 150 lies inside the 50–180 range enforced by GetClampedDelay.
            commTimeout = 150;
        }

        /// <summary>
        /// Information discovered during device discovery.
        /// </summary>
        public DeviceDiscoveryData Info => this.info;

        /// <summary>
        /// Replaces the discovery data wholesale; ProbeAsync passes null to clear it when no
        /// firmware matches.
        /// </summary>
        private void SetInfo(DeviceDiscoveryData info)
        {
            this.info = info;
        }

        /// <summary>Currently selected top level node in SYTELOR config tree.</summary>
        public KeyValuePair<string, IntegerIterator>[] SelectedNode
        {
            get { return selectedNode; }
            set { selectedNode = value; }
        }

        internal IUdFailureLog GetFailureLog()
        {
            return failureLog;
        }
        internal IHexBytesConverter GetHexConverter()
        {
            return hexConverter;
        }
        internal IAscii2BytesEncoder GetAsciiEncoder()
        {
            return ascii2Bytes;
        }
        /// <summary>
        /// Operation objects read the communication delay through this method rather than the raw
        /// field.
        /// </summary>
        internal int GetClampedDelay()
        {
            // Keeps the result within 50 to 180. For example, 20 becomes 50, 500 becomes 180 and
            // the default 150 is returned unchanged.
            return commTimeout < 50 ? 50 : (commTimeout > 180 ? 180 : commTimeout);
        }
        internal int GetPanelId()
        {
            return this.panelID;
        }

        #region connection management
        /// <summary>
        /// Opens the connection
        /// </summary>
        public async Task OpenConnection(Action<string> logto)
        {
            // The public entry always forces a fresh probe, whereas RestartConnection only probes
            // when Info lacks a version.
            await OpenConnection(logto, true);
        }

        /// <summary>
        /// Closes the connection
        /// </summary>
        public async Task CloseConnection()
        {
            // Atomically replace the reference with a null reference
            Ace.Ats.AtsCDCPanel oldRef = Interlocked.Exchange(ref cdcPanel, null);

            // If null, we can do nothing else
            if (null == oldRef)
                return;

            // From here on the panel is detached from this object, so the log-off attempt cannot
            // race a new OpenConnection on the same reference.
            try
            {
                oldRef.RemoveListener(connectionListener);
                oldRef.RemoveListener(liveEventListener);
                connectionOpen = false;
                // The log-off gets a fixed 1000 ms timeout and zero retries, independent of
                // probeSettings, so closing is not held up by the slower per-mode timeouts.
                var logoff = oldRef.SendAsync(CreateMessage(StringTable.Get(-1149627753)), 1000, 0);
                await logoff;
            }
            catch (Exception e)
            {
                // A failed log-off is only logged; the close below still runs.
                if(GetFailureLog().LogOn)
                    GetFailureLog().Write($"Failed to send the log-off message. {e}");
            }
            finally
            {
                // Runs whether or not the log-off succeeded, so the old panel is always closed
                // once it has been swapped out.
                oldRef.Close();
            }
        }
        #endregion

        #region private implementation

        /// <summary>
        /// Uses the classic panel's Split to break one message into its parts and materializes them
        /// into an array.
        /// </summary>
        internal static Ace.IMessage[] SplitMessage(Ace.IMessage msg)
        {
            return System.Linq.Enumerable.ToArray(Ace.Ats.ClassicControlPanel.Split(msg));
        }

        /// <summary>
        /// Reuses the existing panel if one is attached, and passes a null logger so ProbeAsync
        /// stops after refreshing Info.
        /// </summary>
        internal async Task RestartConnection()
        {
            await OpenConnection(null, false);
        }

        internal Ace.IMessage CreateMessage(string msgid)
        {
            return msgFactory.CreateMessage(msgid);
        }

        /// <summary>
        /// The device wraps whatever cdcPanel holds at call time, so it must be created after
        /// OpenConnection has set the panel.
        /// </summary>
        internal Ace.Ats.AtsDgpDevice CreateDgpDevice(int devid)
        {
            return new Ace.Ats.AtsDgpDevice(cdcPanel, devid);
        }

        internal Ace.Ats.AtsRasDevice CreateRasDevice(int devid)
        {
            return new Ace.Ats.AtsRasDevice(cdcPanel, devid);
        }

        /// <summary>
        /// Asynchronously sends a message to the SYTELOR
        /// </summary>
        /// <param name="message">The message to send</param>
        /// <returns>The response message if the message exchange was successful, or null if the message exchange failed</returns>
        internal async Task<Ace.IMessage> SendMessage(Ace.IMessage message)
        {
            // Invalid messages are rejected with an exception here, whereas SendWithTimeout
            // returns null for them.
            if (!message.Valid)
                throw new ArgumentException();

            try
            {
                // Uses the timeout and retries from the ProbeSettings chosen at the first open, so
                // these calls need OpenConnection to have run.
                return await cdcPanel.SendAsync(message, probeSettings.Timeout, probeSettings.Retries);
            }
            catch (TimeoutException e)
            {
                // Logs, notifies the host with the bad-communications text, and then rethrows a
                // new TimeoutException carrying that text with the original exception as inner.
                if(GetFailureLog().LogOn)
                    GetFailureLog().Write($"The operation timed out; message ID: {message?.Info.Id}; error: {e}");
                events.CommunicationTimeout(Messages.BadComms());
                throw new TimeoutException(Messages.BadComms(), e);
            }
            catch (Ace.Ats.AtsFaultException e)
            {
                // Panel faults are logged and rethrown unchanged, with no host notification.
                if(GetFailureLog().LogOn)
                    GetFailureLog().Write($"A fault occurred while communicating; message ID: {message?.Info.Id}; error: {e}");
                throw;
            }
            catch (IOException e)
            {
                // I/O errors notify the host with the exception's own message, not the
                // bad-communications text, and are rethrown as is.
                if(GetFailureLog().LogOn)
                    GetFailureLog().Write($"An I/O error occurred; message ID: {message?.Info.Id}; error: {e}");
                events.CommunicationTimeout(e.Message);
                throw;
            }
            catch (Exception e)
            {
                // Any other failure is swallowed after logging, so callers must treat null as a
                // failed exchange.
                if(GetFailureLog().LogOn)
                    GetFailureLog().Write($"failed to send a message; message ID: {message?.Info.Id}; error: {e}");
                return null;
            }
        }

        /// <summary>
        /// Asynchronously sends a message through the given sender with an extended timeout.
        /// </summary>
        /// <returns>The response message, or null if the message was not valid or the message exchange failed</returns>
        internal async Task<Ace.IMessage> SendWithTimeout(Ace.ISender sender, Ace.IMessage message)
        {
            // Stays empty and is passed as the first format argument of each log message below.
            string details = string.Empty;
            if (!message.Valid)
                return null;

            try
            {
                // Allows one extra second over the mode timeout. For example, a reliable network
                // connection with 20000 ms waits 21000 ms with 0 retries.
                return await sender.SendAsync(message, probeSettings.Timeout + 1000, probeSettings.Retries);
            }
            catch (TimeoutException e)
            {
                if (GetFailureLog().LogOn)
                    GetFailureLog().Write(string.Format(StringTable.Get(-1149627884), details, message?.Info.Id, e));
                events.CommunicationTimeout(Messages.BadComms());
                throw new TimeoutException(Messages.BadComms(), e);
            }
            catch (Ace.Ats.AtsFaultException e)
            {
                if (GetFailureLog().LogOn)
                    GetFailureLog().Write(string.Format(StringTable.Get(-1149627506), details, message?.Info.Id, e));
                throw;
            }
            catch (Exception e)
            {
                if (GetFailureLog().LogOn)
                    GetFailureLog().Write(string.Format(StringTable.Get(-1149627589), details, message?.Info.Id, e));
                return null;
            }
        }

        internal void SetActiveControl(ControlSession instance)
        {
            // Sets the owner only if none is held; a second owner arriving while one is active
            // gets an exception and the field keeps the first owner.
            if (Interlocked.CompareExchange(ref activeSystem, instance, null) != null)
                throw new InvalidOperationException("Cannot be opening CDC connection by multiple owners.");
        }

        internal void ReleaseActiveControl(ControlSession instance)
        {
            // Clears the owner only when it matches the given instance; if nothing was held, the
            // call is a no-op.
            ControlSession oldInstance = Interlocked.CompareExchange(ref activeSystem, null, instance);

            // The reference should have been what it was compared to.
            if ((object)oldInstance != instance && oldInstance != null)
                throw new InvalidOperationException("Closing CDC connection started by different owners.");
        }

        internal void CloseControlPanel()
        {
            // A disposed panel is tolerated silently; in every case the finally block schedules
            // the disconnect handling.
            try
            {
                // If the panel has somehow been closed...
                if (cdcPanel.Channel != null)
                {
                    // Clears the owner without calling EndControl, so the later
                    // OnConnectionStateChanged finds no handle to end.
                    Interlocked.Exchange(ref activeSystem, null);

                    cdcPanel.Close();
                }
            }
            catch (ObjectDisposedException)
            {
            }
            finally
            {
                // Cannot throw an exception because we're on a different call stack from the firing event, and crashing the whole application is inappropriate.
                ZalvaRel.Utilities.FireAndForget(GetFailureLog(), "Shutdown", new WaitCallback(CloseFromKeepalive), null);
            }
        }

        /// <summary>
        /// First reads discovery data and the saved password, then creates the panel only if none
        /// exists. After that it probes passwords, may run an image upload, and may finally probe
        /// panel identity.
        /// </summary>
        private async Task OpenConnection(Action<string> logto, bool forceUpdate)
        {
            var context = new ProbeContext();
            context.owner = this;
            context.connection = events.GetConnection();
            // ProbeInfo is used only when it is a Tuple<DeviceDiscoveryData>; any other value
            // leaves the discovery data, key and password null.
            var infoFromProbe = (context.connection.ProbeInfo as Tuple<DeviceDiscoveryData>)?.Item1;
            // The key is captured before it is cleared further down, so the image transaction
            // still receives it.
            byte[] encryptionKeyFromProbe = infoFromProbe?.GetEncryptionKey();
            // Once a password has been stored it is kept across reopens, and later discovery data
            // cannot replace it.
            this.panelPassword = this.panelPassword ?? infoFromProbe?.GetPassword();
            // Lazy, so CreateSettings runs at most once per open, and not until the first use of
            // defaults.Value.
            Lazy<ProbeSettings> defaults = new Lazy<ProbeSettings>(context.CreateSettings);

            // An existing panel is reused as is, so probeSettings keep the values from the open
            // that created it.
            if (cdcPanel == null)
            {
                // Create our connection to the panel for the duration of this configuration session.
                var panel = new Ace.Ats.AtsCDCPanel(defaults.Value.GetAddressingMode(), defaults.Value.GetAddressingMode() == Ace.Ats.ClassicAddressingMode.UNA ? 0 : events.GetPanelAddress());

                // The key is only installed when the mode uses encryption and the host returns a
                // non-null key; otherwise the panel stays unencrypted.
                if (defaults.Value.UsesEncryption())
                {
                    var keyFlashMemory = events.GetMasterEncryptionKey();
                    if (keyFlashMemory != null)
                        panel.SetEncryptionKey(Ace.Ats.CipherType.AES256, keyFlashMemory);
                }
                // Pinging uses the mode timeout for both ping intervals together with the mode
                // retries.
                panel.PingSettings = new Ace.PingSettings(defaults.Value.Timeout, defaults.Value.Timeout, defaults.Value.Retries);
                // Polling is switched off here even for modes whose settings ask for continuous
                // polling.
                panel.Polling = Ace.Ats.ClassicPollingMode.NONE;
                panel.EventMessageFactory = msgFactory;
                panel.AddListener(connectionListener);
                panel.AddListener(liveEventListener);
                panel.Open(context.connection.Channel as Ace.ICommunicationChannel, false);

                // These three fields are assigned only after the panel has opened, so a failing
                // Open leaves them unchanged.
                probeSettings = defaults.Value;
                this.cdcPanel = panel;
                connectionOpen = true;
            }
            // Cached per-node communication attributes are dropped on every open, including
            // restarts.
            configNodeComms.Clear();

            var task = ProbePanel.ProbePasswordsAsync(this.cdcPanel, defaults.Value, this.panelPassword, context.OnPasswordProbe);
            var probe = await task;
            // A null probe result means no password was accepted. The disconnect path runs before
            // the timeout is raised so that pinging stops and any control session ends.
            if (probe == null)
            {
                OnConnectionStateChanged(false);

                throw new TimeoutException(Messages.BadComms());
            }

            // The image step runs only when discovery data carried an encryption key.
            if (infoFromProbe?.GetEncryptionKey() != null)
            {
                var upload = new ImageUploadContext();
                upload.context = context;
                // Clears the key on the discovery data before the transaction, while the captured
                // copy from earlier is what gets sent.
                infoFromProbe.SetEncryptionKey(null);
                upload.imageData = null;

                var localAdrmode = defaults.Value.GetAddressingMode();
                var localPanelAddress = defaults.Value.GetAddressingMode() == Ace.Ats.ClassicAddressingMode.UNA ? 0 : events.GetPanelAddress();
                // A second, temporary panel is set up like the main one but opened on an in-memory
                // ByteChannel instead of the host channel.
                Ace.Ats.AtsCDCPanel localPanel = new Ace.Ats.AtsCDCPanel(localAdrmode, localPanelAddress);
                try
                {
                    if (defaults.Value.UsesEncryption())
                    {
                        var keyFlashMemory = events.GetMasterEncryptionKey();
                        if (keyFlashMemory != null)
                            localPanel.SetEncryptionKey(Ace.Ats.CipherType.AES256, keyFlashMemory);
                    }
                    localPanel.PingSettings = new Ace.PingSettings(defaults.Value.Timeout, defaults.Value.Timeout, defaults.Value.Retries);
                    localPanel.Polling = Ace.Ats.ClassicPollingMode.NONE;
                    localPanel.EventMessageFactory = msgFactory;

                    localPanel.AddListener(new ChannelListener());
                    ByteChannel localChannel = new ByteChannel();
                    localPanel.Open(localChannel, false);
                    // The channel transaction takes the captured key and returns the image bytes
                    // that UploadImage will use.
                    upload.imageData = await localChannel.TransactAsync(encryptionKeyFromProbe);
                    localPanel.Close();
                }
                finally
                {
                    // Disposes the temporary panel even when the transaction throws.
                    if (localPanel != null)
                        ((IDisposable)localPanel).Dispose();
                }

                // A null or zero-length result skips the upload entirely.
                if (upload.imageData != null && upload.imageData.Length != 0)
                {
                    upload.completion = new TaskCompletionSource<bool>();
                    // The upload runs on a thread-pool worker, and this method does not continue
                    // until upload.completion is completed.
                    ThreadPool.QueueUserWorkItem(new WaitCallback(upload.UploadImage));
                    await upload.completion.Task;
                }
            }

            // Forced opens always probe; restarts probe only when Info is missing or has a blank
            // version.
            if (forceUpdate || string.IsNullOrWhiteSpace(Info?.Version))
                await ProbeAsync(logto);
        }

        /// <summary>
        /// Only a disconnect does anything: it disables pinging, reports the lost connection if a
        /// panel is attached, and ends the current owner if it is a ControlHandle.
        /// </summary>
        private void OnConnectionStateChanged(bool connected)
        {
            try
            {
                if (!connected)
                {
                    Ace.Ats.AtsCDCPanel panel = cdcPanel;
                    if (panel != null)
                    {
                        panel.PingSettings = Ace.PingSettings.Disabled;
                        events.CommunicationTimeout(Messages.ConnectionLost());
                    }
                    // The swap takes ownership away atomically, so the handle is ended at most
                    // once even if several disconnect paths run.
                    ControlHandle handle = Interlocked.Exchange(ref activeSystem, null) as ControlHandle;
                    if (handle != null)
                        handle.EndControl();
                }
            }
            catch (ObjectDisposedException)
            {
            }
        }

        /// <summary>
        /// Reads mode, name and identity from the panel into Info. When a logger is supplied it
        /// also checks firmware availability, warns about old versions, and compares against the
        /// database firmware.
        /// </summary>
        private async Task ProbeAsync(Action<string> logto)
        {
            var probe = await ProbePanel.ReadModeAsync(cdcPanel, probeSettings);
            // A zero character from ReadModeAsync means the mode could not be read, and the probe
            // stops with an error.
            if (probe == '\0')
                throw new Exception(Messages.UcsError() + StringTable.Get(-1149624882));
            var pcbPict = await ProbePanel.ReadNameAsync(cdcPanel, probeSettings);
            var request = CreateMessage(StringTable.Get(-1149626500));
            var response = await cdcPanel.SendAsync(request, probeSettings.Timeout, probeSettings.Retries);

            // The reply's id must match the expected one exactly under ordinal comparison;
            // otherwise both ids are included in the error text.
            if (!System.StringComparer.Ordinal.Equals(response.Info.Id, StringTable.Get(-1149626556)))
                throw new Exception(string.Concat(Messages.UcsError(), StringTable.Get(-1149625041), response.Info.Id, StringTable.Get(-1149625026), request.Info.Id));

            var panelTypeId = (int)response.GetProperty(StringTable.Get(-1149625077), 0, typeof(int));
            var panelVersion = new PanelVersion((string)response.GetProperty(StringTable.Get(-1149625061), 0, typeof(string)));
            var serialNumber = (string)response.GetProperty(StringTable.Get(-1149624983), 0, typeof(string));

            // Info is published before the firmware checks, so a null logger still leaves valid
            // identity data.
            SetInfo(new DeviceDiscoveryData(panelTypeId, panelVersion, serialNumber, probe, pcbPict));
            // Once a probe successful is received, check if there is an upgradable firmware.
            if (logto == null)
                return;

            //  Check first if the panel model has a firmware image available
            var fw = PanelModelData.ValueOf(Info.Model).FindFirmwareVersion(Info.ToDisplayString());
            // With no firmware for this model and version, Info is cleared, the message is logged,
            // disconnect handling runs, and a fault exception is raised.
            if (string.IsNullOrWhiteSpace(fw))
            {
                var msg = string.Format(StringTable.Get(-1149624988), Info);
                SetInfo(null);

                logto.Invoke(msg);

                OnConnectionStateChanged(false);
                throw new Ace.Ats.AtsFaultException(msg);
            }

            //  If previously firmware upgrade had not reach 55428, alert the user, otherwise
            //  the firmware upgrade performed now will fail
            var lPanelCurFw = Convert.ToInt32(panelVersion.ToString().Split('.')[1]);
            if (lPanelCurFw < 55428)
            {
                var alertMsg = string.Format(Messages.FirmwareDowngradeWarning(), panelVersion.ToString());
                logto.Invoke(alertMsg);
            }

            // Read the firmware version from db
            var fwVersionFromDb = PanelModelData.ValueOf(Info.Model).FindFirmwareVersion(events.GetFirmwareFromDb());
            // The notice is only logged when the model's firmware differs ordinally from what the
            // database value resolves to.
            if (!System.StringComparer.Ordinal.Equals(fw, fwVersionFromDb))
                logto.Invoke(string.Format(Messages.FirmwareUpgradeFromDb(), fw, fwVersionFromDb));
        }

        /// <summary>
        /// Runs a scalar query with the panel id bound as an Int32 parameter. It returns null when
        /// there is no result, and an empty string for a database null.
        /// </summary>
        private string ReadPanelSetting(IDbConnection conn)
        {
            using (IDbCommand command = conn.CreateCommand())
            {
                command.CommandText = StringTable.Get(-1149624804);
                command.AddParameter(StringTable.Get(-1149624408), DbType.Int32).Value = GetPanelId();
                return command.ExecuteScalar()?.ToString();
            }
        }

        /// <summary>
        /// Returns the active owner only if it is a PanelControlSession; any other owner type
        /// counts as none. When required is true and there is none, it throws instead of returning
        /// null.
        /// </summary>
        private PanelControlSession AssertMicroUpgradeReady(bool required)
        {
            var microUpgradeState = activeSystem as PanelControlSession;
            if (microUpgradeState == null & required)
                throw new ArgumentNullException(StringTable.Get(-1149624409), CultureResources.GetString(StringTable.Get(-1149624395)));
            return microUpgradeState;
        }

        /// <summary>
        /// Maps the listed integer codes to fixed strings. Codes not listed, such as 19, 30 to 63,
        /// or anything above 239, return null.
        /// </summary>
        private static string GetPtype(int value)
        {
            switch (value)
            {
                case 1:
                    return "VS-1";
                case 2:
                    return "VS-1";
                case 3:
                    return "VS-1";
                case 4:
                    return "VS-3";
                case 5:
                    return "VS-3";
                case 6:
                    return "VS-1";
                case 7:
                    return "SS-1";
                case 8:
                    return "SS-1";
                case 9:
                    return "VS-1";
                case 10:
                    return "EX-1";
                case 11:
                    return "VS-1";
                case 12:
                    return "ES-1";
                case 13:
                    return "VS-1";
                case 14:
                    return "TS-1";
                case 15:
                    return "WS-1";
                case 16:
                    return "SS-1";
                case 17:
                    return "VS-1";
                case 18:
                    return "VS-1";
                case 20:
                    return "EX-1";
                case 21:
                    return "EX-1";
                case 22:
                    return "SS-1";
                case 23:
                    return "SS-1";
                case 24:
                    return "VS-3";
                case 25:
                    return "SS-1";
                case 26:
                    return "SS-1";
                case 27:
                    return "MK-1";
                case 28:
                    return "LP-1";
                case 29:
                    return "VS-3";
                case 64:
                case 65:
                case 66:
                case 67:
                    return "VS-1";
                case 68:
                case 69:
                case 70:
                case 71:
                    return "VS-1";
                case 76:
                case 77:
                case 78:
                case 79:
                    return "VS-1";
                case 80:
                case 81:
                case 82:
                case 83:
                    return "VS-1";
                case 84:
                case 86:
                    return "SS-1";
                case 85:
                case 87:
                    return "VS-3";
                case 88:
                case 89:
                case 90:
                case 91:
                    return "VS-1";
                case 136:
                case 137:
                case 138:
                case 139:
                case 140:
                case 141:
                case 142:
                case 143:
                    return "VS-1";
                case 144:
                case 145:
                case 146:
                case 147:
                case 148:
                case 149:
                case 150:
                case 151:
                    return "VS-1";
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
                    return "ES-1";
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
                    return "VS-1";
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
                    return "VS-1";
                default:
                    return null;
            }
        }

        #endregion

        #region API for IPanelConnection implementation
        /// <summary>
        /// Indicates whether this connection has an active system control
        /// </summary>
        bool IActiveSystemControl.IsActive
        {
            // True only while the active owner is a PanelControlSession.
            get { return AssertMicroUpgradeReady(false) != null; }
        }

        /// <summary>
        /// Begins control.
        /// </summary>
        T IActiveSystemControl.BeginControl<T>(int[] siteIndices)
        {
            // Throws when no PanelControlSession holds control, so callers cannot begin control
            // without an active session.
            var microUpgradeState = AssertMicroUpgradeReady(true);
            return microUpgradeState.BeginControl<T>(siteIndices);
        }

        void IActiveSystemControl.StartCommandAndControl(IPanelStatusObserver observer)
        {
            // Without an observer the current PanelControlSession is reused; with one, a new
            // session tied to this connection and that observer is created and started.
            var microUpgradeState = observer == null ? activeSystem as PanelControlSession : new PanelControlSession(this, observer, null);
            microUpgradeState.StartCommandAndControl();
        }

        void IActiveSystemControl.StopCommandAndControl()
        {
            // Ends the current session if there is one; with no active session this does nothing.
            var microUpgradeState = AssertMicroUpgradeReady(false);
            microUpgradeState?.EndControl();
        }

        IFlagsUpdater IPanelConnection.CreateFlagsUpdater()
        {
            return new FlagsUpdater(this);
        }

        void IPanelConnection.PerformOperation(CDC4Devices category, int ordinal, int[] siteIndices, Action<int, string> succeeded, Action<Exception> failed, object[] parameter)
        {
            // All device operations are dispatched with this connection as the target, and results
            // come back through the succeeded and failed callbacks.
            OperationDispatcher.Execute(category, ordinal, siteIndices, this, succeeded, failed, parameter);
        }

        object IPanelConnection.PerformGetOperation(GetOperation op)
        {
            // Only PanelStatus is answered; every other operation returns null.
            switch (op)
            {
                case GetOperation.PanelStatus:
                    return GetOperations.PanelStatus(this);

                default:
                    return null;
            }
        }

        T IPanelConnection.BeginControl<T>(int[] siteIndices)
        {
            var microUpgradeState = AssertMicroUpgradeReady(true);
            return microUpgradeState.BeginControl<T>(siteIndices);
        }
        #endregion

        /// <summary>
        /// Asynchronously uploads panel configuration
        /// </summary>
        public Task UploadFull(IDbConnection conn, IUdProgressIndicator progress)
        {
            // Upload and download share CommandBuilder, and the ConfigSource value selects the
            // direction.
            return new CommandBuilder(progress, conn, this, ConfigSource.Upload).LoadAsync();
        }

        /// <summary>
        /// Asynchronously uploads the log from panel
        /// </summary>
        public Task UploadLog(IDbConnection conn, IUdProgressIndicator progress)
        {
            // The operation runs against this connection and writes to the given database
            // connection.
            return new LogUploadOperation(this, conn, progress).Start();
        }

        /// <summary>
        /// Asynchronously downloads panel configuration
        /// </summary>
        public Task DownloadFull(IDbConnection conn, IUdProgressIndicator progress)
        {
            return new CommandBuilder(progress, conn, this, ConfigSource.Download).LoadAsync();
        }

        /// <summary>
        /// Asynchronously upgrades firmware
        /// </summary>
        public Task UpgradeFW(IUdProgressIndicator progressIndicator, byte[] imageData, string PCB)
        {
            // The image bytes and PCB string are passed through unchanged to the upgrade
            // operation.
            return new FirmwareUpgradeOperation(progressIndicator, this, imageData, PCB).Start();
        }

        /// <summary>
        ///  Change panel id task
        /// </summary>
        public Task ChangePanelId(IUdProgressIndicator progress, string panelId, Action succeeded)
        {
            // The new panel id is handed to the command executor, which invokes succeeded on
            // completion.
            return new CommandExecutor(progress, this).RunCommandAsync(panelId, succeeded);
        }

        /// <summary>
        /// Changes the encryption key of a path
        /// </summary>
        public Task ChangeEncryptionPathKey(IUdProgressIndicator progress, int pathIndex, int encryptionType, string encryptionKey)
        {
            return new EncryptionKeyOperation(progress, this).Start(pathIndex, encryptionType, encryptionKey);
        }

        /// <summary>
        /// Thread-pool callback queued by CloseControlPanel; it runs the disconnect handling off
        /// the event's call stack.
        /// </summary>
        private void CloseFromKeepalive(object state)
        {
            OnConnectionStateChanged(false);
        }

        private sealed partial class ProbeContext
        {
            /// <summary>
            /// Lets the settings factory and password callback reach this connection.
            /// </summary>
            public CDC4Connection owner;
            /// <summary>
            /// The host connection read at the start of OpenConnection; its Channel is what the
            /// panel opens on.
            /// </summary>
            public IUdConnection connection;
        }

        private sealed partial class ImageUploadContext
        {
            /// <summary>
            /// Null until the local channel transaction returns; the upload only starts when it is
            /// non-empty.
            /// </summary>
            public byte[] imageData;
            /// <summary>
            /// OpenConnection awaits this source, so the upload must complete it for the open to
            /// finish.
            /// </summary>
            public TaskCompletionSource<bool> completion;
            public ProbeContext context;
        }

        private sealed class ConnectionStateListener : Ace.IConnectionStateListener, Ace.IListener
        {
            private readonly CDC4Connection owner;

            internal ConnectionStateListener(CDC4Connection owner)
            {
                this.owner = owner;
            }

            void Ace.IConnectionStateListener.ConnectionState(Ace.ISender sender, bool connected)
            {
                // Forwards every state change, but OnConnectionStateChanged only acts on
                // disconnects.
                owner.OnConnectionStateChanged(connected);
            }
        }

        private sealed partial class ProbeSettings : IProbeSettings
        {
            private readonly CDC4Connection owner;
            private readonly IUdConnection connection;
            private readonly Lazy<string> password;
            private readonly int retries;
            private readonly int timeout;
            private readonly Ace.Ats.ClassicPollingMode pollingMode;
            private readonly int pollDelay;
            private readonly int commTimeout;
            private readonly bool encryption;
            private readonly Ace.Ats.ClassicAddressingMode addressingMode;

            /// <summary>
            /// Picks addressing, encryption, polling, timeouts and retries from the connection
            /// mode. Reliable network uses UDP with encryption, 20000 ms timeouts and 0 retries.
            /// Unreliable network uses UNA with continuous polling, no encryption, 5000 ms timeout
            /// and 3 retries. Direct uses UDP with encryption and 5000 ms with 3 retries. Any other
            /// mode throws.
            /// </summary>
            internal ProbeSettings(CDC4Connection owner)
            {
                var capture = new ProbeSettingsCapture();
                capture.owner = owner;
                this.owner = capture.owner;
                connection = capture.owner.events.GetConnection();
                // The password is loaded only the first time it is read.
                password = new Lazy<string>(capture.LoadPassword);

                switch (connection.Mode)
                {
                    case UdConnectionMode.Network:
                        if (connection.IsReliable)
                        {
                            addressingMode = Ace.Ats.ClassicAddressingMode.UDP;
                            encryption = true;
                            pollingMode = Ace.Ats.ClassicPollingMode.NONE;
                            pollDelay = 20000;
                            timeout = 20000;
                            retries = 0;
                            commTimeout = 20000;
                            return;
                        }
                        addressingMode = Ace.Ats.ClassicAddressingMode.UNA;
                        pollingMode = Ace.Ats.ClassicPollingMode.CONTINUOUS;
                        encryption = false;
                        pollDelay = 1000;
                        timeout = 5000;
                        retries = 3;
                        commTimeout = 10000;
                        return;
                    case UdConnectionMode.Direct:
                        addressingMode = Ace.Ats.ClassicAddressingMode.UDP;
                        encryption = true;
                        pollingMode = Ace.Ats.ClassicPollingMode.NONE;
                        pollDelay = 5000;
                        timeout = 5000;
                        retries = 3;
                        commTimeout = 10000;
                        return;
                }
                throw new NotSupportedException(StringTable.Get(-1149624993));
            }

            public Ace.IMessageFactory Factory
            {
                get { return owner.msgFactory; }
            }

            public int Retries
            {
                get { return retries; }
            }

            public int Timeout
            {
                get { return timeout; }
            }

            public int Address
            {
                get
                {
                    // Under UNA addressing the address is always 0; otherwise it comes from the
                    // host on every read.
                    if (GetAddressingMode() != Ace.Ats.ClassicAddressingMode.UNA)
                        return owner.events.GetPanelAddress();
                    return 0;
                }
            }

            public string BestPassword
            {
                get
                {
                    // Non-local connections use the loaded password; local connections use a fixed
                    // table string instead.
                    if (connection.Type != UdConnectionType.Local)
                        return password.Value;
                    return StringTable.Get(-1149624699);
                }
            }

            public string AltPassword
            {
                get
                {
                    // For non-local connections this always yields null because BestPassword is
                    // the loaded password. For local connections it returns the loaded password
                    // unless it equals the fixed string.
                    if (StringComparer.Ordinal.Equals(BestPassword, password.Value))
                        return null;
                    return password.Value;
                }
            }

            public byte[] EncryptionKey
            {
                // Fetched from the host on every read rather than stored.
                get { return owner.events.GetMasterEncryptionKey(); }
            }

            internal Ace.Ats.ClassicPollingMode GetPollingMode()
            {
                return pollingMode;
            }

            internal int GetPollDelay()
            {
                return pollDelay;
            }

            internal int GetCommTimeout()
            {
                return commTimeout;
            }

            internal bool UsesEncryption()
            {
                return encryption;
            }

            internal Ace.Ats.ClassicAddressingMode GetAddressingMode()
            {
                return addressingMode;
            }

            internal sealed partial class ProbeSettingsCapture
            {
                public CDC4Connection owner;
            }
        }

        private sealed class EventListener : Ace.IEventListener, Ace.IListener
        {
            private bool enabled;
            private ILiveEventListener listener;
            private readonly ConfigIndex index = new ConfigIndex();

            internal EventListener()
            {
            }

            internal bool IsEnabled()
            {
                return enabled;
            }

            internal void SetEnabled(bool value)
            {
                enabled = value;
            }

            internal ILiveEventListener GetListener()
            {
                return listener;
            }

            internal void SetListener(ILiveEventListener value)
            {
                listener = value;
            }

            /// <summary>
            /// Always returns true. Messages are ignored while the listener is disabled or has no
            /// target, and only message ids known to the config index are converted.
            /// </summary>
            bool Ace.IEventListener.Received(Ace.ISender sender, Ace.IMessage message)
            {
                ILiveEventListener target = GetListener();
                if (!IsEnabled() || target == null)
                    return true;

                if (index.ContainsEntry(message.Info.Id))
                {
                    var record = new DeviceRecord(index, message, 0, SnapshotKind.Live);
                    // Fourteen values in a fixed order: code, kind, timestamp, the five kinds, the
                    // signature, then the five values.
                    object[] data = new object[]
                    {
                        record.GetCode(), record.GetKind(), record.GetTimestamp(),
                        record.GetKindAt1(), record.GetKindAt2(), record.GetKindAt3(), record.GetKindAt4(), record.GetKindAt5(),
                        record.GetSignature(),
                        record.GetValueAt1(), record.GetValueAt2(), record.GetValueAt3(), record.GetValueAt4(), record.GetValueAt5()
                    };
                    target.SetEventData(data);
                }
                return true;
            }
        }
    }
}
