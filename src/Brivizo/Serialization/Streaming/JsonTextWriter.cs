/*
 * Writes compact JSON to a TextWriter token by token, keeping only what it needs to place commas.
 * A stack holds one flag per open container, true until that container's first item, and afterKey
 * is set between a key and its value. BeginItem reads both before every key or value. Each
 * WriteObject or WriteArray must be matched by its end call, and each WriteKey must be followed by
 * exactly one value, or the next item loses its comma.
 */
using System.Collections.Generic;
using System.IO;
using Brivizo.Collections;

namespace Brivizo.Serialization.Streaming
{
    /// <summary>
    /// Writes compact JSON text to a TextWriter, putting the commas between the items of each
    /// open container and escaping keys and strings.
    /// </summary>
    public class JsonTextWriter : IJsonWriter
    {
        private readonly TextWriter text;
        /// <summary>
        /// One entry per open container: whether it has no item yet.
        /// </summary>
        private readonly Stack<bool> empty = new Stack<bool>();
        /// <summary>
        /// Set by WriteKey, so the value that follows gets no comma before it.
        /// </summary>
        private bool afterKey;

        public JsonTextWriter(TextWriter text)
        {
            this.text = text;
        }

        /// <summary>
        /// Writes the comma that separates this item from the one before it in its container.
        /// </summary>
        private void BeginItem()
        {
            // A value right after its key belongs to the same item, so this clears the flag and
            // writes no comma; the key already wrote one if it was needed.
            if (afterKey)
            {
                afterKey = false;
                return;
            }
            // At top level the stack is empty and nothing is written. Inside a container the flag
            // is popped and replaced with false, so only the first item skips the comma: keys a
            // and b with values 1 and 2 give {"a":1,"b":2}.
            if (empty.Count > 0)
            {
                if (!empty.Pop())
                    text.Write(',');
                empty.Push(false);
            }
        }

        private void BeginValue(string key)
        {
            // A key passed here goes through WriteKey, which sets afterKey, so the BeginItem call
            // below then writes nothing.
            if (key != null)
                WriteKey(key);
            BeginItem();
        }

        private void WriteString(string value, bool escape)
        {
            text.Write('"');
            // With escape false the value is written as is, so it must already be valid JSON
            // string content.
            text.Write(escape ? value.Escape(StringEscapeStyle.Json) : value);
            text.Write('"');
        }

        public JsonContainerWriter WriteObject()
        {
            // The container is itself an item of the one around it, so it may need a comma first.
            BeginItem();
            text.Write('{');
            // The new entry starts true so that this container's first item gets no comma.
            empty.Push(true);
            return new JsonContainerWriter(this, JsonContainerType.Object);
        }

        public JsonContainerWriter WriteArray()
        {
            BeginItem();
            text.Write('[');
            empty.Push(true);
            return new JsonContainerWriter(this, JsonContainerType.Array);
        }

        public void EndWriteObject()
        {
            // Pops only this container's entry; the outer entry was already set to false when this
            // container began.
            empty.Pop();
            text.Write('}');
        }

        public void EndWriteArray()
        {
            empty.Pop();
            text.Write(']');
        }

        public void EndWriteFixedArray(bool nullArray)
        {
            // With nullArray true nothing is popped or written, so this only balances a start that
            // opened no container.
            if (!nullArray)
                EndWriteArray();
        }

        public void WriteKey(string key)
        {
            BeginItem();
            WriteString(key, true);
            text.Write(':');
            afterKey = true;
        }

        public void WriteNull(string key = null)
        {
            BeginValue(key);
            text.Write("null");
        }

        public void WriteNumber(double value)
        {
            BeginItem();
            text.Write(value.ToStringInvariant());
        }

        public void Write(string value, string key = null, bool escape = true)
        {
            BeginValue(key);
            if (value == null)
                text.Write("null");
            else
                WriteString(value, escape);
        }

        public void Write(bool value, string key = null)
        {
            BeginValue(key);
            text.Write(value ? "true" : "false");
        }

        public void Write(int value, string key = null)
        {
            BeginValue(key);
            text.Write(value.ToStringInvariant());
        }

        public void Write(double value, string key = null)
        {
            BeginValue(key);
            text.Write(value.ToStringInvariant());
        }

        /// <summary>
        /// Writes the elements of a typed array as a JSON array of numbers, or null for a null
        /// array.
        /// </summary>
        private void WriteTyped(TypedArray value, string key)
        {
            BeginValue(key);
            if (value == null)
            {
                text.Write("null");
                return;
            }
            text.Write('[');
            // The elements get their own commas and nothing is pushed, since the whole array
            // counts as one item of its container.
            for (int i = 0; i < value.Length; i++)
            {
                if (i > 0)
                    text.Write(',');
                text.Write(value.GetValue(i).ToStringInvariant());
            }
            text.Write(']');
        }

        public void Write(ByteArray value, string key = null) => WriteTyped(value, key);
        public void Write(SByteArray value, string key = null) => WriteTyped(value, key);
        public void Write(ShortArray value, string key = null) => WriteTyped(value, key);
        public void Write(UShortArray value, string key = null) => WriteTyped(value, key);
        public void Write(IntArray value, string key = null) => WriteTyped(value, key);
        public void Write(UIntArray value, string key = null) => WriteTyped(value, key);
        public void Write(FloatArray value, string key = null) => WriteTyped(value, key);
        public void Write(DoubleArray value, string key = null) => WriteTyped(value, key);
    }
}
