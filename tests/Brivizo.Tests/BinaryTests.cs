/*
 * Checks the binary reader and writer classes by writing one fixed sequence of values and reading
 * it back in both byte orders. It runs over BinaryStream, MemoryStream and a gzip stream that
 * cannot seek. WriteAll and ReadAll must stay in step: ReadAll expects exactly the values, order
 * and per-call byte orders that WriteAll writes, so a change to one needs the same change to the
 * other. Further tests pin BinConverter byte layouts for each width and order, the UTF8 and ASCII
 * helpers with their BOM and non-ASCII handling, and MD5 digests of known inputs.
 */
using System;
using System.IO;
using System.IO.Compression;
using Brivizo.Text;
using Xunit;

#pragma warning disable CS0618 // BinDataWriter, BinDataReader and StreamExtensions are marked obsolete

namespace Brivizo.Tests
{
    public class BinaryTests
    {
        /// <summary>
        /// Offsets follow from the widths: the byte is at 0, the sbyte at 1, the bool at 2, the
        /// Int16 at 3 and 4, the UInt16 at 5 and 6 and the Int32 at 7 to 10, which the round-trip
        /// test reads back by index. Only some calls name an Endian; the rest take the writer's
        /// default order. The last call writes only 8 and 9, the two bytes from offset 1 of the
        /// array.
        /// </summary>
        static void WriteAll(IBinaryWriter w)
        {
            w.WriteByte(200);
            w.WriteSByte(-5);
            w.WriteBool(true);
            w.WriteInt16(-2);
            w.WriteUInt16(65000, Endian.Little);
            w.WriteInt32(0x01020304);
            w.WriteUInt32(4000000000, Endian.Little);
            w.WriteSingle(1.5f);
            w.WriteDouble(-2.25, Endian.Little);
            w.WriteString(null, true);
            w.WriteString("");
            w.WriteString("héllo ✓");
            w.Write(new byte[] { 7, 8, 9 }, 1, 2);
        }

        /// <summary>
        /// ReadData at the end of the data gives an empty result of length 0 instead of throwing,
        /// while a fixed-width read that runs short, as at the end of the round-trip test, throws
        /// EndOfStreamException.
        /// </summary>
        static void ReadAll(IBinaryReader r)
        {
            Assert.Equal(200, r.ReadByte());
            Assert.Equal(-5, r.ReadSByte());
            Assert.True(r.ReadBool());
            Assert.Equal(-2, r.ReadInt16());
            Assert.Equal(65000, r.ReadUInt16(Endian.Little));
            Assert.Equal(0x01020304, r.ReadInt32());
            Assert.Equal(4000000000u, r.ReadUInt32(Endian.Little));
            Assert.Equal(1.5f, r.ReadSingle());
            Assert.Equal(-2.25, r.ReadDouble(Endian.Little));
            Assert.Null(r.ReadString(true));
            Assert.Equal("", r.ReadString());
            Assert.Equal("héllo ✓", r.ReadString());
            Assert.Equal(new byte[] { 8, 9 }, r.ReadData(2).Data);
            Assert.Equal(0, r.ReadData(5).Length);
        }

        [Fact]
        public void BinDataWriterAndReaderRoundTrip()
        {
            foreach (var endian in new[] { Endian.Little, Endian.Big })
            {
                var stream = new BinaryStream();
                using (var w = new BinDataWriter(stream, endian, true))
                {
                    WriteAll(w);
                }
                // The default order decides the layout of the values written without one.
                var bytes = stream.ToBinary();
                // Int32 0x01020304 starts at offset 7: big-endian puts 0x01 there and 0x04 at
                // offset 10, little-endian the reverse.
                Assert.Equal(endian == Endian.Big ? 0x01 : 0x04, bytes[7]);
                Assert.Equal(endian == Endian.Big ? 0x04 : 0x01, bytes[10]);

                // The stream is read back after the writer is disposed, so the test relies on
                // disposal leaving it usable.
                stream.Seek(0, SeekOrigin.Begin);
                using (var r = new BinDataReader(stream, endian, true))
                {
                    ReadAll(r);

                    // Seek back to the Int16 and Skip over it to the UInt16.
                    stream.SeekTo(3, SeekOrigin.Begin);
                    r.Skip(2);
                    Assert.Equal(65000, r.ReadUInt16(Endian.Little));
                    // One byte before the end is too few for a two-byte Int16, so the read throws.
                    stream.Seek(-1, SeekOrigin.End);
                    Assert.Throws<EndOfStreamException>(() => r.ReadInt16());
                }
                // After the reader is disposed the stream still seeks, and a target before the
                // start throws SeekException.
                Assert.Throws<SeekException>(() => stream.SeekTo(-1, SeekOrigin.Begin));
            }
        }

