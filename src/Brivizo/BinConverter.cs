using System;
using System.Linq;
using System.Net;
using System.Runtime.CompilerServices;

namespace Brivizo
{
    /// <summary>
    /// Provides helper methods for converting between primitive types and a binary representation.
    /// </summary>
    public class BinConverter
    {
        /// <summary>
        /// Cached once from BitConverter.IsLittleEndian in the static constructor, so every branch
        /// below compares against the byte order of the running process, not of the data.
        /// </summary>
        private static bool isLittleEndian;

        /// <summary>
        /// ThreadStatic gives each thread its own scratch array, so concurrent conversions on
        /// different threads never share the bytes being reassembled. A ThreadStatic field
        /// initializer would run on only one thread, which is why the array is created lazily in
        /// tempBuffer instead.
        /// </summary>
        [ThreadStatic]
        private static byte[] _tempBuffer;

        /// <summary>
        /// Initializes static fields of the BinConverter class.
        /// </summary>
        static BinConverter()
        {
            // Assigned exactly once. IsLittleEndian and SystemEndian both report this value.
            isLittleEndian = BitConverter.IsLittleEndian;
        }

        /// <summary>
        /// Gets a value indicating if the BinConverter is interpretting bytes as little-endian.
        /// </summary>
        public static bool IsLittleEndian
        {
            // This reports the host byte order. It is not a setting: nothing in the class changes
            // it after the static constructor runs.
            get { return isLittleEndian; }
        }

        /// <summary>
        /// Gets the endianness of the executing system.
        /// </summary>
        public static Endian SystemEndian
        {
            // Maps the host byte order onto the Endian enum, so callers can pass it wherever an
            // explicit order is expected.
            get { return (isLittleEndian ? Endian.Little : Endian.Big); }
        }

        /// <summary>
        /// Gets the thread-local temporary byte buffer.
        /// </summary>
        private static byte[] tempBuffer
        {
            // Creates the array on first use by each thread. Eight bytes is enough for the widest
            // value handled here, a Double or Int64. The same array is reused on that thread, so
            // its contents are only valid until the next conversion on that thread.
            get { return _tempBuffer = (_tempBuffer ?? new byte[8]); }
        }

        #region Get Methods

        /// <summary>
        /// Returns a UInt16 converted from two bytes at a specified position in a byte array.
        /// </summary>
        /// <param name="data">An array of bytes.</param>
        /// <param name="startIndex">The starting position within the value array.</param>
        /// <param name="sourceEndian">The endianness of the bytes in the array.</param>
        /// <returns>A 16-bit unsigned integer formed by two bytes beginning at startIndex.</returns>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static UInt16 ToUInt16(byte[] data, int startIndex, Endian sourceEndian = Endian.Little)
        {
            // Reads the signed value and reinterprets its bits. unchecked keeps a value such as -1
            // (0xFFFF) becoming 65535 instead of throwing in a checked build.
            return unchecked((UInt16)ToInt16(data, startIndex, sourceEndian));
        }

        /// <summary>
        /// Returns a UInt16 converted from two bytes at a specified position in a BinaryData object.
        /// </summary>
        /// <param name="data">A BinaryData object.</param>
        /// <param name="startIndex">The starting position within the value.</param>
        /// <param name="sourceEndian">The endianness of the bytes in the array.</param>
        /// <returns>A 16-bit unsigned integer formed by two bytes beginning at startIndex.</returns>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static UInt16 ToUInt16(BinaryData data, int startIndex, Endian sourceEndian = Endian.Little)
        {
            // Passes data.Data to the byte-array overload, so it follows the same rules.
            return unchecked((UInt16)ToInt16(data.Data, startIndex, sourceEndian));
        }

        /// <summary>
        /// Returns a Int16 converted from two bytes at a specified position in a byte array.
        /// </summary>
        /// <param name="data">An array of bytes.</param>
        /// <param name="startIndex">The starting position within the value array.</param>
        /// <param name="sourceEndian">The endianness of the bytes in the array.</param>
        /// <returns>A 16-bit signed integer formed by two bytes beginning at startIndex.</returns>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static Int16 ToInt16(byte[] data, int startIndex, Endian sourceEndian = Endian.Little)
        {
            // Endian.System and any unrecognized value take the default branch and use the host
            // order with no swap.
            switch (sourceEndian)
            {
                case Endian.Big:
                    // BitConverter reads in host order and NetworkToHostOrder then reverses the
                    // bytes on a little-endian host. Example: bytes 0x12 0x34 give 0x3412 from
                    // BitConverter, which becomes 0x1234.
                    return IPAddress.NetworkToHostOrder(BitConverter.ToInt16(data, startIndex));
                case Endian.Little:
                    // BitConverter already reads little-endian on a little-endian host, so no copy
                    // is needed there.
                    if (isLittleEndian)
                    {
                        return BitConverter.ToInt16(data, startIndex);
                    }
                    else
                    {
                        // The bytes are copied reversed into the per-thread scratch array, so the
                        // source array is never modified.
                        byte[] buffer = tempBuffer;
                        // Only scratch slots 0 and 1 are written. BitConverter reads just those
                        // two for an Int16.
                        buffer[0] = data[startIndex + 1];
                        buffer[1] = data[startIndex + 0];
                        return BitConverter.ToInt16(buffer, 0);
                    }
                case Endian.System:
                default:
                    // Host order, no swap. BitConverter throws if startIndex plus 2 runs past the
                    // array.
                    return BitConverter.ToInt16(data, startIndex);
            }
        }

        /// <summary>
        /// Returns a Int16 converted from two bytes at a specified position in a BinaryData object.
        /// </summary>
        /// <param name="data">A BinaryData object.</param>
        /// <param name="startIndex">The starting position within the value.</param>
        /// <param name="sourceEndian">The endianness of the bytes in the array.</param>
        /// <returns>A 16-bit signed integer formed by two bytes beginning at startIndex.</returns>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static Int16 ToInt16(BinaryData data, int startIndex, Endian sourceEndian = Endian.Little)
        {
            // Same rules as the byte-array overload, applied to data.Data.
            return ToInt16(data.Data, startIndex, sourceEndian);
        }

