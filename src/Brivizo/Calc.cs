/*
 * Provides static numeric helpers for timing fractions, layout centring, interpolation, rounding,
 * wrapping and clamping over double, float, int and the Fix53 type, plus hex and invariant-culture
 * number parsing. Most methods are independent pure functions. The interpolation and timing
 * helpers build on Clamp and Lerp, and the precision-based rounding goes through RoundF, Ceiling
 * and Floor. The Fix53 overloads work on the value's Raw integer with masks that treat its low 21
 * bits as the fraction, and pass transcendental functions to System.Math through a Double
 * conversion. Shared state is limited to an endianness flag set once by the static constructor and
 * a per-thread scratch buffer used by the multi-digit hex parser.
 */
using System;
using System.Globalization;
using System.Numerics;
using System.Runtime.CompilerServices;

namespace Brivizo {

    [DefaultMemberReflectability(MemberReflectability.PublicAndProtected)]
    public static class Calc {

        public const float PI = 3.1415927F;
        public const float Tau = 6.2831855F;
		/// <summary>
		/// 2^24: every integer up to this magnitude is exactly representable in a float, whose
		/// significand has 24 bits; past it neighbours collapse, e.g. 16777217 rounds to 16777216.
		/// </summary>
		public const float MaxSafeIntFloat32 = (float) 0x1_000_000L;
		/// <summary>
		/// 2^53, the same bound for double with its 53-bit significand.
		/// </summary>
		public const double MaxSafeIntFloat64 = (double) 0x20_000_000_000_000L;
        /// <summary>
        /// Set once by the static constructor from BitConverter.IsLittleEndian and read only when a
        /// hex parse asks for Endian.System.
        /// </summary>
        private static bool isLittleEndian;

        /// <summary>
        /// Moves a toward b exponentially: the gap a - b shrinks by the factor e^(-decay *
        /// seconds). With a = 10, b = 0, decay = ln 2 and one second the result is 5. Because the
        /// factor multiplies, two half-second steps fed back through a match one one-second step.
        /// </summary>
        public static double ExpDecay( double a, double b, double decay, TimeSpan delta ) {
            return b + (a - b) * Math.Exp( -decay * delta.TotalSeconds );
        }

        /// <summary>
        /// Returns time / duration as a progress fraction, clamped to [0, 1] unless clamp is false.
        /// Zero or NaN duration and NaN time count as finished and give 1.0 without dividing.
        /// Example: time 3, duration 4 gives 0.75; time 6 gives 1.5, clamped to 1.
        /// </summary>
        public static double Alpha( double time, double duration, bool clamp = true ) {
            if ( duration == 0.0 || Double.IsNaN( duration ) || Double.IsNaN( time ) ) {
                return 1.0;
            }

            var a = time / duration;

            if ( !clamp ) {
                return a;
            }

            return Clamp( a );
        }

        /// <summary>
        /// TimeSpan.Divide(TimeSpan) yields a plain double ratio; only a zero duration needs the
        /// early 1.0, since TimeSpans cannot hold NaN.
        /// </summary>
        public static double Alpha( TimeSpan time, TimeSpan duration, bool clamp = true ) {
            if ( duration == TimeSpan.Zero ) {
                return 1.0;
            }

            var a = time.Divide( duration );

            if ( !clamp ) {
                return a;
            }

            return Clamp( a );
        }

        /// <summary>
        /// Here duration is a number of seconds: time.Divide(duration) scales the TimeSpan, which
        /// keeps whole ticks, and TotalSeconds reads the ratio back. Example: 1.5 s with duration 3
        /// gives 0.5.
        /// </summary>
        public static double Alpha( TimeSpan time, double duration, bool clamp = true ) {
            if ( duration == 0.0 || Double.IsNaN( duration ) ) {
                return 1.0;
            }

            var a = time.Divide( duration ).TotalSeconds;

            if ( !clamp ) {
                return a;
            }

            return Clamp( a );
        }

        /// <summary>
        /// Half the leftover space, negative when the child is wider. For parent 100 and child 33
        /// the offset 33.5 becomes 33 (Floor, Truncate) or 34 (Ceiling, Round); for -33.5, Floor
        /// gives -34 while Ceiling, Round and Truncate give -33. None and any other option return
        /// the unrounded value.
        /// </summary>
        public static double Center( double parentWidth, double childWidth, CenterOptions options = CenterOptions.None ) {
            var a = (parentWidth - childWidth) / 2.0;

            switch ( options ) {
                case CenterOptions.Floor: {
                    return (Int32) Math.Floor( a );
                }

                case CenterOptions.Ceiling: {
                    return (Int32) Math.Ceiling( a );
                }

                case CenterOptions.Round: {
                    return Round( a );
                }

                case CenterOptions.Truncate: {
                    return (Int32) a;
                }

                default: {
                    return a;
                }
            }
        }

