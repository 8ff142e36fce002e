/*
 * Appends integers as decimal text and bytes as uppercase hexadecimal to a StringBuilder without
 * building a temporary string for each number. Decimal output takes every piece from a table of
 * 256 cached strings: values up to 255 are appended directly, and larger ones are split by
 * repeated division by 100 into two-digit groups, each zero-padded. The signed overloads write the
 * minus sign and pass the magnitude to the unsigned ones. The type's minimum value is appended as
 * a fixed literal, because its negation overflows. The hex overloads fill a reusable per-thread
 * char buffer and append it in one call, while the char helpers forward straight to
 * StringBuilder.Append.
 */
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using Brivizo.Collections;

namespace Brivizo {
    public static class StringBuilderExtensions {
        /// <summary>
        /// Holds the decimal text of 0 through 255, indexed by the value itself and built once when
        /// the class is initialised with ToStringInvariant. Every decimal path appends from here,
        /// so any index used must already be known to lie in 0..255.
        /// </summary>
        internal static string[] ByteStrings = Enumerable.Range(0, 256).Select(i => i.ToStringInvariant()).ToArray();

        #region Int and UInt

        /// <summary>
        /// Values from 0 to 255 are looked up directly. Other negatives append '-' and then the
        /// magnitude as uint, so -300 becomes '-' followed by "300". Positives above 255 go to the
        /// uint overload.
        /// </summary>
        public static void AppendNonAlloc(this StringBuilder str, int value) {
            if(value >= 0 && value <= byte.MaxValue) {
                str.Append(ByteStrings[value]);
            } else if(value == int.MinValue) {
                // Negating int.MinValue gives int.MinValue again in unchecked arithmetic, so its
                // text is appended whole instead.
                str.Append("-2147483648");
            } else if(value < 0) {
                str.Append('-');
                // Here value lies between int.MinValue+1 and -1, so -value is positive and fits in
                // uint unchanged.
                AppendNonAlloc(str, (uint)-value);
            } else {
                AppendNonAlloc(str, (uint)value);
            }
        }

        /// <summary>
        /// Small values come straight from the table, and anything above 255 goes to the base-100
        /// splitter.
        /// </summary>
        public static void AppendNonAlloc(this StringBuilder str, uint value) {
            if(value <= byte.MaxValue) {
                str.Append(ByteStrings[value]);
            } else {
                AppendNonAllocRecursive(str, value);
            }
        }

        /// <summary>
        /// Appends the leading digits first by recursing on value/100, then the last two digits.
        /// For example, 12345 splits into 123 and 45, the recursion appends "123" from the table,
        /// and then "45" follows. The leading group is whatever first drops to 255 or less, so it
        /// can have one to three digits, while every later group is exactly two. uint.MaxValue
        /// needs five nested calls.
        /// </summary>
        static void AppendNonAllocRecursive(StringBuilder str, uint value) {
            if(value <= byte.MaxValue) {
                str.Append(ByteStrings[value]);
            } else {
                // num is always 0..99 and div is always smaller than value, so the recursion ends
                // and the table index stays in range.
                var num  = (value % 100);
                var div  = (value / 100);
                AppendNonAllocRecursive(str, div);
                // Inner groups must keep two digits. Without this pad, 1005 (groups 10 and 5)
                // would print as "105".
                if(num < 10) {
                    str.Append('0');
                }
                str.Append(ByteStrings[num]);
            }
        }

        #endregion

        #region Long and ULong

        /// <summary>
        /// Same scheme as the int overload: table lookup for 0..255, a literal for the minimum, '-'
        /// plus the unsigned magnitude for other negatives.
        /// </summary>
        public static void AppendNonAlloc(this StringBuilder str, long value) {
            if(value >= 0 && value <= byte.MaxValue) {
                str.Append(ByteStrings[value]);
            } else if(value == long.MinValue) {
                // long.MinValue cannot be negated without overflow, so its text is written out
                // whole.
                str.Append("-9223372036854775808");
            } else if(value < 0) {
                str.Append('-');
                // value is between long.MinValue+1 and -1 here, so its negation is positive and
                // the cast keeps it exactly.
                AppendNonAlloc(str, (ulong)-value);
            } else {
                AppendNonAlloc(str, (ulong)value);
            }
        }

