/*
 * Declares a device contract that, through IUdProcess, also carries progress data and Cancel, and
 * adds a settable reset-code callback, typed device events and Update methods. Each Update method
 * has the (object, args) shape of EventHandler for one event's argument type, so it can be
 * attached directly as a handler to that event.
 */
using System;
using UdPluginApi.Data;
using UdPluginApi.Events;
using UdPluginApi.Framework;
using UdPluginApi.Utilities;

namespace UdPluginApi.Plugin
{
    public delegate int RequestDeviceResetCodeDelegate(int deviceIdentifier);

    public interface IUdDeviceEvents : IUdDevice, IUdProcess
    {
        /// <summary>
        /// This is a settable property rather than an event, so it holds only the delegate last
        /// assigned. If a multicast delegate is assigned, invoking it returns just the final
        /// handler's int.
        /// </summary>
        RequestDeviceResetCodeDelegate RequestResetCode { get; set; }

        event EventHandler<EventUdProgressParameters> OnProgress;

        event EventHandler<EventUdConfigurationParametersChangedParameters> OnConnectionStringChanged;

        event EventHandler<EventUdConnectionStateChangedParameters> OnConnectionStateChanged;

        event EventHandler<EventUdFileParameters> OnFile;

        event EventHandler<EventUdDeviceFlagsChangedParameters> OnDeviceFlagsChanged;

        event EventHandler<EventUdDeviceTimeChangedParameters> OnDeviceTimeChanged;

        event EventHandler<EventUdDeviceAlarmsChangedParameters> OnDeviceAlarmsChanged;

        event EventHandler<EventUdDeviceLiveLogChangedParameters> OnDeviceLiveLogChanged;

        /// <summary>
        /// This event shares its argument type with OnDeviceFlagsChanged, so one handler, including
        /// UpdateDeviceFlags, fits both events.
        /// </summary>
        event EventHandler<EventUdDeviceFlagsChangedParameters> OnSelectedDeviceFlagsChanged;

        event EventHandler<EventUdDevicePerformOperationParameters> OnDevicePerformOperation;

        event EventHandler<EventUdReconnectCommandParameters> OnDeviceReconnectControl;

        event EventHandler<EventUdDeviceControlProgressChangedParameters> OnDeviceControlProgressChanged;

        event EventHandler<EventUdDeviceControlViewChangedParameters> OnDeviceControlViewChanged;

        event EventHandler<EventUdDeviceReportParameters> OnDevicePerformReport;

        event EventHandler<EventUdExecuteCommand> OnExecuteCommand;

        event EventHandler<EventUdConfigurationChanged> OnConfigurationChanged;

        void UpdateDeviceFlags(object sender, EventUdDeviceFlagsChangedParameters args);

        void UpdateDeviceTime(object sender, EventUdDeviceTimeChangedParameters args);

        void UpdateDeviceAlarms(object sender, EventUdDeviceAlarmsChangedParameters args);

        void UpdateDeviceLiveLog(object sender, EventUdDeviceLiveLogChangedParameters args);

        /// <summary>
        /// Its argument type matches OnDeviceControlViewChanged even though the names differ, so
        /// this is the method that fits that event.
        /// </summary>
        void UpdateDeviceViewState(object sender, EventUdDeviceControlViewChangedParameters args);

        void NotifyDeviceState();
    }
}
