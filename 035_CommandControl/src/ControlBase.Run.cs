// The rest of ControlBase (its start and stop), written from its callers: ControlBase's start
// (IErrorHolder.LastException) runs RunControl, its stop and the lost panel StartRetry, and the
// controls end their command with CompleteOperation; ControlHost (the host-side version of this
// base) begins and releases its control the same way.
using System;
using UdPluginApi;
using UdPluginApi.Data;
using ZENBEZA.Utilities;

internal abstract partial class ControlBase<ConfigurationType, CommandEnumType>
{
    private readonly object _controlLock = new object();
    private Action _connectionLost;

    /// <summary>
    /// Begins the control on the panel connection (BeginControl, as the mode chose), attaches it and
    /// reads its first status; the monitor then follows the status every 500 ms. A refused control
    /// throws to the start, which logs it and passes it on.
    /// </summary>
    protected void RunControl(object state)
    {
        ConfigurationType control = this._beginControl();
        if (control == null)
        {
            throw new ObjectDisposedException(ResourceDecoder.GetString(1698626700));
        }

        lock (this._controlLock)
        {
            this._control = control;
            this._connectionLost = () => this.OnConsoleTimeout(this, EventArgs.Empty);
            control.ConnectionLost += this._connectionLost;
        }

        this.TryUpdateState(RunState2.Started, RunState2.Attached);
        this.OnControlAttached(control);
        string description = this.GetDescription(this._command);
        if (!string.IsNullOrEmpty(description))
        {
            this.ReportProgress(0, description, UdLogSeverity.Information);
        }

        this._consoleStatus = control.Status();
        this.TryUpdateState(RunState2.Attached, RunState2.Ready);
        this.Update();
        this.StartAsyncWork();
    }

    /// <summary>
    /// Stops the control: the monitor ends, and the control is detached from the panel connection
    /// and disposed, so later calls to GetControl see it as disposed. Stopping twice does nothing.
    /// </summary>
    protected internal void StartRetry()
    {
        this.StopMonitoring();
        ConfigurationType control;
        Action connectionLost;
        lock (this._controlLock)
        {
            control = this._control;
            connectionLost = this._connectionLost;
            this._control = default(ConfigurationType);
            this._connectionLost = null;
        }

        if (control == null)
        {
            return;
        }

        control.ConnectionLost -= connectionLost;
        try
        {
            this.OnControlDetached(control);
        }
        finally
        {
            control.Dispose();
        }
    }

    /// <summary>
    /// Ends the control's command: the control is stopped and the view told that it has ended.
    /// </summary>
    protected internal void CompleteOperation()
    {
        this.StartRetry();
        this.ReportViewChange(ControlViewAction.EndControl);
    }
}
