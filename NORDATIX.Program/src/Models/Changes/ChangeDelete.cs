/*
 * Reverts a node deletion: ReDo rebuilds the stored node via RecreateNodeElement, does not use
 * nodeRef, and returns a ChangeCreate for the new instance.
 */
using NORDATIX.Program.ViewModels.Nodes;

namespace NORDATIX.Program.Models.Changes
{
    internal class ChangeDelete : ChangeBase
    {
        public ChangeDelete(NodeItemViewModelBase node) : base(node, ChangeType.Delete)
        {
        }

        public override ChangeBase ReDo(NodeItemViewModelBase nodeRef)
        {
            var node = Node.RecreateNodeElement();
            Node = node;

            return new ChangeCreate(Node);
        }
    }
}
