// The other half of ControlBase (ControlBase.cs, joined from ZENBEZA 035), which no part holds: written
// from its callers. GetException starts the control through RunControl; UnsafeClose and
// CompleteProgramStep end it.
using IXRIREL.Utilities;
using System.Threading;
using UdPluginApi.Data;

/// <summary>
/// How a control opens its panel control: with no features, with the given ones (areas, outputs,
/// users…) or with the privileges its command names (GetStatusKeys). The controls name the kind
/// they are; each kind opens its panel control one of the three ways.
/// </summary>
internal enum ControlMode2
{
    Standard,
    Area,
    Service,
    RangeTest = Standard,
    Report = Standard,
    Monitor = Area,
    Command = Area,
    Initiation = Area,
    Instrument = Service
}

/// <summary>
/// The run state of a control: 2 is not used, and Failed (5) is final: it also marks a closed
/// control, so every later action is refused.
/// </summary>
internal enum RunState2
{
    Created = 0,
    Started = 1,
    Ready = 3,
    Busy = 4,
    Failed = 5
}

internal abstract partial class ControlBase<ConfigurationType, CommandEnumType>
{
    /// <summary>
    /// Opens the panel control the way the control's mode says, hands it to the subclass and
    /// starts polling its state; a lost connection closes the control.
    /// </summary>
    private void RunControl(object state)
    {
        ConfigurationType control = this._beginControl();
        this._control = control;
        control.ConnectionLost += this.OnConsoleTimeout;
        this.Subscribe(control);
        this.TryUpdateState(RunState2.Started, RunState2.Ready);
        this.Update();
    }

    /// <summary>
    /// Ends the control: polling stops, later actions are refused (OperationCanceledException)
    /// and the panel control is released. A second call finds no control and does nothing more.
    /// </summary>
    protected internal void UnsafeClose()
    {
        Interlocked.Exchange(ref this._controlState, (int)RunState2.Failed);
        this.StopMonitoring();
        ConfigurationType control = this._control;
        this._control = default(ConfigurationType);
        if (control != null)
        {
            control.ConnectionLost -= this.OnConsoleTimeout;
            this.Unsubscribe(control);
            control.Dispose();
        }
    }

    /// <summary>
    /// The panel ended the command: the control is closed and the view is told it has finished.
    /// </summary>
    protected internal void CompleteProgramStep()
    {
        this.Retry(null);
        this.NotifyView(ControlViewAction.UserFinished);
    }
}
