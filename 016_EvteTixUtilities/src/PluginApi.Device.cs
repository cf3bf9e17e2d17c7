namespace EvteTix.Utilities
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

        // The class of protocol-independent panel events (014's LearnCardControl): they carry a
        // subsystem and a user number instead of a device class and number.
        ProtocolIndependent = 0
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
    }
}
