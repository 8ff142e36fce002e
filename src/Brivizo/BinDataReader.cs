using System;
using System.IO;
using Brivizo.Text;

namespace Brivizo
{
    /// <summary>
    /// Used for reading from binary data in a standard stream.
    /// </summary>
    [Obsolete("Consider using BinDataStreamReader instead")]
    public class BinDataReader : IBinaryReader, IDisposable
    {
        /// <summary>
        /// The source of all reads. A null value makes every read method throw an IOException.
        /// </summary>
        private IBinaryStream binStream;
        /// <summary>
        /// A 16-byte scratch buffer for fixed-size reads. Each value is read from offset 0, so its
        /// contents are valid only until the next read. Its Endian also serves as the reader's
        /// default byte order.
        /// </summary>
        private BinaryData buffer;
        /// <summary>
        /// Decides whether Dispose flushes or closes the underlying Stream.
        /// </summary>
        private bool leaveOpen;
        /// <summary>
        /// Set only by Dispose(true). Once it is set, the read methods throw
        /// ObjectDisposedException.
        /// </summary>
        private bool disposed;

        /// <summary>
        /// Initializes an instance of the BinReader class for the specified stream.
        /// </summary>
        /// <param name="binStream">The IBinaryStream to use.</param>
        /// <param name="defaultEndian">The Endian to use for values read.</param>
        /// <param name="leaveOpen">
        /// True to leave the IBinaryStream and any Stream open after disposing the BinDataReader,
        /// otherwise false. The default is false.
        /// </param>
        public BinDataReader(IBinaryStream binStream, Endian defaultEndian, bool leaveOpen = false)
        {
            // The stream is not validated here. A null value is only reported when a read method
            // is called.
            this.binStream = binStream;
            // Sixteen bytes covers the widest value read through FillBuffer, which is eight.
            this.buffer = new BinaryData(16);
            // The default byte order is kept on the buffer itself, so the parameterless Read
            // methods use it.
            this.buffer.Endian = defaultEndian;
            this.leaveOpen = leaveOpen;
        }

        /// <summary>
        /// Reads a binary string. Binary strings are prefixed with a 32-bit length value and followed by an equal number of bytes.
        /// </summary>
        /// <param name="allowNull">True if the string is allowed be null, otherwise false. The default is false.</param>
        /// <returns>The loaded string.</returns>
        public String ReadString(Boolean allowNull = false)
        {
            // The 32-bit length is read in DefaultEndian. A value of -1 marks a null string.
            int length = ReadInt32();
            // -1 is the only accepted negative length and means null. Anything below -1 is
            // rejected as malformed.
            if (length == -1)
            {
                if (allowNull == true)
                {
                    return null;
                }
                else
                {
                    throw new InvalidFormatException("Binary string value was null, but null was not an allowed value.");
                }
            }
            else if (length < -1)
            {
                throw new InvalidFormatException("Binary string length was negative.");
            }
            else if (length == 0)
            {
                // An empty string consumes only the four length bytes.
                return String.Empty;
            }

            // The length is clamped only when the source is a seekable Stream. Other sources rely
            // on ReadData stopping at end of stream.
            Stream stream = binStream as Stream;
            if (stream != null && stream.CanSeek)
            {
                // Example: Length 100 at Position 90 with a declared length of 20 reads only 10
                // bytes.
                long remaining = stream.Length - stream.Position;
                if (remaining < length)
                {
                    // Math.Max guards against a position past the end, which would make remaining
                    // negative.
                    length = (int)Math.Max(0L, remaining);
                }
            }

            // The bytes are decoded as UTF-8. The result may be shorter than the declared length
            // when data ran out.
            return UTF8.FromBinaryData(ReadData(length), false);
        }

