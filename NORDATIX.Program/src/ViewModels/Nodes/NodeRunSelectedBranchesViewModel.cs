/*
 * A node that runs the branch inputs chosen by a sequence of indexes and returns their result
 * values as one list. Input 0 takes the indexes and is declared as IEnumerable<int>. Branches
 * "branch 0" and "branch 1" follow; more can be added, and the last one removed down to two.
 * Execute runs the index node, then each selected branch in sequence order, adding null for a free
 * branch. A repeated index runs that branch again and adds its value again. Copy restores only the
 * three starting inputs.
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
    internal class NodeRunSelectedBranchesViewModel : NodeItemViewModelBase
    {
        public RelayCommand AddNewInputCommand { get; }
        public RelayCommand RemoveInputCommand { get; }

        private readonly string _indexesOfBranchesInputName = "индексы";
        private readonly string _defaultInputName = "branch";
        private readonly int _startCountInputs = 1;
        private readonly int _allCountInputs = 3;

        public NodeRunSelectedBranchesViewModel(NodeInfo nodeInfo,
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
            // The indexes input goes first, so branch numbering starts at 0 and branch k sits at
            // ViewInputs[k + 1].
            ViewInputs.Add(CreateInput(_indexesOfBranchesInputName, typeof(IEnumerable<int>)));
            ViewInputs.Add(CreateInput());
            ViewInputs.Add(CreateInput());

            AddNewInputCommand = new RelayCommand(AddNewInput);
            RemoveInputCommand = new RelayCommand(RemoveInput);
        }

        public void AddNewInput()
        {
            ViewInputs.Add(CreateInput());
        }

        private void RemoveInput()
        {
            // Removal stops at the indexes input plus two branches.
            if (ViewInputs.Count > _allCountInputs)
            {
                var input = ViewInputs.LastOrDefault();
                ViewInputs.Remove(input);
                input.Line?.Remove();
                if (input.IsFree)
                    return;
                input.InputNode.NextNodes.Remove(this);
                var line = input.InputNode.LinesFromOutput.FirstOrDefault(x => x.Input.Owner == this);
                input.InputNode.LinesFromOutput.Remove(line);
                line?.Remove();
            }
        }

        private NodeInputViewModel CreateInput(string name, Type type)
        {
            return new NodeInputViewModel(name, type, NodePlacement);
        }

        private NodeInputViewModel CreateInput()
        {
            // With three inputs the next name is "branch 2", matching the index that selects it.
            return CreateInput($"{_defaultInputName} {ViewInputs.Count - _startCountInputs}", typeof(object));
        }

        protected override void Execute()
        {
            ViewInputs[0].InputNode.ExecuteNode();
            // Any sequence is taken, also one of value types such as the declared IEnumerable<int>.
            var indexes = ViewInputs[0].InputNode.Result.Value as System.Collections.IEnumerable;
            var results = new List<object>();
            // A result that is not a sequence leaves indexes null, and this loop then throws
            // NullReferenceException.
            foreach (var item in indexes)
            {
                // For example, indexes {1, 0, 1} run branch 1, branch 0 and branch 1 again, giving
                // a list of three values. An index past the last branch throws
                // ArgumentOutOfRangeException.
                var index = Convert.ToInt32(item);
                var inputNode = ViewInputs[_startCountInputs + index].InputNode;
                if (inputNode == null)
                    results.Add(null);
                else
                {
                    inputNode.ExecuteNode();
                    // A connected branch must have a result, or this throws.
                    results.Add(inputNode.Result.Value);
                }
            }

            // An empty index sequence gives an empty list.
            Result = new NodeResult(results, false);
        }

        public override NodeItemViewModelBase Copy()
        {
            return new NodeRunSelectedBranchesViewModel(NodeInfo.Copy(), NodePlacement, _selectInput, _selectOutput, _actionAfterRecreation, _isPlaceOnView);
        }
    }
}
