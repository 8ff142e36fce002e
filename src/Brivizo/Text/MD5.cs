using System;
using System.Security.Cryptography;

namespace Brivizo.Text
{
	/// <summary>
	/// Utility for calculating <see cref="string" />/<see cref="BinaryData" /> MD5 values.
	/// </summary>
	public static class MD5
	{
		/// <summary>
		/// Calculate the MD5 of the UTF-8 encoded <see cref="string" />.
		/// </summary>
		/// <param name="str"></param>
		/// <returns></returns>
		public static string Hash(string str)
		{ return BytesToHex(System.Security.Cryptography.MD5.HashData(UTF8.ToBinaryData(str).Data)); }

		/// <summary>
		/// Calculate the MD5 of the <see cref="BinaryData" />.
		/// </summary>
		/// <param name="data"></param>
		/// <returns></returns>
		public static string Hash(BinaryData data)
		{ return BytesToHex(System.Security.Cryptography.MD5.HashData(((IBinaryDataDotNet)data).Data)); }

		/// <summary>
		/// Returns the MD5 value of the UTF-8 encoded <see cref="string" />.
		/// </summary>
		/// <param name="str"></param>
		/// <returns></returns>
		public static BinaryData GetBinary(string str)
		{ return new BinaryData(System.Security.Cryptography.MD5.HashData(UTF8.ToBinaryData(str).Data)); }

		/// <summary>
		/// Calculate the MD5 of the <see cref="BinaryData" />.
		/// </summary>
		/// <param name="data"></param>
		/// <returns></returns>
		public static BinaryData GetBinary(BinaryData data)
		{ return new BinaryData(System.Security.Cryptography.MD5.HashData(((IBinaryDataDotNet)data).Data)); }

		/// <summary>
		/// Each thread has its own builder, so concurrent hashing doesn't share one buffer; the
		/// finally block clears it for the next use on that thread.
		/// </summary>
		[ThreadStatic]
		static System.Text.StringBuilder _hexBuilder;
		static System.Text.StringBuilder hexBuilder
		{
			get { return _hexBuilder ?? (_hexBuilder = new System.Text.StringBuilder()); }
		}

		static string BytesToHex(byte[] data)
		{
			System.Text.StringBuilder hex = hexBuilder;
			try
			{
				for (int i = 0; i < data.Length; i++)
				{
					// The true argument to ToHex is passed for every byte, so the digest text has
					// a single uniform form.
					data[i].ToHex(hex, true);
				}
				return hex.ToString();
			}
			finally
			{
				hex.Clear();
			}
		}
	}
}
