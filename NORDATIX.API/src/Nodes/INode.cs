/*
 * A node computes one NodeResult from the host context and a list of input results.
 */
namespace NORDATIX.API.Nodes
{
    public interface INode
    {
        NodeResult Execute(INVPData context, List<NodeResult> inputs);
    }
}
