/*
 * Represents a 3D point or vector with coordinates and a per-instance Guid, plus arithmetic
 * operators, rotation, normalization, distance and angle helpers. Arithmetic, rotation and Offset
 * return new instances, while Normalize alters the instance in place. Equality compares
 * coordinates only, so two instances with different Ids can be equal.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NORDATIX.API.Geometry.Interfaces;

namespace NORDATIX.API.Geometry;

public class XYZ : IViewElement, IOffsetable
{
    /// <summary>
    /// Assigned anew in every constructor call and ignored by equality and hashing.
    /// </summary>
    public Guid Id { get; }

    public double X { get; private set; }

    public double Y { get; private set; }

    public double Z { get; private set; }

    internal XYZ( double x, double y, double z )
    {
        this.Id = Guid.NewGuid();
        this.X = x;
        this.Y = y;
        this.Z = z;
    }

    /// <summary>
    /// Each access builds a new instance with its own Id.
    /// </summary>
    public static XYZ Zero => new XYZ( 0, 0, 0 );

    public static XYZ BasicX => new XYZ( 1, 0, 0 );

    public static XYZ BasicY => new XYZ( 0, 1, 0 );

    public static XYZ BasicZ => new XYZ( 0, 0, 1 );

    public override bool Equals( object obj )
    {
        return ( obj as XYZ ) is { } other && this == other;
    }

    public override int GetHashCode()
    {
        return this.X.GetHashCode() + this.Y.GetHashCode() + this.Z.GetHashCode();
    }

    public static XYZ operator +( XYZ left, XYZ right )
    {
        return new XYZ( left.X + right.X, left.Y + right.Y, left.Z + right.Z );
    }

    public static XYZ operator -( XYZ left, XYZ right )
    {
        return new XYZ( left.X - right.X, left.Y - right.Y, left.Z - right.Z );
    }

    public static XYZ operator /( XYZ left, double num )
    {
        return new XYZ( left.X / num, left.Y / num, left.Z / num );
    }

    public static XYZ operator *( XYZ left, double num )
    {
        return new XYZ( left.X * num, left.Y * num, left.Z * num );
    }

    /// <summary>
    /// Two nulls compare equal, one null compares unequal, otherwise the coordinates must match
    /// exactly with no tolerance.
    /// </summary>
    public static bool operator ==( XYZ left, XYZ right )
    {
        if ( left is null || right is null )
        {
            return left is null && right is null;
        }

        return left.X == right.X && left.Y == right.Y && left.Z == right.Z;
    }

    public static bool operator !=( XYZ left, XYZ right ) => !( left == right );

    public override string ToString()
    {
        return $"{typeof( XYZ ).Name} ({this.X}; {this.Y}; {this.Z})";
    }

    /// <summary>
    /// Applies the axis-angle rotation matrix, with the angle in radians and the axis expected at
    /// unit length; e.g. BasicX around BasicZ by π/2 gives cos 0 and sin 1, so rx is 0, ry is 1 and
    /// rz is 0.
    /// </summary>
    public static XYZ RotateAroundAxis( XYZ vector, XYZ axis, double angle )
    {
        var cosAngle = Math.Cos( angle );
        var sinAngle = Math.Sin( angle );
        var (x, y, z) = (axis.X, axis.Y, axis.Z);
        var (vx, vy, vz) = (vector.X, vector.Y, vector.Z);
        var rx = (cosAngle + ( 1 - cosAngle ) * x * x) * vx
                + ( (1 - cosAngle) * x * y - sinAngle * z) * vy
                + ( (1 - cosAngle) * x * z + sinAngle * y) * vz;

        var ry = ( (1 - cosAngle) * x * y + sinAngle * z) * vx
                + (cosAngle + ( 1 - cosAngle ) * y * y) * vy
                + ( (1 - cosAngle) * y * z - sinAngle * x) * vz;

        var rz = ( (1 - cosAngle) * x * z - sinAngle * y) * vx
                + ( (1 - cosAngle) * y * z + sinAngle * x) * vy
                + (cosAngle + ( 1 - cosAngle ) * z * z) * vz;

        return new XYZ( rx, ry, rz );
    }

    /// <summary>
    /// A zero-length vector is left unchanged rather than divided by zero.
    /// </summary>
    public void Normalize()
    {
        var d = Math.Sqrt( X * X + Y * Y + Z * Z );
        if ( d != 0 )
        {
            this.X /= d;
            this.Y /= d;
            this.Z /= d;
        }
    }

    public double DistanceTo( XYZ other )
    {
        var dx = X - other.X;
        var dy = Y - other.Y;
        var dz = Z - other.Z;
        return Math.Sqrt( dx * dx + dy * dy + dz * dz );
    }

    /// <summary>
    /// Orders ascending by the angle of each point as seen from center, so results run from near -π
    /// up to π.
    /// </summary>
    public static List<XYZ> SortPointsClockwise( IEnumerable<XYZ> points, XYZ center )
    {
        return points.OrderBy( p => p.AngleTo( center ) ).ToList();
    }

    /// <summary>
    /// Measures the direction from point to this; when dz is 0 the cosine of angleZ is 1 and the
    /// result is the plain XY angle, e.g. (0,1,0) from the origin gives π/2.
    /// </summary>
    public double AngleTo( XYZ point )
    {
        var dx = this.X - point.X;
        var dy = this.Y - point.Y;
        var dz = this.Z - point.Z;
        var angleXY = Math.Atan2( dy, dx );
        var angleZ = Math.Atan2( dz, Math.Sqrt( dx * dx + dy * dy ) );
        return Math.Atan2( Math.Sin( angleXY ) * Math.Cos( angleZ ), Math.Cos( angleXY ) );
    }

    /// <summary>
    /// The vector is not normalized, so the step length is its length times distance.
    /// </summary>
    public XYZ Offset( XYZ vector, double distance )
    {
        return this + ( vector * distance );
    }

    IOffsetable IOffsetable.Offset( XYZ vector, double distance )
    {
        return Offset( vector, distance );
    }
}
