/*
 * Declares the general-information screen for a schedule: name, description, active and recurrent
 * flags, nullable date and time bounds, a selected filter id, and validation. It also takes part
 * in screen lifecycle and schedule modification through its base interfaces.
 */
using Components.Framework.Mvvm;
using Components.Framework.Validation;
using System;

namespace Components.Calendar.ModifySchedule.GeneralInfo
{
    public interface IGeneralInfoViewModel : IScreen, IValidatableObject, IApiScheduleModifier
    {
        string Description { get; set; }
        DateTime? EndDate { get; set; }
        bool IsActive { get; set; }
        bool IsNewSchedule { get; }
        bool IsRecurrent { get; set; }
        string Name { get; set; }
        int? SelectedFilterId { get; set; }
        int? StartTime { get; set; }
        int? EndTime { get; set; }
        DateTime? StartDate { get; set; }
        /// <summary>
        /// MinDate and MaxDate are read-only, so the implementation alone sets the allowed date
        /// range.
        /// </summary>
        DateTime MinDate { get; }
        DateTime MaxDate { get; }
        ValidationResult Validate(ValidationMode validationMode);
    }
}
