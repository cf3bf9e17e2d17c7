// The base of DeletePebPicturesOperation: ZENBEZA's OperationBase (035 OperationBase.cs, a camera
// operation bound to a display state) joined into the EvteTix family on 011's ControlLifecycle (the
// operation base ZENBEZA's names Operation), with the lifecycle's steps given the names
// DeletePebPicturesOperation overrides; IDisplayState written from OperationBase's calls.
using System;
using EvteTix.Utilities;
using UdPluginApi.Utilities;

/// <summary>
/// The display an operation reports to: it is told when the operation's device changes and closed
/// when the operation ends; a change of its enabled state reaches the operation.
/// </summary>
internal interface IDisplayState
{
    void AddEnabledChanged(EventHandler handler);

    void RemoveEnabledChanged(EventHandler handler);

    void Notify(int deviceIdentifier);

    void Close();
}

/// <summary>
/// Base class of camera operations bound to a display state.
/// </summary>
internal abstract class SessionOperationBase : ControlLifecycle
{
    /// <summary>
    /// Display state. Can be <c>null</c>.
    /// </summary>
    private readonly Atomic<IDisplayState> displayState;

    protected SessionOperationBase(IUdFailureLog failureLog, Func<IControlCamera> deviceResource, IDisplayState displayState)
        : base(failureLog, deviceResource)
    {
        // The state sits in an Atomic so detaching and forwarding can race without using a state
        // that has already been taken.
        this.displayState = new Atomic<IDisplayState>(displayState);

        // The handler is subscribed only when a state is given, which matches the null check in
        // DetachHandlers.
        if (displayState != null)
        {
            displayState.AddEnabledChanged(this.DeviceChanged);
        }
    }

    /// <summary>
    /// Hooks the camera's events the operation follows.
    /// </summary>
    protected abstract void Subscribe();

    protected abstract void Unsubscribe();

    /// <summary>
    /// Asks the camera to start the operation.
    /// </summary>
    protected abstract void BeginOperation();

    /// <summary>
    /// Whether the operation keeps running after a cancel request; one that can't be repeated
    /// stops there.
    /// </summary>
    protected abstract bool CanRepeat();

    /// <summary>
    /// The camera ended the operation with the code (0 or 30 is success).
    /// </summary>
    protected void CompleteOperation(int errorCode)
    {
        FailWithCode(errorCode);
    }

    protected sealed override void Prepare()
    {
        Subscribe();
    }

    protected sealed override void Run()
    {
        BeginOperation();
    }

    protected sealed override bool IsRunning()
    {
        return CanRepeat();
    }

    protected sealed override void OnCancel()
    {
        DetachHandlers();
    }

    protected sealed override void OnDispose()
    {
        Unsubscribe();
        DetachHandlers();
    }

    private void DetachHandlers()
    {
        // GetAndSet swaps in null, so only the first detach closes and unsubscribes. Later calls
        // see null and do nothing.
        var display = this.displayState.GetAndSet(null);
        if (display != null)
        {
            display.Close();
            display.RemoveEnabledChanged(this.DeviceChanged);
        }
    }

    /// <summary>
    /// Forwards a notification to the display state.
    /// </summary>
    /// <param name="deviceIdentifier">Device identifier.</param>
    protected void ForwardNotification(int deviceIdentifier)
    {
        // The value is read once into a local, so a concurrent detach cannot clear it between the
        // check and the call.
        IDisplayState device = this.displayState.Value;
        if (device != null)
        {
            device.Notify(deviceIdentifier);
        }
    }

    /// <summary>
    /// The display was enabled or disabled (its view opened or closed): the operation is cancelled.
    /// </summary>
    private void DeviceChanged(object sender, EventArgs e)
    {
        RequestCancel();
    }
}
