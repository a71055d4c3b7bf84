using NORDATIX.API.Geometry;
using NORDATIX.API.Geometry.Interfaces;
using NORDATIX.Program.Models;
using NORDATIX.Program.Services;
using NORDATIX.Program.View3D.Models.Elements;
using NORDATIX.Program.View3D.Models.Shaders;
using System;
using System.Collections.Generic;
using System.Linq;

namespace NORDATIX.Program.View3D.Models
{
    /// <summary>
    /// Фабрика создания элементов
    /// </summary>
    internal class ViewElementFactory
    {
        /// <summary>
        /// Создать обход линии
        /// </summary>
        /// <param name="line">Относительная линия</param>
        /// <param name="type">Тип линии отображения</param>
        /// <param name="camera"></param>
        /// <returns>Элемент вида для отображения в 3D</returns>
        public static ElementView3D Create3DViewLine(Line line, LineViewType type, ICamera camera, ShaderFactory shaderFactory)
        {
            var lineWidth = GetLineThickness(type);
            ElementView3D result = new LineView3D(line, type, lineWidth, camera, shaderFactory);
            return result;
        }

        /// <summary>
        /// Создать обход полилинии
        /// </summary>
        /// <param name="polyline">Относительная полилиния</param>
        /// <param name="type">Тип линии отображения</param>
        /// <param name="camera"></param>
        /// <returns>Элемент вида для отображения в 3D</returns>
        public static ElementView3D Create3DViewPolyline(Polyline polyline, LineViewType type, ICamera camera, ShaderFactory shaderFactory)
        {
            var lineWidth = GetLineThickness(type);
            ElementView3D result = new PolylineView3D(polyline, type, lineWidth, camera, shaderFactory);
            return result;
        }

        /// <summary>
        /// Получить толщину линии
        /// </summary>
        /// <param name="type">Тип линии</param>
        /// <returns>Толщина линии</returns>
        private static float GetLineThickness(LineViewType type)
        {
            // Axis and edge lines are drawn at width 2 and every other line type at width 1.
            switch (type)
            {
                case LineViewType.AxisX:
                    return 2.0f;
                case LineViewType.AxisY:
                    return 2.0f;
                case LineViewType.AxisZ:
                    return 2.0f;
                case LineViewType.Edge:
                    return 2.0f;
                default:
                    return 1.0f;
            }
        }
        /// <summary>
        /// Создать элемент для отображения в 3Д
        /// </summary>
        /// <param name="point">Точка</param>
        /// <param name="camera"></param>
        /// <returns>Элемент вида для отображения в 3D</returns>
        public static ElementView3D Create3DViewPoint(XYZ point, ICamera camera, ShaderFactory shaderFactory)
        {
            // Points are drawn as a cube mesh of size 5 around the point.
            ElementView3D result = new PointView3D(point, 5, camera, shaderFactory);
            return result;
        }

        /// <summary>
        /// Создать элемент для отображения в 3Д
        /// </summary>
        /// <param name="point">Точка</param>
        /// <param name="radius">Радиус в мм</param>
        /// <param name="camera"></param>
        /// <returns>Элемент вида для отображения в 3D</returns>
        public static ElementView3D Create3DViewSphere(XYZ point, double radius, ICamera camera, ShaderFactory shaderFactory)
        {
            // The radius arrives in millimetres and is divided by 304.8, the number of millimetres
            // in a foot, so the view works in feet: 304.8 mm gives 1.0 and 50 mm gives about
            // 0.164.
            float radius3d = (float)radius / Constants.CONVERT_NUM_VALUE;
            // The sphere is built with 100 segments and with isPoint set to false.
            ElementView3D result = new SphereView3D(point, false, radius3d, 100, camera, shaderFactory);
            return result;
        }

        /// <summary>
        /// Создать элемент фигуры
        /// </summary>
        /// <param name="figure"></param>
        /// <param name="type"></param>
        /// <param name="camera"></param>
        /// <returns></returns>
        public static FigureView3D Create3DFigure(Figure figure, LineViewType type, ICamera camera, ShaderFactory shaderFactory)
        {
            var result = new FigureView3D(figure, type, camera, shaderFactory);
            return result;
        }

        /// <summary>
        /// Создать элемент фигуры
        /// </summary>
        /// <param name="parentId"></param>
        /// <param name="viewPoint"></param>
        /// <param name="lines"></param>
        /// <param name="type"></param>
        /// <param name="camera"></param>
        /// <returns></returns>
        public static FigureView3D Create3DFigure(
            Guid parentId, 
            XYZ viewPoint,
            IEnumerable<Line> lines,
            LineViewType type, 
            ICamera camera, 
            ShaderFactory shaderFactory)
        {
            var result = new FigureView3D(parentId, lines, viewPoint, type, camera, shaderFactory);
            return result;
        }

        /// <summary>
        /// Creates a filled surface; the points are copied into an array because the element needs
        /// Length and indexing.
        /// </summary>
        public static SurfaceView3D Create3DSurface(
          Guid parentId,
          IEnumerable<XYZ> points,
          bool isPolygon,
          ICamera camera,
          ShaderFactory shaderFactory)
        {
            var result = new SurfaceView3D(parentId, points.ToArray(), isPolygon, camera, shaderFactory);
            return result;
        }

        /// <summary>
        /// Создать экструзию
        /// </summary>
        public static ViewRenderBase CreateExtrusion3D(
            Guid parentId,
            Figure figure,
            XYZ direction,
            double length,
            ICamera camera,
            ShaderFactory shaderFactory)
        {
            // The second profile is the first one shifted by length along direction, so the solid
            // spans exactly the two profiles in that order.
            var figure2 = figure.Offset(direction, length);
            List<Figure> profiles = new List<Figure>() { figure, figure2 };
            var extrusion = new ExtrusionWithEdges3D(
                parentId, profiles, figure.GetCenter(), camera, shaderFactory);
            return extrusion;
        }

        /// <summary>
        /// Создать переход
        /// </summary>
        public static ViewRenderBase CreateTransition3D(
            Guid parentId,
            Figure profile1,
            Figure profile2,
            ICamera camera,
            ShaderFactory shaderFactory)
        {
            List<Figure> profiles = new List<Figure>() { profile1, profile2 };
            var transition = new ExtrusionWithEdges3D(
                parentId, profiles, profile1.GetCenter(), camera, shaderFactory);
            return transition;
        }

        /// <summary>
        /// Создать переход
        /// </summary>
        public static ViewRenderBase CreateTransition3D(
            Guid parentId,
            List<Figure> profiles,
            ICamera camera,
            ShaderFactory shaderFactory)
        {
            var transition = new ExtrusionWithEdges3D(
                parentId, profiles, profiles.First().GetCenter(), camera, shaderFactory);
            return transition;
        }

        /// <summary>
        /// Создать переход по пути
        /// </summary>
        public static ViewRenderBase CreateTransition3D(
            Guid parentId,
            Figure profile,
            Line path,
            ICamera camera,
            ShaderFactory shaderFactory)
        {
            // The profile is moved first to the path start and that copy is then moved to the path
            // end, so both ends share the same shape.
            var profile1 = profile.MoveToPoint(path.Start);
            var profile2 = profile1.MoveToPoint(path.End);
            List<Figure> profiles = new List<Figure>() { profile1, profile2 };
            var transition = new ExtrusionWithEdges3D(
                parentId, profiles, profile1.GetCenter(), camera, shaderFactory);
            return transition;
        }
    }
}
