/*
 * Declares a named, typed input; AllowMultiple lets one target carry several, on any kind of
 * target.
 */
namespace NORDATIX.API.Nodes
{
    [AttributeUsage(AttributeTargets.All, AllowMultiple = true)]
    public class NodeInputAttribute : Attribute
    {
        public string Name { get; set; }
        public Type InputType { get; set; }

        public NodeInputAttribute(string name, Type inputType)
        {
            Name = name;
            InputType = inputType;
        }
    }
}
