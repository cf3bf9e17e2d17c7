using System;
using System.Collections;
using System.Collections.Generic;
using UdPluginApi.Controls;

namespace BraleNix.Utilities
{
    /// <summary>
    /// Device type codes; the numbering has gaps, so the values cannot be used as array indexes.
    /// </summary>
    public enum ATSDevices
    {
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
        AcceleratorDevice = 100,
        AcceleratorHistoryDevice = 101,
        AcceleratorHistoryList = 102,
        AccessControllerLocal = 103,
        Actuator1Device = 104,
        Annunciator = 105,
        AreaDevice = 106,
        AsyncControl = 107,
        BPC = 108,
        BrakePipeDevice = 109,
        CameraControl = 110,
        CommandList = 112,
        Controller = 115,
        DGP = 116,
        DH = 117,
        DPR = 118,
        Dcu1Device = 119,
        DevA = 120,
        DevAA_1 = 121,
        DevAA_2 = 122,
        DevAA_3 = 123,
        DevB = 124,
        DevX = 125,
        DeviceOperation = 126,
        Display = 127,
        Door = 128,
        EBMTool = 129,
        EUDC_LiftDev = 130,
        FailureLog = 131,
        FirstSensor_DevBoard = 132,
        Floor = 133,
        FsbDevice = 134,
        GlobalSchedule = 135,
        HW_DS_00_PANEL = 136,
        HW_DS_01_INT = 137,
        HW_DS_02_ZONE = 138,
        HW_DS_03_CON = 139,
        HW_DS_08_BA = 140,
        HW_DS_09_BUS = 141,
        HW_DS_10_MUX = 142,
        HW_DS_11_MODEM = 143,
        HW_DS_14_READER = 144,
        HW_DS_15_ACCGROUP = 145,
        HW_DS_16_FS = 146,
        HW_DS_17_OSB = 147,
        HW_DS_19_CAMERA = 148,
        HW_DS_20_MR = 149,
        HW_DS_23_DOOR_EN = 150,
        HW_DS_25_ACI_EN = 151,
        HW_DS_26_CIE = 152,
        HW_DS_32_LIFT = 153,
        HW_DS_35_CAMERA = 154,
        HW_DS_36_ANCT = 155,
        HW_DS_38_SIO = 156,
        HW_DS_39_MUX = 157,
        HW_DS_41_IPU = 158,
        HW_DS_42_ACL = 159,
        Lift = 161,
        MIU = 162,
        OccDevice = 163,
        // The panel's controls (003 WalkTestControl, CommandHandlerBase) report under PANEL, the view router
        // (ControlViewRouter) keys their views by Panel: one device type.
        PANEL = Panel,
        // The PIR camera handler (003 PirCamCommandHandler) reports under PIRCamera, the router keys its
        // window by CameraControl: one device type.
        PIRCamera = CameraControl,
        Panel = 167,
        Panel_DevBoard = 168,
        PointCalendar = 169,
        RAS = 170,
        RH = 171,
        Repeater = 172,
        SYTELOR = 173,
        Schedule = 174,
        SecondarySensor = 175,
        System = 176,
        TwoTextAnnunciator = 177,
        TypeConfiguration = 178,
        x02_Ext2VC_1000W = 179,
        // EvteTix device names that the configuration service joined from EvteTix 012 (004 ConfigService) names;
        // BraleNix has no device of its own under them (its users and zones are UserDev and ZonesDev).
        DEVICE = 180,
        INPUT_USR = 181,
        OUTPUT_USR = 182,
        FIRE = 183,
        SECURITY = 184,
        SECURITY_GROUP = 185,
        FIRE_GROUP = 186,
        TIME_ZONE = 187,
        PERSON_PROPERTIES = 188,
        PERSON_DATA = 189,
        AUTOFIRE_GROUP = 190,
        // EvteTix device names the DGP forms joined from EvteTix 012 (004's DGPSensor_PID, ZoneSensorValue) clean up under.
        CONFIGURATION = 191,
        PowerPoint = 192,
        // One device type under two names, one number each: 003's controls report their views under the first
        // name, the view router (ControlViewRouter) keys the view by the second. The user's phone and PIN
        // (PhoneAndPinControl) and its user edit view:
        PHONE = AsyncControl,
        // the test call (TestCallControl) and its dialog (DeviceOperationDialog):
        Keypad = DeviceOperation,
        // the unset of areas (AreaCommandControl) and the panel's area views:
        ControlUnsetArea = Panel,
        // the cameras' range test (RangeTestControl) and its status window (ServiceStatusForm):
        Complex = CameraControl,
        // the CDC (CdcDeviceCommandHandler and CDCCommandControlView name it 44) and its diagnostics window:
        CardDataCrossCheck = 44
    }

    /// <summary>
    /// Raised with the user number and the raw card bytes.
    /// </summary>
    public delegate void ControlLearnCard_LearnCardDelegate(int user, byte[] cardData);

    /// <summary>
    /// The bool result is the handler's answer for the presented card.
    /// </summary>
    public delegate bool ControlLearnCard_NewCardDelegate(int deviceClassId, int deviceId, byte[] cardData);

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
        Aux01 = 100,
        Aux2Source = 101,
        Aux3Source = 102,
        Aux4Source = 103,
        Aux5Source = 104,
        Aux6Source = 105,
        AuxilliaryRelays = 106,
        Dlchg = 107,
        Fuse = 108,
        Loop01 = 109,
        Loop02 = 110,
        Loop03 = 111,
        Loop04 = 112,
        Loop05 = 113,
        Loop06 = 114,
        Loop07 = 115,
        Loop08 = 116,
        Loop09 = 117,
        Loop10 = 118,
        MftDev = 119,
        PCConnDev = 120,
        PowerSupply = 121,
        UDACT = 122,
        UIM = 123,
        UIO = 124,
        UXM = 125,
        UXP = 126,
        UserDev = 127
    }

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
        /// <summary>
        /// Has the same value, 36, as ZoneInhibitedForced, so the two names cannot be told apart
        /// when converted to text; 37 is not used.
        /// </summary>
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

        T BeginControl<T>(params int[] areas) where T : IPanelControl;

        T BeginControl<T>(params string[] privileges) where T : IPanelControl;

        void RequestStatus(int deviceType, int[] indexes);

        IDictionary<string, bool> UpdateDeviceStatus(int deviceType, int index);

        /// <summary>
        /// Each pair holds a device type and an index, and one dictionary is returned per pair.
        /// </summary>
        IList<IDictionary<string, bool>> UpdateDeviceStatuses(KeyValuePair<int, int>[] devices);

        DateTime GetPanelDateTime();
    }

    // stub
    //=====================================================
    public interface IControlGeneric : IPanelControl, IDisposable
    {
        event Action ConnectionLost;

        ControlState Status();

        /// <summary>
        /// Bit i is set when object i of that type is valid.
        /// </summary>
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

        int? Rssi { get; }

        int? HdrQI { get; }
    }
}