        /// <summary>
        /// Maps sine from [-1, 1] onto [0, 1]: t = 0 gives 0.5, t = PI/2 gives 1, t = 3PI/2 gives
        /// 0.
        /// </summary>
        public static Double Wave( Double t ) => Math.Sin( t ) / 2 + 0.5;
        public static Single WaveF( Single t ) => (Single) Math.Sin( t ) / 2 + 0.5F;

        /// <summary>
        /// The angle is elapsed seconds times multiplier, so one full cycle takes Tau / multiplier
        /// seconds.
        /// </summary>
        public static Double Wave( TimeSpan t, Double multiplier = 1.0 ) => Math.Sin( t.TotalSeconds * multiplier ) / 2 + 0.5;

        public static Single WaveF( TimeSpan t, Single multiplier = 1.0F ) => (Single) Math.Sin( t.TotalSeconds * multiplier ) / 2 + 0.5F;

        /// <summary>
        /// Rounds toward zero: 2.7 gives 2 and -2.7 gives -2. The InlineCode template names
        /// JavaScript's Math.trunc, which follows the same rule.
        /// </summary>
        [InlineCode("Math.trunc({value})")]
        public static Double Truncate( Double value ) => Math.Truncate( value );

        /// <summary>
        /// Applies 3x² - 2x³ to x normalised between the edges and clamped to [0, 1], so it is flat
        /// at 0 or 1 outside them. A quarter of the way gives 0.15625, halfway gives 0.5.
        /// </summary>
        public static Double SmoothStep( Double edge0, Double edge1, Double x ) {
            x = Clamp( (x - edge0) / (edge1 - edge0) );
            return x * x * (3 - 2 * x);
        }

        /// <summary>
        /// Interpolates across loc.X along the top and bottom edges, then across loc.Y between
        /// those results. loc (0.5, 0.5) gives the average of the four corners; components outside
        /// [0, 1] extrapolate.
        /// </summary>
        public static Double Bilinear( Vector2 loc, Double topLeft, Double topRight, Double bottomLeft, Double bottomRight ) {
            var top    = Lerp( topLeft, topRight, loc.X );
            var bottom = Lerp( bottomLeft, bottomRight, loc.X );
            return Lerp( top, bottom, loc.Y );
        }

        /// <summary>
        /// The array is indexed [x, y]: [1, 0] is top-right and [0, 1] bottom-left; only the first
        /// 2x2 entries are read.
        /// </summary>
        public static Double Bilinear( Vector2 loc, Double[,] values ) {
            var top    = Lerp( values[0, 0], values[1, 0], loc.X );
            var bottom = Lerp( values[0, 1], values[1, 1], loc.X );
            return Lerp( top, bottom, loc.Y );
        }

        /// <summary>
        /// The result takes the sign of n, whereas % follows the sign of a. -7 mod 3: -7 % 3 is -1,
        /// shifted by n to 2; 7 mod -3: 1 becomes -2. A zero n throws before dividing.
        /// </summary>
        public static Int32 Mod( Int32 a, Int32 n ) {
            if ( n == 0 ) {
                throw new ArgumentOutOfRangeException( "n", "(a mod 0) is undefined." );
            }

            var result = a % n;

            return (n > 0 && result < 0) || (n < 0 && result > 0) ? result + n : result;
        }

        public static Double Mod( Double a, Double n ) {
            if ( n == 0 ) {
                throw new ArgumentOutOfRangeException( "n", "(a mod 0) is undefined." );
            }

            var result = a % n;

            return (n > 0 && result < 0) || (n < 0 && result > 0) ? result + n : result;
        }

        /// <summary>
        /// Limits value to [min, max], by default [0, 1]. NaN fails both comparisons and comes back
        /// unchanged. If min exceeds max the min test runs first, so values below min get min and
        /// the rest get max.
        /// </summary>
        public static Double Clamp( Double value, Double min = 0.0, Double max = 1.0 ) {
            if ( value < min ) {
                value = min;
            } else if ( value > max ) {
                value = max;
            }

            return value;
        }

        [Reflectable( false )]
        public static void Clamp( ref Double value, Double min = 0.0, Double max = 1.0 ) {
            if ( value < min ) {
                value = min;
            } else if ( value > max ) {
                value = max;
            }
        }

        public static Single Clamp( Single value, Single min = 0.0F, Single max = 1.0F ) {
            if ( value < min ) {
                value = min;
            } else if ( value > max ) {
                value = max;
            }

            return value;
        }

        [Reflectable( false )]
        public static void Clamp( ref Single value, Single min = 0.0F, Single max = 1.0F ) {
            if ( value < min ) {
                value = min;
            } else if ( value > max ) {
                value = max;
            }
        }

        /// <summary>
        /// The default range here is 0 to 1, so a call without bounds yields only 0 or 1.
        /// </summary>
        public static Int32 Clamp( Int32 value, Int32 min = 0, Int32 max = 1 ) {
            if ( value < min ) {
                value = min;
            } else if ( value > max ) {
                value = max;
            }

            return value;
        }

        [Reflectable( false )]
        public static void Clamp( ref Int32 value, Int32 min = 0, Int32 max = 1 ) {
            if ( value < min ) {
                value = min;
            } else if ( value > max ) {
                value = max;
            }
        }

