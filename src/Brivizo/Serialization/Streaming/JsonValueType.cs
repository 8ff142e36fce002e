namespace Brivizo.Serialization.Streaming
{
    /// <summary>
    /// The kind of token an IJsonReader is on.
    /// </summary>
    public enum JsonValueType
    {
        /// <summary>
        /// The value the reader was on has been read, and the next token is not loaded yet.
        /// </summary>
        None,
        ObjectOpen,
        ObjectClose,
        ArrayOpen,
        ArrayClose,
        String,
        Number,
        True,
        False,
        Null,
        /// <summary>
        /// The text has ended.
        /// </summary>
        End,
    }
}
