/*
 * Handles one specific interaction type.
 */
namespace Components.Framework.Mvvm.Interactions
{
    public interface IInteractionHandler<TInteraction> where TInteraction : InteractionBase
    {
        void HandleInteraction(TInteraction interaction);
    }
}
