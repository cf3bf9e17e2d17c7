/*
 * View model for the generic object screen: it passes its region, API, validation, interaction and
 * action-availability services unchanged to ObjectScreenViewModelBase, and decides only which
 * processed actions it accepts.
 */
namespace Components.Calendar.Scheduler.Actions.Objects.Generic
{
    using Calendar.Scheduler.Actions.Models;
    using Calendar.Scheduler.Actions.Services;
    using Framework.AtsApiIntegration;
    using Framework.Mvvm;
    using Framework.Mvvm.Interactions;
    using Framework.Validation;

    internal sealed class GenericObjectScreenViewModel : ObjectScreenViewModelBase, IGenericObjectScreenViewModel
    {
        public GenericObjectScreenViewModel(
            IRegionService regionService,
            IMinetecApiService minetecApiService,
            IValidator validator,
            IInteractionService interactionService,
            IActionAvailabilitySelector actionAvailabilitySelector)
            : base(regionService, minetecApiService, validator, interactionService, actionAvailabilitySelector)
        {
        }

        /// <summary>
        /// Accepts every processed action except those whose ActionType is
        /// KnownActionTypes.Unknown, so an Unknown action returns false and any other type returns
        /// true.
        /// </summary>
        public override bool CanHandleObject(ProcessedAction processedAction)
        {
            if (processedAction.ActionType != Api.KnownActionTypes.Unknown)
            {
                return true;
            }

            return false;
        }
    }
}
