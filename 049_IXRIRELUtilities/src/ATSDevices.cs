namespace IXRIREL.Utilities
{
    /// <summary>
    /// Values match the deviceType numbers used by RequestStatus and UpdateDeviceFlags. They must
    /// keep these numbers, because callers pass them as plain ints.
    /// </summary>
    public enum ATSDevices
    {
        ZonesDev = 0,
        AreasDev = 1,
        UserGrpDev = 2,
        DgpDev = 3,
        AdvDGP = 4,
        DGPZoneSensor = 5,
        WirelessDGP = 6,
        PiDDGP = 7,
        PanelDev = 8,
        RasDev = 9,
        CSDev = 10,
        PCConnDev = 11,
        PathOptDev = 12,
        SiaEventsDev = 13,
        OutputDev = 14,
        FilterDev = 15,
        UserDev = 16,
        SystemDev = 17,
        LogDev = 18,
        TriggerDev = 19,
        CalendarDev = 20,
        ActionDev = 21,
        ActionListDev = 22,
        ExceptionDev = 23,
        ScheduleDev = 24,
        FobDev = 25,
        CameraDev = 26
    };
}
