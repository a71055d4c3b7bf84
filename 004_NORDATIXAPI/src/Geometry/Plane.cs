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
        /// Returns degrees; for each plane, pairs its first direction with the other plane's first
        /// direction and its second with the other's second.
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

            var dotProduct1 = directionVector1[0] * otherDirectionVector1[0] +
                              directionVector1[1] * otherDirectionVector1[1] +
                              directionVector1[2] * otherDirectionVector1[2];
            var dotProduct2 = directionVector2[0] * otherDirectionVector2[0] +
                              directionVector2[1] * otherDirectionVector2[1] +
                              directionVector2[2] * otherDirectionVector2[2];

            var magnitude1 = Math.Sqrt(directionVector1[0] * directionVector1[0] +
                                       directionVector1[1] * directionVector1[1] +
                                       directionVector1[2] * directionVector1[2]);
            var magnitude2 = Math.Sqrt(directionVector2[0] * directionVector2[0] +
                                       directionVector2[1] * directionVector2[1] +
                                       directionVector2[2] * directionVector2[2]);
            var otherMagnitude1 = Math.Sqrt(otherDirectionVector1[0] * otherDirectionVector1[0] +
                                            otherDirectionVector1[1] * otherDirectionVector1[1] +
                                            otherDirectionVector1[2] * otherDirectionVector1[2]);
            var otherMagnitude2 = Math.Sqrt(otherDirectionVector2[0] * otherDirectionVector2[0] +
                                            otherDirectionVector2[1] * otherDirectionVector2[1] +
                                            otherDirectionVector2[2] * otherDirectionVector2[2]);

            // Degenerate points give a zero magnitude and a NaN result.
            var angle1 = Math.Acos(dotProduct1 / (magnitude1 * otherMagnitude1));
            var angle2 = Math.Acos(dotProduct2 / (magnitude2 * otherMagnitude2));

            // Take the average angle between the two pairs of direction vectors
            var angle = (angle1 + angle2) / 2 * (180.0 / Math.PI);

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
