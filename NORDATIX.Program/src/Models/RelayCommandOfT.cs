/*
 * Typed form of the delegate command, with the same two constructors, the same choice in Execute
 * between the parameter action and the parameterless one, and the same forwarding of
 * CanExecuteChanged to CommandManager.RequerySuggested. The untyped parameter WPF passes is cast
 * to T? before the action or predicate sees it, so the bound parameter has to be of type T.
 */
using System;

namespace NORDATIX.Program.Models
{
    public class RelayCommand<T> : System.Windows.Input.ICommand
    {
        private Action<T?> _executeWithObj;
        private Action _execute;
        private Func<T?, bool> _canExecute;

        public event EventHandler CanExecuteChanged
        {
            add { System.Windows.Input.CommandManager.RequerySuggested += value; }
            remove { System.Windows.Input.CommandManager.RequerySuggested -= value; }
        }

        public RelayCommand(Action<T?> execute, Func<T?, bool>? canExecute = null)
        {
            _executeWithObj = execute;
            _canExecute = canExecute;
        }

        public RelayCommand(Action execute, Func<T?, bool>? canExecute = null)
        {
            _execute = execute;
            _canExecute = canExecute;
        }

        public bool CanExecute(object? parameter)
        {
            return _canExecute == null || _canExecute((T?)parameter);
        }

        public void Execute(object? parameter)
        {
            _executeWithObj?.Invoke((T?)parameter);
            _execute?.Invoke();
        }
    }
}
