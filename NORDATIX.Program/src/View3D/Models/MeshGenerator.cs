/*
 * Turns model points into flat vertex and index arrays for drawing, six floats per vertex
 * (position, then colour), with the colour always white. Every point first passes through
 * Camera.ConvertPoint, which scales it and swaps Y and Z into the view frame. Polygons, cubes and
 * extrusions are built from separate three-vertex triangles whose arrays are concatenated, so no
 * vertex is shared and the merged index list just counts up from zero. Spheres share vertices
 * across a latitude-longitude grid, and surfaces emit four vertices per grid cell.
 */
using NORDATIX.API.Geometry;
using OpenTK;
using System;
using System.Collections.Generic;
using System.Linq;

namespace NORDATIX.Program.View3D.Models
{
    /// <summary>
    /// Генератор сетки для рисовальщика примитивов
    /// подразумевает, что 6 частей = точка (<see cref="Vector3.X"/>, <see cref="Vector3.Y"/>, <see cref="Vector3.Z"/>, r, g, b)
    /// </summary>
    internal static class MeshGenerator
    {
        /// <summary>
        /// Floats per vertex in every mesh: position x, y, z, then colour r, g, b.
        /// </summary>
        public const int MESH_DATA_LINE_LENGTH = 6;

        #region ConcretePrimitives

        /// <summary>
        /// Splits the outline into a fan of triangles from its first point and merges them.
        /// Example: points p0..p4 give (p0,p1,p2), (p0,p2,p3), (p0,p3,p4), so 9 vertices, 54 floats
        /// and indices 0 to 8. The fan covers the outline only when each such triangle lies inside
        /// it, as for convex outlines.
        /// </summary>
        public static MeshData CreatePolygon(IEnumerable<XYZ> points)
        {
            List<List<XYZ>> triangles = FindTriangles(points.ToList());

            var meshDatas = new List<MeshData>();
            foreach (var triangle in triangles)
            {
                var meshData = CreateTriangle(triangle[0], triangle[1], triangle[2]);
                meshDatas.Add(meshData);
            }

            var vertices = meshDatas.SelectMany(x => x.Vertices).ToArray();

            var indices = new int[meshDatas.Count * 3];
            var index = 0;
            foreach (var meshData in meshDatas)
            {
                foreach (var meshDataIndex in meshData.Indices)
                {
                    // Vertices were concatenated in the same triangle order, so the n-th index
                    // points at the n-th vertex; the triangle-local 0, 1 or 2 is replaced by this
                    // running count.
                    indices[index] = index;
                    index++;
                }
            }

            return new MeshData { Vertices = vertices, Indices = indices };
        }

