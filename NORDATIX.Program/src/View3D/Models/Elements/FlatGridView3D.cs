/*
 * Builds a grid of help lines in the z = 0 plane, centered on the origin.
 */
using NORDATIX.API.Geometry;
using NORDATIX.API.Geometry.Interfaces;
using NORDATIX.Program.View3D.Models.Shaders;
using System;

namespace NORDATIX.Program.View3D.Models.Elements
{
    /// <summary>
    /// Плоская координатная сетка
    /// </summary>
    internal class FlatGridView3D : ViewRenderBase
    {
        private ICamera _camera;

        public FlatGridView3D(XYZ center, float width, float height, float step, ICamera camera, ShaderFactory shaderFactory)
            : base(Guid.Empty, center)
        {
            _camera = camera;

            var halfWidth = width / 2;
            // Vertical lines at x = -c spanning ±height/2; width 10, height 6, step 2 gives c =
            // -5, -3, …, 5, so six lines. The step must be positive, and accumulated float error
            // can drop the last line.
            for (var c = -halfWidth; c <= halfWidth; c += step)
            {
                // Coordinates are absolute, so center sets only ViewPoint and does not move the
                // grid.
                var end = new XYZ(-c, -height / 2, 0);
                var start = new XYZ(-c, height / 2, 0);

                var vectorLine = ViewElementFactory.Create3DViewLine(new Line(end, start), LineViewType.Help, _camera, shaderFactory);
                Elements.Add(vectorLine);
            }

            var halfHeight = height / 2;
            // With the same example, h = -3, -1, 1, 3 gives four horizontal lines.
            for (var h = -halfHeight; h <= halfHeight; h += step)
            {
                // These lines span ±width/2 along X, as the lines above span ±height/2 along Y.
                var end = new XYZ(-halfWidth, -h, 0);
                var start = new XYZ(halfWidth, -h, 0);
                var vectorLine = ViewElementFactory.Create3DViewLine(new Line(end, start), LineViewType.Help, _camera, shaderFactory);
                Elements.Add(vectorLine);
            }
        }
    }
}
