using Brivizo.Collections;

namespace Brivizo.Serialization.Streaming
{
    /// <summary>
    /// Writes JSON one piece at a time. The members that take a key write "key": first when the
    /// key is not null; inside an object, a value without a key must follow WriteKey.
    /// </summary>
    public interface IJsonWriter
    {
        /// <summary>
        /// Opens an object; disposing the returned writer closes it.
        /// </summary>
        JsonContainerWriter WriteObject();
        /// <summary>
        /// Opens an array; disposing the returned writer closes it.
        /// </summary>
        JsonContainerWriter WriteArray();
        void EndWriteObject();
        void EndWriteArray();
        /// <summary>
        /// Closes a fixed-length array; a null array was written as null and has nothing to close.
        /// </summary>
        void EndWriteFixedArray(bool nullArray);
        void WriteKey(string key);
        void WriteNull(string key = null);
        void WriteNumber(double value);
        /// <summary>
        /// Writes a string, or null for a null string. With escape false the characters are
        /// written as they are, for text that holds nothing JSON needs escaped.
        /// </summary>
        void Write(string value, string key = null, bool escape = true);
        void Write(bool value, string key = null);
        void Write(int value, string key = null);
        void Write(double value, string key = null);
        void Write(ByteArray value, string key = null);
        void Write(SByteArray value, string key = null);
        void Write(ShortArray value, string key = null);
        void Write(UShortArray value, string key = null);
        void Write(IntArray value, string key = null);
        void Write(UIntArray value, string key = null);
        void Write(FloatArray value, string key = null);
        void Write(DoubleArray value, string key = null);
    }
}