        /// <summary>
        /// Расчленяем полигон на треугольники
        /// </summary>
        private static List<List<XYZ>> FindTriangles(List<XYZ> polygonPoints)
        {
            var triangles = new List<List<XYZ>>();
            // Empty input and one or two points throw ArgumentException before any triangle is
            // made.
            if (polygonPoints.Count < 3)
            {
                throw new ArgumentException("Полигон должен содержать как минимум три точки");
            }
            else if (polygonPoints.Count == 3)
            {
                return new List<List<XYZ>> { polygonPoints };
            }
            else
            {
                var pivot = polygonPoints[0];

                // n points give n - 2 triangles, each pairing the pivot with one further edge of
                // the outline.
                for (int i = 1; i < polygonPoints.Count - 1; i++)
                {
                    var xyz1 = polygonPoints[i];
                    var xyz2 = polygonPoints[i + 1];
                    var triangle = new List<XYZ>
                    {
                        pivot,
                        xyz1,
                        xyz2
                    };
                    triangles.Add(triangle);
                }
                return triangles;
            }
        }
        private static MeshData CreateTriangle(XYZ p1, XYZ p2, XYZ p3)
        {
            var XYZPoints = new List<XYZ> { p1, p2, p3 }.Select(Camera.ConvertPoint).ToArray();

            var p1_V3 = XYZPoints[0];
            var p2_V3 = XYZPoints[1];
            var p3_V3 = XYZPoints[2];

            float r = 1;
            float g = 1;
            float b = 1;

            var vertices = new float[]
            {
                // Позиция                 // Цвет
                p1_V3.X, p1_V3.Y, p1_V3.Z, r, g, b,
                p2_V3.X, p2_V3.Y, p2_V3.Z, r, g, b,
                p3_V3.X, p3_V3.Y, p3_V3.Z, r, g, b,
            };
            var indices = new int[]
            {
                0, 1, 2,
            };
            return new MeshData { Vertices = vertices, Indices = indices };
        }
        /// <summary>
        /// Corners sit radius away from center on each model axis, so the edge is twice radius. In
        /// each xyzABC name, A, B and C are the X, Y and Z offsets, 0 for minus radius and 1 for
        /// plus. The result has 12 triangles, 36 vertices and indices 0 to 35.
        /// </summary>
        public static MeshData GenerateCube(double radius, XYZ center)
        {
            var xyz000 = new XYZ(center.X - radius, center.Y - radius, center.Z - radius);
            var xyz001 = new XYZ(center.X - radius, center.Y - radius, center.Z + radius);
            var xyz010 = new XYZ(center.X - radius, center.Y + radius, center.Z - radius);
            var xyz011 = new XYZ(center.X - radius, center.Y + radius, center.Z + radius);
            var xyz110 = new XYZ(center.X + radius, center.Y + radius, center.Z - radius);
            var xyz111 = new XYZ(center.X + radius, center.Y + radius, center.Z + radius);
            var xyz100 = new XYZ(center.X + radius, center.Y - radius, center.Z - radius);
            var xyz101 = new XYZ(center.X + radius, center.Y - radius, center.Z + radius);


            // Two triangles per face, in pairs: Z minimum, Z maximum, X minimum, Y maximum, X
            // maximum, Y minimum, named in model axes before the Y and Z swap.
            var triangle1 = CreateTriangle(xyz000, xyz010, xyz110);
            var triangle2 = CreateTriangle(xyz000, xyz100, xyz110);
            var triangle3 = CreateTriangle(xyz001, xyz011, xyz111);
            var triangle4 = CreateTriangle(xyz001, xyz101, xyz111);
            var triangle5 = CreateTriangle(xyz000, xyz010, xyz011);
            var triangle6 = CreateTriangle(xyz000, xyz001, xyz011);
            var triangle7 = CreateTriangle(xyz010, xyz110, xyz111);
            var triangle8 = CreateTriangle(xyz010, xyz011, xyz111);
            var triangle9 = CreateTriangle(xyz110, xyz100, xyz101);
            var triangle10 = CreateTriangle(xyz110, xyz111, xyz101);
            var triangle11 = CreateTriangle(xyz000, xyz100, xyz101);
            var triangle12 = CreateTriangle(xyz000, xyz001, xyz101);

            var meshDatas = new List<MeshData>
            {
                triangle1, triangle2, triangle3, triangle4, triangle5, triangle6, triangle7, triangle8, triangle9, triangle10, triangle11, triangle12
            };

            var vertices = meshDatas.SelectMany(x => x.Vertices).ToArray();

            var indices = new int[meshDatas.Count * 3];
            var index = 0;
            foreach (var meshData in meshDatas)
            {
                foreach (var meshDataIndex in meshData.Indices)
                {
                    indices[index] = index;
                    index++;
                }
            }

            return new MeshData { Vertices = vertices, Indices = indices };
        }
        public static MeshData GenerateSphere(float radius, int segments, XYZ center)
        {
            // (segments+1)² vertices, because the j = segments column repeats j = 0 to close the
            // seam. Each vertex has six floats, as CreateTriangle writes them. For example,
            // segments = 4 gives 25 vertices, 150 floats and 96 indices.
            var vertices = new float[(segments + 1) * (segments + 1) * MESH_DATA_LINE_LENGTH];
            var indices = new int[segments * segments * 6];

            // Only the centre is converted; radius is added to view coordinates unscaled, so it is
            // taken in view units.
            var centerVector = Camera.ConvertPoint(center);

            // Генерация вершин
            for (int i = 0; i <= segments; i++)
            {
                // theta runs from 0 to pi and y uses its cosine, so ring 0 sits at +radius on the
                // view Y axis and the last ring at -radius.
                float theta = i / (float)segments * MathHelper.Pi;
                for (int j = 0; j <= segments; j++)
                {
                    float phi = j / (float)segments * MathHelper.Pi * 2;
                    int index = (i * (segments + 1) + j) * MESH_DATA_LINE_LENGTH;
                    float x = radius * (float)Math.Sin(theta) * (float)Math.Cos(phi) + centerVector.X;
                    float y = radius * (float)Math.Cos(theta) + centerVector.Y;
                    float z = radius * (float)Math.Sin(theta) * (float)Math.Sin(phi) + centerVector.Z;

                    vertices[index] = x;
                    vertices[index + 1] = y;
                    vertices[index + 2] = z;
                    vertices[index + 3] = 1;
                    vertices[index + 4] = 1;
                    vertices[index + 5] = 1;
                }
            }

            // Генерация индексов для треугольников
            int k = 0;
            for (int i = 0; i < segments; i++)
            {
                for (int j = 0; j < segments; j++)
                {
                    // first is the cell's vertex on ring i; adding segments + 1 reaches the same
                    // column on ring i + 1. Example: segments = 4, i = 1, j = 2 gives first = 7
                    // and triangles (7, 8, 12) and (8, 13, 12).
                    int first = (i * (segments + 1)) + j;
                    indices[k++] = first;
                    indices[k++] = first + 1;
                    indices[k++] = first + segments + 1;
                    indices[k++] = first + 1;
                    indices[k++] = first + segments + 2;
                    indices[k++] = first + segments + 1;
                }
            }

            return new MeshData { Vertices = vertices, Indices = indices };
        }
        public static MeshData CreateLine(XYZ start, XYZ end)
        {
            var start_V3 = Camera.ConvertPoint(start);
            var end_V3 = Camera.ConvertPoint(end);

            float r = 1;
            float g = 1;
            float b = 1;

            var vertices = new float[]
            {
                // Позиция                     // Цвет
                start_V3.X, start_V3.Y, start_V3.Z, r, g, b,
                end_V3.X, end_V3.Y, end_V3.Z, r, g, b,
            };
            var indices = new int[]
            {
                0, 1,
            };
            return new MeshData { Vertices = vertices, Indices = indices };
        }
        /// <summary>
        /// One vertex per point in the given order, index i for point i; empty input yields empty
        /// arrays.
        /// </summary>
        public static MeshData CreatePolyline(IEnumerable<XYZ> points)
        {
            var vertices = new List<float>();
            var indices = new List<int>();
            var pointsToUse = points.ToList();

            for (int i = 0; i < pointsToUse.Count; i++)
            {
                var point = Camera.ConvertPoint(pointsToUse[i]);
                vertices.Add(point.X);
                vertices.Add(point.Y);
                vertices.Add(point.Z);
                vertices.Add(1);
                vertices.Add(1);
                vertices.Add(1);

                indices.Add(i);
            }

            var verticesArray = vertices.ToArray();
            var indicesArray = indices.ToArray();

            return new MeshData { Vertices = verticesArray, Indices = indicesArray };
        }
        /// <summary>
        /// Reads points as a square grid and gives each of the (width - 1)² cells two triangles
        /// over four vertices of its own. Example: width = 3 gives 4 cells, 16 vertices, 24
        /// indices; width below 2 gives empty arrays. AddVertex takes its row length from the
        /// square root of points.Length, so the array should hold width × width points.
        /// </summary>
        public static MeshData CreateSurface(XYZ[] points, int width)
        {
            var vertices = new List<float>();
            var indices = new List<int>();

            for (int x = 0; x < width - 1; x++)
            {
                for (int y = 0; y < width - 1; y++)
                {
                    AddVertex(vertices, points, y, x);
                    AddVertex(vertices, points, y + 1, x);
                    AddVertex(vertices, points, y + 1, x + 1);
                    AddVertex(vertices, points, y, x + 1);

                    // Each cell's two triangles use its own four vertices, added just above.
                    int index = (x * (width - 1) + y) * 4;
                    // Triangles (0, 1, 2) and (0, 2, 3) split the cell along the diagonal between
                    // its first and third added corners. Example: width = 3, x = 1, y = 0 gives a
                    // base of 8.
                    indices.Add(index);
                    indices.Add(index + 1);
                    indices.Add(index + 2);

                    indices.Add(index);
                    indices.Add(index + 2);
                    indices.Add(index + 3);
                }
            }
            var verticesArray = vertices.ToArray();
            var indicesArray = indices.ToArray();

            return new MeshData { Vertices = verticesArray, Indices = indicesArray };
        }
        /// <summary>
        /// The first and last profiles are capped as fan polygons, and each consecutive pair is
        /// joined by quads split into two triangles. Consecutive profiles must list matching points
        /// in the same order, and the next needs at least as many points as the current, or
        /// XYZs2[j] is out of range. An empty list makes First throw InvalidOperationException.
        /// </summary>
        public static MeshData CreateExtrusion(List<Figure> profiles)
        {
            var meshDatas = new List<MeshData>();

            // Обработка верха и низа
            meshDatas.Add(CreatePolygon(profiles.First().GetPoints()));
            meshDatas.Add(CreatePolygon(profiles.Last().GetPoints()));

            // Построение граней
            for (int i = 1; i < profiles.Count; i++)
            {
                Figure currentProfile = profiles[i - 1];
                Figure nextProfile = profiles[i];

                var XYZs1 = currentProfile.GetPoints().ToList();
                var XYZs2 = nextProfile.GetPoints().ToList();

                // Passing v0, v2, v3, v1 keeps the quad's corners in ring order, so
                // CreatePolygon's fan splits it along the v0-v3 diagonal.
                for (int j = 1; j < XYZs1.Count; j++)
                {
                    XYZ v0 = XYZs1[j - 1];
                    XYZ v1 = XYZs1[j];
                    XYZ v2 = XYZs2[j - 1];
                    XYZ v3 = XYZs2[j];
                    var polygon = CreatePolygon(new XYZ[] { v0, v2, v3, v1 });
                    meshDatas.Add(polygon);
                }

                // The loop above skips the edge from the last point back to the first; this quad
                // closes the wall. Example: two 4-point profiles give two-triangle caps and four
                // side quads, 12 triangles and 36 indices.
                var meshData = CreatePolygon(new[] { XYZs1.First(), XYZs2.First(), XYZs2.Last(), XYZs1.Last() });
                meshDatas.Add(meshData);
            }


            var vertices = meshDatas.SelectMany(x => x.Vertices).ToArray();

            var indices = new List<int>();
            var index = 0;
            foreach (var meshData in meshDatas)
            {
                foreach (var meshDataIndex in meshData.Indices)
                {
                    indices.Add(index);
                    index++;
                }
            }

            return new MeshData { Vertices = vertices, Indices = indices.ToArray() };
        }

        /// <summary>
        /// Row stride is the truncated square root of the array length; x picks the column, y the
        /// row. Example: 9 points, x = 2, y = 1 gives index 5.
        /// </summary>
        private static void AddVertex(List<float> verticesList, XYZ[] points, int x, int y)
        {
            var index = y * (int)Math.Sqrt(points.Length) + x;
            var point = Camera.ConvertPoint(points[index]);
            verticesList.Add(point.X);
            verticesList.Add(point.Y);
            verticesList.Add(point.Z);
            verticesList.Add(1);
            verticesList.Add(1);
            verticesList.Add(1);
        }

        #endregion

    }
}
