/*
 * Wraps a saved project's node graph so it acts as a single node, with one port per inner input
 * node. A run pushes the incoming values into those inner input nodes by position. It then
 * executes every inner node that has no next nodes and gathers their values into one list result.
 * GetFunc offers the same run as a function, filling unmatched unwired ports with a single given
 * value. After each run the executed state of the outputs and everything upstream of them is
 * reset, so the next run recomputes.
 */
using NORDATIX.API.Nodes;
using NORDATIX.Program.Models.Nodes;
using System;
using System.Collections.Generic;
using System.Linq;

namespace NORDATIX.Program.ViewModels.Nodes
{
    internal class NodeFromProjectViewModel : NodeItemLoadedViewModel
    {
        private INVPData _context;
        private object _revitCommandData;

        /// <summary>
        /// Only the node half of each pair is read here. Copy passes this same list on, so copies
        /// work on the same inner node instances.
        /// </summary>
        private List<(NodeItemViewModelBase node, NodeToSave info)> _projectNodes;
        private List<INodeWithInput> _allInputsNodes;

        /// <summary>
        /// One input port per inner node that the project's inputs list would show, in saved
        /// order; _allInputsNodes keeps those inner nodes in the same order.
        /// </summary>
        public NodeFromProjectViewModel(INVPData context,
                                        System.Windows.Controls.Panel nodePlacement,
                                        NodeInfo nodeInfo,
                                        List<(NodeItemViewModelBase node, NodeToSave info)> projectNodes,
                                        Action<NodeInputViewModel> selectInput,
                                        Action<NodeItemViewModelBase> selectOutput,
                                        Action<NodeItemViewModelBase, NodeItemViewModelBase> actionAfterRecreation,
                                        bool isPlaceOnView)
            : base(context, nodePlacement, nodeInfo, selectInput, selectOutput, actionAfterRecreation, isPlaceOnView)
        {
            _context = context;
            _projectNodes = projectNodes;
            _allInputsNodes = projectNodes.Select(x => x.node)
                .Where(x => x is INodeWithInput && x.CanBeShownInInputs && x.ShowInInputs)
                .Cast<INodeWithInput>().ToList();
            foreach (var inputNode in _allInputsNodes)
            {
                // The port type comes from the inner node's current value, and falls back to
                // object when that value is null.
                ViewInputs.Add(new NodeInputFromNodeViewModel((NodeItemViewModelBase)inputNode,
                    inputNode.GetInputValue()?.GetType() ?? typeof(object), nodePlacement));
            }
        }

        public override NodeItemViewModelBase Copy()
        {
            return new NodeFromProjectViewModel(_context, NodePlacement, NodeInfo.Copy(), _projectNodes,
                _selectInput, _selectOutput, _actionAfterRecreation, _isPlaceOnView);
        }


        protected override void Execute()
        {
            var inputsToFunc = RunInputsNodes();
            if (IsNodeExist)
            {
                Result = RunFunc(inputsToFunc);
            }
        }

        public override System.Func<NodeResult, object> GetFunc()
        {
            return input =>
            {
                var latestResults = new List<NodeResult>();
                foreach (var inputNode in ViewInputs)
                {
                    // An unwired port takes the function's argument if the argument's ValueType
                    // equals the port type or its value is an instance of it. For example, a port
                    // typed object accepts any non-null value, and one argument can fill several
                    // ports.
                    if (inputNode.InputNode == null)
                    {
                        if (input.ValueType == inputNode.InputType
                            || inputNode.InputType.IsInstanceOfType(input.Value))
                        {
                            latestResults.Add(input);
                            continue;
                        }
                    }
                    // Reached for wired ports, and for unwired ports whose type did not match. In
                    // that second case null is added, so RunFunc leaves that inner node's own
                    // value in place.
                    inputNode.InputNode?.ExecuteNode();
                    latestResults.Add(inputNode.InputNode?.Result);
                }

                // Only the value of the combined result is returned, which is the list of output
                // values.
                return RunFunc(latestResults).Value;
            };
        }

        /// <summary>
        /// Input results are applied to the inner input nodes by position, so the count must not
        /// exceed the number of inner input nodes. A null result, from an unwired port, leaves that
        /// inner node's own value.
        /// </summary>
        private NodeResult RunFunc(List<NodeResult> inputsToFunc)
        {
            for (int i = 0; i < inputsToFunc.Count; i++)
            {
                if (inputsToFunc[i] == null)
                {
                    continue;
                }
                _allInputsNodes[i].SetInputValue(inputsToFunc[i].Value);
                _allInputsNodes[i].SetNewResult(inputsToFunc[i].Value);
            }

            // Inner nodes with no next nodes count as the project's outputs, and the results list
            // follows their order in the saved list.
            var outputNodes = _projectNodes.Where(x => x.node.NextNodes.Count == 0);
            List<object> results = new List<object>();
            foreach (var outputNode in outputNodes)
            {
                outputNode.node.ExecuteNode();
                results.Add(outputNode.node.Result?.Value);
            }
            // Resetting waits until every output has been executed and its value collected.
            foreach (var outputNode in outputNodes)
            {
                ResetExecutedInnerNodes(outputNode.node);
            }

            return new NodeResult(results);
        }
        /// <summary>
        /// Walks upstream through wired inputs depth first, so a node's ancestors are reset before
        /// the node itself.
        /// </summary>
        private void ResetExecutedInnerNodes(NodeItemViewModelBase nodeItemBase)
        {
            foreach (var item in nodeItemBase.ViewInputs)
            {
                if (item.InputNode != null)
                {
                    if (item.InputNode.ViewInputs.All(x => x != null))
                    {
                        ResetExecutedInnerNodes(item.InputNode);
                    }
                }
            }

            nodeItemBase.ResetExecuted();
        }
    }
}
