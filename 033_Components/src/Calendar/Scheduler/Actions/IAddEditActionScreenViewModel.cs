/*
 * Declares the add/edit action screen, exposing a read-only name.
 */
using Components.Framework.Mvvm;

namespace Components.Calendar.Scheduler.Actions
{
    public interface IAddEditActionScreenViewModel : IScreen
    {
        string Name { get; }
    }
}
