// Stand-in for nanoCAD's managed API (assembly mapimgd): only the attributes and flags that
// NORDATIX.Nanocad uses. nanoCAD itself supplies the real assembly when it loads the plug-in.
using System;

namespace Multicad.Runtime
{
    /// <summary>
    /// Marks a class whose methods carry CommandMethod attributes.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class ContainsCommandsAttribute : Attribute
    {
    }

    /// <summary>
    /// Registers a method as a command under the given name.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    public class CommandMethodAttribute : Attribute
    {
        public string Name { get; }
        public CommandFlags Flags { get; }

        public CommandMethodAttribute(string name, CommandFlags flags)
        {
            Name = name;
            Flags = flags;
        }
    }

    [Flags]
    public enum CommandFlags
    {
        NoCheck = 1,
        NoPrefix = 2
    }
}