        /// <summary>
        /// Floors value + 0.5, so halves go toward positive infinity: 2.5 gives 3, -2.5 gives -2,
        /// unlike Math.Round's default of halves to even. JavaScript's Math.round, named in the
        /// template, rounds halves the same way.
        /// </summary>
        [InlineCode("Math.round({value})")]
        public static Int32 Round( Double value ) => (Int32) Math.Floor( value + 0.5 );

        [InlineCode("Math.round({value})")]
        public static Double RoundF( Double value ) => Math.Floor( value + 0.5 );

        /// <summary>
        /// Scales by 10^precision, rounds, and scales back: 1.2345 with 2 becomes 123.45, then 123,
        /// then 1.23. A negative precision rounds to tens and above: 1234 with -1 gives 1230.
        /// </summary>
        public static Double RoundF( Double value, Int32 precision ) {
            if ( precision == 0 )
                return RoundF( value );
            var p = Math.Pow( 10, precision );
            return RoundF( value * p ) / p;
        }

        [InlineCode("Math.ceil({value})")]
        public static Int32 Ceiling( Double value ) => (Int32) Math.Ceiling( value );

        /// <summary>
        /// Same scaling with a ceiling: 1.231 with 2 gives 124 / 100 = 1.24. Precision 0 goes
        /// through the Int32 Ceiling.
        /// </summary>
        public static Double CeilingF( Double value, Int32 precision ) {
            if ( precision == 0 )
                return Ceiling( value );
            var p = Math.Pow( 10, precision );
            return Math.Ceiling( value * p ) / p;
        }

        [InlineCode("Math.floor({value})")]
        public static Int32 Floor( Double value ) => (Int32) Math.Floor( value );

        /// <summary>
        /// Floor counterpart: 1.239 with 2 gives 1.23, and -1.231 with 2 gives -1.24.
        /// </summary>
        public static Double FloorF( Double value, Int32 precision ) {
            if ( precision == 0 )
                return Floor( value );
            var p = Math.Pow( 10, precision );
            return Math.Floor( value * p ) / p;
        }

        /// <summary>
        /// For positive max, maps value into [0, max): -1 wrapped by 5 is -1 % 5 = -1, plus 5 gives
        /// 4. A zero max returns 0 instead of dividing by zero.
        /// </summary>
        public static Int32 Wrap( Int32 value, Int32 max ) {
            if ( max == 0 ) return 0;
            var modulo = value % max;
            return modulo >= 0 ? modulo : (modulo + max) % max;
        }

        /// <summary>
        /// Shifts to a zero-based range and back, giving [min, max): 25 in [10, 20) gives 15, 9
        /// gives 19.
        /// </summary>
        public static Int32 Wrap( Int32 value, Int32 min, Int32 max ) {
            return Wrap( value - min, max - min ) + min;
        }

        /// <summary>
        /// The trailing % matters for floating values: a tiny negative remainder plus max can round
        /// to max itself, and the extra % turns that into 0.
        /// </summary>
        public static Single Wrap( Single value, Single max ) {
            if ( max == 0 ) return 0;
            var modulo = value % max;
            return modulo < 0 ? (modulo + max) % max : modulo;
        }

        public static Single Wrap( Single value, Single min, Single max ) {
            return Wrap( value - min, max - min ) + min;
        }

        public static Double Wrap( Double value, Double max ) {
            if ( max == 0 ) return 0;
            var modulo = value % max;
            return modulo < 0 ? (modulo + max) % max : modulo;
        }

        public static Double Wrap( Double value, Double min, Double max ) {
            return Wrap( value - min, max - min ) + min;
        }

        /// <summary>
        /// Amounts outside [0, 1] extrapolate: Lerp(10, 20, 1.5) is 25.
        /// </summary>
        public static Single Lerp( Single value1, Single value2, Single amount ) {
            return value1 + (value2 - value1) * amount;
        }

        public static Double Lerp( Double value1, Double value2, Double amount ) {
            return value1 + (value2 - value1) * amount;
        }

        /// <summary>
        /// value &amp; (value - 1) clears the lowest set bit, leaving zero only when one bit was
        /// set: 8 &amp; 7 is 0, 6 &amp; 5 is 4. value &gt; 0 excludes zero and negatives, including
        /// Int32.MinValue, whose single bit would otherwise pass.
        /// </summary>
        public static Boolean IsPowerOfTwo( Int32 value ) => value > 0 && ((value & (value - 1)) == 0);

        /// <summary>
        /// Scan seeded with 0, which is also what an empty array returns; the unsigned overloads
        /// work the same way.
        /// </summary>
        public static Byte Max( params Byte[] args ) {
            Byte result = 0;
            for ( var i = 0; i < args.Length; i++ ) {
                if ( args[i] > result ) {
                    result = args[i];
                }
            }

            return result;
        }

        /// <summary>
        /// Calls with one or two arguments bind to these overloads rather than the params form, so
        /// no array is built.
        /// </summary>
        public static Byte Max( Byte arg0 ) => arg0;

