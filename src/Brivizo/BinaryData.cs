using System;
using System.Text;

using Brivizo.Collections;

namespace Brivizo
{
    /// <summary>
    /// A fixed-length buffer of bytes with typed reads and writes at an index.
    /// </summary>
    public class BinaryData : IBinaryDataDotNet
    {
        #region Fields

        byte[] data;

        #endregion

        #region Initialization

        /// <summary>
        /// Creates an empty buffer.
        /// </summary>
        public BinaryData() : this(0)
        {
        }

        /// <summary>
        /// Creates a buffer of length bytes, all zero.
        /// </summary>
        public BinaryData(int length)
        {
            this.data = new byte[length];
        }

        /// <summary>
        /// Wraps the array without copying it.
        /// </summary>
        public BinaryData(byte[] data)
        {
            this.data = data;
        }

        #endregion

        #region Properties

        /// <summary>
        /// The byte order used by the reads and writes that are not given one, and by readers and writers
        /// built on this buffer.
        /// </summary>
        public Endian Endian { get; set; } = Endian.Little;

        /// <summary>
        /// The array behind the buffer.
        /// </summary>
        public byte[] Data
        {
            get { return data; }
        }

        public int Length
        {
            get { return data.Length; }
        }

        public byte this[int index]
        {
            get { return data[index]; }
            set { data[index] = value; }
        }

        public byte this[long index]
        {
            get { return data[index]; }
            set { data[index] = value; }
        }

        #endregion

        #region Methods

        void IBinaryDataDotNet.SetBuffer(byte[] data)
        {
            this.data = data;
        }

        public static void BlockCopy(BinaryData src, int srcOffset, BinaryData dst, int dstOffset, int count)
        {
            Buffer.BlockCopy(src.data, srcOffset, dst.data, dstOffset, count);
        }

        public static void BlockCopy(BinaryData src, int srcOffset, byte[] dst, int dstOffset, int count)
        {
            Buffer.BlockCopy(src.data, srcOffset, dst, dstOffset, count);
        }

        public short ReadInt16(int index)
        {
            return BinConverter.ToInt16(data, index, Endian);
        }

        public short ReadInt16(int index, Endian endian)
        {
            return BinConverter.ToInt16(data, index, endian);
        }

        public ushort ReadUInt16(int index)
        {
            return BinConverter.ToUInt16(data, index, Endian);
        }

        public ushort ReadUInt16(int index, Endian endian)
        {
            return BinConverter.ToUInt16(data, index, endian);
        }

        public int ReadInt32(int index)
        {
            return BinConverter.ToInt32(data, index, Endian);
        }

        public int ReadInt32(int index, Endian endian)
        {
            return BinConverter.ToInt32(data, index, endian);
        }

        public uint ReadUInt32(int index)
        {
            return BinConverter.ToUInt32(data, index, Endian);
        }

        public uint ReadUInt32(int index, Endian endian)
        {
            return BinConverter.ToUInt32(data, index, endian);
        }

        public float ReadSingle(int index)
        {
            return BinConverter.ToSingle(data, index, Endian);
        }

        public float ReadSingle(int index, Endian endian)
        {
            return BinConverter.ToSingle(data, index, endian);
        }

        public double ReadDouble(int index)
        {
            return BinConverter.ToDouble(data, index, Endian);
        }

        public double ReadDouble(int index, Endian endian)
        {
            return BinConverter.ToDouble(data, index, endian);
        }

        public void WriteInt16(short value, int index)
        {
            BinConverter.WriteBytes(data, index, value, Endian);
        }

        public void WriteInt16(short value, int index, Endian endian)
        {
            BinConverter.WriteBytes(data, index, value, endian);
        }

        public void WriteUInt16(ushort value, int index)
        {
            BinConverter.WriteBytes(data, index, value, Endian);
        }

        public void WriteUInt16(ushort value, int index, Endian endian)
        {
            BinConverter.WriteBytes(data, index, value, endian);
        }

        public void WriteInt32(int value, int index)
        {
            BinConverter.WriteBytes(data, index, value, Endian);
        }

        public void WriteInt32(int value, int index, Endian endian)
        {
            BinConverter.WriteBytes(data, index, value, endian);
        }

        public void WriteUInt32(uint value, int index)
        {
            BinConverter.WriteBytes(data, index, value, Endian);
        }

        public void WriteUInt32(uint value, int index, Endian endian)
        {
            BinConverter.WriteBytes(data, index, value, endian);
        }

        public void WriteSingle(float value, int index)
        {
            BinConverter.WriteBytes(data, index, value, Endian);
        }

        public void WriteSingle(float value, int index, Endian endian)
        {
            BinConverter.WriteBytes(data, index, value, endian);
        }

        public void WriteDouble(double value, int index)
        {
            BinConverter.WriteBytes(data, index, value, Endian);
        }

        public void WriteDouble(double value, int index, Endian endian)
        {
            BinConverter.WriteBytes(data, index, value, endian);
        }

        /// <summary>
        /// Writes the bytes as text. For <see cref="BinaryTextFormat.Array" />: the bytes separated by commas,
        /// e.g. "[1, 2, 255]" with brackets and spaces, "01,02,FF" in hex without them.
        /// </summary>
        /// <param name="format">The text form.</param>
        /// <param name="brackets">Whether the list is enclosed in square brackets.</param>
        /// <param name="hex">Whether each byte is written as two upper-case hex digits instead of a decimal number.</param>
        /// <param name="spaces">Whether a space follows each comma.</param>
        public string ToString(BinaryTextFormat format, bool brackets, bool hex, bool spaces)
        {
            switch (format)
            {
                case BinaryTextFormat.Array:
                    StringBuilder str = new StringBuilder();
                    if (brackets)
                    {
                        str.Append('[');
                    }
                    for (int i = 0; i < data.Length; i++)
                    {
                        if (i > 0)
                        {
                            str.Append(spaces ? ", " : ",");
                        }
                        if (hex)
                        {
                            data[i].ToHex(str, false);
                        }
                        else
                        {
                            str.Append(data[i]);
                        }
                    }
                    if (brackets)
                    {
                        str.Append(']');
                    }
                    return str.ToString();
                default:
                    throw new ArgumentOutOfRangeException("format");
            }
        }

        #endregion

        #region Operators

        /// <summary>
        /// Copies the bytes into a new <see cref="ByteArray" />.
        /// </summary>
        public static explicit operator ByteArray(BinaryData data)
        {
            ByteArray array = new ByteArray(data.Length);
            Buffer.BlockCopy(data.data, 0, (byte[])array.UnderlyingObject, 0, data.Length);
            return array;
        }

        /// <summary>
        /// Wraps the array behind the <see cref="ByteArray" /> without copying it.
        /// </summary>
        public static explicit operator BinaryData(ByteArray array)
        {
            return new BinaryData((byte[])array.UnderlyingObject);
        }

        #endregion
    }
}
