namespace Brivizo
{
    /// <summary>
    /// Text forms of <see cref="BinaryData" />.
    /// </summary>
    public enum BinaryTextFormat
    {
        /// <summary>
        /// The bytes as a list of numbers, e.g. "[1, 2, 255]".
        /// </summary>
        Array,
    }
}
