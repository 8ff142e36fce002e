/*
 * Reads primitive values, length-prefixed UTF-8 strings and raw byte blocks from a wrapped Stream.
 * Fixed-size reads go through FillBuffer, which fills a 16-byte BinaryData scratch buffer from
 * index 0 and then decodes from it. The no-endian overloads use that buffer's own Endian setting,
 * which is what DefaultEndian reads and writes. When the stream also implements IBinaryStream,
 * reads and skips go through that interface instead of the plain Stream calls. Every read checks
 * the disposed flag first, and Dispose or Close either flushes or closes the stream depending on
 * leaveOpen.
 */
using System.Diagnostics.CodeAnalysis;
using Brivizo.Text;

namespace Brivizo;

[SuppressMessage ("Microsoft.Design", "CA1063", Justification="This is the full implementation of Dispose pattern your rule is looking for, but only because you truthlessly failed to load the correct stylesheet.")]
public class BinDataStreamReader : IBinaryReader, IDisposable
{
    /// <summary>
    /// Set at construction and decides what disposal does: true flushes the stream, false closes
    /// it.
    /// </summary>
    private bool leaveOpen;

    private Stream? stream;
    /// <summary>
    /// Set when the stream also implements IBinaryStream, in which case Read(BinaryData, ...), Skip
    /// and FillBuffer prefer it over the plain Stream methods.
    /// </summary>
    private IBinaryStream? binStream;
    /// <summary>
    /// Scratch space for fixed-size reads. Each FillBuffer call overwrites it from index 0, so a
    /// decoded value must be taken before the next read.
    /// </summary>
    private BinaryData buffer;
    /// <summary>
    /// The BinaryData's array is taken once in the constructor, so the plain-Stream path of
    /// FillBuffer writes into the bytes that buffer decodes.
    /// </summary>
    private byte[] bufferBytes;
    private bool disposed;

    

    /// <summary>
    /// Constructs a BinDataStreamReader using the specified <see cref="System.IO.Stream"/>
    /// and the specified default endian.
    /// </summary>
    /// <param name="stream">A valid and readable <see cref="System.IO.Stream"/> object.</param>
    /// <exception cref="System.ArgumentNullException">stream is null.</exception>
    /// <exception cref="System.ArgumentException">stream must support reading.
    /// </exception>
    public BinDataStreamReader (Stream stream, Endian defaultEndian)
        : this(stream, defaultEndian, false) { }

    /// <summary>
    /// Constructs a BinDataStreamReader using the specified <see cref="System.IO.Stream"/>,
    /// the specified default endian, and whether to leave the stream open when disposed.
    /// </summary>
    /// <param name="stream">A valid and readable <see cref="System.IO.Stream"/> object.</param>
    /// <param name="leaveOpen">True if the stream should be left open upon disposal, otherwise
    /// false.</param>
    /// <exception cref="System.ArgumentNullException">stream is null.</exception>
    /// <exception cref="System.ArgumentException">stream must support reading.
    /// </exception>

    public BinDataStreamReader(Stream stream, Endian defaultEndian, bool leaveOpen)
    {
        if (stream == null)
            throw new ArgumentNullException("Input is a null reference.");

        this.stream = stream;
        // 16 bytes covers the largest fixed-size read, an 8-byte double.
        buffer = new BinaryData (16) { Endian = defaultEndian };
        this.leaveOpen = leaveOpen;
        binStream = this.stream as IBinaryStream;
        bufferBytes = buffer.Data;
    }

    /// <summary>
    /// Gets or sets the default endianness for methods that do not explicitly pass an Endian parameter.
    /// </summary>
    public Endian DefaultEndian {
        get => buffer.Endian;
        set { buffer.Endian = value; }
    }

    /// <summary>
    /// Gets the stream the reader reads from.
    /// </summary>
    /// <value>A Stream object.</value>
    public Stream Stream => stream!;

