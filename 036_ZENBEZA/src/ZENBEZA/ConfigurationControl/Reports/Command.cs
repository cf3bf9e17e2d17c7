// Joined from BraleNix 004 (BraleNix/ConfigurationControl/Reports/Command.cs) into ZENBEZA's report designer.
namespace ZENBEZA.ConfigurationControl.Reports
{
    using System;
    using System.Windows.Input;

    /// <summary>
    /// Command whose availability is fixed when it is built.
    /// </summary>
    public class Command : ICommand
    {
        private Action _action;
        private bool _canExecute;

        public Command(Action action, bool canExecute)
        {
            _action = action;
            // The value never changes and CanExecuteChanged is never raised, so bound controls
            // keep their first enabled state.
            _canExecute = canExecute;
        }

        public bool CanExecute(object parameter)
        {
            return _canExecute;
        }

        public event EventHandler CanExecuteChanged;

        public void Execute(object parameter)
        {
            _action();
        }
    }
}
