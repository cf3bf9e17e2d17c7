using Components.Framework.Mvvm.Interactions;

namespace Components.Framework.Mvvm
{
    /// <summary>
    /// Hosts one screen: it is the screen's parent, passes activation on to it, and hands the
    /// interactions no screen handles to the default handler.
    /// </summary>
    public class ScreenController : ScreenBase, IScreenController, IDefaultInteractionHandler
    {
        private readonly IDefaultInteractionHandler defaultInteractionHandler;

        public ScreenController(IScreen screen, IDefaultInteractionHandler defaultInteractionHandler)
        {
            this.defaultInteractionHandler = defaultInteractionHandler;
            Screen = screen;
            Screen.Parent = this;
            Screen.ScreenStateChanged += OnScreenStateChanged;
            DisplayName = screen.DisplayName;
        }

        public IScreen Screen { get; private set; }

        public bool HandleDefaultInteraction<TInteraction>(TInteraction interaction) where TInteraction : InteractionBase
        {
            return defaultInteractionHandler != null && defaultInteractionHandler.HandleDefaultInteraction(interaction);
        }

        protected override void OnActivateScreen()
        {
            Screen.Activate();
        }

        protected override void OnDeactivateScreen()
        {
            Screen.Deactivate();
        }

        protected override void OnDisposeScreen()
        {
            Screen.ScreenStateChanged -= OnScreenStateChanged;
            Screen.Dispose();
        }

        /// <summary>
        /// A screen closing itself closes its controller.
        /// </summary>
        protected virtual void OnScreenStateChanged(object sender, ScreenStateChangedEventArgs e)
        {
            if (e.NewState == ScreenState.Closed)
            {
                Close();
            }
        }
    }
}