        /// <summary>
        /// Small values are taken from the table, and the rest go to the ulong splitter.
        /// </summary>
        public static void AppendNonAlloc(this StringBuilder str, ulong value) {
            if(value <= byte.MaxValue) {
                str.Append(ByteStrings[value]);
            } else {
                AppendNonAllocRecursive(str, value);
            }
        }

        /// <summary>
        /// Works like the uint splitter: it recurses on value/100 first and then appends the
        /// zero-padded last two digits. ulong.MaxValue, with 20 digits, needs ten nested calls
        /// before the leading "18" is reached.
        /// </summary>
        static void AppendNonAllocRecursive(StringBuilder str, ulong value) {
            if(value <= byte.MaxValue) {
                str.Append(ByteStrings[value]);
            } else {
                var num  = (value % 100);
                var div  = (value / 100);
                AppendNonAllocRecursive(str, div);
                // This keeps the zero inside groups such as 1844674407370955 | 05, which would
                // otherwise lose a digit.
                if(num < 10) {
                    str.Append('0');
                }
                str.Append(ByteStrings[num]);
            }
        }

        #endregion


        #region Hexadecimal

        /// <summary>
        /// Gives each thread its own scratch buffer, so concurrent hex calls on different threads
        /// don't write into each other's chars. The field starts null on every thread and is
        /// created lazily by GetChars.
        /// </summary>
        [ThreadStatic]
        static char[] _chars;
        /// <summary>
        /// Returns the current thread's buffer if it holds at least count chars, otherwise replaces
        /// it with one of exactly count. The buffer only grows, and it is never cleared. Callers
        /// must therefore write every slot they append and finish with it before the next call on
        /// the same thread.
        /// </summary>
        static char[] GetChars(int count) {
            if(_chars != null && _chars.Length >= count) {
                return _chars;
            }
            return _chars = new char[count];
        }

        /// <summary>
        /// Always appends exactly two uppercase characters. Masking with 0xF0 keeps the high nibble
        /// as a multiple of 16, which selects the first digit, and masking with 0x0F selects the
        /// second, so 0x3C gives "3C" and 7 gives "07".
        /// </summary>
        public static void AppendHex(this StringBuilder str, byte value) {
            switch(value & 0xF0) {
                case 0x00: str.Append('0'); break;
                case 0x10: str.Append('1'); break;
                case 0x20: str.Append('2'); break;
                case 0x30: str.Append('3'); break;
                case 0x40: str.Append('4'); break;
                case 0x50: str.Append('5'); break;
                case 0x60: str.Append('6'); break;
                case 0x70: str.Append('7'); break;
                case 0x80: str.Append('8'); break;
                case 0x90: str.Append('9'); break;
                case 0xA0: str.Append('A'); break;
                case 0xB0: str.Append('B'); break;
                case 0xC0: str.Append('C'); break;
                case 0xD0: str.Append('D'); break;
                case 0xE0: str.Append('E'); break;
                case 0xF0: str.Append('F'); break;
            }
            switch(value & 0x0F) {
                case 0x00: str.Append('0'); break;
                case 0x01: str.Append('1'); break;
                case 0x02: str.Append('2'); break;
                case 0x03: str.Append('3'); break;
                case 0x04: str.Append('4'); break;
                case 0x05: str.Append('5'); break;
                case 0x06: str.Append('6'); break;
                case 0x07: str.Append('7'); break;
                case 0x08: str.Append('8'); break;
                case 0x09: str.Append('9'); break;
                case 0x0A: str.Append('A'); break;
                case 0x0B: str.Append('B'); break;
                case 0x0C: str.Append('C'); break;
                case 0x0D: str.Append('D'); break;
                case 0x0E: str.Append('E'); break;
                case 0x0F: str.Append('F'); break;
            }
        }