        /// <summary>
        /// Skips a certain number of bytes in the data.
        /// </summary>
        /// <param name="count">The number of bytes to skip.</param>
        public void Skip(int count)
        {
            // The same disposed and null checks come first in every read path.
            if (disposed)
            {
                throw new ObjectDisposedException("BinDataReader", "Cannot read from a closed BinDataReader.");
            }

            if (binStream == null)
            {
                throw new IOException("Stream is invalid");
            }

            // The count is relative to the current position. A negative count moves backwards.
            binStream.SeekTo(count, SeekOrigin.Current);
        }

        /// <summary>
        /// Reads data from the stream into an array. Reads up to the maximum count or until EOF is reached.
        /// </summary>
        /// <param name="buffer">The buffer to read the data into.</param>
        /// <param name="offset">The offset into the buffer to write the data to.</param>
        /// <param name="count">The maximum number of bytes to read from the stream.</param>
        /// <returns>The number of bytes actually read from the stream.</returns>
        public int Read(BinaryData buffer, int offset, int count)
        {
            if (disposed)
            {
                throw new ObjectDisposedException("BinDataReader", "Cannot read from a closed BinDataReader.");
            }

            if (binStream == null)
            {
                throw new IOException("Stream is invalid");
            }

            // This may return fewer bytes than count. 0 means end of stream, and no retry is made.
            return binStream.ReadBinary(buffer, offset, count);
        }

        /// <summary>
        /// Reads data from the stream into an array. Reads up to the maximum count or until EOF is reached.
        /// </summary>
        /// <param name="buffer">The buffer to read the data into.</param>
        /// <param name="offset">The offset into the buffer to write the data to.</param>
        /// <param name="count">The maximum number of bytes to read from the stream.</param>
        /// <returns>The number of bytes actually read from the stream.</returns>
        public int Read(byte[] buffer, int offset, int count)
        {
            if (disposed)
            {
                throw new ObjectDisposedException("BinDataReader", "Cannot read from a closed BinDataReader.");
            }

            if (binStream == null)
            {
                throw new IOException("Stream is invalid");
            }

            // A temporary BinaryData receives the bytes, and then exactly total bytes are copied
            // into the caller's array at offset.
            BinaryData data = new BinaryData(count);
            int total = binStream.ReadBinary(data, 0, count);
            // Only the bytes actually read are copied, so any part of buffer beyond total stays
            // unchanged.
            BinaryData.BlockCopy(data, 0, buffer, offset, total);

            return total;
        }

        /// <summary>
        /// Reads a specified number of bytes and places them into a new BinaryData object.
        /// </summary>
        /// <param name="count">The number of bytes to read.</param>
        /// <returns>The data read from the stream.</returns>
        public BinaryData ReadData(int count)
        {
            if (disposed)
            {
                throw new ObjectDisposedException("BinDataReader", "Cannot read from a closed BinDataReader.");
            }

            if (binStream == null)
            {
                throw new IOException("Stream is invalid");
            }

            // Sized for the full request. It is trimmed afterwards if the stream ends early.
            BinaryData buffer = new BinaryData(count);
            int total = 0;

            // The loop runs at least once, so a count of 0 still makes one Read call.
            do
            {
                // Each call writes at offset total. count is reduced each time, so no call reaches
                // beyond the end of the buffer.
                int actual = Read(buffer, total, count);

                // Zero bytes means end of stream. The loop stops and returns what was read,
                // without throwing.
                if (actual == 0)
                {
                    break;
                }

                count -= actual;
                total += actual;
            } while (count > 0);

            // A short read is returned in a new object of exactly total bytes, so Length always
            // equals the number of bytes obtained.
            if (total != buffer.Length)
            {
                BinaryData trimmed = new BinaryData(total);
                BinaryData.BlockCopy(buffer, 0, trimmed, 0, total);
                buffer = trimmed;
            }

            return buffer;
        }

