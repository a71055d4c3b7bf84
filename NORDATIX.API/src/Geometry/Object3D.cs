/*
 * Holds only a fresh Guid and a volume passed in; it stores no geometry.
 */
using NORDATIX.API.Geometry.Interfaces;

namespace NORDATIX.API.Geometry;

public class Object3D : IViewElement
{
    public Guid Id { get; }
    public double Volume { get; }

    public Object3D(double volume)
    {
        Id = Guid.NewGuid();
        Volume = volume;
    }
}
