using System;

namespace Components.Framework.Mvvm.Interactions.Implementations
{
    /// <summary>
    /// Looks for a handler from the calling screen up through its parents: a screen handling the
    /// interaction type, else a default handler on the way (the screen controllers).
    /// </summary>
    internal sealed class InteractionService : IInteractionService
    {
        public IInteractionResult<TInteraction> Interact<TInteraction>(IScreen callingScreen, TInteraction interaction)
            where TInteraction : InteractionBase
        {
            var result = new InteractionResult<TInteraction>(interaction);
            for (var screen = callingScreen; screen != null; screen = screen.Parent)
            {
                var handler = screen as IInteractionHandler<TInteraction>;
                if (handler != null)
                {
                    handler.HandleInteraction(interaction);
                    result.FoundHandler = true;
                    break;
                }
                var defaultHandler = screen as IDefaultInteractionHandler;
                if (defaultHandler != null && defaultHandler.HandleDefaultInteraction(interaction))
                {
                    result.FoundHandler = true;
                    break;
                }
            }
            return result;
        }

        private sealed class InteractionResult<TInteraction> : IInteractionResult<TInteraction>
            where TInteraction : InteractionBase
        {
            private readonly TInteraction interaction;

            public InteractionResult(TInteraction interaction)
            {
                this.interaction = interaction;
            }

            public bool FoundHandler { get; set; }

            /// <summary>
            /// Runs at once when the interaction is already completed, else when it completes.
            /// </summary>
            public void Continuation(Action<TInteraction> continuation)
            {
                if (interaction.IsCompleted)
                {
                    continuation(interaction);
                    return;
                }
                EventHandler handler = null;
                handler = (sender, e) =>
                {
                    interaction.Completed -= handler;
                    continuation(interaction);
                };
                interaction.Completed += handler;
            }
        }
    }
}
