// Joined from ZENBEZA's command and control (035 ControlBase.cs) into the EvteTix family: the
// base of 011's ControlCommandBase (its dj<,>). ZENBEZA's device enum is EvteTix's ATSDevices, its
// offline console state EvteTix's Destroyed, its texts 011's (StringResolver, LocalizedResources).
// Its other half (starting and releasing the panel's control), ControlMode, RunState and IErrorHolder
// are in ControlBase.Rest.cs.
using EvteTix.Utilities;
using System;
using System.Threading;
using UdPluginApi;
using UdPluginApi.Data;
using UdPluginApi.Events;
using UdPluginApi.Utilities;
using ZalvaRel;

internal abstract partial class ControlBase<ConfigurationType, CommandEnumType> : IErrorHolder
    where ConfigurationType : IControlGeneric
    where CommandEnumType : struct
{
    internal int DeviceId;

    internal ATSDevices Device;

    protected EventHandler<EventUdDeviceLog> LogHandler;
    /// <summary>
    /// Handlers are stored as passed in and are raised only when not null; each log and progress
    /// method checks for null first.
    /// </summary>
    protected EventHandler<EventUdDeviceControlProgressChangedParameters> ProgressHandler;
    protected EventHandler<EventUdDeviceControlViewChangedParameters> ViewChangedHandler;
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
    private ControlMode _mode = ControlMode.ControlledByAs;

    protected internal abstract string GetDescription(CommandEnumType command);

    protected internal abstract string[] GetArguments(CommandEnumType command);

    protected internal abstract void BindActions(CommandEnumType command);

    protected internal abstract void OnControlState(ControlState status);

    protected internal abstract void OnControlStateFailed(ControlState status);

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
        ControlMode mode)
    {
        this._logger = logger;
        this._iAS = activeSystem;
        this.DeviceId = deviceId;
        this._command = command;
        this._mode = mode;
        this.ProgressHandler = progress;
        this.LogHandler = log;
        this.ViewChangedHandler = view;
        if (mode == ControlMode.NoFeatures)
        {
            int[] noFeatures = new int[0];
            this._beginControl = () => this._iAS.BeginControl<ConfigurationType>(noFeatures);
            return;
        }

        if (mode == ControlMode.Silent)
        {
            this._beginControl = () => this._iAS.BeginControl<ConfigurationType>(features);
            return;
        }

        if (mode == ControlMode.ControlledByAs)
        {
            // GetArguments is abstract and is called here from the base constructor, so an
            // override runs before the derived constructor body and must not read fields that body
            // sets.
            string[] arguments = this.GetArguments(command);
            this._beginControl = () => this._iAS.BeginControl<ConfigurationType>(arguments);
        }
    }

    protected IUdFailureLog GetFailureLog()
    {
        return this._logger;
    }

    protected internal CommandEnumType GetParameter()
    {
        return this._command;
    }

    protected internal ConfigurationType GetControl()
    {
        ConfigurationType control = this._control;
        // A null control is reported as disposed, so callers see ObjectDisposedException and never
        // a null reference.
        if (control == null)
        {
            throw new ObjectDisposedException(StringResolver.GetString(1698626700));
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
    Exception IErrorHolder.LastException()
    {
        this.TryUpdateState(RunState.Created, RunState.Started);
        try
        {
            this.ReportViewChange(ControlViewAction.StartControl);
            this.RunControl(null);
        }
        catch (ObjectDisposedException ex)
        {
            if (this.GetFailureLog().LogOn)
            {
                this.GetFailureLog().Write(string.Format(StringResolver.GetString(1698626805), ex));
            }
        }
        catch (Exception exception)
        {
            if (this.GetFailureLog().LogOn)
            {
                this.GetFailureLog().Write(string.Format(StringResolver.GetString(1698627428), exception));
            }

            this.LogError(exception, 0);
            throw;
        }

        return this._error;
    }

    void IErrorHolder.ClearError()
    {
        this.Retry(null);
    }

    internal void LogError(Exception exception, int relatedTextIdentifier)
    {
        if (this.LogHandler != null)
        {
            this.LogHandler(this, new EventUdDeviceLog(this.DeviceId, UdLogSeverity.Error, relatedTextIdentifier, exception.Message));
        }
    }

    internal void LogErrorFormat(string format, object[] arguments)
    {
        if (this.LogHandler != null)
        {
            this.LogHandler(this, new EventUdDeviceLog(this.DeviceId, UdLogSeverity.Error, 0, string.Format(format, arguments)));
        }
    }

    internal void LogWarningFormat(string format, object[] arguments)
    {
        if (this.LogHandler != null)
        {
            this.LogHandler(this, new EventUdDeviceLog(this.DeviceId, UdLogSeverity.Warning, 0, string.Format(format, arguments)));
        }
    }

    internal void LogInfoFormat(string format, object[] arguments)
    {
        if (this.LogHandler != null)
        {
            this.LogHandler(this, new EventUdDeviceLog(this.DeviceId, UdLogSeverity.Information, 0, string.Format(format, arguments)));
        }
    }

    internal void LogProgress(int textId)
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
        this.LogInfoFormat(StringResolver.GetString(1698627457), new object[] { textId });
        if (this.ProgressHandler != null)
        {
            this.ProgressHandler(null, new EventUdDeviceControlProgressChangedParameters(this.DeviceId, textId, text, deviceLogSeverity));
        }
    }

    internal void SendFile(byte[] data, ContentType contentType, DocumentType documentType)
    {
        // The data is zipped before it is passed on, so the file handler always receives zipped
        // bytes.
        data = UdFiles.ZipByteArray(this.GetFailureLog(), data);
        if (this.FileHandler != null)
        {
            this.FileHandler(null, new EventUdFileParameters(0, this.DeviceId, data, contentType, documentType));
        }
    }

    internal void ReportViewChange(ControlViewAction action)
    {
        this.LogInfoFormat(StringResolver.GetString(1698627559), new object[] { action });
        if (this.ViewChangedHandler != null)
        {
            // The command enum is boxed and then cast to int, so CommandEnumType must be an enum
            // whose underlying type is int, or this cast throws.
            this.ViewChangedHandler(this, new EventUdDeviceControlViewChangedParameters(this.DeviceId, (int)this.Device, (int)(object)this.GetParameter(), action));
        }
    }

    protected virtual void OnControlAttached(ConfigurationType c)
    {
    }

    protected virtual void OnControlDetached(ConfigurationType c)
    {
    }

    protected internal void StartAsyncWork()
    {
        ZalvaRel.Utilities.FireAndForget(this.GetFailureLog(), StringResolver.GetString(1698627083), new WaitCallback(this.TryChangeStatus), null);
    }

    /// <summary>
    /// State 5 means cancelled and throws OperationCanceledException. Otherwise the action runs
    /// only when the state moves from Ready to Busy, so overlapping calls return false rather than
    /// run at the same time.
    /// </summary>
    protected internal bool RunGuarded(Action action)
    {
        if (Thread.VolatileRead(ref this._controlState) == 5)
        {
            throw new OperationCanceledException();
        }

        if (!this.TryUpdateState(RunState.Ready, RunState.Busy))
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
            return this.TryUpdateState(RunState.Busy, RunState.Ready);
        }
        catch (ControlStatusChangedException ex)
        {
            this._consoleStatus = ex.Status;
            this.Update();
            this.TryUpdateState(RunState.Busy, RunState.Ready);
            this.StartAsyncWork();
            return false;
        }
        catch (Exception error)
        {
            // Any other exception leaves the control in Failed, so every later RunGuarded and
            // monitor tick is refused.
            this.TryUpdateState(RunState.Busy, RunState.Failed);
            this._error = error;
            return false;
        }
    }

    private bool TryUpdateState(RunState fromState, RunState toState)
    {
        // This is an atomic compare-and-set. It succeeds only if the current state equals
        // fromState, so racing threads cannot both make the same transition.
        return (int)fromState == Interlocked.CompareExchange(ref this._controlState, (int)toState, (int)fromState);
    }

    private void Retry(object state)
    {
        this.StartRetry();
    }

    private void OnConsoleHasReturnedOnline(bool isOnline)
    {
        ControlState consoleStatus = this._consoleStatus;
        // An unknown or offline panel ends the control. An error is recorded unless the control
        // was cancelled or already holds one.
        if (consoleStatus == ControlState.Unknown || consoleStatus == ControlState.Destroyed)
        {
            if (Thread.VolatileRead(ref this._controlState) != 5 && this._error == null)
            {
                this._error = new Exception(LocalizedResources.GetText019());
            }

            this.Retry(null);
            this.ReportViewChange(ControlViewAction.EndControl);
            return;
        }

        if (isOnline)
        {
            this.OnControlState(this._consoleStatus);
            return;
        }

        this.OnControlStateFailed(this._consoleStatus);
    }

    private void OnConsoleTimeout(object sender, EventArgs eventArgs)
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

        if (!this.TryUpdateState(RunState.Ready, RunState.Busy))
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
            if (!this.TryUpdateState(RunState.Busy, RunState.Ready))
            {
                return;
            }

            this.Update();
        }
        catch (Exception ex)
        {
            if (this.GetFailureLog().LogOn)
            {
                this.GetFailureLog().Write(string.Format(StringResolver.GetString(1698627099), state, ex));
            }

            this.TryUpdateState(RunState.Busy, RunState.Failed);
            this.ReportViewChange(ControlViewAction.EndControl);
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
                this.GetFailureLog().Write(string.Format(StringResolver.GetString(1698627099), state, exception));
            }

            // Only the first error is kept; a later one never overwrites it.
            Interlocked.CompareExchange(ref this._error, exception, null);
            this.ReportViewChange(ControlViewAction.EndControl);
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