        public static Byte Max( Byte arg0, Byte arg1 ) => arg0 > arg1 ? arg0 : arg1;

        /// <summary>
        /// Seeded with Double.MinValue, the most negative finite double, which is returned for an
        /// empty array or one holding only NaN or negative infinity; NaN never wins a &gt;
        /// comparison.
        /// </summary>
        public static Double Max( params Double[] args ) {
            var result = Double.MinValue;
            for ( var i = 0; i < args.Length; i++ ) {
                if ( args[i] > result ) {
                    result = args[i];
                }
            }

            return result;
        }

        public static Double Max( Double arg0 ) => arg0;

        /// <summary>
        /// If either argument is NaN the comparison is false and arg1 is returned.
        /// </summary>
        public static Double Max( Double arg0, Double arg1 ) => arg0 > arg1 ? arg0 : arg1;

        public static Single Max( params Single[] args ) {
            var result = Single.MinValue;
            for ( var i = 0; i < args.Length; i++ ) {
                if ( args[i] > result ) {
                    result = args[i];
                }
            }

            return result;
        }

        public static Single Max( Single arg0 ) => arg0;

        public static Single Max( Single arg0, Single arg1 ) => arg0 > arg1 ? arg0 : arg1;

        public static Int32 Max( params Int32[] args ) {
            var result = Int32.MinValue;
            for ( var i = 0; i < args.Length; i++ ) {
                if ( args[i] > result ) {
                    result = args[i];
                }
            }

            return result;
        }

        public static Int32 Max( Int32 arg0 ) => arg0;

        public static Int32 Max( Int32 arg0, Int32 arg1 ) => arg0 > arg1 ? arg0 : arg1;

        public static SByte Max( params SByte[] args ) {
            SByte result = SByte.MinValue;
            for ( var i = 0; i < args.Length; i++ ) {
                if ( args[i] > result ) {
                    result = args[i];
                }
            }

            return result;
        }

        public static SByte Max( SByte arg0 ) => arg0;

        public static SByte Max( SByte arg0, SByte arg1 ) => arg0 > arg1 ? arg0 : arg1;

        public static Int16 Max( params Int16[] args ) {
            Int16 result = Int16.MinValue;
            for ( var i = 0; i < args.Length; i++ ) {
                if ( args[i] > result ) {
                    result = args[i];
                }
            }

            return result;
        }

        public static Int16 Max( Int16 arg0 ) => arg0;
        public static Int16 Max( Int16 arg0, Int16 arg1 ) => arg0 > arg1 ? arg0 : arg1;

        public static UInt32 Max( params UInt32[] args ) {
            UInt32 result = 0;
            for ( var i = 0; i < args.Length; i++ ) {
                if ( args[i] > result ) {
                    result = args[i];
                }
            }

            return result;
        }

        public static UInt32 Max( UInt32 arg0 ) => arg0;
        public static UInt32 Max( UInt32 arg0, UInt32 arg1 ) => arg0 > arg1 ? arg0 : arg1;

        public static UInt16 Max( params UInt16[] args ) {
            UInt16 result = 0;
            for ( var i = 0; i < args.Length; i++ ) {
                if ( args[i] > result ) {
                    result = args[i];
                }
            }

            return result;
        }

        public static UInt16 Max( UInt16 arg0 ) => arg0;
        public static UInt16 Max( UInt16 arg0, UInt16 arg1 ) => arg0 > arg1 ? arg0 : arg1;

        /// <summary>
        /// Min scans mirror Max, seeded with the type's MaxValue, which an empty array returns.
        /// </summary>
        public static Byte Min( params Byte[] args ) {
            Byte result = Byte.MaxValue;
            for ( var i = 0; i < args.Length; i++ ) {
                if ( args[i] < result ) {
                    result = args[i];
                }
            }

            return result;
        }

        public static Byte Min( Byte arg0 ) => arg0;
    
        public static Byte Min( Byte arg0, Byte arg1 ) => arg0 < arg1 ? arg0 : arg1;

        public static Double Min( params Double[] args ) {
            var result = Double.MaxValue;
            for ( var i = 0; i < args.Length; i++ ) {
                if ( args[i] < result ) {
                    result = args[i];
                }
            }

            return result;
        }

        public static Double Min( Double arg0 ) => arg0;
    
        public static Double Min( Double arg0, Double arg1 ) => arg0 < arg1 ? arg0 : arg1;

        public static Single Min( params Single[] args ) {
            var result = Single.MaxValue;
            for ( var i = 0; i < args.Length; i++ ) {
                if ( args[i] < result ) {
                    result = args[i];
                }
            }

            return result;
        }

        public static Single Min( Single arg0 ) => arg0;
    
        public static Single Min( Single arg0, Single arg1 ) => arg0 < arg1 ? arg0 : arg1;

        public static Int32 Min( params Int32[] args ) {
            var result = Int32.MaxValue;
            for ( var i = 0; i < args.Length; i++ ) {
                if ( args[i] < result ) {
                    result = args[i];
                }
            }

            return result;
        }

