using System;

namespace Brivizo {

    /// <summary>
    /// A seeded System.Random: the same seed gives the same sequence.
    /// </summary>
    public class RNG : Random {

        public RNG( Int32 seed ) : base( seed ) {
        }
    }
}
