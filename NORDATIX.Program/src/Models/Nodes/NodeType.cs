/*
 * Lists the node kinds; explicit numbers keep stored values stable if members are reordered.
 */
namespace NORDATIX.Program.Models.Nodes
{
    public enum NodeType
    { 
        Loaded = 0,
        Number = 1,
        NumberSlider = 2,
        Text = 3,
        Bool = 4,
        Watch = 5,
        List = 6,
        Python = 7,
        Func = 8,
        Project = 9, 
        Button = 10,
        RunBranch = 11,
        RunBranches = 12,
        ConsoleLog = 13,
    }
}
