/*
 * Reverts a node creation: ReDo rebinds to the passed node, removes it, and returns a ChangeDelete
 * holding that node.
 */
using NORDATIX.Program.ViewModels.Nodes;
using System.Collections.Generic;

namespace NORDATIX.Program.Models.Changes
{
    internal class ChangeCreate : ChangeBase
    {
        public ChangeCreate(NodeItemViewModelBase node) : base(node, ChangeType.Create)
        {
        }

        public override ChangeBase ReDo(NodeItemViewModelBase nodeRef)
        {
            Node = nodeRef;
            Node.Remove();

            return new ChangeDelete(Node);
        }
    }
}
