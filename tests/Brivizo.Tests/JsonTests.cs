/*
 * Tests the JSON layer end to end: text parsing and writing, the mutable JsonValue tree,
 * validation rules and conversion onto plain classes. It also covers UBJSON binary encoding, the
 * streaming writer and reader, and hex-encoded doubles and floats that keep exact bits. Doc is
 * fixed input shared by the text and streaming tests. TypedDoc builds a tree of scalars and typed
 * arrays for the binary round trip. Most checks compare stringified output, so insertion-ordered
 * keys and compact number forms are part of what is tested.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Brivizo.Collections;
using Brivizo.Serialization;
using Brivizo.Serialization.Streaming;
using Xunit;

#pragma warning disable CS0618 // JsonValue's Set/Add/object constructors are marked "Allocates"

namespace Brivizo.Tests
{
    public class JsonTests
    {
        const string Doc = "{\"a\": [1, 2.5, -3e2, true, false, null], \"s\": \"q\\\"\\\\\\n\\u00e9\\/\", \"o\": {\"x\": {}, \"y\": []}}";

        /// <summary>
        /// Turns \r\n into \n, so the indented comparison does not depend on which line ending
        /// Stringify emits.
        /// </summary>
        static string Nl(string s) => s.Replace("\r\n", "\n");

        [Fact]
        public void ParseAndStringify()
        {
            var v = Json.Parse(Doc);
            Assert.Equal(6, v["a"].Count);
            Assert.Equal(2.5, (double)v["a"][1]);
            // -3e2 parses as -300, and the int cast accepts it.
            Assert.Equal(-300, (int)v["a"][2]);
            Assert.True(v["a"][3].IsTrue && v["a"][4].IsFalse && v["a"][5].IsNull);
            Assert.Equal("q\"\\\né/", (string)v["s"]);
            Assert.True(v["o"]["x"].IsObject && v["o"]["y"].IsArray);

            string compact = "{\"a\":[1,2.5,-300,true,false,null],\"s\":\"q\\\"\\\\\\né/\",\"o\":{\"x\":{},\"y\":[]}}";
            Assert.Equal(compact, Json.Stringify(v, 0));
            // A second parse and stringify gives the same text, so the output is stable.
            Assert.Equal(compact, Json.Stringify(Json.Parse(Json.Stringify(v)), 0));
            // With indent 2, each nesting level adds two spaces, elements go on their own lines,
            // and keys are followed by ": ".
            Assert.Equal("{\n  \"k\": [\n    1,\n    \"x\"\n  ]\n}", Nl(Json.Stringify(Json.Parse("{\"k\":[1,\"x\"]}"), 2)));

            var e = Assert.Throws<InvalidJsonException>(() => Json.Parse("{\n  \"a\": tru\n}"));
            Assert.Contains("(line 2, col 11)", e.Message);
            // An unterminated array and a missing colon also throw.
            Assert.Throws<InvalidJsonException>(() => Json.Parse("[1, 2"));
            Assert.Throws<InvalidJsonException>(() => Json.Parse("{\"a\" 1}"));
        }

        [Fact]
        public void KeysAreEscaped()
        {
            // Keys containing a quote and a newline must be escaped again on output, or the text
            // would not parse back.
            var v = Json.Parse("{\"a\\\"b\":1,\"c\\nd\":2}");
            string text = Json.Stringify(v, 0);
            Assert.Equal("{\"a\\\"b\":1,\"c\\nd\":2}", text);
            // ToString(true) gives the same compact text as Stringify with indent 0.
            Assert.Equal(text, v.ToString(true));
            var back = Json.Parse(text);
            Assert.Equal(1, (int)back["a\"b"]);
            Assert.Equal(2, (int)back["c\nd"]);
        }

        [Fact]
        public void BuildAndReadJsonValue()
        {
            var v = JsonValue.Dict;
            v["n"] = 42;
            v.Set("s", "text");
            v.Add("list", JsonValue.List);
            v["list"].Add(1.5);
            v["list"].Add(true);
            v["list"].Set(0, "first");
            // Add refuses an existing key with JsonIndexException, while the indexer set
            // overwrites.
            Assert.Throws<JsonIndexException>(() => v.Add("n", 1));
            // 42 counts as both an int and a byte, since the type tests check the value's range.
            Assert.True(v.ContainsKey("list") && v["n"].IsInt && v["n"].IsByte && !v["n"].IsString);
            Assert.Equal(42, (int)v["n"]);
            Assert.Equal((byte)42, (byte)v["n"]);
            Assert.Equal("text", (string)v["s"]);
            Assert.True((bool)v["list"][1]);
            // Get returns Null for a missing key, whereas the indexer throws KeyNotFoundException,
            // as checked further down.
            Assert.Equal(JsonValue.Null, v.Get("missing"));
            // Keys keep insertion order, and Set(0, "first") replaced the 1.5 in the list.
            Assert.Equal("{\"n\":42,\"s\":\"text\",\"list\":[\"first\",true]}", v.ToString(true));

            // Ints and strings convert implicitly to JsonValue, so they compare directly with tree
            // values.
            Assert.True(v["n"] == 42 && v["s"] == new JsonValue("text") && v["s"] != new JsonValue("other"));
            Assert.True(v.Remove("s") && !v.Remove("s"));
            v["list"].RemoveAt(0);
            Assert.Equal("{\"n\":42,\"list\":[true]}", v.ToString(true));

            // There is no coercion: a string does not convert to double, and a number does not
            // convert to bool.
            Assert.Throws<JsonTypeConversionException>(() => (double)new JsonValue("x"));
            Assert.Throws<JsonTypeConversionException>(() => (bool)v["n"]);
            // Indexing a number by key throws JsonIndexException rather than returning Null.
            Assert.Throws<JsonIndexException>(() => v["n"]["k"]);
            Assert.Throws<KeyNotFoundException>(() => v["missing"]);
            // NaN is refused when the value is constructed.
            Assert.Throws<ArgumentOutOfRangeException>(() => new JsonValue(double.NaN));
        }

        [Fact]
        public void EqualityChecksTheKindFirst()
        {
            // a number is not equal to a string, array or object, nor they to it
            Assert.False(Json.Parse("[0]")[0] == Json.Parse("[\"a\"]")[0]);
            Assert.False(new JsonValue(0) == (JsonValue)JsonValue.List);
            Assert.False(new JsonValue(0).Equals(JsonValue.Dict));
            Assert.False((JsonValue)JsonValue.List == new JsonValue(0));
            Assert.True(new JsonValue(0) == Json.Parse("[0]")[0]);
            // A null string and a null IMappable both become the JSON null value.
            Assert.True(JsonValue.Null == new JsonValue((string)null));
            Assert.True(new JsonValue((IMappable)null).IsNull);
            // Comparing with a null reference gives false rather than throwing.
            Assert.False(new JsonValue(0) == (JsonValue)null);
            Assert.False(JsonValue.True == (JsonValue)null);
        }

        [Fact]
        public void Validation()
        {
            // Flags combine with |, so id may be an int or a string. NullOrUndefined lets note be
            // absent or null, but not 0, as checked below.
            var rules = new JsonValue.Validation
            {
                { "name", JsonType.String },
                { "age", JsonType.Int },
                { "tags", JsonType.Array },
                { "note", JsonType.NullOrUndefined },
                { "id", JsonType.Int | JsonType.String },
            };
            // good has no note key, which NullOrUndefined allows.
            var good = Json.Parse("{\"name\":\"Ann\",\"age\":30,\"tags\":[],\"id\":\"x7\"}");
            Assert.True(good.Validate(rules));
            Assert.True(Json.Parse("{\"name\":\"Ann\",\"age\":30,\"tags\":[],\"id\":7,\"note\":null}").Validate(rules));

            // 30.5 is not an Int, so Validate returns false. With the throw flag, the exception
            // message names the failing key.
            var bad = Json.Parse("{\"name\":\"Ann\",\"age\":30.5,\"tags\":[],\"id\":1}");
            Assert.False(bad.Validate(rules));
            var e = Assert.Throws<JsonValidationException>(() => bad.Validate(rules, true));
            Assert.Contains("age", e.Message);
            // true is neither Int nor String, so id fails.
            Assert.False(Json.Parse("{\"name\":\"Ann\",\"age\":1,\"tags\":[],\"id\":true}").Validate(rules));
            Assert.False(Json.Parse("{\"name\":\"Ann\",\"age\":1,\"tags\":[],\"id\":1,\"note\":0}").Validate(rules));

            // A missing key fails Bool but passes Falsy. The non-empty name passes Truthy.
            Assert.False(good.Validate("missing", JsonType.Bool));
            Assert.True(good.Validate("missing", JsonType.Falsy));
            Assert.True(good.Validate("name", JsonType.Truthy));
            var arr = Json.Parse("[1, \"b\"]");
            // Array elements are validated by index: 1 passes Byte, "b" passes Value, and "b"
            // fails Object.
            Assert.True(arr.Validate(0, JsonType.Byte) && arr.Validate(1, JsonType.Value));
            Assert.Throws<JsonValidationException>(() => arr.Validate(1, JsonType.Object, true));
        }

        /// <summary>
        /// Conversion target whose properties cover strings, ints, typed lists and dictionaries, a
        /// nested instance, a nullable, an enum, and object-typed collections.
        /// </summary>
        public class Order
        {
            public string Name { get; set; }
            public int Count { get; set; }
            public List<int> Items { get; set; }
            public Dictionary<string, double> Prices { get; set; }
            public Order Child { get; set; }
            public int? Size { get; set; }
            public Endian End { get; set; }
            public List<object> Any { get; set; }
            public Dictionary<string, object> Meta { get; set; }
        }

        class Trickle : MemoryStream // hands out one byte per read
        {
            public Trickle(byte[] data) : base(data) { }
            /// <summary>
            /// Caps every read at one byte, so the stream-based UBJSON reader is checked against
            /// short reads.
            /// </summary>
            public override int Read(byte[] buffer, int offset, int count) => base.Read(buffer, offset, Math.Min(count, 1));
        }

        [Fact]
        public void ConvertToClass()
        {
            // Key matching ignores case, so COUNT fills Count. The unknown key extra is skipped,
            // and the nested child object gets only its name.
            var o = Json.Convert<Order>(Json.Parse(
                "{\"name\":\"box\",\"COUNT\":3,\"items\":[4,5,6],\"prices\":{\"a\":1.5,\"b\":2},\"child\":{\"name\":\"lid\"},\"extra\":1}"));
            Assert.Equal("box", o.Name);
            Assert.Equal(3, o.Count);
            Assert.Equal(new List<int> { 4, 5, 6 }, o.Items);
            Assert.Equal(1.5, o.Prices["a"]);
            Assert.Equal(2, o.Prices["b"]);
            Assert.Equal("lid", o.Child.Name);
            // A top-level array yields null rather than throwing.
            Assert.Null(Json.Convert<Order>(Json.Parse("[1]")));
            // nullable and enum properties; nested objects onto object-typed targets keep their content
            o = Json.Convert<Order>(Json.Parse("{\"size\":5,\"end\":1,\"any\":[{\"k\":1},[2]],\"meta\":{\"m\":{\"k\":2}}}"));
            // The enum is filled from its number: end 1 gives Endian.Big.
            Assert.True(o.Size == 5 && o.End == Endian.Big);
            // Under object-typed targets, numbers become double, objects become Dictionary<string,
            // object> and arrays become List<object>.
            Assert.Equal(1.0, ((Dictionary<string, object>)o.Any[0])["k"]);
            Assert.Equal(2.0, ((List<object>)o.Any[1])[0]);
            Assert.Equal(2.0, ((Dictionary<string, object>)o.Meta["m"])["k"]);
            // JSON null leaves the nullable property null.
            Assert.Null(Json.Convert<Order>(Json.Parse("{\"size\":null}")).Size);
        }

        /// <summary>
        /// The integers sit at different widths: 200 is above the sbyte range, -30000 is near the
        /// short minimum, 100000 is past short and 5000000000 is past int. The typed arrays include
        /// int.MinValue and -1e300.
        /// </summary>
        static JsonValue TypedDoc()
        {
            var v = JsonValue.Dict;
            v["u8"] = 200; v["i8"] = -100; v["i16"] = -30000; v["i32"] = 100000;
            v["big"] = 5000000000L; v["f"] = 1.25; v["t"] = true; v["n"] = JsonValue.Null; v["s"] = "héllo";
            v["l"] = Json.Parse("[1,\"a\",[],{}]");
            var sb = new SByteArray(2); sb[0] = -1; sb[1] = 127;
            var sh = new ShortArray(2); sh[0] = -2; sh[1] = 300;
            var ia = new IntArray(2); ia[0] = int.MinValue; ia[1] = 7;
            var fa = new FloatArray(2); fa[0] = 0.5f; fa[1] = -3.25f;
            var da = new DoubleArray(2); da[0] = Math.PI; da[1] = -1e300;
            v["sb"] = new JArray(sb); v["sh"] = new JArray(sh); v["ia"] = new JArray(ia);
            v["fa"] = new JArray(fa); v["da"] = new JArray(da);
            v["bin"] = new JArray(new BinaryData(new byte[] { 0, 1, 255 }));
            return v;
        }

        [Fact]
        public void UBJsonRoundTrip()
        {
            var doc = TypedDoc();
            // Writes and reads with the same settings for each byte order. Beyond matching text,
            // each typed array must come back as its own typed kind rather than a plain list.
            foreach (var endian in new[] { Endian.Big, Endian.Little })
            {
                var settings = new UBJSettings { Endian = endian };
                var back = UBJson.Parse(UBJson.ToBinary(doc, settings), settings);
                Assert.Equal(doc.ToString(true), back.ToString(true));
                Assert.True(back["sb"].IsInt8Array && back["sh"].IsInt16Array && back["ia"].IsInt32Array);
                Assert.True(back["fa"].IsFloat32Array && back["da"].IsFloat64Array && back["bin"].IsUInt8Array);
            }
            // markers and byte order
            var big = UBJson.ToBinary(new JsonValue(258), null);
            var little = UBJson.ToBinary(new JsonValue(258), new UBJSettings { Endian = Endian.Little });
            Assert.Equal(new byte[] { (byte)'I', 1, 2 }, new[] { big[0], big[1], big[2] });
            Assert.Equal(new byte[] { (byte)'I', 2, 1 }, new[] { little[0], little[1], little[2] });
            // 70000 needs more than 16 bits and gets the Int32 marker. -1 fits the Int8 marker.
            Assert.Equal((byte)UBJType.Int32, UBJson.ToBinary(new JsonValue(70000), null)[0]);
            Assert.Equal((byte)UBJType.Int8, UBJson.ToBinary(new JsonValue(-1), null)[0]);
            // Int64 and the other markers the writer never picks
            var int64 = new BinaryData(new byte[] { (byte)'[', (byte)'L', 0, 0, 0, 1, 0, 0, 0, 0, (byte)'C', (byte)'x', (byte)'N', (byte)'H', (byte)'U', 3, (byte)'2', (byte)'.', (byte)'5', (byte)']' });
            Assert.Equal("[4294967296,\"x\",2.5]", UBJson.Parse(int64, null).ToString(true));
            using (var r = new BinDataStreamReader(new Trickle(int64.Data), Endian.Big))
                Assert.Equal("[4294967296,\"x\",2.5]", UBJson.Parse(r, null).ToString(true));
            // An unknown leading marker throws InvalidJsonException.
            Assert.Throws<InvalidJsonException>(() => UBJson.Parse(new BinaryData(new byte[] { (byte)'X' }), null));

            // a Stream with no settings takes the defaults, as every other overload does
            var ms = new MemoryStream();
            // The stream overload writes into the MemoryStream, whose bytes then parse back to the
            // same text.
            UBJson.ToBinary(doc, ms, null);
            Assert.Equal(doc.ToString(true), UBJson.Parse(new BinaryData(ms.ToArray()), null).ToString(true));
        }

        [Fact]
        public void StreamingWriterAndReader()
        {
            var doc = Json.Parse(Doc);
            // A ShortArray is added so the streaming writer's typed-array path is covered. The
            // text must still equal compact Stringify output.
            doc["typed"] = new JArray(new ShortArray(3));
            var sw = new StringWriter();
            doc.WriteJson(new JsonTextWriter(sw));
            string text = sw.ToString();
            Assert.Equal(Json.Stringify(doc, 0), text);
            // FromReader rebuilds the tree from the streaming reader, and writing it again gives
            // identical text.
            var back = JsonValue.FromReader(new JsonTextReader(new StringReader(text)));
            Assert.Equal(text, Json.Stringify(back, 0));

            // keys, commas, escaping and the typed-array writes
            sw = new StringWriter();
            var w = new JsonTextWriter(sw);
            // WriteObject and WriteArray are used in using blocks. The closing brace and bracket
            // in the expected text come when those blocks end.
            using (w.WriteObject())
            {
                // The value comes first and the key second, and both are escaped.
                w.Write("a\"b\n", "k\"");
                w.Write(3, "i");
                w.WriteKey("arr");
                using (w.WriteArray())
                {
                    w.Write(true);
                    w.WriteNull();
                    // Two default floats are written as [0,0], and a null TypedArray as null.
                    w.Write((TypedArray)new FloatArray(2), null);
                    w.Write((TypedArray)null);
                }
                w.Write(0.5, "d");
            }
            Assert.Equal("{\"k\\\"\":\"a\\\"b\\n\",\"i\":3,\"arr\":[true,null,[0,0],null],\"d\":0.5}", sw.ToString());

            // values left unread are stepped over; the reader checks types and syntax
            var r = new JsonTextReader(new StringReader(" {\"skip\": {\"a\": [1, {\"b\": 2}]}, \"n\": 12, \"s\": \"x\"} "));
            var seen = new List<string>();
            foreach (var kv in r.ReadObject())
            {
                seen.Add(kv.Key);
                if (kv.Key == "n")
                {
                    Assert.Equal(JsonValueType.Number, kv.Value);
                    Assert.True(r.IsInteger());
                    // The failed string read does not consume the number, since ReadInt64
                    // afterwards still returns 12.
                    Assert.Throws<StreamingJsonTempException>(() => r.ReadString(true));
                    Assert.Equal(12L, r.ReadInt64());
                }
            }
            Assert.Equal(new[] { "skip", "n", "s" }, seen);
            r = new JsonTextReader(new StringReader("[1.5, \"abc\"]"));
            // ReadInt32 refuses 1.5 instead of truncating it.
            Assert.Throws<StreamingJsonTempException>(() => { foreach (var t in r.ReadArray()) r.ReadInt32(); });
            r = new JsonTextReader(new StringReader("\"abc\""));
            Assert.Throws<StreamingJsonTempException>(() => r.ReadString(true, 4, 4));
            // A trailing comma and a missing colon are syntax errors. A stray ] at the start
            // throws the streaming exception instead.
            Assert.Throws<InvalidJsonException>(() => JsonValue.FromReader(new JsonTextReader(new StringReader("[1,]"))));
            Assert.Throws<InvalidJsonException>(() => JsonValue.FromReader(new JsonTextReader(new StringReader("{\"a\" 1}"))));
            Assert.Throws<StreamingJsonTempException>(() => JsonValue.FromReader(new JsonTextReader(new StringReader("]"))));
        }

        [Fact]
        public void HexDoubleAndFloatKeepBits()
        {
            // -0.0 equals 0.0 under ==, and a NaN equals nothing, so every check compares
            // DoubleToInt64Bits. This NaN also carries extra payload bits that must survive.
            double nanPayload = BitConverter.Int64BitsToDouble(0x7FF8000000000123);
            foreach (double d in new[] { Math.PI, -0.0, double.Epsilon, nanPayload, double.MaxValue })
            {
                var doc = JsonValue.List;
                doc.Add(new JsonHexDouble(d).ToJson());
                var parsed = Json.Parse(Json.Stringify(doc))[0];
                // The JsonValue path: hex text inside a list, then Create<JsonHexDouble> on the
                // parsed element.
                Assert.Equal(BitConverter.DoubleToInt64Bits(d), BitConverter.DoubleToInt64Bits(JsonValue.Create<JsonHexDouble>(parsed).Value));

                var sw = new StringWriter();
                new JsonHexDouble(d).WriteJson(new JsonTextWriter(sw));
                var fromReader = new JsonHexDouble(new JsonTextReader(new StringReader(sw.ToString())));
                Assert.Equal(BitConverter.DoubleToInt64Bits(d), BitConverter.DoubleToInt64Bits(fromReader));
            }
            // -0.0 has only its top bit set, and that byte, 80, comes last, so bytes are written
            // lowest first.
            Assert.Equal("0000000000000080", JsonHexDouble.ToHex(-0.0));
            foreach (float f in new[] { 1.1f, -0f, float.NaN, float.MinValue })
            {
                var json = Json.Parse("[" + new JsonHexFloat(f).ToJson().ToString(true) + "]")[0];
                // IMappable<T> supplies ObjectFromJson from FromJson
                var back = (JsonHexFloat)((IMappable)default(JsonHexFloat)).ObjectFromJson(json);
                // SingleToInt32Bits compares bits, so -0f and NaN are checked exactly.
                Assert.Equal(BitConverter.SingleToInt32Bits(f), BitConverter.SingleToInt32Bits(back));
                var sw = new StringWriter();
                new JsonHexFloat(f).WriteJson(new JsonTextWriter(sw));
                Assert.Equal(BitConverter.SingleToInt32Bits(f), BitConverter.SingleToInt32Bits(new JsonHexFloat(new JsonTextReader(new StringReader(sw.ToString())))));
            }
            // G is not a hex digit, so parsing throws JsonValidationException.
            Assert.Throws<JsonValidationException>(() => JsonHexDouble.Parse("00000000000000G0"));
            // A number where hex text is expected is refused.
            Assert.Throws<JsonValidationException>(() => new JsonHexFloat().FromJson(new JsonValue(1)));
            // Four hex digits are refused for a float by the reading constructor.
            Assert.Throws<StreamingJsonTempException>(() => new JsonHexFloat(new JsonTextReader(new StringReader("\"0000\""))));
        }
    }
}
