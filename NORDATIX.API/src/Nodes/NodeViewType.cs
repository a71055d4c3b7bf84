/*
 * Seven named view modes with default numbering, Default being zero.
 */
namespace NORDATIX.API.Nodes;

public enum NodeViewType
{
    Default,
    Data,
    ThreeD,
    Modifier,
    Simple,
    NoResults,
    Hide,
}
