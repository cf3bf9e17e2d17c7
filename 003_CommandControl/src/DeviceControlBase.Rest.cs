// The half of DeviceControlBase<,> (joined from ZENBEZA's ControlBase, DeviceControlBase.cs) that no
// family holds, written from its callers: starting the control on the panel (RunControl), stopping it
// (StartRetry) and the states it runs through, after ZENBEZA's ControlHost (035), which acquires,
// polls and releases its panel control the same way. The rest are the names BraleNix's controls call
// the base's members by (each file of 003 names them its own way).
using System;
using System.Collections.Generic;
using System.Threading;
using BraleNix.CommandControl;
using BraleNix.Utilities;
using UdPluginApi;
using UdPluginApi.Data;
using UdPluginApi.Events;
using UdPluginApi.Utilities;

/// <summary>
/// Starting a control returns the error it ended with (LastException); ClearError stops it.
/// Joined from ZENBEZA (035 IGenericEnumerator.cs).
/// </summary>
interface IErrorHolder { Exception LastException(); void ClearError(); }

/// <summary>
/// The run state of a control: Stopped (5) refuses every later operation.
/// </summary>
internal enum RunState2
{
    Created = 0,
    Started = 1,
    Ready = 2,
    Busy = 3,
    Failed = 4,
    Stopped = 5
}

/// <summary>
/// A control as the command and control controller runs it: started for an operation, given the
/// view's actions, stopped.
/// </summary>
internal interface IDeviceControl
{
    Exception Start();
    void Stop();
    bool IsFinished();
    void ExecuteServiceAction(ServiceActions action, object[] arguments);

    /// <summary>
    /// The device type and command the control reports its view changes under; its view sends its
    /// actions back under them.
    /// </summary>
    KeyValuePair<ATSDevices, int> ViewKey { get; }
}

internal abstract partial class DeviceControlBase<ConfigurationType, CommandEnumType> : IDeviceControl
{
    /// <summary>
    /// An action of the control's view (the views' controls handle theirs; an operation has none).
    /// </summary>
    protected internal virtual void ExecuteServiceAction(ServiceActions action, object[] arguments)
    {
    }

    Exception IDeviceControl.Start() => this.Start();

    void IDeviceControl.Stop() => this.Stop();

    bool IDeviceControl.IsFinished() => this.IsFinished();

    void IDeviceControl.ExecuteServiceAction(ServiceActions action, object[] arguments) => this.ExecuteServiceAction(action, arguments);

    KeyValuePair<ATSDevices, int> IDeviceControl.ViewKey => new KeyValuePair<ATSDevices, int>(this.Device, this.ViewCommand);

    /// <summary>
    /// The command the control reports its view changes under, the one the router keys its view by:
    /// the control's command (an enum on int), unless its view is keyed by another number.
    /// </summary>
    protected internal virtual int ViewCommand => (int)(object)this.GetParameter();

    /// <summary>
    /// Asks the panel for the control, attaches the control's listeners and handles its first
    /// state as a change; the monitor then polls the state every 500 ms.
    /// </summary>
    private void RunControl(object state)
    {
        ConfigurationType control = this._beginControl();
        this._control = control;
        control.ConnectionLost += this.OnConnectionLost;
        this.AttachListeners(control);
        this._consoleStatus = control.Status();
        if (!this.TryUpdateState(RunState2.Started, RunState2.Ready))
        {
            return;
        }

        this.Update();
        this.StartAsyncWork();
    }

    /// <summary>
    /// Stops the control once: the monitor ends, the control's listeners are detached and the
    /// panel control is released; the view is told the control ended.
    /// </summary>
    private void StartRetry()
    {
        if (Interlocked.Exchange(ref this._controlState, (int)RunState2.Stopped) == (int)RunState2.Stopped)
        {
            return;
        }

        this.StopMonitoring();
        ConfigurationType control = this._control;
        if (control != null)
        {
            control.ConnectionLost -= this.OnConnectionLost;
            this.DetachListeners(control);
            try
            {
                control.Dispose();
            }
            catch (Exception ex)
            {
                if (this.GetFailureLog().LogOn)
                {
                    this.GetFailureLog().Write(string.Format(ResourceStrings.GetString(1698627428), ex));
                }
            }
        }

        this.ReportViewChange(ControlViewAction.EndControl);
    }

