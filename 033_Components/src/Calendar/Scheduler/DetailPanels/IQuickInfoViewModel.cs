using Components.Framework.Mvvm;

namespace Components.Calendar.Scheduler.DetailPanels
{
    internal interface IQuickInfoViewModel : IScreen
    {
    }
}