    public string? ReadString(bool allowNull = false)
    {
        // The prefix is a 32-bit int in the default endian and counts UTF-8 bytes, not characters;
        // -1 marks a null string.
        var length = ReadInt32();
        if (length == -1)
        {
            if (allowNull)
                return null;
            else
                throw new InvalidFormatException(
                    "Binary string value was null, but null was not an allowed value.");
        }
        if (length < 0)
            throw new InvalidFormatException(
                "Binary string value had a negative length.");
        if (length == 0)
            return string.Empty;
        // ReadData returns fewer than length bytes if the stream ends, and the result is passed on
        // here without a length check.
        return UTF8.FromBinaryData(ReadData(length), false);
    }

    public void Close()
    {
        this.Dispose();
    }

    protected virtual void Dispose(bool disposing)
    {
        if (!this.disposedValue)
        {
            if (disposing)
            {
                if (this.stream != null)
                {
                    // With leaveOpen the stream outlives the reader, so it is only flushed.
                    if (leaveOpen)
                        stream.Flush();
                    else
                        stream.Close();
                }
            }

            // Both flags are set. The read methods test disposed and the guard above tests
            // disposedValue, so a second Dispose does nothing.
            this.disposedValue = true;
            this.disposed = true;
        }
    }

    public void Dispose()
    {
        Dispose(true);
    }
    #region IBinaryReader Members

    /// <summary>
    /// One lazily created 4096-byte array per thread, shared by every reader on that thread. Skip
    /// uses it as scratch, and ReadData uses its length to cap its first allocation.
    /// </summary>
    [ThreadStatic]
    private static byte[]? _readTempBuffer;
    private bool disposedValue;

    private static byte[] readTempBuffer => _readTempBuffer ?? (_readTempBuffer = new byte[4096]);

    public int Read(BinaryData buffer, int offset, int count)
    {
        if (disposed)
            throw new ObjectDisposedException("BinDataStreamReader", "Cannot read from a closed BinDataStreamReader.");
        if (stream == null)
            throw new IOException("Stream is invalid");
        if (binStream != null)
            return binStream.ReadBinary(buffer, offset, count);
        // Without IBinaryStream, the bytes go straight into the BinaryData's backing array.
        return stream.Read(buffer.Data, offset, count);
    }

    public int Read(byte[] buffer, int offset, int count)
    {
        if (disposed)
            throw new ObjectDisposedException("BinDataStreamReader", "Cannot read from a closed BinDataStreamReader.");
        if (stream == null)
            throw new IOException("Stream is invalid");
        // This overload always uses the plain Stream, even when IBinaryStream is available.
        return stream.Read(buffer, offset, count);
    }

    public BinaryData ReadData(int count)
    {
        if (disposed)
            throw new ObjectDisposedException("BinDataStreamReader", "Cannot read from a closed BinDataStreamReader.");
        if (stream == null)
            throw new IOException("Stream is invalid");
        if (count < 0)
            throw new ArgumentOutOfRangeException(nameof(count));
        // The first allocation is at most 4096 bytes and grows on demand, so a large count is not
        // allocated up front if the stream cannot deliver it.
        var data = new BinaryData(Math.Min(count, readTempBuffer.Length));
        var total = 0;
        while (total < count)
        {
            if (total == data.Length)
            {
                // Doubles the capacity but never past count; for count 10000 the sizes go 4096,
                // 8192, 10000. The long arithmetic keeps the doubling from overflowing int.
                var grown = new BinaryData((int)Math.Min((long)count, (long)data.Length * 2));
                BinaryData.BlockCopy(data, 0, grown, 0, total);
                data = grown;
            }
            var bytesRead = Read(data, total, data.Length - total);
            // A zero-byte read means the stream has ended. The data read so far is returned rather
            // than an exception thrown.
            if (bytesRead == 0)
                break;
            total += bytesRead;
        }
        // Trims to the bytes actually read when the stream ended early. A count of 0 skips the
        // loop and returns an empty BinaryData.
        if (total != data.Length)
        {
            var trimmed = new BinaryData(total);
            BinaryData.BlockCopy(data, 0, trimmed, 0, total);
            data = trimmed;
        }
        return data;
    }

