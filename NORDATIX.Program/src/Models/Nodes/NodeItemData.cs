/*
 * Bundles a node's descriptor, its executable INode, its input view models and an input count.
 */
using NORDATIX.API.Nodes;
using NORDATIX.Program.ViewModels.Nodes;
using System.Collections.Generic;
using System.Linq;

namespace NORDATIX.Program.Models.Nodes
{
    internal class NodeItemData
    {
        public INode Node { get; }
        public NodeInfo Info { get; }
        public List<NodeInputViewModel> ViewInputs { get; }
        public int InputsCount { get; }

        public NodeItemData(NodeInfo info, INode node, List<NodeInputViewModel> inputs, int inputsCount)
        {
            Info = info;
            Node = node;
            ViewInputs = inputs;
            InputsCount = inputsCount;
        }

        public override string ToString()
        {
            return Info.ToString();
        }
        /// <summary>
        /// Duplicates the descriptor and each input view model but keeps the same INode instance,
        /// so every copy shares one executable object.
        /// </summary>
        public NodeItemData Copy()
        {
            return new NodeItemData(Info.Copy(), Node, ViewInputs.Select(x => x.Copy()).ToList(), InputsCount);
        }
    }
}
