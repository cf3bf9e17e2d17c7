// Joined from EvteTix 014 (EvteTix/Panel/Connection/PanelConnection.Framework.cs) into ZENBEZA, in ZENBEZA's names:
// the session framework PanelConnection is written against, which no family holds under these names.
// ProtocolOperation is EvteTix's ConnectionOperation (its steps under the names FileUploadTask overrides),
// MessageExchange its MessageSendOperation, the account-code change its AccountCodeChange. The other operations
// PanelConnection starts exist in no family: written from PanelConnection's calls, each asks the panel for the
// access its job needs (ConnectAndAuthenticate) and then runs what the tree has of its job.
using System;
using System.Collections.Generic;
using System.Data;
using System.Threading;
using Ace;
using Ace.Ats;
using UdPluginApi.Utilities;
using ZENBEZA.Panel.Connection;
using ZENBEZA.Panel.Connection.Synchronization;
using ZENBEZA.Utilities;
using ZalvaRel.Extensions;

/// <summary>
/// One request sent through the panel link and its reply (EvteTix's MessageSendOperation). The
/// keep-alive's attempts are added to the retries.
/// </summary>
internal sealed class MessageExchange : IAsyncResult
{
    private readonly IUdFailureLog failureLog;
    private readonly AtsPanel panel;
    private readonly IMessage message;
    private readonly int timeout;
    private readonly int retries;
    private readonly AsyncCallback callback;
    private readonly object asyncState;
    private readonly ManualResetEvent done = new ManualResetEvent(false);
    private IMessage response;
    private Exception exception;
    private bool isCompleted;

    internal MessageExchange(IUdFailureLog failureLog, AtsPanel panel, IMessage message, int timeout, int retries, int attempts, AsyncCallback callback, object asyncState)
    {
        this.failureLog = failureLog;
        this.panel = panel;
        this.message = message;
        this.timeout = timeout;
        this.retries = retries + attempts;
        this.callback = callback;
        this.asyncState = asyncState;
    }

    internal void Start()
    {
        panel.BeginSend(message, timeout, retries, Received, null);
    }

    internal IMessage Complete()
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
/// A job run on the connection (EvteTix's ConnectionOperation): attached as the active operation,
/// it asks for the access it needs (ReportStatus), runs (RunUpload) and is detached again.
/// </summary>
internal abstract class ProtocolOperation
{
    private readonly PanelConnection connection;
    private readonly IUdProgressIndicator progress;
    private readonly List<Exception> faults = new List<Exception>();
    private Exception failure;

    protected ProtocolOperation(PanelConnection connection, IUdProgressIndicator progress)
    {
        this.connection = connection;
        this.progress = progress;
    }

    protected PanelConnection GetContext()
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

    /// <summary>
    /// The login the job brings with it; null: the host's credentials.
    /// </summary>
    internal virtual KeyValuePair<string, string>? GetHeader()
    {
        return null;
    }

    /// <summary>
    /// True when the job takes the panel's event message, so no other listener gets it.
    /// </summary>
    internal abstract bool ShouldSkip(IMessage message);

    internal virtual bool ProcessMessage(IMessage message)
    {
        return ShouldSkip(message);
    }

    internal virtual object GetProperty(string name, object defaultValue)
    {
        return null;
    }

    protected abstract void OnStarted();

    protected abstract void OnCanceling();

    protected abstract void ReportStatus();

    protected abstract void RunUpload();

    /// <summary>
    /// A fault found on the way: kept and shown as a warning.
    /// </summary>
    internal void ReportError(Exception exception)
    {
        faults.Add(exception);

        progress?.Warn(exception.Message, exception);
    }

    /// <summary>
    /// The job failed: the session ends with this exception.
    /// </summary>
    protected void Fail(Exception exception)
    {
        Interlocked.CompareExchange(ref failure, exception, null);
    }

