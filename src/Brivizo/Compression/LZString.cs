using LZStringNative;

namespace Brivizo.Compression
{
	/// <summary>
	/// LZString compatibility class.
	/// </summary>
	public static class LZString
	{
		/// <summary>
		/// Compress into a string that is already URI encoded
		/// </summary>
		/// <param name="str">the string to compress</param>
		/// <returns>the compressed string</returns>
		public static string Compress(string str)
		{
			return LZStringNative.LZStringNative.Compress(str);
		}

		/// <summary>
		/// Decompress from a string that is already URI encoded
		/// </summary>
		/// <param name="str">the string to decompress</param>
		/// <returns>the decompressed string</returns>
		public static string Decompress(string str)
		{
			return LZStringNative.LZStringNative.Decompress(str);
		}

		/// <summary>
		/// Compresses to UTF16.
		/// </summary>
		/// <param name="str">The string.</param>
		/// <returns>The compressed string.</returns>
		public static string CompressToUTF16(string str)
		{
			return LZStringNative.LZStringNative.CompressToUTF16(str);
		}

		/// <summary>
		/// Decompress from UTF16.
		/// </summary>
		/// <param name="str">The string.</param>
		/// <returns>The decompressed string.</returns>
		public static string DecompressFromUTF16(string str)
		{
			return LZStringNative.LZStringNative.DecompressFromUTF16(str);
		}

		/// <summary>
		/// Compress into a string that is already base64 encoded
		/// </summary>
		/// <param name="str">the string to compress</param>
		/// <returns>the compressed string</returns>
		public static string CompressToBase64(string str)
		{
			return LZStringNative.LZStringNative.CompressToBase64(str);
		}

		/// <summary>
		/// Decompress from a string that is already base64 encoded
		/// </summary>
		/// <param name="str">the string to decompress</param>
		/// <returns>the decompressed string</returns>
		public static string DecompressFromBase64(string str)
		{
			return LZStringNative.LZStringNative.DecompressFromBase64(str);
		}

		/// <summary>
		/// Compresses to a string that is already URI encoded.
		/// </summary>
		/// <param name="str">The string.</param>
		/// <returns>The compressed string.</returns>
		public static string CompressToEncodedURIComponent(string str)
		{
			return LZStringNative.LZStringNative.CompressToEncodedURIComponent(str);
		}

		/// <summary>
		/// Decompress from a string that is already URI encoded.
		/// </summary>
		/// <param name="str">The string.</param>
		/// <returns>The decompressed string.</returns>
		public static string DecompressFromEncodedURIComponent(string str)
		{
			return LZStringNative.LZStringNative.DecompressFromEncodedURIComponent(str);
		}

		/// <summary>
		/// Compresses to binary.
		/// </summary>
		/// <param name="str">The string.</param>
		/// <returns>The binary data.</returns>
		public static BinaryData CompressToBinary(string str)
		{
			// Wraps the byte array returned by the library in BinaryData.
			return new BinaryData(LZStringNative.LZStringNative.CompressToUint8Array(str));
		}

		/// <summary>
		/// Decompress from binary.
		/// </summary>
		/// <param name="data">The binary data.</param>
		/// <returns>The decompressed string.</returns>
		public static string DecompressFromBinary(BinaryData data)
		{
			// Avoid copying the data by using internal constructor.
			return LZStringNative.LZStringNative.DecompressFromUint8Array(((IBinaryDataDotNet)data).Data);
		}
	}
}
