/*
 * A node that collects the results of a variable number of object-typed inputs into one list. It
 * starts with two inputs, and AddNewInputCommand appends another. RemoveInputCommand takes off the
 * last input, never going below two, and detaches that input's line and its link from the
 * connected node. Execute runs each connected node in input order and adds its result value, with
 * null for each free input. Copy recreates the same number of inputs, but without their
 * connections.
 */
using NORDATIX.API.Nodes;
using NORDATIX.Program.Models;
using NORDATIX.Program.Models.Nodes;
using NORDATIX.Program.Views.Components;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;

namespace NORDATIX.Program.ViewModels.Nodes
{
    internal class NodeCreateListViewModel : NodeItemViewModelBase
    {
        public RelayCommand AddNewInputCommand { get; }
        public RelayCommand RemoveInputCommand { get; }
        private readonly string _defaultInputName = "item";

        public NodeCreateListViewModel(NodeInfo nodeInfo,
                                           Panel nodePlacement,
                                           Action<NodeInputViewModel> selectInput,
                                           Action<NodeItemViewModelBase> selectOutput,
                                           Action<NodeItemViewModelBase, NodeItemViewModelBase> actionAfterRecreation,
                                           bool isPlaceOnView)
            : base(nodeInfo, 
                  () => new NodeCreateListView(),
                  nodePlacement, 
                  isPlaceOnView, 
                  new List<NodeInputViewModel>(),  
                  selectInput, 
                  selectOutput, 
                  actionAfterRecreation)
        {
            // Each CreateInput call reads the current count, so these two inputs become "item 1"
            // and "item 2".
            ViewInputs.Add(CreateInput());
            ViewInputs.Add(CreateInput());

            AddNewInputCommand = new RelayCommand(AddNewInput);
            RemoveInputCommand = new RelayCommand(RemoveInput);
        }

        public override NodeItemViewModelBase Copy()
        {
            var copy = new NodeCreateListViewModel(NodeInfo.Copy(), NodePlacement, _selectInput, _selectOutput, _actionAfterRecreation, _isPlaceOnView);

            // The loop starts at 2 because the copy's constructor already made two inputs. For
            // example, a node with five inputs gives a copy with five free inputs named item 1 to
            // item 5.
            for (int i = 2; i < ViewInputs.Count; i++)
            {
                copy.ViewInputs.Add(copy.CreateInput());
            }

            return copy;
        }

        public void AddNewInput()
        {
            ViewInputs.Add(CreateInput());
        }

        private void RemoveInput()
        {
            if (ViewInputs.Count > 2)
            {
                var input = ViewInputs.LastOrDefault();
                ViewInputs.Remove(input);
                // The input's own line is removed before the free check, so a free input needs no
                // further cleanup.
                input.Line?.Remove();
                if (input.IsFree)
                    return;
                // For a connected input, this node is dropped from the source's NextNodes. The
                // first output line of the source whose input belongs to this node is then removed
                // from the list and from the panel.
                input.InputNode.NextNodes.Remove(this);
                var line = input.InputNode.LinesFromOutput.FirstOrDefault(x => x.Input.Owner == this);
                input.InputNode.LinesFromOutput.Remove(line);
                line?.Remove();
            }
        }

        private NodeInputViewModel CreateInput()
        {
            // The number comes from the count before the add, so with two inputs the next one is
            // "item 3".
            return new NodeInputViewModel($"{_defaultInputName} {ViewInputs.Count + 1}", typeof(object), NodePlacement);
        }

        protected override void Execute()
        {
            var nodes = ViewInputs.Select(x => x.InputNode);
            var results = new List<object>();
            foreach (var node in nodes)
            {
                if (node == null)
                    results.Add(null);
                else
                {
                    node.ExecuteNode();
                    // A connected node must have a result, or this throws.
                    results.Add(node.Result.Value);
                }
            }

            // The list keeps input order, so element i holds the value of input i.
            Result = new NodeResult(results, false);
        }
    }
}
