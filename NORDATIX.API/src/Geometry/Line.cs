/*
 * A segment whose length, unit direction and midpoint are computed once in the constructor.
 * Offset, rotation and scaling each return a new Line with a new Id. Figures and polylines build
 * their edges from these lines.
 */
using NORDATIX.API.Geometry.Interfaces;

namespace NORDATIX.API.Geometry;

public class Line : IViewElement, IOffsetable, IRotatable, IScalable
{
    public Guid Id { get; }
    public XYZ Start { get; }
    public XYZ End { get; }

    public double Length { get; }
    public XYZ Vector { get; }
    public XYZ Center { get; }

    internal Line(XYZ start, XYZ end)
    {
        Id = Guid.NewGuid();
        Start = start;
        End = end;
        // Length must be set before GetVector divides by it.
        Length = GetLength();
        Vector = GetVector();
        // For (0,0,0) to (3,4,0): Length 5, Vector (0.6,0.8,0), Center (1.5,2,0).
        Center = (Start + End) / 2;
    }


    public Line Offset(XYZ vector, double distance)
    {
        var newStart = Start + vector * distance;
        var newEnd = End + vector * distance;

        return new Line(newStart, newEnd);
    }

    IOffsetable IOffsetable.Offset(XYZ vector, double distance) => Offset(vector, distance);

    public Line RotateAroundPoint(XYZ axis, XYZ point, double angle)
    {
        // Apply rotation to each vertex
        var v1 = XYZ.RotateAroundAxis(Start - point, axis, angle);
        var newStart = point + v1;

        var v2 = XYZ.RotateAroundAxis(End - point, axis, angle);
        var newEnd = point + v2;

        return new Line(newStart, newEnd);
    }

    IRotatable IRotatable.RotateAroundPoint(XYZ axis, XYZ point, double angle) =>
        RotateAroundPoint(axis, point, angle);

    private double GetLength()
    {
        var xyz = End - Start;
        var x = Math.Pow(xyz.X, 2);
        var y = Math.Pow(xyz.Y, 2);
        var z = Math.Pow(xyz.Z, 2);

        return Math.Sqrt(x + y + z);
    }

    private XYZ GetVector()
    {
        return (End - Start) / Length;
    }

    public XYZ GetPointOn(double parameter)
    {
        // Vector times Length restores End − Start, so 0 gives Start and 1 gives End; 0.5 on the
        // example above gives (1.5,2,0).
        return Start + (Vector * Length) * parameter;
    }

    /// <summary>
    /// Multiplies both endpoints by scale rather than scaling about Center.
    /// </summary>
    public Line Scale(double scale) => new Line(Start * scale, End * scale);

    IScalable IScalable.Scale(double scale) => Scale(scale);
}
