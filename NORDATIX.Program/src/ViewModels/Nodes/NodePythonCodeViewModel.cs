/*
 * Script node that runs the user's IronPython code on any number of untyped inputs and outputs
 * whatever the script passes to the ResultView's Set. The code text lives in InputValue. It is
 * edited in a CodeView window that writes every text change back, and it is recorded as a change
 * when that window closes. Execute pulls each upstream node, builds a fresh engine with library
 * search paths from the settings, and exposes the context, the inputs list, the ResultView, the
 * node's console and the CAD context as script variables. The hidden-input and direct-value
 * members of INodeWithInput throw NotSupportedException.
 */
using IronPython.Hosting;
using Microsoft.Scripting.Hosting;
using NORDATIX.API.Nodes;
using NORDATIX.Program.Models;
using NORDATIX.Program.Models.Changes;
using NORDATIX.Program.Models.Nodes;
using NORDATIX.Program.Services;
using NORDATIX.Program.Views.Components;
using NORDATIX.Program.Views.Components.Code;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using ICommand = System.Windows.Input.ICommand;

namespace NORDATIX.Program.ViewModels.Nodes
{
    internal class NodePythonCodeViewModel : NodeItemViewModelBase, INodeWithInput<string>
    {
        private object _outValue;
        public object OutValue
        {
            get => _outValue;
            private set
            {
                _outValue = value;
                RaisePropertyChanged(nameof(OutValue));
            }
        }

        private string _inputValue = "";
        public string InputValue
        {
            get => _inputValue;
            set
            {
                _inputValue = value;
                RaisePropertyChanged(nameof(InputValue));
            }
        }
        public object GetInputValue()
        {
            return InputValue;
        }

        private bool _showConsole = true;
        public bool ShowConsole
        {
            get => _showConsole;
            private set
            {
                _showConsole = value;
                RaisePropertyChanged(nameof(ShowConsole));
            }
        }

        private INVPData _context;
        /// <summary>
        /// Fetched once at construction and shared by every run of this node.
        /// </summary>
        private object _cadContext;
        public RelayCommand AddNewInputCommand { get; }
        public RelayCommand RemoveInputCommand { get; }
        public RelayCommand OpenSctriptEditorCommand { get; }
        public RelayCommand RunProgramCommand { get; }
        public ConsoleViewModel ConsoleView { get; }
        public NodeInputViewModel HiddenInput => null;

        private string _defaultInputName = "item";
        private Action _runProgram;
        private Action<CodeView> _registerCodeView;
        private CodeView _codeView; 
        private ResultView _resultView;

        public void SetHiddenInput()
        {
            ThrowException();
        }

        public void SetInputValue(object value)
        {
            ThrowException();
        }

        private void ThrowException()
        {
            throw new NotSupportedException("NodePythonCode does not have this feature");
        }

        public NodePythonCodeViewModel(INVPData context, NodeInfo nodeInfo, Panel nodePlacement, Action runProgram, Action<CodeView> registerCodeView, Action<NodeInputViewModel> selectInput, Action<NodeItemViewModelBase> selectOutput, Action<NodeItemViewModelBase, NodeItemViewModelBase> actionAfterRecreation, bool isPlaceOnView) : base(nodeInfo, () => new NodePythonCodeView(), nodePlacement, isPlaceOnView, new List<NodeInputViewModel>(), selectInput, selectOutput, actionAfterRecreation)
        {
            _context = context;
            _cadContext = context.GetCADContext();
            _runProgram = runProgram;
            _registerCodeView = registerCodeView;
            // The script's Set call lands here. If Set is called more than once in a run, the last
            // value is what Execute wraps into Result.
            _resultView = new ResultView(
                (object obj) => { 
                    OutValue = obj; 
                });
            // This input is added after the base constructor has finished, so the
            // CollectionChanged handler sets its owner and clears CanBeShownInInputs; every script
            // node starts with the input "item 1".
            ViewInputs.Add(CreateInput());
            ConsoleView = new ConsoleViewModel();
            AddNewInputCommand = new RelayCommand(AddNewInput);
            RemoveInputCommand = new RelayCommand(RemoveInput);
            OpenSctriptEditorCommand = new RelayCommand(OpenSctriptEditor);
            RunProgramCommand = new RelayCommand(RunProgram);
            // NodeItemView is null when the node is not placed on the view, and the menu setup is
            // skipped.
            if (NodeItemView is null)
            {
                return;
            }
            // NodeItemView is typed as UserControl, so ParentBorder is reached through dynamic to
            // add an editor entry to its context menu.
            NodeItemView.Loaded += (s, e) =>
            {
                MenuItem openScriptEditorMenu = new MenuItem();
                openScriptEditorMenu.Header = Constants.CodeView_Open;
                openScriptEditorMenu.Command = OpenSctriptEditorCommand;
                (((dynamic)NodeItemView).ParentBorder as NodeItemBorder)?.ContextMenu.Items.Add(openScriptEditorMenu);
            };

        }

