/*
 * Derives display flags from an optional start date and end date. Each actual change to either
 * date reruns SetValues. SetValues sets IsOneCalendar when both dates fall in the same month and
 * year, sets LabelsVisible when ShowLabels is on and they do not, and sets IsCorrectTimeSpan when
 * start is not after end. The constructor runs it once, so IsCorrectTimeSpan starts false.
 */
using System;
using Components.Framework.Mvvm;
namespace Components.Calendar.ModifySchedule.NonRecurrentCalendar
{
    internal class NonRecurrentCalendarViewModel : ScreenBase, INonRecurrentCalendarViewModel
    {
        private DateTime? startDate;
        private DateTime? endDate;
        private bool isOneCalendar;
        private bool isCorrectTimeSpan;
        private bool labelsVisible;
        public NonRecurrentCalendarViewModel()
        {
            SetValues();
        }
        public DateTime? StartDate
        {
            get => startDate;
            set
            {
                if (Set(ref startDate, value))
                {
                    SetValues();
                }
            }
        }
        public DateTime? EndDate
        {
            get => endDate;
            set
            {
                if (Set(ref endDate, value))
                {
                    SetValues();
                }
            }
        }
        /// <summary>
        /// Plain property that raises no change notification and triggers no recomputation; it
        /// affects LabelsVisible only at the next date change.
        /// </summary>
        public bool ShowLabels { get; set; }
        public bool LabelsVisible
        {
            get { return labelsVisible; }
            set { Set(ref labelsVisible, value); }
        }
        public bool IsOneCalendar
        {
            get { return isOneCalendar; }
            set { Set(ref isOneCalendar, value); }
        }
        public bool IsCorrectTimeSpan
        {
            get { return isCorrectTimeSpan; }
            set { Set(ref isCorrectTimeSpan, value); }
        }

        protected override void OnActivateScreen()
        {

        }

        protected override void OnDeactivateScreen()
        {

        }

        protected override void OnDisposeScreen()
        {

        }
        private void SetValues()
        {
            // If either date is missing, only IsCorrectTimeSpan is reset, and IsOneCalendar and
            // LabelsVisible keep their last values.
            if (!(endDate.HasValue && startDate.HasValue))
            {
                IsCorrectTimeSpan = false;
                return;
            }

            // For example, 31 January to 1 February of one year gives IsOneCalendar false and
            // IsCorrectTimeSpan true. Reversing them keeps IsOneCalendar false and makes
            // IsCorrectTimeSpan false.
            IsOneCalendar = endDate.Value.Month == startDate.Value.Month && endDate.Value.Year == startDate.Value.Year;
            LabelsVisible = ShowLabels && !IsOneCalendar;

            var start = StartDate;
            var end = EndDate;
            IsCorrectTimeSpan = start.HasValue && end.HasValue ? start.Value <= end.Value : false;
        }
    }
}
