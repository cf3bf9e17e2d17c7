/*
 * View model for one timeframe with its times, color and selected weekdays. Each instance builds
 * its own TimeframeViewModelValidator. Per-property errors for bindings come through a
 * DataErrorInfoAdapter that is given NotifyPropertyChanged. Validate runs the same validator in
 * Normal mode on demand.
 */
using Components.Framework.Mvvm;
using Components.Framework.Validation;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Media;

namespace Components.Calendar.ModifySchedule.TimeFrames
{
    public class TimeframeViewModel : ViewModelBase, IDataErrorInfo
    {
        private readonly DataErrorInfoAdapter dataErrorInfoAdapter;
        private readonly IValidator validator;
        private int? startTime;
        private int? endTime;
        private Brush color;
        private bool isValid;

        public TimeframeViewModel()
        {
            validator = new TimeframeViewModelValidator();
            dataErrorInfoAdapter = new DataErrorInfoAdapter(validator, NotifyPropertyChanged);
        }

        public Brush Color
        {
            get { return color; }
            set { Set(ref color, value); }
        }

        public List<DayOfWeekIcon> DayOfWeekIcons { get; set; }

        public int? StartTime
        {
            get { return startTime; }
            set { Set(ref startTime, value); }
        }

        public int? EndTime
        {
            get { return endTime; }
            set { Set(ref endTime, value); }
        }

        /// <summary>
        /// Overlap raises no change notification.
        /// </summary>
        public bool Overlap { get; set; }

        public string Error
        {
            // The object-level error is always null, so errors appear only per property, through
            // the indexer.
            get { return null; }
        }

        public bool IsValid
        {
            get { return isValid; }
            set
            {
                Set(ref isValid, value);
            }
        }

        public string this[string columnName]
        {
            get { return dataErrorInfoAdapter[columnName]; }
        }

        public ValidationResult Validate()
        {
            return validator.Validate(this, ValidationMode.Normal);
        }
    }
}