        public override NodeItemViewModelBase Copy()
        {
            return new NodePythonCodeViewModel(_context, NodeInfo.Copy(), NodePlacement, _runProgram, _registerCodeView, _selectInput, _selectOutput, _actionAfterRecreation, _isPlaceOnView);
        }

        private void RunProgram()
        {
            // WPF raises Closed synchronously during Close, so the editor text is stored and
            // recorded as a change before the program runs.
            _codeView?.Close();
            _runProgram?.Invoke();
        }

        private void OpenSctriptEditor()
        {
            // Only one editor exists per node; an open window that is not active is shown again
            // instead of a second one being created.
            if (_codeView != null)
            {
                if (!_codeView.IsActive)
                {
                    _codeView.ShowDialog();
                }
                return;
            }
            _codeView = new CodeView();
            _codeView.DataContext = this;
            _codeView.Topmost = true;
            // On close, the handler unsubscribes, commits the final text, registers a change
            // carrying that text, and clears _codeView so the next open builds a new window.
            _codeView.Closed += (e, s) =>
            {
                _codeView.CodeSpaceEditor.TextChanged -= UpdateCodeEditorView;
                InputValue = _codeView.CodeSpaceEditor.Text;
                App.RegisterChangeAction(new ChangeUpdate(this, nameof(InputValue), InputValue));
                _codeView = null;
            };
            _codeView.CodeSpaceEditor.Text = InputValue;
            _codeView.CodeSpaceEditor.TextChanged += UpdateCodeEditorView;
            // The window is handed to the registration callback before it is shown modally.
            _registerCodeView(_codeView);
            _codeView.ShowDialog();
        }

        private void UpdateCodeEditorView(object sender, EventArgs e)
        {
            // Every edit is written to InputValue immediately, so a run started while the editor
            // is open uses the current text.
            InputValue = _codeView.CodeSpaceEditor.Text;
        }
        public void AddNewInput()
        {
            ViewInputs.Add(CreateInput());
        }

        private void RemoveInput()
        {
            // At least one input is always kept.
            if (ViewInputs.Count <= 1)
            {
                return;
            }

            // Only the last input is removed. Its own line is removed, and if it was connected,
            // this node is detached from the upstream node and the first upstream line ending at
            // this node is dropped.
            NodeInputViewModel input = ViewInputs.LastOrDefault();
            ViewInputs.Remove(input);
            input.Line?.Remove();
            if (input.InputNode is null)
            {
                return;
            }

            input.InputNode.NextNodes.Remove(this);

            LineForNodes line = input.InputNode.LinesFromOutput.FirstOrDefault(x => x.Input.Owner == this);
            input.InputNode.LinesFromOutput.Remove(line);
            line?.Remove();
        }

        private NodeInputViewModel CreateInput()
        {
            // The name comes from the current count: with two inputs, the next one is named "item
            // 3".
            return new NodeInputViewModel($"{_defaultInputName} {ViewInputs.Count + 1}", typeof(object), NodePlacement);
        }

        protected override void Execute()
        {
            // Unlike RunInputsNodes, this list holds the raw Result.Value of each upstream node,
            // with null for an unconnected input.
            var nodeInputParams = ViewInputs.Select(x => x.InputNode);
            var inputParams = new List<object>();
            foreach (var inputNode in nodeInputParams)
            {
                if (inputNode == null)
                {
                    inputParams.Add(null);
                    continue;
                }
                inputNode.ExecuteNode();
                inputParams.Add(inputNode.Result.Value);
            }
            // A new engine is created on every Execute, so no Python state survives from one run
            // to the next.
            ScriptEngine engine = Python.CreateEngine();
            var paths = SettingService.GetLibsPaths();
            engine.SetSearchPaths(paths);
            var variables = new Dictionary<string, object>();
            variables.Add(Constants.Code_ContextName, _context);
            variables.Add(Constants.Code_Inputs, inputParams);
            variables.Add(Constants.Code_Result, _resultView);
            variables.Add(Constants.Code_Console, ConsoleView);
            variables.Add(Constants.Code_CAD, _cadContext);
            ScriptScope scope = engine.CreateScope(variables);
            // Cleared before the run, so a script that never calls Result.Set outputs no value.
            OutValue = null;
            // Script errors propagate out of Execute, and ExecuteNode then records them in
            // ErrorMsg and IsFailed.
            engine.Execute(InputValue, scope);
            Result = new NodeResult(OutValue);
        }

        public override List<NodeValue> GetValues()
        {
            // Only the script text is saved as a value; the number of inputs is not part of this
            // list.
            return new List<NodeValue>()
            {
                new NodeValue(){PropName = nameof(InputValue), Value = InputValue},
            };
        }
    }

    /// <summary>
    /// Wraps a callback so a script can hand a value back through Set; in this file the callback
    /// assigns OutValue.
    /// </summary>
    public class ResultView
    {
        private Action<object> _setResult;
        public ResultView(Action<object> setResult)
        {
            _setResult = setResult;
        }
        public void Set(object result)
        {
            _setResult(result);
        }
    }
}
