using System;
using System.Collections.Generic;
using System.Text;
using System.Reflection;
using System.Globalization;

namespace Brivizo.Serialization
{
    /// <summary>
    /// Position is the parser offset where the error was found, or -1 when no offset is known.
    /// </summary>
    public class InvalidJsonException : Exception
    {
        public int Position { get; set; }

        public bool HasPosition { get { return Position > -1; } }

        public InvalidJsonException()
            : base()
        {
            Position = -1;
        }

        public InvalidJsonException(string message)
            : base(message)
        {
            Position = -1;
        }

        public InvalidJsonException(string message, Exception innerException)
            : base(message, innerException)
        {
            Position = -1;
        }

        public InvalidJsonException(int pos)
            : base()
        {
            Position = pos;
        }

        public InvalidJsonException(int pos, string message)
            : base(message)
        {
            Position = pos;
        }

        public InvalidJsonException(int pos, string message, Exception innerException)
            : base(message, innerException)
        {
            Position = pos;
        }
    }

    /// <summary>
    /// A hand-written recursive JSON parser producing JsonValue trees, plus reflection-based
    /// mapping onto typed objects and an indented printer.
    /// </summary>
    public static class Json
    {
        private const char TokenObjectOpen = '{';      // Object open curly brace 
        private const char TokenObjectClose = '}';     // Object close curly brace
        private const char TokenArrayOpen = '[';          // Array open bracket
        private const char TokenArrayClose = ']';         // Array close bracket
        private const char TokenString = '"';      // Quotation mark for escaping strings
        private const char TokenTrue = 't';    // JSON true constant
        private const char TokenFalse = 'f';   // JSON false constant
        private const char TokenNull = 'n';     // JSON null constant
        private const char TokenMinus = '-';    // Minus sign

        /// <summary>
        /// Fills obj in place and returns it; pos ends just after the closing brace.
        /// </summary>
        private static object ParseObject(JsonValue obj, string json, ref int pos)
        {
            // We enter this method just after the t_objOpen token was consumed...
            while (pos < json.Length)
            {
                // With isArray false, ParseNextToken returns a quote, a colon, a comma or a
                // closing brace, so the checks below must reject the ones that do not fit.
                char c = ParseNextToken(json, ref pos, false);
                if (c != TokenString) // ... but then we need to find the next string key
                {
                    if (c != TokenObjectClose || obj.Count > 0) // ... or the termination token of an empty object
                    throw new InvalidJsonException(pos, "Unexpected token " + c + " in ParseObject, expected \"");
                    return obj;
                }
                string key = ParseString(json, ref pos); // Parse out key identifier (we just consumed first quote)
                c = ParseNextToken(json, ref pos, false);
                if (c != ':') // ... then we need to find a colon
                    throw new InvalidJsonException(pos, "Unexpected token " + c + " in ParseObject, expected :");
                object val = ParseValue(json, ref pos); // ... and a value
                // A repeated key goes through obj.Set again, so the key's handling depends on
                // JsonValue.Set.
                obj.Set(key, val); // Add key value pair to items dictionary
                c = ParseNextToken(json, ref pos, false); // ... and a comma or current object terminator
                if (c == TokenObjectClose) // Done with this object
                    return obj;
                if (c != ',') // last token wasn't a comma or a closing curly brace
                    throw new InvalidJsonException(pos, "Unexpected token " + c + " in ParseObject, expected ,");
            }
            throw new InvalidJsonException(pos, "Missing termination in ParseObject");
        }

        /// <summary>
        /// Entered just after '['; leading whitespace is skipped and an immediate ']' yields an
        /// empty array.
        /// </summary>
        private static object ParseArray(JsonValue arr, string json, ref int pos)
        {
            while (pos < json.Length)
            {
                char c = json[pos++];
                if (c == TokenArrayClose)
                    return arr;
                if (c.IsWhiteSpace())
                    continue;
                // Steps back one so ParseValue sees the first character of the value it has just
                // looked at.
                pos = pos - 1;
                while (pos < json.Length)
                {
                    // We entered this method just after the t_arrayOpen token was consumed
                    arr.Add(ParseValue(json, ref pos)); // ... scan up our first value
                    // With isArray true only ',' or ']' are returned; any other non-whitespace
                    // character throws inside ParseNextToken.
                    c = ParseNextToken(json, ref pos, true); // ... followed by a comma or last array token
                    if (c == TokenArrayClose) // i.e. ',' or ']'
                        return arr;
                    if (c != ',')
                        throw new InvalidJsonException(pos, "Unexpected token , in ParseArray");
                }
                throw new InvalidJsonException(pos, "Missing termination in ParseArray");
            }
            throw new InvalidJsonException(pos, "Missing termination in ParseArray");
        }

