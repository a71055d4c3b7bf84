/*
 * Exercises the geometry that node authors use: building figures, areas and perimeters, point
 * equality, offset, rotation and scale, plane angles, polyline length and NodeResult text. A
 * figure is built either as a regular shape from centre, radius, side count and rotation, or from
 * explicit points, and the Scale test shows the two kinds behave differently. Transforms return
 * new figures. The tests compare their centres and points either exactly or, after a rotation,
 * within the Near tolerance.
 */
using NORDATIX.API.Geometry;
using NORDATIX.API.Nodes;
using Xunit;

namespace NORDATIX.Tests;

/// <summary>
/// The geometry that node authors get through INVPData: figures, transforms, planes, results.
/// </summary>
public class GeometryTests
{
    private static XYZ P(double x, double y, double z = 0) => new XYZ(x, y, z);

    /// <summary>
    /// A square with corners at ±1, listed counterclockwise as seen from +Z: side 2, area 4,
    /// perimeter 8.
    /// </summary>
    private static Polygon Square() => Polygon.Create(new[] { P(1, 1), P(-1, 1), P(-1, -1), P(1, -1) });

    /// <summary>
    /// Rotations by multiples of π/2 leave floating-point residue in the coordinates, so points are
    /// compared by distance within 0.01.
    /// </summary>
    private static void Near(XYZ expected, XYZ actual)
    {
        Assert.True(expected.DistanceTo(actual) < 1e-2, $"expected {expected}, got {actual}");
    }

    [Fact]
    public void RegularPolygonAndCircle_AreaAndPerimeterFollowRadius()
    {
        // Four sides on a circumradius of 1 give a square of side √2, so the area is 2 and the
        // perimeter 4√2.
        var square = Polygon.Create(XYZ.Zero, 1, 4, 0);
        Assert.Equal(4, square.GetLines().Count());
        Assert.Equal(2, square.GetArea(), 9);
        Assert.Equal(4 * Math.Sqrt(2), square.Perimeter, 9);

        // At radius 2 the area πr² and the perimeter 2πr are both 4π.
        var circle = Circle.Create(P(5, 5), 2);
        Assert.Equal(Math.PI * 4, circle.GetArea(), 9);
        Assert.Equal(Math.PI * 4, circle.Perimeter, 9);
    }

    [Fact]
    public void PolygonFromPoints_IsClosedAndCentredOnItsPoints()
    {
        var square = Square();
        Assert.Equal(4, square.GetLines().Count());
        Assert.Equal(8, square.Perimeter, 9);
        Assert.Equal(XYZ.Zero, square.Center);
        Assert.Equal(XYZ.Zero, square.GetCenter());
        // Listing the corners counterclockwise gives the +Z normal.
        Assert.Equal(P(0, 0, 1), square.GetNormal());

        // Its area comes from its points, also once it is turned out of the XY plane.
        Assert.Equal(4, square.GetArea(), 9);
        // Turned 90° about the X axis, the square stands in the XZ plane and its area is still 4.
        Assert.Equal(4, square.RotateAroundPoint(XYZ.BasicX, XYZ.Zero, Math.PI / 2).GetArea(), 9);
    }

    [Fact]
    public void PointEquality_ComparesCoordinatesAndTakesNull()
    {
        // == compares coordinates rather than references, and a null on either side compares
        // without throwing.
        Assert.True(P(1, 2) == P(1, 2));
        Assert.False(P(1, 2) == null);
        Assert.True(P(1, 2) != null);
        Assert.True((XYZ)null == null);
    }

    [Fact]
    public void Offset_MovesEveryPointAndKeepsTheSource()
    {
        var square = Square();
        // The copy moves 3 along +Z while the source keeps its centre, so Offset returns a new
        // figure.
        var moved = square.Offset(XYZ.BasicZ, 3);
        Assert.Equal(P(0, 0, 3), moved.GetCenter());
        Assert.Equal(XYZ.Zero, square.GetCenter());

        var circle = (Circle)Circle.Create(XYZ.Zero, 1).Offset(XYZ.BasicX, 2);
        Assert.Equal(P(2, 0), circle.Center);

        // MoveToPoint carries the centre onto the point; onto the centre itself it gives an
        // unmoved copy.
        Assert.Equal(P(2, 3), square.MoveToPoint(P(2, 3)).GetCenter());
        var unmoved = square.MoveToPoint(XYZ.Zero);
        Assert.NotSame(square, unmoved);
        Assert.Equal(square.GetPoints(), unmoved.GetPoints());
    }

