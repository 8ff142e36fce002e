using System;
using System.Collections.Generic;

namespace Brivizo.Compression
{
	/// <summary>
	/// GZip compression class.
	/// </summary>
	public class GZip : IResumable
	{
		/// <summary>
		/// Work done per resumable step. For example, 40000 bytes to deflate takes ceil(40000 /
		/// 16384) = 3 steps.
		/// </summary>
		const int maxChunkSize = 16 * 1024;

		BinaryData data;
		BinaryData result;
		Operation op;
		int offset;
		int length;
		int chunkCount;
		int end;
		int chunksProcessed;
		int progress;
		BinaryStream stream;
		BinaryStream outStream;
		System.IO.Compression.GZipStream gzip;
		IBinaryDataDotNet binDotNet;
		byte[] buffer;
		int dataLength;

		/// <summary>
		/// Gets the result. Returns null unless compression is complete.
		/// </summary>
		public BinaryData Result { get { return result; } }

		/// <summary>
		/// Gets the progress.
		/// </summary>
		public int Progress { get { return progress; } }

		/// <summary>
		/// Begins inflating the specified data.
		/// </summary>
		/// <param name="data">The data containing the GZip data.</param>
		/// <param name="offset">The offset within the array.</param>
		/// <param name="length">The amount of data to process.</param>
		/// <returns>A resumable object.</returns>
		public static Resumable<GZip> BeginInflate(BinaryData data, int offset = 0, int length = 0)
		{
			return new Resumable<GZip>(new GZip(Operation.Inflate, data, offset, length));
		}

		/// <summary>
		/// Begins deflating the specified data.
		/// </summary>
		/// <param name="data">The data containing the data to compress.</param>
		/// <param name="compression">The compression level to use.</param>
		/// <param name="offset">The offset.</param>
		/// <param name="length">The amount of data to process.</param>
		/// <returns>A resumable object.</returns>
		public static Resumable<GZip> BeginDeflate(BinaryData data, CompressionLevel compression = CompressionLevel.Optimal, int offset = 0, int length = 0)
		{
			return new Resumable<GZip>(new GZip(Operation.Deflate, data, offset, length) { Compression = compression });
		}

		/// <summary>
		/// Inflate the specified data.
		/// </summary>
		/// <param name="data">The data containing the GZip data.</param>
		/// <param name="offset">The offset within the array.</param>
		/// <param name="length">The amount of data to process.</param>
		/// <returns>The uncompressed data.</returns>
		public static BinaryData Inflate(BinaryData data, int offset = 0, int length = 0)
		{
			var resumable = BeginInflate(data, offset, length);
			// Passing null runs every step to completion in one call, so Result is set when this
			// returns.
			resumable.Run(null);

			return resumable.Value.Result;
		}

		/// <summary>
		/// Deflate the specified data.
		/// </summary>
		/// <param name="data">The data containing the data to compress.</param>
		/// <param name="offset">The offset within the array.</param>
		/// <param name="length">The amount of data to process.</param>
		/// <returns>The compressed data.</returns>
		public static BinaryData Deflate(BinaryData data, CompressionLevel compression = CompressionLevel.Optimal, int offset = 0, int length = 0)
		{
			var resumable = BeginDeflate(data, compression, offset, length);
			resumable.Run(null);

			return resumable.Value.Result;
		}

		/// <summary>
		/// Determines whether this is GZip data.
		/// </summary>
		/// <param name="data">The data.</param>
		/// <param name="offset">The offset within the array.</param>
		/// <returns>True if GZip, false otherwise.</returns>
		public static bool IsGZip(BinaryData data, int offset = 0)
		{
			// Checks the two GZip magic bytes and the deflate method byte. At least three bytes
			// must follow offset.
			return data[offset] == 0x1F && data[offset + 1] == 0x8B && data[offset + 2] == 0x08;
		}

