/*
 * Builds a solid between consecutive profile outlines and, alongside it, the list of its visible
 * edges. ExtrusionWithEdges3D combines the shaded solid with one black edge line per collected
 * edge. ViewRenderBase draws these in list order, solid first, and picks the nearest hit among
 * them.
 */
using NORDATIX.API.Geometry;
using NORDATIX.API.Geometry.Interfaces;
using NORDATIX.Program.View3D.Models.Shaders;
using OpenTK.Graphics.OpenGL;
using System;
using System.Collections.Generic;
using System.Linq;

namespace NORDATIX.Program.View3D.Models.Elements
{
    /// <summary>
    /// Экструзия
    /// </summary>
    internal partial class Extrusion3D : ElementView3D
    {
        public List<Figure> Profiles { get; private set; } = new List<Figure>();

        /// <summary>
        /// Поперечные рёбра фигур
        /// </summary>
        public List<Line> Edges { get; private set; } = new List<Line>();

        public Extrusion3D(
            Guid id,
            List<Figure> profiles,
            XYZ viewPoint,
            ICamera camera,
            ShaderFactory shaderFactory)
            : base(id, viewPoint, PrimitiveType.Triangles, MeshGenerator.CreateExtrusion(profiles), ShaderFactory.PLACE_ELEMENT_SHADER_NAME, shaderFactory.ExtrusionColor, camera, shaderFactory)
        {
            // Profiles is assigned after the base constructor has already built the mesh from the
            // same list.
            Profiles = profiles;
            CollectEdges(profiles);
        }

        /// <summary>
        /// Собрать рёбра фигур
        /// </summary>
        private void CollectEdges(List<Figure> profiles)
        {
            // Each adjacent pair adds both outlines and one connecting line per point index. For
            // two profiles of four points each, that gives four connecting lines. With three
            // profiles, the middle outline is added for both pairs.
            for (int i = 1; i < profiles.Count; i++)
            {
                Figure face1 = profiles[i - 1];
                Figure face2 = profiles[i];
                Edges.AddRange(face1.GetLines());
                Edges.AddRange(face2.GetLines());

                var points1 = face1.GetPoints().ToList();
                var points2 = face2.GetPoints().ToList();
                for (int j = 0; j < points1.Count; j++)
                {
                    // Points are paired by index, so both profiles must list corresponding points
                    // in the same order; a shorter second profile throws
                    // ArgumentOutOfRangeException.
                    var line = new Line(points1[j], points2[j]);
                    Edges.Add(line);
                }
            }
        }
    }

    /// <summary>
    /// Тело с линиями
    /// </summary>
    internal class ExtrusionWithEdges3D : ViewRenderBase
    {
        public ExtrusionWithEdges3D(
            Guid id,
            List<Figure> profiles,
            XYZ viewPoint,
            ICamera camera,
            ShaderFactory shaderFactory)
            : base(id, viewPoint)
        {
            var extrusion = new Extrusion3D(id, profiles, viewPoint, camera, shaderFactory);
            Elements.Add(extrusion);

            foreach (var edge in extrusion.Edges)
            {
                // Edge lines get the fixed black edge color and width 2.
                var line = ViewElementFactory.Create3DViewLine(edge, LineViewType.Edge, camera, shaderFactory);
                Elements.Add(line);
            }
        }
    }
}
