/*
 * Lists the three modes of the details panel.
 */
namespace Components.Calendar.Scheduler.DetailPanels
{
    public enum DetailsPanelMode
    {
        SystemView,
        DayView,
        DayRangeView
    }
}