        /// <summary>
        /// Returns a UInt32 converted from four bytes at a specified position in a byte array.
        /// </summary>
        /// <param name="data">An array of bytes.</param>
        /// <param name="startIndex">The starting position within the value array.</param>
        /// <param name="sourceEndian">The endianness of the bytes in the array.</param>
        /// <returns>A 32-bit unsigned integer formed by four bytes beginning at startIndex.</returns>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static UInt32 ToUInt32(byte[] data, int startIndex, Endian sourceEndian = Endian.Little)
        {
            // Bit reinterpretation of the signed read. Example: 0xFFFFFFFF read as -1 becomes
            // 4294967295.
            return unchecked((UInt32)ToInt32(data, startIndex, sourceEndian));
        }

        /// <summary>
        /// Returns a UInt32 converted from four bytes at a specified position in a BinaryData object.
        /// </summary>
        /// <param name="data">A BinaryData object.</param>
        /// <param name="startIndex">The starting position within the value.</param>
        /// <param name="sourceEndian">The endianness of the bytes in the array.</param>
        /// <returns>A 32-bit unsigned integer formed by four bytes beginning at startIndex.</returns>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static UInt32 ToUInt32(BinaryData data, int startIndex, Endian sourceEndian = Endian.Little)
        {
            // Uses data.Data, with the same unchecked bit reinterpretation as the array overload.
            return unchecked((UInt32)ToInt32(data.Data, startIndex, sourceEndian));
        }

        /// <summary>
        /// Returns a Int32 converted from four bytes at a specified position in a byte array.
        /// </summary>
        /// <param name="data">An array of bytes.</param>
        /// <param name="startIndex">The starting position within the value array.</param>
        /// <param name="sourceEndian">The endianness of the bytes in the array.</param>
        /// <returns>A 32-bit signed integer formed by four bytes beginning at startIndex.</returns>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static Int32 ToInt32(byte[] data, int startIndex, Endian sourceEndian = Endian.Little)
        {
            // Same scheme as ToInt16, with four bytes. Unknown Endian values fall through to host
            // order.
            switch (sourceEndian)
            {
                case Endian.Big:
                    // NetworkToHostOrder reverses the four bytes on a little-endian host. Example:
                    // 00 00 01 00 becomes 256.
                    return IPAddress.NetworkToHostOrder(BitConverter.ToInt32(data, startIndex));
                case Endian.Little:
                    if (isLittleEndian)
                    {
                        return BitConverter.ToInt32(data, startIndex);
                    }
                    else
                    {
                        // The four source bytes are copied in reverse into scratch, so data itself
                        // stays untouched.
                        byte[] buffer = tempBuffer;
                        buffer[0] = data[startIndex + 3];
                        buffer[1] = data[startIndex + 2];
                        buffer[2] = data[startIndex + 1];
                        buffer[3] = data[startIndex + 0];
                        return BitConverter.ToInt32(buffer, 0);
                    }
                case Endian.System:
                default:
                    // Host order, read directly with no swap.
                    return BitConverter.ToInt32(data, startIndex);
            }
        }

        /// <summary>
        /// Returns a Int32 converted from four bytes at a specified position in a BinaryData object.
        /// </summary>
        /// <param name="data">A BinaryData object.</param>
        /// <param name="startIndex">The starting position within the value.</param>
        /// <param name="sourceEndian">The endianness of the bytes in the array.</param>
        /// <returns>A 32-bit signed integer formed by four bytes beginning at startIndex.</returns>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static Int32 ToInt32(BinaryData data, int startIndex, Endian sourceEndian = Endian.Little)
        {
            // Uses data.Data, so the same bounds and order rules apply.
            return ToInt32(data.Data, startIndex, sourceEndian);
        }

        /// <summary>
        /// Returns a single-precision floating point number converted from four bytes at a specified position in a byte array.
        /// </summary>
        /// <param name="data">An array of bytes.</param>
        /// <param name="startIndex">The starting position within the value array.</param>
        /// <param name="sourceEndian">The endianness of the bytes in the array.</param>
        /// <returns>A single-precision floating point number formed by four bytes beginning at startIndex.</returns>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static Single ToSingle(byte[] data, int startIndex, Endian sourceEndian = Endian.Little)
        {
            // IPAddress has no floating-point overloads, so floats are byte-swapped by hand into
            // the scratch array.
            switch (sourceEndian)
            {
                case Endian.Big:
                    // Big-endian data needs reversing only on a little-endian host.
                    if (isLittleEndian)
                    {
                        // Reversed copy: source byte 3 goes to slot 0, and so on, so BitConverter
                        // sees host order.
                        byte[] buffer = tempBuffer;
                        buffer[0] = data[startIndex + 3];
                        buffer[1] = data[startIndex + 2];
                        buffer[2] = data[startIndex + 1];
                        buffer[3] = data[startIndex + 0];
                        return BitConverter.ToSingle(buffer, 0);
                    }
                    else
                    {
                        // On a big-endian host, big-endian data is already in host order.
                        return BitConverter.ToSingle(data, startIndex);
                    }
                case Endian.Little:
                    // Little-endian data on a little-endian host is read as is.
                    if (isLittleEndian)
                    {
                        return BitConverter.ToSingle(data, startIndex);
                    }
                    else
                    {
                        // The four bytes are reversed into scratch before BitConverter reads them.
                        byte[] buffer = tempBuffer;
                        buffer[0] = data[startIndex + 3];
                        buffer[1] = data[startIndex + 2];
                        buffer[2] = data[startIndex + 1];
                        buffer[3] = data[startIndex + 0];
                        return BitConverter.ToSingle(buffer, 0);
                    }
                case Endian.System:
                default:
                    // Host order, read with no swap.
                    return BitConverter.ToSingle(data, startIndex);
            }
        }