        /// <summary>
        /// Skips whitespace and consumes the next structural character that fits the context; pos
        /// ends just past it.
        /// </summary>
        private static char ParseNextToken(string json, ref int pos, bool isArray)
        {
            while (pos < json.Length)
            {
                char c = json[pos++];
                if (c == ',' ||    // t_comma == ','
                    (!isArray && c == ':') ||   // t_colon == ':'
                    (!isArray && (c == '}' || c == '"')) ||  // t_objClose == "}"
                    (isArray && c == ']'))                // t_arrayClose == "]"
                    return c;

                // Any other non-whitespace character here means a value is followed by garbage,
                // for example "1 2".
                if (!c.IsWhiteSpace())
                    throw new InvalidJsonException(pos, "Invalid character " + c + " in ParseNextToken");
            }
            throw new InvalidJsonException(pos, "Missing termination in ParseNextToken");
        }

        /// <summary>
        /// Skips leading whitespace, then dispatches on the first character; pos ends just past the
        /// value.
        /// </summary>
        private static object ParseValue(string json, ref int pos)
        {
            while (pos < json.Length)
            {
                char c = json[pos];
                // t_objOpen == "{"
                if (c == TokenObjectOpen)
                {
                    ++pos;
                    var obj = JsonValue.Dict;
                    ParseObject(obj, json, ref pos);
                    return obj;
                }
                // t_arrayOpen == "["
                if (c == TokenArrayOpen) // t_arrayOpen == "["
                {
                    ++pos;
                    var arr = JsonValue.List;
                    ParseArray(arr, json, ref pos);
                    return arr;
                }
                // t_true == "true" || t_false == "false" || t_null == "null"
                if ((c == TokenTrue) || (c == TokenFalse) || (c == TokenNull))
                {
                    // Null is returned for the word null, so the caller stores a null value rather
                    // than a boolean.
                    bool? value = Json.ParseWord(json, ref pos);
                    if (value == null) return null;
                    return value;
                }
                // t_string == "\""
                if (c == TokenString)
                {
                    ++pos;
                    return ParseString(json, ref pos);
                }
                // t_minus == "-"
                if (c == TokenMinus)
                    return ParseNumber(json, ref pos);
                // t_digit == "0|1|2..."
                if (c.IsDigit())
                    return ParseNumber(json, ref pos);

                if (c == TokenObjectClose) // t_objClose == "}"
                    throw new InvalidJsonException(pos, "Unexpected object close token in ParseValue");
                if (c == TokenArrayClose) // t_arrayClose == "]"
                    throw new InvalidJsonException(pos,
                        "Unexpected array close token in ParseValue");
                if (c == ',')
                    throw new InvalidJsonException(pos, "Unexpected token , in ParseValue");
                if (c.IsWhiteSpace())
                    ++pos;
                else throw new InvalidJsonException(pos, "Unrecognized token " + c + " in ParseValue");
            }
            throw new InvalidJsonException(pos, "Missing termination in ParseValue");
        }

        /// <summary>
        /// Collects every character that can appear in a number and leaves validation to
        /// double.Parse, so "1-2" is read but then rejected. All numbers become doubles, including
        /// integers.
        /// </summary>
        private static double ParseNumber(string json, ref int pos)
        {
            // Return the parsed value of the current token
            int startPos = pos;
            while (pos < json.Length)
            {
                char c = json[pos];
                if (c.IsDigit() || c == 'e' || c == 'E' || c == '+' || c == '-' || c == '.')
                    ++pos;
                else break;
            }
            var value = json.Substring(startPos, pos - startPos); // Set the value as string val
            double d;
            try {
                // The invariant culture makes '.' the decimal separator whatever the thread
                // culture is.
                d = double.Parse(value, CultureInfo.InvariantCulture); // Return result as double
            } catch {
                throw new InvalidJsonException(pos, "Could not parse value " + value + " as number");
            }
            return d;
        }

