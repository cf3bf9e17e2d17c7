// Joined from ZENBEZA 035 (ControlBase.cs) into the IXRIREL family, under the names IXRIREL's controls
// (TypedControl, IteratedControl and theirs) call its members by; its hidden texts take the numbers of
// IXRIREL's own version of this class (ManagedControlBase.cs) where that has the same line. Its other half,
// which no part holds (starting the control, closing it), is written from its callers at the end.
using IXRIREL.Utilities;
using System;
using System.Threading;
using UdPluginApi;
using UdPluginApi.Data;
using UdPluginApi.Events;
using UdPluginApi.Utilities;
using ZalvaRel;

internal abstract partial class ControlBase<ConfigurationType, CommandEnumType> : IFailureCarrier
    where ConfigurationType : IControlGeneric
    where CommandEnumType : struct
{
    internal int chId;

    internal ATSDevices ATSDevice;

    protected EventHandler<EventUdDeviceLog> LogHandler;
    /// <summary>
    /// Handlers are stored as passed in and are raised only when not null; each log and progress
    /// method checks for null first.
    /// </summary>
    protected EventHandler<EventUdDeviceControlProgressChangedParameters> ProgressHandler;
    protected EventHandler<EventUdDeviceControlViewChangedParameters> ViewChanged;
    protected EventHandler<EventUdFileParameters> FileHandler;
    private readonly Func<ConfigurationType> _beginControl;
    private readonly IActiveSystemControl _iAS;
    private CommandEnumType _command;
    private int _controlState;
    private ConfigurationType _control;
    private Timer _monitor;
    private Exception _error;
    private ControlState _consoleStatus;
    private readonly IUdFailureLog _logger;
    private ControlMode2 _mode = ControlMode2.Service;

    protected internal abstract string GetLabel(CommandEnumType command);

    protected internal abstract string[] GetStatusKeys(CommandEnumType command);

    protected internal abstract void BindHandler(CommandEnumType command);

    protected internal abstract void OnStateEntered(ControlState status);

    protected internal abstract void OnStateConfirmed(ControlState status);

    /// <summary>
    /// The mode alone picks what BeginControl receives: no features, the given features, or the
    /// command's arguments. Any other mode leaves the begin delegate unset.
    /// </summary>
    protected internal ControlBase(
        IUdFailureLog logger,
        IActiveSystemControl activeSystem,
        int deviceId,
        CommandEnumType command,
        int[] features,
        EventHandler<EventUdDeviceControlProgressChangedParameters> progress,
        EventHandler<EventUdDeviceLog> log,
        EventHandler<EventUdDeviceControlViewChangedParameters> view,
        ControlMode2 mode)
    {
        this._logger = logger;
        this._iAS = activeSystem;
        this.chId = deviceId;
        this._command = command;
        this._mode = mode;
        this.ProgressHandler = progress;
        this.LogHandler = log;
        this.ViewChanged = view;
        if (mode == ControlMode2.Standard)
        {
            int[] noFeatures = new int[0];
            this._beginControl = () => this._iAS.BeginControl<ConfigurationType>(noFeatures);
            return;
        }

        if (mode == ControlMode2.Area)
        {
            this._beginControl = () => this._iAS.BeginControl<ConfigurationType>(features);
            return;
        }

        if (mode == ControlMode2.Service)
        {
            // GetStatusKeys is abstract and is called here from the base constructor, so an
            // override runs before the derived constructor body and must not read fields that body
            // sets.
            string[] arguments = this.GetStatusKeys(command);
            this._beginControl = () => this._iAS.BeginControl<ConfigurationType>(arguments);
        }
    }

    protected IUdFailureLog GetFailureLog()
    {
        return this._logger;
    }

    protected internal CommandEnumType GetCurrentAction()
    {
        return this._command;
    }

    protected internal ConfigurationType GetDevice()
    {
        ConfigurationType control = this._control;
        // A null control is reported as disposed, so callers see ObjectDisposedException and never
        // a null reference.
        if (control == null)
        {
            throw new ObjectDisposedException(ManifestStringTable.ResolveString(-1378802401));
        }

        return control;
    }

    internal EventHandler<EventUdFileParameters> GetFileHandler()
    {
        return this.FileHandler;
    }

    internal void SetFileHandler(EventHandler<EventUdFileParameters> value)
    {
        this.FileHandler = value;
    }

    /// <summary>
    /// Starting the control is tied to fetching the last error. An ObjectDisposedException is only
    /// written to the failure log; any other failure is logged to the host and rethrown.
    /// </summary>
    Exception IFailureCarrier.GetException()
    {
        this.TryUpdateState(RunState2.Created, RunState2.Started);
        try
        {
            this.NotifyView(ControlViewAction.AddingControl);
            this.RunControl(null);
        }
        catch (ObjectDisposedException ex)
        {
            if (this.GetFailureLog().LogOn)
            {
                this.GetFailureLog().Write(string.Format(ManifestStringTable.ResolveString(-1378803207), ex));
            }
        }
        catch (Exception exception)
        {
            if (this.GetFailureLog().LogOn)
            {
                this.GetFailureLog().Write(string.Format(ManifestStringTable.ResolveString(-1378803315), exception));
            }

            this.LogError(exception, 0);
            throw;
        }

        return this._error;
    }

    void IFailureCarrier.ClearException()
    {
        this.Retry(null);
    }

    internal void LogError(Exception exception, int relatedTextIdentifier)
    {
        if (this.LogHandler != null)
        {
            this.LogHandler(this, new EventUdDeviceLog(this.chId, UdLogSeverity.Error, relatedTextIdentifier, exception.Message));
        }
    }

    internal void WriteLog(string format, object[] arguments)
    {
        if (this.LogHandler != null)
        {
            this.LogHandler(this, new EventUdDeviceLog(this.chId, UdLogSeverity.Error, 0, string.Format(format, arguments)));
        }
    }

    internal void LogWarningFormat(string format, object[] arguments)
    {
        if (this.LogHandler != null)
        {
            this.LogHandler(this, new EventUdDeviceLog(this.chId, UdLogSeverity.Warning, 0, string.Format(format, arguments)));
        }
    }

    internal void ViewLog(string format, object[] arguments)
    {
        if (this.LogHandler != null)
        {
            this.LogHandler(this, new EventUdDeviceLog(this.chId, UdLogSeverity.Information, 0, string.Format(format, arguments)));
        }
    }

    internal void DoProgress(int textId)
    {
        this.ReportProgress(textId, string.Empty, UdLogSeverity.Information);
    }

    internal void LogProgressMessage(int textId, string text)
    {
        this.ReportProgress(textId, text, UdLogSeverity.Information);
    }

    internal void ReportProgress(int textId, string text, UdLogSeverity deviceLogSeverity)
    {
        // Every progress report also goes to the device log as an information entry that carries
        // the text id.
        this.ViewLog(ManifestStringTable.ResolveString(-1378802337), new object[] { textId });
        if (this.ProgressHandler != null)
        {
            this.ProgressHandler(null, new EventUdDeviceControlProgressChangedParameters(this.chId, textId, text, deviceLogSeverity));
        }
    }

    internal void SendFile(byte[] data, ContentType contentType, DocumentType documentType)
    {
        // The data is zipped before it is passed on, so the file handler always receives zipped
        // bytes.
        data = UdFiles.ZipByteArray(this.GetFailureLog(), data);
        if (this.FileHandler != null)
        {
            this.FileHandler(null, new EventUdFileParameters(0, this.chId, data, contentType, documentType));
        }
    }

    internal void NotifyView(ControlViewAction action)
    {
        this.ViewLog(ManifestStringTable.ResolveString(-1378802305), new object[] { action });
        if (this.ViewChanged != null)
        {
            // The command enum is boxed and then cast to int, so CommandEnumType must be an enum
            // whose underlying type is int, or this cast throws.
            this.ViewChanged(this, new EventUdDeviceControlViewChangedParameters(this.chId, (int)this.ATSDevice, (int)(object)this.GetCurrentAction(), action));
        }
    }

    protected virtual void Subscribe(ConfigurationType c)
    {
    }

    protected virtual void Unsubscribe(ConfigurationType c)
    {
    }

    protected internal void StartAsyncWork()
    {
        ZalvaRel.Utilities.FireAndForget(this.GetFailureLog(), ManifestStringTable.ResolveString(-1378803000), new WaitCallback(this.TryChangeStatus), null);
    }

    /// <summary>
    /// State 5 means cancelled and throws OperationCanceledException. Otherwise the action runs
    /// only when the state moves from Ready to Busy, so overlapping calls return false rather than
    /// run at the same time.
    /// </summary>
    protected internal bool TryExecute(Action action)
    {
        if (Thread.VolatileRead(ref this._controlState) == (int)RunState2.Failed)
        {
            throw new OperationCanceledException();
        }

        if (!this.TryUpdateState(RunState2.Ready, RunState2.Busy))
        {
            return false;
        }

        try
        {
            // The monitor timer is stopped during the action so OnMonitor cannot poll the control
            // at the same moment; Update arms it again afterwards.
            this.StopMonitoring();
            action();
            this.Update();
            return this.TryUpdateState(RunState2.Busy, RunState2.Ready);
        }
        catch (ControlStatusChangedException ex)
        {
            this._consoleStatus = ex.Status;
            this.Update();
            this.TryUpdateState(RunState2.Busy, RunState2.Ready);
            this.StartAsyncWork();
            return false;
        }
        catch (Exception error)
        {
            // Any other exception leaves the control in Failed, so every later TryExecute and
            // monitor tick is refused.
            this.TryUpdateState(RunState2.Busy, RunState2.Failed);
            this._error = error;
            return false;
        }
    }

    private bool TryUpdateState(RunState2 fromState, RunState2 toState)
    {
        // This is an atomic compare-and-set. It succeeds only if the current state equals
        // fromState, so racing threads cannot both make the same transition.
        return (int)fromState == Interlocked.CompareExchange(ref this._controlState, (int)toState, (int)fromState);
    }

    private void Retry(object state)
    {
        this.UnsafeClose();
    }

    private void OnConsoleHasReturnedOnline(bool isOnline)
    {
        ControlState consoleStatus = this._consoleStatus;
        // An unknown or destroyed control ends the control. An error is recorded unless the control
        // was cancelled or already holds one.
        if (consoleStatus == ControlState.Unknown || consoleStatus == ControlState.Destroyed)
        {
            if (Thread.VolatileRead(ref this._controlState) != (int)RunState2.Failed && this._error == null)
            {
                this._error = new Exception(UiResources.ResourceText09());
            }

            this.Retry(null);
            this.NotifyView(ControlViewAction.UserFinished);
            return;
        }

        if (isOnline)
        {
            this.OnStateEntered(this._consoleStatus);
            return;
        }

        this.OnStateConfirmed(this._consoleStatus);
    }

    private void OnConsoleTimeout()
    {
        this.Retry(null);
    }

    private void OnMonitor(object state)
    {
        // Only the timer that is still registered may run; clearing the field first means each
        // timer fires at most once and a stale callback returns.
        Timer monitor = (Timer)state;
        if (Interlocked.CompareExchange(ref this._monitor, null, monitor) != monitor)
        {
            return;
        }

        if (!this.TryUpdateState(RunState2.Ready, RunState2.Busy))
        {
            return;
        }

        bool isOnline;
        try
        {
            ControlState consoleStatus = this._consoleStatus;
            this._consoleStatus = this._control.Status();
            // Despite its name, isOnline is true when the polled status differs from the previous
            // one.
            isOnline = !(this._consoleStatus == consoleStatus);
            if (!this.TryUpdateState(RunState2.Busy, RunState2.Ready))
            {
                return;
            }

            this.Update();
        }
        catch (Exception ex)
        {
            if (this.GetFailureLog().LogOn)
            {
                this.GetFailureLog().Write(string.Format(ManifestStringTable.ResolveString(-1378802803), state, ex));
            }

            this.TryUpdateState(RunState2.Busy, RunState2.Failed);
            this.NotifyView(ControlViewAction.UserFinished);
            this._error = ex;
            return;
        }

        try
        {
            this.OnConsoleHasReturnedOnline(isOnline);
        }
        catch (Exception exception)
        {
            if (this.GetFailureLog().LogOn)
            {
                this.GetFailureLog().Write(string.Format(ManifestStringTable.ResolveString(-1378802803), state, exception));
            }

            // Only the first error is kept; a later one never overwrites it.
            Interlocked.CompareExchange(ref this._error, exception, null);
            this.NotifyView(ControlViewAction.UserFinished);
            this.ReportProgress(0, exception.Message, UdLogSeverity.Error);
        }
    }

    private void Update()
    {
        if (this._monitor != null)
        {
            return;
        }

        Timer value = new Timer(new TimerCallback(this.OnMonitor));
        // This is a one-shot timer that fires after 500 ms with no period; each tick calls Update
        // to arm a new timer.
        _ = value.Change(500, -1);
        // If another thread registered a timer first, this one is discarded, so at most one
        // monitor timer exists.
        if (Interlocked.CompareExchange(ref this._monitor, value, null) != null)
        {
            value.Dispose();
        }
    }

    private void StopMonitoring()
    {
        Timer timer = Interlocked.Exchange(ref this._monitor, null);
        if (timer != null)
        {
            timer.Dispose();
        }
    }

    private void TryChangeStatus(object state)
    {
        this.OnConsoleHasReturnedOnline(true);
    }
}
