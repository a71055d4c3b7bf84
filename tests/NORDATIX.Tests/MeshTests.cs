using NORDATIX.API.Geometry;
using NORDATIX.Program.View3D.Models;
using Xunit;

namespace NORDATIX.Tests;

/// <summary>
/// Meshes for the 3D viewer: every vertex is six floats, its position and then (1, 1, 1).
/// </summary>
public class MeshTests
{
    private static XYZ P(double x, double y, double z = 0) => new XYZ(x, y, z);

    private static Figure Square(double z) => Polygon.Create(new[] { P(0, 0, z), P(1, 0, z), P(1, 1, z), P(0, 1, z) });

    [Fact]
    public void MeshCounts_FollowTheInput()
    {
        // A fan of n - 2 triangles, each with its own three vertices.
        var polygon = MeshGenerator.CreatePolygon(Square(0).GetPoints());
        Assert.Equal(2 * 3 * 6, polygon.Vertices.Length);
        Assert.Equal(Enumerable.Range(0, 6), polygon.Indices);

        // Both caps (2 triangles each) and four walls (2 triangles each).
        var extrusion = MeshGenerator.CreateExtrusion(new List<Figure> { Square(0), Square(300) });
        Assert.Equal(12 * 3 * 6, extrusion.Vertices.Length);
        Assert.Equal(Enumerable.Range(0, 36), extrusion.Indices);

        var sphere = MeshGenerator.GenerateSphere(2, 4, P(304.8, 609.6, 914.4));
        Assert.Equal(5 * 5 * 6, sphere.Vertices.Length);
        Assert.Equal(4 * 4 * 6, sphere.Indices.Length);
        Assert.Equal(new[] { 1d, 5d, 2d, 1d, 1d, 1d }, sphere.Vertices.Take(6).Select(v => Math.Round(v, 4)));
        // Vertex 5 is the first of the second ring, a quarter turn down from the top.
        Assert.Equal(new[] { 2.4142, 4.4142, 2d, 1d, 1d, 1d }, sphere.Vertices.Skip(5 * 6).Take(6).Select(v => Math.Round(v, 4)));

        // Millimetres become feet, with Y and Z swapped.
        var line = MeshGenerator.CreateLine(XYZ.Zero, P(304.8, 609.6, 914.4));
        Assert.Equal(new[] { 1d, 3d, 2d }, line.Vertices.Skip(6).Take(3).Select(v => Math.Round(v, 4)));
        Assert.Equal(new[] { 0, 1 }, line.Indices);

        var polyline = MeshGenerator.CreatePolyline(new[] { XYZ.Zero, P(304.8, 609.6, 914.4), P(0, 304.8) });
        Assert.Equal(3 * 6, polyline.Vertices.Length);
        Assert.Equal(new[] { 1d, 3d, 2d, 1d, 1d, 1d }, polyline.Vertices.Skip(6).Take(6).Select(v => Math.Round(v, 4)));

        // A 3 x 3 grid has four cells, each with its own four vertices and two triangles on them.
        var grid = Enumerable.Range(0, 9).Select(i => P(i % 3, i / 3)).ToArray();
        var surface = MeshGenerator.CreateSurface(grid, 3);
        Assert.Equal(4 * 4 * 6, surface.Vertices.Length);
        Assert.Equal(new[] { 4, 5, 6, 4, 6, 7 }, surface.Indices.Skip(6).Take(6));
        Assert.Equal(15, surface.Indices.Max());
    }
}