        /// <summary>
        /// Reads the specified number of bytes into the working buffer.
        /// </summary>
        /// <param name="count">Number of bytes to read into the buffer.</param>
        private void FillBuffer(int count)
        {
            if (disposed)
            {
                throw new ObjectDisposedException("BinDataReader", "Cannot read from a closed BinDataReader.");
            }

            if (binStream == null)
            {
                throw new IOException("Stream is invalid");
            }

            // Unlike ReadData, a partial value is never returned: the buffer is filled completely
            // or the method throws.
            int read = 0;

            while (read < count)
            {
                // Bytes always go to offset 0 of the scratch buffer, so the typed reads below
                // always decode from index 0.
                int bytes = binStream.ReadBinary(buffer, read, count - read);

                if (bytes == 0)
                {
                    // Hitting end of stream in the middle of a value throws, and the bytes already
                    // consumed are not put back.
                    throw new EndOfStreamException();
                }

                read += bytes;
            }
        }

        /// <summary>
        /// Reads a boolean from the stream.
        /// </summary>
        /// <returns>The value read.</returns>
        public Boolean ReadBool()
        {
            FillBuffer(1);

            // Any nonzero byte counts as true.
            return buffer[0] != 0;
        }

        /// <summary>
        /// Reads a byte from the stream.
        /// </summary>
        /// <returns>The value read.</returns>
        public Byte ReadByte()
        {
            FillBuffer(1);

            return buffer[0];
        }

        /// <summary>
        /// Reads a signed byte from the stream.
        /// </summary>
        /// <returns>The value read.</returns>
        public SByte ReadSByte()
        {
            FillBuffer(1);

            // Cast.ToSByte is applied to the single byte.
            return Cast.ToSByte(buffer[0]);
        }

        /// <summary>
        /// Reads a double-precision floating point value from the stream.
        /// </summary>
        /// <returns>The value read.</returns>
        public Double ReadDouble()
        {
            FillBuffer(8);

            // Decoded in DefaultEndian, which is the byte order of the buffer.
            return buffer.ReadDouble(0);
        }

        /// <summary>
        /// Reads a double-precision floating point value from the stream.
        /// </summary>
        /// <param name="endian">The endianness of the value.</param>
        /// <returns>The value read.</returns>
        public Double ReadDouble(Endian endian)
        {
            FillBuffer(8);

            // The explicit endian overrides DefaultEndian for this one value only.
            return buffer.ReadDouble(0, endian);
        }

        /// <summary>
        /// Reads a signed 16-bit integer from the stream.
        /// </summary>
        /// <returns>The value read.</returns>
        public Int16 ReadInt16()
        {
            FillBuffer(2);

            // Decoded in DefaultEndian.
            return buffer.ReadInt16(0);
        }

        /// <summary>
        /// Reads a signed 16-bit integer from the stream.
        /// </summary>
        /// <param name="endian">The endianness of the value.</param>
        /// <returns>The value read.</returns>
        public Int16 ReadInt16(Endian endian)
        {
            FillBuffer(2);

            // The explicit endian applies to this value only.
            return buffer.ReadInt16(0, endian);
        }

        /// <summary>
        /// Reads a signed 32-bit integer from the stream.
        /// </summary>
        /// <returns>The value read.</returns>
        public Int32 ReadInt32()
        {
            FillBuffer(4);

            // Decoded in DefaultEndian. ReadString also uses this to read its length prefix.
            return buffer.ReadInt32(0);
        }

        /// <summary>
        /// Reads a signed 32-bit integer from the stream.
        /// </summary>
        /// <param name="endian">The endianness of the value.</param>
        /// <returns>The value read.</returns>
        public Int32 ReadInt32(Endian endian)
        {
            FillBuffer(4);

            // The explicit endian applies to this value only.
            return buffer.ReadInt32(0, endian);
        }

        /// <summary>
        /// Reads a single-precision floating point value from the stream.
        /// </summary>
        /// <returns>The value read.</returns>
        public Single ReadSingle()
        {
            FillBuffer(4);

            // Decoded in DefaultEndian.
            return buffer.ReadSingle(0);
        }

