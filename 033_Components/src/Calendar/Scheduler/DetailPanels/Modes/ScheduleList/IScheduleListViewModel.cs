using Components.Calendar.Scheduler.Messages;
using Components.Framework.AtsApiIntegration.Notifications;
using Components.Framework.Mvvm;
using Components.Framework.Notifications;

namespace Components.Calendar.Scheduler.DetailPanels.Modes.ScheduleList
{
    /// <summary>
    /// List of the schedules in the selected days; it follows the selection, the filters and the
    /// schedule changes.
    /// </summary>
    internal interface IScheduleListViewModel : IScreen,
        IRegionMessageHandler<CalendarSelectionChangedMassage>,
        IRegionMessageHandler<FilterApplied>,
        IEventHandler<ScheduleAddedOrModifiedEvent>
    {
    }
}