        /// <summary>
        /// Entered just after the opening quote; pos ends just past the closing quote.
        /// </summary>
        private static string ParseString(string json, ref int pos)
        {
            // Return the parsed value (as a String) of the current token
            bool isEscape = false;
            var val = new StringBuilder();
            while (pos < json.Length)
            {
                char c = json[pos++];
                if (isEscape)
                {
                    if (c == 'u')
                    {
                        // Hex Character
                        int strStart = pos;
                        ValidateHex(json, ref pos);
                        var sHex = json.Substring(strStart, 4);
                        val.Append((char)int.Parse(sHex, NumberStyles.HexNumber));
                    }
                    else switch (c)
                        {
                            case 'b': val.Append((char) 8); break;  // Backspace
                            case 'f': val.Append((char) 12); break; // Form feed
                            case 'n': val.Append((char) 10); break; // Newline
                            case 'r': val.Append((char) 13); break; // Carriage return
                            case 't': val.Append((char) 9); break;  // Horizontal tab
                            case '/': val.Append('/'); break;       // Forward slash
                            case '\\': val.Append('\\'); break;     // Backslash
                            case '\"': val.Append('"'); break;      // Double quote
                            default: throw new InvalidJsonException(pos, "Unrecognized escaped value " + c + " in ParseString");
                        }
                    isEscape = false;
                }
                else if (c == '\\')
                    isEscape = true;
                else
                {
                    if (c == TokenString)
                        return val.ToString();
                    val.Append(c);
                }
            }

            throw new InvalidJsonException(pos, "Missing termination in ParseString");
        }

        // Validate a string of hex digits of specific length against the current parser position
        private static void ValidateHex(string json, ref int pos)
        {
            var hexEnd = pos + 4;
            while (pos < json.Length)
            {
                // Validate the escaped ASCII hex value by scanning up to the next 4 position increments
                char c = json[pos++];
                if (!char.IsAsciiHexDigit(c)) // Valid hex chars are 0-9, A-F, a-f
                    throw new InvalidJsonException(pos, "Character " + c + " in hex was not a hex digit in ValidateHex");
                if (pos >= hexEnd)
                    return;
            }
            throw new InvalidJsonException(pos, "Missing termination in ValidateHex");
        }

        /// <summary>
        /// Reads a run of lowercase letters; "true", "false" and "null" are the only words
        /// accepted.
        /// </summary>
        private static bool? ParseWord(string json, ref int pos)
        {
            // Return present JSON words true, false, and null
            int wordStart = pos;
            while (pos < json.Length)
            {
                if (!json[pos].IsAsciiLetter(false)) break;
                pos++;
            }
            var word = json.Substring(wordStart, pos - wordStart);
            if (word == "true") return true;
            if (word == "false") return false;
            if (word == "null") return null;
            throw new InvalidJsonException(pos, "Unknown word " + word + " in ParseWord");
        }

        /// <summary>
        /// Returns null for empty or whitespace-only input. A top-level scalar such as "5" is
        /// rejected.
        /// </summary>
        public static JsonValue Parse(string json)
        {
            try
            {
                int pos = 0;
                JsonValue root = null;
                while (pos < json.Length)
                {
                    char c = json[pos++];
                    if (c == TokenObjectOpen) // t_objOpen == "{"
                    {
                        root = JsonValue.Dict;
                        ParseObject(root, json, ref pos);
                        // The loop continues after a complete root, so text following it is still
                        // scanned: whitespace is accepted, and a later '{' or '[' replaces the
                        // root.
                        continue;
                    }
                    if (c == TokenArrayOpen) // t_arrayOpen == "["
                    {
                        root = JsonValue.List;
                        ParseArray(root, json, ref pos);
                        continue;
                    }
                    // ParseObject and ParseArray consume their own closing brackets, so reaching
                    // one here means it is an extra closer.
                    if (c == TokenObjectClose) // t_objClose == "}"
                    {
                        if (root == null || !root.IsObject)
                            throw new InvalidJsonException(pos, "Premature object close token in Parse");
                        return root;
                    }
                    if (c == TokenArrayClose) // t_arrayClose == "]"
                    {
                        if (root == null || !root.IsArray)
                            throw new InvalidJsonException(pos, "Premature array close token in Parse");
                        return root;
                    }
                    if (!c.IsWhiteSpace())
                        throw new InvalidJsonException(pos, "Invalid character " + c + " in Parse");
                }
                return root;
            }
            catch (InvalidJsonException e)
            {
                // Errors that carry a position are thrown again with a line and column added. The
                // new exception has no position and no inner exception.
                if (!e.HasPosition) throw;
                int line;
                int col;
                GetLineCol(e.Position, json, out line, out col);
                throw new InvalidJsonException(e.Message + " (line " + line + ", col " + col + ")");
            }
        }

