/*
 * Wraps a double so that JSON carries its exact bit pattern as a fixed-length hex string rather
 * than a decimal number: 16 characters for 8 bytes, or 8 characters for the 4 bytes of the float
 * twin below. Writing goes through ToHex, which stores the value little-endian into a per-thread
 * byte buffer and renders those bytes as hex. Reading goes through Parse, which turns each
 * character pair back into one byte of the same buffer and reads the value out. The streaming
 * reader and writer path and the JsonValue mapping path (FromJson, ToJson) both use these two
 * methods.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;
using Brivizo.Serialization.Streaming;
namespace Brivizo.Serialization
{
    [StructLayout(LayoutKind.Explicit)]
    public readonly struct JsonHexDouble : IJsonStreamWriter, IMappable<JsonHexDouble>, IEquatable<JsonHexDouble>
    {
        /// <summary>
        /// A [ThreadStatic] field initializer would only run for one thread, so the buffer is
        /// created lazily in each thread; Parse and ToHex reuse it, and calls on different threads
        /// never share bytes.
        /// </summary>
        [ThreadStatic] private static BinaryData _bytes;
        private static BinaryData bytes
        { get { return _bytes ?? (_bytes = new BinaryData(numBytes)); } }

        /// <summary>
        /// A per-thread scratch builder for ToHex, created the same way; ToHex clears it before
        /// each use and returns a new string, so reusing the builder later does not change earlier
        /// results.
        /// </summary>
        [ThreadStatic] private static StringBuilder _hex;
        private static StringBuilder hex
        { get { return _hex ?? (_hex = new StringBuilder(hexChars)); } }

        [FieldOffset(0)]
        public readonly double Value;

        const int numBytes = 8;
        const int hexChars = 16;
        const string typeName = "JsonHexDouble";

        public JsonHexDouble(IJsonReader reader)
        {
            if(!reader.IsString()) {
                throw new StreamingJsonTempException();
            }

            // The reader is asked for exactly hexChars characters, and Parse checks the length
            // again before decoding.
            Value = JsonHexDouble.Parse(reader.ReadString(readValue: false, minLength: hexChars, maxLength: hexChars));
        }
        public void WriteJson(IJsonWriter writer)
        {
            writer.Write(ToHex(Value));
        }

        public JsonHexDouble(double value) { Value = value; }

        public JsonHexDouble FromJson(JsonValue json)
        {
            if (!json.IsString)
                throw new JsonValidationException("JsonHexDouble expects string value.");
            // Only the argument is used; the instance this is called on plays no part in the
            // result.
            return new JsonHexDouble(Parse((string)json));
        }

        public static double Parse(string str)
        {
            // The length check ensures that the pairs at 0, 2, … 14 all exist, so the loop reads
            // exactly 8 pairs into bytes 0 to 7.
            if (str == null || str.Length != hexChars)
                throw new JsonValidationException("Invalid length in JsonHexDouble value.");
            var temp = bytes;
            int j = 0;
            for (int i = 0; i < hexChars;)
            {
                byte value;
                // i steps through the string two characters at a time and j steps through the
                // buffer one byte at a time, so pair k of the string becomes byte k.
                if (!Calc.TryParseHex(str, i, out value, true))
                    throw new JsonValidationException("Invalid hex in JsonHexDouble value.");
                temp[j] = value;
                i += 2; ++j;
            }
            // The bytes are read little-endian, the same order ToHex writes, so the first pair is
            // the low-order byte; 1.0 (bits 0x3FF0000000000000) travels as the pairs 00 00 00 00
            // 00 00 F0 3F.
            return temp.ReadDouble(0, Endian.Little);
        }

        public JsonValue ToJson()
        {
            return (JsonValue)ToHex(Value);
        }

        public static string ToHex(double value)
        {
            var temp = bytes;
            // Index 0 receives the low-order byte, so the hex string begins with it, and Parse
            // reads back in the same order.
            temp.WriteDouble(value, 0, Endian.Little);
            var builder = hex;
            // Clearing is needed because every ToHex call on this thread shares this builder.
            builder.Clear();
            builder.AppendHex(temp, 0, numBytes);
            return builder.ToString();
        }

        public static implicit operator double(JsonHexDouble v) { return v.Value; }

        public override bool Equals(Object obj)
        {
            if (obj == null) return false;
            // For any other type, including a boxed plain double, the result is null, so a bare
            // double never equals a wrapper through this method.
            var p = obj as JsonHexDouble?;
            if ((Object)p == null) return false;
            // The comparison uses double ==, so NaN never equals itself, and 0.0 equals -0.0 even
            // though their hex strings differ.
            return p.Value.Value == Value;
        }

        public bool Equals(JsonHexDouble b) { return Value == b.Value; }

        public override int GetHashCode() { return Value.GetHashCode(); }
        public static bool operator ==(JsonHexDouble lhs, JsonHexDouble rhs) { return lhs.Equals(rhs); }
        public static bool operator !=(JsonHexDouble lhs, JsonHexDouble rhs) { return !lhs.Equals(rhs); }
    }

    /// <summary>
    /// This follows the same scheme as JsonHexDouble, for a 4-byte float written as 8 hex
    /// characters, and has its own per-thread buffers.
    /// </summary>
    [StructLayout(LayoutKind.Explicit)]
    public readonly struct JsonHexFloat : IMappable<JsonHexFloat>, IEquatable<JsonHexFloat>, IJsonStreamWriter
    {
        [ThreadStatic] private static BinaryData _bytes;
        private static BinaryData bytes
        { get { return _bytes ?? (_bytes = new BinaryData(numBytes)); } }

        [ThreadStatic] private static StringBuilder _hex;
        private static StringBuilder hex
        { get { return _hex ?? (_hex = new StringBuilder(hexChars)); } }

        [FieldOffset(0)]
        public readonly float Value;
        const int numBytes = 4;
        const int hexChars = 8;
        const string typeName = "JsonHexFloat";

        public JsonHexFloat(float value) { Value = value; }

        public JsonHexFloat FromJson(JsonValue json)
        {
            if (!json.IsString)
                throw new JsonValidationException("JsonHexFloat expects string value.");
            return new JsonHexFloat(Parse((string)json));
        }

        public static float Parse(string str)
        {
            if (str == null || str.Length != hexChars)
                throw new JsonValidationException("Invalid length in JsonHexFloat value.");
            var temp = bytes;
            int j = 0;
            for (int i = 0; i < hexChars;)
            {
                byte value;
                if (!Calc.TryParseHex(str, i, out value, true))
                    throw new JsonValidationException("Invalid hex in JsonHexFloat value.");
                temp[j] = value;
                i += 2; ++j;
            }
            // The pairs are read low-order first, so 1.0f (bits 0x3F800000) is carried as 00 00 80
            // 3F.
            return temp.ReadSingle(0, Endian.Little);
        }

        public JsonValue ToJson()
        {
            return (JsonValue)ToHex(Value);
        }

        public static string ToHex(float value)
        {
            var temp = bytes;
            temp.WriteSingle(value, 0, Endian.Little);
            var builder = hex;
            builder.Clear();
            builder.AppendHex(temp, 0, numBytes);
            return builder.ToString();
        }

        public static implicit operator float(JsonHexFloat v) { return v.Value; }

        public override bool Equals(Object obj)
        {
            if (obj == null) return false;
            var p = obj as JsonHexFloat?;
            if ((Object)p == null) return false;
            // Because == is used, NaN never equals itself, and 0.0f equals -0.0f despite their
            // different hex.
            return p.Value.Value == Value;
        }

        public bool Equals(JsonHexFloat b) { return Value == b.Value; }

        public override int GetHashCode() { return Value.GetHashCode(); }

        public static bool operator ==(JsonHexFloat lhs, JsonHexFloat rhs) { return lhs.Equals(rhs); }

        public static bool operator !=(JsonHexFloat lhs, JsonHexFloat rhs) { return !lhs.Equals(rhs); }

        public JsonHexFloat(IJsonReader reader)
        {
            if(!reader.IsString()) {
                throw new StreamingJsonTempException();
            }

            // A non-string token throws, and the reader is asked for exactly 8 characters.
            Value = JsonHexFloat.Parse(reader.ReadString(readValue: false, minLength: hexChars, maxLength: hexChars));
        }
        public void WriteJson(IJsonWriter writer)
        {
            writer.Write(ToHex(Value));
        }
    }
}
