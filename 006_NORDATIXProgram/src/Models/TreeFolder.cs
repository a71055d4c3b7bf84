using System.Collections.Generic;

namespace NORDATIX.Program.Models
{
    internal class TreeFolder
    {
        public string Name { get; }
        public List<TreeFolder> Folders { get; }
        public TreeFolder(string name)
        {
            Name = name;
        }
        public TreeFolder(string name, List<TreeFolder> folders)
        {
            Name = name;
            Folders = folders;
        }
    }
}