    /// <summary>
    /// Runs the job on the calling thread; done is called when it succeeded.
    /// </summary>
    internal void StartSession(Action done)
    {
        connection.AttachOperation(this);

        try
        {
            OnStarted();
            ReportStatus();
            RunUpload();
        }
        catch
        {
            OnCanceling();
            throw;
        }
        finally
        {
            connection.DetachOperation(this);
        }

        if (failure != null)
        {
            ExceptionExtensions.PreserveStackTrace(failure);

            throw failure;
        }

        progress?.Finish();
        done?.Invoke();
    }
}

/// <summary>
/// A job that stays attached until cancelled (command and control; EvteTix's ContextBase and its
/// ControlRegistry session): after its start it refreshes its devices every poll interval on a
/// thread of its own, and tells the observer when it stops on a fault.
/// </summary>
internal abstract class CancelableOperation : ProtocolOperation
{
    private readonly IPanelStatusObserver observer;
    private readonly IDisposable observerCookie;
    private readonly ManualResetEvent cancelled = new ManualResetEvent(false);
    private readonly AutoResetEvent refresh = new AutoResetEvent(false);
    private int started;

    protected CancelableOperation(PanelConnection connection, IPanelStatusObserver observer, IDisposable observerCookie) : base(connection, null)
    {
        this.observer = observer;
        this.observerCookie = observerCookie;
    }

    internal PanelConnection GetConnection()
    {
        return GetContext();
    }

    protected IPanelStatusObserver GetStatusObserver()
    {
        return observer;
    }

    /// <summary>
    /// Throws once the job was cancelled or the link is gone.
    /// </summary>
    protected void EnsureConnected()
    {
        if (cancelled.WaitOne(0))
        {
            throw new OperationCanceledException();
        }
    }

    /// <summary>
    /// A status change arrived: refresh now instead of at the next poll.
    /// </summary>
    protected void TriggerRefresh()
    {
        refresh.Set();
    }

    protected abstract void OnBeforeStart();

    protected abstract void OnStart();

    protected abstract void OnStop();

    protected abstract void RefreshDevices();

    internal override bool ShouldSkip(IMessage message)
    {
        return false;
    }

    protected override void OnStarted()
    {
    }

    protected override void OnCanceling()
    {
    }

    protected override void ReportStatus()
    {
    }

    protected override void RunUpload()
    {
    }

    /// <summary>
    /// Attaches the job and starts it; a second start (PanelConnection restarting the attached
    /// cache) tells the observer of the restart.
    /// </summary>
    internal void Start()
    {
        if (Interlocked.Exchange(ref started, 1) != 0)
        {
            observer?.Restarted();
            return;
        }

        GetContext().AttachOperation(this);

        try
        {
            OnBeforeStart();
            OnStart();
        }
        catch (Exception exception)
        {
            GetContext().DetachOperation(this);
            observer?.Cancelled(exception);
            throw;
        }

        ZalvaRel.Utilities.FireAndForget(GetContext().GetFailureLog(), "RefreshDevices", Refresh, null);
    }

    private void Refresh(object state)
    {
        try
        {
            while (WaitHandle.WaitAny(new WaitHandle[] { cancelled, refresh }, Math.Max(1, GetContext().GetPollInterval())) != 0)
            {
                RefreshDevices();
            }
        }
        catch (Exception exception)
        {
            if (!cancelled.WaitOne(0))
            {
                Cancel();
                observer?.Cancelled(exception);
            }
        }
    }

    /// <summary>
    /// True once the job was cancelled (or stopped on a fault).
    /// </summary>
    internal bool IsCancelled()
    {
        return cancelled.WaitOne(0);
    }

    internal void Cancel()
    {
        cancelled.Set();

        try
        {
            OnStop();
        }
        finally
        {
            GetContext().DetachOperation(this);
            observerCookie?.Dispose();
        }
    }
}

/// <summary>
/// Options of a read from the panel into the database (SelectedRead, SynchronizationPanelMaster).
/// </summary>
[Flags]
internal enum PanelSyncFlags
{
    General = 0x01,
    ResetCommunication = 0x02,
    CommonUser = 0x04,
    Panel = 0x08,
    Users = 0x10,
    SYTELOR = 0x20,
    CDC4Communication = 0x40
}

/// <summary>
/// Options of a write from the database to the panel (SelectedWrite, SynchronizationDLMaster).
/// </summary>
[Flags]
internal enum DeviceSyncFlags
{
    General = 0x01,
    ResetCommunication = 0x02,
    Panel = 0x08,
    Users = 0x10,
    SYTELOR = 0x20,
    CDC4Communication = 0x40
}

/// <summary>
/// A job that takes no event messages and runs its step after the panel granted its access.
/// </summary>
internal abstract class PanelJobOperation : ProtocolOperation
{
    private readonly PanelPermissions required;
    private readonly PanelPermissions optional;
    private readonly string name;

