/*
 * Reports whether a handler was found for an interaction and accepts a continuation.
 */
using System;

namespace Components.Framework.Mvvm.Interactions
{
    public interface IInteractionResult<TInteraction>
        where TInteraction : InteractionBase
    {
        bool FoundHandler { get; }

        /// <summary>
        /// Registers a callback that receives the interaction.
        /// </summary>
        void Continuation(Action<TInteraction> interaction);
    }
}
