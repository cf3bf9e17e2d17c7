using System.Windows;
using Components.Framework.Ioc;
using Components.Framework.Mvvm.Interactions;

namespace Components.Framework.Mvvm.Implementations
{
    /// <summary>
    /// Shell of the component inside the host: builds the main screen and handles what no screen
    /// handles — screen interactions open a window, message interactions a message box.
    /// </summary>
    internal sealed class IntegrationShell : IShell, IDefaultInteractionHandler
    {
        private readonly IIocContainer container;
        private readonly IWindowService windowService;

        public IntegrationShell(IIocContainer container, IWindowService windowService)
        {
            this.container = container;
            this.windowService = windowService;
        }

        public ScreenController BuildScreen<TScreen>() where TScreen : IScreen
        {
            return new ScreenController(container.Resolve<TScreen>(), this);
        }

        public bool HandleDefaultInteraction<TInteraction>(TInteraction interaction) where TInteraction : InteractionBase
        {
            var screenInteraction = interaction as ScreenInteraction;
            if (screenInteraction != null)
            {
                OpenScreen(interaction);
                return true;
            }
            var messageBoxInteraction = interaction as MessageBoxInteraction;
            if (messageBoxInteraction != null)
            {
                ShowMessageBox(messageBoxInteraction);
                return true;
            }
            return false;
        }

        private void OpenScreen<TInteraction>(TInteraction interaction) where TInteraction : InteractionBase
        {
            var screenController = windowService.BuildWindow(((ScreenInteraction)(object)interaction).ScreenType);
            var handler = screenController.Screen as IInteractionHandler<TInteraction>;
            if (handler != null)
            {
                handler.HandleInteraction(interaction);
            }
            // A screen that closed while handling the interaction shows no window.
            if (screenController.Screen.ScreenState != ScreenState.Closed)
            {
                screenController.Activate();
            }
        }

        private static void ShowMessageBox(MessageBoxInteraction interaction)
        {
            var types = interaction.ConfirmationTypes;
            MessageBoxButton button;
            if (types.HasFlag(ConfirmationInteraction.ConfirmationType.Yes))
            {
                button = types.HasFlag(ConfirmationInteraction.ConfirmationType.Cancel) ? MessageBoxButton.YesNoCancel : MessageBoxButton.YesNo;
            }
            else
            {
                button = types.HasFlag(ConfirmationInteraction.ConfirmationType.Cancel) ? MessageBoxButton.OKCancel : MessageBoxButton.OK;
            }
            MessageBoxImage image;
            switch (interaction.Type)
            {
                case MessageBoxInteraction.MessageBoxType.Information:
                    image = MessageBoxImage.Information;
                    break;
                case MessageBoxInteraction.MessageBoxType.Warning:
                    image = MessageBoxImage.Warning;
                    break;
                case MessageBoxInteraction.MessageBoxType.Error:
                    image = MessageBoxImage.Error;
                    break;
                default:
                    image = MessageBoxImage.None;
                    break;
            }
            var answer = MessageBox.Show(interaction.Message, string.Empty, button, image);
            switch (answer)
            {
                case MessageBoxResult.Yes:
                    interaction.Confirm(ConfirmationInteraction.ConfirmationType.Yes);
                    break;
                case MessageBoxResult.No:
                    interaction.Confirm(ConfirmationInteraction.ConfirmationType.No);
                    break;
                case MessageBoxResult.Cancel:
                    interaction.Confirm(ConfirmationInteraction.ConfirmationType.Cancel);
                    break;
                default:
                    interaction.Confirm(ConfirmationInteraction.ConfirmationType.Ok);
                    break;
            }
        }
    }
}