		/// <summary>
		/// Gets the uncompressed length.
		/// </summary>
		/// <param name="data">The data.</param>
		/// <param name="offset">The offset.</param>
		/// <param name="length">The length.</param>
		/// <returns>The uncompressed length (as per the GZip header).</returns>
		public static int GetUncompressedLength(BinaryData data, int offset = 0, int length = 0)
		{
			if(IsGZip(data, offset))
			{
				// The GZip trailer holds the uncompressed size modulo 2^32 in its last four bytes,
				// little-endian. The length must cover the whole member (zero or less means to the
				// end of the data, as in the constructor), and sizes of 2 GiB or more read as negative.
				if(length <= 0) length = data.Length - offset;
				return BinConverter.ToInt32(data, offset + length - 4, Endian.Little);
			}
			return -1;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="GZip" /> class.
		/// </summary>
		/// <param name="op">The GZip operation.</param>
		/// <param name="data">The data.</param>
		/// <param name="offset">The offset.</param>
		/// <param name="length">The length.</param>
		public GZip(Operation op, BinaryData data, int offset = 0, int length = 0)
		{
			this.data = data;
			this.op = op;
			this.offset = offset;
			// A length of zero or less means everything from offset to the end of the data.
			this.length = length > 0 ? length : data.Length - offset;
		}

		/// <summary>
		/// Starts processing the data in chunks.
		/// </summary>
		/// <returns>Enumerable.</returns>
		public IEnumerable<int> Start()
		{
			Init();

			// With empty input, chunkCount is 0. Deflate still makes one step, which writes zero
			// bytes and finishes.
			chunkCount = (int)Math.Ceiling((double)this.length / maxChunkSize);
			end = offset + this.length;
			// A restart begins again at the first chunk of the slice.
			chunksProcessed = 0;

			if(op == Operation.Deflate)
			{
				// Finish sets result, which ends the loop. Each yield reports the percentage
				// complete.
				while(this.result == null)
				{
					yield return progress = PushNextChunk();
				}
			}
			else
			{
				while(this.result == null)
				{
					yield return progress = ReadNextChunk();
				}
			}
		}

		#region Default processing
		int PushNextChunk()
		{
			// The last chunk is shorter when the length is not a multiple of 16384.
			int chunkStart = offset + chunksProcessed * maxChunkSize;
			PushChunk(chunkStart, Math.Min(end - chunkStart, maxChunkSize), (chunksProcessed >= chunkCount - 1));

			chunksProcessed++;

			if(chunksProcessed >= chunkCount)
			{
				Finish();
			}

			// Integer percentage. For example, after 2 of 3 chunks it is 2 * 100 / 3 = 66.
			return chunkCount > 0 ? chunksProcessed * 100 / chunkCount : 100;
		}
		#endregion Default processing

		#region Codec API

		/// <summary>
		/// GZip operations that can be performed.
		/// </summary>
		public enum Operation
		{
			/// <summary>
			/// Compress using GZip.
			/// </summary>
			Deflate = 0,

			/// <summary>
			/// Decompress.
			/// </summary>
			Inflate = 1
		}

		/// <summary>
		/// Compression level to use.
		/// </summary>
		public enum CompressionLevel
		{
			/// <summary>
			/// No compression.
			/// </summary>
			None = 0,

			/// <summary>
			/// Compress quickly.
			/// </summary>
			Fast = 1,

			/// <summary>
			/// Compress as much as possible.
			/// </summary>
			Optimal = 3,
		}

		/// <summary>
		/// Gets or sets the compression level.
		/// </summary>
		[System.Runtime.CompilerServices.PreserveName]
		[System.Runtime.CompilerServices.PreserveCase]
		public CompressionLevel Compression = CompressionLevel.Optimal;

		void Init()
		{
			if(op == Operation.Inflate)
			{
				// Init the compression stream.
				stream = new BinaryStream(data);
				stream.Seek(offset, System.IO.SeekOrigin.Begin);

				gzip = new System.IO.Compression.GZipStream(stream, System.IO.Compression.CompressionMode.Decompress);

				// Init the decompression stream.
				outStream = new BinaryStream();
				buffer = new byte[maxChunkSize];
				// A non-positive value means the trailer size is unknown, and ReadNextChunk then
				// reports progress by the compressed position instead.
				dataLength = GetUncompressedLength(data, offset, length);
			}
			else
			{
				// Init the data stream.
				binDotNet = data;

				// Init the compression stream.
				stream = new BinaryStream();
				gzip = new System.IO.Compression.GZipStream(stream, GetCompression());
			}
		}

		System.IO.Compression.CompressionLevel GetCompression()
		{
			switch(Compression)
			{
				default:
				case CompressionLevel.Optimal:
					return System.IO.Compression.CompressionLevel.Optimal;
				case CompressionLevel.None:
					return System.IO.Compression.CompressionLevel.NoCompression;
				case CompressionLevel.Fast:
					return System.IO.Compression.CompressionLevel.Fastest;
			}
		}

		void Finish()
		{
			if(op == Operation.Inflate)
			{
				result = outStream.ToBinary();

				// The output is copied out before the streams are disposed.
				gzip.Dispose();
				stream.Dispose();

				buffer = null;

				outStream.Dispose();
			}
			else
			{
				// Disposing the GZip stream flushes the final block and trailer, so it must happen
				// before the compressed bytes are taken.
				gzip.Dispose();

				result = stream.ToBinary();
				stream.Dispose();
			}
		}

		void PushChunk(int chunkStart, int chunkSize, bool isLastChunk)
		{
			gzip.Write(binDotNet.Data, chunkStart, chunkSize);
		}

		int ReadNextChunk()
		{
			int read = gzip.Read(buffer, 0, buffer.Length);

			if(read > 0)
			{
				// Write the buffer.
				outStream.Write(buffer, 0, read);

				// Unknown length, base progress on compressed bytes read position.
				if(dataLength <= 0)
				{
					// This progress figure is capped at 100 because the decompressor may read
					// ahead of the bytes it has produced.
					return stream.Length > 0 ? (int)Math.Min((stream.Position * 100) / stream.Length, 100) : 100;
				}

				// Check if finished.
				if(outStream.Position >= dataLength)
				{
					Finish();
					return 100;
				}

				// Return decompressed progress.
				return (int)Math.Min((outStream.Position * 100) / dataLength, 100);
			}

			// A read of zero means the end of the stream, which also ends decompression when the
			// length is unknown.
			Finish();
			return 100;
		}
		#endregion Codec API
	}
}
