// Joined from BraleNix 004 (BraleNix/ConfigurationControl/Reports/Framework/CommandWithParameter.cs) into ZENBEZA's report designer.
using System;
using System.Windows.Input;

namespace ZENBEZA.ConfigurationControl.Reports.Framework
{
    /// <summary>
    /// A command whose sole purpose is to
    /// relay its functionality to other
    /// objects by invoking delegates. The
    /// default return value for the CanExecute
    /// method is 'true'.
    /// </summary>
    public class CommandWithParameter : ICommand
    {
        private readonly Action<object> _execute;
        private readonly Func<object, bool> _canExecute;

        public CommandWithParameter(Action<object> action, Func<object, bool> canExecute)
        {
            _execute = action;
            _canExecute = canExecute;
        }

        public void Execute(object parameter)
        {
            _execute(parameter);
        }

        public bool CanExecute(object parameter)
        {
            // A null predicate means the command can always run.
            return _canExecute == null ? true : _canExecute(parameter);
        }

        /// <summary>
        /// Hooks into WPF's requery mechanism, so bound controls recheck CanExecute whenever the
        /// command manager suggests it.
        /// </summary>
        public event EventHandler CanExecuteChanged
        {
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        /// <summary>
        /// Asks WPF to requery every command, not only this one.
        /// </summary>
        public void RaiseCanExecuteChanged()
        {
            CommandManager.InvalidateRequerySuggested();
        }
    }
}
