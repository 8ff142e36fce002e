namespace Brivizo
{
    /// <summary>
    /// Byte order of multi-byte values.
    /// </summary>
    public enum Endian
    {
        /// <summary>
        /// Least significant byte first.
        /// </summary>
        Little,

        /// <summary>
        /// Most significant byte first.
        /// </summary>
        Big,

        /// <summary>
        /// The byte order of the running machine.
        /// </summary>
        System,
    }
}