        /// <summary>
        /// If count is zero or negative, nothing is appended. An offset at or past Length throws
        /// for "offset", and offset+count past Length throws for "count". For example, with a
        /// length of 4, offset 2 and count 2 give end 4, which is accepted and produces four chars.
        /// </summary>
        public static void AppendHex(this StringBuilder str, BinaryData bin, int offset, int count) {
            if(count <= 0) {
                return;
            }
            if(offset >= bin.Length) {
                throw new ArgumentOutOfRangeException("offset");
            }
            var end = offset + count;
            if(end > bin.Length) {
                throw new ArgumentOutOfRangeException("count");
            }
            // Two hex chars are produced per byte, so the buffer needs count*2 slots.
            var charCount = count * 2;
            var chars = GetChars(charCount);
            // i walks the source from offset while j walks the buffer from 0, so output always
            // starts at chars[0] whatever the offset. Byte 0xA7 writes 'A' at j and '7' at j+1.
            for(int i = offset, j = 0; i < end; ++i, j += 2) {
                var value = bin[i];
                switch(value & 0xF0) {
                    case 0x00: chars[j] = '0'; break;
                    case 0x10: chars[j] = '1'; break;
                    case 0x20: chars[j] = '2'; break;
                    case 0x30: chars[j] = '3'; break;
                    case 0x40: chars[j] = '4'; break;
                    case 0x50: chars[j] = '5'; break;
                    case 0x60: chars[j] = '6'; break;
                    case 0x70: chars[j] = '7'; break;
                    case 0x80: chars[j] = '8'; break;
                    case 0x90: chars[j] = '9'; break;
                    case 0xA0: chars[j] = 'A'; break;
                    case 0xB0: chars[j] = 'B'; break;
                    case 0xC0: chars[j] = 'C'; break;
                    case 0xD0: chars[j] = 'D'; break;
                    case 0xE0: chars[j] = 'E'; break;
                    case 0xF0: chars[j] = 'F'; break;
                }
                switch(value & 0x0F) {
                    case 0x00: chars[j + 1] = '0'; break;
                    case 0x01: chars[j + 1] = '1'; break;
                    case 0x02: chars[j + 1] = '2'; break;
                    case 0x03: chars[j + 1] = '3'; break;
                    case 0x04: chars[j + 1] = '4'; break;
                    case 0x05: chars[j + 1] = '5'; break;
                    case 0x06: chars[j + 1] = '6'; break;
                    case 0x07: chars[j + 1] = '7'; break;
                    case 0x08: chars[j + 1] = '8'; break;
                    case 0x09: chars[j + 1] = '9'; break;
                    case 0x0A: chars[j + 1] = 'A'; break;
                    case 0x0B: chars[j + 1] = 'B'; break;
                    case 0x0C: chars[j + 1] = 'C'; break;
                    case 0x0D: chars[j + 1] = 'D'; break;
                    case 0x0E: chars[j + 1] = 'E'; break;
                    case 0x0F: chars[j + 1] = 'F'; break;
                }

            }
            // Only the first charCount chars are appended because the shared buffer may be longer
            // and hold leftovers from earlier calls.
            str.Append(chars, 0, charCount);
        }

