/*
 * Draws a point as a cube mesh of size radius around it, colored like common lines.
 */
using NORDATIX.API.Geometry.Interfaces;
using NORDATIX.API.Geometry;
using NORDATIX.Program.View3D.Models.Shaders;
using OpenTK.Graphics.OpenGL;

namespace NORDATIX.Program.View3D.Models.Elements
{
    internal class PointView3D : ElementView3D
    {
        /// <summary>
        /// The point's own id and position become the element's id and hit-test center.
        /// </summary>
        public PointView3D(
            XYZ center,
            double radius,
            ICamera camera,
            ShaderFactory shaderFactory)
            : base(center.Id, center, PrimitiveType.Triangles, MeshGenerator.GenerateCube(radius, center), ShaderFactory.PLACE_ELEMENT_SHADER_NAME, shaderFactory.GetLineColor(LineViewType.Common, camera), camera, shaderFactory)
        {
        }
    }
}
