using Components.Framework.Mvvm;

namespace Components.Calendar.SystemSpecialDays
{
    internal interface ISystemSpecialDaysViewModel : IScreen
    {
    }
}
