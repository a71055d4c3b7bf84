/*
 * Pairs a property name with its stored value for saving.
 */
namespace NORDATIX.Program.Models.Nodes
{
    public class NodeValue
    {
        public string? PropName { get; set; }
        public object? Value { get; set; }
    }
}
