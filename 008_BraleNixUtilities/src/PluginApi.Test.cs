/*
 * Defines numeric function codes for a control panel and two control interfaces, one for an
 * inverted walk test and one for output testing, both extending IControlGeneric. FunctionType
 * mixes two numbering schemes: a contiguous run assigned implicitly from 0 and a block of explicit
 * values starting at 100. Both interfaces report the outcome of each command as a bool, and the
 * walk test interface also delivers data through an event.
 */
namespace BraleNix.Utilities
{
    /// <summary>
    /// Panel function codes numbered from 0 in declaration order, so inserting a member shifts
    /// every later value.
    /// </summary>
    public enum FunctionType
    {
        /// <summary>
        /// None is 0, so it is also the value of any FunctionType field that was never assigned.
        /// </summary>
        None = 0,
        Set,
        Unset,
        Trigger,
        DoorBell,
        UserGroupControl,
        RasControl,
        InhibitZone,
        PerformTestCall,
        PCConnection,
        EnableServiceIn,
        PanicAlarm,
        DoorBellRAS,
        Partset,
        SecondPartset,
        SetWithoutExitTimer,
        FireReset,
        OpenZones,
        ZonesInAlarm,
        Faults,
        AlarmMemory,
        ZonesToAck,
        WalkTest,
        OutputTest,
        TakePicture,
        FireAlarm,
        MedicalAlarm,
        ShowInhibited,
        GsmCredit,
        ProhibitUnset,
        Shunt,
        UGAreaAccess,
        SensorReset,
        DGAccess,
        DoorRTE,
        DoorLS,
        /// <summary>
        /// The implicit run ends here: there are 37 members from None, so DoorUnlocked is 36.
        /// </summary>
        DoorUnlocked,
        /// <summary>
        /// Explicit values from here on do not move when members are inserted above. The implicit
        /// run could grow up to 99 before it reached 100, and C# would accept a duplicate value
        /// without an error.
        /// </summary>
        ACPowerFailure = 100,
        ActCameraTakePicture = 101,
        ActDoorGroupArmStatus = 102,
        ActDoorGroupRelayActionTimer = 103,
        ActDoorGroupRelayArmStatus = 104,
        ActDoorGroupRelayPowerOff = 105,
        ActExpModuleRelayActionTimer = 106,
        ActExpModuleRelayActivation = 107,
        ActExpModuleRelayPowerOff = 108,
        ActExpModuleRelaySyncAnticlockwise = 109,
        ActExpModuleRelaySyncClockwise = 110,
        ActExpModuleRelaySyncPenultima = 111,
        ActExpModuleRelaySyncUltima = 112,
        ActIntModuleRelayActionTimer = 113,
        ActIntModuleRelayArmStatus = 114,
        ActIntModuleRelayPowerOff = 115,
        AlarmCheck = 116,
        AlmMask = 117,
        AlmRestore = 118,
        AndMask = 119,
        Antipassback = 120,
        AuxiliaryLock1 = 121,
        AuxiliaryLock2 = 122,
        AuxiliaryOutput = 123,
        Bucket = 124,
        CANStatus = 125,
        CCDDeviceError = 126,
        CallButton = 127,
        CloseAlarmRecovery = 128,
        DoorPosition = 129,
        Drill = 130,
        EarthLeakage = 131,
        EventOutput = 132,
        External = 133,
        FireFighting = 134,
        FireFightingRecovery = 135,
        ForcePass = 136,
        GuestPass = 137,
        HardFault = 138,
        HighTempMaintenance = 139,
        HostCPUError = 140,
        HostInnerError = 141,
        HostLinkCommError = 142,
        HostNoResError = 143,
        HostViewerCommError = 144,
        IPLinkStatus = 145,
        InnerError = 146,
        InnerError2 = 147,
        InputControl = 148,
        LinkageOutput = 149,
        LockDown = 150,
        LockDownCancel = 151,
        LockoutSuspension = 152,
        LoopBreak = 153,
        LoopFaultRecovery = 154,
        LoopShort = 155,
        LoopTest = 156,
        MatingOrganization = 157,
        MskRestore = 158,
        OrMask = 159,
        PointFaultRecovery = 160,
        Pulse = 161,
        Push = 162,
        PushAndHold = 163,
        RecordMode = 164,
        Relock = 165,
        SearchAlarm = 166,
        SearchAlarmRestore = 167,
        SetOperatingMode = 168,
        StairAccessControl = 169,
        StockTrade = 170,
        StockTradeWithCanceling = 171,
        TimePass = 172,
        Timed = 173,
        ToggleSwitch = 174,
        /// <summary>
        /// ViewerOnOffline is 175, and codes 37 to 99 are unassigned. Casting such an integer gives
        /// an unnamed FunctionType value rather than throwing.
        /// </summary>
        ViewerOnOffline = 175
    }

    // stub
    //=====================================================
    public interface IControlInvertedWalktest : IControlGeneric
    {
        /// <summary>
        /// Report data arrives through this event, while StartReport only returns a success flag.
        /// </summary>
        event OnInvertedWalkTestData OnData;

        bool StartReport();

        bool Reset();
    }

    // stub
    //=====================================================
    public interface IControlOutputTest : IControlGeneric
    {
        /// <summary>
        /// The id is a short, so output ids range from -32768 to 32767. Deactivate takes the same
        /// id to reverse an activation.
        /// </summary>
        bool Activate(short outputId);

        bool Deactivate(short outputId);
    }
}