        [Fact]
        public void ReaderAndWriterErrors()
        {
            var stream = new BinaryStream();
            var w = new BinDataStreamWriter(stream, Endian.Little, true);
            // The first read below expects the null written next, so this failed call must add
            // nothing to the stream.
            Assert.Throws<ArgumentNullException>(() => w.WriteString(null));
            w.WriteString(null, true);
            w.WriteInt32(-7);
            w.Dispose();
            // A write after Dispose throws rather than reaching the stream.
            Assert.Throws<ObjectDisposedException>(() => w.WriteInt32(1));

            stream.Position = 0;
            var r = new BinDataStreamReader(stream, Endian.Little, true);
            // A null string where none is allowed, and a length below -1.
            Assert.Throws<InvalidFormatException>(() => r.ReadString());
            Assert.Throws<InvalidFormatException>(() => r.ReadString(true));
            r.Dispose();
            Assert.Throws<ObjectDisposedException>(() => r.ReadByte());
        }

        [Fact]
        public void StreamWriterAndReaderOverStreams()
        {
            foreach (var endian in new[] { Endian.Little, Endian.Big })
            {
                // Each pass makes a new stream, and BinaryStream is used here only through the
                // plain Stream type.
                foreach (Stream stream in new Stream[] { new MemoryStream(), new BinaryStream() })
                {
                    using (var w = new BinDataStreamWriter(stream, endian, true))
                    {
                        WriteAll(w);
                    }
                    stream.Position = 0;
                    using (var r = new BinDataStreamReader(stream, endian, true))
                    {
                        ReadAll(r);
                        stream.Position = 0;
                        // Skip(3) passes the byte, sbyte and bool and lands on the Int16 at offset
                        // 3.
                        r.Skip(3);
                        Assert.Equal(-2, r.ReadInt16());
                    }

                    // The whole stream as BinaryData, whatever its position.
                    var data = stream.ToBinaryData();
                    // The length matches the stream; the first byte is the 200 written first and
                    // the last is the 9 from the final two-byte slice.
                    Assert.Equal(stream.Length, data.Length);
                    Assert.Equal(200, data[0]);
                    Assert.Equal(9, data[data.Length - 1]);
                }
            }

            // A stream that can't seek: Skip reads past the bytes, ToBinaryData reads to the end.
            var text = UTF8.ToBinaryData("skip me, then the rest");
            var packed = Compression.GZip.Deflate(text);
            using (var r = new BinDataStreamReader(new GZipStream(new MemoryStream(packed.Data), CompressionMode.Decompress), Endian.Little))
            {
                // Skip(9) passes "skip me, " (nine chars, one UTF-8 byte each), so the next byte
                // is the t of "then".
                r.Skip(9);
                Assert.Equal((byte)'t', r.ReadByte());
            }
            // A fresh gzip stream is needed because the one above was partly read and disposed;
            // this one is read from its start to the end and gives the whole text back.
            var all = new GZipStream(new MemoryStream(packed.Data), CompressionMode.Decompress).ToBinaryData();
            Assert.Equal(text.Data, all.Data);

            // StreamExtensions.WriteBinaryData buffers for a plain stream.
            var ms = new MemoryStream();
            // The callback writes only the first four bytes of the text, which end up in the
            // MemoryStream as "skip".
            ms.WriteBinaryData(s => s.WriteBinary(text, 0, 4));
            Assert.Equal("skip", UTF8.FromBinaryData(new BinaryData(ms.ToArray())));
        }

