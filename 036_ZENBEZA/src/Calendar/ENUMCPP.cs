namespace ZenbezaCommon
{
    /// <summary>
    /// Names of the panel's definition enums that the type maker builds (TypeMaker.GetDefType).
    /// Written from its callers: the tree names them nowhere, so each name is its own.
    /// </summary>
    internal static class ENUMCPP
    {
        public const string SCHEDULE_FUNCTION_TYPES = "SCHEDULE_FUNCTION_TYPES";
    }
}
