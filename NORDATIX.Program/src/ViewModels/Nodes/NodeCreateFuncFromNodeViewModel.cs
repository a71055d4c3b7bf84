/*
 * Turns whatever loaded node is wired into its single input into a function value, so downstream
 * nodes receive something callable instead of that node's output. It builds a NodeLoadedView, and
 * Copy rebuilds it from a copied NodeInfo.
 */
using NORDATIX.API.Nodes;
using NORDATIX.Program.Models.Nodes;
using NORDATIX.Program.Views.Components;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Media.Media3D;

namespace NORDATIX.Program.ViewModels.Nodes
{
    internal class NodeCreateFuncFromNodeViewModel : NodeItemViewModelBase
    {
        /// <summary>
        /// The one input port is typed object, so any node can be wired into it.
        /// </summary>
        public NodeCreateFuncFromNodeViewModel(Panel nodePlacement,
                                               NodeInfo nodeInfo,
                                               Action<NodeInputViewModel> selectInput,
                                               Action<NodeItemViewModelBase> selectOutput,
                                               Action<NodeItemViewModelBase, NodeItemViewModelBase> actionAfterRecreation,
                                               bool isPlaceOnView)
            : base(nodeInfo, () => new NodeLoadedView(), nodePlacement, isPlaceOnView,
                 new List<NodeInputViewModel>() { new NodeInputViewModel("нод", typeof(object), nodePlacement) },
                 selectInput, selectOutput, actionAfterRecreation)
        {
        }

        public override NodeItemViewModelBase Copy()
        {
            // The copy shares the placement panel and selection callbacks with this node.
            return new NodeCreateFuncFromNodeViewModel(NodePlacement, NodeInfo.Copy(),
                                                 _selectInput, _selectOutput, _actionAfterRecreation, _isPlaceOnView);
        }

        /// <summary>
        /// Wraps the first connected node as a function value instead of running it; the first
        /// input must be connected to a loaded node.
        /// </summary>
        protected override void Execute()
        {
            // The constructor adds exactly one input port, which FirstOrDefault returns here.
            var joinedNode = (ViewInputs.FirstOrDefault().InputNode as NodeItemLoadedViewModel);
            // The result's value is the delegate itself, a Func<NodeResult, object>, so the
            // connected node runs only when that delegate is called.
            Result = new NodeResult(joinedNode.GetFunc());
        }
    }
}
