namespace Brivizo;

/// <summary>
/// Provides an interface for a reader implementation that reads data from
/// a data stream using a variety of data types.
/// </summary>
/// <remarks>
/// The IBinaryReader interface is used by libraries to parse existing
/// data files such as images, audio, and other structured data. In many
/// cases, the IBinaryReader interface should not be used to serialize compiled
/// data.
/// </remarks>
public interface IBinaryReader : IDisposable
{
    /// <summary>
    /// Gets the stream the reader reads from.
    /// </summary>
    /// <value>A Stream object.</value>
    Stream Stream { get; }

    /// <summary>
    /// Gets or sets the default endianness for methods that do not explicitly pass an Endian parameter.
    /// </summary>
    Endian DefaultEndian { get; set; }

    /// <summary>
    /// Reads a specified number of bytes from the stream into a BinaryData buffer.
    /// </summary>
    /// <param name="buffer">The BinaryData buffer to read into.</param>
    /// <param name="offset">The index of the first element in the buffer to write data into.</param>
    /// <param name="count">The number of bytes to read.</param>
    /// <returns>The number of bytes read, which may be less if the end of the stream is reached.</returns>
    /// <exception cref="System.ArgumentNullException">buffer is null.</exception>
    /// <exception cref="System.ArgumentOutOfRangeException">offset or count is negative.</exception>
    /// <exception cref="System.ArgumentException">offset + count > buffer.Length.</exception>
    /// <exception cref="System.ObjectDisposedException">The stream is closed.</exception>
    /// <exception cref="System.IO.IOException">An I/O error occurred.</exception>
    int Read(BinaryData buffer, int offset, int count);

    /// <summary>
    /// Reads a specified number of bytes from the stream into a byte array buffer.
    /// </summary>
    /// <param name="buffer">The byte array buffer to read into.</param>
    /// <param name="offset">The index of the first element in the buffer to write data into.</param>
    /// <param name="count">The number of bytes to read.</param>
    /// <returns>The number of bytes read, which may be less if the end of the stream is reached.</returns>
    /// <exception cref="System.ArgumentNullException">buffer is null.</exception>
    /// <exception cref="System.ArgumentOutOfRangeException">offset or count is negative.</exception>
    /// <exception cref="System.ArgumentException">offset + count > buffer.Length.</exception>
    /// <exception cref="System.ObjectDisposedException">The stream is closed.</exception>
    /// <exception cref="System.IO.IOException">An I/O error occurred.</exception>
    int Read(byte[] buffer, int offset, int count);

    /// <summary>
    /// Reads a specified number of bytes from the stream into a BinaryData object.
    /// </summary>
    /// <param name="count">The number of bytes to read.</param>
    /// <exception cref="System.ArgumentOutOfRangeException">count is negative.</exception>
    /// <exception cref="System.ObjectDisposedException">The stream is closed.</exception>
    /// <exception cref="System.IO.IOException">An I/O error occurred.</exception>
    BinaryData ReadData(int count);

    /// <summary>
    /// Advances the reader past a give number of bytes.
    /// </summary>
    /// <param name="count">The number of bytes to advance, which must be non-negative.</param>
    void Skip(int count);

    /// <summary>
    /// Reads a boolean (true/false) from the stream, and advances the current
    /// position by one byte.
    /// </summary>
    bool ReadBool();

    /// <summary>
    /// Reads an unsigned byte from the stream and advances the current position
    /// by one byte.
    /// </summary>
    byte ReadByte();

    /// <summary>
    /// Reads a signed byte from the stream and advances the current position
    /// by one byte.
    /// </summary>
    sbyte ReadSByte();

    /// <summary>
    /// Reads a double-precision floating point value from the stream, using the
    /// reader's current endian, and advances the current position by eight bytes.
    /// </summary>
    double ReadDouble();

    /// <summary>
    /// Reads a double-precision floating point value from the stream, using the
    /// specified endian, and advances the current position by eight bytes.
    /// </summary>
    /// <param name="endian">The endian to use when interpreting the data.</param>
    double ReadDouble(Endian endian);

    /// <summary>
    /// Reads a 16-bit signed integer from the stream, using the reader's current endian,
    /// and advances the current position by two bytes.
    /// </summary>
    short ReadInt16();

    /// <summary>
    /// Reads a 16-bit signed integer from the stream, using the specified endian,
    /// and advances the current position by two bytes.
    /// </summary>
    /// <param name="endian">The endian to use when interpreting the data.</param>
    short ReadInt16(Endian endian);

    /// <summary>
    /// Reads a 32-bit signed integer from the stream, using the reader's current endian,
    /// and advances the current position by four bytes.
    /// </summary>
    int ReadInt32();

    /// <summary>
    /// Reads a 32-bit signed integer from the stream, using the specified endian,
    /// and advances the current position by four bytes.
    /// </summary>
    /// <param name="endian">The endian to use when interpreting the data.</param>
    int ReadInt32(Endian endian);

    /// <summary>
    /// Reads a length-prefixed string from the stream that is encoded
    /// in UTF-8, and advances the current position by the number of
    /// bytes read.
    /// </summary>
    /// <param name="allowNull">If true, a length prefix with
    /// a value of 0xFFFFFFFF will be interpreted as a null reference;
    /// if false, this will cause an exception.</param>
    /// <returns>null or a string of length zero or greater.</returns>
    string? ReadString(bool allowNull = false);

    /// <summary>
    /// Reads a single-precision floating point value from the stream, using the
    /// reader's current endian, and advances the current position by four bytes.
    /// </summary>
    float ReadSingle();

    /// <summary>
    /// Reads a single-precision floating point value from the stream, using the
    /// specified endian, and advances the current position by four bytes.
    /// </summary>
    /// <param name="endian">The endian to use when interpreting the data.</param>
    float ReadSingle(Endian endian);

    /// <summary>
    /// Reads an unsigned 16-bit signed integer from the stream, using the reader's current endian,
    /// and advances the current position by two bytes.
    /// </summary>
    ushort ReadUInt16();

    /// <summary>
    /// Reads an unsigned 16-bit signed integer from the stream, using the specified endian,
    /// and advances the current position by two bytes.
    /// </summary>
    /// <param name="endian">The endian to use when interpreting the data.</param>
    ushort ReadUInt16(Endian endian);

    /// <summary>
    /// Reads an unsigned 32-bit signed integer from the stream, using the reader's current endian,
    /// and advances the current position by four bytes.
    /// </summary>
    uint ReadUInt32();

    /// <summary>
    /// Reads an unsigned 32-bit signed integer from the stream, using the specified endian,
    /// and advances the current position by four bytes.
    /// </summary>
    /// <param name="endian">The endian to use when interpreting the data.</param>
    uint ReadUInt32(Endian endian);
}
