/*
 * Base for reversible change records: each holds its node and kind, and ReDo reverts the change,
 * returning a record of the opposite change.
 */
using NORDATIX.Program.ViewModels.Nodes;

namespace NORDATIX.Program.Models.Changes
{
    internal abstract class ChangeBase
    {
        public abstract ChangeBase ReDo(NodeItemViewModelBase nodeRef);

        public NodeItemViewModelBase Node { get; protected set; }
        public ChangeType Type { get; }

        public ChangeBase(NodeItemViewModelBase node, ChangeType type)
        {
            Node = node;
            Type = type;
        }
    }
    internal enum ChangeType { Delete = 0, Create = 1, Update = 2, Move = 3 };
}
