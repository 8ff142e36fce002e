/*
 * Each method is a single unchecked cast, so integer narrowing keeps the low bits:
 * ToByte((sbyte)-1) gives 255 and ToSByte(200) gives -56.
 */
namespace Brivizo
{
    /// <summary>
    /// Plain numeric casts. Values out of the target's range are converted as an unchecked C# cast does.
    /// </summary>
    public static class Cast
    {
        public static byte ToByte(sbyte value)
        {
            return unchecked((byte)value);
        }

        public static sbyte ToSByte(byte value)
        {
            return unchecked((sbyte)value);
        }

        public static int ToInt(int value)
        {
            return value;
        }

        /// <summary>
        /// From double the fraction is dropped toward zero, so ToByte(2.9) is 2 and ToInt(-2.9) is
        /// -2; for NaN or values outside the target range C# leaves the result unspecified.
        /// </summary>
        public static byte ToByte(double value)
        {
            return unchecked((byte)value);
        }

        public static sbyte ToSByte(double value)
        {
            return unchecked((sbyte)value);
        }

        public static short ToShort(double value)
        {
            return unchecked((short)value);
        }

        public static ushort ToUShort(double value)
        {
            return unchecked((ushort)value);
        }

        public static int ToInt(double value)
        {
            return unchecked((int)value);
        }

        public static uint ToUInt(double value)
        {
            return unchecked((uint)value);
        }

        public static long ToLong(double value)
        {
            return unchecked((long)value);
        }

        public static ulong ToULong(double value)
        {
            return unchecked((ulong)value);
        }
    }
}