        /// <summary>
        /// Same validation, buffer use and nibble mapping as the BinaryData overload, applied to a
        /// plain byte array.
        /// </summary>
        public static void AppendHex(this StringBuilder str, byte[] bin, int offset, int count) {
            if(count <= 0) {
                return;
            }
            if(offset >= bin.Length) {
                throw new ArgumentOutOfRangeException("offset");
            }
            var end = offset + count;
            if(end > bin.Length) {
                throw new ArgumentOutOfRangeException("count");
            }
            var charCount = count * 2;
            var chars = GetChars(charCount);
            for(int i = offset, j = 0; i < end; ++i, j += 2) {
                var value = bin[i];
                switch(value & 0xF0) {
                    case 0x00: chars[j] = '0'; break;
                    case 0x10: chars[j] = '1'; break;
                    case 0x20: chars[j] = '2'; break;
                    case 0x30: chars[j] = '3'; break;
                    case 0x40: chars[j] = '4'; break;
                    case 0x50: chars[j] = '5'; break;
                    case 0x60: chars[j] = '6'; break;
                    case 0x70: chars[j] = '7'; break;
                    case 0x80: chars[j] = '8'; break;
                    case 0x90: chars[j] = '9'; break;
                    case 0xA0: chars[j] = 'A'; break;
                    case 0xB0: chars[j] = 'B'; break;
                    case 0xC0: chars[j] = 'C'; break;
                    case 0xD0: chars[j] = 'D'; break;
                    case 0xE0: chars[j] = 'E'; break;
                    case 0xF0: chars[j] = 'F'; break;
                }
                switch(value & 0x0F) {
                    case 0x00: chars[j + 1] = '0'; break;
                    case 0x01: chars[j + 1] = '1'; break;
                    case 0x02: chars[j + 1] = '2'; break;
                    case 0x03: chars[j + 1] = '3'; break;
                    case 0x04: chars[j + 1] = '4'; break;
                    case 0x05: chars[j + 1] = '5'; break;
                    case 0x06: chars[j + 1] = '6'; break;
                    case 0x07: chars[j + 1] = '7'; break;
                    case 0x08: chars[j + 1] = '8'; break;
                    case 0x09: chars[j + 1] = '9'; break;
                    case 0x0A: chars[j + 1] = 'A'; break;
                    case 0x0B: chars[j + 1] = 'B'; break;
                    case 0x0C: chars[j + 1] = 'C'; break;
                    case 0x0D: chars[j + 1] = 'D'; break;
                    case 0x0E: chars[j + 1] = 'E'; break;
                    case 0x0F: chars[j + 1] = 'F'; break;
                }

            }
            // The buffer may be longer than charCount and hold leftovers from earlier calls, so
            // only the first charCount chars are appended.
            str.Append(chars, 0, charCount);
        }
        /// <summary>
        /// Same steps as the other two buffer-based overloads, reading bytes through the ByteArray
        /// indexer and Length.
        /// </summary>
        public static void AppendHex(this StringBuilder str, ByteArray bin, int offset, int count) {
            if(count <= 0) {
                return;
            }
            if(offset >= bin.Length) {
                throw new ArgumentOutOfRangeException("offset");
            }
            var end = offset + count;
            if(end > bin.Length) {
                throw new ArgumentOutOfRangeException("count");
            }
            var charCount = count * 2;
            var chars = GetChars(charCount);
            for(int i = offset, j = 0; i < end; ++i, j += 2) {
                var value = bin[i];
                switch(value & 0xF0) {
                    case 0x00: chars[j] = '0'; break;
                    case 0x10: chars[j] = '1'; break;
                    case 0x20: chars[j] = '2'; break;
                    case 0x30: chars[j] = '3'; break;
                    case 0x40: chars[j] = '4'; break;
                    case 0x50: chars[j] = '5'; break;
                    case 0x60: chars[j] = '6'; break;
                    case 0x70: chars[j] = '7'; break;
                    case 0x80: chars[j] = '8'; break;
                    case 0x90: chars[j] = '9'; break;
                    case 0xA0: chars[j] = 'A'; break;
                    case 0xB0: chars[j] = 'B'; break;
                    case 0xC0: chars[j] = 'C'; break;
                    case 0xD0: chars[j] = 'D'; break;
                    case 0xE0: chars[j] = 'E'; break;
                    case 0xF0: chars[j] = 'F'; break;
                }
                switch(value & 0x0F) {
                    case 0x00: chars[j+1] = '0'; break;
                    case 0x01: chars[j+1] = '1'; break;
                    case 0x02: chars[j+1] = '2'; break;
                    case 0x03: chars[j+1] = '3'; break;
                    case 0x04: chars[j+1] = '4'; break;
                    case 0x05: chars[j+1] = '5'; break;
                    case 0x06: chars[j+1] = '6'; break;
                    case 0x07: chars[j+1] = '7'; break;
                    case 0x08: chars[j+1] = '8'; break;
                    case 0x09: chars[j+1] = '9'; break;
                    case 0x0A: chars[j+1] = 'A'; break;
                    case 0x0B: chars[j+1] = 'B'; break;
                    case 0x0C: chars[j+1] = 'C'; break;
                    case 0x0D: chars[j+1] = 'D'; break;
                    case 0x0E: chars[j+1] = 'E'; break;
                    case 0x0F: chars[j+1] = 'F'; break;
                }

            }
            str.Append(chars, 0, charCount);
        }


        #endregion

        #region Chars

        /// <summary>
        /// Writes chars to StringBuilder without creating the intermediate string.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static void AppendChars(this StringBuilder str, char[] chars) {
            // Appends the whole array directly to the builder.
            str.Append(chars);
        }


        /// <summary>
        /// Writes chars to StringBuilder without creating the intermediate string.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static void AppendChars(this StringBuilder str, char[] chars, int offset, int count) {
            // offset and count are not checked here. StringBuilder.Append validates the range
            // itself and throws ArgumentOutOfRangeException when it falls outside the array.
            str.Append(chars, offset, count);
        }

        #endregion
    }
}