        /// <summary>
        /// Returns a single-precision floating point number converted from four bytes at a specified position in a BinaryData object.
        /// </summary>
        /// <param name="data">A BinaryData object.</param>
        /// <param name="startIndex">The starting position within the value.</param>
        /// <param name="sourceEndian">The endianness of the bytes in the array.</param>
        /// <returns>A single-precision floating point number formed by four bytes beginning at startIndex.</returns>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static Single ToSingle(BinaryData data, int startIndex, Endian sourceEndian = Endian.Little)
        {
            // Uses data.Data, with the same rules as the byte-array overload.
            return ToSingle(data.Data, startIndex, sourceEndian);
        }

        /// <summary>
        /// Returns a double-precision floating point number converted from eight bytes at a specified position in a byte array.
        /// </summary>
        /// <param name="data">An array of bytes.</param>
        /// <param name="startIndex">The starting position within the value array.</param>
        /// <param name="sourceEndian">The endianness of the bytes in the array.</param>
        /// <returns>A double-precision floating point number formed by eight bytes beginning at startIndex.</returns>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static Double ToDouble(byte[] data, int startIndex, Endian sourceEndian = Endian.Little)
        {
            // Same approach as ToSingle, with eight bytes. All eight scratch slots are
            // overwritten.
            switch (sourceEndian)
            {
                case Endian.Big:
                    // Big-endian data needs reversing only on a little-endian host.
                    if (isLittleEndian)
                    {
                        // Reversed eight-byte copy into scratch: source offset 7 goes to slot 0.
                        byte[] buffer = tempBuffer;
                        buffer[0] = data[startIndex + 7];
                        buffer[1] = data[startIndex + 6];
                        buffer[2] = data[startIndex + 5];
                        buffer[3] = data[startIndex + 4];
                        buffer[4] = data[startIndex + 3];
                        buffer[5] = data[startIndex + 2];
                        buffer[6] = data[startIndex + 1];
                        buffer[7] = data[startIndex + 0];
                        return BitConverter.ToDouble(buffer, 0);
                    }
                    else
                    {
                        // On a big-endian host, big-endian data is already in host order.
                        return BitConverter.ToDouble(data, startIndex);
                    }
                case Endian.Little:
                    // Little-endian data on a little-endian host is read directly.
                    if (isLittleEndian)
                    {
                        return BitConverter.ToDouble(data, startIndex);
                    }
                    else
                    {
                        // Eight reversed bytes go into scratch, so the source array stays
                        // untouched.
                        byte[] buffer = tempBuffer;
                        buffer[0] = data[startIndex + 7];
                        buffer[1] = data[startIndex + 6];
                        buffer[2] = data[startIndex + 5];
                        buffer[3] = data[startIndex + 4];
                        buffer[4] = data[startIndex + 3];
                        buffer[5] = data[startIndex + 2];
                        buffer[6] = data[startIndex + 1];
                        buffer[7] = data[startIndex + 0];
                        return BitConverter.ToDouble(buffer, 0);
                    }
                case Endian.System:
                default:
                    // Host order, with no swap.
                    return BitConverter.ToDouble(data, startIndex);
            }
        }

        /// <summary>
        /// Returns a double-precision floating point number converted from eight bytes at a specified position in a BinaryData object.
        /// </summary>
        /// <param name="data">A BinaryData object.</param>
        /// <param name="startIndex">The starting position within the value.</param>
        /// <param name="sourceEndian">The endianness of the bytes in the array.</param>
        /// <returns>A double-precision floating point number formed by eight bytes beginning at startIndex.</returns>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static Double ToDouble(BinaryData data, int startIndex, Endian sourceEndian = Endian.Little)
        {
            // Uses data.Data, so the same rules apply.
            return ToDouble(data.Data, startIndex, sourceEndian);
        }

        /// <summary>
        /// Returns a boolean value converted from a byte at a specified position in a byte array.
        /// Note that this method does not have a version with endianness, since booleans are single-byte values.
        /// </summary>
        /// <param name="data">An array of bytes.</param>
        /// <param name="startIndex">The starting position within the value.</param>
        /// <returns>A boolean value formed by the byte at startIndex.</returns>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static Boolean ToBoolean(byte[] data, int startIndex)
        {
            // BitConverter treats any nonzero byte as true, so 0x02 reads as true.
            return BitConverter.ToBoolean(data, startIndex);
        }

        /// <summary>
        /// Returns a boolean value converted from a byte at a specified position in a BinaryData object.
        /// Note that this method does not have a version with endianness, since booleans are single-byte values.
        /// </summary>
        /// <param name="data">A BinaryData object.</param>
        /// <param name="startIndex">The starting position within the value.</param>
        /// <returns>A boolean value formed by the byte at startIndex.</returns>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static Boolean ToBoolean(BinaryData data, int startIndex)
        {
            // Uses data.Data. One byte, so byte order does not apply.
            return ToBoolean(data.Data, startIndex);
        }

        /// <summary>
        /// Returns a UInt64 converted from eight bytes at a specified position in a byte array.
        /// </summary>
        /// <param name="data">An array of bytes.</param>
        /// <param name="startIndex">The starting position within the value array.</param>
        /// <param name="sourceEndian">The endianness of the bytes in the array.</param>
        /// <returns>A 64-bit unsigned integer formed by eight bytes beginning at startIndex.</returns>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static UInt64 ToUInt64(byte[] data, int startIndex, Endian sourceEndian = Endian.Little)
        {
            // Bit reinterpretation of the signed 64-bit read. unchecked keeps negative values from
            // throwing.
            return unchecked((UInt64)ToInt64(data, startIndex, sourceEndian));
        }

        /// <summary>
        /// Returns a UInt64 converted from eight bytes at a specified position in a BinaryData object.
        /// </summary>
        /// <param name="data">A BinaryData object.</param>
        /// <param name="startIndex">The starting position within the value.</param>
        /// <param name="sourceEndian">The endianness of the bytes in the array.</param>
        /// <returns>A 64-bit unsigned integer formed by eight bytes beginning at startIndex.</returns>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static UInt64 ToUInt64(BinaryData data, int startIndex, Endian sourceEndian = Endian.Little)
        {
            // Uses data.Data, with the unchecked reinterpretation.
            return unchecked((UInt64)ToInt64(data.Data, startIndex, sourceEndian));
        }

