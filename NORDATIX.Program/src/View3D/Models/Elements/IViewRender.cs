/*
 * Contract for disposable 3D scene elements that render themselves, expose a view point, track
 * selection and test ray intersection, returning a value or null.
 */
using NORDATIX.API.Geometry;
using System;
using NORDATIX.API.Geometry.Interfaces;

namespace NORDATIX.Program.View3D.Models.Elements
{
    internal interface IViewRender : IViewElement, IDisposable
    {
        void Render();
        XYZ ViewPoint { get; }
        void UpdateColorDueBackgroundChanged();
        double? IntersectsRay(OpenTK.Vector3 rayDirection, OpenTK.Vector3 rayOrigin);
        bool Selected { get; }
        void SetSelected(bool selected);
    }
}
