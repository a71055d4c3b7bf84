/*
 * Draws a straight segment as a two-point Lines mesh whose color comes from its line type; the
 * segment's center is the hit-test point.
 */
using NORDATIX.API.Geometry;
using NORDATIX.API.Geometry.Interfaces;
using NORDATIX.Program.View3D.Models.Shaders;
using OpenTK.Graphics.OpenGL;
using OpenTK;

namespace NORDATIX.Program.View3D.Models.Elements
{
    /// <summary>
    /// Элемент линии
    /// </summary>
    internal class LineView3D : ElementView3D
    {
        /// <summary>
        /// The thickness is applied in Render because the primitive is Lines.
        /// </summary>
        public LineView3D(Line line, LineViewType type, float lineThickness, ICamera camera, ShaderFactory shaderFactory)
            : base(line.Id, line.Center, PrimitiveType.Lines, MeshGenerator.CreateLine(line.Start, line.End), ShaderFactory.PLACE_ELEMENT_SHADER_NAME, shaderFactory.GetLineColor(type, camera), camera, shaderFactory, lineThickness)
        {
        }
    }
}
