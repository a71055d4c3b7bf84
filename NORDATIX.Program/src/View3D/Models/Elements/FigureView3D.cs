/*
 * Groups one LineView3D per line of a figure, or of a given line set, under one id and view point.
 * Selection also reaches an optional Surface.
 */
using NORDATIX.API.Geometry;
using NORDATIX.API.Geometry.Interfaces;
using NORDATIX.Program.View3D.Models.Shaders;
using System;
using System.Collections.Generic;

namespace NORDATIX.Program.View3D.Models.Elements
{
    internal class FigureView3D : ViewRenderBase
    {
        /// <summary>
        /// Not in Elements, so the base Render, Dispose, IntersectsRay and color update skip it;
        /// only selection reaches it here.
        /// </summary>
        public SurfaceView3D Surface { get; set; }

        public override void SetSelected(bool selected)
        {
            Selected = selected;
            foreach (var element in Elements)
            {
                element.SetSelected(selected);
            }
            Surface?.SetSelected(selected);
        }

        public FigureView3D(
            Figure figure,
            LineViewType lineViewType,
            ICamera camera,
            ShaderFactory shaderFactory)
            : base(figure.Id, figure.GetCenter())
        {
            foreach (var line in figure.GetLines())
            {
                var element = ViewElementFactory.Create3DViewLine(line, lineViewType, camera, shaderFactory);
                Elements.Add(element);
            }
        }

        public FigureView3D(
            Guid parentId,
            IEnumerable<Line> lines,
            XYZ viewPoint,
            LineViewType lineViewType,
            ICamera camera,
            ShaderFactory shaderFactory)
            : base(parentId, viewPoint)
        {
            foreach (var line in lines)
            {
                var element = ViewElementFactory.Create3DViewLine(line, lineViewType, camera, shaderFactory);
                Elements.Add(element);
            }
        }
    }
}