    [Fact]
    public void Rotate_TurnsAroundThePointCounterclockwise()
    {
        // Relative to (1,0) the ends are (1,0) and (2,0); a counterclockwise quarter turn takes
        // them to (0,1) and (0,2), which gives (1,1) and (1,2).
        var line = new Line(P(2, 0), P(3, 0)).RotateAroundPoint(XYZ.BasicZ, P(1, 0), Math.PI / 2);
        Near(P(1, 1), line.Start);
        Near(P(1, 2), line.End);

        // A zero angle leaves the point exactly where it was, with no residue.
        var unturned = new Line(P(2, 0), P(3, 0)).RotateAroundPoint(XYZ.BasicZ, P(1, 0), 0);
        Assert.Equal(P(2, 0), unturned.Start);

        // Turning (1,0) by 30° about Z gives (cos 30°, sin 30°), which is (√3/2, 0.5).
        var turned = XYZ.RotateAroundAxis(P(1, 0), XYZ.BasicZ, Math.PI / 6);
        Assert.Equal(Math.Sqrt(3) / 2, turned.X, 9);
        Assert.Equal(0.5, turned.Y, 9);

        // A half turn about the origin sends the centre (2,0) to (-2,0).
        var circle = (Circle)Circle.Create(P(2, 0), 1).RotateAroundPoint(XYZ.BasicZ, XYZ.Zero, Math.PI);
        Near(P(-2, 0), circle.Center);
    }

    [Fact]
    public void Scale_RegularFiguresAboutTheirCentre_PointPolygonsAboutTheOrigin()
    {
        // A regular figure keeps its centre and doubles its radius, and a square on radius 2 has
        // area 2r², which is 8.
        var polygon = (Polygon)Polygon.Create(P(10, 0), 1, 4, 0).Scale(2);
        Assert.Equal(2, polygon.Radius);
        Assert.Equal(P(10, 0), polygon.Center);
        Assert.Equal(8, polygon.GetArea(), 9);

        var circle = (Circle)Circle.Create(P(10, 0), 1).Scale(3);
        Assert.Equal(3, circle.Radius);
        Assert.Equal(P(10, 0), circle.Center);

        // A point polygon scales about the origin: corners from 1 to 3 become 2 to 6, so the
        // centre is (4,4), the side 4 and the perimeter 16.
        var square = Polygon.Create(new[] { P(1, 1), P(3, 1), P(3, 3), P(1, 3) }).Scale(2);
        Assert.Equal(P(4, 4), square.GetCenter());
        Assert.Equal(16, square.Perimeter, 9);

        // The line also scales about the origin, so (1,0) moves to (2,0).
        var line = new Line(P(1, 0), P(2, 0)).Scale(2);
        Assert.Equal(P(2, 0), line.Start);
    }

    [Fact]
    public void PlaneAngle_IsTheAngleBetweenTheNormals()
    {
        // AngleTo returns degrees.
        Assert.Equal(0, Plane.GetXY().AngleTo(Plane.GetXY()), 9);
        Assert.Equal(90, Plane.GetXY().AngleTo(Plane.GetYZ()), 9);
        Assert.Equal(90, Plane.GetXY().AngleTo(Plane.GetXZ()), 9);
        // A plane given BasicY before BasicX still lies in XY, and its angle to XY is 0.
        Assert.Equal(0, Plane.GetXY().AngleTo(new Plane(XYZ.Zero, XYZ.BasicY, XYZ.BasicX)), 9);

        // A plane that lines up with no axis has angle 0 to itself.
        var tilted = new Plane(XYZ.Zero, P(1, 1), P(0, 1, 1));
        Assert.Equal(0, tilted.AngleTo(tilted), 9);
    }

    [Fact]
    public void PolylineLength_SumsItsSegmentsWithoutClosing()
    {
        // The segments are 3 and 4 long; a closing segment would add 5, so a length of 7 shows
        // that the polyline stays open.
        var polyline = new Polyline(new[] { P(0, 0), P(3, 0), P(3, 4) });
        Assert.Equal(2, polyline.GetLines().Count());
        Assert.Equal(7, polyline.GetLength(), 9);
    }

    [Fact]
    public void NodeResultText_ListsSequencesOneItemALine()
    {
        // Each list item is followed by a newline, the last one included; a scalar is its own
        // text, a null value gives null text, and Name is the value's type name.
        Assert.Equal("1\na\n", new NodeResult(new List<object> { 1, "a" }).ToString());
        Assert.Equal("abc", new NodeResult("abc").ToString());
        Assert.Equal("2.5", new NodeResult(2.5).ToString());
        Assert.Null(new NodeResult(null).ToString());
        Assert.Equal("Double", new NodeResult(2.5).Name);
    }
}
