/*
 * Defines the ServiceActions values, with None at 0 and the rest numbered in order, and the
 * IAsyncControlFormAction contract: device identifier, device type, command identifier and
 * operation handler, all settable.
 */
using System;
using System.Windows.Forms;

using UdPluginApi.Events;

namespace SYTELOR.CommandControl
{
    public enum ServiceActions
    {
        None = 0,
        Close,
        Inhibit,
        Confirm,
        Forced,
        Skip,
        Start,
        Activate,
        Deactivate,
        Begin,
        Abort,
        Execute,
        BeginAuto
    }

    public interface IAsyncControlFormAction
    {
        EventHandler<EventUdDevicePerformOperationParameters> Action { get; set; }
        Int32 CommandIdentifier { get; set; }
        Int32 DeviceIdentifier { get; set; }
        Int32 DeviceType { get; set; }
    }
}
