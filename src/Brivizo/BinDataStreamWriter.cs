/*
 * Writes primitive values, length-prefixed strings and raw byte ranges to a wrapped Stream. Each
 * multi-byte scalar is encoded into a reusable 16-byte BinaryData scratch buffer at offset 0, and
 * then only its first 2, 4 or 8 bytes are sent. If the stream also implements IBinaryStream,
 * BinaryData output goes through its WriteBinary; otherwise it goes through Stream.Write on the
 * underlying array. Every write method first rejects a disposed writer or a null stream.
 * Unqualified scalar writes use DefaultEndian, which is held on the scratch buffer, and disposal
 * either flushes or closes the stream depending on leaveOpen.
 */
using System;
using System.Linq;

using System.IO;

using Brivizo.Text;

namespace Brivizo
{
    public class BinDataStreamWriter : IBinaryWriter, IDisposable
    {
        #region Fields

        /// <summary>
        /// When true, disposal only flushes the stream so the caller can keep using it; when false,
        /// disposal closes it.
        /// </summary>
        bool leaveOpen;
        Stream stream;
        /// <summary>
        /// The same object as stream when the stream implements IBinaryStream, otherwise null; each
        /// BinaryData-based write picks its output path by checking this for null.
        /// </summary>
        IBinaryStream binStream;

        /// <summary>
        /// Scratch area for encoding one scalar. Each encoding call overwrites it from offset 0 and
        /// its bytes are sent before the next value is encoded, so one instance must not be written
        /// from two threads at once. Its Endian is the writer's default byte order.
        /// </summary>
        BinaryData buffer;
        /// <summary>
        /// Holds buffer.Data as it was read at construction.
        /// </summary>
        byte[] bufferBytes;

        /// <summary>
        /// Set by Dispose(bool); each write method checks it first and throws
        /// ObjectDisposedException once it is true.
        /// </summary>
        bool disposed = false;

        /// <summary>
        /// One array per thread; [ThreadStatic] fields cannot rely on an initializer for every
        /// thread, so the tempBuffer getter allocates it lazily.
        /// </summary>
        [ThreadStatic]
        static byte[] _tempBuffer;

        #endregion

        #region Initialization

        /// <summary>
        /// Passes leaveOpen as false, so disposing this writer also closes the stream.
        /// </summary>
        public BinDataStreamWriter(Stream stream, Endian defaultEndian) : this(stream, defaultEndian, false)
        {
        }

        public BinDataStreamWriter(Stream stream, Endian defaultEndian, bool leaveOpen)
        {
            // Only the stream is validated; defaultEndian and leaveOpen are stored as given.
            if (stream == null)
            {
                throw new ArgumentNullException("Input is a null reference.");
            }

            this.stream = stream;
            // Sixteen bytes covers the largest scalar written here, an 8-byte double.
            this.buffer = new BinaryData(16)
            {
                Endian = defaultEndian
            };
            this.leaveOpen = leaveOpen;

            // Resolved once: stream is assigned only in this constructor, so the choice between
            // WriteBinary and Stream.Write holds for the writer's whole life.
            this.binStream = this.stream as IBinaryStream;

            bufferBytes = buffer.Data;
        }

        #endregion

        #region Methods (writer)

        /// <summary>
        /// Writes a 4-byte length prefix followed by the encoded bytes. A null value with allowNull
        /// true becomes the prefix -1 alone, which a reader can tell apart from an empty string's
        /// prefix 0. A null value without allowNull throws before anything is written.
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

            // The prefix is data.Length, the length of the encoded form, which can differ from the
            // character count value.Length.
            BinaryData data = UTF8.ToBinaryData(value);
            WriteInt32(data.Length);

            // For an empty string only the prefix 0 reaches the stream.
            if (value.Length > 0)
            {
                Write(data);
            }
        }

        /// <summary>
        /// Returns the calling thread's 4096-byte array, allocating it on that thread's first
        /// access.
        /// </summary>
        static byte[] tempBuffer
        {
            get
            {
                return _tempBuffer ?? (_tempBuffer = new byte[4096]);
            }
        }

        /// <summary>
        /// The parameter buffer hides the field of the same name, so both paths send the caller's
        /// data, not the scratch buffer. With an IBinaryStream the BinaryData is handed over whole.
        /// Otherwise its backing array goes to Stream.Write, and offset and count index that array
        /// directly.
        /// </summary>
        public void Write(BinaryData buffer, int offset, int count)
        {
            if (disposed)
            {
                throw new ObjectDisposedException("BinDataStreamWriter", "Cannot read from a closed BinDataStreamWriter."); ;
            }

            if (stream == null)
            {
                throw new IOException("Stream is invalid");
            }

            if (this.binStream != null)
            {
                this.binStream.WriteBinary(buffer, offset, count);
                return;
            }

            stream.Write(buffer.Data, offset, count);
        }

