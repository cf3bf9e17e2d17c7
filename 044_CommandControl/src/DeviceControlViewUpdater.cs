/*
 * Pushes wireless sensor signal readings for one device control view out through the usePopUp
 * event. The constructor opens an ISensorStateCheck control on the device with "get", clears the
 * view area, and runs a signal test only when the mode is SensorTestMode.SensorTest. The test
 * gathers the readings of every record in the preview data through CollectSensorReadings and
 * raises one SetRssi event per sensor, between a disable and a re-enable of the view. Every event
 * carries the device handle kept in m_row.
 */
using System;
using System.Collections.Generic;

using IXRIREL.Utilities;

using UdPluginApi.Data;
using UdPluginApi.Events;



internal sealed class DeviceControlViewUpdater {
    private readonly IActiveSystemControl m_device;
    private readonly List<StatusDeviceData> m_sensorClone = new List<StatusDeviceData>();
    private EventHandler<EventUdDeviceLog> m_useLog;
    private EventHandler<EventUdDeviceControlViewChangedParameters> m_usePopUp;
    private ISensorStateCheck m_sensorsSettings;
    private StatusDeviceData m_preview;
    int m_row = -1;
    internal DeviceControlViewUpdater( IActiveSystemControl device, int deviceHandle, int[] sensorIndexes, SensorTestMode whatTest, EventHandler<EventUdDeviceLog> useLog, EventHandler<EventUdDeviceControlViewChangedParameters> usePopUp, StatusDeviceData preview ) {
        m_row = deviceHandle;
        m_useLog = useLog;
        m_usePopUp = usePopUp;

        m_device = device;
        m_preview = preview;
        m_sensorClone.AddRange( m_sensorClone );
        // Must run before TestSensor, because CollectSensorReadings reads every sensor through
        // this control.
        m_sensorsSettings = device.BeginControl<ISensorStateCheck>( "get" );
        
        LogPopUp( ControlViewAction.ClearArea );
        TestSensor( whatTest, preview );
    }

    internal Dictionary<int, WirelessSensorData> CollectSensorReadings( StatusDeviceData deviceData ) {
        Dictionary<int, WirelessSensorData> list = new Dictionary<int, WirelessSensorData>();
        // A null preview gives an empty dictionary, so TestSignal then raises only the two
        // enabled-state events.
        if ( deviceData == null ) return ( list );
        foreach( RecordData da in deviceData.DeviceList ) {
            foreach( KeyValuePair<int, WirelessSensorData> pair in m_sensorsSettings.ReadSensorsState( da.Index ) ) {
                // Keys above 16 move into a range 224 higher. For Index 2, key 5 gives 32 + 5 =
                // 37, and key 17 gives 32 + 224 + 17 = 273. Dictionary.Add throws if two readings
                // map to the same index.
                int deviceIndex = da.Index * 16 + ( pair.Key > 16 ? 224 : 0 );
                int sensorIndex = deviceIndex + pair.Key;
                list.Add( sensorIndex, pair.Value );
                int? rssi = pair.Value.RSSI;
                string content = pair.Value.Caption;
            }
        }
        return ( list );
    }
    private void TestSensor( SensorTestMode whatTest, StatusDeviceData device ) {
        if ( whatTest == SensorTestMode.SensorTest ) {
            TestSignal( device );
        }
    }
    private void TestSignal( StatusDeviceData device ) {
        // The view is set to RefreshMode.None for the burst of RSSI events and back to Enabled
        // after the loop. There is no try/finally, so an exception in the loop leaves it at None.
        LogToggleEnabled( RefreshMode.None );
        foreach( KeyValuePair<int, WirelessSensorData> da in CollectSensorReadings( device ) )
            RssiPopUp( da.Key, da.Value.Caption, da.Value.RSSI );

        LogToggleEnabled( RefreshMode.Enabled );
    }
    void LogToggleEnabled( RefreshMode mode ) {
        if ( m_usePopUp != null )
            m_usePopUp( this, new EventUdDeviceControlViewChangedParameters( m_row, 5, (int)SensorTestMode.SensorTest, ControlViewAction.SetEnabledState, 0, (int)mode ) );
    }
    void RssiPopUp( int key, string data, int? rssi ) {
        if ( m_usePopUp != null )
            m_usePopUp( this, new EventUdDeviceControlViewChangedParameters( m_row,
                5, 1, ControlViewAction.SetRssi, 0, (short)key, data, rssi ) );
    }
    void LogPopUp( ControlViewAction action ) {
        if ( m_usePopUp != null )
            m_usePopUp( this, new EventUdDeviceControlViewChangedParameters( m_row, 5,
                1, action ) );
    }
}