        /// <summary>
        /// Returns a Int64 converted from eight bytes at a specified position in a byte array.
        /// </summary>
        /// <param name="data">An array of bytes.</param>
        /// <param name="startIndex">The starting position within the value array.</param>
        /// <param name="sourceEndian">The endianness of the bytes in the array.</param>
        /// <returns>A 64-bit signed integer formed by eight bytes beginning at startIndex.</returns>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static Int64 ToInt64(byte[] data, int startIndex, Endian sourceEndian = Endian.Little)
        {
            // Same scheme as ToInt32, with eight bytes.
            switch (sourceEndian)
            {
                case Endian.Big:
                    // NetworkToHostOrder reverses all eight bytes on a little-endian host.
                    return IPAddress.NetworkToHostOrder(BitConverter.ToInt64(data, startIndex));
                case Endian.Little:
                    // Little-endian data on a little-endian host is read directly.
                    if (isLittleEndian)
	                {
                        return BitConverter.ToInt64(data, startIndex);
	                }
                    else
	                {
                        // Reversed copy into scratch. All eight slots are written before the read.
                        byte[] buffer = tempBuffer;
                        buffer[0] = data[startIndex + 7];
                        buffer[1] = data[startIndex + 6];
                        buffer[2] = data[startIndex + 5];
                        buffer[3] = data[startIndex + 4];
                        buffer[4] = data[startIndex + 3];
                        buffer[5] = data[startIndex + 2];
                        buffer[6] = data[startIndex + 1];
                        buffer[7] = data[startIndex + 0];
                        return BitConverter.ToInt64(buffer, 0);
                    }
                case Endian.System:
                default:
                    // Host order, with no swap.
                    return BitConverter.ToInt64(data, startIndex);
            }
        }

        /// <summary>
        /// Returns a Int64 converted from eight bytes at a specified position in a BinaryData object.
        /// </summary>
        /// <param name="data">A BinaryData object.</param>
        /// <param name="startIndex">The starting position within the value.</param>
        /// <param name="sourceEndian">The endianness of the bytes in the array.</param>
        /// <returns>A 64-bit signed integer formed by eight bytes beginning at startIndex.</returns>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static Int64 ToInt64(BinaryData data, int startIndex, Endian sourceEndian = Endian.Little)
        {
            // Uses data.Data, so the same rules apply.
            return ToInt64(data.Data, startIndex, sourceEndian);
        }


        /// <summary>
        /// Returns the specified value as an array of bytes.
        /// Note that this method does not have a version with endianness, since booleans are single-byte values.
        /// </summary>
        /// <param name="value">Specifies the value converted to bytes.</param>
        /// <returns>An array of bytes</returns>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static byte[] GetBytes(bool value)
        {
            // Always a one-element array holding 1 for true and 0 for false.
            return BitConverter.GetBytes(value);
        }

        /// <summary>
        /// Returns the specified value as an array of bytes.
        /// </summary>
        /// <param name="value">Specifies the value converted to bytes.</param>
        /// <param name="targetEndian">Endianness of the resulting data.</param>
        /// <returns>An array of bytes</returns>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static byte[] GetBytes(char value, Endian targetEndian = Endian.Little)
        {
            // A char is widened to its 16-bit code unit and written as an Int16. Example: 'A'
            // (0x0041) gives 41 00 for Little.
            return GetBytes((short)value, targetEndian);
        }

        /// <summary>
        /// Returns the specified value as an array of bytes.
        /// </summary>
        /// <param name="value">Specifies the value converted to bytes.</param>
        /// <param name="targetEndian">Endianness of the resulting data.</param>
        /// <returns>An array of bytes</returns>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static byte[] GetBytes(Int16 value, Endian targetEndian = Endian.Little)
        {
            // Each call returns a new array, so nothing from the shared scratch buffer escapes
            // this method.
            switch (targetEndian)
            {
                case Endian.Big:
                    // HostToNetworkOrder swaps the bytes on a little-endian host before
                    // BitConverter writes them out in host order.
                    return BitConverter.GetBytes(IPAddress.HostToNetworkOrder(value));
                case Endian.Little:
                    if (isLittleEndian)
                    {
                        return BitConverter.GetBytes(value);
                    }
                    else
                    {
                        // Reverse().ToArray() builds a separate reversed copy of the two bytes.
                        return BitConverter.GetBytes(value).Reverse().ToArray();
                    }
                case Endian.System:
                default:
                    // Host order. This is also the branch taken by unknown Endian values.
                    return BitConverter.GetBytes(value);
            }
        }

        /// <summary>
        /// Returns the specified value as an array of bytes.
        /// </summary>
        /// <param name="value">Specifies the value converted to bytes.</param>
        /// <param name="targetEndian">Endianness of the resulting data.</param>
        /// <returns>An array of bytes</returns>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static byte[] GetBytes(Int32 value, Endian targetEndian = Endian.Little)
        {
            // Same pattern as the Int16 overload, producing a new four-byte array.
            switch (targetEndian)
            {
                case Endian.Big:
                    // Example: 1 becomes 00 00 00 01.
                    return BitConverter.GetBytes(IPAddress.HostToNetworkOrder(value));
                case Endian.Little:
                    if (isLittleEndian)
                    {
                        return BitConverter.GetBytes(value);
                    }
                    else
                    {
                        // LINQ reversal of the four bytes into a new array.
                        return BitConverter.GetBytes(value).Reverse().ToArray();
                    }
                case Endian.System:
                default:
                    // Host order, with no swap.
                    return BitConverter.GetBytes(value);
            }
        }

