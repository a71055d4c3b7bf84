/*
 * Pairs a value with a display name that ToString returns, so list controls show the name.
 */
namespace NORDATIX.Program.Models
{
    internal class ModelView<T>
    {
        public string Name { get; }
        public T Value { get; }

        public ModelView(string name, T value)
        {
            Name = name;
            Value = value;
        }

        public override string ToString() => Name;
    }
}
