/*
 * Checks the containers behind JSON arrays and objects and the StringBuilder append helpers. The
 * containers are the sparse FlexibleList, the ReflectableList and ReflectableDict wrappers, and
 * the typed arrays that JArray wraps. In FlexibleList, Count is the highest index plus one, while
 * enumeration visits only filled slots. Later asserts in that test rely on the index shifts made
 * before them. The typed-array test shows a JArray sharing storage with its IntArray, so a change
 * made through one is seen through the other.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Brivizo.Collections;
using Xunit;

namespace Brivizo.Tests
{
    public class JsonContainersTests
    {
        [Fact]
        public void FlexibleListSparseIndexes()
        {
            // Setting index 5 on a two-item list leaves slots 2 to 4 empty. Count becomes 6,
            // enumeration yields 3 items, and ToArray pads the gaps with null.
            var l = new FlexibleList<string> { "a", "b" };
            l[5] = "f";
            Assert.Equal(6, l.Count);
            Assert.Equal(new[] { "a", "b", "f" }, l); // gaps skipped
            Assert.Equal(new[] { "a", "b", null, null, null, "f" }, l.ToArray()); // CopyTo keeps them
            Assert.Equal(new[] { 0, 1, 5 }, l.Indices);
            // An empty slot is neither contained nor readable: the indexer throws
            // ArgumentException instead of returning a default.
            Assert.False(l.ContainsIndex(3) || l.TryGetValue(3, out _));
            Assert.Throws<ArgumentException>(() => l[3]);

            // Indices go from 0,1,5 to 0,1,2,6: x takes index 1, b moves to 2 and f to 6.
            l.Insert(1, "x");           // shifts b and f right
            Assert.Equal(new[] { 0, 1, 2, 6 }, l.Indices);
            l.Add("g");                 // after the highest index
            Assert.Equal(7, l.IndexOf("g"));
            l.RemoveAt(4);              // an empty slot: later items still move left
            // Removing slot 4 moves f from 6 to 5 and g from 7 to 6.
            Assert.Equal("f", l[5]);
            // Removing x by value shifts b, f and g down one more, giving the pairs a:0, b:1, f:4,
            // g:5.
            Assert.True(l.Remove("x"));
            Assert.Equal(new[] { "a:0", "b:1", "f:4", "g:5" }, l.Pairs.Select(p => p.Value + ":" + p.Key));
            Assert.Throws<ArgumentOutOfRangeException>(() => l.Insert(-1, "n"));

            // A JSON list is sparse too. Setting index 2 writes two nulls before the 1, and Get on
            // a gap returns JsonValue.Null.
            var j = JsonValue.List;
            j[2] = 1;
            Assert.Equal("[null,null,1]", j.ToString(true));
            Assert.Equal(JsonValue.Null, j.Get(0));
        }

        [Fact]
        public void ReflectableListAndDict()
        {
            // Trace: [1,2,3], then Insert 9 gives [9,1,2,3], Remove(2) removes the value 2 giving
            // [9,1,3], and setting [1] gives [9,7,3].
            var l = new ReflectableList<int>(new[] { 1, 2, 3 });
            l.Insert(0, 9);
            l.Remove(2);
            l[1] = 7;
            Assert.Equal(new[] { 9, 7, 3 }, l.Cast<int>());
            // The object-taking Add returns the new index, 3. It returns -1 for a value of the
            // wrong type, and also for null on an int list.
            Assert.Equal(3, l.Add((object)4));
            Assert.Equal(-1, l.Add((object)"no"));
            Assert.True(l.Contains(4) && l.IndexOf(3) == 2);
            // The list casts to FlexibleList<int>, whose ToArray shows the same four items.
            var fl = (FlexibleList<int>)l;
            Assert.Equal(new[] { 9, 7, 3, 4 }, fl.ToArray());
            Assert.Equal(-1, l.Add((object)null));
            IList s = new ReflectableList<string> { "a", "b" };  // null through the non-generic interface
            // A reference element type takes null, and Add returns index 2. Trace: [a,b,null],
            // insert at 0 gives [null,a,b,null], setting [1] gives [null,null,b,null], and
            // Remove(null) drops the first null, leaving [null,b,null].
            Assert.Equal(2, s.Add(null));
            s.Insert(0, null);
            s[1] = null;
            s.Remove(null);
            Assert.True(s.Contains(null) && s.IndexOf(null) == 0);
            Assert.Equal(new[] { null, "b", null }, s.Cast<string>());

            var d = new ReflectableDict<string, int> { { "a", 1 } };
            d["b"] = 2;
            // Add refuses a key that already exists, while the indexer set above adds b without
            // complaint.
            Assert.Throws<ArgumentException>(() => d.Add("a", 5));
            Assert.True(d.ContainsKey("b") && d.TryGetValue("a", out int a) && a == 1);
            // The second Remove returns false because the key is already gone.
            Assert.True(d.Remove("a") && !d.Remove("a"));
            Assert.Equal(new[] { "b=2" }, d.Select(p => p.Key + "=" + p.Value));
            // A JObject built from a dictionary writes its entries as a compact object.
            var o = new JObject(new Dictionary<string, JsonValue> { { "k", 1 } });
            Assert.Equal("{\"k\":1}", o.ToString(true));
        }

        [Fact]
        public void TypedArrays()
        {
            // A new IntArray is zero-filled, so the unset index 1 reads 0.
            var ia = new IntArray(3);
            ia[0] = -5; ia[2] = 40;
            var v = new JArray(ia);
            Assert.Equal(3, v.Count);
            Assert.Equal(JArrayType.Int32, v.ArrayType);
            Assert.Equal(new[] { -5.0, 0, 40 }, v.Values.Select(x => (double)x));
            Assert.Equal("[-5,0,40]", v.ToString(true));
            ((int[])ia.UnderlyingObject)[1] = 3;  // the live backing array
            Assert.Equal(3, ia[1]);
            // The JArray view refuses element assignment through its indexer.
            Assert.Throws<JsonIndexException>(() => v[0] = 1);

            // Resize(4, true) keeps the old values and zero-fills the new slot, giving -5, 3, 40,
            // 0.
            ia.Resize(4, true);
            Assert.Equal(new object[] { -5, 3, 40, 0 }, Enumerable.Range(0, 4).Select(ia.GetValue));
            // Clearing the JArray empties the wrapped IntArray as well.
            v.Clear();
            Assert.Equal(0, ia.Length);

            var f = new FloatArray(1);
            f[0] = 0.1f;
            // 0.1f is written as 0.1, not as the longer digits of its double widening.
            Assert.Equal("0.1", new JArray(f).ToString(true).Trim('[', ']'));
            // A UShortArray is not accepted by JArray and throws a conversion exception.
            Assert.Throws<JsonTypeConversionException>(() => new JArray(new UShortArray(1)));
            // BinaryData is wrapped as an unsigned 8-bit array and indexes like any other array.
            var bytes = new JArray(new BinaryData(new byte[] { 1, 2 }));
            Assert.True(bytes.IsUInt8Array);
            Assert.Equal(2, (int)bytes[1]);
        }

        [Fact]
        public void StringBuilderAppends()
        {
            var sb = new StringBuilder();
            // The values cover a single digit, byte boundaries, negatives and int.MinValue, whose
            // magnitude has no positive int. Each result must match ToString.
            foreach (int i in new[] { 0, 7, 255, 256, 1205, 100000, -1, -1205, int.MinValue, int.MaxValue })
            {
                sb.Clear(); sb.AppendNonAlloc(i);
                Assert.Equal(i.ToString(), sb.ToString());
            }
            foreach (long i in new[] { 1000000L, -9000000000L, long.MinValue, long.MaxValue })
            {
                sb.Clear(); sb.AppendNonAlloc(i);
                Assert.Equal(i.ToString(), sb.ToString());
            }
            // The unsigned overloads must handle the full 32-bit and 64-bit maxima without turning
            // them negative.
            sb.Clear(); sb.AppendNonAlloc(uint.MaxValue); sb.Append(','); sb.AppendNonAlloc(ulong.MaxValue);
            Assert.Equal("4294967295,18446744073709551615", sb.ToString());

            var ba = new ByteArray(3);
            ba[0] = 0x0A; ba[1] = 0xFF; ba[2] = 0x10;
            sb.Clear();
            sb.AppendHex((byte)0x0A);
            // Two uppercase digits per byte: 0A, then bytes 1 and 2 of ba (FF10), then C301, then
            // 9B. AppendChars then adds only the '?' at index 1.
            sb.AppendHex(ba, 1, 2);
            sb.AppendHex(new byte[] { 0xC3, 0x01 }, 0, 2);
            sb.AppendHex(new BinaryData(new byte[] { 0x9B }), 0, 1);
            sb.AppendChars(new[] { '!', '?' }, 1, 1);
            Assert.Equal("0AFF10C3019B?", sb.ToString());
            // A start of 3 on a 3-byte array, or start 1 with count 3 (ending at 4), runs past the
            // end and throws.
            Assert.Throws<ArgumentOutOfRangeException>(() => sb.AppendHex(ba, 3, 1));
            Assert.Throws<ArgumentOutOfRangeException>(() => sb.AppendHex(ba, 1, 3));
        }
    }
}
