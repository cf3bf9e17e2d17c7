/*
 * Runs one door command on a set of sub-devices, using the indexed progress base, which is given
 * the door control mode and the active door state. The three overrides are keyed on the same six
 * commands. GetDescription gives each command its localized caption, GetArguments gives it the
 * single "activity.door" key, and BindActions stores the matching private method in the inherited
 * alarmIdSink field. Each bound method takes a short identifier and calls the same-named door
 * action on the control returned by GetControl. For any other command, the overrides return null
 * or bind nothing.
 */
using System;
using ZENBEZA.CommandControl;
using ZENBEZA.Utilities;
using UdPluginApi.Events;
using UdPluginApi.Utilities;

/// <summary>
/// Represents an operation on a door.
/// </summary>
internal sealed class DoorControlOperation : IndexedProgressControl<IControlDoor, DoorCommand>
{
    #region Fields

    /// <summary>
    /// Arguments. Can be <c>null</c>.
    /// </summary>
    private readonly object[] arguments;

    #endregion

    #region Constructors and destructors

    /// <summary>
    /// Initializes a new instance of the <see cref="DoorControlOperation" /> class.
    /// </summary>
    /// <param name="log">Failure log.</param>
    /// <param name="activeSystemControl">Active system control.</param>
    /// <param name="deviceIdentifier">Device identifier.</param>
    /// <param name="command">Initiator.</param>
    /// <param name="identifiers">Sub-devices identifiers.</param>
    /// <param name="controlChanged">Control changed event handler.</param>
    /// <param name="deviceLog">Device log event handler.</param>
    /// <param name="args">Arguments.</param>
    internal DoorControlOperation(IUdFailureLog log, IActiveSystemControl activeSystemControl, int deviceIdentifier, DoorCommand command, int[] identifiers, EventHandler<EventUdDeviceControlProgressChangedParameters> controlChanged, EventHandler<EventUdDeviceLog> deviceLog, object[] args)
        : base(log, activeSystemControl, deviceIdentifier, command, identifiers, controlChanged, deviceLog, ControlMode.Door, ControlState.DOORC_Active)
    {
        // The caller's array is kept as is, not copied. Only the timed-open action reads it.
        this.arguments = args;
    }

    #endregion

    #region Methods

    /// <inheritdoc />
    protected internal override string GetDescription(DoorCommand command)
    {
        // A command outside the six listed gets a null description.
        switch (command)
        {
            case DoorCommand.Open:
                return LocalizedStrings.GetResourceText062();
            case DoorCommand.TimeOpen:
                return LocalizedStrings.GetResourceText063();
            case DoorCommand.Lock:
                return LocalizedStrings.GetResourceText061();
            case DoorCommand.Unlock:
                return LocalizedStrings.GetResourceText064();
            case DoorCommand.Disable:
                return LocalizedStrings.GetResourceText059();
            case DoorCommand.Enable:
                return LocalizedStrings.GetResourceText060();
            default:
                return null;
        }
    }

    /// <inheritdoc />
    protected internal override string[] GetArguments(DoorCommand command)
    {
        // A new one-element array is built on every call, so callers can change it without
        // affecting later calls.
        switch (command)
        {
            case DoorCommand.Open:
            case DoorCommand.TimeOpen:
            case DoorCommand.Lock:
            case DoorCommand.Unlock:
            case DoorCommand.Disable:
            case DoorCommand.Enable:
                return new[] { "activity.door" };
            default:
                return null;
        }
    }

    /// <inheritdoc />
    protected internal override void BindActions(DoorCommand command)
    {
        // An unknown command returns before any assignment, so alarmIdSink keeps whatever it held
        // before.
        switch (command)
        {
            case DoorCommand.Open:
                this.alarmIdSink = this.OperationOpen;
                break;
            case DoorCommand.TimeOpen:
                this.alarmIdSink = this.OperationTimeOpen;
                break;
            case DoorCommand.Lock:
                this.alarmIdSink = this.OperationLock;
                break;
            case DoorCommand.Unlock:
                this.alarmIdSink = this.OperationUnlock;
                break;
            case DoorCommand.Disable:
                this.alarmIdSink = this.OperationDisable;
                break;
            case DoorCommand.Enable:
                this.alarmIdSink = this.OperationEnable;
                break;
            default:
                return;
        }
    }

    /// <summary>
    /// Performs open.
    /// </summary>
    /// <param name="identifier">Identifier.</param>
    private void OperationOpen(short identifier)
    {
        // GetControl is looked up on every call, not cached when the action is bound.
        this.GetControl().Open(identifier);
    }

    /// <summary>
    /// Performs timed open.
    /// </summary>
    /// <param name="identifier">Identifier.</param>
    private void OperationTimeOpen(short identifier)
    {
        // This requires that arguments is non-null and non-empty and that element 0 is a boxed
        // byte. Unboxing a boxed int to byte throws an InvalidCastException, even for a value such
        // as 5.
        this.GetControl().TimeOpen(identifier, (byte)this.arguments[0]);
    }

    /// <summary>
    /// Performs lock.
    /// </summary>
    /// <param name="identifier">Identifier.</param>
    private void OperationLock(short identifier)
    {
        // The lock, unlock, disable and enable actions pass only the identifier and ignore
        // arguments.
        this.GetControl().Lock(identifier);
    }

    /// <summary>
    /// Performs unlock.
    /// </summary>
    /// <param name="identifier">Identifier.</param>
    private void OperationUnlock(short identifier)
    {
        this.GetControl().Unlock(identifier);
    }

    /// <summary>
    /// Performs disable.
    /// </summary>
    /// <param name="identifier">Identifier.</param>
    private void OperationDisable(short identifier)
    {
        this.GetControl().Disable(identifier);
    }

    /// <summary>
    /// Performs enable.
    /// </summary>
    /// <param name="identifier">Identifier.</param>
    private void OperationEnable(short identifier)
    {
        this.GetControl().Enable(identifier);
    }

    #endregion
}
