// Joined from EvteTix 014 (EvteTix/Panel/Connection/PanelConnection.Framework.cs) into ZENBEZA, in ZENBEZA's names:
// the session framework PanelConnection is written against, which no family holds under these names.
// ProtocolOperation is EvteTix's ConnectionOperation (its steps under the names FileUploadTask overrides),
// MessageExchange its MessageSendOperation, the account-code change its AccountCodeChange. The other operations
// PanelConnection starts exist in no family: written from PanelConnection's calls, each asks the panel for the
// access its job needs (ConnectAndAuthenticate) and then runs what the tree has of its job.
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading;
using Ace;
using Ace.Ats;
using UdPluginApi.Utilities;
using ZENBEZA.Panel.Connection;
using ZENBEZA.Panel.Connection.Synchronization;
using ZENBEZA.Utilities;
using ZalvaRel.Extensions;
using ZalvaRel.IoC;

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

    protected internal PanelConnection GetContext()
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
    /// The state the job leaves the panel's sessions in: logged in with the job's access.
    /// </summary>
    protected IPanelFlags GetFlags()
    {
        return new SessionFlags(true, GetContext().GetUserInfoIndex() != null, true, false);
    }
}

/// <summary>
/// A job of the record synchronizer: each group of the definitions its options name is compared
/// with the database and, unless the job only compares, moved in its direction (a read pushes the
/// panel's records into the database, a write pulls the database's records to the panel). Its
/// tasks' steps make its progress.
/// </summary>
internal abstract class RecordSyncOperation : PanelJobOperation
{
    private readonly IDbConnection database;
    private readonly SyncMode mode;
    private IList<SynchronizeReport> reports;

    protected RecordSyncOperation(IDbConnection database, PanelConnection connection, IUdProgressIndicator progress, PanelPermissions required, string name, SyncMode mode) : base(connection, progress, required, PanelPermissions.None, name)
    {
        this.database = database;
        this.mode = mode;
    }

    protected IDbConnection GetDatabase()
    {
        return database;
    }

    /// <summary>
    /// The synchronisation reports of the groups, once the job ran.
    /// </summary>
    internal IList<SynchronizeReport> Reports => reports;

    /// <summary>
    /// The definitions (family data files) whose groups the job moves.
    /// </summary>
    protected abstract IEnumerable<string> GetDefinitions();

    /// <summary>
    /// The host's check of the panel's configuration before the job moves anything.
    /// </summary>
    protected virtual void Verify()
    {
    }

    /// <summary>
    /// True when the panel's communication settings may have come with the job: the session is
    /// set up again on them afterwards.
    /// </summary>
    protected virtual bool ResetsCommunication()
    {
        return false;
    }

    protected override void RunUpload()
    {
        Verify();
        Synchronize();
        if (ResetsCommunication())
        {
            GetContext().ResetConnection();
        }
    }

    private void Synchronize()
    {
        PanelConnection connection = GetContext();
        var root = new SyncContext(database, connection);
        IPanelStatusSource status = new ControlContext(true, true);
        var tasks = new List<PanelTaskBase> { new RecordSynchronizer.ConnectionCloseTask(connection, status.GetProbe()) };
        var synchronizers = new List<KeyValuePair<RecordSynchronizer, IIndexedValues>>();
        try
        {
            foreach (string definition in GetDefinitions())
            {
                ConfigDocument document = connection.Resolve<IEntryLookup>().FindEntry(definition);
                IIndexedValues values = null;
                if (!string.IsNullOrEmpty(document.GetTitle()))
                {
                    values = connection.Resolve<IIndexedValues>();
                    tasks.Add(new PanelPropertySync(connection, document.GetTitle(), values));
                }
                foreach (ConfigGroup group in document.GetGroups())
                {
                    synchronizers.Add(new KeyValuePair<RecordSynchronizer, IIndexedValues>(new RecordSynchronizer(root, ReportError, database, connection, group, mode), values));
                }
            }
            var link = new PanelLink(synchronizers.Sum(entry => entry.Key.EnumerateIndices(false).Count()));
            tasks.Add(new PanelConnectionSession(connection, link));
            foreach (KeyValuePair<RecordSynchronizer, IIndexedValues> entry in synchronizers)
            {
                RecordSynchronizer synchronizer = entry.Key;
                if (mode == SyncMode.PushAll || mode == SyncMode.PushChanged)
                {
                    tasks.Add(new ProgressReporter(1, synchronizer.GetTargetName(), report => synchronizer.RunInitialPass(root)));
                }
                tasks.Add(new RecordSynchronizer.ValueLoadTask(synchronizer, entry.Value, link));
                if (mode != SyncMode.Compare)
                {
                    tasks.Add(new RecordSynchronizer.PopulateTask(synchronizer, link, SyncStrategy.Resolve));
                    tasks.Add(new RecordSynchronizer.ChangeResolverTask(synchronizer, status));
                    tasks.Add(new RecordSynchronizer.BitmaskSyncTask(synchronizer, false));
                }
                if (mode == SyncMode.PullAll || mode == SyncMode.PullChanged)
                {
                    tasks.Add(new ProgressReporter(1, synchronizer.GetTargetName(), report => synchronizer.RunFinalPass(root)));
                }
            }
            Run(tasks);
            reports = synchronizers.Select(entry => entry.Key.BuildReport()).ToList();
        }
        finally
        {
            foreach (KeyValuePair<RecordSynchronizer, IIndexedValues> entry in synchronizers)
            {
                entry.Key.Dispose();
            }
        }
    }

