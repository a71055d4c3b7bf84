/*
 * A view-model for a node drawn as a button. Pressing the button hands the node to a new
 * NodesService, which runs its inner nodes and then resets their executed state. Execute runs the
 * input nodes first and passes their results, with the context, to the wrapped node.
 */
using NORDATIX.API.Nodes;
using NORDATIX.Program.Models;
using NORDATIX.Program.Models.Nodes;
using NORDATIX.Program.Services;
using NORDATIX.Program.Views.Components;
using System;
using System.Windows.Controls;

namespace NORDATIX.Program.ViewModels.Nodes
{
    internal class NodeButtonViewModel : NodeItemLoadedViewModel
    {
        public RelayCommand ExecuteCommand { get; }

        /// <summary>
        /// Each press runs the node after its connected upstream nodes, then clears their executed
        /// flags, so the next press takes the inputs as they are then.
        /// </summary>
        public NodeButtonViewModel(INVPData context,
                                   Panel nodePlacement,
                                   NodeItemData nodeItemData,
                                   Action<NodeInputViewModel> selectInput,
                                   Action<NodeItemViewModelBase> selectOutput,
                                   Action<NodeItemViewModelBase, NodeItemViewModelBase> actionAfterRecreation,
                                   bool isPlaceOnView)
            : base(context, nodePlacement, nodeItemData, selectInput, selectOutput, actionAfterRecreation, isPlaceOnView, () => new NodeButtonView())
        {
            ExecuteCommand = new RelayCommand(() =>
            {
                var nodesService = new NodesService();
                nodesService.RunInnerNodes(this);
                // Clearing has to come after the run so that it clears the flags the run just set.
                nodesService.ResetExecutedInnerNodes(this);
            });
        }

        protected override void Execute()
        {
            var executeInputNodes = RunInputsNodes();
            // If the node data holds no node, Result and IsExecuted keep their old values,
            // although the input nodes have still been run.
            if (IsNodeExist)
            {
                Result = NodeData.Node.Execute(Context, executeInputNodes);
                IsExecuted = true;
            }
        }

        public override NodeItemViewModelBase Copy()
        {
            // Only NodeData is copied; the context, placement and callbacks are shared with the
            // original.
            return new NodeButtonViewModel(Context, NodePlacement, NodeData.Copy(),
                                                 _selectInput, _selectOutput, _actionAfterRecreation, _isPlaceOnView);
        }
    }
}
