/*
 * Holds a fixed label and command for one button, plus an enabled flag, default true, that raises
 * change notification whenever it is set.
 */
using System.Windows.Input;

namespace NORDATIX.Program.ViewModels {
    internal class ButtonCommandViewModel : ViewModelBase {
        public string Name { get; }
        public ICommand Command { get; }
        public bool IsEnabled { get => _isEnabled; set { _isEnabled = value; RaisePropertyChanged(nameof(IsEnabled)); } }
        private bool _isEnabled = true;
        public ButtonCommandViewModel(string name, ICommand command) {
            Name = name;
            Command = command;
        }
    }
}
