/*
 * Keeps the world console's transcript and visibility as bindable properties. The text starts from
 * a start string in Constants, which construction and Clear restore; Write appends a line prefixed
 * "> " and Error one prefixed "Error> ", each reassigning the whole string so the change
 * notification fires.
 */
using NORDATIX.API.Common;
using NORDATIX.Program.Services;
using System;

namespace NORDATIX.Program.ViewModels {
    /// <summary>
    /// Реализует консоль мира
    /// </summary>
    public class ConsoleViewModel : ViewModelBase, INVPConsole {
        public string Console { get => _console; private set { _console = value; RaisePropertyChanged(nameof(Console)); } }
        public bool Show { get => _show; private set { _show = value; RaisePropertyChanged(nameof(Show)); } }
        string _console = "";

        bool _show = true;

        public ConsoleViewModel() {
            Reset();
        }

        void Reset() {
            Console = Constants.Code_Console_StartStr;
        }

        public void Write(object text) {
            Console += $"\n> {text.ToString()}";
        }

        public void Error(object text) {
            Console += $"\nError> {text.ToString()}";
        }

        public void Clear() {
            Reset();
        }
        public override string ToString() {
            return "Console view";
        }

        /// <summary>
        /// Show starts true and changes only through this method.
        /// </summary>
        public void SetViewMode(bool viewMode) {
            Show = viewMode; 
        }
    }
}