        /// <summary>
        /// Raw arrays always go straight to Stream.Write, even when the stream implements
        /// IBinaryStream.
        /// </summary>
        public void Write(byte[] data, int offset, int count)
        {
            if (disposed)
            {
                throw new ObjectDisposedException("BinDataStreamWriter", "Cannot read from a closed BinDataStreamWriter."); ;
            }

            if (stream == null)
            {
                throw new IOException("Stream is invalid");
            }

            stream.Write(data, offset, count);
        }

        /// <summary>
        /// Sends all of data, from index 0 for data.Length bytes, through the BinaryData overload.
        /// </summary>
        public void Write(BinaryData data)
        {
            Write(data, 0, data.Length);
        }

        public void Write(byte[] data)
        {
            Write(data, 0, data.Length);
        }

        /// <summary>
        /// Writes one byte, 1 for true and 0 for false, directly to the stream without using the
        /// scratch buffer.
        /// </summary>
        public void WriteBool(bool value)
        {
            if (disposed)
            {
                throw new ObjectDisposedException("BinDataStreamWriter", "Cannot read from a closed BinDataStreamWriter."); ;
            }

            if (stream == null)
            {
                throw new IOException("Stream is invalid");
            }

            stream.WriteByte(value? (byte)1 : (byte)0);
        }

        public void WriteByte(byte value)
        {
            if (disposed)
            {
                throw new ObjectDisposedException("BinDataStreamWriter", "Cannot read from a closed BinDataStreamWriter."); ;
            }

            if (stream == null)
            {
                throw new IOException("Stream is invalid");
            }

            stream.WriteByte(value);
        }

        /// <summary>
        /// The single byte written is whatever Cast.ToByte returns for value.
        /// </summary>
        public void WriteSByte(sbyte value)
        {
            if (disposed)
            {
                throw new ObjectDisposedException("BinDataStreamWriter", "Cannot read from a closed BinDataStreamWriter."); ;
            }

            if (stream == null)
            {
                throw new IOException("Stream is invalid");
            }

            stream.WriteByte(Cast.ToByte(value));
        }

        /// <summary>
        /// Encodes 8 bytes in DefaultEndian order, then sends them through the same
        /// WriteBinary-or-Stream.Write choice as the other scalar writers.
        /// </summary>
        public void WriteDouble(double value)
        {
            if (disposed)
            {
                throw new ObjectDisposedException("BinDataStreamWriter", "Cannot read from a closed BinDataStreamWriter."); ;
            }

            if (stream == null)
            {
                throw new IOException("Stream is invalid");
            }

            buffer.WriteDouble(value, 0);

            if (this.binStream != null)
            {
                this.binStream.WriteBinary(buffer, 0, 8);
                return;
            }

            stream.Write(buffer.Data, 0, 8);
        }

        /// <summary>
        /// The endian argument goes to this one encoding call instead of relying on DefaultEndian.
        /// </summary>
        public void WriteDouble(double value, Endian endian)
        {
            if (disposed)
            {
                throw new ObjectDisposedException("BinDataStreamWriter", "Cannot read from a closed BinDataStreamWriter."); ;
            }

            if (stream == null)
            {
                throw new IOException("Stream is invalid");
            }

            buffer.WriteDouble(value, 0, endian);

            if (this.binStream != null)
            {
                this.binStream.WriteBinary(buffer, 0, 8);
                return;
            }

            stream.Write(buffer.Data, 0, 8);
        }

        /// <summary>
        /// Same pattern as WriteDouble, sending 2 bytes.
        /// </summary>
        public void WriteInt16(short value)
        {
            if (disposed)
            {
                throw new ObjectDisposedException("BinDataStreamWriter", "Cannot read from a closed BinDataStreamWriter."); ;
            }

            if (stream == null)
            {
                throw new IOException("Stream is invalid");
            }

            buffer.WriteInt16(value, 0);

            if (this.binStream != null)
            {
                this.binStream.WriteBinary(buffer, 0, 2);
                return;
            }

            stream.Write(buffer.Data, 0, 2);
        }

        public void WriteInt16(short value, Endian endian)
        {
            if (disposed)
            {
                throw new ObjectDisposedException("BinDataStreamWriter", "Cannot read from a closed BinDataStreamWriter."); ;
            }

            if (stream == null)
            {
                throw new IOException("Stream is invalid");
            }

            buffer.WriteInt16(value, 0, endian);

            if (this.binStream != null)
            {
                this.binStream.WriteBinary(buffer, 0, 2);
                return;
            }

            stream.Write(buffer.Data, 0, 2);
        }

        /// <summary>
        /// Also writes every WriteString length prefix, so those prefixes follow DefaultEndian.
        /// </summary>
        public void WriteInt32(int value)
        {
            if (disposed)
            {
                throw new ObjectDisposedException("BinDataStreamWriter", "Cannot read from a closed BinDataStreamWriter."); ;
            }

            if (stream == null)
            {
                throw new IOException("Stream is invalid");
            }

            buffer.WriteInt32(value, 0);

            if (this.binStream != null)
            {
                this.binStream.WriteBinary(buffer, 0, 4);
                return;
            }

            stream.Write(buffer.Data, 0, 4);
        }