    /// <summary>
    /// Runs the tasks in turn; the steps they report, out of all their weights, are the job's
    /// progress.
    /// </summary>
    private void Run(IList<PanelTaskBase> tasks)
    {
        int total = Math.Max(1, tasks.Sum(task => task.GetWeight()));
        int done = 0;
        IUdProgressIndicator progress = GetProgressIndicator();
        foreach (PanelTaskBase task in tasks)
        {
            progress?.Progress(Math.Min(100, done * 100 / total), task.GetDescription());
            task.Run((steps, text) =>
            {
                done += steps;
                progress?.Progress(Math.Min(100, done * 100 / total), text);
            });
        }
    }

    /// <summary>
    /// The definitions a job's options name: the configuration, the users, the access-control
    /// (SYTELOR) data and its communication settings.
    /// </summary>
    protected IEnumerable<string> GetDefinitions(bool panel, bool users, bool access, bool communication)
    {
        PanelConnection connection = GetContext();
        if (panel)
        {
            yield return connection.ResolveSynchronizationDefinition();
        }
        if (users)
        {
            yield return connection.ResolveUsersDefinition();
        }
        if (access)
        {
            yield return connection.ResolveAccessDefinition();
        }
        if (communication)
        {
            yield return connection.ResolveNotificationsDefinition();
        }
    }
}

/// <summary>
/// Read of the panel configuration into the database (EvteTix's DownloadOperation): all of it
/// (SelectedRead) or what changed (SynchronizationPanelMaster).
/// </summary>
internal sealed class PanelSyncOperation : RecordSyncOperation
{
    private readonly PanelSyncFlags options;

    internal PanelSyncOperation(IDbConnection database, PanelConnection connection, IUdProgressIndicator progress, PanelSyncFlags options)
        : base(database, connection, progress, PanelPermissions.Download, "Download", (options & (PanelSyncFlags.General | PanelSyncFlags.ResetCommunication)) != 0 ? SyncMode.PushAll : SyncMode.PushChanged)
    {
        this.options = options;
    }

    protected override IEnumerable<string> GetDefinitions()
    {
        return GetDefinitions((options & PanelSyncFlags.Panel) != 0, (options & PanelSyncFlags.Users) != 0, (options & PanelSyncFlags.SYTELOR) != 0, (options & PanelSyncFlags.CDC4Communication) != 0);
    }

    protected override void Verify()
    {
        GetContext().VerifyPanelConfiguration(false, true);
    }

    protected override bool ResetsCommunication()
    {
        return (options & PanelSyncFlags.ResetCommunication) != 0;
    }
}

/// <summary>
/// Write of the database to the panel: all of it (SelectedWrite) or what changed
/// (SynchronizationDLMaster).
/// </summary>
internal sealed class DeviceSyncOperation : RecordSyncOperation
{
    private readonly DeviceSyncFlags options;

    internal DeviceSyncOperation(IDbConnection database, PanelConnection connection, IUdProgressIndicator progress, DeviceSyncFlags options)
        : base(database, connection, progress, PanelPermissions.Upload, "Upload", (options & (DeviceSyncFlags.General | DeviceSyncFlags.ResetCommunication)) != 0 ? SyncMode.PullAll : SyncMode.PullChanged)
    {
        this.options = options;
    }

    protected override IEnumerable<string> GetDefinitions()
    {
        return GetDefinitions((options & DeviceSyncFlags.Panel) != 0, (options & DeviceSyncFlags.Users) != 0, (options & DeviceSyncFlags.SYTELOR) != 0, (options & DeviceSyncFlags.CDC4Communication) != 0);
    }

    protected override void Verify()
    {
        GetContext().VerifyPanelConfiguration(true, false);
    }

    protected override bool ResetsCommunication()
    {
        return (options & DeviceSyncFlags.ResetCommunication) != 0;
    }
}

/// <summary>
/// Comparison of the panel configuration with the database (EvteTix's SynchronizeOperation): the
/// synchronisation definition's groups are compared and reported, nothing is moved.
/// </summary>
internal sealed class SynchronizeReportOperation : RecordSyncOperation
{
    internal SynchronizeReportOperation(IDbConnection database, PanelConnection connection, IUdProgressIndicator progress) : base(database, connection, progress, PanelPermissions.Download, "Download", SyncMode.Compare)
    {
    }

    protected override IEnumerable<string> GetDefinitions()
    {
        return GetDefinitions(true, false, false, false);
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