    /// <summary>
    /// The panel dropped the control: it is handled as an offline state.
    /// </summary>
    private void OnConnectionLost()
    {
        this._consoleStatus = ControlState.Offline;
        this.StartAsyncWork();
    }

    /// <summary>
    /// Starts the control; the error it failed with, or null.
    /// </summary>
    internal Exception Start()
    {
        try
        {
            return ((IErrorHolder)this).LastException();
        }
        catch (Exception ex)
        {
            return ex;
        }
    }

    internal void Stop() => ((IErrorHolder)this).ClearError();

    /// <summary>
    /// True once the control stopped or failed.
    /// </summary>
    internal bool IsFinished()
    {
        int state = Thread.VolatileRead(ref this._controlState);
        return state == (int)RunState2.Stopped || state == (int)RunState2.Failed;
    }

    // The names BraleNix's controls give the members above.

    protected ATSDevices DeviceType { get => this.Device; set => this.Device = value; }
    protected ATSDevices deviceType { get => this.Device; set => this.Device = value; }
    protected ATSDevices UpNotify { get => this.Device; set => this.Device = value; }
    protected ATSDevices SystemId { get => this.Device; set => this.Device = value; }
    protected int DeviceIdentifier => this.DeviceId;

    protected EventHandler<EventUdDeviceControlViewChangedParameters> ViewChanged => this.ViewChangedHandler;
    protected EventHandler<EventUdDeviceControlViewChangedParameters> ConvertEvents => this.ViewChangedHandler;
    protected EventHandler<EventUdDeviceControlViewChangedParameters> LogDocument => this.ViewChangedHandler;

    protected internal ConfigurationType GetController() => this.GetControl();
    protected internal ConfigurationType Control() => this.GetControl();
    protected internal ConfigurationType ControlTarget() => this.GetControl();
    protected internal ConfigurationType GetHandle() => this.GetControl();
    protected internal ConfigurationType GetDevice() => this.GetControl();

    protected internal CommandEnumType GetActionType() => (CommandEnumType)(object)this.ViewCommand;
    protected CommandEnumType View => this.GetParameter();

    protected IUdFailureLog GetLog() => this.GetFailureLog();
    protected IUdFailureLog FailureLog() => this.GetFailureLog();
    protected IUdFailureLog GetDeviceContext() => this.GetFailureLog();
    protected IUdFailureLog ControlContext() => this.GetFailureLog();
    protected IUdFailureLog Name => this.GetFailureLog();

    protected internal bool InvokeController(Action action) => this.RunGuarded(action);
    protected internal bool AttemptAlarmControlOperation(Action action) => this.RunGuarded(action);
    protected internal bool ExecuteMethodValidatingViewState(Action action) => this.RunGuarded(action);

    protected void NotifyView(ControlViewAction action) => this.ReportViewChange(action);
    protected void RequestViewAction(ControlViewAction action) => this.ReportViewChange(action);
    protected void DisplayControl(ControlViewAction action) => this.ReportViewChange(action);
    protected void OnChangeViewRequested(ControlViewAction action) => this.ReportViewChange(action);

    /// <summary>
    /// Ends the control (every name the controls give it).
    /// </summary>
    protected void EndOperation() => this.StartRetry();
    protected void Complete() => this.StartRetry();
    protected void EndControl() => this.StartRetry();
    protected void CheckStrategy() => this.StartRetry();

    /// <summary>
    /// Handles the control's current state again, on a worker.
    /// </summary>
    protected void AttemptCommandCompletion() => this.StartAsyncWork();

    protected void Report(int progress) => this.LogProgress(progress);
    protected void Update(int progress) => this.LogProgress(progress);
    protected void ReportResult(int progress, string text, UdLogSeverity severity) => this.ReportProgress(progress, text, severity);
    protected void WriteOperationLog(int progress, string text, UdLogSeverity severity) => this.ReportProgress(progress, text, severity);

    protected void WriteLog(string format, params object[] arguments) => this.LogInfoFormat(format, arguments);
    protected void WriteMessage(string text) => this.LogInfoFormat("{0}", new object[] { text });
    protected void EventFail(string text) => this.LogErrorFormat("{0}", new object[] { text });
    protected void EventError(string format, string message) => this.LogErrorFormat(format, new object[] { message });

    protected void SaveDocument(byte[] data, ContentType contentType, DocumentType documentType) => this.SendFile(data, contentType, documentType);
}
