// Joined from ZENBEZA's ControlBase (035_CommandControl/src/ControlBase.cs) into BraleNix's command and
// control as DeviceControlBase<,>, the base of 003's ControlViewBase and ControlOperationBase: its
// members carry the names BraleNix's controls override (GetStatusText, GetDescriptors,
// OnControlStateEnter/Exit, AttachListeners/DetachListeners) and ZENBEZA's ControlMode is BraleNix's
// ControlFlags. The half no family holds (starting, stopping, the state it runs in) and the other
// names the controls call it by are in DeviceControlBase.Rest.cs.
using BraleNix.Config;
using BraleNix.Utilities;
using System;
using System.Threading;
using UdPluginApi;
using UdPluginApi.Data;
using UdPluginApi.Events;
using UdPluginApi.Utilities;
using ZalvaRel;

internal abstract partial class DeviceControlBase<ConfigurationType, CommandEnumType> : IErrorHolder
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
    private ControlFlags _mode;

    protected internal abstract string GetStatusText(CommandEnumType command);

    protected internal abstract string[] GetDescriptors(CommandEnumType command);

    protected internal abstract void BindActions(CommandEnumType command);

    protected internal abstract void OnControlStateEnter(ControlState status);

    protected internal abstract void OnControlStateExit(ControlState status);

    /// <summary>
    /// What BeginControl receives: no features for a control without filters, the command's
    /// descriptors (the names the panel finds the control's devices by) when it has any, and the
    /// given features (areas, users, lines) otherwise.
    /// </summary>
    protected internal DeviceControlBase(
        IUdFailureLog logger,
        IActiveSystemControl activeSystem,
        int deviceId,
        CommandEnumType command,
        int[] features,
        EventHandler<EventUdDeviceControlProgressChangedParameters> progress,
        EventHandler<EventUdDeviceLog> log,
        EventHandler<EventUdDeviceControlViewChangedParameters> view,
        ControlFlags mode)
    {
        this._logger = logger;
        this._iAS = activeSystem;
        this.DeviceId = deviceId;
        this._command = command;
        this._mode = mode;
        this.ProgressHandler = progress;
        this.LogHandler = log;
        this.ViewChangedHandler = view;
        if (mode == ControlFlags.NoFilters)
        {
            int[] noFeatures = new int[0];
            this._beginControl = () => this._iAS.BeginControl<ConfigurationType>(noFeatures);
            return;
        }

        // GetDescriptors is abstract and is called here from the base constructor, so an override
        // runs before the derived constructor body and must not read fields that body sets.
        string[] arguments = this.GetDescriptors(command);
        if (arguments == null || arguments.Length == 0)
        {
            this._beginControl = () => this._iAS.BeginControl<ConfigurationType>(features);
            return;
        }

        this._beginControl = () => this._iAS.BeginControl<ConfigurationType>(arguments);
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
            throw new ObjectDisposedException(ResourceStrings.GetString(1698626700));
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
        this.TryUpdateState(RunState2.Created, RunState2.Started);
        try
        {
            this.ReportViewChange(ControlViewAction.StartControl);
            this.RunControl(null);
        }
        catch (ObjectDisposedException ex)
        {
            if (this.GetFailureLog().LogOn)
            {
                this.GetFailureLog().Write(string.Format(ResourceStrings.GetString(1698626805), ex));
            }
        }
        catch (Exception ex)
        {
            if (this.GetFailureLog().LogOn)
            {
                this.GetFailureLog().Write(string.Format(ResourceStrings.GetString(1698627428), ex));
            }

            this.LogError(ex, 0);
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
        this.LogInfoFormat(ResourceStrings.GetString(1698627457), new object[] { textId });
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
        this.LogInfoFormat(ResourceStrings.GetString(1698627559), new object[] { action });
        if (this.ViewChangedHandler != null)
        {
            this.ViewChangedHandler(this, new EventUdDeviceControlViewChangedParameters(this.DeviceId, (int)this.Device, this.ViewCommand, action));
        }
    }

    protected virtual void AttachListeners(ConfigurationType c)
    {
    }

    protected virtual void DetachListeners(ConfigurationType c)
    {
    }

    protected internal void StartAsyncWork()
    {
        ZalvaRel.Utilities.FireAndForget(this.GetFailureLog(), ResourceStrings.GetString(1698627083), new WaitCallback(this.TryChangeStatus), null);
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
            // Any other exception leaves the control in Failed, so every later RunGuarded and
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
        this.StartRetry();
    }

    private void OnConsoleHasReturnedOnline(bool isOnline)
    {
        ControlState consoleStatus = this._consoleStatus;
        // An unknown or offline panel ends the control. An error is recorded unless the control
        // was cancelled or already holds one.
        if (consoleStatus == ControlState.Unknown || consoleStatus == ControlState.Offline)
        {
            if (Thread.VolatileRead(ref this._controlState) != 5 && this._error == null)
            {
                this._error = new Exception(ConfigValues.GetConnectionFailedText());
            }

            this.Retry(null);
            this.ReportViewChange(ControlViewAction.EndControl);
            return;
        }

        if (isOnline)
        {
            this.OnControlStateEnter(this._consoleStatus);
            return;
        }

        this.OnControlStateExit(this._consoleStatus);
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
                this.GetFailureLog().Write(string.Format(ResourceStrings.GetString(1698627099), state, ex));
            }

            this.TryUpdateState(RunState2.Busy, RunState2.Failed);
            this.ReportViewChange(ControlViewAction.EndControl);
            this._error = ex;
            return;
        }

        try
        {
            this.OnConsoleHasReturnedOnline(isOnline);
        }
        catch (Exception ex)
        {
            if (this.GetFailureLog().LogOn)
            {
                this.GetFailureLog().Write(string.Format(ResourceStrings.GetString(1698627099), state, ex));
            }

            // Only the first error is kept; a later one never overwrites it.
            Interlocked.CompareExchange(ref this._error, ex, null);
            this.ReportViewChange(ControlViewAction.EndControl);
            this.ReportProgress(0, ex.Message, UdLogSeverity.Error);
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
