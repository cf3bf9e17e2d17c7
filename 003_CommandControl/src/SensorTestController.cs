/*
 * Runs a sensor test for a device during construction and reports it to a control view through the
 * viewChanged handler. The constructor obtains an ISensorStateCheck from the system control and
 * sends a Clear action. It then starts the requested operation, and only SensorTest does anything.
 * The test reads each listed device's sensor states, keys them by a computed overall index, and
 * sends a start state, one Data message per sensor, and an end state. No message is sent when no
 * view handler was given.
 */
using System.Collections.Generic;
using BraleNix.Utilities;
using UdPluginApi.Data;
using UdPluginApi.Events;
using ZalvaRel.Extensions;

internal sealed class SensorTestController
{
    private readonly IActiveSystemControl systemControl;
    private readonly List<StatusDeviceData> statusList = new List<StatusDeviceData>();
    private System.EventHandler<EventUdDeviceLog> logHandler;
    private System.EventHandler<EventUdDeviceControlViewChangedParameters> viewChangedHandler;
    private ISensorStateCheck sensorStateCheck;
    private StatusDeviceData statusData;
    private int deviceIdentifier;

    internal SensorTestController(IActiveSystemControl control, int deviceId, int[] sensorIndexes, OperationKind operation, System.EventHandler<EventUdDeviceLog> log, System.EventHandler<EventUdDeviceControlViewChangedParameters> viewChanged, StatusDeviceData status)
    {
        deviceIdentifier = deviceId;
        logHandler = log;
        viewChangedHandler = viewChanged;
        systemControl = control;
        statusData = status;
        statusList.AddRange(statusList);

        // The state check must be obtained before StartOperation, because GetSensorStates reads
        // sensors through it.
        sensorStateCheck = control.BeginControl<ISensorStateCheck>(
            ResourceStrings.aze(366772347));

        SendViewAction(ControlViewAction.Clear);
        StartOperation(operation, status);
    }

    internal System.Collections.Generic.Dictionary<int, WirelessSensorData> GetSensorStates(StatusDeviceData status)
    {
        var states = new System.Collections.Generic.Dictionary<int, WirelessSensorData>();

        // A null status yields an empty map, so the test then sends only the two state messages.
        if (status == null)
        {
            return states;
        }

        foreach (RecordData device in status.DeviceList)
        {
            foreach (var sensor in sensorStateCheck.ReadSensorsState(device.Index))
            {
                // Each device gets a 32-slot key range starting at 32 × Index − 16; device 2
                // starts at 48, so its sensor 5 becomes key 53.
                var offset =
                    32
                    *
                    device.Index
                    -
                    16;

                // Dictionary.Add throws ArgumentException if two sensors map to the same key.
                states.Add(offset + sensor.Key, sensor.Value);
            }
        }

        return states;
    }

    private void RunSensorTest(StatusDeviceData status)
    {
        // The view gets None before any sensor row and Enabled after the last one, so the rows are
        // bracketed by the two states.
        SendState(DiagnosticKind.None);

        var states = GetSensorStates(status);

        foreach (var sensor in states)
        {
            SendSensor(sensor.Key, sensor.Value.Caption, sensor.Value.RSSI);
        }

        SendState(DiagnosticKind.Enabled);
    }

    private void SendState(DiagnosticKind state)
    {
        if (viewChangedHandler == null)
        {
            return;
        }

        viewChangedHandler(
            this,
            new EventUdDeviceControlViewChangedParameters(
                deviceIdentifier,
                5,
                (int)OperationKind.SensorTest,
                ControlViewAction.Method,
                0,
                new object[] { (int)state }));
    }

    private void SendSensor(int index, string caption, int? rssi)
    {
        if (viewChangedHandler == null)
        {
            return;
        }

        // The key is narrowed to short, so keys outside the short range wrap; rssi may be null.
        viewChangedHandler(
            this,
            new EventUdDeviceControlViewChangedParameters(
                deviceIdentifier,
                5,
                1,
                ControlViewAction.Data,
                0,
                new object[] { (short)index, caption, rssi }));
    }

    private void SendViewAction(ControlViewAction action)
    {
        viewChangedHandler?.Invoke(
            this,
            new EventUdDeviceControlViewChangedParameters(
                deviceIdentifier,
                5,
                1,
                action));
    }

    private void StartOperation(OperationKind operation, StatusDeviceData status)
    {
        // Any other operation kind leaves the view cleared and sends nothing else.
        switch (operation)
        {
            case OperationKind.SensorTest:
                RunSensorTest(status);
                break;
        }
    }
}
