using System;

namespace Brivizo {

    /// <summary>
    /// Two-component vector of doubles. The comparison operators hold only when they hold for
    /// every component.
    /// </summary>
    public readonly struct Vector2 {

        public readonly Double X;
        public readonly Double Y;

        public Vector2( Double value ) {
            X = value;
            Y = value;
        }

        public Vector2( Double x, Double y ) {
            X = x;
            Y = y;
        }

        public Double Length() => Math.Sqrt( X * X + Y * Y );

        public static Double Dot( Vector2 a, Vector2 b ) => a.X * b.X + a.Y * b.Y;

        /// <summary>
        /// The amount is not clamped, so values outside 0..1 extrapolate.
        /// </summary>
        public static Vector2 Lerp( Vector2 from, Vector2 to, Double amount ) =>
            new Vector2( from.X + (to.X - from.X) * amount, from.Y + (to.Y - from.Y) * amount );

        public static Vector2 Pow( Vector2 value, Vector2 exponent ) =>
            new Vector2( Math.Pow( value.X, exponent.X ), Math.Pow( value.Y, exponent.Y ) );

        /// <summary>
        /// Treats the vector as a row vector with w = 1, as System.Numerics does, so the
        /// matrix's fourth row translates it.
        /// </summary>
        public static Vector2 Transform( Vector2 position, Matrix4 matrix ) =>
            new Vector2(
                position.X * matrix.M11 + position.Y * matrix.M21 + matrix.M41,
                position.X * matrix.M12 + position.Y * matrix.M22 + matrix.M42 );

        public static Vector2 operator +( Vector2 a, Double b ) => new Vector2( a.X + b, a.Y + b );

        public static Vector2 operator -( Vector2 a, Double b ) => new Vector2( a.X - b, a.Y - b );

        public static Vector2 operator *( Vector2 a, Double b ) => new Vector2( a.X * b, a.Y * b );

        public static Vector2 operator *( Double a, Vector2 b ) => new Vector2( a * b.X, a * b.Y );

        public static Vector2 operator /( Vector2 a, Double b ) => new Vector2( a.X / b, a.Y / b );

        public static Boolean operator <( Vector2 a, Vector2 b ) => a.X < b.X && a.Y < b.Y;

        public static Boolean operator >( Vector2 a, Vector2 b ) => a.X > b.X && a.Y > b.Y;
    }
}
