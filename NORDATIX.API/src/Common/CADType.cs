/*
 * Identifies a CAD host, with None and Any as the non-specific choices.
 */
namespace NORDATIX.API.Common;

public enum CADType
{
    None,
    Revit,
    Nanocad,
    Renga,
    Any,
    Rhino
}
