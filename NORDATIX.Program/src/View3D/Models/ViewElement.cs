/*
 * Enumerates element kinds and line display kinds for the 3D view.
 */
namespace NORDATIX.Program.View3D.Models
{
    internal enum ElementType { Point = 0, Line = 1, Plan = 2 }
    internal enum LineViewType { Common = 0, Help = 1, AxisX = 2, AxisY = 3, AxisZ = 4, Edge = 5 }
}
