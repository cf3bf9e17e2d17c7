// Joined from ZENBEZA 035 (OperationBase.cs, the base of its camera operations) into the IXRIREL family:
// a camera request (ControlSessionBase) bound to the progress dialog it shows in (IXRIREL's
// IViewActionSource); the operations pass null when they show in none.
using System;
using IXRIREL.Utilities;
using UdPluginApi.Utilities;

/// <summary>
/// Base class of camera operations bound to a progress dialog.
/// </summary>
internal abstract class CameraOperation : ControlSessionBase
{
    /// <summary>
    /// Progress dialog. Can be <c>null</c>.
    /// </summary>
    private readonly Atomic<IViewActionSource> displayState;

    protected CameraOperation(IUdFailureLog failureLog, Func<IControlCamera> deviceResource, IViewActionSource displayState)
        : base(failureLog, deviceResource)
    {
        // The dialog sits in an Atomic so detaching and forwarding can race without using a
        // dialog that has already been taken.
        this.displayState = new Atomic<IViewActionSource>(displayState);

        // The handler is subscribed only when a dialog is given, which matches the null check in
        // StopRequest.
        if (displayState != null)
        {
            displayState.AddActionHandler(this.DeviceChanged);
        }
    }

    /// <inheritdoc />
    protected override void StopRequest()
    {
        // GetAndSet swaps in null, so only the first detach closes and unsubscribes. Later calls
        // see null and do nothing.
        var obj = this.displayState.GetAndSet(null);
        if (obj != null)
        {
            obj.CloseDialog();
            obj.RemoveActionHandler(this.DeviceChanged);
        }
    }

    /// <summary>
    /// Forwards a value to the progress dialog.
    /// </summary>
    protected void ForwardNotification(int deviceIdentifier)
    {
        // The value is read once into a local, so a concurrent detach cannot clear it between the
        // check and the call.
        IViewActionSource device = this.displayState.Value;
        if (device != null)
        {
            device.SetActionValue(deviceIdentifier);
        }
    }

    /// <summary>
    /// The dialog's action (its cancel) cancels the request; its sender and arguments are ignored.
    /// </summary>
    private void DeviceChanged(object sender, EventArgs e)
    {
        this.StartWatch();
    }
}
