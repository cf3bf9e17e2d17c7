/*
 * One system data grid row: schedule fields repeated on every action row, the action's descriptive
 * texts, and flags marking the first and last row of each schedule's group.
 */
namespace Components.Calendar.SystemData.Models
{
    public sealed class GridRow
    {
        public int ScheduleId { get; set; }

        public bool IsFirstInGroup { get; set; }

        public bool IsLastInGroup { get; set; }

        public string ScheduleName { get; set; }

        public bool Activity { get; set; }

        public bool Recurrency { get; set; }

        public string ActiveDays { get; set; }

        public string ObjectType { get; set; }

        public string Function { get; set; }

        public string FunctionName { get; set; }

        public string Parameters { get; set; }

        public string SubParameters { get; set; }
    }
}
