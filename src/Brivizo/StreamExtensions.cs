/*
 * Bridges plain streams and the binary stream types. Writing runs a callback against an
 * IBinaryStream, buffering through a temporary one when the target is not one itself. Reading
 * returns BinaryData, reusing the stream's internal buffer when it holds exactly the data and
 * copying otherwise.
 */
using System;
using System.IO;

namespace Brivizo
{
	public static class StreamExtensions
	{
		[Obsolete("Instead of using this method create a BinDataStreamWriter from the stream and switch writing methods to accept IBinaryWriter")]
		public static void WriteBinaryData(this Stream stream, Action<IBinaryStream> writeFunc)
		{
			if (stream is IBinaryStream binaryStream)
				writeFunc(binaryStream);
			else
				using (var binStream = new BinaryStream())
				{
					writeFunc(binStream);
					var buffer = binStream.ToArray();
					stream.Write(buffer, 0, buffer.Length);
				}
		}

		[Obsolete("Instead of using this method create a BinDataStreamReader from the stream and switch reading methods to accept IBinaryReader")]
		public static BinaryData ToBinaryData(this Stream stream)
		{
			if (stream is IBinaryStream binaryStream)
			{
				BinaryData result;
				try
				{
					result = binaryStream.GetBuffer();
					// The internal buffer can be larger than the data; for example, a 256-byte
					// buffer holding 100 bytes is rejected and a copy is made instead.
					if (result.Length != binaryStream.SizeBytes)
						result = null;
				}
				catch (UnauthorizedAccessException)
				{
					result = null;
				}
				if (result != null)
					return result;

				return binaryStream.ToBinary();
			}
			else if (stream is MemoryStream memStream)
			{
				byte[] buffer;
				try
				{
					// MemoryStream throws UnauthorizedAccessException when its buffer is not
					// exposable, which also leads to the copy through ToArray.
					buffer = memStream.GetBuffer();
					if (buffer.Length != memStream.Length)
						buffer = null;
				}
				catch (UnauthorizedAccessException)
				{
					buffer = null;
				}
				var result = new BinaryData();
				if (buffer == null)
				{
					((IBinaryDataDotNet)result).SetBuffer(memStream.ToArray());
				}
				else
				{
					((IBinaryDataDotNet)result).SetBuffer(buffer);
				}
				return result;
			}
			else
				return new BinaryData(ReadFully(stream));
		}

		private static byte[] ReadFully(Stream input)
		{
			byte[] buffer = new byte[16384];
			using (var ms = new MemoryStream())
			{
				int read;
				// Reads from the current position in 16 KiB chunks until Read returns 0.
				while ((read = input.Read(buffer, 0, buffer.Length)) > 0)
				{
					ms.Write(buffer, 0, read);
				}
				return ms.ToArray();
			}
		}
	}
}