        public static Int32 Min( Int32 arg0 ) => arg0;
    
        public static Int32 Min( Int32 arg0, Int32 arg1 ) => arg0 < arg1 ? arg0 : arg1;

        public static SByte Min( params SByte[] args ) {
            SByte result = SByte.MaxValue;
            for ( var i = 0; i < args.Length; i++ ) {
                if ( args[i] < result ) {
                    result = args[i];
                }
            }

            return result;
        }

        public static SByte Min( SByte arg0 ) => arg0;

        public static SByte Min( SByte arg0, SByte arg1 ) => arg0 < arg1 ? arg0 : arg1;

        public static Int16 Min( params Int16[] args ) {
            Int16 result = Int16.MaxValue;
            for ( var i = 0; i < args.Length; i++ ) {
                if ( args[i] < result ) {
                    result = args[i];
                }
            }

            return result;
        }

        public static Int16 Min( Int16 arg0 ) => arg0;
    
        public static Int16 Min( Int16 arg0, Int16 arg1 ) => arg0 < arg1 ? arg0 : arg1;

        public static UInt32 Min( params UInt32[] args ) {
            UInt32 result = UInt32.MaxValue;
            for ( var i = 0; i < args.Length; i++ ) {
                if ( args[i] < result ) {
                    result = args[i];
                }
            }

            return result;
        }

        public static UInt32 Min( UInt32 arg0 ) => arg0;

        public static UInt32 Min( UInt32 arg0, UInt32 arg1 ) => arg0 < arg1 ? arg0 : arg1;

        public static UInt16 Min( params UInt16[] args ) {
            UInt16 result = UInt16.MaxValue;
            for ( var i = 0; i < args.Length; i++ ) {
                if ( args[i] < result ) {
                    result = args[i];
                }
            }

            return result;
        }

        public static UInt16 Min( UInt16 arg0 ) => arg0;
    
        public static UInt16 Min( UInt16 arg0, UInt16 arg1 ) => arg0 < arg1 ? arg0 : arg1;

        /// <summary>
        /// Computes in double and truncates to Int32: Pow(2, 10) is 1024, while Pow(2, -1) = 0.5
        /// truncates to 0.
        /// </summary>
        public static Int32 Pow( Int32 number, Int32 exponent ) => (Int32) Math.Pow( number, exponent );

        public static Single Pow( Single number, Single exponent ) => (Single) Math.Pow( number, exponent );

        [Reflectable( false )]
        public static Boolean TryParseHex( String hex, out Byte number ) {
            if ( hex.Length < 1 ) {
                number = 0;
                return false;
            }

            var nibble1 = CharHexToByte( hex, 0 );

            if ( nibble1 > 0xF ) {
                number = 0;
                return false;
            }

            if ( hex.Length < 2 ) {
                number = (Byte) nibble1;
                return true;
            }

            var nibble2 = CharHexToByte( hex, 1 );

            if ( nibble2 > 0xF ) {
                number = 0;
                return false;
            }

            number = (Byte) ((nibble1 << 4) | nibble2);
            return true;
        }

        [Reflectable( false )]
        public static Boolean TryParseHex( String str, Int32 offset, out Byte number, Boolean matchExactSize ) {
            if ( matchExactSize ) {
                if ( offset + 1 >= str.Length ) {
                    number = 0;
                    return false;
                }

                var nibble1 = CharHexToByte( str, offset );
    
                if ( nibble1 > 0xF ) {
                    number = 0;
                    return false;
                }

                var nibble2 = CharHexToByte( str, offset + 1 );
    
                if ( nibble2 > 0xF ) {
                    number = 0;
                    return false;
                }

                number = (Byte) ((nibble1 << 4) | nibble2);
                return true;
            }

            if ( offset >= str.Length ) {
                number = 0;
                return false;
            }

            var nibble = CharHexToByte( str, offset );

            if ( nibble > 0xF ) {
                number = 0;
                return false;
            }

            // In loose mode a first digit at the end of the string, or followed by a non-hex
            // character, returns that one digit.
            if ( offset + 1 >= str.Length ) {
                number = (Byte) nibble;
                return true;
            }

            var nextNibble = CharHexToByte( str, offset + 1 );

            if ( nextNibble > 0xF ) {
                number = (Byte) nibble;
                return true;
            }

            number = (Byte) ((nibble << 4) | nextNibble);
            return true;
        }

        /// <summary>
        /// Per-thread digit scratch, so parses on different threads do not overwrite each other.
        /// The lazy property is needed because a ThreadStatic initializer would run on only one
        /// thread; 8 slots match the maxHexLength limit.
        /// </summary>
        [ThreadStatic]
        private static Byte[] _hexCharValues;
        private static Byte[] hexCharValues => _hexCharValues ?? (_hexCharValues = new Byte[ 8 ]);