        /// <summary>
        /// Returns the specified value as an array of bytes.
        /// </summary>
        /// <param name="value">Specifies the value converted to bytes.</param>
        /// <param name="targetEndian">Endianness of the resulting data.</param>
        /// <returns>An array of bytes</returns>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static byte[] GetBytes(Int64 value, Endian targetEndian = Endian.Little)
        {
            // Same pattern as the other integer overloads, producing a new eight-byte array.
            switch (targetEndian)
            {
                case Endian.Big:
                    // Swapped on a little-endian host so the most significant byte comes first.
                    return BitConverter.GetBytes(IPAddress.HostToNetworkOrder(value));
                case Endian.Little:
                    if (isLittleEndian)
                    {
                        return BitConverter.GetBytes(value);
                    }
                    else
                    {
                        // LINQ reversal of the eight bytes into a new array.
                        return BitConverter.GetBytes(value).Reverse().ToArray();
                    }
                case Endian.System:
                default:
                    // Host order, with no swap.
                    return BitConverter.GetBytes(value);
            }
        }

        /// <summary>
        /// Returns the specified value as an array of bytes.
        /// </summary>
        /// <param name="value">Specifies the value converted to bytes.</param>
        /// <param name="targetEndian">Endianness of the resulting data.</param>
        /// <returns>An array of bytes</returns>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static byte[] GetBytes(Single value, Endian targetEndian = Endian.Little)
        {
            // IPAddress has no float overload, so big-endian output reverses the BitConverter
            // bytes when the host is little-endian.
            switch (targetEndian)
            {
                case Endian.Big:
                    if (isLittleEndian)
                    {
                        // Reversed copy of the four host-order bytes. Example: 1.0f gives 3F 80 00
                        // 00.
                        return BitConverter.GetBytes(value).Reverse().ToArray();
                    }
                    else
                    {
                        // On a big-endian host, the host order is already big-endian.
                        return BitConverter.GetBytes(value);
                    }
                case Endian.Little:
                    if (isLittleEndian)
                    {
                        return BitConverter.GetBytes(value);
                    }
                    else
                    {
                        // Reversed copy of the four bytes.
                        return BitConverter.GetBytes(value).Reverse().ToArray();
                    }
                case Endian.System:
                default:
                    // Host order, with no swap.
                    return BitConverter.GetBytes(value);
            }
        }

        /// <summary>
        /// Returns the specified value as an array of bytes.
        /// </summary>
        /// <param name="value">Specifies the value converted to bytes.</param>
        /// <param name="targetEndian">Endianness of the resulting data.</param>
        /// <returns>An array of bytes</returns>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static byte[] GetBytes(Double value, Endian targetEndian = Endian.Little)
        {
            // Same as the Single overload, with eight bytes.
            switch (targetEndian)
            {
                case Endian.Big:
                    if (isLittleEndian)
                    {
                        // Reversed copy of the eight host-order bytes. Example: 1.0 gives 3F F0 00
                        // 00 00 00 00 00.
                        return BitConverter.GetBytes(value).Reverse().ToArray();
                    }
                    else
                    {
                        // On a big-endian host, the host order is already big-endian.
                        return BitConverter.GetBytes(value);
                    }
                case Endian.Little:
                    if (isLittleEndian)
                    {
                        return BitConverter.GetBytes(value);
                    }
                    else
                    {
                        // Reversed copy of the eight bytes.
                        return BitConverter.GetBytes(value).Reverse().ToArray();
                    }
                case Endian.System:
                default:
                    // Host order, with no swap.
                    return BitConverter.GetBytes(value);
            }
        }

        /// <summary>
        /// Returns the specified value as an array of bytes.
        /// </summary>
        /// <param name="value">Specifies the value converted to bytes.</param>
        /// <param name="targetEndian">Endianness of the resulting data.</param>
        /// <returns>An array of bytes</returns>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static byte[] GetBytes(UInt16 value, Endian targetEndian = Endian.Little)
        {
            // Reinterprets the bits as Int16, so 65535 is written as FF FF. unchecked avoids an
            // overflow exception in a checked build.
            return GetBytes(unchecked((Int16)value), targetEndian);
        }

        /// <summary>
        /// Returns the specified value as an array of bytes.
        /// </summary>
        /// <param name="value">Specifies the value converted to bytes.</param>
        /// <param name="targetEndian">Endianness of the resulting data.</param>
        /// <returns>An array of bytes</returns>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static byte[] GetBytes(UInt32 value, Endian targetEndian = Endian.Little)
        {
            // Bit reinterpretation to Int32. The bytes produced are identical to those of the
            // unsigned value.
            return GetBytes(unchecked((Int32)value), targetEndian);
        }

        /// <summary>
        /// Returns the specified value as an array of bytes.
        /// </summary>
        /// <param name="value">Specifies the value converted to bytes.</param>
        /// <param name="targetEndian">Endianness of the resulting data.</param>
        /// <returns>An array of bytes</returns>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static byte[] GetBytes(UInt64 value, Endian targetEndian = Endian.Little)
        {
            // Bit reinterpretation to Int64. The bytes produced are identical.
            return GetBytes(unchecked((Int64)value), targetEndian);
        }

        #endregion

        #region Write Methods

        /// <summary>
        /// Writes the specified boolean to the destination byte array.
        /// </summary>
        /// <param name="dest">The destination byte array.</param>
        /// <param name="index">The starting position in the destination array to write.</param>
        /// <param name="value">The value to write to the destination array.</param>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static void WriteBytes(byte[] dest, int index, bool value)
        {
            // Only the upper bound is tested here. Any other out-of-range index is left to the
            // array access to reject.
            if (index >= dest.Length)
            {
                // The string passed is the exception's paramName argument.
                throw new ArgumentOutOfRangeException("Argument out of range in BinConverter.WriteBytes (bool)");
            }

            // true is stored as 1 and false as 0.
            dest[index] = (value ? (byte)1 : (byte)0);
        }

