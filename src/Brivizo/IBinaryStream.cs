using System.IO;

namespace Brivizo
{
    /// <summary>
    /// A stream of bytes that reads and writes <see cref="BinaryData" /> directly.
    /// </summary>
    public interface IBinaryStream
    {
        int ReadBinary(BinaryData buffer, int offset, int count);

        void WriteBinary(BinaryData buffer, int offset, int count);

        void SeekTo(long offset, SeekOrigin origin);

        /// <summary>
        /// The data behind the stream, which may be longer than <see cref="SizeBytes" />.
        /// </summary>
        BinaryData GetBuffer();

        long SizeBytes { get; }

        /// <summary>
        /// A copy of the <see cref="SizeBytes" /> bytes of the stream.
        /// </summary>
        BinaryData ToBinary();
    }
}
