namespace Brivizo.Text
{
    /// <summary>
    /// The second hex digit of a stored value's header: how the text after the header is encoded.
    /// </summary>
    public enum StorageEncoding
    {
        None = 0,
        LZStringUTF16 = 1,
        LZStringBase64 = 2,
        LZStringBase64Uri = 3
    }
}
