/*
 * A polygon kept in one of two forms. A regular polygon is built from a center, radius, vertex
 * count and start angle. A point-based polygon is built from a vertex list, with Radius 0 and
 * Center the mean of its edge starts. Radius 0 switches GetArea and Scale to their point-based
 * paths. Offset and RotateAroundPoint both return point-based polygons, so a regular polygon loses
 * its radius and angle after either one.
 */
namespace NORDATIX.API.Geometry;

public class Polygon : Figure
{
    public XYZ Center { get; }
    public double Radius { get; }
    public int AngleCount { get; }
    public Plane Plane { get; set; }

    #region Static_Methods

    internal static Polygon Create(XYZ center, double radius, int angleCount, double angle)
    {
        var lines = CreatePolygon(center, radius, angleCount, angle);

        var plane = new Plane(center, lines[0].Start, lines[0].End);

        return new Polygon(center, angleCount, radius, lines, plane, angle);
    }

    internal static Polygon Create(IList<XYZ> points)
    {
        var lines = CreateLinesByPoints(points);

        // Needs at least three points, since the Plane takes the first three.
        var plane = new Plane(points[0], points[1], points[2]);

        return new Polygon(lines, plane);
    }

    #endregion

    /// <summary>
    /// Start angle of a regular polygon, reused by Scale; it stays 0 for point-based polygons.
    /// </summary>
    private double _angle;


    private Polygon(XYZ center, int angleCount, double radius, List<Line> lines, Plane plane, double angle) : base(
        lines)
    {
        Center = center;
        Radius = radius;
        AngleCount = angleCount;
        Plane = plane;
        _angle = angle;
    }

    private Polygon(List<Line> lines, Plane plane) : base(lines)
    {
        Center = CalculateCenter(lines.Select(x => x.Start));
        Plane = plane;
        Radius = 0;
        AngleCount = lines.Count;
    }


    public override Figure Offset(XYZ vector, double distance)
    {
        var lines = new List<Line>();
        for (var index = 0; index < Lines.Count; index++)
            lines.Add(Lines[index].Offset(vector, distance));

        var centers = lines.Select(x => x.Center).ToArray();
        // The plane runs through the first three edge midpoints, so at least three edges are
        // needed here.
        var plane = new Plane(centers[0], centers[1], centers[2]);

        return new Polygon(lines, plane);
    }

    public override Figure RotateAroundPoint(XYZ axis, XYZ point, double angle)
    {
        var lines = new List<Line>();
        foreach (var line in Lines)
            lines.Add(line.RotateAroundPoint(axis, point, angle));

        var centers = lines.Select(x => x.Center).ToArray();
        var plane = new Plane(centers[0], centers[1], centers[2]);

        return new Polygon(lines, plane);
    }

    public override double GetArea()
    {
        var sides = Lines.Count;

        if (Radius == 0)
        {
            // A point-based polygon, and every polygon after an offset or rotation: half the length
            // of the sum of its edges' cross products, the area of a planar polygon in any plane.
            double x = 0, y = 0, z = 0;
            foreach (var line in Lines)
            {
                x += line.Start.Y * line.End.Z - line.Start.Z * line.End.Y;
                y += line.Start.Z * line.End.X - line.Start.X * line.End.Z;
                z += line.Start.X * line.End.Y - line.Start.Y * line.End.X;
            }

            return Math.Sqrt(x * x + y * y + z * z) / 2;
        }

        // Regular polygon formula n·r²/2·sin(2π/n).
        return sides * Math.Pow(Radius, 2) / 2 * Math.Sin(2 * Math.PI / sides);
    }

    public override Figure Scale(double scale)
    {
        if (Radius == 0)
            return Create(GetPoints().Select(x => x * scale).ToList());

        return Create(Center, Radius * scale, AngleCount, _angle);
    }
}
