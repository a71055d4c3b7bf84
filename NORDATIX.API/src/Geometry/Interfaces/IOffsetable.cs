/*
 * The shown implementations return a new element moved by vector times distance.
 */
namespace NORDATIX.API.Geometry.Interfaces;

public interface IOffsetable : IViewElement
{
    IOffsetable Offset(XYZ vector, double distance);
}
