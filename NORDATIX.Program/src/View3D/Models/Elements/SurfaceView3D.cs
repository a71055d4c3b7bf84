/*
 * Fills a surface through given points, with help-line coloring and the points' center as hit-test
 * point.
 */
using NORDATIX.API.Geometry;
using NORDATIX.API.Geometry.Interfaces;
using NORDATIX.Program.View3D.Models.Shaders;
using OpenTK.Graphics.OpenGL;
using System;

namespace NORDATIX.Program.View3D.Models.Elements
{
    /// <summary>
    /// Поверхность
    /// </summary>
    internal class SurfaceView3D : ElementView3D
    {
        /// <summary>
        /// The parent's id is reused, so the surface shares identity with its owning figure.
        /// </summary>
        public SurfaceView3D(
            Guid parentId,
            XYZ[] points,
            bool isPolygon,
            ICamera camera,
            ShaderFactory shaderFactory)
            : base(parentId, Figure.CalculateCenter(points), GetPrimitiveType(points, isPolygon), MeshGenerator.CreatePolygon(points), ShaderFactory.PLACE_ELEMENT_SHADER_NAME, shaderFactory.GetLineColor(LineViewType.Help, camera), camera, shaderFactory)
        {
        }

        /// <summary>
        /// Three points form one triangle. For four points, a fan gives triangles (0,1,2) and
        /// (0,2,3), fitting a convex outline listed around its edge; a strip gives (0,1,2) and
        /// (1,2,3), fitting points that alternate between two sides.
        /// </summary>
        private static PrimitiveType GetPrimitiveType(XYZ[] points, bool isPolygon)
        {
            if (points.Length == 3)
            {
                return PrimitiveType.Triangles;
            }
            if (isPolygon)
            {
                return PrimitiveType.TriangleFan;
            }
            return PrimitiveType.TriangleStrip;
        }
    }
}
