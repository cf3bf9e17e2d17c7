using Components.Framework.Mvvm;

namespace Components.Calendar.SystemSpecialDays.AddEditSpecialDay
{
    internal interface IAddEditSpecialDayScreenViewModel : IScreen
    {
    }
}
