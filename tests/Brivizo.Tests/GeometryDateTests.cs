/*
 * Checks Point, PointF, Size, SizeF and UtcDate for equality, conversions, two JSON paths, date
 * parsing and date arithmetic. ToJson and FromJson cover the JsonValue tree path. Write and Read
 * cover the streaming path: Write sends a value's streaming output into a string, and Read wraps
 * text in a JsonTextReader for the reading constructors. So Read(Write(x)) round-trips x through
 * the streaming API. The tests share no mutable state.
 */
using System;
using System.IO;
using Brivizo.Serialization;
using Brivizo.Serialization.Streaming;
using Xunit;

namespace Brivizo.Tests
{
    public class GeometryDateTests
    {
        /// <summary>
        /// Sends the value's WriteJson output into a StringWriter and returns the exact JSON text
        /// that the type emits. Other tests compare that text directly or feed it back through
        /// Read.
        /// </summary>
        static string Write(IJsonStreamWriter value)
        {
            var text = new StringWriter();
            value.WriteJson(new JsonTextWriter(text));
            return text.ToString();
        }

        /// <summary>
        /// Builds a fresh reader per call, so each reading constructor starts at the beginning of
        /// its own text.
        /// </summary>
        static IJsonReader Read(string json) => new JsonTextReader(new StringReader(json));

        [Fact]
        public void PointSizeSizeFEqualityAndConversions()
        {
            Assert.Equal(new Point(3, -4), new Point(3, -4));
            Assert.True(new Point(3, 4) != new Point(4, 3));
            // Equals(object) also compares the type, so a Size holding the same numbers is not
            // equal to a Point.
            Assert.False(new Point(3, 4).Equals((object)new Size(3, 4)));
            Assert.True(new Size(3, 4) == new Size(3, 4) && new Size(3, 4) != new Size(4, 3));
            Assert.True(new SizeF(1.5, 2) == new SizeF(1.5, 2) && new SizeF(1.5, 2) != new SizeF(1.5, 2.25));

            // Size widens to SizeF with no cast. The integer-producing conversions below need an
            // explicit cast.
            SizeF widened = new Size(3, 4);
            Assert.Equal(new SizeF(3, 4), widened);
            // Narrowing truncates toward zero rather than flooring: 2.7 becomes 2 and -1.9 becomes
            // -1, where a floor would give -2.
            Assert.Equal(new Size(2, -1), (Size)new SizeF(2.7, -1.9));
            Assert.Equal(new Size(2, -1), (Size)new PointF(2.7, -1.9));
            Assert.Equal(new Size(5, 6), (Size)new Point(5, 6));
            Assert.Equal(new Point(5, 6), (Point)new Size(5, 6));
            Assert.Equal(new Point(2, -1), (Point)new SizeF(2.7, -1.9));
            Assert.Equal(new SizeF(5, 6), (SizeF)new Point(5, 6));
            // Point also widens to PointF implicitly, and its coordinates read back as doubles.
            PointF pf = new Point(5, 6);
            Assert.Equal((5.0, 6.0), (pf.X, pf.Y));
            pf = (PointF)new SizeF(1.5, 2.5);
            Assert.Equal((1.5, 2.5), (pf.X, pf.Y));
        }

        [Fact]
        public void PointSizeSizeFJsonBothWays()
        {
            // JsonValue: ToJson, then FromJson, also through JSON text.
            var p = new Point(-7, 12);
            // FromJson is called on a default instance. The parsed point is its return value, not
            // the receiver.
            Assert.Equal(p, default(Point).FromJson(p.ToJson()));
            // Going through Stringify and Parse checks the JSON text form as well as the tree.
            Assert.Equal(p, default(Point).FromJson(Json.Parse(Json.Stringify(p.ToJson()))));
            Assert.Equal(new Size(640, 480), default(Size).FromJson(new Size(640, 480).ToJson()));
            Assert.Equal(new SizeF(1.25, -3.5), default(SizeF).FromJson(Json.Parse(Json.Stringify(new SizeF(1.25, -3.5).ToJson()))));
            // The non-generic IMappable route returns object, hence the cast. The keys it expects
            // are width and height.
            Assert.Equal(new Size(2, 3), (Size)((IMappable)default(Size)).ObjectFromJson(Json.Parse("{\"width\":2,\"height\":3}")));

            // Streaming writer and the IJsonReader constructors.
            Assert.Equal(p, new Point(Read(Write(p))));
            Assert.Equal(new Size(640, 480), new Size(Read(Write(new Size(640, 480)))));
            Assert.Equal(new SizeF(1.25, -3.5), new SizeF(Read(Write(new SizeF(1.25, -3.5)))));
            // Key order and surrounding whitespace do not matter: y before x still fills both
            // coordinates.
            Assert.Equal(new Point(1, 2), new Point(Read(" { \"y\" : 2, \"x\" : 1 } ")));
            Assert.Equal(new SizeF(2, 3), new SizeF(Read("{\"width\":2,\"height\":3}")));

            // Missing, unknown or wrongly typed keys are refused.
            Assert.Throws<StreamingJsonTempException>(() => new Point(Read("{\"x\":1}")));
            Assert.Throws<StreamingJsonTempException>(() => new Point(Read("{\"x\":1,\"y\":2,\"z\":3}")));
            // An array is refused even though it holds two numbers.
            Assert.Throws<StreamingJsonTempException>(() => new Point(Read("[1,2]")));
            // Size requires integers, so 1.5 fails. SizeF accepts numbers but refuses a quoted
            // one.
            Assert.Throws<StreamingJsonTempException>(() => new Size(Read("{\"width\":1.5,\"height\":2}")));
            Assert.Throws<StreamingJsonTempException>(() => new SizeF(Read("{\"width\":\"1\",\"height\":2}")));
            Assert.Throws<StreamingJsonTempException>(() => new SizeF(Read("{}")));
        }