        /// <summary>
        /// Same as WriteInt32 except the byte order comes from the endian argument.
        /// </summary>
        public void WriteInt32(int value, Endian endian)
        {
            if (disposed)
            {
                throw new ObjectDisposedException("BinDataStreamWriter", "Cannot read from a closed BinDataStreamWriter."); ;
            }

            if (stream == null)
            {
                throw new IOException("Stream is invalid");
            }

            buffer.WriteInt32(value, 0, endian);

            if (this.binStream != null)
            {
                this.binStream.WriteBinary(buffer, 0, 4);
                return;
            }

            stream.Write(buffer.Data, 0, 4);
        }

        /// <summary>
        /// A float takes 4 bytes of the scratch buffer.
        /// </summary>
        public void WriteSingle(float value)
        {
            if (disposed)
            {
                throw new ObjectDisposedException("BinDataStreamWriter", "Cannot read from a closed BinDataStreamWriter."); ;
            }

            if (stream == null)
            {
                throw new IOException("Stream is invalid");
            }

            buffer.WriteSingle(value, 0);

            if (this.binStream != null)
            {
                this.binStream.WriteBinary(buffer, 0, 4);
                return;
            }

            stream.Write(buffer.Data, 0, 4);
        }

        public void WriteSingle(float value, Endian endian)
        {
            if (disposed)
            {
                throw new ObjectDisposedException("BinDataStreamWriter", "Cannot read from a closed BinDataStreamWriter."); ;
            }

            if (stream == null)
            {
                throw new IOException("Stream is invalid");
            }

            buffer.WriteSingle(value, 0, endian);

            if (this.binStream != null)
            {
                this.binStream.WriteBinary(buffer, 0, 4);
                return;
            }

            stream.Write(buffer.Data, 0, 4);
        }

        /// <summary>
        /// Same pattern as WriteInt16, sending 2 bytes.
        /// </summary>
        public void WriteUInt16(ushort value)
        {
            if (disposed)
            {
                throw new ObjectDisposedException("BinDataStreamWriter", "Cannot read from a closed BinDataStreamWriter."); ;
            }

            if (stream == null)
            {
                throw new IOException("Stream is invalid");
            }

            buffer.WriteUInt16(value, 0);

            if (this.binStream != null)
            {
                this.binStream.WriteBinary(buffer, 0, 2);
                return;
            }

            stream.Write(buffer.Data, 0, 2);
        }

        public void WriteUInt16(ushort value, Endian endian)
        {
            if (disposed)
            {
                throw new ObjectDisposedException("BinDataStreamWriter", "Cannot read from a closed BinDataStreamWriter."); ;
            }

            if (stream == null)
            {
                throw new IOException("Stream is invalid");
            }

            buffer.WriteUInt16(value, 0, endian);

            if (this.binStream != null)
            {
                this.binStream.WriteBinary(buffer, 0, 2);
                return;
            }

            stream.Write(buffer.Data, 0, 2);
        }

        /// <summary>
        /// Same pattern as WriteInt32, sending 4 bytes.
        /// </summary>
        public void WriteUInt32(uint value)
        {
            if (disposed)
            {
                throw new ObjectDisposedException("BinDataStreamWriter", "Cannot read from a closed BinDataStreamWriter."); ;
            }

            if (stream == null)
            {
                throw new IOException("Stream is invalid");
            }

            buffer.WriteUInt32(value, 0);

            if (this.binStream != null)
            {
                this.binStream.WriteBinary(buffer, 0, 4);
                return;
            }

            stream.Write(buffer.Data, 0, 4);
        }

        public void WriteUInt32(uint value, Endian endian)
        {
            if (disposed)
            {
                throw new ObjectDisposedException("BinDataStreamWriter", "Cannot read from a closed BinDataStreamWriter."); ;
            }

            if (stream == null)
            {
                throw new IOException("Stream is invalid");
            }

            buffer.WriteUInt32(value, 0, endian);

            if (this.binStream != null)
            {
                this.binStream.WriteBinary(buffer, 0, 4);
                return;
            }

            stream.Write(buffer.Data, 0, 4);
        }

        /// <summary>
        /// Has the same effect as Dispose().
        /// </summary>
        public virtual void Close()
        {
            Dispose();
        }

        /// <summary>
        /// Flushes when leaveOpen is true and closes otherwise. With disposing false the stream is
        /// not touched.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (this.stream != null)
                {
                    if (this.leaveOpen)
                    {
                        this.stream.Flush();
                    }
                    else
                    {
                        this.stream.Close();
                    }
                }
            }

            // Set even when disposing is false, so any later write throws ObjectDisposedException.
            this.disposed = true;
        }

        public void Dispose()
        {
            Dispose(true);
        }

        #endregion

        #region Properties

        /// <summary>
        /// Stored on the scratch buffer, so a change affects only scalar writes made after it,
        /// string length prefixes included.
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
        
        /// <summary>
        /// The stream passed to the constructor; it is still returned after disposal.
        /// </summary>
        public Stream Stream
        {
            get
            {
                return this.stream;
            }
        }

        #endregion
    }
}
