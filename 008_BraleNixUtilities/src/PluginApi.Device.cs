namespace BraleNix.Utilities
{
    /// <summary>
    /// Values match those in EventSrcType for the same device kind, e.g. Door = 11 and
    /// DoorEventType = 11.
    /// </summary>
    public enum ClassID
    {
        Zone = 1,
        Area = 2,
        RAS = 3,
        DGP = 4,
        Panel = 5,
        System = 10,
        Door = 11,
        CommPath = 17,
        Fob = 28,
        Reader = 39,
        ADAPTER_RAS = 100,
        Camera = 101,
        E3SA_SD_DRIVER = 102,
        Gpio = 103,
        Intercom = 104,
        Keypad = 105,
        Lift = 106,
        Module = 107,
        Printer = 108,
        SMART_READER = 109,
        SMART_TERMINAL = 110
    }


    // stub
    //=====================================================
    /// <summary>
    /// Provides operations on some devices connected to intrusion panel. Devices for processing
    /// should be specified as pair of device type and its address.
    /// </summary>
    public interface IControlDevice : IControlGeneric
    {
        /// <summary>
        /// deviceClassId takes a ClassID value and deviceId the device address.
        /// </summary>
        bool Isolate(short deviceClassId, short deviceId);

        bool UnIsolate(short deviceClassId, short deviceId);

        bool StartBatteryTest(short deviceClassId, short deviceId, short testTime);

        bool CancelBatteryTest(short deviceClassId, short deviceId);

        bool ForceActivate(short deviceClassId, short deviceId);

        bool ForceInactivate(short deviceClassId, short deviceId);

        bool ForceCancel(short deviceClassId, short deviceId);

        // The device control of BraleNix's command and control (003 DeviceControlOperation) also
        // resets a device's SC key and reads a door's CDC data.
        bool ResetSCKey(short deviceClassId, short deviceId);

        bool GetDoorCDCData(short deviceId);
    }
}
