/*
 * Implements WPF's ICommand over delegates: one constructor stores an action that takes the
 * command parameter, the other a parameterless action, and Execute calls whichever was given.
 * CanExecute is true when no predicate was passed; otherwise the predicate decides from the
 * parameter. CanExecuteChanged forwards subscribers to CommandManager.RequerySuggested, so WPF
 * re-queries CanExecute by itself.
 */
using System;

namespace NORDATIX.Program.Models
{
    public class RelayCommand : System.Windows.Input.ICommand
    {
        private Action<object?> _executeWithObj;
        private Action _execute;
        private Func<object?, bool> _canExecute;

        public event EventHandler CanExecuteChanged
        {
            add { System.Windows.Input.CommandManager.RequerySuggested += value; }
            remove { System.Windows.Input.CommandManager.RequerySuggested -= value; }
        }

        public RelayCommand(Action<object?> execute, Func<object?, bool>? canExecute = null)
        {
            _executeWithObj = execute;
            _canExecute = canExecute;
        }

        public RelayCommand(Action execute, Func<object?, bool>? canExecute = null)
        {
            _execute = execute;
            _canExecute = canExecute;
        }

        public bool CanExecute(object? parameter)
        {
            return _canExecute == null || _canExecute(parameter);
        }

        public void Execute(object? parameter)
        {
            _executeWithObj?.Invoke(parameter);
            _execute?.Invoke();
        }
    }
}
