namespace NORDATIX.API.Nodes
{
    /// <summary>
    /// Wraps a node value of any type; Name and ValueType are read from the runtime object held in
    /// Value.
    /// </summary>
    public class NodeControl
    {
        /// <summary>
        /// Name of value type
        /// </summary>
        public string Name => ValueType.Name;

        /// <summary>
        /// Input or output result
        /// </summary>
        public object Value { get; set; }

        /// <summary>
        /// Type of Value
        /// </summary>
        public Type ValueType => Value?.GetType();
    }
}
