/*
 * Runs a sensor-state check for one device and reports each step through a control-view-changed
 * event. The constructor does all the work. It stores the handlers, opens an ISensorStateCheck
 * from the system control and signals the start of the operation. For the sensor test it then
 * reads every listed device's sensor states and merges them into one map keyed by a computed
 * sensor code. It sends that map as a hide notice, one data row per sensor, then an enable notice.
 * Every notification is skipped when no step handler was given.
 */
using System;
using System.Collections.Generic;
using UdPluginApi.Data;
using UdPluginApi.Events;
using EvteTix.Utilities;

internal sealed class SensorStateReporter
{
    #region ctors

    internal SensorStateReporter(IActiveSystemControl systemControl, 
        Int32 deviceId, 
        Int32[] childIdentifiers,
        DiagnosticTest commandType, 
        EventHandler<EventUdDeviceLog> logHandle,
        EventHandler<EventUdDeviceControlViewChangedParameters> OperationStepChangedHandler, 
        StatusDeviceData replicator) 
    {
        m_DeviceId = deviceId;
        m_DataLogger = logHandle;
        m_OperationStepChanged = OperationStepChangedHandler;
        m_SystemControl = systemControl;
        m_Replicator = replicator;

        m_listReplicator.AddRange(m_listReplicator);
        // Must run before the two calls below, because the sensor check reads through
        // m_StateCheck.
        m_StateCheck = systemControl.BeginControl<ISensorStateCheck>(DeviceStateTestNames.IR_CONT_V);

        // 센서 상태 진단 단계 시작
        SetCtrlValue(ControlViewAction.OperationStart);
        // The whole check runs synchronously inside the constructor.
        AnnounceOperationStep(commandType, m_Replicator);


    }

    #endregion

    #region 센서 상태 검사(CsSostChkPro)

    internal Dictionary<int, WirelessSensorData> BuildSensorMap(StatusDeviceData replicator)
    {
        Dictionary<int, WirelessSensorData> dicRelaySensorData = new Dictionary<int, WirelessSensorData>();
        // A null replicator yields an empty map, so CheckSensorState sends only its two visibility
        // notices.
        if (replicator == null)
            return dicRelaySensorData;

        int nRelayIndex, nRelayCode;
        foreach (RecordData device in replicator.DeviceList)
        {
            foreach (KeyValuePair<int, WirelessSensorData> kvpReturnVal in m_StateCheck.ReadSensorsState(device.Index))
            {
                // Each device's codes start at Index*32-16; for example, device 2 with sensor key
                // 3 gives 64-16+3 = 51.
                nRelayIndex = (((device.Index) * 32) - 16);
                nRelayCode = nRelayIndex + kvpReturnVal.Key;
                // Add throws ArgumentException if two readings produce the same code, which aborts
                // the whole map.
                dicRelaySensorData.Add(nRelayCode, kvpReturnVal.Value);
            }
        }
        return dicRelaySensorData;
    }

    private void CheckSensorState(StatusDeviceData replicator)
    {
        SetCtrlValue(DeviceFlags.None);
        // The map is complete before the first row is sent, and the rows go out between the None
        // and Enabled visibility notices.
        foreach (var kvpData in BuildSensorMap(replicator))
            SetCtrlValue(kvpData.Key, kvpData.Value.Caption, kvpData.Value.RSSI);
        SetCtrlValue(DeviceFlags.Enabled);
    }
    #endregion
    
    #region 운영 절차 알림

    private void SetCtrlValue(DeviceFlags aAction) 
    {
        if (m_OperationStepChanged != null)
            m_OperationStepChanged(this, new EventUdDeviceControlViewChangedParameters(
                m_DeviceId, 5, (Int32)DiagnosticTest.SensorTest,
                ControlViewAction.Visibility, 0, new object[] { (Int32)aAction }));
    }

    /*
     * argObj 
     * [0] : 장치 번호
     * [1] : 장치 설명 
     * [2] : 신호
     */
    private void SetCtrlValue(Int32 a_SensorIndex, String a_DeviceComment, Int32? a_Rssi)
    {
        // The code is cast to Int16 unchecked, so codes above 32767 wrap; the caption and the
        // nullable RSSI are passed as they are.
        if (m_OperationStepChanged != null)
            m_OperationStepChanged(this, new EventUdDeviceControlViewChangedParameters(
                m_DeviceId, 5, 1,
                ControlViewAction.DataAddition, 0, new object[] { (Int16)(a_SensorIndex), a_DeviceComment, a_Rssi }));
    }

    private void SetCtrlValue(ControlViewAction aAction)
    {
        if (m_OperationStepChanged != null)
            m_OperationStepChanged(this, new EventUdDeviceControlViewChangedParameters(
                m_DeviceId, 5, 1,
                aAction));
    }

    private void AnnounceOperationStep(DiagnosticTest aCommandType, StatusDeviceData replicator)
    {
        // Only SensorTest does anything; other test kinds leave just the start notice.
        switch (aCommandType)
        {
            case DiagnosticTest.SensorTest:
                CheckSensorState(replicator);
                break;
        }
    }
    #endregion

    #region private fields

    private readonly IActiveSystemControl m_SystemControl;

    private EventHandler<EventUdDeviceLog> m_DataLogger;
    private EventHandler<EventUdDeviceControlViewChangedParameters> m_OperationStepChanged;

    private ISensorStateCheck m_StateCheck;
    private StatusDeviceData m_Replicator;
    private readonly List<StatusDeviceData> m_listReplicator = new List<StatusDeviceData>();
    private Int32 m_DeviceId;


    #endregion

}
