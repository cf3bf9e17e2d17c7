/*
 * Shows the wireless sensors of the listed devices in a list view. The constructor opens an
 * ISensorStateCheck control, disables the view and, for a sensor test, fills the rows. ReadSensors
 * gives each sensor a global number from its device index and its key, and each row is sent as a
 * view event between a None and an Enabled state.
 */
using System;
using System.Collections.Generic;
using UdPluginApi.Data;
using UdPluginApi.Events;
using ZENBEZA.Utilities;

sealed class WirelessSensorMonitor
{
    /// <summary>
    /// View display code sent with every event from this class.
    /// </summary>
    private const int DeviceListDisplay = 5;

    private readonly List<StatusDeviceData> deviceList = new List<StatusDeviceData>();
    private readonly IActiveSystemControl control;
    private EventHandler<EventUdDeviceLog> eventFailureLog;
    private EventHandler<EventUdDeviceControlViewChangedParameters> eventViewChanged;
    private ISensorStateCheck sensorToStateCheck;
    private StatusDeviceData statusDeviceList;
    private int index;

    #region Private

    internal WirelessSensorMonitor(IActiveSystemControl control, int index, int[] values, DeviceTestKind command
        , EventHandler<EventUdDeviceLog> eventFailureLog, EventHandler<EventUdDeviceControlViewChangedParameters> eventViewChanged
        , StatusDeviceData statusDeviceList)
    {
        this.index = index;
        this.eventFailureLog = eventFailureLog;
        this.eventViewChanged = eventViewChanged;
        this.control = control;
        this.statusDeviceList = statusDeviceList;
        deviceList.AddRange(deviceList);
        // The sensor checker is opened before any read, since ReadSensors depends on it.
        sensorToStateCheck = control.BeginControl<ISensorStateCheck>(new string[] { ResourceDecoder.GetString(1698622548) });
        OnEventViewChanged(ControlViewAction.Disabled);
        OnStateChanged(command, statusDeviceList);
    }

    /// <summary>
    /// With null input it returns an empty dictionary. Sensor keys are offset by 32*device.Index -
    /// 16; for example, device 2 with key 3 gives 51. Dictionary.Add throws if two devices produce
    /// the same number.
    /// </summary>
    internal Dictionary<int, WirelessSensorData> ReadSensors(StatusDeviceData statusDevice)
    {
        Dictionary<int, WirelessSensorData> devices = new Dictionary<int, WirelessSensorData>();
        if (statusDevice == null)
            return devices;

        foreach (RecordData device in statusDevice.DeviceList)
        {
            foreach (var sensorList in sensorToStateCheck.ReadSensorsState(device.Index))
            {
                const int countAxis = 16;
                int index = (32 * device.Index) - countAxis;
                devices.Add(index + sensorList.Key, sensorList.Value);
            }
        }
        return devices;
    }

    /// <summary>
    /// The view first gets None, then one row per sensor, then Enabled.
    /// </summary>
    private void PerformInvokeViewAction(StatusDeviceData statusDevice)
    {
        OnEventViewChanged(ControlState2.None);
        foreach (var sensor in ReadSensors(statusDevice))
        {
            OnEventViewChanged(sensor.Key, sensor.Value.Caption, sensor.Value.RSSI);
        }
        OnEventViewChanged(ControlState2.Enabled);
    }

    /// <summary>
    /// Sends a state change tagged with SensorTest; it does nothing when no view handler is
    /// attached, like the other overloads.
    /// </summary>
    private void OnEventViewChanged(ControlState2 action)
    {
        if (eventViewChanged != null)
            eventViewChanged(this, new EventUdDeviceControlViewChangedParameters(index, DeviceListDisplay
                , (int)DeviceTestKind.SensorTest, ControlViewAction.ChangeOriginalAction, 0, new Object[] { (int)action }));
    }

    /// <summary>
    /// Sends one sensor row. The number is narrowed to Int16, and a null RSSI is passed through.
    /// </summary>
    private void OnEventViewChanged(Int32 index, String caption, Int32? rssi)
    {
        if (eventViewChanged != null)
            eventViewChanged(this, new EventUdDeviceControlViewChangedParameters(this.index, DeviceListDisplay
                , 1, ControlViewAction.ChangeSubOriginalAction, 0, new Object[] { (Int16)index, caption, rssi }));
    }

    private void OnEventViewChanged(ControlViewAction action)
    {
        if (eventViewChanged != null)
            eventViewChanged(this, new EventUdDeviceControlViewChangedParameters(this.index, DeviceListDisplay, 1, action));
    }

    /// <summary>
    /// Commands other than SensorTest leave the list empty.
    /// </summary>
    private void OnStateChanged(DeviceTestKind command, StatusDeviceData statusDeviceList)
    {
        if (command == DeviceTestKind.SensorTest)
            PerformInvokeViewAction(statusDeviceList);
    }

    #endregion Private
}
