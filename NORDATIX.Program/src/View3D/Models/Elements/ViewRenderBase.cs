using NORDATIX.API.Geometry;
using NORDATIX.API.Geometry.Interfaces;
using OpenTK;
using System;
using System.Collections.Generic;
using System.Linq;

namespace NORDATIX.Program.View3D.Models.Elements
{
    /// <summary>
    /// Контейнер элементов для рендера
    /// </summary>
    internal abstract class ViewRenderBase : IViewRender, IViewElement, IDisposable
    {
        /// <summary>
        /// Id элемента
        /// </summary>
        public Guid Id { get; private set; }

        /// <summary>
        /// Элементы для отрисовки
        /// </summary>
        protected List<ElementView3D> Elements { get; }

        /// <summary>
        /// Координаты, где отрендерились элемент
        /// </summary>
        public XYZ ViewPoint { get; }
        public bool Selected { get; protected set; }

        public ViewRenderBase(Guid id, XYZ viewPoint)
        {
            Id = id;
            ViewPoint = viewPoint;
            Elements = new List<ElementView3D>();
        }

        /// <summary>
        /// Изменить выделение элемента
        /// </summary>
        /// <param name="selected"></param>
        public virtual void SetSelected(bool selected)
        {
            Selected = selected;
            // Selection is passed to every child so they all change colour together.
            foreach (var element in Elements)
            {
                element.SetSelected(selected);
            }
        }

        /// <summary>
        /// Отрендерить
        /// </summary>
        public void Render()
        {
            foreach (var element in Elements)
            {
                element.Render();
            }
        }

        public void Dispose()
        {
            foreach (var element in Elements)
            {
                element.Dispose();
            }
        }

        public void UpdateColorDueBackgroundChanged()
        {
            foreach (var element in Elements)
            {
                element.UpdateColorDueBackgroundChanged();
            }
        }

        /// <summary>
        /// Определить пересекает ли луч объект
        /// </summary>
        /// <param name="rayDirection"></param>
        /// <param name="rayOrigin"></param>
        /// <returns></returns>
        public double? IntersectsRay(Vector3 rayDirection, Vector3 rayOrigin) =>
            Elements.Min(x => x.IntersectsRay(rayDirection, rayOrigin));
    }
}
