namespace Components.Framework.Mvvm
{
    /// <summary>
    /// Container with one active child at a time.
    /// </summary>
    public abstract class SingleActiveScreenBase : ScreenContainerBase
    {
        private IScreen activeScreen;

        public IScreen ActiveScreen
        {
            get { return activeScreen; }
            set
            {
                var oldScreen = activeScreen;
                if (Set(ref activeScreen, value))
                {
                    OnActiveScreenChanged(oldScreen, value);
                }
            }
        }

        /// <summary>
        /// Deactivates the old screen and, when this container is active, activates the new one.
        /// </summary>
        protected virtual void OnActiveScreenChanged(IScreen oldScreen, IScreen newScreen)
        {
            oldScreen?.Deactivate();
            if (IsActive)
            {
                newScreen?.Activate();
            }
        }

        protected override void OnActivateScreen()
        {
            ActiveScreen?.Activate();
        }

        protected override void OnDeactivateScreen()
        {
            ActiveScreen?.Deactivate();
        }
    }
}