        [Fact]
        public void UtcDateParseFormatAndCompare()
        {
            // The text includes milliseconds, matching the seven-argument constructor.
            var d = UtcDate.Parse("2024-03-05T10:20:30.123Z");
            Assert.Equal(new UtcDate(2024, 3, 5, 10, 20, 30, 123), d);
            Assert.Equal("2024-03-05T10:20:30.123Z", d.ToString());
            // ToUtcString writes the HTTP date form, with day name and month abbreviation and no
            // milliseconds. ToHttpDateString gives the same text.
            Assert.Equal("Tue, 05 Mar 2024 10:20:30 GMT", d.ToUtcString());
            Assert.Equal(d.ToUtcString(), d.ToHttpDateString());
            // An offset is converted to UTC; text without a zone counts as UTC.
            Assert.Equal(d, UtcDate.Parse("2024-03-05T12:20:30.123+02:00"));
            // Leading and trailing spaces are accepted, and a space can stand where the T goes.
            Assert.Equal(d, UtcDate.Parse(" 2024-03-05 10:20:30.123 "));

            // The HTTP date form, and the local form that ToLocalString writes.
            var whole = new UtcDate(2024, 3, 5, 10, 20, 30);
            // The HTTP form carries no milliseconds, so it is compared with a whole-second date.
            Assert.Equal(whole, UtcDate.Parse("Tue, 05 Mar 2024 10:20:30 GMT"));
            Assert.Equal(whole, UtcDate.Parse(whole.ToLocalString()));
            Assert.True(UtcDate.TryParse("Tue, 05 Mar 2024 10:20:30 GMT", out var parsed));
            Assert.Equal(whole, parsed);

            // A failed TryParse still sets the out value, and it equals new UtcDate(0).
            Assert.False(UtcDate.TryParse("not a date", out parsed));
            Assert.Equal(new UtcDate(0), parsed);
            // Month 13 and day 45 throw FormatException rather than rolling over into the next
            // year or month.
            Assert.Throws<FormatException>(() => UtcDate.Parse("2024-13-45"));

            // Arithmetic with TimeSpan and comparison.
            var later = d + TimeSpan.FromHours(36);
            // Adding 36 hours to 10:20:30.123 on the 5th crosses midnight: 10:20 plus 36 hours is
            // 22:20 on the 6th.
            Assert.Equal("2024-03-06T22:20:30.123Z", later.ToString());
            Assert.Equal(TimeSpan.FromHours(36), later - d);
            Assert.Equal(d, later - TimeSpan.FromHours(36));
            Assert.True(d < later && later > d && d <= d && d >= d && d != later);
            // CompareTo returns exactly -1 for an earlier date.
            Assert.Equal(-1, d.CompareTo(later));
            // The explicit conversion gives a DateTime with the same date, time and milliseconds.
            Assert.Equal(new DateTime(2024, 3, 5, 10, 20, 30, 123, DateTimeKind.Utc), (DateTime)d);
            // MsToUnixEpoch is the TotalMilliseconds value of midnight 1970-01-01, which links
            // this type's count to Unix time.
            Assert.Equal(UtcDate.MsToUnixEpoch, new UtcDate(1970, 1, 1).TotalMilliseconds);
        }

        [Fact]
        public void UtcDateJsonBothWays()
        {
            // 7 ms is written zero-padded, as .007 in the text below.
            var d = new UtcDate(1999, 12, 31, 23, 59, 58, 7);
            Assert.Equal(d, default(UtcDate).FromJson(d.ToJson()));
            // FromJson also accepts an object with a date key holding the ISO text.
            Assert.Equal(d, default(UtcDate).FromJson(Json.Parse("{\"date\":\"1999-12-31T23:59:58.007Z\"}")));

            // The streaming writer emits a bare string, not the object form.
            Assert.Equal("\"1999-12-31T23:59:58.007Z\"", Write(d));
            Assert.Equal(d, new UtcDate(Read(Write(d))));
            Assert.Equal(d, new UtcDate(Read("{\"date\":\"1999-12-31T23:59:58.007Z\"}")));
            // Reading accepts the bare string or the date-keyed object. An empty object, any other
            // key name and a number all fail.
            Assert.Throws<StreamingJsonTempException>(() => new UtcDate(Read("{}")));
            Assert.Throws<StreamingJsonTempException>(() => new UtcDate(Read("{\"when\":\"1999-12-31\"}")));
            Assert.Throws<StreamingJsonTempException>(() => new UtcDate(Read("12")));
        }
    }
}
