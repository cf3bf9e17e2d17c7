/*
 * Maps each function type to one gft_ group through a fixed dictionary and answers whether two
 * function types share a real group. TryGetGroup returns null for a type the dictionary lacks, and
 * AreSameGroup builds on it, so a type must be added to the map before it can match any other.
 */
using System.Collections.Generic;
using EvteTix.Utilities;

internal static class FunctionGroupMap
{
    public enum FunctionGroup
    {
        /// <summary>
        /// gft_None is the first member, value 0, and is the group of FunctionType.Undefined;
        /// AreSameGroup never counts it as a match.
        /// </summary>
        gft_None,
        gft_BackPath_Inc,
        gft_Conditional,
        gft_AlarmClock,
        gft_VPN,
        gft_Filter_Out,
        gft_Filter_In,
        gft_Message,
        gft_Unconditional,
        gft_RuleCondition,
        gft_PathToLogRec,
        gft_ReversedCharging,
        gft_Headerless,

        // The function groups the function list (FunctionData) sorts the functions into.
        Other,
        SimplePanelFunctions,
        Enroll,
        Fingerprint,
        Alarms,
        PanelFunctions,
        GroupFunctions,
        FloorFunctions,
        MultipleIntrusion,
        MultipleEmergencyCall,
        Privilege
    }

    /// <summary>
    /// Of the 16 entries, only gft_BackPath_Inc holds more than one type: the four CallForward
    /// variants. Every other gft_ group here has exactly one type.
    /// </summary>
    private static Dictionary<FunctionType, FunctionGroup> kFunctionTypeGroup = new Dictionary<FunctionType, FunctionGroup>
    {
        {FunctionType.Undefined,FunctionGroup.gft_None},
        {FunctionType.CallForward, FunctionGroup.gft_BackPath_Inc},
        {FunctionType.CallForwardOnBusy,FunctionGroup.gft_BackPath_Inc},
        {FunctionType.CallForwardOnNoAnswer,FunctionGroup.gft_BackPath_Inc},
        {FunctionType.CallForwardOnNotReachable,FunctionGroup.gft_BackPath_Inc},
        {FunctionType.ConditionalCallForward,FunctionGroup.gft_Conditional},
        {FunctionType.TimedAdvice,FunctionGroup.gft_AlarmClock},
        {FunctionType.VirtualPrivateNetwork,FunctionGroup.gft_VPN},
        {FunctionType.CallForbiddance,FunctionGroup.gft_Filter_Out},
        {FunctionType.CallPermittance,FunctionGroup.gft_Filter_In},
        {FunctionType.Message,FunctionGroup.gft_Message},
        {FunctionType.UnconditionalCallForward,FunctionGroup.gft_Unconditional},
        {FunctionType.ReversedCharging,FunctionGroup.gft_ReversedCharging},
        {FunctionType.CallMonitoring,FunctionGroup.gft_PathToLogRec},
        {FunctionType.Validated,FunctionGroup.gft_Headerless},
        {FunctionType.CallForwardOnRuleBased,FunctionGroup.gft_RuleCondition}
    };
    public static FunctionGroup? TryGetGroup(FunctionType e)
    {
        FunctionGroup group;
        if (kFunctionTypeGroup.TryGetValue(e, out group))
        {
            return group;
        } else {
            return null;
        }
    }
    /// <summary>
    /// True only when both types are mapped, neither maps to gft_None and the groups are equal.
    /// CallForward with CallForwardOnBusy gives true, CallForward with UnconditionalCallForward
    /// gives false, Undefined with itself gives false, and Message with itself gives true.
    /// </summary>
    public static bool AreSameGroup(FunctionType ft1, FunctionType ft2)
    {
        FunctionGroup? one = TryGetGroup(ft1);
        FunctionGroup? two = TryGetGroup(ft2);
        return one.HasValue && two.HasValue &&
            one != FunctionGroup.gft_None &&
            two != FunctionGroup.gft_None &&
            one == two;
    }
}
