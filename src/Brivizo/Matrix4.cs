using System;

namespace Brivizo {

    /// <summary>
    /// 4x4 matrix of doubles laid out as System.Numerics.Matrix4x4: vectors are rows multiplied
    /// on the left, and the fourth row holds the translation.
    /// </summary>
    public readonly struct Matrix4 {

        public readonly Double M11, M12, M13, M14;
        public readonly Double M21, M22, M23, M24;
        public readonly Double M31, M32, M33, M34;
        public readonly Double M41, M42, M43, M44;

        private Matrix4( Double m11, Double m12, Double m13,
                         Double m21, Double m22, Double m23,
                         Double m31, Double m32, Double m33 ) {
            M11 = m11; M12 = m12; M13 = m13; M14 = 0.0;
            M21 = m21; M22 = m22; M23 = m23; M24 = 0.0;
            M31 = m31; M32 = m32; M33 = m33; M34 = 0.0;
            M41 = 0.0; M42 = 0.0; M43 = 0.0; M44 = 1.0;
        }

        /// <summary>
        /// Rotation about the Z axis by radians; a positive angle turns +X toward +Y.
        /// </summary>
        public static Matrix4 CreateRotationZ( Single radians ) {
            var c = Math.Cos( radians );
            var s = Math.Sin( radians );
            return new Matrix4(
                c, s, 0.0,
                -s, c, 0.0,
                0.0, 0.0, 1.0 );
        }

        /// <summary>
        /// Rotation by angle radians about axis, which is expected to be unit length (it is not
        /// normalised here).
        /// </summary>
        public static Matrix4 CreateFromAxisAngle( Vector3 axis, Single angle ) {
            Double x = axis.X, y = axis.Y, z = axis.Z;
            var sa = Math.Sin( angle );
            var ca = Math.Cos( angle );
            Double xx = x * x, yy = y * y, zz = z * z;
            Double xy = x * y, xz = x * z, yz = y * z;
            return new Matrix4(
                xx + ca * (1.0 - xx), xy - ca * xy + sa * z, xz - ca * xz - sa * y,
                xy - ca * xy - sa * z, yy + ca * (1.0 - yy), yz - ca * yz + sa * x,
                xz - ca * xz + sa * y, yz - ca * yz - sa * x, zz + ca * (1.0 - zz) );
        }
    }
}
