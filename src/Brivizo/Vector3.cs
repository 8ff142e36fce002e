/*
 * Holds three doubles as an immutable value, with dot and cross products, unclamped interpolation,
 * per-component power, negation and scalar arithmetic. The scalar operators apply the Double to
 * every component, so (1, 2, 3) + 1 gives (2, 3, 4). Equality compares components exactly; Equals
 * builds on ==, and GetHashCode combines the same three fields.
 */
using System;

namespace Brivizo {

    /// <summary>
    /// Three-component vector of doubles. The comparison operators hold only when they hold for
    /// every component.
    /// </summary>
    public readonly struct Vector3 {

        public readonly Double X;
        public readonly Double Y;
        public readonly Double Z;

        public Vector3( Double value ) {
            X = value;
            Y = value;
            Z = value;
        }

        public Vector3( Double x, Double y, Double z ) {
            X = x;
            Y = y;
            Z = z;
        }

        public static Double Dot( Vector3 a, Vector3 b ) => a.X * b.X + a.Y * b.Y + a.Z * b.Z;

        /// <summary>
        /// Follows the right-hand rule: Cross((1, 0, 0), (0, 1, 0)) gives (0*0 - 0*1, 0*0 - 1*0,
        /// 1*1 - 0*0) = (0, 0, 1). Swapping the arguments negates the result.
        /// </summary>
        public static Vector3 Cross( Vector3 a, Vector3 b ) =>
            new Vector3(
                a.Y * b.Z - a.Z * b.Y,
                a.Z * b.X - a.X * b.Z,
                a.X * b.Y - a.Y * b.X );

        /// <summary>
        /// The amount is not clamped, so values outside 0..1 extrapolate.
        /// </summary>
        public static Vector3 Lerp( Vector3 from, Vector3 to, Double amount ) =>
            new Vector3(
                from.X + (to.X - from.X) * amount,
                from.Y + (to.Y - from.Y) * amount,
                from.Z + (to.Z - from.Z) * amount );

        public static Vector3 Pow( Vector3 value, Vector3 exponent ) =>
            new Vector3( Math.Pow( value.X, exponent.X ), Math.Pow( value.Y, exponent.Y ), Math.Pow( value.Z, exponent.Z ) );

        public static Vector3 operator -( Vector3 value ) => new Vector3( -value.X, -value.Y, -value.Z );

        public static Vector3 operator +( Vector3 a, Double b ) => new Vector3( a.X + b, a.Y + b, a.Z + b );

        public static Vector3 operator -( Vector3 a, Double b ) => new Vector3( a.X - b, a.Y - b, a.Z - b );

        public static Vector3 operator *( Vector3 a, Double b ) => new Vector3( a.X * b, a.Y * b, a.Z * b );

        public static Vector3 operator *( Double a, Vector3 b ) => new Vector3( a * b.X, a * b.Y, a * b.Z );

        /// <summary>
        /// Division by zero follows IEEE doubles and gives infinities or NaN rather than throwing.
        /// </summary>
        public static Vector3 operator /( Vector3 a, Double b ) => new Vector3( a.X / b, a.Y / b, a.Z / b );

        /// <summary>
        /// Neither operator may hold: for (1, 5, 0) and (2, 3, 0), both &lt; and &gt; are false.
        /// </summary>
        public static Boolean operator <( Vector3 a, Vector3 b ) => a.X < b.X && a.Y < b.Y && a.Z < b.Z;

        public static Boolean operator >( Vector3 a, Vector3 b ) => a.X > b.X && a.Y > b.Y && a.Z > b.Z;

        /// <summary>
        /// Uses double ==, so a vector with a NaN component is not equal to itself, and Equals
        /// reports the same.
        /// </summary>
        public static Boolean operator ==( Vector3 a, Vector3 b ) => a.X == b.X && a.Y == b.Y && a.Z == b.Z;

        public static Boolean operator !=( Vector3 a, Vector3 b ) => !(a == b);

        public override Boolean Equals( Object obj ) => obj is Vector3 other && this == other;

        public override Int32 GetHashCode() => HashCode.Combine( X, Y, Z );
    }
}
