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

        public override string ToString()
        {
            return Name;
        }
    }
}