        [Reflectable( false )]
        public static Boolean TryParseHex( String str, Int32 offset, out Int32 number, Boolean matchExactSize, Int32 maxHexLength = 8, Endian endian = Endian.Big ) {
            if ( endian == Endian.System )
                endian = isLittleEndian ? Endian.Little : Endian.Big;

			// Eight nibbles fill the 32 result bits and the 8 buffer slots.
			if ( maxHexLength > 8 )
				throw new ArgumentOutOfRangeException( "maxHexLength", "TryParseHex can't parse hexadecimal strings of length greater than 8." );

            var i = offset;
            var digitCount = 0;
            var digits = hexCharValues;
			while ( digitCount < maxHexLength && i < str.Length ) { 
                Byte hexbyte = (Byte) CharHexToByte( str, i );
				if ( hexbyte > 0xF )
					break;
				digits[ digitCount ] = hexbyte;
                ++digitCount;
                ++i;
			}

			if ( digitCount == 0 || (matchExactSize && digitCount < maxHexLength) ) {
				number = 0;
				return false;
			}

			// The last digit is the lowest nibble and each earlier one sits 4 bits higher, so
			// "1A2" gives 0x1A2 = 418. With eight digits the first lands in the sign bit:
			// "FFFFFFFF" gives -1.
			if ( endian == Endian.Big ) {
				var shift = 0;
				var accum = 0;
				for ( var j = digitCount - 1; j >= 0; --j ) {
					accum |= digits[ j ] << shift;
					shift += 4;
				}
				number = accum;
				return true;
			} else {
				var accum = 0;
				var shift = 24;
				for ( var j = digitCount - 1; j >= 0; j -= 2 ) {
					int nibbles;
					if ( (j - 1) < 0 )
						nibbles = digits[ j ];
					else
						nibbles = (digits[ j - 1 ] << 4) | digits[ j ];

					accum |= nibbles << shift;
					shift -= 8;
				}
				number = accum;
				return true;
			}
        }

        /// <summary>
        /// Starts at 0 and needs exactly hexLength digits, so "FF" with the default length 8 fails;
        /// characters past hexLength are not read.
        /// </summary>
        [Reflectable( false )]
        public static Boolean TryParseHex( String hex, out Int32 number, Int32 hexLength = 8, Endian endian = Endian.Big ) =>
            TryParseHex( hex, 0, out number, true, hexLength, endian );

        /// <summary>
        /// Returns 0 to 15 for a digit of either case and 0xFF otherwise; callers treat anything
        /// above 0xF as not a hex digit.
        /// </summary>
        private static Int32 CharHexToByte( String s, Int32 i ) {
            switch ( s[ i ] ) {
                case '0':
                    return 0x0;
                case '1':
                    return 0x1;
                case '2':
                    return 0x2;
                case '3':
                    return 0x3;
                case '4':
                    return 0x4;
                case '5':
                    return 0x5;
                case '6':
                    return 0x6;
                case '7':
                    return 0x7;
                case '8':
                    return 0x8;
                case '9':
                    return 0x9;
                case 'A':
                case 'a':
                    return 0xA;
                case 'B':
                case 'b':
                    return 0xB;
                case 'C':
                case 'c':
                    return 0xC;
                case 'D':
                case 'd':
                    return 0xD;
                case 'E':
                case 'e':
                    return 0xE;
                case 'F':
                case 'f':
                    return 0xF;
                default:
                    return 0xFF;
            }
        }

        [Reflectable( false )]
        public static Boolean TryParseNumber( String s, out Double result ) {
            if ( Double.TryParse( s, NumberStyles.Float, CultureInfo.InvariantCulture, out var res ) ) {
                result = res;
                return true;
            }

            result = Double.NaN;
            return false;
        }

        /// <summary>
        /// Returns NaN on failure instead of reporting it, so callers test with Double.IsNaN.
        /// </summary>
        public static Double ParseNumber( String s ) {
            if ( Double.TryParse( s, NumberStyles.Float, CultureInfo.InvariantCulture, out var result ) )
                return result;
            return Double.NaN;
        }

        [Reflectable( false )]
        public static Boolean TryParseInt( String s, out Int32 result ) {
            if ( Int32.TryParse( s, NumberStyles.Integer, CultureInfo.InvariantCulture, out var res ) ) {
                result = res;
                return true;
            }

            result = 0;
            return false;
        }

        /// <summary>
        /// Throws FormatException for anything TryParseInt rejects, including out-of-range numbers.
        /// </summary>
        public static Int32 ParseInt( String s ) {
            if ( Int32.TryParse( s, NumberStyles.Integer, CultureInfo.InvariantCulture, out var result ) )
                return result;
            throw new FormatException( "Could not convert value '" + s + "' to integer" );
        }

        /// <summary>
        /// 8 gives 3 within floating error, 0 gives negative infinity, negatives give NaN.
        /// </summary>
        public static Double Log2( Double exposure ) => Math.Log( exposure, 2 );

        static Calc() {
            isLittleEndian = BitConverter.IsLittleEndian;
        }
        /// <summary>
        /// Masks over Fix53.Raw: the low 21 bits form the fraction, FloorMask clears them, and the
        /// halved mask, 0xFFFFF, is the largest fraction that still rounds down.
        /// </summary>
        private const Int64 Fix53FractionMask     = 0x1FFF_FF;
        private const Int64 Fix53FloorMask        = unchecked((Int64)0xFFFF_FFFF_FFE0_0000);
        private const Int64 Fix53FractionMaskHalved = Fix53FractionMask / 2;

