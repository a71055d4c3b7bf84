/*
 * A circle kept as an exact center and radius plus a 360-edge polygon that traces its outline.
 * Area and perimeter use the exact radius formulas, not the edges. Offset and Scale rebuild the
 * whole circle from a center and radius. Rotation keeps the rotated edges and takes the new center
 * as the mean of their midpoints.
 */
namespace NORDATIX.API.Geometry;

public class Circle : Figure
{
    public XYZ Center { get; }
    public double Radius { get; }

    private Circle(XYZ center, List<Line> lines, double radius) : base(lines)
    {
        Center = center;
        Radius = radius;
    }


    #region Static_Methods

    internal static Circle Create(XYZ center, double radius)
    {
        var lines = CreatePolygon(center, radius, 360);

        return new Circle(center, lines, radius);
    }

    #endregion

    public override double GetArea() => Math.PI * Math.Pow(Radius, 2);

    public override Figure Offset(XYZ vector, double distance)
    {
        var newCenter = Center + vector * distance;

        return Create(newCenter, Radius);
    }

    public override Figure RotateAroundPoint(XYZ axis, XYZ point, double angle)
    {
        var lines = new List<Line>();
        foreach (var line in Lines)
            lines.Add(line.RotateAroundPoint(axis, point, angle));

        var centers = lines.Select(x => x.Center).ToArray();

        return new Circle(CalculateCenter(centers), lines, Radius);
    }

    public override double Perimeter => 2 * Math.PI * Radius;

    public override Figure Scale(double scale)
    {
        return Create(Center, Radius * scale);
    }
}
