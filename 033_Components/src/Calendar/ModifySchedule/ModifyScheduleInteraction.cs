/*
 * Carries the request to open the schedule editing screen bound to IModifyScheduleViewModel, and
 * the outcome that comes back. The constructors decide whether the schedule is new: no schedule or
 * only a date range means new, and a bare schedule means an existing one. Confirm and Cancel both
 * end the interaction through Complete. Readers tell the two apart only by IsCancelled.
 * SchedulePackage pairs a schedule with the same new-or-existing flag.
 */
using System;
using Components.Api.Models;
using Components.Framework.Mvvm.Interactions;

namespace Components.Calendar.ModifySchedule
{
    public sealed class SchedulePackage
    {
        public SchedulePackage(Schedule apiSchedule, bool isNew)
        {
            Schedule = apiSchedule;
            IsNew = isNew;
        }

        public bool IsNew { get; private set; }
        public Schedule Schedule { get; private set; }
        /// <summary>
        /// Unlike the other two properties, this can be set after construction.
        /// </summary>
        public bool IsNonRecurrent { get; set; }

    }

    public class ModifyScheduleInteraction : ScreenInteraction
    {

        public ModifyScheduleInteraction()
            : base(typeof(IModifyScheduleViewModel))
        {
            IsNew = true;
        }

        public ModifyScheduleInteraction(DateTime? startDate, DateTime? endDate)
            : base(typeof(IModifyScheduleViewModel))
        {
            IsNew = true;
            StartDate = startDate;
            EndDate = endDate;
        }

        public ModifyScheduleInteraction(Schedule apiSchedule)
            : base(typeof(IModifyScheduleViewModel))
        {
            IsNew = false;
            Schedule = apiSchedule;
        }

        /// <summary>
        /// Lets an existing schedule be opened as a new one, for example as a template.
        /// </summary>
        public ModifyScheduleInteraction(Schedule apiSchedule, bool asNew)
            : base(typeof(IModifyScheduleViewModel))
        {
            IsNew = asNew;
            Schedule = apiSchedule;
        }        

        public bool IsNew { get; private set; }
        public Schedule Schedule { get; set; }
        /// <summary>
        /// Only the date-range constructor sets these, so they stay null for the schedule-based
        /// constructors.
        /// </summary>
        public DateTime? StartDate { get; set; }
        public DateTime? EndDate { get; set; }
        public bool IsCancelled { get; private set; }

        public void Confirm()
        {         
            Complete();               
        }

        public void Cancel()
        {        
            // Set before Complete so the flag is already true once the interaction has completed.
            IsCancelled = true;
            Complete();         
        }
    }
}
