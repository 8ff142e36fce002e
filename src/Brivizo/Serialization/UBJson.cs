/*
 * Converts between an in-memory JSON value tree and UBJSON bytes in both directions. Reading
 * starts from a type marker byte and recurses: ReadValue dispatches on the marker, ReadArray and
 * ReadObject handle three container layouts (typed-and-counted, counted, and marker-terminated),
 * and ReadInteger, ReadString and ReadBytes decode lengths and payloads. Writing goes through
 * WriteValue, which emits a marker and payload for each value. It uses the typed-and-counted
 * layout for typed numeric arrays and the terminated layout for other arrays and for all objects.
 * Settings, which fall back to UBJSettings.Default when null, supply the byte order for every
 * multi-byte number on both sides, plus a count limit and the float width.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Brivizo.Collections;
using Brivizo.Text;

namespace Brivizo.Serialization
{
    /// <summary>
    /// A helper for serializing JSON data into UBJSON, or reading UBJSON into JSON data.
    /// </summary>
    public static class UBJson
    {
        /// <summary>
        /// Upper bound, in bytes, on each buffer that ReadBytes fills, so a large declared length
        /// is read in pieces rather than allocated up front from the count alone.
        /// </summary>
        private const int ReadChunkSize = 81920;

        #region Reading

        #region Read to JSON

        /// <summary>
        /// Parses the given UBJsonB data into a JSON value, using the given settings.
        /// </summary>
        public static JsonValue Parse(BinaryData binary, UBJSettings settings)
        {
            // The using block disposes the stream reader once the single top-level value has been
            // parsed; any bytes after that value are left unread.
            settings = settings ?? UBJSettings.Default;
            using (BinDataStreamReader binary_reader = new BinDataStreamReader(new BinaryStream(binary), settings.Endian))
            {
                return Parse(binary_reader, settings);
            }
        }
        /// <summary>
        /// Parses the given UBJson IBinaryReader into a JSON value, using the given settings.
        /// </summary>
        public static JsonValue Parse(IBinaryReader reader, UBJSettings settings)
        {
            // Parsing begins by reading a marker byte, so the reader must be positioned at the
            // start of a value.
            return ReadValue(reader, settings ?? UBJSettings.Default);
        }
        /// <summary>
        /// Reads and returns an integer, with options for whether or not the type is known or needs to be read from the reader.
        /// </summary>
        private static JsonValue ReadInteger(IBinaryReader reader, UBJSettings settings, UBJType? intType = null)
        {
            // When intType is supplied, the caller has already consumed the marker (for example a
            // key length marker); otherwise the marker is read here.
            UBJType type = intType ?? (UBJType)reader.ReadByte();
            bool needsIntegerCheck = false;
            // Integer markers pass straight through, while float and high-precision markers are
            // accepted only if the number they hold has no fractional part.
            switch (type)
            {
                case UBJType.Int8:
                case UBJType.UInt8:
                case UBJType.Int16:
                case UBJType.Int32:
                case UBJType.Int64:
                    break;
                case UBJType.Float32:
                case UBJType.Float64:
                case UBJType.HighPrecision:
                    needsIntegerCheck = true; //The value if this type must not have a decimal value, so the value is still required to be an integer.
                    break;
                default:
                    throw new InvalidJsonException("Unexpected ubjson type " + type.GetName<UBJType>() + ", expected integer.");
            }
            if (needsIntegerCheck)
            {
                JsonValue value = ReadValue(reader, settings, type);
                double number = (double)value;
                // Example: a Float64 holding 12.0 truncates to 12.0 and is returned unchanged,
                // while 12.5 truncates to 12 and is rejected.
                if (Calc.Truncate(number) != number)
                {
                    throw new InvalidJsonException("Unexpected ubjson value " + number.ToStringInvariant() + ", expected integer.");
                }
                return value;
            }
            else
            {
                return ReadValue(reader, settings, type);
            }
        }
        /// <summary>
        /// Reads the next object entry, using the given markers (key length,value), or the IBinaryReader to get the not given markers.
        /// </summary>
        private static Tuple<string, JsonValue> ReadObjectEntry(IBinaryReader reader, UBJSettings settings, UBJType keyLenType, bool isOptimized, UBJType? valueType = null)
        {
            // A Noop where a key length marker is expected is padding. In the terminated layout it
            // yields null, so ReadObject skips it. Counted layouts count every entry, so padding
            // there is an error.
            if (keyLenType == UBJType.Noop)
            {
                if (isOptimized)
                {
                    throw new InvalidJsonException("Invalid noop in ubjson optimized format object: key length type cannot be a noop.");
                }
                return null;
            }
            // Keys carry no String marker: keyLenType is the integer marker of the key's byte
            // length, and the UTF-8 bytes follow directly.
            string key = ReadString(reader, settings, keyLenType);
            // In the typed object layout, valueType is shared by all entries and no marker
            // precedes each value; in the other layouts each value brings its own marker byte.
            UBJType type = valueType ?? (UBJType)reader.ReadByte();
            // A Noop value still consumes its key but returns a null value, which ReadObject
            // drops, so the key does not appear in the result.
            if (type == UBJType.Noop)
            {
                return new Tuple<string, JsonValue>(key, null);
            }
            switch (type)
            {
                case UBJType.Count:
                case UBJType.Type:
                case UBJType.Noop:
                case UBJType.ArrayClose:
                case UBJType.ObjectClose:
                    throw new InvalidJsonException("Unexpected ubjson type " + type.GetName<UBJType>() + " for key '" + key + "', expected Null, True, False, integer, float, HighPrecision, Char, String, ArrayOpen, or ObjectOpen.");
            }
            JsonValue value = ReadValue(reader, settings, type);
            return new Tuple<string, JsonValue>(key, value);
        }
        /// <summary>
        /// Reads the next array entry, using the given value marker, or the IBinaryReader if the marker wasn't given.
        /// </summary>
        private static JsonValue ReadArrayEntry(IBinaryReader reader, UBJSettings settings, UBJType type, bool isOptimized)
        {
            // Same padding rule as for object entries: a null return tells the terminated-layout
            // loop in ReadArray to skip the slot.
            if (type == UBJType.Noop)
            {
                if (isOptimized)
                {
                    throw new InvalidJsonException("Invalid noop in ubjson optimized format array: value cannot be a noop.");
                }
                return null;
            }
            // Control markers cannot start a value, so they are rejected here with a message
            // listing the allowed types instead of reaching ReadValue's generic error.
            if (type == UBJType.Count || type == UBJType.Type || type == UBJType.Noop || type == UBJType.ArrayClose || type == UBJType.ObjectClose)
            {
                throw new InvalidJsonException("Unexpected ubjson type " + type.GetName<UBJType>() + ", expected Null, True, False, integer, float, HighPrecision, Char, String, ArrayOpen, or ObjectOpen.");
            }
            return ReadValue(reader, settings, type);
        }
        /// <summary>
        /// Reads the ubjson value at the current position in the binary reader.
        /// </summary>
        private static JsonValue ReadValue(IBinaryReader reader, UBJSettings settings)
        {
            // Entry point for a value whose marker has not yet been read. Control markers are
            // rejected, and everything else is dispatched by the typed overload below.
            UBJType type = (UBJType)reader.ReadByte();
            switch (type)
            {
                case UBJType.Count:
                case UBJType.Type:
                case UBJType.Noop:
                case UBJType.ArrayClose:
                case UBJType.ObjectClose:
                    throw new InvalidJsonException("Unexpected ubjson type " + type.GetName<UBJType>() + ", expected Null, True, False, integer, float, HighPrecision, Char, String, ArrayOpen, or ObjectOpen.");
                default:
                    return ReadValue(reader, settings, type);
            }
        }
        /// <summary>
        /// Reads the given value from the current postition of the binary reader.
        /// </summary>
        private static JsonValue ReadValue(IBinaryReader reader, UBJSettings settings, UBJType type)
        {
            // The marker byte must already be consumed; each case reads exactly the payload for
            // its marker, which leaves the reader positioned on the next marker.
            switch(type)
            {
                case UBJType.Null:
                    return JsonValue.Null;
                case UBJType.True:
                    return JsonValue.True;
                case UBJType.False:
                    return JsonValue.False;
                case UBJType.Int8:
                    return new JsonValue(reader.ReadSByte());
                case UBJType.UInt8:
                    return new JsonValue(reader.ReadByte());
                case UBJType.Int16:
                    return new JsonValue(reader.ReadInt16(settings.Endian));
                case UBJType.Int32:
                    return new JsonValue(reader.ReadInt32(settings.Endian));
                case UBJType.Int64:
                    // Int64 is assembled from raw bytes and converted with the configured byte
                    // order, and the result is stored as a double.
                    byte[] data = new byte[8];
                    int total = 0;
                    // A single Read call may return fewer than 8 bytes, so reads repeat until all
                    // 8 arrive; a read of zero bytes before that is the end of the stream.
                    for (int amt = 1; total < 8 && amt > 0; total += amt)
                    {
                        amt = reader.Read(data, total, data.Length - total);
                    }
                    if (total < 8)
                    {
                        throw new System.IO.EndOfStreamException();
                    }
                    return new JsonValue((double)BinConverter.ToInt64(data, 0, settings.Endian));
                case UBJType.Float32:
                    return new JsonValue(reader.ReadSingle(settings.Endian));
                case UBJType.Float64:
                    return new JsonValue(reader.ReadDouble(settings.Endian));
                case UBJType.HighPrecision:
                    // High-precision numbers are length-prefixed strings; an empty string is read
                    // as 0.
                    string num = ReadString(reader, settings);
                    if (num == "")
                    {
                        return new JsonValue(0d);
                    }
                    // The text is parsed into a double by Calc.TryParseNumber, so it must be a
                    // form that method accepts, or an InvalidJsonException is thrown.
                    if (!Calc.TryParseNumber(num, out double result_num))
                    {
                        throw new InvalidJsonException("Invalid ubjson high precision string value '" + num + "', could not parse to number");
                    }
                    return new JsonValue(result_num);
                case UBJType.Char:
                    // Char is a single byte limited to 0 to 127; for example, 200 throws.
                    byte val = reader.ReadByte();
                    if (val > 127)
                    {
                        throw new InvalidJsonException("Invalid ubjson char value " + val.ToStringInvariant() + ", char values must be between 0 and 127");
                    }
                    return new JsonValue(((char)val).ToStringInvariant());
                case UBJType.String:
                    return new JsonValue(ReadString(reader, settings));
                // Containers recurse through ReadArray and ReadObject, and each of them checks
                // stack depth on entry.
                case UBJType.ArrayOpen:
                    return ReadArray(reader, settings);
                case UBJType.ObjectOpen:
                    return ReadObject(reader, settings);
                default:
                    throw new InvalidJsonException("Unexpected ubjson type " + type.GetName<UBJType>() + ".");
            }
        }
        /// <summary>
        /// Reads a JSON array, using the current position of the given binary reader.
        /// </summary>
        private static JArray ReadArray(IBinaryReader reader, UBJSettings settings)
        {
            // Throws InsufficientExecutionStackException on very deep nesting, rather than letting
            // the recursion overflow the stack.
            System.Runtime.CompilerServices.RuntimeHelpers.EnsureSufficientExecutionStack();
            // The byte after ArrayOpen selects the layout. Type starts the typed-and-counted
            // layout, Count starts the counted layout, ArrayClose means an empty array, and
            // anything else is the first entry of a marker-terminated array.
            UBJType entryType = (UBJType)reader.ReadByte();
            if (entryType == UBJType.Type) //Optimized format
            {
                UBJType type = (UBJType)reader.ReadByte();
                // The shared element type may be any value marker, including Noop, but not a
                // control marker.
                switch (type)
                {
                    case UBJType.Count:
                    case UBJType.Type:
                    case UBJType.ArrayClose:
                    case UBJType.ObjectClose:
                        throw new InvalidJsonException("Unexpected ubjson type " + type.GetName<UBJType>() + ", expected Null, True, False, integer, float, HighPrecision, Char, String, ArrayOpen, or ObjectOpen.");
                }
                // A Count marker must follow the element type, and no ArrayClose follows the
                // elements.
                entryType = (UBJType)reader.ReadByte();
                if (entryType != UBJType.Count)
                {
                    throw new InvalidJsonException("Unexpected ubjson type " + type.GetName<UBJType>() + ", expected Count.");
                }
                // The count may use any marker ReadInteger accepts, including an integral float;
                // the double is truncated and cast to int.
                int count = (int)Calc.Truncate((double)ReadInteger(reader, settings));
                if (count == 0)
                {
                    return new JArray();
                }
                if (count < 0)
                {
                    throw new InvalidJsonException("Invalid ubjson array container count " + count.ToStringInvariant() + ", must be zero or greater.");
                }
                // A Noop element type has no element bytes to read, so any positive count yields
                // an empty array.
                if (type == UBJType.Noop)
                {
                    return new JArray();
                }
                // Null, False and True elements carry no payload, so the count alone sets the
                // array size. The setting caps it so that a few input bytes cannot demand an
                // arbitrarily large array. Example: with a cap of 1000, a count of 1000 builds
                // 1000 nulls, while 1001 throws.
                if (type == UBJType.Null)
                {
                    if (count > settings.MaxArrayOptimizedFormatEmptyBodyCount)
                    {
                        throw new InvalidJsonException("Cannot create ubjson array using optimized container format containing " + count.ToStringInvariant() + " null values: count exceeds MaxArrayOptimizedFormatEmptyBodyCount.");
                    }
                    return new JArray(new FlexibleList<JsonValue>(Enumerable.Repeat(JsonValue.Null, count)));   
                }
                if (type == UBJType.False)
                {
                    if (count > settings.MaxArrayOptimizedFormatEmptyBodyCount)
                    {
                        throw new InvalidJsonException("Cannot create ubjson array using optimized container format containing " + count.ToStringInvariant() + " false values: count exceeds MaxArrayOptimizedFormatEmptyBodyCount.");
                    }
                    return new JArray(new FlexibleList<JsonValue>(Enumerable.Repeat(JsonValue.False, count)));   
                }
                if (type == UBJType.True)
                {
                    if (count > settings.MaxArrayOptimizedFormatEmptyBodyCount)
                    {
                        throw new InvalidJsonException("Cannot create ubjson array using optimized container format containing " + count.ToStringInvariant() + " true values: count exceeds MaxArrayOptimizedFormatEmptyBodyCount.");
                    }
                    return new JArray(new FlexibleList<JsonValue>(Enumerable.Repeat(JsonValue.True, count)));
                }
                // UInt8 elements are one byte each with no per-element marker, so the whole body
                // is read as one raw block through ReadBytes.
                if (type == UBJType.UInt8)
                {
                    BinaryData array = ReadBytes(reader, settings, count, string.Format("Unexpected end of stream while reading ubjson array, expected {0} byte values.", count.ToStringInvariant()));
                    return new JArray(array);
                }
                // For Int8, Int16, Int32, Float32 and Float64 elements, the values are first
                // collected in a List and then copied into the matching typed array, so the result
                // holds a typed array rather than a list of separate JSON values.
                if (type == UBJType.Int8)
                {
                    var values = new List<sbyte>();
                    for (int i = 0; i < count; i++)
                    {
                        values.Add((sbyte)ReadArrayEntry(reader, settings, type, true)); //isOptimized == true, so there are no nulls; the cast is guaranteed to succeed.
                    }
                    var array = new SByteArray(values.Count);
                    for (int i = 0; i < values.Count; i++)
                    {
                        array[i] = values[i];
                    }
                    return new JArray(array);
                }
                if (type == UBJType.Int16)
                {
                    var values = new List<short>();
                    for (int i = 0; i < count; i++)
                    {
                        values.Add((short)ReadArrayEntry(reader, settings, type, true)); //isOptimized == true, so there are no nulls; the cast is guaranteed to succeed.
                    }
                    var array = new ShortArray(values.Count);
                    for (int i = 0; i < values.Count; i++)
                    {
                        array[i] = values[i];
                    }
                    return new JArray(array);
                }
                if (type == UBJType.Int32)
                {
                    var values = new List<int>();
                    for (int i = 0; i < count; i++)
                    {
                        values.Add((int)ReadArrayEntry(reader, settings, type, true)); //isOptimized == true, so there are no nulls; the cast is guaranteed to succeed.
                    }
                    var array = new IntArray(values.Count);
                    for (int i = 0; i < values.Count; i++)
                    {
                        array[i] = values[i];
                    }
                    return new JArray(array);
                }
                if (type == UBJType.Float32)
                {
                    var values = new List<float>();
                    for (int i = 0; i < count; i++)
                    {
                        values.Add((float)ReadArrayEntry(reader, settings, type, true)); //isOptimized == true, so there are no nulls; the cast is guaranteed to succeed.
                    }
                    var array = new FloatArray(values.Count);
                    for (int i = 0; i < values.Count; i++)
                    {
                        array[i] = values[i];
                    }
                    return new JArray(array);
                }
                if (type == UBJType.Float64)
                {
                    var values = new List<double>();
                    for (int i = 0; i < count; i++)
                    {
                        values.Add((double)ReadArrayEntry(reader, settings, type, true)); //isOptimized == true, so there are no nulls; the cast is guaranteed to succeed.
                    }
                    var array = new DoubleArray(values.Count);
                    for (int i = 0; i < values.Count; i++)
                    {
                        array[i] = values[i];
                    }
                    return new JArray(array);
                }
                else
                {
                    // Other element types, such as Int64, Char, String, HighPrecision or nested
                    // containers, are read one by one with the shared marker into a general list.
                    var flex_array = new FlexibleList<JsonValue>();
                    for (int i = 0; i < count; i++)
                    {
                        flex_array.Add(ReadArrayEntry(reader, settings, type, true));
                    }
                    return new JArray(flex_array);
                }
            }
            else if (entryType == UBJType.Count) //optimized format
            {
                // Counted layout: exactly count entries follow, each with its own marker, and
                // there is no ArrayClose. Noop entries are rejected because they would still use
                // up a count.
                int count = (int)Calc.Truncate((double)ReadInteger(reader, settings));
                if (count == 0)
                {
                    return new JArray();
                }
                if (count < 0)
                {
                    throw new InvalidJsonException("Invalid ubjson array container count " + count.ToStringInvariant() + ", must be zero or greater.");
                }
                var flex_array = new FlexibleList<JsonValue>();
                for (int i = 0; i < count; i++)
                {
                    UBJType type = (UBJType)reader.ReadByte();
                    flex_array.Add(ReadArrayEntry(reader, settings, type, true));
                }
                return new JArray(flex_array);
            }
            else if (entryType == UBJType.ArrayClose) //Empty array
            {
                // ArrayClose right after ArrayOpen means an empty array.
                return new JArray();
            }
            else
            {
                var array = new FlexibleList<JsonValue>();
                // Terminated layout: entryType is already the first entry's marker, and each loop
                // step reads the next marker until ArrayClose is seen.
                for (UBJType type = entryType; type != UBJType.ArrayClose; type = (UBJType)reader.ReadByte()) //non-optimized format
                {
                    JsonValue value = ReadArrayEntry(reader, settings, type, false);
                    // Noop padding comes back as null and is dropped, so it takes no slot in the
                    // array.
                    if (!(value is null))
                    {
                        array.Add(value);
                    }
                }
                return new JArray(array);
            }
        }
        /// <summary>
        /// Creates a JSON object from the binary reader's current position.
        /// </summary>
        private static JObject ReadObject(IBinaryReader reader, UBJSettings settings)
        {
            // Same depth guard as in ReadArray.
            System.Runtime.CompilerServices.RuntimeHelpers.EnsureSufficientExecutionStack();
            // As with arrays, the first byte picks the layout: Type, Count, ObjectClose, or, in
            // the terminated layout, the first key's length marker.
            UBJType keyLenType = (UBJType)reader.ReadByte();
            if (keyLenType == UBJType.Type) //Optimized format.
            {
                // The shared value type applies to every entry, so each entry then holds only its
                // key length marker, the key bytes and the value payload.
                UBJType valueType = (UBJType)reader.ReadByte();
                switch (valueType)
                {
                    case UBJType.Count:
                    case UBJType.Type:
                    case UBJType.ArrayClose:
                    case UBJType.ObjectClose:
                        throw new InvalidJsonException("Unexpected ubjson type " + valueType.GetName<UBJType>() + ", expected Null, True, False, integer, float, HighPrecision, Char, String, ArrayOpen, or ObjectOpen.");
                }
                // A Count marker must follow the value type; after it, exactly count entries are
                // read, with no ObjectClose.
                keyLenType = (UBJType)reader.ReadByte();
                if (keyLenType != UBJType.Count)
                {
                    throw new InvalidJsonException("Unexpected ubjson type " + valueType.GetName<UBJType>() + ", expected Count.");
                }
                // Same truncation of the count as for arrays; a zero count returns before any
                // entry bytes are read.
                int count = (int)Calc.Truncate((double)ReadInteger(reader, settings));
                if (count == 0)
                {
                    return new JObject();
                }
                if (count < 0)
                {
                    throw new InvalidJsonException("Invalid ubjson object container count " + count.ToStringInvariant() + ", must be zero or greater.");
                }
                ReflectableDict<string, JsonValue> obj = new ReflectableDict<string, JsonValue>();
                for (int i = 0; i < count; i++)
                {
                    UBJType entryKeyLenType = (UBJType)reader.ReadByte();
                    // entryKeyLenType holds the key length marker here, and valueType is the shared value
                    // type passed through.
                    Tuple < string, JsonValue > entry = ReadObjectEntry(reader, settings, entryKeyLenType, true, valueType);
                    // A duplicate key overwrites the earlier value, so the last occurrence wins.
                    // With a shared Noop value type every entry returns a null value, so the keys
                    // are read but the object ends up empty.
                    if (!(entry.Item2 is null))
                    {
                        obj[entry.Item1] = entry.Item2;
                    }
                }
                return new JObject(obj);
            }
            else if (keyLenType == UBJType.Count) //Optimized format
            {
                // Counted layout: each of the count entries brings its own key length marker and
                // its own value marker.
                int count = (int)Calc.Truncate((double)ReadInteger(reader, settings));
                if (count == 0)
                {
                    return new JObject();
                }
                if (count < 0)
                {
                    throw new InvalidJsonException("Invalid ubjson object container count " + count.ToStringInvariant() + ", must be zero or greater.");
                }
                ReflectableDict<string, JsonValue> obj = new ReflectableDict<string, JsonValue>();
                for (int i = 0; i < count; i++)
                {
                    UBJType entryKeyLenType = (UBJType)reader.ReadByte();
                    Tuple < string, JsonValue > entry = ReadObjectEntry(reader, settings, entryKeyLenType, true);
                    if (!(entry.Item2 is null))
                    {
                        obj[entry.Item1] = entry.Item2;
                    }
                }
                return new JObject(obj);
            }
            else if (keyLenType == UBJType.ObjectClose) //Empty object
            {
                return new JObject();
            }
            else
            {
                // Terminated layout: keyLenType is the first key's length marker, and the loop
                // reads a new marker after each entry until ObjectClose.
                var obj = new ReflectableDict<string, JsonValue>();
                for (UBJType type = keyLenType; type != UBJType.ObjectClose; type =(UBJType)reader.ReadByte())
                {
                    Tuple < string, JsonValue> entry = ReadObjectEntry(reader, settings, type, false);
                    // entry is null when the key length marker was Noop padding, and Item2 is null
                    // when the value was Noop; both are skipped, and repeated keys keep the last
                    // value.
                    if (entry != null && !(entry.Item2 is null))
                    {
                        obj[entry.Item1] = entry.Item2;
                    }
                }
                return new JObject(obj);
            }
        }
        /// <summary>
        /// Reads a length through ReadInteger (reading its marker here unless type is supplied),
        /// then that many bytes, decoded as UTF-8.
        /// </summary>
        private static string ReadString(IBinaryReader reader, UBJSettings settings, UBJType? type = null)
        {
            int len = (int)Calc.Truncate((double)ReadInteger(reader, settings, type));
            // A zero or negative length yields an empty string with no bytes consumed; for
            // example, an Int8 length of -3 reads as empty.
            if (len <= 0)
            {
                return "";
            }
            BinaryData data = ReadBytes(reader, settings, len, string.Format("Unexpected end of stream while reading ubjson string, expected {0} bytes.", len.ToStringInvariant()));
            return UTF8.FromBinaryData(data, false);
        }
        /// <summary>
        /// Copies exactly count bytes from the reader into a new buffer, and throws
        /// EndOfStreamException with the given message if the stream ends first.
        /// </summary>
        private static BinaryData ReadBytes(IBinaryReader reader, UBJSettings settings, int count, string endOfStreamMessage)
        {
            using (BinDataStreamWriter buffer = new BinDataStreamWriter(new BinaryStream(), settings.Endian))
            {
                IBinaryWriter target = buffer;
                for (int remaining = count; remaining > 0;)
                {
                    // Each chunk is at most ReadChunkSize bytes. Example: a count of 200000 is
                    // read as 81920, 81920 and 36160 bytes.
                    BinaryData chunk = new BinaryData(Math.Min(remaining, ReadChunkSize));
                    for (int i = 0; i < chunk.Length;)
                    {
                        // Read may return fewer bytes than requested, so the inner loop repeats
                        // until the chunk is full; a return of zero or less means the stream ran
                        // out.
                        int amt = reader.Read(chunk, i, chunk.Length - i);
                        if (amt <= 0)
                        {
                            throw new System.IO.EndOfStreamException(endOfStreamMessage);
                        }
                        i += amt;
                    }
                    target.Write(chunk);
                    remaining -= chunk.Length;
                }
                // The collected bytes are taken out as BinaryData before the using block disposes
                // the buffer writer.
                return ((BinaryStream)buffer.Stream).ToBinary();
            }
        }

        #endregion

        #endregion

        #region Writing

        /// <summary>
        /// Converts the JSON data to UBJSON data.
        /// </summary>
        public static BinaryData ToBinary(JsonValue json, UBJSettings settings)
        {
            // Writes into a new in-memory BinaryStream and returns its contents once the whole
            // value has been written.
            settings = settings ?? UBJSettings.Default;
            using (BinDataStreamWriter binary_writer = new BinDataStreamWriter(new BinaryStream(), settings.Endian))
            {
                ToBinary(json, binary_writer, settings);
                return ((BinaryStream)binary_writer.Stream).ToBinary();
            }
        }
        /// <summary>
        /// Converts the JSON data to UBJSON, written to the given stream.
        /// </summary>
        public static void ToBinary(JsonValue json, System.IO.Stream stream, UBJSettings settings)
        {
            settings = settings ?? UBJSettings.Default;
            // leaveOpen keeps the caller's stream open after the temporary writer is disposed, so
            // the caller remains responsible for closing it.
            using (BinDataStreamWriter binary_writer = new BinDataStreamWriter(stream, settings.Endian, leaveOpen: true))
            {
                ToBinary(json, binary_writer, settings);
            }
        }
        /// <summary>
        /// Converts the JSON data to UBJSON, written to the given stream.
        /// </summary>
        public static void ToBinary(JsonValue json, BinaryStream stream, UBJSettings settings)
        {
            ToBinary(json, (IBinaryStream)stream, settings);
        }
        /// <summary>
        /// Converts the JSON data to UBJSON, written to the given stream.
        /// </summary>
        public static void ToBinary(JsonValue json, IBinaryStream stream, UBJSettings settings)
        {
            settings = settings ?? UBJSettings.Default;
            // The stream is cast to BinaryStream, so it must be one; any other IBinaryStream
            // implementation causes an InvalidCastException.
            using (BinDataStreamWriter binary_writer = new BinDataStreamWriter((BinaryStream)stream, settings.Endian, leaveOpen: true))
            {
                ToBinary(json, binary_writer, settings);
            }
        }
        /// <summary>
        /// Converts the JSON data to UBJSON, written to the given binary writer.
        /// </summary>
        public static void ToBinary(JsonValue json, IBinaryWriter writer, UBJSettings settings)
        {
            WriteValue(json, writer, settings ?? UBJSettings.Default);
        }
        /// <summary>
        /// Writes one value as a marker plus its payload, recursing into arrays and objects; the
        /// layouts it emits are ones that ReadValue, ReadArray and ReadObject accept.
        /// </summary>
        private unsafe static void WriteValue(JsonValue value, IBinaryWriter writer, UBJSettings settings)
        {
            // The type tests run in this order and the first match picks the marker, so a value
            // that passes several tests is written with the earliest one.
            if (value.IsByte)
            {
                writer.WriteByte((byte)UBJType.UInt8);
                writer.WriteByte((byte)value);
            }
            else if (value.IsSByte)
            {
                writer.WriteByte((byte)UBJType.Int8);
                writer.WriteSByte((sbyte)value);
            }
            else if (value.IsShort)
            {
                writer.WriteByte((byte)UBJType.Int16);
                writer.WriteInt16((short)value, settings.Endian);
            }
            else if (value.IsInt)
            {
                writer.WriteByte((byte)UBJType.Int32);
                writer.WriteInt32((int)value, settings.Endian);
            }
            else if (value.IsDouble)
            {
                // With Float32Bit set, doubles are narrowed to float and lose the precision a
                // float cannot hold; otherwise the full double is written.
                if (settings.Float32Bit)
                {
                    writer.WriteByte((byte)UBJType.Float32);
                    writer.WriteSingle((float)value, settings.Endian);
                }
                else
                {
                    writer.WriteByte((byte)UBJType.Float64);
                    writer.WriteDouble((double)value, settings.Endian);
                }
            }
            else if (value.IsBool)
            {
                if ((bool)value)
                {
                    writer.WriteByte((byte)UBJType.True);
                }
                else
                {
                    writer.WriteByte((byte)UBJType.False);
                }
            }
            else if (value.IsNull)
            {
                writer.WriteByte((byte)UBJType.Null);
            }
            else if (value.IsString)
            {
                // Strings are written as the String marker, then the UTF-8 byte count as a JSON
                // number with its own integer marker, then the bytes. The length is the byte
                // count, not the character count.
                BinaryData keyData = UTF8.ToBinaryData((string)value);
                writer.WriteByte((byte)UBJType.String);
                WriteValue(new JsonValue(keyData.Length), writer, settings);
                writer.Write(keyData);
            }
            else if (value.IsArray)
            {
                writer.WriteByte((byte)UBJType.ArrayOpen);
                // Typed arrays use the header ArrayOpen, Type, element marker, Count and count
                // value, then the raw elements with no ArrayClose, which is the form that
                // ReadArray's Type branch reads back.
                if (value.IsUInt8Array)
                {
                    writer.WriteByte((byte)UBJType.Type);
                    writer.WriteByte((byte)UBJType.UInt8);
                    writer.WriteByte((byte)UBJType.Count);
                    WriteValue(new JsonValue(value.Count), writer, settings);
                    // Byte arrays are written as one block rather than element by element.
                    BinaryData arr = (BinaryData)(ByteArray)value;
                    writer.Write(arr);
                }
                else if (value.IsInt8Array)
                {
                    writer.WriteByte((byte)UBJType.Type);
                    writer.WriteByte((byte)UBJType.Int8);
                    writer.WriteByte((byte)UBJType.Count);
                    WriteValue(new JsonValue(value.Count), writer, settings);
                    SByteArray arr = (SByteArray)value;
                    // fixed pins the underlying array so that the pointer stays valid while the
                    // elements are written one at a time in the configured byte order.
                    fixed (sbyte* ptr = (sbyte[])arr.UnderlyingObject)
                    {
                        for (var i = 0; i < arr.Length; i++)
                        {
                            writer.WriteSByte(ptr[i]);
                        }
                    }
                }
                else if (value.IsInt16Array)
                {
                    writer.WriteByte((byte)UBJType.Type);
                    writer.WriteByte((byte)UBJType.Int16);
                    writer.WriteByte((byte)UBJType.Count);
                    WriteValue(new JsonValue(value.Count), writer, settings);
                    ShortArray arr = (ShortArray)value;
                    fixed (short* ptr = (short[])arr.UnderlyingObject)
                    {
                        for (var i = 0; i < arr.Length; i++)
                        {
                            writer.WriteInt16(ptr[i], settings.Endian);
                        }
                    }
                }
                else if (value.IsInt32Array)
                {
                    writer.WriteByte((byte)UBJType.Type);
                    writer.WriteByte((byte)UBJType.Int32);
                    writer.WriteByte((byte)UBJType.Count);
                    WriteValue(new JsonValue(value.Count), writer, settings);
                    IntArray arr = (IntArray)value;
                    fixed (int* ptr = (int[])arr.UnderlyingObject)
                    {
                        for (var i = 0; i < arr.Length; i++)
                        {
                            writer.WriteInt32(ptr[i], settings.Endian);
                        }
                    }
                }
                else if (value.IsFloat32Array)
                {
                    writer.WriteByte((byte)UBJType.Type);
                    writer.WriteByte((byte)UBJType.Float32);
                    writer.WriteByte((byte)UBJType.Count);
                    WriteValue(new JsonValue(value.Count), writer, settings);
                    FloatArray arr = (FloatArray)value;
                    fixed (float* ptr = (float[])arr.UnderlyingObject)
                    {
                        for (var i = 0; i < arr.Length; i++)
                        {
                            writer.WriteSingle(ptr[i], settings.Endian);
                        }
                    }
                }
                else if (value.IsFloat64Array)
                {
                    writer.WriteByte((byte)UBJType.Type);
                    writer.WriteByte((byte)UBJType.Float64);
                    writer.WriteByte((byte)UBJType.Count);
                    WriteValue(new JsonValue(value.Count), writer, settings);
                    DoubleArray arr = (DoubleArray)value;
                    fixed (double* ptr = (double[])arr.UnderlyingObject)
                    {
                        for (var i = 0; i < arr.Length; i++)
                        {
                            writer.WriteDouble(ptr[i], settings.Endian);
                        }
                    }
                }
                else
                {
                    // Any other array uses the terminated layout: each element with its own
                    // marker, followed by ArrayClose.
                    for (var i = 0; i < value.Count; i++)
                    {
                        WriteValue(value[i], writer, settings);
                    }
                    writer.WriteByte((byte)UBJType.ArrayClose);
                }
            }
            else if (value.IsObject)
            {
                // Objects always use the terminated layout, and the cast requires the value to
                // convert to a ReflectableDict.
                ReflectableDict<string, JsonValue> obj = (ReflectableDict<string, JsonValue>)value;
                writer.WriteByte((byte)UBJType.ObjectOpen);
                foreach (var kvp in obj)
                {
                    // Keys get no String marker: the byte length is written as a number with its
                    // integer marker, followed by the key bytes, which matches how ReadObjectEntry
                    // reads keys.
                    BinaryData keyData = UTF8.ToBinaryData(kvp.Key);
                    WriteValue(new JsonValue(keyData.Length), writer, settings);
                    writer.Write(keyData);
                    WriteValue(kvp.Value, writer, settings);
                }
                writer.WriteByte((byte)UBJType.ObjectClose);
            }
            else
            {
                // Reached only when none of the type tests matched; the message includes the
                // value's text.
                throw new InvalidJsonException(string.Format("Invalid json type, was not number, bool, null, string, array, or object ({0}).", value.IsNull ? "<null>" : value.ToString()));
            }
        }
        #endregion
    }
}