        /// <summary>
        /// Writes the specified boolean to the destination BinaryData object.
        /// </summary>
        /// <param name="dest">The destination BinaryData object.</param>
        /// <param name="index">The starting position in the destination array to write.</param>
        /// <param name="value">The value to write to the destination array.</param>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static void WriteBytes(BinaryData dest, int index, bool value)
        {
            // The same upper-bound test, checked against the BinaryData length.
            if (index >= dest.Length)
            {
                throw new ArgumentOutOfRangeException("Argument out of range in BinConverter.WriteBytes (bool)");
            }

            // Written through a long-indexed indexer of BinaryData, hence the cast.
            dest[(long)index] = (value ? (byte)1 : (byte)0);
        }

        /// <summary>
        /// Writes the specified Int16 to the destination byte array.
        /// </summary>
        /// <param name="dest">The destination byte array.</param>
        /// <param name="index">The starting position in the destination array to write.</param>
        /// <param name="value">The value to write to the destination array.</param>
        /// <param name="targetEndian">Endianness of the resulting data.</param>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static void WriteBytes(byte[] dest, int index, Int16 value, Endian targetEndian = Endian.Little)
        {
            // Both bytes must fit. With Length 4, index 2 passes and index 3 throws. The check
            // runs before anything is written, so a rejected call leaves dest unchanged.
            if (index + 1 >= dest.Length)
            {
                throw new ArgumentOutOfRangeException("Argument out of range in BinConverter.WriteBytes (short)");
            }

            // Writes byte by byte with shifts and never goes through BitConverter, so no array is
            // allocated.
            switch (targetEndian)
            {
                case Endian.Big:
                    // Casting to ushort before the shift keeps a negative value from filling the
                    // top bits with the sign. Example: -2 (0xFFFE) gives FF then FE.
                    dest[index] = (byte)(unchecked((ushort)value) >> 8);
                    dest[index + 1] = (byte)value;
                    break;
                // Low byte first. The explicit Little case never looks at the host order.
                case Endian.Little:
                    dest[index] = (byte)value;
                    dest[index + 1] = (byte)(unchecked((ushort)value) >> 8);
                    break;
                // System and unknown values follow the host byte order.
                case Endian.System:
                default:
                    if (isLittleEndian)
                    {
                        dest[index] = (byte)value;
                        dest[index + 1] = (byte)(unchecked((ushort)value) >> 8);
                    }
                    else
                    {
                        dest[index] = (byte)(unchecked((ushort)value) >> 8);
                        dest[index + 1] = (byte)value;
                    }
                    break;
            }
        }

        /// <summary>
        /// Writes the specified Int16 to the destination BinaryData object.
        /// </summary>
        /// <param name="dest">The destination BinaryData object.</param>
        /// <param name="index">The starting position in the destination array to write.</param>
        /// <param name="value">The value to write to the destination array.</param>
        /// <param name="targetEndian">Endianness of the resulting data.</param>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static void WriteBytes(BinaryData dest, int index, Int16 value, Endian targetEndian = Endian.Little)
        {
            // Uses dest.Data, so bounds are checked against the underlying array.
            WriteBytes(dest.Data, index, value, targetEndian);
        }

        /// <summary>
        /// Writes the specified UInt16 to the destination byte array.
        /// </summary>
        /// <param name="dest">The destination byte array.</param>
        /// <param name="index">The starting position in the destination array to write.</param>
        /// <param name="value">The value to write to the destination array.</param>
        /// <param name="targetEndian">Endianness of the resulting data.</param>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static void WriteBytes(byte[] dest, int index, UInt16 value, Endian targetEndian = Endian.Little)
        {
            // Bit reinterpretation to Int16, so the bytes written equal those of the unsigned
            // value.
            WriteBytes(dest, index, unchecked((Int16)value), targetEndian);
        }

        /// <summary>
        /// Writes the specified UInt16 to the destination BinaryData object.
        /// </summary>
        /// <param name="dest">The destination BinaryData object.</param>
        /// <param name="index">The starting position in the destination array to write.</param>
        /// <param name="value">The value to write to the destination array.</param>
        /// <param name="targetEndian">Endianness of the resulting data.</param>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static void WriteBytes(BinaryData dest, int index, UInt16 value, Endian targetEndian = Endian.Little)
        {
            // Uses dest.Data with the unchecked Int16 reinterpretation.
            WriteBytes(dest.Data, index, unchecked((Int16)value), targetEndian);
        }

        /// <summary>
        /// Writes the specified Int32 to the destination byte array.
        /// </summary>
        /// <param name="dest">The destination byte array.</param>
        /// <param name="index">The starting position in the destination array to write.</param>
        /// <param name="value">The value to write to the destination array.</param>
        /// <param name="targetEndian">Endianness of the resulting data.</param>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static void WriteBytes(byte[] dest, int index, Int32 value, Endian targetEndian = Endian.Little)
        {
            // All four bytes must fit. With Length 8, index 4 passes and index 5 throws. Nothing
            // is written on failure.
            if (index + 3 >= dest.Length)
            {
                throw new ArgumentOutOfRangeException("Argument out of range in BinConverter.WriteBytes (int)");
            }

            switch (targetEndian)
            {
                case Endian.Big:
                    // The unsigned cast makes the shift logical, so the top byte of a negative
                    // value is taken without sign extension. Example: 0x12345678 gives 12 34 56
                    // 78.
                    dest[index + 0] = (byte)(unchecked((UInt32)value) >> 24);
                    // The mask isolates one byte before the shift, so higher bits cannot leak into
                    // the result.
                    dest[index + 1] = (byte)((UInt32)(value & 0x00FF0000) >> 16);
                    dest[index + 2] = (byte)((UInt32)(value & 0x0000FF00) >> 8);
                    dest[index + 3] = (byte)(value & 0x000000FF);
                    break;
                case Endian.Little:
                    // Low byte first. Example: 0x12345678 gives 78 56 34 12.
                    dest[index + 0] = (byte)(value & 0x000000FF);
                    dest[index + 1] = (byte)((UInt32)(value & 0x0000FF00) >> 8);
                    dest[index + 2] = (byte)((UInt32)(value & 0x00FF0000) >> 16);
                    dest[index + 3] = (byte)(unchecked((UInt32)value) >> 24);
                    break;
                // System and unknown values follow the host byte order.
                case Endian.System:
                default:
                    if (isLittleEndian)
                    {
                        dest[index + 0] = (byte)(value & 0x000000FF);
                        dest[index + 1] = (byte)((UInt32)(value & 0x0000FF00) >> 8);
                        dest[index + 2] = (byte)((UInt32)(value & 0x00FF0000) >> 16);
                        dest[index + 3] = (byte)(unchecked((UInt32)value) >> 24);
                    }
                    else
                    {
                        dest[index + 0] = (byte)(unchecked((UInt32)value) >> 24);
                        dest[index + 1] = (byte)((UInt32)(value & 0x00FF0000) >> 16);
                        dest[index + 2] = (byte)((UInt32)(value & 0x0000FF00) >> 8);
                        dest[index + 3] = (byte)(value & 0x000000FF);
                    }
                    break;
            }
        }

