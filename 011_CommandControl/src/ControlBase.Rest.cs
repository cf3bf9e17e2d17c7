// The rest of the control base joined from ZENBEZA 035 (ControlBase.cs): its half that starts and
// releases the panel's control (RunControl, StartRetry) and the types it names (ControlMode,
// RunState after 035's ControlHost.HostState, IErrorHolder from 035 IGenericEnumerator.cs), which
// no part holds: written from ControlBase's calls.
using System;
using System.Threading;
using EvteTix.Utilities;

/// <summary>
/// What a control is begun with on the panel: no features, the given features, or the command's
/// arguments (the default; Standard is its name in OutputTestControl).
/// </summary>
internal enum ControlMode
{
    NoFeatures,
    Silent,
    ControlledByAs,
    Standard = ControlledByAs
}

/// <summary>
/// The run state of a control: Failed (5) refuses all further work.
/// </summary>
internal enum RunState
{
    Created,
    Started,
    Acquired,
    Ready,
    Busy,
    Failed
}

/// <summary>
/// Starting a control reports its last error; clearing ends it.
/// </summary>
internal interface IErrorHolder
{
    Exception LastException();

    void ClearError();
}

internal abstract partial class ControlBase<ConfigurationType, CommandEnumType>
{
    /// <summary>
    /// Begins the control on the panel, attaches it and starts watching its status.
    /// </summary>
    private void RunControl(object state)
    {
        ConfigurationType control = this._beginControl();

        this.TryUpdateState(RunState.Started, RunState.Acquired);
        this._control = control;
        control.ConnectionLost += this.OnConnectionLost;
        this.OnControlAttached(control);
        this.TryUpdateState(RunState.Acquired, RunState.Ready);
        this.Update();
    }

    /// <summary>
    /// Ends the control: its status is no longer watched and the panel's control is released.
    /// </summary>
    private void StartRetry()
    {
        this.StopMonitoring();
        Interlocked.Exchange(ref this._controlState, (int)RunState.Failed);

        ConfigurationType control = this._control;

        this._control = default(ConfigurationType);

        if (control != null)
        {
            control.ConnectionLost -= this.OnConnectionLost;
            this.OnControlDetached(control);
            control.Dispose();
        }
    }

    private void OnConnectionLost()
    {
        this.OnConsoleTimeout(this, EventArgs.Empty);
    }
}
