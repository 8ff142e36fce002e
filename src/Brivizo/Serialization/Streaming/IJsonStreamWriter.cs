namespace Brivizo.Serialization.Streaming
{
    /// <summary>
    /// An object that writes itself to an IJsonWriter.
    /// </summary>
    public interface IJsonStreamWriter
    {
        void WriteJson(IJsonWriter writer);
    }
}