    protected PanelJobOperation(PanelConnection connection, IUdProgressIndicator progress, PanelPermissions required, PanelPermissions optional, string name) : base(connection, progress)
    {
        this.required = required;
        this.optional = optional;
        this.name = name;
    }

    internal override bool ShouldSkip(IMessage message)
    {
        return false;
    }

    protected override void OnStarted()
    {
        GetProgressIndicator()?.Progress(0, null);
    }

    protected override void OnCanceling()
    {
    }

    protected override void ReportStatus()
    {
        GetContext().ConnectAndAuthenticate(required, optional, name);
    }

    /// <summary>
    /// The job's panel messages are named in no part of the tree.
    /// </summary>
    protected void NotNamed()
    {
        throw new NotSupportedException(name + ": the panel messages of this job are named in no part of the tree.");
    }
}

/// <summary>
/// Read of the panel configuration into the database, by the model's synchronization (or users)
/// definition (EvteTix's DownloadOperation).
/// </summary>
internal sealed class PanelSyncOperation : PanelJobOperation
{
    private readonly IDbConnection database;
    private readonly PanelSyncFlags options;

    internal PanelSyncOperation(IDbConnection database, PanelConnection connection, IUdProgressIndicator progress, PanelSyncFlags options) : base(connection, progress, PanelPermissions.Download, PanelPermissions.None, "Download")
    {
        this.database = database;
        this.options = options;
    }

    protected override void RunUpload()
    {
        // The definition names the panel's blocks and the tables they go to.
        string definition = (options & PanelSyncFlags.Panel) != 0 ? GetContext().ResolveSynchronizationDefinition() : GetContext().ResolveUsersDefinition();
        GetContext().VerifyPanelConfiguration(false, true);
        NotNamed();
    }
}

/// <summary>
/// Write of the database to the panel, by the model's synchronization (or users) definition.
/// </summary>
internal sealed class DeviceSyncOperation : PanelJobOperation
{
    private readonly IDbConnection database;
    private readonly DeviceSyncFlags options;

    internal DeviceSyncOperation(IDbConnection database, PanelConnection connection, IUdProgressIndicator progress, DeviceSyncFlags options) : base(connection, progress, PanelPermissions.Upload, PanelPermissions.None, "Upload")
    {
        this.database = database;
        this.options = options;
    }

    protected override void RunUpload()
    {
        string definition = (options & DeviceSyncFlags.Panel) != 0 ? GetContext().ResolveSynchronizationDefinition() : GetContext().ResolveUsersDefinition();
        GetContext().VerifyPanelConfiguration(true, false);
        NotNamed();
    }
}

/// <summary>
/// Upload of the panel's event log into the database (EvteTix's LogUploadOperation).
/// </summary>
internal sealed partial class EventDetails : PanelJobOperation
{
    private readonly IDbConnection database;

    internal EventDetails(IDbConnection database, PanelConnection connection, IUdProgressIndicator progress) : base(connection, progress, PanelPermissions.LogRead, PanelPermissions.None, "LogRead")
    {
        this.database = database;
    }

    protected override void RunUpload()
    {
        NotNamed();
    }
}

/// <summary>
/// Comparison of the panel configuration with the database (EvteTix's SynchronizeOperation).
/// </summary>
internal sealed class SynchronizeReportOperation : PanelJobOperation
{
    private readonly IDbConnection database;

    internal SynchronizeReportOperation(IDbConnection database, PanelConnection connection, IUdProgressIndicator progress) : base(connection, progress, PanelPermissions.Download, PanelPermissions.None, "Download")
    {
        this.database = database;
    }

    internal IList<SynchronizeReport> Reports { get; private set; }

    protected override void RunUpload()
    {
        GetContext().ResolveSynchronizationDefinition();
        Reports = new List<SynchronizeReport>();
    }
}

/// <summary>
/// Change of the panel's account code (EvteTix's AccountCodeChange, Ats:ChangeAccountCode).
/// </summary>
internal sealed class AccountCodeChangeOperation : PanelJobOperation
{
    private readonly string accountCode;

