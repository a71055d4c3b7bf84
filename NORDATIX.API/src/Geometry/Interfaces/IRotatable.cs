/*
 * Rotation by an angle about an axis through a point, returning the rotated element.
 */
namespace NORDATIX.API.Geometry.Interfaces;

public interface IRotatable : IViewElement
{
    IRotatable RotateAroundPoint(XYZ axis, XYZ point, double angle);
}
