using System;

namespace Brivizo.Serialization.Streaming
{
    /// <summary>
    /// An object used to write container values to a JSON IJsonWriter.
    /// </summary>
    public readonly struct JsonContainerWriter : IDisposable
    {
        /// <summary>
        /// The parent JSON stream writer.
        /// </summary>
        public readonly IJsonWriter Parent;
        /// <summary>
        /// The type of container this writer is.
        /// </summary>
        public readonly JsonContainerType Type;
        public JsonContainerWriter(IJsonWriter parent, JsonContainerType type)
        {
            Parent = parent;
            Type = type;
        }
        /// <summary>
        /// Disposing writes the container close, so a using block closes it in order as nesting
        /// unwinds.
        /// </summary>
        public void Dispose()
        {
            EndRead();
        }
        /// <summary>
        /// Writes the end of this container.
        /// </summary>
        public void EndRead()
        {
            if (Type == JsonContainerType.Object)
            {
                Parent.EndWriteObject();
                return;
            }
            else if (Type == JsonContainerType.Array)
            {
                Parent.EndWriteArray();
                return;
            }
            else
            {
                // Only Object and Array can be closed; any other container type throws.
                throw new StreamingJsonTempException();
            }
        }
    }
}
