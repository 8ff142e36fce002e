// Stand-in for the external LZStringNative package that Brivizo's LZString wrapper calls.
// Own implementation of the LZ-String algorithm (LZW-style dictionary coding with variable-width codes).

using System.Text;

namespace LZStringNative
{
	public static class LZStringNative
	{
		private const string Base64Alphabet = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789+/=";
		private const string UriAlphabet = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789+-$";

		public static string Compress(string str)
		{
			return Compress(str, 16, v => (char)v);
		}

		public static string Decompress(string str)
		{
			return str == null ? "" : Decompress(str.Length, 32768, i => str[i]);
		}

		public static string CompressToUTF16(string str)
		{
			return str == null ? "" : Compress(str, 15, v => (char)(v + 32)) + " ";
		}

		public static string DecompressFromUTF16(string str)
		{
			return str == null ? "" : Decompress(str.Length, 16384, i => str[i] - 32);
		}

		public static string CompressToBase64(string str)
		{
			string res = Compress(str, 6, v => Base64Alphabet[v]);
			return res.Length % 4 == 0 ? res : res + new string('=', 4 - res.Length % 4);
		}

		public static string DecompressFromBase64(string str)
		{
			return str == null ? "" : Decompress(str.Length, 32, i => AlphabetIndex(Base64Alphabet, str[i]));
		}

		public static string CompressToEncodedURIComponent(string str)
		{
			return Compress(str, 6, v => UriAlphabet[v]);
		}

		public static string DecompressFromEncodedURIComponent(string str)
		{
			if (str == null)
			{
				return "";
			}
			str = str.Replace(' ', '+');
			return Decompress(str.Length, 32, i => AlphabetIndex(UriAlphabet, str[i]));
		}

		public static byte[] CompressToUint8Array(string str)
		{
			string compressed = Compress(str);
			byte[] buf = new byte[compressed.Length * 2];
			for (int i = 0; i < compressed.Length; i++)
			{
				buf[i * 2] = (byte)(compressed[i] >> 8);
				buf[i * 2 + 1] = (byte)compressed[i];
			}
			return buf;
		}

		public static string DecompressFromUint8Array(byte[] data)
		{
			if (data == null)
			{
				return "";
			}
			char[] chars = new char[data.Length / 2];
			for (int i = 0; i < chars.Length; i++)
			{
				chars[i] = (char)(data[i * 2] << 8 | data[i * 2 + 1]);
			}
			return Decompress(new string(chars));
		}

		private static int AlphabetIndex(string alphabet, char c)
		{
			// Characters outside the alphabet (such as '=' padding) read as zero bits.
			int index = alphabet.IndexOf(c);
			return index < 0 || index >= 64 ? 0 : index;
		}

		// Codes 0 and 1 announce a new 8-bit or 16-bit literal char, code 2 ends the stream;
		// phrase codes start at 3. Codes are written least significant bit first and packed into
		// output chars of bitsPerChar bits, most significant bit first.
		private static string Compress(string input, int bitsPerChar, Func<int, char> map)
		{
			if (input == null)
			{
				return "";
			}
			var dictionary = new Dictionary<string, int>();
			var toCreate = new HashSet<string>();
			var output = new StringBuilder();
			int dictSize = 3, numBits = 2, enlargeIn = 2, value = 0, position = 0;
			string w = "";

			void Write(int code, int bits)
			{
				for (int i = 0; i < bits; i++, code >>= 1)
				{
					value = value << 1 | code & 1;
					if (++position == bitsPerChar)
					{
						output.Append(map(value));
						value = 0;
						position = 0;
					}
				}
			}

			void Grow()
			{
				if (--enlargeIn == 0)
				{
					enlargeIn = 1 << numBits;
					numBits++;
				}
			}

			void Emit(string phrase)
			{
				if (toCreate.Remove(phrase))
				{
					bool wide = phrase[0] > 255;
					Write(wide ? 1 : 0, numBits);
					Write(phrase[0], wide ? 16 : 8);
					Grow();
				}
				else
				{
					Write(dictionary[phrase], numBits);
				}
				Grow();
			}

			foreach (char ch in input)
			{
				string c = ch.ToString();
				if (dictionary.TryAdd(c, dictSize))
				{
					dictSize++;
					toCreate.Add(c);
				}
				string wc = w + c;
				if (dictionary.ContainsKey(wc))
				{
					w = wc;
				}
				else
				{
					Emit(w);
					dictionary[wc] = dictSize++;
					w = c;
				}
			}
			if (w.Length > 0)
			{
				Emit(w);
			}
			Write(2, numBits);
			// Pad with zero bits up to the next char boundary (a whole char when already on one).
			do
			{
				Write(0, 1);
			}
			while (position != 0);
			return output.ToString();
		}

		// next(i) gives the i-th input char as a number holding resetValue's bit and those below it.
		private static string Decompress(int length, int resetValue, Func<int, int> next)
		{
			if (length == 0)
			{
				return "";
			}
			var dictionary = new List<string> { "", "", "" };
			var result = new StringBuilder();
			int enlargeIn = 4, numBits = 3, index = 1, position = resetValue, value = next(0);

			int Read(int bits)
			{
				int res = 0;
				for (int i = 0; i < bits; i++)
				{
					if ((value & position) != 0)
					{
						res |= 1 << i;
					}
					position >>= 1;
					if (position == 0)
					{
						position = resetValue;
						value = index < length ? next(index) : 0;
						index++;
					}
				}
				return res;
			}

			int first = Read(2);
			if (first == 2)
			{
				return "";
			}
			if (first == 3)
			{
				return null;
			}
			string w = ((char)Read(first == 0 ? 8 : 16)).ToString();
			dictionary.Add(w);
			result.Append(w);
			while (true)
			{
				if (index > length)
				{
					return "";
				}
				int code = Read(numBits);
				if (code == 2)
				{
					return result.ToString();
				}
				if (code < 2)
				{
					dictionary.Add(((char)Read(code == 0 ? 8 : 16)).ToString());
					code = dictionary.Count - 1;
					enlargeIn--;
				}
				if (enlargeIn == 0)
				{
					enlargeIn = 1 << numBits;
					numBits++;
				}
				string entry;
				if (code < dictionary.Count)
				{
					entry = dictionary[code];
				}
				else if (code == dictionary.Count)
				{
					entry = w + w[0];
				}
				else
				{
					return null;
				}
				result.Append(entry);
				dictionary.Add(w + entry[0]);
				w = entry;
				if (--enlargeIn == 0)
				{
					enlargeIn = 1 << numBits;
					numBits++;
				}
			}
		}
	}
}
