/*
 * A node that, when executed, runs the node connected to its single object-typed input, takes over
 * that node's result as its own and writes the text in InputValue to the application console.
 * InputValue is bindable text, and each change raises a notification and calls ResetExecuted.
 * GetValues exposes InputValue under its property name. Copy builds a fresh instance that shares
 * the callbacks and placement and gets a copied NodeInfo.
 */
using NORDATIX.API.Nodes;
using NORDATIX.Program.Models;
using NORDATIX.Program.Models.Nodes;
using NORDATIX.Program.Views;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;

namespace NORDATIX.Program.ViewModels.Nodes
{
    internal class NodeConsoleLogViewModel : NodeItemViewModelBase
    {
        private string _inputValue = string.Empty;

        public string InputValue
        {
            get => _inputValue;
            set
            {
                _inputValue = value;
                RaisePropertyChanged(nameof(InputValue));
                // ResetExecuted is called on every set, including one that assigns the same text
                // again.
                ResetExecuted();
            }
        }

        public NodeConsoleLogViewModel(Func<UserControl> createNodeItemView,
                                            Panel nodePlacement,
                                            NodeInfo nodeInfo,
                                            Action<NodeInputViewModel> selectInput,
                                            Action<NodeItemViewModelBase> selectOutput,
                                            Action<NodeItemViewModelBase, NodeItemViewModelBase> actionAfterRecreation,
                                            bool isPlaceOnView)
            : base(nodeInfo, createNodeItemView, nodePlacement, isPlaceOnView,
                 new List<NodeInputViewModel>() { new NodeInputViewModel("нод", typeof(object), nodePlacement) },
                 selectInput, selectOutput, actionAfterRecreation)
        {
        }

        protected override void Execute()
        {
            var node = ViewInputs.FirstOrDefault()?.InputNode;
            node?.ExecuteNode();
            // With nothing connected, Result becomes null, but the console write below still
            // happens.
            Result = node?.Result;
            App.ConsoleView.Write(InputValue);
        }

        public override List<NodeValue> GetValues()
        {
            return
                new List<NodeValue>
                {
                    new NodeValue { PropName = nameof(InputValue), Value = InputValue }
                };
        }

        public override NodeItemViewModelBase Copy()
        {
            // The copy starts with an empty InputValue, because the text is not passed to the
            // constructor.
            return new NodeConsoleLogViewModel(_createNodeItemView, NodePlacement, NodeInfo.Copy(), _selectInput, _selectOutput, _actionAfterRecreation, _isPlaceOnView);
        }
    }
}