        [Fact]
        public void BinConverterWidthsAndOrders()
        {
            // Without an order, as for the char, the ulong and the Int32 read further down, the
            // expected bytes are little-endian.
            Assert.Equal(new byte[] { 0x12, 0x34 }, BinConverter.GetBytes((short)0x1234, Endian.Big));
            Assert.Equal(new byte[] { 0x34, 0x12 }, BinConverter.GetBytes((short)0x1234, Endian.Little));
            Assert.Equal(new byte[] { 0xFF, 0xFE }, BinConverter.GetBytes((ushort)0xFFFE, Endian.Big));
            Assert.Equal(new byte[] { 0x41, 0 }, BinConverter.GetBytes('A'));
            Assert.Equal(new byte[] { 1 }, BinConverter.GetBytes(true));
            Assert.Equal(new byte[] { 1, 2, 3, 4 }, BinConverter.GetBytes(0x01020304, Endian.Big));
            Assert.Equal(new byte[] { 4, 3, 2, 1 }, BinConverter.GetBytes(0x01020304u, Endian.Little));
            Assert.Equal(new byte[] { 1, 2, 3, 4, 5, 6, 7, 8 }, BinConverter.GetBytes(0x0102030405060708L, Endian.Big));
            Assert.Equal(new byte[] { 8, 7, 6, 5, 4, 3, 2, 1 }, BinConverter.GetBytes(0x0102030405060708UL));
            // 1.0f is 0x3F800000 as an IEEE 754 single and 1.0 is 0x3FF0000000000000 as a double,
            // here written in big and in little order.
            Assert.Equal(new byte[] { 0x3F, 0x80, 0, 0 }, BinConverter.GetBytes(1.0f, Endian.Big));
            Assert.Equal(new byte[] { 0, 0, 0, 0, 0, 0, 0xF0, 0x3F }, BinConverter.GetBytes(1.0, Endian.Little));
            // Endian.System matches BitConverter, which uses the machine's own order.
            Assert.Equal(BitConverter.GetBytes(-3.5), BinConverter.GetBytes(-3.5, Endian.System));

            // b holds FF FE 00 01 at offsets 0 to 3 and the double 1.0 big-endian from offset 4,
            // so the reads below view the same bytes at several widths and orders.
            var b = new byte[] { 0xFF, 0xFE, 0x00, 0x01, 0x3F, 0xF0, 0, 0, 0, 0, 0, 0 };
            Assert.Equal(-2, BinConverter.ToInt16(b, 0, Endian.Big));
            Assert.Equal(0xFEFF, BinConverter.ToUInt16(b, 0, Endian.Little));
            Assert.Equal(0xFFFE0001u, BinConverter.ToUInt32(b, 0, Endian.Big));
            Assert.Equal(0x0100FEFF, BinConverter.ToInt32(b, 0));
            Assert.Equal(0xFFFE00013FF00000UL, BinConverter.ToUInt64(b, 0, Endian.Big));
            Assert.Equal(-1L, BinConverter.ToInt64(new byte[] { 255, 255, 255, 255, 255, 255, 255, 255 }, 0, Endian.Little));
            Assert.Equal(1.0, BinConverter.ToDouble(b, 4, Endian.Big));
            // The first four bytes of that double, 3F F0 00 00, read as a big-endian float:
            // exponent 127 gives 2^0 and the fraction 0x700000 / 0x800000 = 0.875, so 1.875.
            Assert.Equal(1.875f, BinConverter.ToSingle(b, 4, Endian.Big));
            // Byte 3 holds 1, which reads as true.
            Assert.True(BinConverter.ToBoolean(b, 3));

            // WriteBytes writes in place and refuses a value that runs past the end.
            var dest = new BinaryData(4);
            // -2.0f big-endian is C0 00 00 00; the short written next at offset 2 in little order
            // replaces the last two bytes with 02 01.
            BinConverter.WriteBytes(dest, 0, -2.0f, Endian.Big);
            Assert.Equal(-2.0f, dest.ReadSingle(0, Endian.Big));
            BinConverter.WriteBytes(dest, 2, (short)0x0102, Endian.Little);
            Assert.Equal(new byte[] { 0xC0, 0, 2, 1 }, dest.Data);
            // A short at offset 3 needs bytes 3 and 4 of a four-byte buffer, and the Int32 1 at
            // offset 1 needs bytes 1 to 4; each runs one byte past the end.
            Assert.Throws<ArgumentOutOfRangeException>(() => BinConverter.WriteBytes(dest, 3, (short)1));
            Assert.Throws<ArgumentOutOfRangeException>(() => BinConverter.WriteBytes(dest.Data, 1, 1));
        }

        [Fact]
        public void TextEncodingsAndMD5()
        {
            // In UTF-8, a takes one byte, é two and € three, so é is bytes 1 and 2.
            var utf = UTF8.ToBinaryData("aé€");
            Assert.Equal(new byte[] { 0x61, 0xC3, 0xA9, 0xE2, 0x82, 0xAC }, utf.Data);
            Assert.Equal("é", UTF8.FromBinaryData(utf, 1, 2));
            var bom = new BinaryData(new byte[] { 0xEF, 0xBB, 0xBF, 0x61 });
            // By default the UTF-8 byte-order mark is skipped; with false it is kept as U+FEFF.
            Assert.Equal("a", UTF8.FromBinaryData(bom));
            Assert.Equal("\uFEFFa", UTF8.FromBinaryData(bom, false));

            // A char outside ASCII becomes '?' by default. With removeExtended it is dropped, yet
            // the output keeps the input's length and ends in a zero byte.
            Assert.Equal(new byte[] { 0x41, 0x3F, 0x42 }, ASCII.ToBinaryData("AéB").Data);
            Assert.Equal(new byte[] { 0x41, 0x42, 0 }, ASCII.ToBinaryData("AéB", removeExtended: true).Data);
            Assert.Equal(new byte[] { 0x42, 0x43 }, ASCII.ToBinaryData("ABCD", 1, 2).Data);
            var raw = new BinaryData(new byte[] { 0x41, 0xC3, 0x42 });
            // When reading, byte 0xC3 becomes '?' or is dropped; bytes 0 and 1 alone give just "A"
            // once it is dropped.
            Assert.Equal("A?B", ASCII.FromBinaryData(raw));
            Assert.Equal("AB", ASCII.FromBinaryData(raw, removeExtended: true));
            Assert.Equal("A", ASCII.FromBinaryData(raw, 0, 2, true));

            // These are the known digests of the empty string, "abc" and the quick brown fox
            // sentence, as lowercase hex. GetBinary gives the same digest as raw bytes, so its
            // first byte is 0x9e.
            Assert.Equal("d41d8cd98f00b204e9800998ecf8427e", MD5.Hash(""));
            Assert.Equal("900150983cd24fb0d6963f7d28e17f72", MD5.Hash("abc"));
            var fox = UTF8.ToBinaryData("The quick brown fox jumps over the lazy dog");
            Assert.Equal("9e107d9d372bb6826bd81d3542a419d6", MD5.Hash(fox));
            Assert.Equal(0x9e, MD5.GetBinary(fox)[0]);
        }
    }
}
