/*
 * Declares the system objects screen, which recounts its selection and refreshes command
 * availability.
 */
using Components.Framework.Mvvm;

namespace Components.Calendar.Scheduler.DetailPanels.Modes.SystemObjects
{
    public interface ISystemObjectsViewModel : IScreen
    {
        /// <summary>
        /// Call this after the selection changes so that the shown count stays current.
        /// </summary>
        void RecalculateSelectionCount();
        void NotifyCanExecuteChanged();
    }
}
