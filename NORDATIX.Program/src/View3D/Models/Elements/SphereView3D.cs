/*
 * Draws a triangle-mesh sphere around a point, colored like common lines after the background
 * adjustment.
 */
using NORDATIX.API.Geometry.Interfaces;
using NORDATIX.API.Geometry;
using NORDATIX.Program.View3D.Models.Shaders;
using OpenTK.Graphics.OpenGL;

namespace NORDATIX.Program.View3D.Models.Elements
{
    /// <summary>
    /// Сфера
    /// </summary>
    internal class SphereView3D : ElementView3D
    {
        public bool IsPoint { get; }

        public SphereView3D(
            XYZ center,
            bool isPoint,
            float radius,
            int segments,
            ICamera camera, 
            ShaderFactory shaderFactory)
            : base(center.Id, center, PrimitiveType.Triangles, MeshGenerator.GenerateSphere(radius, segments, center), ShaderFactory.PLACE_ELEMENT_SHADER_NAME, shaderFactory.GetLineColor(LineViewType.Common, camera), camera, shaderFactory)
        {
            // Stored only; nothing shown here reads it.
            IsPoint = isPoint;
        }
    }
}
