using System;

namespace Brivizo {

    /// <summary>
    /// A point with double coordinates.
    /// </summary>
    public readonly struct PointF {

        public readonly Double X;
        public readonly Double Y;

        public PointF( Double x, Double y ) {
            X = x;
            Y = y;
        }
    }
}
