/*
 * Scale returns a resized element; the shown implementations build new instances.
 */
namespace NORDATIX.API.Geometry.Interfaces;

public interface IScalable : IViewElement
{
    IScalable Scale(double scale);
}
