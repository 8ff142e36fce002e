/*
 * Keeps a growable in-memory stream over a BinaryData, tracked by three numbers: the buffer's own
 * Length as capacity, length as the readable end, and position as the cursor, which may sit past
 * length after a seek. Write and SetLength grow the buffer through EnsureCapacity and zero any
 * bytes between the old end and the new data, since spare capacity can still hold bytes left by an
 * earlier shrink. Dispose only sets closed; members that call CheckOpen then throw, while
 * SizeBytes, GetBuffer, ToBinary and ToArray keep working.
 */
using System;
using System.IO;

namespace Brivizo
{
    /// <summary>
    /// A stream over a <see cref="BinaryData" /> that grows as it is written, like a MemoryStream.
    /// The data stays readable through <see cref="ToBinary" /> and <see cref="ToArray" /> after the stream is closed.
    /// </summary>
    public class BinaryStream : Stream, IBinaryStream
    {
        #region Fields

        BinaryData data;
        /// <summary>
        /// Bytes of data at or past this index are spare capacity, not stream content.
        /// </summary>
        int length;
        int position;
        bool closed;

        #endregion

        #region Initialization

        /// <summary>
        /// Creates an empty stream.
        /// </summary>
        public BinaryStream() : this(new BinaryData(0))
        {
        }

        /// <summary>
        /// Creates a stream over the data, positioned at its start. Writing past its end moves the stream
        /// to a larger copy; the given data is not resized.
        /// </summary>
        public BinaryStream(BinaryData data)
        {
            this.data = data;
            // Every byte of the given buffer counts as content, and position starts at zero by
            // default.
            this.length = data.Length;
        }

        #endregion

        #region Properties

        public override bool CanRead
        {
            get { return !closed; }
        }

        public override bool CanSeek
        {
            get { return !closed; }
        }

        public override bool CanWrite
        {
            get { return !closed; }
        }

        public override long Length
        {
            get
            {
                CheckOpen();
                return length;
            }
        }

        public override long Position
        {
            get
            {
                CheckOpen();
                return position;
            }
            set
            {
                SeekTo(value, SeekOrigin.Begin);
            }
        }

        public long SizeBytes
        {
            get { return length; }
        }

        #endregion

        #region Methods

        void CheckOpen()
        {
            if (closed)
            {
                throw new ObjectDisposedException("BinaryStream", "Cannot access a closed BinaryStream.");
            }
        }

        /// <summary>
        /// Makes room for at least the given number of bytes, doubling the buffer as it grows.
        /// </summary>
        void EnsureCapacity(int size)
        {
            if (size <= data.Length)
            {
                return;
            }

            // Growth doubles with a floor of 256: capacity 0 needing 10 gives 256, capacity 256
            // needing 300 gives 512, and capacity 256 needing 1000 gives 1000.
            BinaryData grown = new BinaryData(Math.Max(size, Math.Max(256, data.Length * 2)));
            // Only the first length bytes are copied; the rest of the new buffer is already zero.
            BinaryData.BlockCopy(data, 0, grown, 0, length);
            data = grown;
        }

        public int ReadBinary(BinaryData buffer, int offset, int count)
        {
            return Read(buffer.Data, offset, count);
        }

        public void WriteBinary(BinaryData buffer, int offset, int count)
        {
            Write(buffer.Data, offset, count);
        }

        public override int Read(byte[] buffer, int offset, int count)
        {
            CheckOpen();

            // A position past length makes this negative, e.g. length 10 and position 12 give -2,
            // so the read returns 0.
            int n = Math.Min(count, length - position);
            if (n <= 0)
            {
                return 0;
            }

            BinaryData.BlockCopy(data, position, buffer, offset, n);
            position += n;
            return n;
        }

        public override void Write(byte[] buffer, int offset, int count)
        {
            CheckOpen();

            int end = position + count;
            EnsureCapacity(end);
            // A write that starts past the end leaves the gap zero-filled.
            if (position > length)
            {
                Array.Clear(data.Data, length, position - length);
            }

            Buffer.BlockCopy(buffer, offset, data.Data, position, count);
            position = end;
            // Overwriting inside the existing content moves position but leaves length unchanged.
            if (end > length)
            {
                length = end;
            }
        }

        public void SeekTo(long offset, SeekOrigin origin)
        {
            Seek(offset, origin);
        }

        public override long Seek(long offset, SeekOrigin origin)
        {
            CheckOpen();

            long target;
            switch (origin)
            {
                case SeekOrigin.Begin:
                    target = offset;
                    break;
                case SeekOrigin.Current:
                    target = position + offset;
                    break;
                case SeekOrigin.End:
                    target = length + offset;
                    break;
                default:
                    throw new ArgumentOutOfRangeException("origin");
            }

            // Seeking past length is allowed; only negative targets and targets beyond int range
            // fail, e.g. Seek(-6, SeekOrigin.End) on length 5 targets -1 and throws.
            if (target < 0 || target > int.MaxValue)
            {
                throw new SeekException("Cannot seek to " + target + " in a BinaryStream.");
            }

            position = (int)target;
            return position;
        }

        public override void SetLength(long value)
        {
            CheckOpen();

            int newLength = (int)value;
            EnsureCapacity(newLength);
            if (newLength > length)
            {
                // Spare capacity may hold bytes from before a shrink, so growing the length clears
                // them to zero.
                Array.Clear(data.Data, length, newLength - length);
            }
            length = newLength;
            // Shrinking pulls position back to the new end, e.g. position 8 becomes 5 after
            // SetLength(5).
            if (position > length)
            {
                position = length;
            }
        }

        public override void Flush()
        {
        }

        public BinaryData GetBuffer()
        {
            // The live backing buffer: its Length is capacity, so only the first SizeBytes bytes
            // are content, and a later growing write replaces it.
            return data;
        }

        public BinaryData ToBinary()
        {
            // An exact-size copy, independent of later writes to the stream.
            BinaryData result = new BinaryData(length);
            BinaryData.BlockCopy(data, 0, result, 0, length);
            return result;
        }

        public byte[] ToArray()
        {
            return ToBinary().Data;
        }

        protected override void Dispose(bool disposing)
        {
            // Only the flag changes; Position, Length, Read, Write, Seek and SetLength throw from
            // now on.
            closed = true;
            base.Dispose(disposing);
        }

        #endregion
    }
}
