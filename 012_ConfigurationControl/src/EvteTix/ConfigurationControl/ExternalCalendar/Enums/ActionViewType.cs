/*
 * View kinds for calendar actions, implicitly numbered 0 to 2.
 */
namespace EvteTix.ConfigurationControl.ExternalCalendar.Enums
{
    public enum ActionViewType
    {
        DefaultView,
        ModeView,
        MatrixView
    }
}
