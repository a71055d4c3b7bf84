/*
 * A node whose work is done by a loaded node object held in NodeItemData and executed against the
 * shared INVPData context. The main constructor takes the info and inputs from the NodeItemData
 * and uses NodeLoadedView unless another view factory is given. If the loaded node is a
 * NodeNotFoundError, it marks itself failed and not existing. The second constructor builds a node
 * with no inputs and no NodeData. Execute passes the results from RunInputsNodes to the loaded
 * node. GetFunc wraps the node as a function whose argument fills every free input whose type fits
 * it.
 */
using NORDATIX.API.Nodes;
using NORDATIX.Program.Models.Nodes;
using NORDATIX.Program.Views.Components;
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Controls;

namespace NORDATIX.Program.ViewModels.Nodes
{
    internal class NodeItemLoadedViewModel : NodeItemViewModelBase
    {
        protected INVPData Context { get; }
        protected NodeItemData NodeData { get; }

        /// <summary>
        /// Each access returns a new lambda, and each call of that lambda creates a new
        /// NodeLoadedView.
        /// </summary>
        private static Func<UserControl> _getDefaultView => () => new NodeLoadedView();

        public NodeItemLoadedViewModel(INVPData context,
                                           Panel nodePlacement,
                                           NodeItemData nodeItemData,
                                           Action<NodeInputViewModel> selectInput,
                                           Action<NodeItemViewModelBase> selectOutput,
                                           Action<NodeItemViewModelBase, NodeItemViewModelBase> actionAfterRecreation,
                                           bool isPlaceOnView,
                                           Func<UserControl> createNodeItemView = null)
            : base(nodeItemData.Info,
                  createNodeItemView ?? _getDefaultView,
                  nodePlacement,
                  isPlaceOnView,
                  nodeItemData.ViewInputs,
                  selectInput,
                  selectOutput,
                  actionAfterRecreation)
        {
            Context = context;
            NodeData = nodeItemData;

            if (NodeData.Node is NodeNotFoundError error)
            {
                // The FileNotFoundException is only built to turn NodeErrorInfo into message text;
                // it is not thrown.
                ErrorMsg = new FileNotFoundException(error.NodeErrorInfo).Message;
                IsFailed = true;
                IsNodeExist = false;
            }
        }

        public override NodeItemViewModelBase Copy()
        {
            // The copy gets a copied NodeItemData, so its inputs come from NodeData.Copy. The
            // context, callbacks and view factory are shared.
            return new NodeItemLoadedViewModel(Context, NodePlacement, NodeData.Copy(), _selectInput, _selectOutput, _actionAfterRecreation, _isPlaceOnView, _createNodeItemView);
        }

        public NodeItemLoadedViewModel(INVPData context,
                                           Panel nodePlacement,
                                           NodeInfo nodeInfo,
                                           Action<NodeInputViewModel> selectInput,
                                           Action<NodeItemViewModelBase> selectOutput,
                                           Action<NodeItemViewModelBase, NodeItemViewModelBase> actionAfterRecreation,
                                           bool isPlaceOnView)
            : base(nodeInfo,
                  _getDefaultView,
                  nodePlacement,
                  isPlaceOnView,
                  Array.Empty<NodeInputViewModel>(),
                  selectInput,
                  selectOutput,
                  actionAfterRecreation)
        {
            // NodeData stays null here, so Execute sets Result to null and the function from
            // GetFunc returns null.
            Context = context;
        }

        /// <summary> Исполнить код </summary>
        protected override void Execute()
        {
            // The inputs run before the existence check, so they still execute when the node was
            // not found.
            var values = RunInputsNodes();
            if (IsNodeExist)
                Result = NodeData?.Node?.Execute(Context, values);
        }

        public virtual Func<NodeResult, object> GetFunc()
        {
            return (input) =>
            {
                // This check happens each time the function is called, not when GetFunc is called.
                if (NodeData?.Node == null)
                    return null;

                var values = new List<NodeResult>();
                foreach (var viewInput in ViewInputs)
                {
                    if (viewInput.InputNode == null)
                    {
                        // The argument fits when its ValueType is the input's type or its value
                        // is an instance of that type, so a free input of type object takes any
                        // value.
                        if (input.ValueType == viewInput.InputType
                            || viewInput.InputType.IsInstanceOfType(input.Value))
                        {
                            values.Add(input);
                            continue;
                        }
                    }
                    // A connected input runs its node and passes its result. A free input whose
                    // type doesn't fit adds null. Either way there is one value per input, in
                    // order.
                    viewInput.InputNode?.ExecuteNode();
                    values.Add(viewInput.InputNode?.Result);
                }
                // The node must return a result, or this throws.
                return NodeData.Node.Execute(Context, values).Value;
            };
        }
    }
}
