namespace Classic.Utilities
{
    public enum GetOperation
    {
        DateTimeOperation = 0
    }

    public enum ATSDevices
    {
        NoneDevice = 0,
        PanelDev = 1,
        ZonesDev = 2,
        UserDev = 3,
        DGPDev = 4,
        AreasDev = 5,
        OutputDev = 6,
        AlarmGroups = 7,
        AutoArmDisarmDev = 8,
        FobDev = 9,
        RasDev = 10,
        DGPUtils = 11,
        DGPTypes = 12,
        SystemDev = 13,
        DevDoor = 14,
        DevLift = 15,
        TimeZonesDev = 16,
        HolidayDevice = 17,
        TextWordsDevice = 18,
        TimersDev = 19,
        WirelessDGP1230 = 20,
        WirelessDGP1234 = 21,
        PIDGeneralData = 22,
        AdvancedDGP = 23,
        BankDGPDetails = 24,
        TMLGroup = 25,
        RASOption = 26,
        DoorLiftCtrlDGP = 27,

        DevFloor = 28,
        AlarmGrpRestriction = 29,
        VaultArea = 30,
        Linked2Area = 31,
        ZoneShunt = 32,
        SoftTimezone = 33,
        AtsPrinter = 34,
        BatteryTest = 35,
        EventFlagsDescription = 36,
        EventFlags = 37,
        MacroLogic = 38,
        ClockCorrection = 39,
        ClassDB = 40,
        TestCall = 41,
        VoiceReport = 42,
        EventChannel = 43,
        DVMR = 44,
        DoorGroupDevice = 45,
        FloorGroupDevice = 46,
        RegionListDevice = 47,
        PCCONN = 48,
        CENRALSTATION = 49,
        CENTRALSTATIONREPORTING = 50,
        DIRMONITORING = 51,
        TELIMMAPPING = 52,

    }
}