        /// <summary>
        /// Counts '\n' characters before pos to get a 1-based line. For "a\nbc" at pos 3, line is 2
        /// and col is 2.
        /// </summary>
        public static void GetLineCol(int pos, string json, out int line, out int col)
        {
            int previous = 0;
            int next;
            int count = 1;
            bool done = false;
            while (!done)
            {
                // The search starts one past the previous newline, so a newline at index 0 is
                // never counted, and col on line 1 is measured from index 0.
                if (pos - previous > 0)
                    next = json.IndexOf('\n', previous + 1, Math.Min(pos - previous - 1, json.Length - previous - 1));
                else next = -1;
                if (next == -1)
                    done = true;
                else
                {
                    ++count;
                    previous = next;
                }
            }
            line = count;
            col = pos - previous;
        }

        /// <summary>
        /// Only an object root maps onto T; an array root or any other value gives null.
        /// </summary>
        public static T Convert<T>(JsonValue jsNode) where T : class
        {
            // Parsing a JSON string creates a Dictionary (root element is an Object)
            var dic = jsNode.ToRawValue() as Dictionary<string, object>;
            if (dic != null) return ConvertObject(dic, typeof(T)) as T;
            return null;
        }

        // Convenience Methods

        public static object ConvertArray(List<object> jsNode, Type type, Type itemType)
        {
            // type must have a parameterless constructor and a public Add method; itemType is
            // taken as its element type.
            var list = Activator.CreateInstance(type); // Use reflection to create an instance of Array<T>
            var canCreateItem = itemType.HasDefaultConstructor(); // Get item constructor
            var addMethod = type.GetInstanceMethod("Add"); // Get Add method
            for (int i = 0; i < jsNode.Count; ++i)
            {
                var item = jsNode[i];
                var l = item as List<object>;
                var dict = item as Dictionary<string, object>;
                if (l != null || dict != null)
                {   // Array of Arrays? Or Array of Objects/Enumerations?
                    if (!canCreateItem)
                        throw new InvalidJsonException("Can't create new instance of type " + type.Name + " in ConvertArray");
                    if (l != null) // Array
                    {
                        var newType = itemType; // Item type is an array instance?
                        // An object item type keeps the raw list, as ConvertDictionary does; any
                        // other nested list item type is assumed generic, such as List<int>.
                        var newItemType = itemType == typeof (object) ? null : itemType.GetGenericArguments()[0]; // Get internal item type
                        addMethod.Invoke(list, new[] {newItemType == null ? item : ConvertArray(item as List<object>, newType, newItemType)});
                    }
                    else // Object
                    {
                        var newType = itemType; // Item type is an instance of Dictionary<,>?
                        if (newType.IsGenericDictionary()) // Array of Dictionaries?
                        {
                            var args = newType.GetGenericArguments();
                            // A dictionary item whose key type is not string is silently skipped.
                            if (args[0] == typeof (string)) // Check first argument for type string
                                addMethod.Invoke(list, new[] {ConvertDictionary(item as Dictionary<string, object>, newType, args[1])});
                        } // Array of Unknown Objects?
                        else addMethod.Invoke(list, new[] {ConvertObject(item as Dictionary<string, object>, newType)});
                    }
                }
                else
                {   // Array of Values/structs
                    var addParamType = addMethod.GetParameterTypes()[0];
                    // Scalars are converted to the Add parameter type, so a JSON number, which is
                    // parsed as a double, can fill an int list.
                    addMethod.Invoke(list, new[] {ChangeType(item, addParamType)});
                }
            }
            return list;
        }

