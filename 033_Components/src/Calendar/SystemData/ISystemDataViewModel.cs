using Components.Framework.Mvvm;

namespace Components.Calendar.SystemData
{
    internal interface ISystemDataViewModel : IScreen
    {
    }
}
