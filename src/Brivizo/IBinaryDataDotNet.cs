namespace Brivizo
{
    /// <summary>
    /// Gives access to the byte array behind a <see cref="BinaryData" />.
    /// </summary>
    public interface IBinaryDataDotNet
    {
        byte[] Data { get; }

        void SetBuffer(byte[] data);
    }
}
