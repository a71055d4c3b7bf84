/*
 * Records a node's earlier position; ReDo moves the node back there and returns a ChangeMove
 * holding the position it had just before.
 */
using NORDATIX.Program.ViewModels.Nodes;

namespace NORDATIX.Program.Models.Changes
{
    internal class ChangeMove : ChangeBase
    {
        public double OldX { get; }
        public double OldY { get; }

        public ChangeMove(NodeItemViewModelBase node, double oldX, double oldY) : base(node, ChangeType.Move)
        {
            OldX = oldX;
            OldY = oldY;
        }

        public override ChangeBase ReDo(NodeItemViewModelBase nodeRef)
        {
            var cY = nodeRef.CurrentTop;
            var cX = nodeRef.CurrentLeft;

            // SetPosition takes top before left, hence Y then X.
            nodeRef.SetPosition(OldY, OldX, true);

            return new ChangeMove(nodeRef, cX, cY);
        }
    }
}
