using System;
using System.Xml.Serialization;

namespace BraleNix.Utilities
{
    /// <summary>
    /// Bit flags that may be combined; 0x0400 and 0x0800 are unused.
    /// </summary>
    [Flags]
    public enum EventCategory
    {
        #region MIR_EV_C_*

        Fault = 0x0001,
        Mains = 0x0002,
        ActiveZones = 0x0004,
        Active24hZones = 0x0008,
        ActiveLcdZones = 0x0010,
        ActiveDevices = 0x0020,
        NotConfirmedAlarms = 0x0040,
        ConfirmedAlarms = 0x0080,
        NotConfirmedFaults = 0x0100,
        ConfirmedFaults = 0x0200,
        WalkReq = 0x1000,
        WalkOk = 0x2000,
        System = 0x4000,

        AllActiveFaults = Fault | Mains,
        AllActiveStates = ActiveZones | Active24hZones | ActiveLcdZones | ActiveDevices,

        #endregion
    }

    /// <summary>
    /// The high byte names the control kind and the low byte its step, e.g. 0x0405 is PC_Set within
    /// 0x04xx.
    /// </summary>
    public enum ControlState : int
    {
        Unknown = 0,
        Destroyed = 1,
        Created = 2,
        #region CC_ST
        CC_Ready = 0x0100,
        CC_CnfEvents = 0x0101,
        CC_Confirmed = 0x0102,
        #endregion
        #region WC_ST
        WC_Ready = 0x0200,
        WC_Active = 0x0201,
        WC_Finished = 0x0202,
        #endregion
        #region UC_ST
        UC_Ready = 0x0300,
        UC_Unsetting = 0x0301,
        UC_CnfEvents = 0x0302,
        UC_Unset = 0x0303,
        #endregion
        #region PC_ST
        PC_Ready = 0x0400,
        PC_Faults = 0x0401,
        PC_ActiveStates = 0x0402,
        PC_Inhibited = 0x0403,
        PC_Setting = 0x0404,
        PC_Set = 0x0405,
        #endregion
        #region FC_ST
        FC_Ready = 0x0500,
        FC_Faults = 0x0501,
        FC_ActiveStates = 0x0502,
        FC_Inhibited = 0x0503,
        FC_Setting = 0x0504,
        FC_Set = 0x0505,
        #endregion
        #region CTS_ST
        CTS_Active = 0x0700,
        CTS_Ready = 0x0701,
        CTS_Finished = 0x0702,
        #endregion
        /// <summary>
        /// Single-value controls use only their base code.
        /// </summary>
        ZIC_Active = 0x800, // ZoneInhibitControl
        DIC_Active = 0x900, // DeviceInhibitControl
        OC_Active = 0xA00, // OutputControl
        #region ERC_ST
        ERC_Ready = 0x0B00,
        ERC_Finished = 0x0B01,
        #endregion
        TDC_Active = 0x0C00, // TroubleDisplayControl
        PCSC_Active = 0x0D00, // PCSendingControl
        /// <summary>
        /// Has the same comment as OC_Active but a different value.
        /// </summary>
        Out_Active = 0x0E00, // OutputControl
        UC_Active = 0x0F00, // UsersControl
        #region PC2_ST Fault Control
        PC2_Ready = 0x1000,
        PC2_Faults = 0x1001,
        PC2_ActiveStates = 0x1002,
        PC2_Inhibited = 0x1003,
        PC2_Setting = 0x1004,
        PC2_Set = 0x1005,
        #endregion
        #region PIC_ST
        PIC_Ready = 0x1100,
        PIC_Prepared = 0x1101,
        PIC_Active = 0x1102,
        #endregion
        #region CRT_ST
        CRT_Ready = 0x1200,
        CRT_Active = 0x1201,
        CRT_Finished = 0x1202,
        #endregion
        #region CIW_ST Control Inverted Walk
        CIW_Ready = 0x1300,
        CIW_Active = 0x1301,
        CIW_Finished = 0x1302,
        #endregion
        CWM_Active = 0x1400, // CWControlMain
        DOORC_Active = 0x1500, // DoorControl
        #region CSMS_ST CSMS_SecureData Control
        CSMS_SecureData_Active = 0x1600,
        #endregion
        #region CSMS_ST CSMS_FU Control
        CSMS_FU_Active = 0x1700,
        #endregion
        // 003's controls (DeviceControlBase<,>) name the states of their panel controls: the names
        // they give the states above, then the states of the CDC controls and the panel's loss.
        Offline = Destroyed,
        Activated = UC_Ready,
        Deactivating = UC_Unsetting,
        Deactivated = UC_CnfEvents,
        Invalid = UC_Unset,
        AreasClosed = PC_Faults,
        AreasEntryDelayStarted = PC_ActiveStates,
        AreasOpen = PC_Inhibited,
        AreasExitDelayStarted = PC_Setting,
        Closed = PC_Set,
        WalkTestStarted = WC_Ready,
        WalkTestRunning = WC_Active,
        WalkTestCompleted = WC_Finished,
        DiagnosticsReady = CRT_Ready,
        DiagnosticsRangeTest104 = CRT_Active,
        StoppedFromDevice = CRT_Finished,
        StartToIdleTest = CTS_Active,
        IdleTestStarted = CTS_Ready,
        IdleTestFinished = CTS_Finished,
        InvertedWalkTest = CIW_Ready,
        InvertedWalkTestStarted = CIW_Ready,
        InvertedWalkTestReceiving = CIW_Active,
        InvertedWalkTestCompleted = CIW_Finished,
        AccessCard = CSMS_SecureData_Active,
        RemotePCConnection = PCSC_Active,
        IndicatorsMask = DIC_Active,
        Executing = CSMS_FU_Active + 1,
        CDCLift
    }
}
