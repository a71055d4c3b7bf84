namespace NORDATIX.API.Geometry
{
    /// <summary>
    /// Plane given by three points, with Point1 as the base point for both direction vectors.
    /// </summary>
    public class Plane
    {
        public XYZ Point1 { get; }
        public XYZ Point2 { get; }
        public XYZ Point3 { get; }

        public Plane(XYZ point1, XYZ point2, XYZ point3)
        {
            Point1 = point1;
            Point2 = point2;
            Point3 = point3;
        }

        /// <summary>
        /// Returns degrees: the angle between the two planes' normals.
        /// </summary>
        public double AngleTo(Plane otherPlane)
        {
            var directionVector1 = new[] {Point2.X - Point1.X, Point2.Y - Point1.Y, Point2.Z - Point1.Z};
            var directionVector2 = new[] {Point3.X - Point1.X, Point3.Y - Point1.Y, Point3.Z - Point1.Z};

            var otherDirectionVector1 = new[]
            {
                otherPlane.Point2.X - otherPlane.Point1.X, otherPlane.Point2.Y - otherPlane.Point1.Y,
                otherPlane.Point2.Z - otherPlane.Point1.Z
            };
            var otherDirectionVector2 = new[]
            {
                otherPlane.Point3.X - otherPlane.Point1.X, otherPlane.Point3.Y - otherPlane.Point1.Y,
                otherPlane.Point3.Z - otherPlane.Point1.Z
            };

            // Each plane's normal is the cross product of its two direction vectors.
            var normal = new[]
            {
                directionVector1[1] * directionVector2[2] - directionVector1[2] * directionVector2[1],
                directionVector1[2] * directionVector2[0] - directionVector1[0] * directionVector2[2],
                directionVector1[0] * directionVector2[1] - directionVector1[1] * directionVector2[0]
            };
            var otherNormal = new[]
            {
                otherDirectionVector1[1] * otherDirectionVector2[2] - otherDirectionVector1[2] * otherDirectionVector2[1],
                otherDirectionVector1[2] * otherDirectionVector2[0] - otherDirectionVector1[0] * otherDirectionVector2[2],
                otherDirectionVector1[0] * otherDirectionVector2[1] - otherDirectionVector1[1] * otherDirectionVector2[0]
            };

            var dotProduct = normal[0] * otherNormal[0] + normal[1] * otherNormal[1] + normal[2] * otherNormal[2];
            var magnitude = Math.Sqrt(normal[0] * normal[0] + normal[1] * normal[1] + normal[2] * normal[2]);
            var otherMagnitude = Math.Sqrt(otherNormal[0] * otherNormal[0] + otherNormal[1] * otherNormal[1] +
                                           otherNormal[2] * otherNormal[2]);

            // Collinear points give a zero normal and a NaN result. The angle between the planes is
            // the angle between their normals, from 0 to 90 degrees whichever way each normal points;
            // the cosine is kept at most 1, as rounding can put parallel normals just above it.
            var cosine = Math.Min(1, Math.Abs(dotProduct) / (magnitude * otherMagnitude));
            var angle = Math.Acos(cosine) * (180.0 / Math.PI);

            return angle;
        }
        
        #region Static_Methods
        
        /// <summary>
        /// Reference planes through the origin, spanned by the two named unit axes.
        /// </summary>
        public static Plane GetXY() => new(XYZ.Zero, XYZ.BasicX, XYZ.BasicY);
        public static Plane GetXZ() => new(XYZ.Zero, XYZ.BasicX, XYZ.BasicZ);
        public static Plane GetYZ() => new(XYZ.Zero, XYZ.BasicY, XYZ.BasicZ);

        #endregion
    }
}
