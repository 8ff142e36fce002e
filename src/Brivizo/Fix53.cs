using System;

namespace Brivizo {

    /// <summary>
    /// Fixed-point number on a 64-bit raw value with 21 fraction bits, so a raw value of 2^21 is
    /// one whole unit. The raw value stays within ±(2^53 - 1), the range a double holds exactly.
    /// </summary>
    public readonly struct Fix53 {

        private const Int32 FractionBits = 21;
        private const Double RawPerUnit = 2097152.0;
        private const Int64 MaxRaw = 0x1F_FFFF_FFFF_FFFFL;

        public static readonly Fix53 Zero = new Fix53( 0L, true );
        public static readonly Fix53 One = new Fix53( 1L << FractionBits, true );
        public static readonly Fix53 MinusOne = new Fix53( -(1L << FractionBits), true );
        public static readonly Fix53 E = new Fix53( Math.E, false );
        public static readonly Fix53 MaxValue = new Fix53( MaxRaw, true );
        public static readonly Fix53 MinValue = new Fix53( -MaxRaw, true );

        public readonly Int64 Raw;

        /// <summary>
        /// With isRaw the value is taken as the raw bits; otherwise it is a whole number.
        /// </summary>
        public Fix53( Int64 value, Boolean isRaw ) {
            if ( !isRaw ) {
                if ( value > (MaxRaw >> FractionBits) || value < -(MaxRaw >> FractionBits) )
                    throw new OverflowException();
                value <<= FractionBits;
            }

            Raw = CheckRange( value );
        }

        /// <summary>
        /// Without isRaw the value is scaled by 2^21 and rounded to the nearest raw step.
        /// </summary>
        public Fix53( Double value, Boolean isRaw ) {
            var raw = isRaw ? value : Math.Round( value * RawPerUnit );
            // NaN fails both comparisons, so the negated test rejects it too.
            if ( !(raw >= -MaxRaw && raw <= MaxRaw) )
                throw new OverflowException();
            Raw = (Int64) raw;
        }

        private static Int64 CheckRange( Int64 raw ) {
            if ( raw > MaxRaw || raw < -MaxRaw )
                throw new OverflowException();
            return raw;
        }

        private static Int64 CheckRange( Int128 raw ) {
            if ( raw > MaxRaw || raw < -MaxRaw )
                throw new OverflowException();
            return (Int64) raw;
        }

        public static Fix53 operator +( Fix53 a, Fix53 b ) => new Fix53( a.Raw + b.Raw, true );

        public static Fix53 operator -( Fix53 a, Fix53 b ) => new Fix53( a.Raw - b.Raw, true );

        /// <summary>
        /// The product of two raw values carries the 2^21 scale twice, so one is shifted out
        /// (rounding toward negative infinity).
        /// </summary>
        public static Fix53 operator *( Fix53 a, Fix53 b ) =>
            new Fix53( CheckRange( ((Int128) a.Raw * b.Raw) >> FractionBits ), true );

        /// <summary>
        /// The dividend is scaled up by 2^21 first so the quotient keeps its fraction bits; it is
        /// truncated toward zero. Dividing by zero throws DivideByZeroException.
        /// </summary>
        public static Fix53 operator /( Fix53 a, Fix53 b ) =>
            new Fix53( CheckRange( ((Int128) a.Raw << FractionBits) / b.Raw ), true );

        /// <summary>
        /// Both raw values share the same scale, so the raw remainder is the remainder. It takes
        /// the sign of a, like %.
        /// </summary>
        public static Fix53 operator %( Fix53 a, Fix53 b ) => new Fix53( a.Raw % b.Raw, true );

        public static Fix53 operator ++( Fix53 a ) => new Fix53( a.Raw + One.Raw, true );

        public static Boolean operator <( Fix53 a, Fix53 b ) => a.Raw < b.Raw;

        public static Boolean operator >( Fix53 a, Fix53 b ) => a.Raw > b.Raw;

        public static explicit operator Double( Fix53 value ) => value.Raw / RawPerUnit;

        public static explicit operator Fix53( Double value ) => new Fix53( value, false );
    }
}