        /// <summary>
        /// Reads a single-precision floating point value from the stream.
        /// </summary>
        /// <param name="endian">The endianness of the value.</param>
        /// <returns>The value read.</returns>
        public Single ReadSingle(Endian endian)
        {
            FillBuffer(4);

            // The explicit endian applies to this value only.
            return buffer.ReadSingle(0, endian);
        }

        /// <summary>
        /// Reads an unsigned 16-bit integer from the stream.
        /// </summary>
        /// <returns>The value read.</returns>
        public UInt16 ReadUInt16()
        {
            FillBuffer(2);

            // Decoded in DefaultEndian.
            return buffer.ReadUInt16(0);
        }

        /// <summary>
        /// Reads an unsigned 16-bit integer from the stream.
        /// </summary>
        /// <param name="endian">The endianness of the value.</param>
        /// <returns>The value read.</returns>
        public UInt16 ReadUInt16(Endian endian)
        {
            FillBuffer(2);

            // The explicit endian applies to this value only.
            return buffer.ReadUInt16(0, endian);
        }

        /// <summary>
        /// Reads an unsigned 32-bit integer from the stream.
        /// </summary>
        /// <returns>The value read.</returns>
        public UInt32 ReadUInt32()
        {
            FillBuffer(4);

            // Decoded in DefaultEndian.
            return buffer.ReadUInt32(0);
        }

        /// <summary>
        /// Reads an unsigned 32-bit integer from the stream.
        /// </summary>
        /// <param name="endian">The endianness of the value.</param>
        /// <returns>The value read.</returns>
        public UInt32 ReadUInt32(Endian endian)
        {
            FillBuffer(4);

            // The explicit endian applies to this value only.
            return buffer.ReadUInt32(0, endian);
        }

        /// <summary>
        /// Closes the current reader and the stream.
        /// </summary>
        public virtual void Close()
        {
            // Same effect as Dispose, so leaveOpen decides whether the underlying Stream is
            // closed.
            Dispose();
        }

        /// <summary>
        /// Releases all resources used.
        /// </summary>
        /// <param name="disposing">True if disposing, false if finalizing.</param>
        protected virtual void Dispose(Boolean disposing)
        {
            // All cleanup happens only when disposing is true.
            if (disposing)
            {
                // Only an IBinaryStream that is also a Stream gets flushed or closed. Any other
                // source is left alone.
                Stream stream = binStream as Stream;

                if (stream != null)
                {
                    if (leaveOpen == true)
                    {
                        // With leaveOpen, the stream is flushed but stays usable by its owner.
                        stream.Flush();
                    }
                    else
                    {
                        // Without leaveOpen, the reader owns the stream and closes it.
                        stream.Close();
                    }
                }

                // Set even when the source is not a Stream, so later reads still fail with
                // ObjectDisposedException.
                disposed = true;
            }
        }

        /// <summary>
        /// Releases all resources used by the BinDataReader.
        /// </summary>
        public void Dispose()
        {
            // There is no finalizer path here: cleanup runs only through this explicit call.
            Dispose(true);
        }

        /// <summary>
        /// Gets or sets the default endianness to use for reading.
        /// </summary>
        public Endian DefaultEndian
        {
            // Reads and writes the buffer's Endian, so a change affects every later parameterless
            // Read call.
            get { return buffer.Endian; }
            set { buffer.Endian = value; }
        }

        /// <summary>
        /// The IBinaryStream the reader is working with.
        /// </summary>
        public IBinaryStream Stream
        {
            // Returns the source exactly as it was passed to the constructor.
            get { return binStream; }
        }

        /// <summary>
        /// The Stream the reader is working with.
        /// </summary>
        Stream IBinaryReader.Stream
        {
            // Uses a direct cast, so it throws InvalidCastException if the source is not a Stream.
            get { return (Stream)binStream; }
        }
    }

}
