// Joined from the EvteTix utilities (016 Constants_TypeMaker.cs) into the IXRIREL family.
namespace IXRIREL.Utilities
{
    /// <summary>
    /// Names of the configuration types that TypeMaker.GetDefType builds from the definition files.
    /// </summary>
    public static class Constants_TypeMaker
    {
        public const string UDT_EventSrcType = "EventSrcType";
        public const string UDT_EShowCmd = "EShowCmd";
        public const string UDT_EOutputState = "EOutputState";
        public const string UDT_ETriggerState = "ETriggerState";
    }
}
