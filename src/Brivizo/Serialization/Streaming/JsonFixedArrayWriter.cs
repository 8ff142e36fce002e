using Brivizo.Collections;
using System;

namespace Brivizo.Serialization.Streaming
{
    /// <summary>
    /// An object used to write fixed-length array values to a JSON IJsonWriter.
    /// </summary>
    public readonly struct JsonFixedArrayWriter : IDisposable
    {
        /// <summary>
        /// The parent JSON stream writer.
        /// </summary>
        public readonly IJsonWriter Parent;
        /// <summary>
        /// Whether or not the array is a null representation.
        /// </summary>
        public readonly bool IsNullArray;
        public JsonFixedArrayWriter(IJsonWriter parent, bool nullArray)
        {
            Parent = parent;
            IsNullArray = nullArray;
        }
        /// <summary>
        /// Disposing writes the closing of the array, so a using block ends the fixed array.
        /// </summary>
        public void Dispose()
        {
            EndRead();
        }
        /// <summary>
        /// Writes the end of this array container.
        /// </summary>
        public void EndRead()
        {
            // The null flag is passed along so that the parent can close a null array correctly.
            Parent.EndWriteFixedArray(IsNullArray);
        }
    }
}