        /// <summary>
        /// Writes the specified Int32 to the destination BinaryData object.
        /// </summary>
        /// <param name="dest">The destination BinaryData object.</param>
        /// <param name="index">The starting position in the destination array to write.</param>
        /// <param name="value">The value to write to the destination array.</param>
        /// <param name="targetEndian">Endianness of the resulting data.</param>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static void WriteBytes(BinaryData dest, int index, Int32 value, Endian targetEndian = Endian.Little)
        {
            // Uses dest.Data.
            WriteBytes(dest.Data, index, value, targetEndian);
        }

        /// <summary>
        /// Writes the specified UInt32 to the destination byte array.
        /// </summary>
        /// <param name="dest">The destination byte array.</param>
        /// <param name="index">The starting position in the destination array to write.</param>
        /// <param name="value">The value to write to the destination array.</param>
        /// <param name="targetEndian">Endianness of the resulting data.</param>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static void WriteBytes(byte[] dest, int index, UInt32 value, Endian targetEndian = Endian.Little)
        {
            // Bit reinterpretation to Int32, so the bytes written equal those of the unsigned
            // value.
            WriteBytes(dest, index, unchecked((Int32)value), targetEndian);
        }

        /// <summary>
        /// Writes the specified UInt32 to the destination BinaryData object.
        /// </summary>
        /// <param name="dest">The destination BinaryData object.</param>
        /// <param name="index">The starting position in the destination array to write.</param>
        /// <param name="value">The value to write to the destination array.</param>
        /// <param name="targetEndian">Endianness of the resulting data.</param>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static void WriteBytes(BinaryData dest, int index, UInt32 value, Endian targetEndian = Endian.Little)
        {
            // Uses dest.Data with the unchecked Int32 reinterpretation.
            WriteBytes(dest.Data, index, unchecked((Int32)value), targetEndian);
        }

        /// <summary>
        /// Writes the specified Int64 to the destination byte array.
        /// </summary>
        /// <param name="dest">The destination byte array.</param>
        /// <param name="index">The starting position in the destination array to write.</param>
        /// <param name="value">The value to write to the destination array.</param>
        /// <param name="targetEndian">Endianness of the resulting data.</param>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static void WriteBytes(byte[] dest, int index, Int64 value, Endian targetEndian = Endian.Little)
        {
            // All eight bytes must fit. index + 7 has to be a valid index, and nothing is written
            // on failure.
            if (index + 7 >= dest.Length)
            {
                throw new ArgumentOutOfRangeException("Argument out of range in BinConverter.WriteBytes (long)");
            }

            // Same shift-and-mask scheme as the Int32 writer, extended to eight bytes.
            switch (targetEndian)
            {
                case Endian.Big:
                    // The unsigned cast keeps the top byte of a negative value free of sign
                    // extension.
                    dest[index + 0] = (byte)(unchecked((UInt64)value) >> 56);
                    dest[index + 1] = (byte)((UInt64)(value & 0x00FF000000000000L) >> 48);
                    dest[index + 2] = (byte)((UInt64)(value & 0x0000FF0000000000L) >> 40);
                    dest[index + 3] = (byte)((UInt64)(value & 0x000000FF00000000L) >> 32);
                    dest[index + 4] = (byte)((UInt64)(value & 0x00000000FF000000L) >> 24);
                    dest[index + 5] = (byte)((UInt64)(value & 0x0000000000FF0000L) >> 16);
                    dest[index + 6] = (byte)((UInt64)(value & 0x000000000000FF00L) >> 8);
                    dest[index + 7] = (byte)(value & 0x00000000000000FFL);
                    break;
                case Endian.Little:
                    // Low byte first. Example: 1L gives 01 followed by seven 00 bytes.
                    dest[index + 0] = (byte)(value & 0x00000000000000FFL);
                    dest[index + 1] = (byte)((UInt64)(value & 0x000000000000FF00L) >> 8);
                    dest[index + 2] = (byte)((UInt64)(value & 0x0000000000FF0000L) >> 16);
                    dest[index + 3] = (byte)((UInt64)(value & 0x00000000FF000000L) >> 24);
                    dest[index + 4] = (byte)((UInt64)(value & 0x000000FF00000000L) >> 32);
                    dest[index + 5] = (byte)((UInt64)(value & 0x0000FF0000000000L) >> 40);
                    dest[index + 6] = (byte)((UInt64)(value & 0x00FF000000000000L) >> 48);
                    dest[index + 7] = (byte)(unchecked((UInt64)value) >> 56);
                    break;
                // System and unknown values follow the host byte order.
                case Endian.System:
                default:
                    if (isLittleEndian)
                    {
                        dest[index + 0] = (byte)(value & 0x00000000000000FFL);
                        dest[index + 1] = (byte)((UInt64)(value & 0x000000000000FF00L) >> 8);
                        dest[index + 2] = (byte)((UInt64)(value & 0x0000000000FF0000L) >> 16);
                        dest[index + 3] = (byte)((UInt64)(value & 0x00000000FF000000L) >> 24);
                        dest[index + 4] = (byte)((UInt64)(value & 0x000000FF00000000L) >> 32);
                        dest[index + 5] = (byte)((UInt64)(value & 0x0000FF0000000000L) >> 40);
                        dest[index + 6] = (byte)((UInt64)(value & 0x00FF000000000000L) >> 48);
                        dest[index + 7] = (byte)(unchecked((UInt64)value) >> 56);
                    }
                    else
                    {
                        dest[index + 0] = (byte)(unchecked((UInt64)value) >> 56);
                        dest[index + 1] = (byte)((UInt64)(value & 0x00FF000000000000L) >> 48);
                        dest[index + 2] = (byte)((UInt64)(value & 0x0000FF0000000000L) >> 40);
                        dest[index + 3] = (byte)((UInt64)(value & 0x000000FF00000000L) >> 32);
                        dest[index + 4] = (byte)((UInt64)(value & 0x00000000FF000000L) >> 24);
                        dest[index + 5] = (byte)((UInt64)(value & 0x0000000000FF0000L) >> 16);
                        dest[index + 6] = (byte)((UInt64)(value & 0x000000000000FF00L) >> 8);
                        dest[index + 7] = (byte)(value & 0x00000000000000FFL);
                    }
                    break;
            }
        }

