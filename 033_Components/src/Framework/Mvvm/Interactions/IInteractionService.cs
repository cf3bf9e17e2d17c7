/*
 * Starts an interaction from a calling screen and returns its result.
 */
namespace Components.Framework.Mvvm.Interactions
{
    public interface IInteractionService
    {
        IInteractionResult<TInteraction> Interact<TInteraction>(IScreen callingScreen, TInteraction interaction)
            where TInteraction : InteractionBase;
    }
}
