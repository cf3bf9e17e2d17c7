// Types the command and control view (CommandControlView.cs) and its dialogs name that exist in
// no part of the tree, written from their uses there (plainest form, only what is used).
using System.Collections.Generic;
using BraleNix.Utilities;

namespace BraleNix.CommandControl
{
    /// <summary>
    /// Which records of a device class the grid shows: none, all, a range, or one unit code.
    /// </summary>
    internal enum RangeType { None, All, Range, UnitCode }

    /// <summary>
    /// The door commands; joined from SYTELOR's DoorCommand (022, same values).
    /// </summary>
    internal enum DoorCommand { None = 0, Lock = 1, Unlock = 2, TimeOpen = 3, Open = 4, Disable = 5, Enable = 6, OpenExtended = 7, TimeOpenExtended = 8 }

    /// <summary>
    /// The state the engineer reset leaves the panel in (the view casts 2 or 5, from the control
    /// definition's diagnostics items).
    /// </summary>
    internal enum ControlStatus { }

    /// <summary>
    /// The status of one device class as the view hands it on (IDeviceViewHost).
    /// </summary>
    internal abstract class DeviceModel
    {
        protected DeviceModel(ATSDevices device, StatusDeviceData data)
        {
            Device = device;
            Data = data;
        }

        internal ATSDevices Device { get; }
        internal StatusDeviceData Data { get; }
    }

    internal sealed class DeviceStatusModel : DeviceModel
    {
        internal DeviceStatusModel(ATSDevices device, StatusDeviceData data) : base(device, data)
        {
        }
    }

    /// <summary>
    /// The diagnostics items of the control definition the status columns are chosen by.
    /// </summary>
    internal sealed class ColumnFilter
    {
        internal ColumnFilter(ICollection<string> diagnosticsItems)
        {
            DiagnosticsItems = diagnosticsItems;
        }

        internal ICollection<string> DiagnosticsItems { get; }
    }

    internal static class ColumnFilterFactory
    {
        internal static ColumnFilter Create(ICollection<string> diagnosticsItems)
        {
            return new ColumnFilter(diagnosticsItems);
        }
    }

    /// <summary>
    /// What the view offers the device dialogs (member names as the view writes them).
    /// </summary>
    internal interface IDeviceViewHost
    {
        DeviceModel GetDeviceModel(ATSDevices device);
        ColumnFilter GetColumnFilter();
    }
}

/// <summary>
/// The operations of the Display device (ATSDevices.Display) the view offers and the device control
/// (DeviceControlOperation) runs; only ModeVerbose carries an argument (the timeout slider).
/// </summary>
internal enum DeviceControlAction { None, ModeVerbose, BatteryTest, BatteryTestCancel, DoorStatus, ForceActivate, ForceCancel, ForceInactivate, Isolate, UnIsolate, SCKeyReset }

/// <summary>
/// The user commands the value dialog offers (ValueSelectDialog; UnInitialised: no selection) and
/// the phone number and PIN edit (PhoneAndPinControl).
/// </summary>
internal enum ItemIndex { UnInitialised = 0, Installer, Level2, Level3, Level4, Level5, Level6, Level7, Level8, PhoneNumber }

/// <summary>
/// What a sensor-test event line stands for (NamedEvent); Begin and End mark a run.
/// </summary>
internal enum EventSubscription { None, Begin, End, Action, Active, Tested }

/// <summary>
/// The operation the sensor test controller runs.
/// </summary>
internal enum OperationKind { SensorTest }

/// <summary>
/// The diagnostics state the sensor test controller reports.
/// </summary>
internal enum DiagnosticKind { None, Enabled }

namespace BraleNix.CommandControl
{
    /// <summary>
    /// The report's style classes and their declarations, and the separators of its lines, which
    /// the reporter (CommandControlReporter) reads from the view; written in their plainest form.
    /// </summary>
    public partial class CommandControlView
    {
        internal const string SPACE = " ";
        internal const string SEPARATOR = " - ";
        internal const string INSERTION_ZONE = " ";

        internal const string STYLES_OK = ".ok";
        internal const string STYLES_OK_ON = ".okOn";
        internal const string STYLES_OK_OFF = ".okOff";
        internal const string STYLES_FAIL = ".fail";
        internal const string STYLES_FAIL_ON = ".failOn";
        internal const string STYLES_FAIL_OFF = ".failOff";
        internal const string STYLES_CELL = ".cell";
        internal const string STYLES_NAME = ".name";
        internal const string STYLES_MESSAGE = ".message";
        internal const string STYLES_LABEL = ".label";
        internal const string STYLES_HEADER = ".header";

        internal const string STYLES_CONTAINER_OK = "color: green;";
        internal const string STYLES_CONTAINER_OK_ON = "color: green; font-weight: bold;";
        internal const string STYLES_CONTAINER_FAIL = "color: red;";
        internal const string STYLES_CONTAINER_FAIL_ON = "color: red; font-weight: bold;";
        internal const string STYLES_CONTAINER_FAIL_OFF = "color: gray;";
        internal const string STYLES_CONTAINER_CELL = "display: block;";
        internal const string STYLES_CONTAINER_NAME = "display: inline-block; width: 20em;";
        internal const string STYLES_CONTAINER_MESSAGE = "font-style: italic;";
        internal const string STYLES_CONTAINER_LABEL = "font-weight: bold;";
        internal const string STYLES_CONTAINER_HEADER = "font-size: larger;";
    }
}
