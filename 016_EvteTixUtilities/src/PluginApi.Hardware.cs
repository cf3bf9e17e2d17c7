/*
 * Declares the numbering for device and event types, the callback shapes for card learning, and
 * the interfaces for running command and control on a panel. Several enums put the panel's own
 * numbers first and then add blocks numbered far above them. Some of those blocks number
 * themselves implicitly, so the position of a member fixes its value. BeginControl<T> returns any
 * IPanelControl. Every control interface here extends IControlGeneric, so each one is disposable
 * and exposes ConnectionLost, its ControlState and the names of panel objects.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UdPluginApi.Controls;

namespace EvteTix.Utilities
{
    public enum ATSDevices
    {
        /// <summary>
        /// Values 0 to 45 are the panel's own device numbers. The numbers 4, 7, 27 to 31, 33 and 34
        /// have no name here.
        /// </summary>
        ZonesDev = 0,
        AreasDev = 1,
        UserGrpDev = 2,
        DgpDev = 3,
        DGPZoneSensor = 5,
        WirelessDGP = 6,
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
        AreaGroupsDev = 32,
        RegionDev = 35,
        DoorDev = 36,
        DoorGroupDev = 37,
        ScheduleDev3 = 38,
        SpecialDayDev = 39,
        SpecialDayCalendarDev = 40,
        ReaderDev = 41,
        VocDev = 42,
        NotifyDev = 43,
        VdsChannelMappingsDev = 44,
        ATS1290 = 45,

        // Device classes the command & control view (011) names; numbered after the panel's.
        Unknown = -1,
        /// <summary>
        /// From General on, each member without a value is one more than the member before it:
        /// General is 100, EventLog 101, and so on up to PIRCam at 117. Inserting or reordering a
        /// member here shifts every later number, including the whole editor block that follows.
        /// </summary>
        General = 100,
        EventLog,
        Lists,
        WIN,
        Terminals,
        ReaderConfig,
        CardReader,
        EntryExit,
        DevicesActivity,
        RemoteTerminal,
        BroadcastMonitoring,
        ReportTitleId,
        DualInterlock,
        PalletTrays,
        Sarp,
        Vds5k,
        Aonir,
        PIRCam,

        // Device classes the configuration editor (012) names; numbered on from the ones above.
        ATS_DEV_FOLDER,
        /// <summary>
        /// The editor block continues from PIRCam without a gap: ATS_DEV_FOLDER is 118,
        /// AUTOFIRE_GROUP 119, and so on up to zones at 178. Names that differ only in case are
        /// separate members with separate numbers, for example ZONE (174) and Zone (175), or PANEL
        /// (153) and Panel (8).
        /// </summary>
        AUTOFIRE_GROUP,
        Alarm,
        AlarmGroup,
        Allow,
        AllowGroup,
        Barrier,
        BraleNixSystem,
        CCTV,
        COMM_CARD,
        CONFIGURATION,
        DEVICE,
        DGP,
        DOTFloor,
        DoorLineRelay,
        ESB,
        ESToGate,
        ETU1,
        ETU2,
        EVOUdSecondary,
        FIRE,
        FIRE_GROUP,
        GDPDevice,
        GPIO,
        GeneralePDSecondary,
        INPUT_USR,
        IOBModule,
        IPlatformSupervisor,
        ISW,
        LOGICPD,
        LOGICPDSIGN,
        MINETECCalendar,
        MINETECSchedule,
        OUTPUT,
        OUTPUT_USR,
        PANEL,
        PERSON_DATA,
        PERSON_PROPERTIES,
        PanelConfiguration,
        PowerPoint,
        Ras,
        SATUdCommunication,
        SECURITY,
        SECURITY_GROUP,
        ScheduleCalendarDay,
        ScheduleData,
        ScheduleDayCode,
        ScheduleDayCodeTimeZone,
        Sensor,
        TIME_ZONE,
        TimeSchedule,
        TimeSpell,
        TriggerGroup,
        USER,
        UdLocalControler,
        UserPage,
        ZONE,
        Zone,
        filters,
        outputs,
        zones
        ,
        // Device types the connection's command and control table (014 ControlRegistry) names:
        // the panel's own numbers where one stands already, the others numbered here.
        Panel = PanelDev,
        /// <summary>
        /// These aliases reuse the panel numbers above, so Area equals AreasDev (1) and Event
        /// equals LogDev (18). Parsing either name gives the same number, and ToString on such a
        /// value may return either name.
        /// </summary>
        Area = AreasDev,
        Dgp = DgpDev,
        Filter = FilterDev,
        Output = OutputDev,
        Door = DoorDev,
        DoorGroup = DoorGroupDev,
        AreaGroup = AreaGroupsDev,
        Calendar = CalendarDev,
        Camera = CameraDev,
        Event = LogDev,
        /// <summary>
        /// Printer restarts the count at 1000. Modem is therefore 1001, MacroLogic 1010, and
        /// OutputTest, which follows MacroLogic without a value, is 1011.
        /// </summary>
        Printer = 1000,
        Modem,
        In,
        NumberSpace,
        TimeZone,
        Holiday,
        MixedAccess,
        MenuGroup,
        FloorGroup,
        Lift,
        MacroLogic,

        // The output test control of the command & control (011 OutputTestControl).
        OutputTest
    }

    /// <summary>
    /// Takes a user number and the card bytes. IControlLearnCard.OnLearnCard has this shape.
    /// </summary>
    public delegate void ControlLearnCard_LearnCardDelegate(int user, byte[] cardData);

    /// <summary>
    /// Takes a device class, a device number and the card bytes, and returns a bool.
    /// IControlLearnCard.OnNewCard has this shape; when several handlers are attached, a plain
    /// invoke returns only the last handler's result.
    /// </summary>
    public delegate bool ControlLearnCard_NewCardDelegate(int deviceClassId, int deviceId, byte[] cardData);

    /// <summary>
    /// Values 1 to 5, 10, 11, 28 and 39 equal the ClassID members of the same name: Zone through
    /// Panel, System, Door, Fob and Reader.
    /// </summary>
    public enum EventSrcType
    {
        ZoneEventType = 1,
        AreaEventType = 2,
        RASEventType = 3,
        DGPEventType = 4,
        PanelEventType = 5,
        UserEventType = 6,
        OutputEventType = 7,
        FilterEventType = 8,
        UGEventType = 9,
        SystemEventType = 10,
        DoorEventType = 11,
        CSEventType = 15,
        MiscEventType = 19,
        ExternalTriggerType = 20,
        ExceptionEventType = 25,
        CalendarEventType = 27,
        FobEventType = 28,
        CameraEventType = 29,
        AreaGroupEventType = 32,
        ScheduleEventType = 33,
        SpecialDayEventType = 36,
        AudioEventType = 38,
        ReaderEventType = 39,

        // Event source types the configuration editor (012) names; numbered apart from the panel's,
        // so no value the panel sends maps to them.
        ACCESS = 1000,
        /// <summary>
        /// The block runs on from ACCESS at 1000, so ANTIINTRSION is 1001 and ZIO is 1022.
        /// </summary>
        ANTIINTRSION,
        AUTOMATION,
        AUTOMATIONCOUNT,
        BURGLARY,
        BURGLARYIMAGE,
        FIRE,
        GENERALCOUNT,
        GRADING,
        LOGICEVENTDECODED,
        MINIKEYBOARD,
        OBSTACLEDETECTION,
        PANIC,
        POWER,
        REGULATION,
        SECANOMALY,
        SECFUNCTIONS,
        STRONGBOX,
        SYSTEM,
        TDSTAMPER,
        TELEDOOR,
        WACC,
        ZIO
    }

    /// <summary>
    /// Numbers run from 1 to 48. ZoneInhibitedOnAB shares 36 with ZoneInhibitedForced, so
    /// converting 36 back to a name may give either of them. No member has 37, so 37 prints as the
    /// bare number.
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
        ZoneDirty = 43,
        BatteryFailExt = 44,
        PowerUnitFault = 45,
        DetectorTestFail = 46,
        ZoneShunt = 47,
        StartupRepFail = 48
    }

    // stub
    //=====================================================
    public interface IActiveSystemControl
    {
        bool IsActive { get; }

        void StartCommandAndControl(IPanelStatusObserver observer);

        void StopCommandAndControl();

        /// <summary>
        /// One BeginControl overload takes area numbers and the other takes privilege strings. A
        /// call with no arguments fits both params arrays and does not compile; to ask for none,
        /// pass an empty array of the intended type.
        /// </summary>
        T BeginControl<T>(params int[] areas) where T : IPanelControl;

        T BeginControl<T>(params string[] privileges) where T : IPanelControl;

        void RequestStatus(int deviceType, int[] indexes);

        IDictionary<string, bool> UpdateDeviceStatus(int deviceType, int index);

        IList<IDictionary<string, bool>> UpdateDeviceStatuses(KeyValuePair<int, int>[] devices);

        DateTime GetPanelDateTime();
    }

    // stub
    //=====================================================
    public interface IControlGeneric : IPanelControl, IDisposable
    {
        /// <summary>
        /// ConnectionLost is a plain Action, so handlers receive no sender and must keep their own
        /// reference to the control.
        /// </summary>
        event Action ConnectionLost;

        ControlState Status();

        BitArray GetValidObjects(ATSDevices deviceType);

        string GetObjectName(ATSDevices deviceType, int index);
    }

    // stub
    //=====================================================
    public interface IControlLearnCard : IControlGeneric
    {
        event ControlLearnCard_NewCardDelegate OnNewCard;

        event ControlLearnCard_LearnCardDelegate OnLearnCard;

        event Action<Exception> OnLearnError;

        KeyValuePair<int, string>[] GetAvailableDevices(int deviceClassId);

        string GetUserName(int user);

        void LearnCardForUser(int user, byte[] data);
    }

    // stub
    //=====================================================
    public interface IControlRangeTest : IControlGeneric
    {
        event Action<IControlRangeTestStatus> OnTested;

        int[] GetCameras();

        bool AddCamera(int cameraIndex);

        bool Start();
    }

    // stub
    //=====================================================
    public interface IControlRangeTestStatus
    {
        int Camera { get; }

        bool Status { get; }

        /// <summary>
        /// Rssi and HdrQI are nullable, so a tested camera can report its Status without either
        /// reading.
        /// </summary>
        int? Rssi { get; }

        int? HdrQI { get; }
    }
}
