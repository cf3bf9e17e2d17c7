using System;
using System.Windows;
using Components.Framework.Ioc;
using Components.Framework.Mvvm.Interactions;

namespace Components.Framework.Mvvm.Implementations
{
    /// <summary>
    /// Builds a modal window for a screen: the screen comes from the container, its view is the
    /// class named like the screen without the "Model" suffix.
    /// </summary>
    internal sealed class WindowService : IWindowService
    {
        private readonly IIocContainer container;

        public WindowService(IIocContainer container)
        {
            this.container = container;
        }

        public IScreenController BuildWindow(Type screenType)
        {
            var screen = (IScreen)container.Resolve(screenType);
            return new WindowScreenController(screen, (IDefaultInteractionHandler)container.Resolve<IShell>());
        }

        /// <summary>
        /// Shows the window when activated and closes it when the screen closes.
        /// </summary>
        private sealed class WindowScreenController : ScreenController
        {
            private Window window;

            public WindowScreenController(IScreen screen, IDefaultInteractionHandler defaultInteractionHandler)
                : base(screen, defaultInteractionHandler)
            {
            }

            protected override void OnActivateScreen()
            {
                base.OnActivateScreen();
                if (window == null && Screen.ScreenState != ScreenState.Closed)
                {
                    window = new Window
                    {
                        Content = BuildView(Screen),
                        DataContext = Screen,
                        Title = Screen.DisplayName,
                        SizeToContent = SizeToContent.WidthAndHeight,
                        WindowStartupLocation = WindowStartupLocation.CenterScreen,
                        ShowInTaskbar = false,
                    };
                    // The controls' styles, as the assembly declares no theme dictionary.
                    window.Resources.MergedDictionaries.Add(new ResourceDictionary { Source = new Uri("/Components;component/Themes/Generic.xaml", UriKind.Relative) });
                    window.Closed += (sender, e) => Close();
                    window.ShowDialog();
                }
            }

            protected override void OnDisposeScreen()
            {
                base.OnDisposeScreen();
                var shownWindow = window;
                window = null;
                if (shownWindow != null && shownWindow.IsVisible)
                {
                    shownWindow.Close();
                }
            }

            private static object BuildView(IScreen screen)
            {
                var screenTypeName = screen.GetType().FullName;
                var viewTypeName = screenTypeName.EndsWith("Model", StringComparison.Ordinal)
                    ? screenTypeName.Substring(0, screenTypeName.Length - "Model".Length)
                    : screenTypeName + "View";
                var viewType = screen.GetType().Assembly.GetType(viewTypeName);
                return viewType == null ? null : Activator.CreateInstance(viewType);
            }
        }
    }
}
