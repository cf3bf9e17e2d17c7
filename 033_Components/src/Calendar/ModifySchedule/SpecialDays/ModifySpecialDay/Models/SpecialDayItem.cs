/*
 * Picker entry for a special day, flagged by how often the schedule already uses it.
 */
namespace Components.Calendar.ModifySchedule.SpecialDays.ModifySpecialDay.Models
{
    public sealed class SpecialDayItem
    {
        public int Id { get; set; }

        public string Name { get; set; }

        public bool IsAvailable { get; set; }
        
        public bool IsSelectedMultipleTimes { get; set; }
    }
}
