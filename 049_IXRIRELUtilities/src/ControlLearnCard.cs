/*
 * The card-learning control contract, the ControlState codes returned by IControlGeneric.Status,
 * and two card delegates. OnNewCard passes a device class id, a device id and raw card bytes, and
 * returns a bool. OnLearnCard passes a user number and card bytes, the same pair that
 * LearnCardForUser takes.
 */
using System;
using System.Collections.Generic;

namespace IXRIREL.Utilities
{
    /// <summary>
    /// LearnCardForUser returns void, so the only error channel in this contract is OnLearnError,
    /// which passes an Exception.
    /// </summary>
    public interface IControlLearnCard: IControlGeneric
    {
        event ControlLearnCard_NewCardDelegate OnNewCard;
        event ControlLearnCard_LearnCardDelegate OnLearnCard;
        event Action<Exception> OnLearnError;
        KeyValuePair<int, string>[] GetAvailableDevices(int deviceClassId);            
        string GetUserName(int user);
        void LearnCardForUser(int user, byte[] data);
    }


    /// <summary>
    /// Each code keeps a group in its upper byte and a step in its low byte. For example, PC_Set is
    /// (4 &lt;&lt; 8) + 5 = 1029, so value &gt;&gt; 8 gives 4 and value &amp; 0xFF gives 5.
    /// Unknown, Destroyed and Created are in group 0, and group 6 has no member.
    /// </summary>
    public enum ControlState
    {
        Unknown = 0,
        Destroyed = 1,
        Created = 2,
        CC_Ready = (1 << 8) + 0,
        CC_CnfAlarms = (1 << 8) + 1,
        CC_Confirmed = (1 << 8) + 2,
        WC_Ready = (2 << 8) + 0,
        WC_Active = (2 << 8) + 1,
        WC_Finished = (2 << 8) + 2,
        UC_Ready = (3 << 8) + 0,
        UC_Unsetting = (3 << 8) + 1,
        UC_CnfAlarms = (3 << 8) + 2,
        UC_CnfFaults = (3 << 8) + 3,
        UC_Unset = (3 << 8) + 4,
        PC_Ready = (4 << 8) + 0,
        PC_Faults = (4 << 8) + 1,
        PC_ActiveStates = (4 << 8) + 2,
        PC_Inhibited = (4 << 8) + 3,
        PC_Setting = (4 << 8) + 4,
        PC_Set = (4 << 8) + 5,
        FC_Ready = (5 << 8) + 0,
        FC_Faults = (5 << 8) + 1,
        FC_ActiveStates = (5 << 8) + 2,
        FC_Inhibited = (5 << 8) + 3,
        FC_Setting = (5 << 8) + 4,
        FC_Set = (5 << 8) + 5,
        CTS_Active = (7 << 8) + 0,
        CTS_Ready = (7 << 8) + 1,
        CTS_Finished = (7 << 8) + 2,
        ZIC_Active = (8 << 8) + 0,
        DIC_Active = (9 << 8) + 0,
        OC_Active = (10 << 8) + 0,
        ERC_Ready = (11 << 8) + 0,
        ERC_Finished = (11 << 8) + 1,
        TDC_Active = (12 << 8) + 0,
        PCSC_Active = (13 << 8) + 0,
        Out_Active = (14 << 8) + 0,
        UC_Active = (15 << 8) + 0,
        PC2_Ready = (16 << 8) + 0,
        PC2_Faults = (16 << 8) + 1,
        PC2_ActiveStates = (16 << 8) + 2,
        PC2_Inhibited = (16 << 8) + 3,
        PC2_Setting = (16 << 8) + 4,
        PC2_Set = (16 << 8) + 5,
        PIC_Ready = (17 << 8) + 0,
        PIC_Prepared = (17 << 8) + 1,
        PIC_Active = (17 << 8) + 2,
        CRT_Ready = (18 << 8) + 0,
        CRT_Active = (18 << 8) + 1,
        CRT_Finished = (18 << 8) + 2,
        CIW_Ready = (19 << 8) + 0,
        CIW_Active = (19 << 8) + 1,
        CIW_Finished = (19 << 8) + 2,
        CWM_Active = (20 << 8) + 0,
        // 044's controls name the states of their panel control: the full set's (FullSetAreaControl:
        // ready, faults, active states, inhibited, set), the walk test's, the inverted walk test's
        // (InvertedWalkTest, InvertedWalktestControl), the range test's, the device control's
        // (DeviceOperation). A range test the user cancelled, and the step SmsControl and
        // InvertedWalktestControl wait for, have no state above.
        ReadAreaCapability = FC_Ready,
        /// <summary>
        /// ExitMonitor equals FC_Faults, 1281. Each alias compares equal to its base, a switch
        /// cannot list both, and ToString may return either name.
        /// </summary>
        ExitMonitor = FC_Faults,
        EnterMonitor = FC_ActiveStates,
        Reset = FC_Inhibited,
        Initializing = FC_Set,
        WalkTestPreparing = WC_Ready,
        WalkTestStopped = WC_Active,
        WalkTestCompleted = WC_Finished,
        InvertedWalkTestStarting = CIW_Ready,
        InvertedWalkTestRunning = CIW_Active,
        InvertedWalkTestDone = CIW_Finished,
        /// <summary>
        /// InvertedWalkTest equals InvertedWalkTestRunning and InvertedWalktest equals
        /// InvertedWalkTestStarting, so neither pair can be told apart.
        /// </summary>
        InvertedWalkTest = CIW_Active,
        InvertedWalktest = CIW_Ready,
        CompleteSuccess = CRT_Ready,
        Failure = CRT_Finished,
        LoadControl = DIC_Active,
        /// <summary>
        /// UserCanceled is (20 &lt;&lt; 8) + 1 = 5121. ProgramStep has no value of its own and
        /// follows at 5122.
        /// </summary>
        UserCanceled = CWM_Active + 1,
        ProgramStep
    };

    public delegate void ControlLearnCard_LearnCardDelegate(int user, byte[] cardData);
    /// <summary>
    /// With several handlers attached, only the last handler's bool reaches the code that raises
    /// OnNewCard.
    /// </summary>
    public delegate bool ControlLearnCard_NewCardDelegate(int deviceClassId, int deviceId, byte[] cardData);
}
