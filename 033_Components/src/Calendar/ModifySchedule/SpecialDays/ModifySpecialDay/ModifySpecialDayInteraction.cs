/*
 * Carries a request to open the special-day editor and brings its outcome back to the caller. One
 * constructor starts a new entry and the other edits a given one. The editor ends the interaction
 * through Confirm or Cancel, and both call Complete. After that the caller reads IsConfirmed and
 * Result.
 */
using Components.Api.Models;
using Components.Framework.Infrastructure;
using Components.Framework.Mvvm.Interactions;

namespace Components.Calendar.ModifySchedule.SpecialDays.ModifySpecialDay
{
    internal sealed class ModifySpecialDayInteraction : ScreenInteraction
    {
        public ModifySpecialDayInteraction(Schedule relatedSchedule)
            : base(typeof(IModifySpecialDayViewModel))
        {
            Guard.Argument.IsNotNull(relatedSchedule);

            IsNew = true;
            RelatedSchedule = relatedSchedule;
        }

        public ModifySpecialDayInteraction(Schedule relatedSchedule, SpecialDay specialDay)
            : base(typeof(IModifySpecialDayViewModel))
        {
            Guard.Argument.IsNotNull(relatedSchedule);
            Guard.Argument.IsNotNull(specialDay);

            RelatedSchedule = relatedSchedule;
            SpecialDay = specialDay;
            // The day counts as new when the schedule has no list, or its list does not contain
            // this day, so a day passed in but not yet stored opens as new.
            IsNew = relatedSchedule.SpecialDays == null || !relatedSchedule.SpecialDays.Contains(specialDay);
        }

        public bool IsConfirmed { get; private set; }

        public bool IsNew { get; private set; }

        public Schedule RelatedSchedule { get; private set; }

        public SpecialDay SpecialDay { get; private set; }

        public SpecialDay Result { get; private set; }

        public void Confirm(SpecialDay specialDay)
        { 
            IsConfirmed = true;
            Result = specialDay;
            Complete();
        }

        public void Cancel()
        {
            // Cancel never sets Result, so a caller that skips a null Result applies nothing, as
            // the list view model does.
            Complete();
        }
    }
}
