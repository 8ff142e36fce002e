using System.Collections.Generic;

namespace Brivizo.Serialization.Streaming
{
    /// <summary>
    /// Reads JSON one token at a time. The Read members take the value the reader is on; with
    /// readValue true they move past it, with false they leave the reader on it, and the
    /// enclosing ReadObject or ReadArray steps over it.
    /// </summary>
    public interface IJsonReader
    {
        /// <summary>
        /// The kind of token the reader is on.
        /// </summary>
        JsonValueType CurrentType { get; }
        bool IsString();
        bool IsObject();
        /// <summary>
        /// True when the reader is on a number without a fractional part.
        /// </summary>
        bool IsInteger();
        bool IsNumber();
        /// <summary>
        /// Reads the object the reader is on, yielding each key and the type of its value with
        /// the reader on that value. A value the caller does not read is skipped.
        /// </summary>
        IEnumerable<KeyValuePair<string, JsonValueType>> ReadObject();
        /// <summary>
        /// Reads the array the reader is on, yielding the type of each item with the reader on
        /// that item. An item the caller does not read is skipped.
        /// </summary>
        IEnumerable<JsonValueType> ReadArray();
        bool ReadBool(bool readValue);
        void ReadNull(bool readValue);
        double ReadNumber(bool readValue);
        /// <summary>
        /// Reads a string whose length lies within minLength and maxLength.
        /// </summary>
        string ReadString(bool readValue, int minLength = 0, int maxLength = int.MaxValue);
        int ReadInt32();
        long ReadInt64();
        double ReadDouble();
    }
}
