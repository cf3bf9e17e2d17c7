/*
 * Declares the dialog for picking, editing or adding one special day, with its time bounds.
 */
using Components.Calendar.ModifySchedule.SpecialDays.ModifySpecialDay.Models;
using Components.Framework.Mvvm;

namespace Components.Calendar.ModifySchedule.SpecialDays.ModifySpecialDay
{
    internal interface IModifySpecialDayViewModel : IScreen
    {
        /// <summary>
        /// The mode is read-only here, so only the implementation switches between Select, Edit and
        /// Add.
        /// </summary>
        SpecialDaySelectionMode CurrentSelectionMode { get; }

        /// <summary>
        /// Gets the selected special day
        /// </summary>
        SpecialDayItem SelectedSpecialDay { get; }

        string SpecialDayName { get; }
        int? StartTime { get; set; }
        int? EndTime { get; set; }
        /// <summary>
        /// Tells the view whether a special day may be picked in the current state.
        /// </summary>
        bool CanSelectSpecialDay { get; }
    }
}
