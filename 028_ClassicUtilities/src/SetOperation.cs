/*
 * Lists the changes passed to PerformSetOperation with a value; no member has an explicit number,
 * so each counts up from zero.
 */
namespace Classic.Utilities
{
    public enum SetOperation
    {
        DateTimeOperation,
        EngineerReset,
        DevicesIndex,
        PanelBatteryTestStart,
        PanelBatteryTestCancel,
        SetIUMSoftware,
        PanelInhibited,
        PanelUninhibited,
        EnableLiveEventsLog,
        DisableLiveEventsLog,
        UserWalkTest,
        EngineerWalkTest,
        PreSetup,
        Setup,
        ReviewCurrent,
        ReviewAll
    }
}
