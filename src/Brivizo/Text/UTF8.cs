using System;
using System.Linq;
using System.Text;

namespace Brivizo.Text
{
	/// <summary>
	/// Utility for converting UTF-8 from .NET <see cref="string" /> into Brivizo <see cref="BinaryData" />,
	/// an, of course, back. A byte order mark will be (by default) stripped from incoming data,
	/// and is not written.
	/// </summary>
	public static class UTF8
	{
		/// <summary>
		/// With the first argument false, GetBytes never writes a BOM. With the second false,
		/// invalid input is replaced instead of throwing.
		/// </summary>
		static UTF8Encoding utf8 = new UTF8Encoding(false, false);

		/// <summary>
		/// Converts a UTF-8 .NET <see cref="string" /> into UTF-8 in Brivizo's <see cref="BinaryData" />.
		/// </summary>
		/// <param name="str"></param>
		/// <returns></returns>
		public static BinaryData ToBinaryData(string str)
		{ return ToBinaryData(str, 0, str.Length); }

		/// <summary>
		/// Converts a slice of UTF-8 .NET <see cref="string" /> into UTF-8 in Brivizo's <see cref="BinaryData" />.
		/// </summary>
		public static BinaryData ToBinaryData(string str, int offset, int length)
		{
			if (offset == 0 && length == str.Length)
			{ return new BinaryData(utf8.GetBytes(str)); }

			return new BinaryData(utf8.GetBytes(str.Substring(offset, length)));
		}

		/// <summary>
		/// Converts UTF-8 in Brivizo's <see cref="BinaryData" /> into a UTF-8 .NET <see cref="string" />,
		/// with stripping any byte order mark (BOM) at the start.
		/// </summary>
		/// <param name="data"></param>
		/// <returns></returns>
		public static string FromBinaryData(BinaryData data, bool stripByteOrderMark = true)
		{ return FromBinaryData(data, 0, data.Length, stripByteOrderMark); }

		/// <summary>
		/// Converts a slice of UTF-8 in Brivizo's <see cref="BinaryData" /> into a UTF-8 .NET <see cref="string" />,
		/// with stripping any byte order mark (BOM) at the start, but please be aware that it's only stripped
		/// if the BOM appears at exactly <paramref name="offset" /> (you probably want the BOM to be removed in the
		/// original binary data anyway.)
		/// </summary>
		/// <param name="data"></param>
		/// <returns></returns>
		public static string FromBinaryData(BinaryData data, int offset, int length, bool stripByteOrderMark = true)
		{
			// The BOM is recognised only at offset, and only when all three bytes are within the
			// data.
			if (stripByteOrderMark && data.Length >= offset + 3 &&
				data[offset] == 0xEF && data[offset + 1] == 0xBB && data[offset + 2] == 0xBF)
			{
				offset += 3;
				// Length shrinks with the offset, so the slice still ends at the same byte. A
				// slice shorter than 3 becomes empty rather than negative.
				length = Math.Max(0, length - 3);
			}

			// An empty slice at or past the end of the data gives "" instead of reaching
			// GetString.
			if (offset >= data.Length)
			{ return ""; }

			return utf8.GetString(((IBinaryDataDotNet)data).Data, offset, length);
		}
	}
}