    internal AccountCodeChangeOperation(PanelConnection connection, IUdProgressIndicator progress, string accountCode) : base(connection, progress, PanelPermissions.Upload, PanelPermissions.None, "ChangeAccountCode")
    {
        this.accountCode = accountCode;
    }

    protected override void RunUpload()
    {
        IMessage request = GetContext().CreateMessage("Ats:ChangeAccountCode");

        request.SetProperty("AccountCode", 0, accountCode);

        GetContext().EndReceiveMessage(GetContext().BeginSendMessage(request, null));
    }
}

/// <summary>
/// Change of the panel's master encryption key.
/// </summary>
internal sealed class MasterKeyChangeOperation : PanelJobOperation
{
    private readonly EncryptionMode encryptionMode;
    private readonly string[] passwords;

    internal MasterKeyChangeOperation(PanelConnection connection, IUdProgressIndicator progress, EncryptionMode encryptionMode, string[] passwords) : base(connection, progress, PanelPermissions.Upload, PanelPermissions.None, "ChangeMasterEncryptionKey")
    {
        this.encryptionMode = encryptionMode;
        this.passwords = passwords;
    }

    protected override void RunUpload()
    {
        NotNamed();
    }
}

/// <summary>
/// Upgrade of the panel's firmware.
/// </summary>
internal sealed class FirmwareUpgradeOperation : PanelJobOperation
{
    private readonly RfuDetails rfuDetails;
    private readonly byte[] imageData;
    private readonly string login;
    private readonly string password;

    internal FirmwareUpgradeOperation(PanelConnection connection, IUdProgressIndicator progress, RfuDetails rfuDetails, byte[] imageData, string login, string password) : base(connection, progress, PanelPermissions.FirmwareUpgrade, PanelPermissions.None, "FirmwareUpgrade")
    {
        this.rfuDetails = rfuDetails;
        this.imageData = imageData;
        this.login = login;
        this.password = password;
    }

    internal override KeyValuePair<string, string>? GetHeader()
    {
        return new KeyValuePair<string, string>(login, password);
    }

    protected override void RunUpload()
    {
        NotNamed();
    }
}

/// <summary>
/// Upgrade of a device on the panel's bus.
/// </summary>
internal sealed class DeviceUpgradeOperation : PanelJobOperation
{
    private readonly byte[] imageData;
    private readonly string login;
    private readonly string password;

    internal DeviceUpgradeOperation(PanelConnection connection, IUdProgressIndicator progress, byte[] imageData, string login, string password) : base(connection, progress, PanelPermissions.FirmwareUpgrade, PanelPermissions.None, "DeviceUpgrade")
    {
        this.imageData = imageData;
        this.login = login;
        this.password = password;
    }

    internal override KeyValuePair<string, string>? GetHeader()
    {
        return new KeyValuePair<string, string>(login, password);
    }

    protected override void RunUpload()
    {
        NotNamed();
    }
}

/// <summary>
/// Read and write of the panel's access-control (CDC) records.
/// </summary>
internal static class CdcOperations
{
    internal sealed class CdcReadOperation : PanelJobOperation
    {
        private readonly IDbConnection database;
        private readonly int[] indexes;

        internal CdcReadOperation(IDbConnection database, PanelConnection connection, IUdProgressIndicator progress, int[] indexes) : base(connection, progress, PanelPermissions.Download, PanelPermissions.None, "CDCRead")
        {
            this.database = database;
            this.indexes = indexes;
        }

        protected override void RunUpload()
        {
            NotNamed();
        }
    }

    internal sealed class CdcWriteOperation : PanelJobOperation
    {
        private readonly IDbConnection database;
        private readonly int[] indexes;

        internal CdcWriteOperation(IDbConnection database, PanelConnection connection, IUdProgressIndicator progress, int[] indexes) : base(connection, progress, PanelPermissions.Upload, PanelPermissions.None, "CDCWrite")
        {
            this.database = database;
            this.indexes = indexes;
        }

        protected override void RunUpload()
        {
            NotNamed();
        }
    }
}
