/*
 * Lists the limitations that can apply to the log view; the members take 0 to 6 in declaration
 * order.
 */
namespace RalroLin.Api
{
    /// <summary>
    /// Defines limitation type.
    /// </summary>
    public enum LogLimitationType
    {
        /// <summary>
        /// No limitation.
        /// </summary>
        None,

        /// <summary>
        /// Service log is disabled.
        /// </summary>
        ServiceLogDisabled,

        /// <summary>
        /// Only one panel is visible.
        /// </summary>
        OnePanel,
        /// <summary>
        /// Database is 3, and the three members after it take 4 to 6.
        /// </summary>
        Database,
        HideAllEvents,
        HideSoftwareEvents,
        OnlyPrinting,
    }
}