    public void Skip (int count)
    {
        if (disposed)
            throw new ObjectDisposedException("BinDataStreamReader", "Cannot read from a closed BinDataStreamReader.");
        if (stream == null)
            throw new IOException("Stream is invalid");
        if (binStream != null)
        {
            binStream.SeekTo(count, SeekOrigin.Current);
            return;
        }
        if (stream.CanSeek)
        {
            stream.Seek(count, System.IO.SeekOrigin.Current);
            return;
        }
        // A non-seekable stream is skipped by reading and discarding chunks of up to 4096 bytes,
        // and ending early throws EndOfStreamException. A count of zero or less reads nothing.
        var skipped = 0;
        var temp = readTempBuffer;
        while (skipped < count)
        {
            var bytesRead = stream.Read(temp, 0, Math.Min(temp.Length, count - skipped));
            if (bytesRead == 0)
                throw new EndOfStreamException();
            skipped += bytesRead;
        }
    }

    #endregion

    #region Protected methods

    /// <summary>
    /// Reads exactly count bytes into buffer from index 0 and loops over short reads. It throws
    /// EndOfStreamException if the stream ends first, and count must not exceed 16.
    /// </summary>
    private void FillBuffer(int count)
    {
        if (disposed)
            throw new ObjectDisposedException("BinDataStreamReader", "Cannot read from a closed BinDataStreamReader.");
        if (stream == null)
            throw new IOException("Stream is invalid");
        int bytesRead;
        if (binStream != null)
        {
            var index = 0;
            do
            {
                bytesRead = binStream.ReadBinary(buffer, index, count - index);
                if (bytesRead == 0)
                    throw new EndOfStreamException();
                index += bytesRead;
            } while (index < count);
        }
        else
        {
            var index = 0;
            do
            {
                bytesRead = stream.Read(bufferBytes, index, count - index);
                if (bytesRead == 0)
                    throw new EndOfStreamException();
                index += bytesRead;
            } while (index < count);
        }
    }

    #endregion

    public bool ReadBool()
    {
        FillBuffer(1);
        return buffer[0] != 0;
    }

    public byte ReadByte()
    {
        FillBuffer(1);
        return buffer[0];
    }

    public sbyte ReadSByte()
    {
        FillBuffer(1);
        return Cast.ToSByte(buffer[0]);
    }

    public double ReadDouble()
    {
        FillBuffer(8);
        return buffer.ReadDouble(0);
    }

    public double ReadDouble(Endian endian)
    {
        FillBuffer(8);
        return buffer.ReadDouble(0, endian);
    }

    public short ReadInt16()
    {
        FillBuffer(2);
        return buffer.ReadInt16(0);
    }

    public short ReadInt16(Endian endian)
    {
        FillBuffer(2);
        return buffer.ReadInt16(0, endian);
    }

    public int ReadInt32()
    {
        FillBuffer(4);
        return buffer.ReadInt32(0);
    }

    public int ReadInt32(Endian endian)
    {
        FillBuffer(4);
        return buffer.ReadInt32(0, endian);
    }

    public float ReadSingle()
    {
        FillBuffer(4);
        return buffer.ReadSingle(0);
    }

    public float ReadSingle(Endian endian)
    {
        FillBuffer(4);
        return buffer.ReadSingle(0, endian);
    }

    public ushort ReadUInt16()
    {
        FillBuffer(2);
        return buffer.ReadUInt16(0);
    }

    public ushort ReadUInt16(Endian endian)
    {
        FillBuffer(2);
        return buffer.ReadUInt16(0, endian);
    }

    public uint ReadUInt32()
    {
        FillBuffer(4);
        return buffer.ReadUInt32(0);
    }

    public uint ReadUInt32(Endian endian)
    {
        FillBuffer(4);
        return buffer.ReadUInt32(0, endian);
    }
}
