/*
 * Validates the special-day list by rejecting two rows with the same Index. As a side effect, it
 * marks each offending row with the duplicate message and sets its IsValid to false. Duplicate
 * marks from an earlier run are cleared first, so a row that is no longer duplicated becomes valid
 * again.
 */
using System.Collections.Generic;
using System.Linq;
using Components.Calendar.ModifySchedule.Messages;
using Components.Framework.AtsApiIntegration;
using Components.Framework.Extensions;
using Components.Framework.Validation;

namespace Components.Calendar.ModifySchedule.SpecialDays
{
    internal sealed class SpecialDayListViewModelValidator : ValidatorBase<ISpecialDayListViewModel>
    {
        private readonly IMinetecApiService apiService;

        public SpecialDayListViewModelValidator(IMinetecApiService apiService)
        {
            this.apiService = apiService;

            var specialDayCanBeSetOnlyOnce = Predicate(m => SpecialDayCanBeSetOnlyOnceForSchedule(m.SpecialDays), CalendarRes.ValidationMessage_DuplicatedSpecialDay);
            AddPropertyRule(m => m.SpecialDays, FirstFailed(specialDayCanBeSetOnlyOnce));
        }

        private bool SpecialDayCanBeSetOnlyOnceForSchedule(ICollection<SpecialDayViewModel> specialDays)
        {
            if (specialDays.IsNullOrEmpty())
            {
                return true;
            }

            // For example, rows with Index 2, 4 and 2 yield both Index-2 rows, and Distinct drops
            // any row listed twice.
            var wrongSpecialDaysGroup = specialDays.GroupBy(sd => sd.SpecialDay.Index).Where(g => g.Count() > 1).SelectMany(g => g.Select(sd => sd)).Distinct().ToList();

            var isValid = true;

            // Only rows carrying exactly this message are reset, so error texts set for other
            // reasons stay.
            foreach (var specialDay in specialDays.Where(sd => sd.Error == CalendarRes.ValidationMessage_DuplicatedSpecialDay))
            {
                specialDay.Error = null;
                specialDay.IsValid = true;
            }

            foreach (var wrongSpecialDay in wrongSpecialDaysGroup)
            {
                wrongSpecialDay.Error = CalendarRes.ValidationMessage_DuplicatedSpecialDay;
                wrongSpecialDay.IsValid = false;
                isValid = false;
            }

            return isValid;
        }
    }
}