        /// <summary>
        /// Flips the raw sign when negative. Throughout this file the true flag accompanies raw
        /// values and false plain numbers.
        /// </summary>
        public static Fix53 Abs( Fix53 value ) {
            var mul = value.Raw < 0L ? -1L : 1L;
            return new Fix53( value.Raw * mul, true );
        }

        /// <summary>
        /// Clearing the fraction bits rounds the raw down to a multiple of 0x200000; in two's
        /// complement this moves negative values toward negative infinity as well. Raws below the
        /// bound throw OverflowException before masking.
        /// </summary>
        public static Fix53 Floor( Fix53 value ) {
            if ( value.Raw < -9007199252643840L )
                throw new OverflowException();
            return new Fix53( value.Raw & Fix53FloorMask, true );
        }

        /// <summary>
        /// Floors, then steps up with the type's ++ operator if fraction bits were set, so whole
        /// values return unchanged. Raws above the bound throw; those below the negative bound,
        /// which Floor rejects, go through Floor(value + Fix53.One).
        /// </summary>
        public static Fix53 Ceiling( Fix53 value ) {
            if ( value.Raw > 9007199252643840L )
                throw new OverflowException();
            if ( value.Raw < -9007199252643840L )
                return Floor( value + Fix53.One );
            var floored = Floor( value );
            if ( floored.Raw != value.Raw )
                ++floored;
            return floored;
        }

        [Reflectable( false )]
        public static Fix53 DivRem( Fix53 x, Fix53 y, out Fix53 result ) {
            result = x % y;
            return Truncate( x / y );
        }

        public static Double Log( Fix53 value ) => Math.Log( (Double) value );

        public static Double Log10( Fix53 value ) => Math.Log10( (Double) value );

        public static Double Log( Fix53 value, Fix53 newbase ) => Log( value, (Double) newbase );

        /// <summary>
        /// Base 1 throws, since ln 1 is zero. The final test turns a negative-zero result into
        /// positive zero; NaN passes through since NaN != 0.
        /// </summary>
        public static Double Log( Fix53 value, Double newbase ) {
            if ( newbase == 1 )
                throw new ArgumentException( "Base value cannot be 1.", "newbase" );
            var result = Log( value ) / Math.Log( newbase );
            return result != 0 ? result : 0;
        }

        /// <summary>
        /// Compares Raw directly; an empty array returns Fix53.MinValue, and Min below returns
        /// Fix53.MaxValue.
        /// </summary>
        public static Fix53 Max( params Fix53[] args ) {
            var result = Fix53.MinValue;
            for ( var i = 0; i < args.Length; ++i ) {
                if ( args[i].Raw > result.Raw ) {
                    result = args[i];
                }
            }

            return result;
        }

        public static Fix53 Min( params Fix53[] args ) {
            var result = Fix53.MaxValue;
            for ( var i = 0; i < args.Length; ++i ) {
                if ( args[i].Raw < result.Raw ) {
                    result = args[i];
                }
            }

            return result;
        }

        /// <summary>
        /// Fractions above half take the ceiling, so exactly half rounds toward positive infinity,
        /// matching the double Round. Masking a negative raw gives its distance above the floor, so
        /// the test also holds below zero.
        /// </summary>
        public static Fix53 Round( Fix53 value ) {
            var raw = value.Raw;
            return (raw & Fix53FractionMask) > Fix53FractionMaskHalved
                    ? Ceiling( value )
                    : Floor( value );
        }

        /// <summary>
        /// Nonzero digits go through double RoundF; digits 0 uses the fixed-point Round.
        /// </summary>
        public static Double Round( Fix53 value, Int32 digits ) => digits != 0 ? RoundF( (Double) value, digits ) : (Double) Round( value );

        /// <summary>
        /// Positive values floor, negative values take the ceiling, zero is returned as is.
        /// </summary>
        public static Fix53 Truncate( Fix53 value ) {
            if ( value.Raw > 0L )
                return Floor( value );
            if ( value.Raw < 0L )
                return Ceiling( value );
            return value;
        }

        public static Int32 Sign( Fix53 value ) {
            if ( value.Raw > 0L )
                return 1;
            if ( value.Raw < 0L )
                return -1;
            return 0;
        }
        public static Fix53 SignFix( Fix53 value ) {
            if ( value.Raw > 0L )
                return Fix53.One;
            if ( value.Raw < 0L )
                return Fix53.MinusOne;
            return Fix53.Zero;
        }

        /// <summary>
        /// These convert to Double and call System.Math, so results carry double precision, not
        /// Fix53 precision.
        /// </summary>
        public static Double Sin( Fix53 value ) => Math.Sin( (Double) value );

        public static Double Cos( Fix53 value ) => Math.Cos( (Double) value );

        public static Double Tan( Fix53 value ) => Math.Tan( (Double) value );

