/*
 * Enumerates the node space's modes: work area, inputs and user UI.
 */
namespace NORDATIX.Program.Models
{
    internal enum NodeSpaceMode { Work = 0, Inputs = 1, UserUI = 2 };
}
