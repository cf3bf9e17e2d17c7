using System.Collections.Generic;

namespace Components.Framework.Mvvm
{
    /// <summary>
    /// Screen holding child screens; the children are disposed with it.
    /// </summary>
    public abstract class ScreenContainerBase : ScreenBase
    {
        private readonly List<IScreen> screens = new List<IScreen>();

        public IEnumerable<IScreen> AvailableScreens => screens;

        protected TScreen AddScreen<TScreen>(TScreen screen) where TScreen : IScreen
        {
            screen.Parent = this;
            screens.Add(screen);
            return screen;
        }

        protected sealed override void OnDisposeScreen()
        {
            OnDisposeScreenContainer();
            foreach (var screen in screens)
            {
                screen.Dispose();
            }
        }

        protected virtual void OnDisposeScreenContainer()
        {
        }
    }
}
