/// <summary>
/// Supplies a panel's status snapshot and capability info, and says whether it is online and ready.
/// </summary>
internal interface IPanelStateSource
{
    PanelStatusSnapshot GetStatusSnapshot();
    PanelCapabilityInfo GetPanelInfo();
    bool IsOnline();
    bool IsReady();
}
