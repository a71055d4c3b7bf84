/*
 * The operations a node's host offers: building geometry, removing elements, clearing the scene,
 * and reaching the host's context, CAD type and console. Elements are removed by the Guid each
 * geometry type assigns itself as IViewElement.Id.
 */
using NORDATIX.API.Geometry;

namespace NORDATIX.API.Nodes 
{
    public interface INVPData
    {
        void ClearScene();

        XYZ CreatePoint(double x, double y, double z);
        XYZ CreatePoint(XYZ point);

        Line CreateLine(XYZ start, XYZ end);
        Line CreateLine(Line line);

        Polyline CreatePolyline(IEnumerable<XYZ> points);

        Polygon CreatePolygon(XYZ center, double radius, int angleCount, double rotation, bool withSurface);

        Circle CreateCircle(XYZ center, double radius, bool withSurface);

        Figure CreateFigure(IList<XYZ> points, bool withSurface);

        NORDATIX.API.Geometry.Object3D CreateExtrusion(Figure figure, XYZ direction, double length);

        NORDATIX.API.Geometry.Object3D CreateTransition(Figure profile1, Figure profile2);

        NORDATIX.API.Geometry.Object3D CreateTransition(List<Figure> profiles);

        NORDATIX.API.Geometry.Object3D CreateTransition(Figure profile, Line line);

        NORDATIX.API.Geometry.Object3D CreateSphere(XYZ point, double radius);

        void RemoveElement(Guid elementId);

        /// <summary>
        /// Returned as object, so callers cast it to the host's own type.
        /// </summary>
        object GetCADContext();
        NORDATIX.API.Common.CADType GetCADType();

        NORDATIX.API.Common.INVPConsole Console { get; }
    }
}
