namespace IXRIREL.Utilities
{
    /// <summary>
    /// Numeric function codes. Changing a value changes what it maps to.
    /// </summary>
    public enum FunctionType
    {
        None = 0,
        Set = 1,
        Unset = 2,
        Trigger = 3,
        DoorBell = 4,
        UserGroupControl = 5,
        RasControl = 6,
        InhibitZone = 7,
        PerformTestCall = 8,
        PCConnection = 9,
        EnableServiceIn = 10,
        PanicAlarm = 11,
        DoorBellRAS = 12,
        Partset = 13,
        SecondPartset = 14,
        SetWithoutExitTimer = 15,
        FireReset = 16,
        OpenZones = 17,
        ZonesInAlarm = 18,
        Faults = 19,
        AlarmMemory = 20,
        ZonesToAck = 21,
        WalkTest = 22,
        OutputTest = 23,
        TakePicture = 24,
        FireAlarm = 25,
        MedicalAlarm = 26,
        ShowInhibited = 27,
        GsmCredit = 28,
        SensorReset = 29
    }
}
