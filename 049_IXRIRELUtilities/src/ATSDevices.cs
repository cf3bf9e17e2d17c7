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
        CameraDev = 26,

        // The ATS1000A device types the family's views and editors name (044, 045): used by name (ToString,
        // against the definitions' device types); their numbers follow on, as no file gives them.
        A,
        ASYNCCTRL,
        ControlPanel,
        ControlsDev,
        CoreInput,
        DGP,
        DIALEDAUDIO,
        // The central-station device as TestCallControl reports it: the device the router keys
        // CallResultDialog under, one number. FILEXFER and those after it keep their numbers.
        ECCSAPPLICATION = CSDev,
        FILEXFER = DIALEDAUDIO + 2,
        Fob,
        FobInfo,
        HolidayModes_Pult,
        HolidayRepeatedPeriod,
        IsolatedZones,
        LOCALLINES,
        LRUDP,
        LogicSeqCall,
        LogicSequence,
        OutputElement,
        PIRCAM,
        // The PIR camera as PirCamController reports it and ControlOperations dispatches it: the
        // device the router keys PirCamDlg and the service form under, one number. Placed right
        // after PIRCAM, whose name ToString keeps giving (DeviceServiceForm's caption).
        Pir = PIRCAM,
        Panel,
        Printer,
        Relay,
        RemoteInput,
        RemoteZone,
        StatusDev,
        Weps,
        ZXR,
        Zone,
        ZoneInfo,
        deviceList,
        electric_earth_leakage_unit,
        electric_supervisory_block,
        mechanical_earth_leakage_unit,
        mechanical_supervisory_block,
        outputGroup,
        A1000OutputElement,
        A1000Relay,
        A1000UserIndex,
        DGP1230,
        DGP1230f,
        DGP1235,
        DGP1238
    };
}
