/*
 * A node that picks one of several branch inputs by an integer index and returns that branch's
 * result. Input 0 is the int-typed index input, and the branches after it start as "branch 0" and
 * "branch 1". AddNewInputCommand and RemoveInputCommand add or drop the last branch, keeping at
 * least two branches. Execute runs the index node first and then only the chosen branch, so the
 * other branches never execute. Copy gives a fresh node with the starting three inputs and no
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
    internal class NodeRunBranchByIndexViewModel : NodeItemViewModelBase
    {  
        public RelayCommand AddNewInputCommand { get; }
        public RelayCommand RemoveInputCommand { get; }

        private readonly string _indexOfBranchInputName = "индекс";
        private readonly string _defaultInputName = "branch";
        /// <summary>
        /// _startCountInputs is the number of inputs before the first branch. _allCountInputs is
        /// the smallest total that RemoveInput keeps.
        /// </summary>
        private readonly int _startCountInputs = 1;
        private readonly int _allCountInputs = 3;

        public NodeRunBranchByIndexViewModel(NodeInfo nodeInfo,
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
            // The index input is added first, so the count is 1 when the next line runs and the
            // first branch is named "branch 0".
            ViewInputs.Add(CreateInput(_indexOfBranchInputName, typeof(int)));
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
            // Removal stops at three inputs: the index and two branches.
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
            // The name is the count minus one, so with three inputs the next is "branch 2". A
            // branch's number therefore equals the index that selects it.
            return CreateInput($"{_defaultInputName} {ViewInputs.Count - _startCountInputs}", typeof(object));
        }

        protected override void Execute()
        {
            // The index input must be connected and must give a result. Convert.ToInt32
            // rounds a fractional value to even, so 2.5 gives 2. Index 1 runs ViewInputs[2],
            // "branch 1". An index outside the branches throws ArgumentOutOfRangeException, and an
            // unconnected chosen branch throws NullReferenceException.
            ViewInputs[0].InputNode.ExecuteNode();
            var index = Convert.ToInt32(ViewInputs[0].InputNode.Result.Value);

            ViewInputs[_startCountInputs + index].InputNode.ExecuteNode();
            Result = ViewInputs[_startCountInputs + index].InputNode.Result;
        }

        public override NodeItemViewModelBase Copy()
        {
            // Branches added beyond the first two are not recreated in the copy.
            return new NodeRunBranchByIndexViewModel(NodeInfo.Copy(), NodePlacement, _selectInput, _selectOutput, _actionAfterRecreation, _isPlaceOnView);
        }
    }
}
