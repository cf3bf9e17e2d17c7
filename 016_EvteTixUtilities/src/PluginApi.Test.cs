namespace EvteTix.Utilities
{
    /// <summary>
    /// Panel function codes numbered from 0 in declaration order, so inserting a member shifts
    /// every later value.
    /// </summary>
    public enum FunctionType
    {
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
        DoorUnlocked
    }

    // stub
    //=====================================================
    public interface IControlInvertedWalktest : IControlGeneric
    {
        event OnInvertedWalkTestData OnData;

        bool StartReport();

        bool Reset();
    }

    // stub
    //=====================================================
    public interface IControlOutputTest : IControlGeneric
    {
        bool Activate(short outputId);

        bool Deactivate(short outputId);
    }
}
