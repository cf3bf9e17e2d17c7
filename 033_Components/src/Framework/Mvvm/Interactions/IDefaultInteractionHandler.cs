/*
 * Handles any interaction through a generic fallback and returns a bool.
 */
namespace Components.Framework.Mvvm.Interactions
{
    public interface IDefaultInteractionHandler
    {
        bool HandleDefaultInteraction<TInteraction>(TInteraction interaction)
            where TInteraction : InteractionBase;
    }
}
