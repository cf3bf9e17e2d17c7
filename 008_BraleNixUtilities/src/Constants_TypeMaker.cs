namespace BraleNix.Utilities
{
    /// <summary>
    /// Names of the type definitions the utilities ask the TypeMaker for.
    /// </summary>
    public static class Constants_TypeMaker
    {
        public const string UDT_EShowCmd = "UDT_EShowCmd";
        public const string UDT_EOutputState = "UDT_EOutputState";
        public const string UDT_ETriggerState = "UDT_ETriggerState";
        public const string UDT_EventSrcType = "UDT_EventSrcType";
    }
}
