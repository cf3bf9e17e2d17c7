// Joined from ZENBEZA's OperationBase (035_CommandControl/src/OperationBase.cs) as BraleNix's
// CameraOperation, the base of the PIR camera operations (DirectoryRequest, PictureDownloader and the
// ones PirCamCommandHandler starts); its base Operation and IDisplayState are written in
// CameraOperation.Rest.cs.
using System;
using BraleNix.Utilities;
using UdPluginApi.Utilities;

/// <summary>
/// Base class of operations bound to a display state.
/// </summary>
internal abstract class CameraOperation : Operation
{
    /// <summary>
    /// Display state. Can be <c>null</c>.
    /// </summary>
    private readonly Atomic<IDisplayState> displayState;
    
    /// <summary>
    /// Initializes a new instance of the <see cref="CameraOperation" /> class.
    /// </summary>
    /// <param name="failureLog">Failure log.</param>
    /// <param name="deviceResource">Device resource.</param>
    /// <param name="displayState">Display state.</param>
    protected CameraOperation(IUdFailureLog failureLog, Func<IControlCamera> deviceResource, IDisplayState displayState)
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

    /// <inheritdoc />
    protected override void DetachHandlers()
    {
        // GetAndSet swaps in null, so only the first detach closes and unsubscribes. Later calls
        // see null and do nothing.
        var obj = this.displayState.GetAndSet(null);
        if (obj != null)
        {
            obj.Close();
            obj.RemoveEnabledChanged(this.DeviceChanged);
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
    /// Handles the notification of display state changes.
    /// </summary>
    /// <param name="sender">Sender.</param>
    /// <param name="e">Arguments.</param>
    private void DeviceChanged(object sender, EventArgs e)
    {
        // Every enabled-changed event becomes OnDevicesChanged, and its sender and arguments are
        // ignored.
        this.OnDevicesChanged();
    }
}
