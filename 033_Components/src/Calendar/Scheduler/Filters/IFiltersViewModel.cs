using Components.Framework.Mvvm;

namespace Components.Calendar.Scheduler.Filters
{
    internal interface IFiltersViewModel : IScreen
    {
    }
}