        /// <summary>
        /// JSON keys with no matching property are ignored; matching ignores case.
        /// </summary>
        public static object ConvertObject(Dictionary<string, object> jsNode, Type type)
        {
            // An object-typed target keeps the raw dictionary, as ConvertDictionary keeps a raw list.
            if (type == typeof(object)) return jsNode;
            // Use reflection to create an instance of type <T> (or sType)
            var obj = Activator.CreateInstance(type);
            foreach (var kp in jsNode)
            {
                // Iterate through properties of type by matching up the class member name with the JSON key (case insensitive)
                var prop = type.GetInstanceProperty(kp.Key, true);
                if (prop == null)
                    continue;
                var l = kp.Value as List<object>;
                var dict = kp.Value as Dictionary<string, object>;
                if (l != null || dict != null)
                {   // Array of Arrays? Or Array of Objects/Enumerations?
                    if (l != null) // Array
                    {
                        var args = prop.PropertyType.GetGenericArguments();
                        // List properties must be generic so the element type can be read from the
                        // type arguments.
                        if (args.Length == 0)
                            throw new InvalidJsonException("Non-generic list detected in ConvertObject");
                        var newType = prop.PropertyType; // Get property's nested/internal type
                        var newItemType = args[0]; // Could be object, another complex object, value, or nested array
                        prop.SetMethod.Invoke(obj, new[] {ConvertArray(kp.Value as List<object>, newType, newItemType)});
                    }
                    else // Object
                    {
                        var newType = prop.PropertyType; // Property type is an instance of Dictionary<,>?
                        if (newType.IsGenericDictionary()) // Array of Dictionaries?
                        {
                            var args = newType.GetGenericArguments();
                            // A dictionary property whose key type is not string is left unset.
                            if (args[0] == typeof (string)) // Check first argument for type string
                                prop.SetMethod.Invoke(obj, new[] {ConvertDictionary(kp.Value as Dictionary<string, object>, newType, args[1])});
                        } // Array of Unknown Objects?
                        else prop.SetMethod.Invoke(obj, new[] {ConvertObject(kp.Value as Dictionary<string, object>, newType)});
                    }
                }
                else prop.SetMethod.Invoke(obj, new[] {ChangeType(kp.Value, prop.PropertyType)});
            }
            return obj;
        }

        /// <summary>
        /// Builds a dictionary-like type by calling Add(key, value); keys are converted from string
        /// to the first Add parameter type.
        /// </summary>
        public static object ConvertDictionary(Dictionary<string, object> jsNode, Type type, Type itemType)
        {
            var result = Activator.CreateInstance(type); // Use reflection to create an instance of type <T> (or newType)
            var canCreateItem = itemType.HasDefaultConstructor(); // Get item constructor
            var addMethod = type.GetInstanceMethod("Add"); // Get Add method
            foreach (var kp in jsNode)
            {   // Dictionaries are collections of key-value pairs, so store both values
                var key = kp.Key;
                var item = kp.Value;
                var l = item as List<object>;
                var dict = item as Dictionary<string, object>;
                if (l != null || dict != null)
                {
                    if (!canCreateItem) // Array of Arrays? Or Array of Objects/Enumerations?
                        throw new InvalidJsonException("Can't create new instance of type " + type.Name + " in ConvertDictionary");
                    if (l != null) // Array
                    {
                        var newType = itemType;
                        // When the value type is object, the raw List<object> is stored
                        // unconverted.
                        if (itemType == typeof (object)) // Determine type without knowing item type in advance
                        {
                            Type[] invokeParamType = addMethod.GetParameterTypes();
                            addMethod.Invoke(result,
                                new object[] {ChangeType(key, invokeParamType[0]), item});
                        }
                        else
                        {
                            Type[] invokeParamType = addMethod.GetParameterTypes();
                            var newItemType = itemType.GetGenericArguments()[0];
                            addMethod.Invoke(result,
                                new[]
                                {
                                    ChangeType(key, invokeParamType[0]),
                                    ConvertArray(item as List<object>, newType, newItemType)
                                });
                        }
                    }
                    else // Object
                    {
                        var newType = itemType; // ItemType is an Dictionary<> dict?
                        Type[] invokeParamType = addMethod.GetParameterTypes();
                        if (newType.IsGenericDictionary()) // Array of Dictionaries?
                        {
                            var args = newType.GetGenericArguments();
                            if (args[0] == typeof (string)) // Check first argument for type string
                                addMethod.Invoke(result,
                                    new[]
                                    {
                                        ChangeType(key, invokeParamType[0]),
                                        ConvertDictionary(item as Dictionary<string, object>, newType, args[1])
                                    });
                        }
                        else
                        {
                            addMethod.Invoke(result,
                                new[]
                                {
                                    ChangeType(key, invokeParamType[0]),
                                    ConvertObject(item as Dictionary<string, object>, newType)
                                });
                        }
                    }
                }
                else
                {
                    Type[] invokeParamType = addMethod.GetParameterTypes();
                    // Both key (string) and item (object) are simple values, invoke the add method as usual
                    addMethod.Invoke(result,
                        new[] {ChangeType(key, invokeParamType[0]), ChangeType(item, invokeParamType[1])});
                }
            }
            return result;
        }

