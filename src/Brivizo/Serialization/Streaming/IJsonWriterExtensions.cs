/*
 * Writes any of the eight typed numeric array kinds to an IJsonWriter through one entry point that
 * accepts the abstract TypedArray. Write looks up the value's runtime type in a static table of
 * delegates and calls the matching helper. That helper casts the value back to its concrete array
 * type and calls the writer's Write overload for it. A null value is written as a JSON null under
 * the key instead of being dispatched.
 */
using Brivizo.Collections;
using System;
using System.Collections.Generic;
using Brivizo;

namespace Brivizo.Serialization.Streaming
{
    public static class IJsonWriterExtensions
    {
        /// <summary>
        /// Shared signature for the per-type helpers, so that all of them can be stored in one
        /// lookup table.
        /// </summary>
        private delegate void WriteDelegate(IJsonWriter writer, TypedArray value, string key = null);

        /// <summary>
        /// The table is keyed by exact runtime type, so a type derived from one of these keys is
        /// not found and Write throws StreamingJsonTempException.
        /// </summary>
        private static Dictionary<Type, WriteDelegate> delegates = new Dictionary<Type, WriteDelegate>()
        {
            { typeof(ByteArray),   WriteByteArray   },
            { typeof(SByteArray),  WriteSByteArray  },
            { typeof(ShortArray),  WriteShortArray  },
            { typeof(UShortArray), WriteUShortArray },
            { typeof(IntArray),    WriteIntArray    },
            { typeof(UIntArray),   WriteUIntArray   },
            { typeof(FloatArray),  WriteFloatArray  },
            { typeof(DoubleArray), WriteDoubleArray },
        };
        public static void Write(this IJsonWriter writer, TypedArray value, string key = null)
        {
            // Null is handled before the lookup because GetType cannot be called on a null
            // reference.
            if (value == null)
            {
                writer.WriteNull(key);
                return;
            }
            if (!delegates.TryGetValue(value.GetType(), out WriteDelegate wd))
            {
                throw new StreamingJsonTempException();
            }
            else
            {
                wd.Invoke(writer, value, key);
            }
        }
        /// <summary>
        /// Each helper's cast selects the writer's Write overload for that concrete type at compile
        /// time, and the table lookup guarantees that the cast matches the value's real type.
        /// </summary>
        private static void WriteByteArray(IJsonWriter writer, TypedArray value, string key = null)
        {
            writer.Write((ByteArray)value, key);
        }
        private static void WriteSByteArray(IJsonWriter writer, TypedArray value, string key = null)
        {
            writer.Write((SByteArray)value, key);
        }
        private static void WriteShortArray(IJsonWriter writer, TypedArray value, string key = null)
        {
            writer.Write((ShortArray)value, key);
        }
        private static void WriteUShortArray(IJsonWriter writer, TypedArray value, string key = null)
        {
            writer.Write((UShortArray)value, key);
        }
        private static void WriteIntArray(IJsonWriter writer, TypedArray value, string key = null)
        {
            writer.Write((IntArray)value, key);
        }
        private static void WriteUIntArray(IJsonWriter writer, TypedArray value, string key = null)
        {
            writer.Write((UIntArray)value, key);
        }
        private static void WriteFloatArray(IJsonWriter writer, TypedArray value, string key = null)
        {
            writer.Write((FloatArray)value, key);
        }
        private static void WriteDoubleArray(IJsonWriter writer, TypedArray value, string key = null)
        {
            writer.Write((DoubleArray)value, key);
        }
    }
}
