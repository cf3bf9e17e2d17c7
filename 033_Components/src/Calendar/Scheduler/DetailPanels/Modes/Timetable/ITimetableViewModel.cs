using Components.Framework.Mvvm;

namespace Components.Calendar.Scheduler.DetailPanels.Modes.Timetable
{
    internal interface ITimetableViewModel : IScreen
    {
    }
}