        /// <summary>
        /// Uses System.Convert with the invariant culture. A JSON null becomes null for reference
        /// and nullable types, and the call throws for non-nullable value types. A nullable type
        /// takes its underlying type, and an enum takes its number.
        /// </summary>
        public static object ChangeType(object o, Type t)
        {
            if (o == null && Nullable.GetUnderlyingType(t) != null) return null;
            t = Nullable.GetUnderlyingType(t) ?? t;
            if (t.IsEnum) return Enum.ToObject(t, ChangeType(o, Enum.GetUnderlyingType(t)));
            return System.Convert.ChangeType(o, t, CultureInfo.InvariantCulture);
        }

        [Obsolete("Use Stringify")]
        public static string JsonToString(JsonValue jsonObj, int space = 4)
        {
            return Stringify(jsonObj, space);
        }

        /// <summary>
        /// Indentation is capped at 10 spaces. A space of 0 or less gives compact output with no
        /// line breaks. A root that is neither an array nor an object gives an empty string.
        /// </summary>
        public static string Stringify(JsonValue jsonObj, int space = 4)
        {
            space = Math.Min(10, space);
            var indent = 0;
            var str = new StringBuilder();
            JsonValue list = jsonObj.IsArray ? jsonObj : null;
            if (list != null)
                JsonArrayToString(str, list, ref indent, space);
            else
            {
                JsonValue obj = jsonObj.IsObject ? jsonObj : null;
                if (obj != null)
                    JsonDictToString(str, obj, ref indent, space);
            }
            return str.ToString();
        }

        private static void Indent(StringBuilder str, int indent, int space)
        {
            // With indent 2 and space 4 this adds 8 spaces.
            if (space > 0 && indent > 0)
                str.Append(new string(' ', space*indent));
        }

        private static void JsonValueToString(StringBuilder str, JsonValue val, ref int indent, int space)
        {
            if (val.IsValue)
            {
                // Whole-number values print without a fractional part.
                if (val.IsInt)
                    str.AppendNonAlloc((int)val);
                else
                    str.Append(val.ToString(stringify: true));
            }
            else
            {
                JsonValue list = val.IsArray ? val : null;
                if (list != null)
                {
                    JsonArrayToString(str, list, ref indent, space);
                }
                else
                {
                    JsonValue dict = val.IsObject ? val : null;
                    if (dict != null)
                    {
                        JsonDictToString(str, dict, ref indent, space);
                    }
                }
            }
        }

        private static void JsonArrayToString(StringBuilder str, JsonValue list, ref int indent, int space)
        {
            if (space > 0)
                str.AppendLine("[");
            else str.Append("[");
            ++indent;
            bool first = true;
            foreach (JsonValue val in list.Values)
            {
                if (!first)
                {
                    if (space > 0)
                        str.AppendLine(",");
                    else str.Append(",");
                }
                Indent(str, indent, space);
                JsonValueToString(str, val, ref indent, space);
                if (first) first = false;
            }
            // Ends the last element's line, so the closing bracket sits on a line of its own. An
            // empty array still gets that blank line.
            if (space > 0) str.AppendLine("");
            --indent;
            Indent(str, indent, space);
            str.Append("]");
        }

        private static void JsonDictToString(StringBuilder str, JsonValue dict, ref int indent, int space)
        {
            if (space > 0)
                str.AppendLine("{");
            else str.Append("{");
            ++indent;
            bool first = true;
            foreach (KeyValuePair<string, JsonValue> pair in dict.Pairs)
            {
                if (!first)
                {
                    if (space > 0)
                        str.AppendLine(",");
                    else str.Append(",");
                }
                Indent(str, indent, space);
                str.Append("\"");
                str.Append(pair.Key.Escape(StringEscapeStyle.Json));
                str.Append("\"");
                str.Append(space > 0 ? ": " : ":");
                JsonValueToString(str, pair.Value, ref indent, space);
                if (first) first = false;
            }
            if (space > 0) str.AppendLine("");
            --indent;
            Indent(str, indent, space);
            str.Append("}");
        }
    }
}
