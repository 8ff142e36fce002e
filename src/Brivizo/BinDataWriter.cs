/*
 * Writes the same value formats as the stream-based writer, but sends every byte, single bytes
 * included, through IBinaryStream.WriteBinary. Each value is encoded into a 16-byte BinaryData
 * scratch buffer at offset 0, and only the used prefix is passed on. Unqualified scalar writes use
 * DefaultEndian, held on that buffer. Disposal closes or flushes the target only when it is also a
 * Stream, and a finalizer is declared.
 */
using System;

using System.IO;

using Brivizo.Text;

namespace Brivizo
{
    [Obsolete("Consider using BinDataStreamWriter instead")]
    public class BinDataWriter : IBinaryWriter, IDisposable
    {
        #region Fields

        /// <summary>
        /// Not checked in the constructor; every write dereferences it, so a null value makes the
        /// first write throw NullReferenceException.
        /// </summary>
        IBinaryStream binStream;
        /// <summary>
        /// Reused for every value and overwritten from offset 0 before each send, so one instance
        /// must not be written from two threads at once.
        /// </summary>
        BinaryData buffer;

        /// <summary>
        /// Read only in Dispose(bool), and only when binStream is also a Stream.
        /// </summary>
        bool leaveOpen;

        #endregion

        #region Initialization

        public BinDataWriter(IBinaryStream binStream, Endian defaultEndian, bool leaveOpen = false)
        {
            this.binStream = binStream;
            this.buffer = new BinaryData(16)
            {
                Endian = defaultEndian,
            };
            this.leaveOpen = leaveOpen;
        }

        #endregion

        #region Implement IBinaryWriter

        #region Methods

        /// <summary>
        /// Same format as the stream-based writer: a 4-byte prefix of -1 for an allowed null,
        /// otherwise the encoded length followed by the encoded bytes, with nothing after a 0
        /// prefix for an empty string.
        /// </summary>
        public void WriteString(string value, bool allowNull = false)
        {
            if (value == null)
            {
                if (allowNull)
                {
                    WriteInt32(-1);
                    return;
                }
                else
                {
                    throw new ArgumentNullException("value");
                }
            }

            BinaryData data = UTF8.ToBinaryData(value);
            WriteInt32(data.Length);

            if (value.Length > 0)
            {
                Write(data);
            }
        }

        public void Write(BinaryData data, int offset, int count)
        {
            binStream.WriteBinary(data, offset, count);
        }

        public void Write(byte[] data, int offset, int count)
        {
            // Wraps the array in a BinaryData so raw bytes go through the same WriteBinary call as
            // everything else; offset and count apply to that wrapper.
            binStream.WriteBinary(new BinaryData(data), offset, count);
        }

        public void Write(BinaryData data)
        {
            Write(data, 0, data.Length);
        }

        public void Write(byte[] data)
        {
            Write(data, 0, data.Length);
        }

        public void WriteBool(bool value)
        {
            // Single-byte values also pass through the scratch buffer, because WriteBinary takes a
            // BinaryData; they are sent with count 1.
            buffer[0] = (value) ? (byte)1 : (byte)0;

            binStream.WriteBinary(buffer, 0, 1);
        }

        public void WriteByte(byte value)
        {
            buffer[0] = value;

            binStream.WriteBinary(buffer, 0, 1);
        }

        public void WriteSByte(sbyte value)
        {
            buffer[0] = Cast.ToByte(value);

            binStream.WriteBinary(buffer, 0, 1);
        }

        public void WriteDouble(double value)
        {
            buffer.WriteDouble(value, 0);

            binStream.WriteBinary(buffer, 0, 8);
        }

        public void WriteDouble(double value, Endian endian)
        {
            buffer.WriteDouble(value, 0, endian);

            binStream.WriteBinary(buffer, 0, 8);
        }

        public void WriteInt16(short value)
        {
            buffer.WriteInt16(value, 0);

            binStream.WriteBinary(buffer, 0, 2);
        }

        public void WriteInt16(short value, Endian endian)
        {
            buffer.WriteInt16(value, 0, endian);

            binStream.WriteBinary(buffer, 0, 2);
        }

        /// <summary>
        /// Also writes every WriteString length prefix, so those prefixes follow DefaultEndian.
        /// </summary>
        public void WriteInt32(int value)
        {
            buffer.WriteInt32(value, 0);

            binStream.WriteBinary(buffer, 0, 4);
        }

        /// <summary>
        /// The endian argument applies to this one encoding call.
        /// </summary>
        public void WriteInt32(int value, Endian endian)
        {
            buffer.WriteInt32(value, 0, endian);

            binStream.WriteBinary(buffer, 0, 4);
        }

        public void WriteSingle(float value)
        {
            buffer.WriteSingle(value, 0);

            binStream.WriteBinary(buffer, 0, 4);
        }

        public void WriteSingle(float value, Endian endian)
        {
            buffer.WriteSingle(value, 0, endian);

            binStream.WriteBinary(buffer, 0, 4);
        }

        public void WriteUInt16(UInt16 value)
        {
            buffer.WriteUInt16(value, 0);

            binStream.WriteBinary(buffer, 0, 2);
        }

        public void WriteUInt16(UInt16 value, Endian endian)
        {
            buffer.WriteUInt16(value, 0, endian);

            binStream.WriteBinary(buffer, 0, 2);
        }

        public void WriteUInt32(UInt32 value)
        {
            buffer.WriteUInt32(value, 0);

            binStream.WriteBinary(buffer, 0, 4);
        }

        public void WriteUInt32(UInt32 value, Endian endian)
        {
            buffer.WriteUInt32(value, 0, endian);

            binStream.WriteBinary(buffer, 0, 4);
        }

        // Methods (other)

        public virtual void Close()
        {
            // Has the same effect as Dispose().
            Dispose();
        }

        /// <summary>
        /// If binStream is not a Stream, nothing is flushed or closed, whatever leaveOpen says.
        /// With disposing false, as from the finalizer, nothing happens at all.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                // get stream
                Stream stream = this.binStream as Stream;
                if (stream != null)
                {
                    // close stream
                    if (leaveOpen)
                    {
                        stream.Flush();
                    }
                    else
                    {
                        stream.Close();
                    }
                }
            }
        }

        public void Dispose()
        {
            Dispose(true);
            // After an explicit Dispose, the finalizer no longer runs.
            GC.SuppressFinalize(this);
        }
        #endregion

        #region Deconstructor
        /// <summary>
        /// Calls Dispose(false), which never touches the stream.
        /// </summary>
        ~BinDataWriter()
        {
            Dispose(false);
        }
        #endregion

        #region Properties

        /// <summary>
        /// Stored on the scratch buffer, so a change affects only scalar writes made after it.
        /// </summary>
        public Endian DefaultEndian
        {
            get
            {
                return this.buffer.Endian;
            }
            set
            {
                this.buffer.Endian = value;
            }
        }

        public IBinaryStream Stream
        {
            get
            {
                return binStream;
            }
        }

        /// <summary>
        /// This explicit interface implementation casts binStream to Stream, so it throws
        /// InvalidCastException when the IBinaryStream is not also a Stream; the public Stream
        /// property returns it without a cast.
        /// </summary>
        Stream IBinaryWriter.Stream
        {
            get
            {
                return (Stream)binStream;
            }
        }

        #endregion

        #endregion
    }
}
