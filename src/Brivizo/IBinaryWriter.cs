using System;
using System.IO;

namespace Brivizo
{
    /// <summary>
    /// Writes values as binary data; the counterpart of <see cref="IBinaryReader" />.
    /// </summary>
    public interface IBinaryWriter : IDisposable
    {
        /// <summary>
        /// This is the stream that the values are written to.
        /// </summary>
        Stream Stream { get; }

        /// <summary>
        /// This is the byte order for the overloads that take no Endian.
        /// </summary>
        Endian DefaultEndian { get; set; }

        void WriteByte(byte value);

        void WriteSByte(sbyte value);

        void WriteBool(bool value);

        void Write(BinaryData data);

        void Write(BinaryData data, int offset, int count);

        void Write(byte[] data);

        void Write(byte[] data, int offset, int count);

        void WriteString(string value, bool allowNull = false);

        void WriteInt16(short value);

        /// <summary>
        /// Endian.System writes in the running machine's byte order.
        /// </summary>
        void WriteInt16(short value, Endian endian);

        void WriteUInt16(ushort value);

        void WriteUInt16(ushort value, Endian endian);

        void WriteInt32(int value);

        void WriteInt32(int value, Endian endian);

        void WriteUInt32(uint value);

        void WriteUInt32(uint value, Endian endian);

        void WriteSingle(float value);

        void WriteSingle(float value, Endian endian);

        void WriteDouble(double value);

        void WriteDouble(double value, Endian endian);
    }
}
