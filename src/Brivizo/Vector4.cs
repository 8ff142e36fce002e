/*
 * Holds four doubles with no operations. The second constructor extends a Vector3 with a W value,
 * copying its X, Y and Z unchanged.
 */
using System;

namespace Brivizo {

    /// <summary>
    /// Four-component vector of doubles.
    /// </summary>
    public readonly struct Vector4 {

        public readonly Double X;
        public readonly Double Y;
        public readonly Double Z;
        public readonly Double W;

        public Vector4( Double x, Double y, Double z, Double w ) {
            X = x;
            Y = y;
            Z = z;
            W = w;
        }

        public Vector4( Vector3 value, Double w ) {
            X = value.X;
            Y = value.Y;
            Z = value.Z;
            W = w;
        }
    }
}
