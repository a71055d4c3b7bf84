/*
 * Keeps a console transcript as one string for binding: construction and Clear both reset it to a
 * start text from Constants, and Write appends a newline, a "> " prompt and the value's ToString.
 */
using System;
using NORDATIX.API.Common;
using NORDATIX.Program.Services;

namespace NORDATIX.Program.ViewModels {
    public class CodeConsoleViewModel : ViewModelBase {
        public string Console { get => _console; private set { _console = value; RaisePropertyChanged(nameof(Console)); } }
        string _console = "";

        public CodeConsoleViewModel() {
            Reset();
        }

        void Reset() {
            Console = Constants.Code_Console_StartStr;
        }

        public void Write(object text) {
            Console += "\n> " + text.ToString();
        }

        public void Clear() {
            Reset();
        }
        public override string ToString() {
            return "Console view";
        }
    }
}
