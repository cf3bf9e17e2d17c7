/*
 * A display row for one schedule. Id holds the schedule index. Filtered marks rows that the
 * current filter excludes, and those rows go into a separate list.
 */
namespace Components.Calendar.Scheduler.DetailPanels.Modes.ScheduleList.Models
{
    using System.Windows.Media;

    public sealed class ScheduleListItem
    {
        public int Id { get; set; }

        public bool Filtered { get; set; }

        public string Name { get; set; }

        public Brush Color { get; set; }

        public bool IsNonRecurrent { get; set; }

        public string Tooltip { get; set; }

        public bool IsActive { get; set; }
    }
}
