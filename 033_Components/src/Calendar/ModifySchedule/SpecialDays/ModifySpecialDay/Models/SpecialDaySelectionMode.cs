/*
 * Lists the three modes of the special-day dialog.
 */
namespace Components.Calendar.ModifySchedule.SpecialDays.ModifySpecialDay.Models
{
    public enum SpecialDaySelectionMode
    {
        Select,
        Edit,
        Add
    }
}
