namespace Components.Calendar.Scheduler.Actions.Objects.Generic
{
    internal interface IGenericObjectScreenViewModel : IObjectScreenViewModel
    {
    }
}