        public static Double Sinh( Fix53 value ) => Math.Sinh( (Double) value );

        public static Double Cosh( Fix53 value ) => Math.Cosh( (Double) value );

        public static Double Tanh( Fix53 value ) => Math.Tanh( (Double) value );

        public static Double Acos( Fix53 value ) => Math.Acos( (Double) value );

        public static Double Asin( Fix53 value ) => Math.Asin( (Double) value );

        public static Double Atan( Fix53 value ) => Math.Atan( (Double) value );

        public static Double Atan2( Fix53 y, Double x ) => Math.Atan2( (Double) y, x );

        public static Double Atan2( Fix53 y, Fix53 x ) => Math.Atan2( (Double) y, (Double) x );

        public static Double Atan2( Double y, Fix53 x ) => Math.Atan2( y, (Double) x );

        public static Double Exp( Fix53 value ) => Math.Exp( (Double) value );

        public static Fix53 ExpFix( Int32 exponent ) => PowFix( Fix53.E, exponent );

        public static Double Pow( Fix53 value, Double exponent ) => Math.Pow( (Double) value, exponent );

        public static Double Sqrt( Fix53 value ) => Math.Sqrt( (Double) value );

        /// <summary>
        /// One returns itself for any exponent; MinusOne gives +1 or -1 by exponent parity. A
        /// negative exponent returns One divided by the positive power.
        /// </summary>
        public static Fix53 PowFix( Fix53 value, Int32 exponent ) {
            if ( value.Raw == Fix53.One.Raw )
                return value;
            if ( value.Raw == Fix53.MinusOne.Raw )
                return new Fix53( Math.Pow( -1, exponent ), false );
            if ( exponent < 0 )
                return Fix53.One / PowFix( value, -exponent );
            switch ( exponent ) {
                case 0:
                    return Fix53.One;
                case 1:
                    return value;
                case 2:
                    return value * value;
                default:
                    // Treating each value as raw / One.Raw, value^e rescaled by One.Raw is raw^e /
                    // One.Raw^(e-1); exponent 3 gives raw³ / One.Raw². BigInteger keeps the power
                    // from overflowing Int64, and its division truncates toward zero before the
                    // Double conversion.
                    return
                            new Fix53(
                                    (Double) (
                                            BigInteger.Pow( new BigInteger( value.Raw ), exponent )
                                            /
                                            BigInteger.Pow( new BigInteger( Fix53.One.Raw ), exponent - 1 ))
                                    , true );
            }
        }

        public static Fix53 Mod( Fix53 a, Int32 n ) => Mod( a, new Fix53( n, false ) );

        /// <summary>
        /// Same sign rule as the Int32 Mod: the result takes the sign of n, and a zero n throws.
        /// </summary>
        public static Fix53 Mod( Fix53 a, Fix53 n ) {
            if ( n.Raw == 0 ) {
                throw new ArgumentOutOfRangeException( "n", "(a mod 0) is undefined." );
            }

            var result = a % n;

            return n.Raw > 0 && result.Raw < 0 || n.Raw < 0 && result.Raw > 0
                    ? result + n
                    : result;
        }

        /// <summary>
        /// Optional parameters need compile-time constants, so the bounds default to null and are
        /// replaced with Fix53.Zero and Fix53.One before comparing.
        /// </summary>
        public static Fix53 Clamp( Fix53 value, Fix53? min = null, Fix53? max = null ) {
            min = ( min ?? Fix53.Zero );
            max = ( max ?? Fix53.One );
            if ( value < min ) {
                value = min.Value;
            } else if ( value > max ) {
                value = max.Value;
            }

            return value;
        }

        [Reflectable( false )]
        public static void Clamp( ref Fix53 value, Fix53? min = null, Fix53? max = null ) {
            min = ( min ?? Fix53.Zero );
            max = ( max ?? Fix53.One );
            if ( value < min ) {
                value = min.Value;
            } else if ( value > max ) {
                value = max.Value;
            }
        }

        /// <summary>
        /// Same wrapping as the Int32 Wrap using the Fix53 % operator; a zero max returns
        /// Fix53.Zero.
        /// </summary>
        public static Fix53 Wrap( Fix53 value, Fix53 max ) {
            if ( max.Raw == 0L ) return Fix53.Zero;
            var modulo = value % max;
            return modulo.Raw >= 0L ? modulo : (modulo + max) % max;
        }

        public static Fix53 Wrap( Fix53 value, Fix53 min, Fix53 max ) {
            return Wrap( value - min, max - min ) + min;
        }

        /// <summary>
        /// Works in double and returns a double; the Fix53 amount overload below stays in
        /// fixed-point arithmetic.
        /// </summary>
        public static Double Lerp( Fix53 value1, Fix53 value2, Double amount ) {
            var v1 = (Double) value1;
            return v1 + ((Double) value2 - v1) * amount;
        }

        public static Fix53 Lerp( Fix53 value1, Fix53 value2, Fix53 amount ) {
            return value1 + ((value2 - value1) * amount);
        }
    }
}
