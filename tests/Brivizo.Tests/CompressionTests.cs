/*
 * Tests the GZip helpers, their resumable jobs and the LZString encodings by packing data and
 * checking that unpacking gives the same bytes or text back. Sample builds repeatable input, so
 * sizes and progress steps are the same on each run. The resumable test takes one job from
 * BeginDeflate through Tick to its result, then feeds that result to BeginInflate, with one finish
 * counter shared by both.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Brivizo.Compression;
using Brivizo.Text;
using Xunit;

namespace Brivizo.Tests
{
    public class CompressionTests
    {
        /// <summary>
        /// Six of every seven bytes cycle through 'a' to 'm', and every seventh (index 0, 7, 14,
        /// ...) comes from a Random seeded with 5. The data therefore compresses, but not
        /// trivially, and is the same on each run.
        /// </summary>
        static BinaryData Sample(int length)
        {
            var data = new BinaryData(length);
            var rng = new Random(5);
            for (int i = 0; i < length; i++)
            {
                data[i] = (byte)(i % 7 == 0 ? rng.Next(256) : 'a' + i % 13);
            }
            return data;
        }

        [Fact]
        public void DeflateThenInflateGivesInputBack()
        {
            var input = Sample(40000);
            foreach (var level in new[] { GZip.CompressionLevel.None, GZip.CompressionLevel.Fast, GZip.CompressionLevel.Optimal })
            {
                var packed = GZip.Deflate(input, level);
                Assert.True(GZip.IsGZip(packed));
                Assert.Equal(input.Data, GZip.Inflate(packed).Data);
                // Output at level None may not be smaller, so size is checked only for the
                // compressing levels.
                if (level != GZip.CompressionLevel.None)
                {
                    Assert.True(packed.Length < input.Length);
                }
            }

            // A slice of the input, and compressed data placed inside a larger buffer.
            var slice = GZip.Deflate(input, GZip.CompressionLevel.Fast, 100, 20000);
            Assert.Equal(input.Data[100..20100], GZip.Inflate(slice).Data);
            var framed = new BinaryData(slice.Length + 5);
            BinaryData.BlockCopy(slice, 0, framed, 3, slice.Length);
            // The gzip header sits at offset 3 of framed, so a check at 0 fails and one at 3
            // passes. Length and Inflate take the same offset and the slice's length.
            Assert.False(GZip.IsGZip(framed));
            Assert.True(GZip.IsGZip(framed, 3));
            Assert.Equal(20000, GZip.GetUncompressedLength(framed, 3, slice.Length));
            Assert.Equal(input.Data[100..20100], GZip.Inflate(framed, 3, slice.Length).Data);
        }

        [Fact]
        public void GetUncompressedLengthWithDefaultLength()
        {
            var packed = GZip.Deflate(Sample(1234));
            Assert.Equal(1234, GZip.GetUncompressedLength(packed));
            // Data without a gzip header gives -1 instead of throwing.
            Assert.Equal(-1, GZip.GetUncompressedLength(UTF8.ToBinaryData("not gzip")));
        }

        [Fact]
        public void ResumableStepwise()
        {
            var input = Sample(100000);
            var deflate = GZip.BeginDeflate(input);
            int finished = 0;
            deflate.OnFinish += r => finished++;
            var progress = new List<int>();
            // Tick returns true after the step that reaches 100, so that value is recorded, and
            // the next call returns false.
            while (deflate.Tick())
            {
                progress.Add(deflate.Value.Progress);
            }
            Assert.True(deflate.Done);
            Assert.Equal(1, finished);
            // Seven equal steps give truncated percentages of k × 100 / 7: 14.28 gives 14 and
            // 57.14 gives 57.
            Assert.Equal(new[] { 14, 28, 42, 57, 71, 85, 100 }, progress);

            // RunUntil stops at the time limit after at least one step, then Run finishes the job.
            var inflate = GZip.BeginInflate(deflate.Value.Result);
            inflate.OnFinish += r => finished++;
            int ticks = 0;
            // A one-tick limit stops after the first step. The callback never ran, so ticks stays
            // 0, and progress sits strictly between 0 and 100.
            inflate.RunUntil(TimeSpan.FromTicks(1), r => ticks++);
            Assert.False(inflate.Done);
            Assert.Equal(0, ticks);
            int last = inflate.Value.Progress;
            Assert.InRange(last, 1, 99);
            // Progress never falls from one callback to the next.
            inflate.Run(r =>
            {
                Assert.True(inflate.Value.Progress >= last);
                last = inflate.Value.Progress;
            });
            Assert.True(inflate.Done);
            Assert.Equal(100, inflate.Value.Progress);
            // The counter is shared, so the deflate finish and the inflate finish give 2.
            Assert.Equal(2, finished);
            Assert.Equal(input.Data, inflate.Value.Result.Data);

            // Reset mid-run starts the job again from the beginning.
            var again = GZip.BeginInflate(deflate.Value.Result);
            // After one step, Reset and Run start again from the first byte and still give the
            // whole input.
            again.Tick();
            again.Reset();
            again.Run(null);
            Assert.Equal(input.Data, again.Value.Result?.Data);

            var data = Sample(50000);
            var job = GZip.BeginDeflate(data);
            int jobFinished = 0;
            job.OnFinish += r => jobFinished++;
            job.Tick();
            job.Reset();
            job.Run(null);
            Assert.True(job.Done);
            // The handler added before Reset is still attached and fires once, for the finish
            // after the reset.
            Assert.Equal(1, jobFinished);
            Assert.Equal(data.Data, GZip.Inflate(job.Value.Result).Data);
        }

        [Fact]
        public void LZStringRoundTrips()
        {
            foreach (var text in new[] { "Hello, world!", "Grüße, 日本語 ✓ 🎲", "" })
            {
                // Each encoding pair round-trips ASCII, accented and CJK text, a symbol, an emoji
                // made of a surrogate pair, and the empty string.
                Assert.Equal(text, LZString.Decompress(LZString.Compress(text)));
                Assert.Equal(text, LZString.DecompressFromUTF16(LZString.CompressToUTF16(text)));
                Assert.Equal(text, LZString.DecompressFromBase64(LZString.CompressToBase64(text)));
                Assert.Equal(text, LZString.DecompressFromEncodedURIComponent(LZString.CompressToEncodedURIComponent(text)));
                Assert.Equal(text, LZString.DecompressFromBinary(LZString.CompressToBinary(text)));
            }

            var sb = new StringBuilder();
            for (int i = 0; i < 200; i++)
            {
                sb.Append("the same words again and again; ");
            }
            var longText = sb.ToString();
            // The text repeats one 32-char phrase 200 times, 6400 chars in all. Compress must stay
            // under 640 chars, and the Base64 and binary forms under 1280 units.
            Assert.True(LZString.Compress(longText).Length < longText.Length / 10);
            Assert.True(LZString.CompressToBase64(longText).Length < longText.Length / 5);
            Assert.True(LZString.CompressToBinary(longText).Length < longText.Length / 5);
        }
    }
}
