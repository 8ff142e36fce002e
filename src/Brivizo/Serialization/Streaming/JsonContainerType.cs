namespace Brivizo.Serialization.Streaming
{
    /// <summary>
    /// The kind of container a JsonContainerWriter closes.
    /// </summary>
    public enum JsonContainerType
    {
        Object,
        Array,
    }
}
