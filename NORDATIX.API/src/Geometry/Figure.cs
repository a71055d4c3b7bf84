/*
 * Base for closed figures held as a list of edge Lines, each figure with its own new Guid. The
 * static helpers turn a center and radius, or a point list, into a closed edge list that
 * subclasses pass to the constructor. Vertex queries collect edge endpoints or sampled points and
 * order them with XYZ.SortPointsClockwise around their mean. GetCenter, MoveToPoint and GetNormal
 * build on those queries. The explicit interface members forward to the typed transforms.
 */
using NORDATIX.API.Geometry.Interfaces;

namespace NORDATIX.API.Geometry;

public abstract class Figure : IViewElement, IOffsetable, IRotatable, IScalable
{
    public Guid Id { get; }
    public bool WithSurface { get; set; }

    public abstract double GetArea();
    public virtual double Perimeter => Lines.Sum(l => l.Length);
    public abstract Figure Offset(XYZ vector, double distance);
    public abstract Figure RotateAroundPoint(XYZ axis, XYZ point, double angle);
    public abstract Figure Scale(double scale);

    protected List<Line> Lines { get; }


    public IEnumerable<Line> GetLines() => Lines;
    public IEnumerable<XYZ> GetPoints()
    {
        // Each edge adds both of its endpoints, so every vertex appears twice before Distinct.
        var points = Lines.SelectMany(x => new[] {x.Start, x.End}).Distinct();

        return XYZ.SortPointsClockwise(points, CalculateCenter(points));
    }

    public IEnumerable<XYZ> GetPoints(double param)
    {
        var points = new List<XYZ>();
        // With param 0.25, p takes the values 0, 0.25, 0.5 and 0.75, so a square yields four
        // points per edge and sixteen in all; no edge is sampled at its end.
        for (var p = 0d; p < 1; p += param)
        {
            var pointsParam = Lines.Select(x => x.GetPointOn(p));
            points.AddRange(pointsParam);
        }

        points = XYZ.SortPointsClockwise(points, CalculateCenter(points));
        return points;
    }

    public Figure(List<Line> lines)
    {
        Id = Guid.NewGuid();
        Lines = lines;
    }


    #region Interfaces_Impl

    IOffsetable IOffsetable.Offset(XYZ vector, double distance)
    {
        return Offset(vector, distance);
    }

    IRotatable IRotatable.RotateAroundPoint(XYZ axis, XYZ point, double angle) =>
        RotateAroundPoint(axis, point, angle);

    #endregion


    #region Static_Methods

    /// <summary>
    /// For sides 4, radius 1, rotation 0 and center at the origin, the points are about (1,0),
    /// (0,1), (−1,0) and (0,−1) at center.Z, giving four edges.
    /// </summary>
    protected static List<Line> CreatePolygon(XYZ center, double radius, int sides, double rotation = 0)
    {
        var points = new List<XYZ>();
        var angle = 2 * Math.PI / sides;
        for (var a = rotation; a < 2 * Math.PI + rotation; a += angle)
        {
            var point = new XYZ(center.X + radius * Math.Cos(a),
                center.Y + radius * Math.Sin(a), center.Z);

            points.Add(point);
        }

        return CreateLinesByPoints(points);
    }

    /// <summary>
    /// n points give n−1 edges plus one closing edge. A single point gives one zero-length edge,
    /// and an empty list throws at points[^1].
    /// </summary>
    protected static List<Line> CreateLinesByPoints(IList<XYZ> points)
    {
        var lines = new List<Line>();
        for (var p = 1; p < points.Count; p++)
        {
            var startPoint = points[p - 1];
            var endPoint = points[p];
            var line = new Line(startPoint, endPoint);
            lines.Add(line);
        }

        var closingLine = new Line(points[^1], points[0]);
        lines.Add(closingLine);

        return lines;
    }

    /// <summary>
    /// Plain mean of the points. The sequence is walked once in the loop and again by each Count();
    /// an empty one gives 0/0, so every coordinate is NaN.
    /// </summary>
    public static XYZ CalculateCenter(IEnumerable<XYZ> points)
    {
        var centerX = 0d;
        var centerY = 0d;
        var centerZ = 0d;

        foreach (var point in points)
        {
            centerX += point.X;
            centerY += point.Y;
            centerZ += point.Z;
        }

        var x = centerX / points.Count();
        var y = centerY / points.Count();
        var z = centerZ / points.Count();
        return new XYZ(x, y, z);
    }

    #endregion


    #region Public_Methods

    public XYZ GetCenter()
    {
        var points = GetPoints();

        return CalculateCenter(points);
    }

    /// <summary>
    /// Moves by the full distance from the vertex centroid to newBasePoint along the unit
    /// direction. A move onto the centroid itself has no direction and gives an unmoved copy.
    /// </summary>
    public Figure MoveToPoint(XYZ newBasePoint)
    {
        var vector = new Line(GetCenter(), newBasePoint);
        if (vector.Length == 0)
        {
            return Offset(XYZ.Zero, 0);
        }

        return Offset(vector.Vector, vector.Length);
    }

    /// <summary>
    /// Cross product of the vectors from the centroid to the first two sorted vertices. It needs
    /// two points and is zero when those vectors are parallel.
    /// </summary>
    public XYZ GetNormal()
    {
        var center = GetCenter();
        var points = GetPoints().ToArray();

        var a = points[0];
        var b = points[1];

        var xNv = (a.Y - center.Y) * (b.Z - center.Z) - (b.Y - center.Y) * (a.Z - center.Z);
        var yNv = (a.Z - center.Z) * (b.X - center.X) - (b.Z - center.Z) * (a.X - center.X);
        var zNv = (a.X - center.X) * (b.Y - center.Y) - (b.X - center.X) * (a.Y - center.Y);

        var normal = new XYZ(xNv, yNv, zNv);
        normal.Normalize();
        return normal;
    }

    #endregion

    IScalable IScalable.Scale(double scale) => Scale(scale);
}
