/*
 * Records a property's earlier value by name; ReDo restores it through reflection on the node's
 * runtime type and returns a ChangeUpdate holding the value it replaced.
 */
using NORDATIX.Program.ViewModels.Nodes;
using System.Reflection;

namespace NORDATIX.Program.Models.Changes
{
    internal class ChangeUpdate : ChangeBase
    {
        public string PropName { get; }
        public object OldValue { get; }

        public ChangeUpdate(NodeItemViewModelBase node, string propName, object value) : base(node, ChangeType.Update)
        {
            PropName = propName;
            OldValue = value;
        }

        public override ChangeBase ReDo(NodeItemViewModelBase nodeRef)
        {
            Node = nodeRef;

            // PropName must name a public instance property of the node's runtime type.
            PropertyInfo prop = Node.GetType().GetProperty(PropName);
            var currVal = prop.GetValue(Node);
            prop.SetValue(Node, OldValue, null);

            return new ChangeUpdate(Node, PropName, currVal);
        }
    }
}
