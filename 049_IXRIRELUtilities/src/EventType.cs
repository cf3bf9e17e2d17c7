namespace IXRIREL.Utilities
{
    /// <summary>
    /// Numeric event codes. Keep the existing values, because they are compared with the ints that
    /// come in with events.
    /// </summary>
    public enum EventType
    {
        AlarmAction = 1,
        TamperAlarmAction = 2,
        FireAlarmAction = 3,
        PanicAlarmAction = 4,
        MedicalAlarmAction = 5,
        FiredoorAlarmAction = 6,
        AMAlarmAction = 7,
        DeviceTamperAlarmAction = 8,
        SirenTamperAlarmAction = 9,
        DeviceOfflineAlarmAction = 10,
        RMJammingAlarmAction = 11,
        LongSupervisionAlarmAction = 12,
        SoakTestAlarmAction = 13,        
        PendingAlarms = 14,
        ExitFault = 15,
        FaultGeneric = 16,
        MainsFault = 17,
        ZoneBatteryFault = 18,
        DeviceBatteryFault = 19,
        DeviceBatteryLow = 20,
        TransmissionPathFault = 21,
        EthernetTransmissionPathFault = 22,
        IPTransmisionPathFault = 23,
        TechnicalFault = 24,
        FuseFault = 25,
        SirenFault = 26,
        ReceiverFault = 27,
        MIDeviceFault = 28,
        FTC = 29,
        EngineerResetRequired = 30,
        ZoneActive = 31,
        ZoneFault = 32,
        ZoneAM = 33,
        ZoneTamper = 34,
        ZoneInhibited = 35,
        ZoneInhibitedForced = 36,
        ZoneInhibitedOnAB = 36,
        ZoneShortSupervision = 38,
        ZoneLongSupervision = 39,
        Isolated = 40,
        GprsLinkFault = 41,
        IpGprsLinkFault = 42,
        ZoneDirty = 43
    }
}
