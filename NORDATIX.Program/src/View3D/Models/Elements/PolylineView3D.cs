/*
 * Draws a polyline as a connected LineStrip through its points.
 */
using NORDATIX.API.Geometry;
using NORDATIX.API.Geometry.Interfaces;
using NORDATIX.Program.View3D.Models.Shaders;
using OpenTK.Graphics.OpenGL;

namespace NORDATIX.Program.View3D.Models.Elements
{
    /// <summary>
    /// Элемент полилинии
    /// </summary>
    internal class PolylineView3D : ElementView3D
    {
        /// <summary>
        /// ViewPoint is XYZ.Zero, so IntersectsRay tests the unit sphere at the origin whatever the
        /// points are.
        /// </summary>
        public PolylineView3D(Polyline line, LineViewType type, float lineThickness, ICamera camera, ShaderFactory shaderFactory)
            : base(line.Id, XYZ.Zero, PrimitiveType.LineStrip, MeshGenerator.CreatePolyline(line.Points), ShaderFactory.PLACE_ELEMENT_SHADER_NAME, shaderFactory.GetLineColor(type, camera), camera, shaderFactory, lineThickness)
        {
        }
    }
}
