// Joined from EvteTix 014 (PanelConnection.Framework.cs) into the IXRIREL family.
// The session framework the EvteTix PanelConnection is written against, which no family holds:
// written from PanelConnection's and BuildRequestCommand's calls. The guard and the accept result
// are joined from ZENBEZA's PanelConnection (038: ConnectionStateGate, AcceptConnectionResult), in
// EvteTix's names. Kept in this file of its own so the BraleNix and IXRIREL connections can join it.
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Runtime.Serialization;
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
    /// Phase of the connection guard (ZENBEZA's GateState): Ready is the idle phase.
    /// </summary>
    internal enum ConnectionPhase
    {
        None = 0,
        Ready = 1,
        Accepting = 2,
        Disconnecting = 3
    }

    /// <summary>
    /// Access requested from the panel by Ats:ChangeAccess.
    /// </summary>
    [Flags]
    internal enum ConnectOptions
    {
        None = 0x00,
        Download = 0x01,
        Upload = 0x02,
        LogRead = 0x04,
        Control = 0x08,
        Diagnostics = 0x10,
        Monitor = 0x20,
        FirmwareUpgrade = 0x40,
        SkipChangeEncryption = 0x80,

        // The access of the job framework's two diagnostic jobs (src/PanelJob.Framework.cs, from EvteTix 014): the
        // upload (light) writes the panel, the panel-master synchronization (full) reads and writes it.
        Light = Upload,
        Full = Download | Upload
    }

    /// <summary>
    /// Encryption state of the connected panel (Ats:QueryPanelEncryptionKey).
    /// </summary>
    internal interface PanelState
    {
        int GetEncryptionLevel();
        int GetKeyIndex();
        int GetKeyCount();
        int GetStatus();
        bool IsAesEnabled();
        bool IsPrngEnabled();
        int GetKeyLength();
        bool IsTransportEnabled();
        string GetCustomText();
    }

    internal enum ValidationResult
    {
        AcceptableResponse,
        EncryptionIgnorableResponse,
        EncryptionAcceptableResponse,
        EncryptionMismatch,
        Fault
    }

    /// <summary>
    /// Matches replies with their requests by message id: a reply whose id is one of the request's
    /// keys is acceptable.
    /// </summary>
    internal sealed class MessageKeyCache
    {
        private readonly Dictionary<string, string[]> replies = new Dictionary<string, string[]>(StringComparer.Ordinal);

        internal void Add(string requestId, params string[] replyIds)
        {
            replies[requestId] = replyIds;
        }

        internal IEnumerable<string> GetKeys(IMessage request)
        {
            string[] keys;

            return replies.TryGetValue(request.Info.Id, out keys) ? keys : new string[0];
        }

        internal ValidationResult Validate(IMessage request, IMessage response)
        {
            string[] keys;

            if (replies.TryGetValue(request.Info.Id, out keys) == false)
            {
                return ValidationResult.AcceptableResponse;
            }

            return Array.IndexOf(keys, response.Info.Id) >= 0 ? ValidationResult.AcceptableResponse : ValidationResult.Fault;
        }

        // The keys MessageCache (joined from EvteTix 014) files replies under: a message is kept under its function
        // number ("FunctionQ"), one without it under the empty key; a request with registered replies is followed by them.
        internal static string FunctionKey(int functionQ)
        {
            return functionQ.ToString(CultureInfo.InvariantCulture);
        }

        internal string GetFunctionKey(IMessage message)
        {
            return message.GetPropertyStatus("FunctionQ", 0) == PropertyStatus.Ok ? FunctionKey((int)message.GetProperty("FunctionQ", 0, typeof(int))) : string.Empty;
        }

        internal string GetFollowUpId(IMessage message)
        {
            return replies.ContainsKey(message.Info.Id) ? message.Info.Id : null;
        }

        internal bool IsFollowUp(string requestId, IMessage message)
        {
            string[] keys;

            return replies.TryGetValue(requestId, out keys) && Array.IndexOf(keys, message.Info.Id) >= 0;
        }
    }

    [Serializable]
    public class NoAccessOnConnectException : Exception
    {
        public NoAccessOnConnectException()
        {
        }

        public NoAccessOnConnectException(string message, Exception innerException) : base(message, innerException)
        {
        }

        protected NoAccessOnConnectException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }

    /// <summary>
    /// One request sent through the panel link and its reply. A message type other than 0 is put
    /// into the request's "MessageType" property.
    /// </summary>
    internal sealed class MessageSendOperation : IAsyncResult
    {
        private readonly IUdFailureLog failureLog;
        private readonly AtsPanel panel;
        private readonly IMessage message;
        private readonly int timeout;
        private readonly int retries;
        private readonly int messageType;
        private readonly AsyncCallback callback;
        private readonly object asyncState;
        private readonly ManualResetEvent done = new ManualResetEvent(false);
        private IMessage response;
        private Exception exception;
        private bool isCompleted;

        internal MessageSendOperation(IUdFailureLog failureLog, AtsPanel panel, IMessage message, int timeout, int retries, int messageType, AsyncCallback callback, object asyncState)
        {
            this.failureLog = failureLog;
            this.panel = panel;
            this.message = message;
            this.timeout = timeout;
            this.retries = retries;
            this.messageType = messageType;
            this.callback = callback;
            this.asyncState = asyncState;
        }

        internal void StartSending()
        {
            if (messageType != 0)
            {
                message.SetProperty("MessageType", 0, messageType);
            }

            panel.BeginSend(message, timeout, retries, Received, null);
        }

        internal IMessage EndSending()
        {
            done.WaitOne();

            if (exception != null)
            {
                ExceptionExtensions.PreserveStackTrace(exception);

                throw exception;
            }

            return response;
        }

        private void Received(IAsyncResult asyncResult)
        {
            try
            {
                response = panel.EndSend(asyncResult);
            }
            catch (Exception caught)
            {
                exception = caught;
            }

            isCompleted = true;
            done.Set();

            if (callback != null)
            {
                try
                {
                    callback(this);
                }
                catch (Exception caught)
                {
                    if (failureLog != null && failureLog.LogOn)
                    {
                        failureLog.Write(caught.ToString());
                    }
                }
            }
        }

        object IAsyncResult.AsyncState => asyncState;

        WaitHandle IAsyncResult.AsyncWaitHandle => done;

        bool IAsyncResult.CompletedSynchronously => false;

        bool IAsyncResult.IsCompleted => isCompleted;
    }

    /// <summary>
    /// A job run on the connection: attached as the active operation, it connects with the access
    /// it needs (Prepare), runs (Execute) and is detached again.
    /// </summary>
    internal abstract class ConnectionOperation
    {
        private readonly PanelConnection connection;
        private readonly IUdProgressIndicator progress;
        private readonly List<Exception> faults = new List<Exception>();

        protected ConnectionOperation(PanelConnection connection, IUdProgressIndicator progress)
        {
            this.connection = connection;
            this.progress = progress;
        }

        /// <summary>
        /// The connection the operation runs on.
        /// </summary>
        protected PanelConnection GetConnection()
        {
            return connection;
        }

        /// <summary>
        /// The same, under the name LogUploadOperation calls.
        /// </summary>
        protected PanelConnection GetParent()
        {
            return connection;
        }

        protected IUdProgressIndicator GetProgressIndicator()
        {
            return progress;
        }

        internal IList<Exception> GetFaults()
        {
            return faults;
        }

        internal abstract bool IsRelevant(IMessage message);

        protected abstract void OnStarted();

        protected abstract void Prepare();

        protected abstract void Execute();

        protected abstract void OnFinished();

        internal virtual object TryGetProperty(string name, object interested)
        {
            return null;
        }

        /// <summary>
        /// A fault found on the way: kept and shown as a warning.
        /// </summary>
        internal void ReportFault(Exception exception)
        {
            faults.Add(exception);

            progress?.Warn(exception.Message, exception);
        }

        /// <summary>
        /// Runs the operation on the calling thread; done is called when it succeeded.
        /// </summary>
        internal void Start(Action done)
        {
            connection.AttachOperation(this);

            try
            {
                OnStarted();
                Prepare();
                Execute();
            }
            finally
            {
                try
                {
                    OnFinished();
                }
                finally
                {
                    connection.DetachOperation(this);
                }
            }

            done?.Invoke();
        }
    }

    /// <summary>
    /// An operation that stays attached until stopped (command and control).
    /// </summary>
    internal abstract class ContextBase : ConnectionOperation
    {
        protected ContextBase(PanelConnection connection, IUdProgressIndicator progress) : base(connection, progress)
        {
        }

        internal virtual void Stop()
        {
            GetConnection().DetachOperation(this);
        }
    }

    /// <summary>
    /// Download of the panel configuration into the database, by the model's synchronization
    /// definition.
    /// </summary>
    internal class DownloadOperation : ConnectionOperation
    {
        [Flags]
        internal enum DownloadOptions
        {
            None = 0x00,
            Download = 0x01,
            UseDownloadRecordHandler = 0x02,
            Simulator = 0x04
        }

        private readonly IDbConnection database;
        private readonly DownloadOptions options;

        internal DownloadOperation(IDbConnection database, PanelConnection connection, IUdProgressIndicator progress, DownloadOptions options) : base(connection, progress)
        {
            this.database = database;
            this.options = options;
        }

        protected IDbConnection GetDatabase()
        {
            return database;
        }

        internal DownloadOptions GetOptions()
        {
            return options;
        }

        internal override bool IsRelevant(IMessage message)
        {
            return false;
        }

        protected override void OnStarted()
        {
            GetProgressIndicator()?.Progress(0, null);
        }

        /// <summary>
        /// A download reads the panel; a synchronisation with the database as master also writes it.
        /// </summary>
        protected override void Prepare()
        {
            GetConnection().ConnectWithOptions((options & DownloadOptions.Download) != 0 ? ConnectOptions.Download : ConnectOptions.Download | ConnectOptions.Upload, ConnectOptions.None, "Download");
        }

        protected override void Execute()
        {
            // The definition names the panel's blocks and the tables they go to.
            DefinitionLoaded(GetConnection().GetSynchronizationDefinition2());
        }

        /// <summary>
        /// Reads each block's records from the panel; a download puts them in the database in
        /// place of the panel's rows, a synchronisation with the database as master puts the
        /// database's differing records on the panel. The users' block is read only with the
        /// download record handler (Download, SynchronizationDLMaster; not their WithoutUsers forms).
        /// </summary>
        protected virtual void DefinitionLoaded(string definition)
        {
            GetConnection().VerifyConfigurationOptions(false, true);

            IList<DownloadBlock> blocks = GetBlocks(definition);
            for (int block = 0; block < blocks.Count; block++)
            {
                for (int index = 1; index <= blocks[block].RecordsLimit; index++)
                {
                    IDictionary<string, object> record = blocks[block].ReadPanel(GetConnection(), index);
                    if ((options & DownloadOptions.Download) != 0)
                    {
                        blocks[block].Write(database, GetConnection().GetPanelId(), index, record);
                    }
                    else
                    {
                        IDictionary<string, object> stored = blocks[block].ReadDatabase(database, GetConnection().GetPanelId(), index);
                        if (DownloadBlock.Compare(record, stored) != RecordChangedStatus.Normal)
                        {
                            blocks[block].WritePanel(GetConnection(), index, stored);
                        }
                    }
                }

                GetProgressIndicator()?.Progress((block + 1) * 100 / blocks.Count, blocks[block].DeviceName);
            }
        }

        protected IList<DownloadBlock> GetBlocks(string definition)
        {
            return DownloadBlock.Read(definition).Where(block => block.DeviceName != "UserDev" || (options & DownloadOptions.UseDownloadRecordHandler) != 0).ToList();
        }

        protected override void OnFinished()
        {
            GetProgressIndicator()?.Finish();
        }
    }

    /// <summary>
    /// Comparison of the panel configuration with the database.
    /// </summary>
    internal sealed class SynchronizeOperation : DownloadOperation
    {
        internal SynchronizeOperation(IDbConnection database, PanelConnection connection, IUdProgressIndicator progress) : base(database, connection, progress, DownloadOptions.None)
        {
        }

        internal IList<SynchronizeReport> Result { get; private set; }

        /// <summary>
        /// The report only reads the panel.
        /// </summary>
        protected override void Prepare()
        {
            GetConnection().ConnectWithOptions(ConnectOptions.Download, ConnectOptions.None, "Download");
        }

        /// <summary>
        /// Compares each block's records on the panel with the database's: one report a block (its
        /// place in the definition), holding the state of each of its records when any differs.
        /// </summary>
        protected override void DefinitionLoaded(string definition)
        {
            var result = new List<SynchronizeReport>();
            IList<DownloadBlock> blocks = GetBlocks(definition);
            for (int block = 0; block < blocks.Count; block++)
            {
                var states = new ChangeRange<RecordChangedStatus>(1, Math.Max(1, blocks[block].RecordsLimit));
                bool differs = false;
                for (int index = 1; index <= blocks[block].RecordsLimit; index++)
                {
                    states[index] = DownloadBlock.Compare(blocks[block].ReadPanel(GetConnection(), index), blocks[block].ReadDatabase(GetDatabase(), GetConnection().GetPanelId(), index));
                    differs |= states[index] != RecordChangedStatus.Normal;
                }

                result.Add(new SynchronizeReport(block, differs ? states : null));
            }

            Result = result;
        }
    }

    /// <summary>
    /// Change of the panel's account code (Ats:ChangeAccountCode).
    /// </summary>
    internal sealed class AccountCodeChange : ConnectionOperation
    {
        private readonly string accountCode;

        internal AccountCodeChange(PanelConnection connection, IUdProgressIndicator progress, string accountCode) : base(connection, progress)
        {
            this.accountCode = accountCode;
        }

        internal override bool IsRelevant(IMessage message)
        {
            return false;
        }

        protected override void OnStarted()
        {
        }

        protected override void Prepare()
        {
            GetConnection().ConnectWithOptions(ConnectOptions.Upload, ConnectOptions.None, "ChangeAccountCode");
        }

        internal static IMessage BuildRequest(PanelConnection connection, string accountCode)
        {
            IMessage request = connection.CreateMessage("Ats:ChangeAccountCode");

            request.SetProperty("AccountCode", 0, accountCode);

            return request;
        }

        protected override void Execute()
        {
            GetConnection().EndSendRequest(GetConnection().BeginSendRequest(BuildRequest(GetConnection(), accountCode), null));
        }

        protected override void OnFinished()
        {
        }
    }

    public partial class PanelConnection
    {
        private sealed partial class ConnectionGuard
        {
            /// <summary>
            /// Moves the guard from Ready to the phase and returns the phase it held before: any
            /// value other than Ready means another change holds the guard and nothing changed.
            /// </summary>
            internal ConnectionPhase Enter(ConnectionPhase phase)
            {
                return (ConnectionPhase)Interlocked.CompareExchange(ref state, (int)phase, (int)ConnectionPhase.Ready);
            }

            /// <summary>
            /// True only when the caller's own Enter found Ready, so the caller owns the guard.
            /// </summary>
            internal bool Exit(ConnectionPhase phase, ConnectionPhase previous)
            {
                return previous == ConnectionPhase.Ready;
            }

            internal void Unlock(ConnectionPhase phase)
            {
                Interlocked.Exchange(ref state, (int)ConnectionPhase.Ready);
            }
        }

        /// <summary>
        /// Accepting a connection: probe the panel, let the caller accept its identification, ask
        /// for its status and set up the encryption.
        /// </summary>
        private sealed partial class AcceptConnectionResult
        {
            internal void Start()
            {
                ZalvaRel.Utilities.FireAndForget(owner.GetFailureLog(), "Async-AcceptConnection", Run, null);
            }

            internal void EnsureCompleted()
            {
                if (isCompleted == false)
                {
                    GetWaitHandle().WaitOne();
                }

                if (exception != null)
                {
                    throw exception;
                }
            }

            object IAsyncResult.AsyncState => asyncState;

            WaitHandle IAsyncResult.AsyncWaitHandle => GetWaitHandle();

            bool IAsyncResult.CompletedSynchronously => false;

            bool IAsyncResult.IsCompleted => isCompleted;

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

            private void Run(object state)
            {
                try
                {
                    phase = owner.transaction.Enter(ConnectionPhase.Accepting);
                    owner.EnsurePhaseAccepted(phase);

                    owner.sendTimeout = timeout;
                    owner.sendRetries = retries;

                    totalWatch.Start();
                    request = ProbePanel.CreateProbeRequest();
                    response = owner.panel.EndSend(owner.panel.BeginSend(request, timeout, retries, null, null));
                    totalWatch.Stop();

                    discoveryData = ProbePanel.ReadDeviceDiscoveryData(response);

                    // The caller sees the identification first; if it throws, the accept fails.
                    accept(discoveryData);

                    ProbePanel.WriteMessageProperties(owner.messageFactory, response);

                    // A slow probe raises the timeout for the following messages.
                    if (totalWatch.ElapsedMilliseconds > timeout)
                    {
                        timeout = (int)totalWatch.ElapsedMilliseconds;
                        owner.sendTimeout = timeout;
                    }

                    retryWatch.Start();
                    IMessage status = owner.panel.EndSend(owner.panel.BeginSend(ProbePanel.CreateStatusRequest(), timeout, retries, null, null));
                    retryWatch.Stop();

                    discoveryData.SetCustomIdentifier(ProbePanel.ReadOptionalText(status));

                    owner.deviceDiscoveryData = discoveryData;
                    owner.panelTimeZoneInfo = ProbePanel.ReadTimeZoneInfo(response);

                    IAsyncResult encryption = owner.BeginSetEncryption(discoveryData.EncryptionMode, null, null);

                    if (encryption != null)
                    {
                        owner.EndSetEncryption(encryption);
                    }

                    string encodingName = DeviceDiscoveryData.SelectEncoding(discoveryData.Language);

                    owner.messageFactory.Encoding = encodingName != null ? Encoding.GetEncoding(encodingName) : Encoding.ASCII;

                    // Ping at one and a half times the timeout.
                    owner.panel.PingSettings = new PingSettings(timeout + timeout / 2, timeout, 0);

                    accepted = true;
                }
                catch (Exception caught)
                {
                    if (owner.GetFailureLog().LogOn)
                    {
                        owner.GetFailureLog().Write(string.Format(CultureInfo.InvariantCulture, "AcceptConnection: {0}", caught));
                    }

                    ExceptionExtensions.PreserveStackTrace(caught);

                    exception = caught;
                }

                Complete();
            }

            private void Complete()
            {
                isCompleted = true;

                Thread.MemoryBarrier();

                try
                {
                    if (accepted == false)
                    {
                        owner.deviceDiscoveryData = null;
                        owner.panel.Close();
                    }

                    if (owner.transaction.Exit(ConnectionPhase.Accepting, phase))
                    {
                        owner.transaction.Unlock(ConnectionPhase.Accepting);
                    }
                }
                catch (ObjectDisposedException)
                {
                }

                asyncEvent?.Set();

                if (callback != null)
                {
                    try
                    {
                        callback(this);
                    }
                    catch (Exception caught)
                    {
                        if (owner.GetFailureLog().LogOn)
                        {
                            owner.GetFailureLog().Write(caught.ToString());
                        }
                    }
                }
            }
        }
    }
}