        /// <summary>
        /// Writes the specified Int64 to the destination BinaryData object.
        /// </summary>
        /// <param name="dest">The destination BinaryData object.</param>
        /// <param name="index">The starting position in the destination array to write.</param>
        /// <param name="value">The value to write to the destination array.</param>
        /// <param name="targetEndian">Endianness of the resulting data.</param>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static void WriteBytes(BinaryData dest, int index, Int64 value, Endian targetEndian = Endian.Little)
        {
            // Uses dest.Data.
            WriteBytes(dest.Data, index, value, targetEndian);
        }

        /// <summary>
        /// Writes the specified UInt64 to the destination byte array.
        /// </summary>
        /// <param name="dest">The destination byte array.</param>
        /// <param name="index">The starting position in the destination array to write.</param>
        /// <param name="value">The value to write to the destination array.</param>
        /// <param name="targetEndian">Endianness of the resulting data.</param>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static void WriteBytes(byte[] dest, int index, UInt64 value, Endian targetEndian = Endian.Little)
        {
            // Bit reinterpretation to Int64, so the bytes written equal those of the unsigned
            // value.
            WriteBytes(dest, index, unchecked((Int64)value), targetEndian);
        }

        /// <summary>
        /// Writes the specified UInt64 to the destination BinaryData object.
        /// </summary>
        /// <param name="dest">The destination BinaryData object.</param>
        /// <param name="index">The starting position in the destination array to write.</param>
        /// <param name="value">The value to write to the destination array.</param>
        /// <param name="targetEndian">Endianness of the resulting data.</param>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static void WriteBytes(BinaryData dest, int index, UInt64 value, Endian targetEndian = Endian.Little)
        {
            // Uses dest.Data with the unchecked Int64 reinterpretation.
            WriteBytes(dest.Data, index, unchecked((Int64)value), targetEndian);
        }

        /// <summary>
        /// Writes the specified Single to the destination byte array.
        /// </summary>
        /// <param name="dest">The destination byte array.</param>
        /// <param name="index">The starting position in the destination array to write.</param>
        /// <param name="value">The value to write to the destination array.</param>
        /// <param name="targetEndian">Endianness of the resulting data.</param>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public unsafe static void WriteBytes(byte[] dest, int index, Single value, Endian targetEndian = Endian.Little)
        {
            // The same four-byte bound as the Int32 writer, checked before the pointer
            // reinterpretation.
            if (index + 3 >= dest.Length)
            {
                throw new ArgumentOutOfRangeException("Argument out of range in BinConverter.WriteBytes (float)");
            }

            // Reads the raw IEEE bits of the float as an Int32 with no numeric conversion, so the
            // Int32 writer lays the bytes out. Example: 1.0f has the bits 0x3F800000.
            Int32* valueAccess = (Int32*)&value;
            WriteBytes(dest, index, *valueAccess, targetEndian);
        }

        /// <summary>
        /// Writes the specified Single to the destination BinaryData object.
        /// </summary>
        /// <param name="dest">The destination BinaryData object.</param>
        /// <param name="index">The starting position in the destination array to write.</param>
        /// <param name="value">The value to write to the destination array.</param>
        /// <param name="targetEndian">Endianness of the resulting data.</param>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static void WriteBytes(BinaryData dest, int index, Single value, Endian targetEndian = Endian.Little)
        {
            // Uses dest.Data.
            WriteBytes(dest.Data, index, value, targetEndian);
        }

        /// <summary>
        /// Writes the specified Double to the destination byte array.
        /// </summary>
        /// <param name="dest">The destination byte array.</param>
        /// <param name="index">The starting position in the destination array to write.</param>
        /// <param name="value">The value to write to the destination array.</param>
        /// <param name="targetEndian">Endianness of the resulting data.</param>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public unsafe static void WriteBytes(byte[] dest, int index, Double value, Endian targetEndian = Endian.Little)
        {
            // The same eight-byte bound as the Int64 writer.
            if (index + 7 >= dest.Length)
            {
                throw new ArgumentOutOfRangeException("Argument out of range in BinConverter.WriteBytes (double)");
            }

            // Reads the raw 64-bit pattern of the double and hands it to the Int64 writer for byte
            // ordering.
            Int64* valueAccess = (Int64*)&value;
            WriteBytes(dest, index, *valueAccess, targetEndian);
        }

        /// <summary>
        /// Writes the specified Double to the destination BinaryData object.
        /// </summary>
        /// <param name="dest">The destination BinaryData object.</param>
        /// <param name="index">The starting position in the destination array to write.</param>
        /// <param name="value">The value to write to the destination array.</param>
        /// <param name="targetEndian">Endianness of the resulting data.</param>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static void WriteBytes(BinaryData dest, int index, Double value, Endian targetEndian = Endian.Little)
        {
            // Uses dest.Data.
            WriteBytes(dest.Data, index, value, targetEndian);
        }

        #endregion
    }
}
