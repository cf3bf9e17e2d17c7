using Components.Framework.Mvvm;

namespace Components.Calendar.Scheduler
{
    internal interface ICalendarSchedulerScreenViewModel : IScreen
    {
    }
}
