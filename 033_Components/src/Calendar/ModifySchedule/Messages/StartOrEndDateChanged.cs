/*
 * Message carrying a schedule's start and end dates, either of which may be null, plus a validity
 * flag; all three stay settable after construction.
 */
using System;
namespace Components.Calendar.ModifySchedule.Messages
{
    public class StartOrEndDateChanged
    {
        public StartOrEndDateChanged(DateTime? startDate, DateTime? endDate, bool isValid)
        {
            this.StartDate = startDate;
            this.EndDate = endDate;
            this.IsValid = isValid;
        }

        public DateTime? StartDate { get; set; }

        public DateTime? EndDate { get; set; }

        public bool IsValid { get; set; }
    }
}
