/*
 * Angle helpers for 2D System.Numerics vectors, plus a rotation builder for 3D. GetRotation
 * measures a vector's angle from a chosen reference direction, AngleBetween builds on it to give a
 * signed difference, the Acos helpers give unsigned angles, and MatrixFromVector builds a rotation
 * that turns the up vector onto the target. The angle constants are computed once, as floats.
 */
using System;
using System.Numerics;

namespace Brivizo
{
    public static class VectorMath
    {
        /// <summary>
        /// Stored as floats, so the offsets GetRotation adds carry float rounding of π.
        /// </summary>
        private static float piFloat;
        private static float ninetyDegrees;
        private static float oneEightyDegrees;
        private static float twoSeventyDegrees;

        // Constructor
        static VectorMath()
        {
            ninetyDegrees = (float) (Math.PI / 2);
            oneEightyDegrees = (float) Math.PI;
            twoSeventyDegrees = (float) (3 * Math.PI / 2);
            piFloat = (float) Math.PI;
        }

        /// <summary>
        /// Atan2 gives the angle from +X. Each origin adds an offset and passes the sum to
        /// Calc.Wrap with bounds −π and π. Example with Bottom: (0, −1) gives −π/2, and adding π/2
        /// yields 0.
        /// </summary>
        public static double GetRotation(this Vector2 vector, RotationOrigin origin)
        {
            return origin switch
            {
                RotationOrigin.Left => Math.Atan2(vector.Y, vector.X),
                RotationOrigin.Bottom => Calc.Wrap(Math.Atan2(vector.Y, vector.X) + ninetyDegrees, -Math.PI, Math.PI),
                RotationOrigin.Right => Calc.Wrap(Math.Atan2(vector.Y, vector.X) + oneEightyDegrees, -Math.PI, Math.PI),
                RotationOrigin.Top => Calc.Wrap(Math.Atan2(vector.Y, vector.X) + twoSeventyDegrees, -Math.PI, Math.PI),
                _ => Math.Atan2(vector.Y, vector.X)
            };
        }

        public static Vector2 RotateVector(Vector2 vector, double angle)
        {
            // The angle is narrowed to float before the Z rotation is built.
            return Vector2.Transform(vector, Matrix4.CreateRotationZ((float)angle));
        }

        /// <summary>
        /// Normalises by both lengths, so the Acos result lies in 0..π whatever the vectors'
        /// lengths.
        /// </summary>
        public static double AbsAngleBetween(Vector2 v1, Vector2 v2)
        {
            return Math.Acos(Vector2.Dot(v1, v2) / (v1.Length() * v2.Length()));
        }

        /// <summary>
        /// Skips normalisation, so the inputs are expected to be unit vectors already.
        /// </summary>
        public static double AbsAngleBetweenUnit(Vector2 v1, Vector2 v2)
        {
            return Math.Acos(Vector2.Dot(v1, v2));
        }

        /// <summary>
        /// Example: v1 = (0, 1) at π/2 and v2 = (1, 0) at 0 give π/2, which is positive when v1
        /// lies counterclockwise of v2.
        /// </summary>
        public static double AngleBetween(Vector2 v1, Vector2 v2)
        {
            var rot1 = v1.GetRotation(RotationOrigin.Left);
            var rot2 = v2.GetRotation(RotationOrigin.Left);
            return Calc.Wrap(rot1 - rot2, -piFloat, piFloat);
        }

        public static Matrix4 MatrixFromVector(Vector3 vector, Vector3 up)
        {
            Vector3 axis;
            float angle;
            if (vector != -up)
            {
                axis = Vector3.Cross(up, vector);
                // The axis is up × vector and the angle comes from their dot product, which
                // assumes unit vectors.
                angle = (float)Math.Acos(Vector3.Dot(up, vector));
            } else
            {
                // A vector opposite to up has no cross product with it, so the half-turn is made
                // about an axis perpendicular to up.
                axis = Vector3.Cross(up, up.X != 0 || up.Z != 0 ? new Vector3(0, 1, 0) : new Vector3(1, 0, 0));
                angle = (float)Math.PI;
            }
            // The cross product is sin(angle) long; the rotation needs a unit axis.
            var axisLength = Math.Sqrt(Vector3.Dot(axis, axis));
            // When the vector equals up, the cross product is zero and the angle is 0, so the
            // division is skipped to avoid dividing by zero.
            if (axisLength > 0)
                axis = axis / axisLength;
            return Matrix4.CreateFromAxisAngle(axis, angle);
        }
    }
}
