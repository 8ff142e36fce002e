using System;
using System.Collections.Generic;
using System.Text;

namespace Brivizo.Text
{
	/// <summary>
	/// A rich-text markup handling class, containing several utility methods for use with Markup strings
	/// </summary>
	public static class Markup
	{
		/// <summary>
		/// Character used as the start of a markup tag
		/// </summary>
		public const char StartChar = '\u0006';

		/// <summary>
		/// Length of a Color tag, not including the start character
		/// </summary>
		public const int ColorLength = 5;

		/// <summary>
		/// Length of a Size tag, not including the start character
		/// </summary>
		public const int SizeLength = 3;

		/// <summary>
		/// Maximum length of any markup
		/// </summary>
		public const int MaxMarkupLength = 6;

		/// <summary>
		/// String containing a markup tag that resets all formatting
		/// </summary>
		public static readonly string Reset = new string(new[] { StartChar, '\0' });

		/// <summary>
		/// Return a string containing the specified markup tag
		/// </summary>
		/// <param name="type">Type of additional formatting (markup) to apply to any text rendering relying on the bitmap font renderer</param>
		public static string Write(MarkupType type)
		{
			// Color and Size need payload chars that this overload cannot supply, so it returns an
			// empty string instead of a tag with no payload.
			if (type == MarkupType.Color || type == MarkupType.Size) return string.Empty;
			return StartChar + ((char)type).ToString();
		}

		/// <summary>
		/// Return a string containing a color markup tag
		/// </summary>
		/// <param name="color">Color to write to markup. If null, this will return a Color reset tag</param>
		public static string Color(Color? color = null)
		{
			if (color != null)
				return StartChar + ((char)MarkupType.Color).ToString() + ColorChannelToChar(color.Value.R) + ColorChannelToChar(color.Value.G) + ColorChannelToChar(color.Value.B) + ColorChannelToChar(color.Value.A);
			return StartChar + ((char)(MarkupType.Color | MarkupType.Reset)).ToString();
		}

		/// <summary>
		/// Return a string containing a color markup tag from component channel values
		/// </summary>
		/// <param name="r">Red channel value on 0 - 255 scale</param>
		/// <param name="g">Green channel value on 0 - 255 scale</param>
		/// <param name="b">Blue channel value on 0 - 255 scale</param>
		/// <param name="a">Alpha channel value on 0 - 255 scale</param>
		public static string Color(byte r, byte g, byte b, byte a)
		{
			return StartChar + ((char)MarkupType.Color).ToString() + ColorChannelToChar(r) + ColorChannelToChar(g) + ColorChannelToChar(b) + ColorChannelToChar(a);
		}

		/// <summary>
		/// Return a string containing a size markup tag
		/// </summary>
		/// <param name="size">Size to write to markup. If 0 or less, this will return a Size reset tag</param>
		public static string Size(double size = 0)
		{
			if (size > 0)
			{
				char a, b;
				if (size >= 128)
				{
					int roundSize = Calc.Round(size) & 8191;

					a = (char)(roundSize & 127);
					// Size tags are encoded two ways, told apart by bit 64 of the second char. For
					// sizes of 128 or more the rounded value is split into 7 low bits in a and 6
					// high bits in b, with bit 64 clear. For example, 300 gives a = 44 and b = 2.
					// The & 8191 mask keeps b below 64 so the flag bit stays clear.
					b = (char)(((roundSize & 8064) >> 7));
				}
				else
				{
					a = (char)(((int)size) & 127);
					// For sizes under 128, a holds the whole part and b holds the fraction in 1/64
					// steps with bit 64 set. For example, 12.5 gives a = 12 and b = 32 | 64 = 96.
					// Finer fractions are truncated.
					b = (char)(((int)(size % 1 / (1 / 64d))) & 63 | 64);
				}

				return StartChar + ((char)MarkupType.Size).ToString() + a + b;
			}

			return StartChar + ((char)(MarkupType.Size | MarkupType.Reset)).ToString();
		}

		/// <summary>
		/// Return a string containing a markup tag in the form of (MarkupType.Bold) or (MarkupType.Bold | MarkupType.Reset) if reset is true
		/// </summary>
		public static string Bold(bool reset = false)
		{
			if (reset) return StartChar + ((char)(MarkupType.Bold | MarkupType.Reset)).ToString();
			return StartChar + ((char)MarkupType.Bold).ToString();
		}

		/// <summary>
		/// Return a string containing a markup tag in the form of (MarkupType.Italic) or (MarkupType.Italic | MarkupType.Reset) if reset is true
		/// </summary>
		public static string Italic(bool reset = false)
		{
			if (reset) return StartChar + ((char)(MarkupType.Italic | MarkupType.Reset)).ToString();
			return StartChar + ((char)MarkupType.Italic).ToString();
		}

		/// <summary>
		/// Return a string containing a markup tag in the form of (MarkupType.Underline) or (MarkupType.Underline | MarkupType.Reset) if reset is true
		/// </summary>
		public static string Underline(bool reset = false)
		{
			if (reset) return StartChar + ((char)(MarkupType.Underline | MarkupType.Reset)).ToString();
			return StartChar + ((char)MarkupType.Underline).ToString();
		}

		#region Operations

		/// <summary>
		/// Check if a position in a string is in markup, and if true, return the associated MarkupTag object
		/// </summary>
		/// <param name="str">String to search for markup</param>
		/// <param name="index">Index position in string to check for a markup tag</param>
		/// <param name="tag">If index position is in a markup tag, will contain MarkupTag object type. Otherwise, left null</param>
		/// <returns>True if index position is in a markup tag, otherwise returns false</returns>
		public static bool IsMarkup(string str, int index, out MarkupTag tag)
		{
			if (str == null) throw new ArgumentNullException("str", "String provided to Markup.IsMarkup can't be null");

			// A tag is at most ColorLength + 1 chars long, so only start chars up to ColorLength
			// before index can cover it. The loop reads str[index], so index must be less than
			// str.Length.
			for (int i = Math.Max(0, index - ColorLength); i < index + 1; i++)
			{
				if (str[i] == Markup.StartChar)
				{
					MarkupTag t = Read(str, i);
					// i + t.Length is one past the tag's last char, so the position just after a
					// tag is not in markup.
					if (t != null && i + t.Length > index)
					{
						tag = t;
						return true;
					}
				}
			}

			tag = null;
			return false;
		}

		/// <summary>
		/// Returns a list of every MarkupTag object in a string
		/// </summary>
		/// <param name="str">String to search for markup</param>
		public static List<MarkupTag> ReadAll(string str)
		{
			if (str == null) throw new ArgumentNullException("str", "String provided to Markup.ReadAll can't be null");

			return ReadAll(str, 0, str.Length);
		}

		/// <summary>
		/// Returns a list of every MarkupTag object in a specified section of a string
		/// </summary>
		/// <param name="str">String to search for markup</param>
		/// <param name="index">Index position in string to start searching for markup</param>
		/// <param name="length">Length of string to search for markup</param>
		public static List<MarkupTag> ReadAll(string str, int index, int length)
		{
			if (str == null) throw new ArgumentNullException("str", "String provided to Markup.ReadAll can't be null");

			List<MarkupTag> list = new List<MarkupTag>();
			int end = index + length;
			for (int i = index; i < end; i++)
			{
				if (str[i] == Markup.StartChar)
				{
					MarkupTag t;
					if ((t = Read(str, i)) != null)
					{
						list.Add(t);
						i += t.Length - 1;
					}
				}
			}
			return list;
		}

		/// <summary>
		/// Return the MarkupTag object at the start of a string, or null if no markup exists there
		/// </summary>
		/// <param name="str">String to search for markup</param>
		public static MarkupTag Read(string str)
		{
			if (str == null) throw new ArgumentNullException("str", "String provided to Markup.Read can't be null");

			return Read(str, 0);
		}

		/// <summary>
		/// Return a MarkupTag at a specific index in a string, or null if no markup exists
		/// </summary>
		/// <param name="str">String to search for markup</param>
		/// <param name="index">Index position in string to start searching for markup</param>
		public static MarkupTag Read(string str, int index)
		{
			if (str == null) throw new ArgumentNullException("str", "String provided to Markup.Read can't be null");

			// A lone start char at the end of the string is not a tag, because a type char must
			// follow.
			if (index + 1 >= str.Length || str[index] != Markup.StartChar)
			{
				return null;
			}

			MarkupType type = (MarkupType)str[index + 1];
			if (type == MarkupType.None)
			{
				return new MarkupTag(MarkupType.None, index: index);
			}
			else
			{
				// The Reset bit is stripped so that one switch handles both set and reset forms.
				// Type chars that match no case return null and are treated as plain text.
				bool reset = (type & MarkupType.Reset) != 0;
				if (reset)
				{
					type = (MarkupType)(((int)type) & ~(int)MarkupType.Reset);
				}

				switch (type)
				{
					case MarkupType.ResetAll:
					case MarkupType.Bold:
					case MarkupType.Italic:
					case MarkupType.BoldItalic:
					case MarkupType.Underline:
					case MarkupType.BoldUnderline:
					case MarkupType.ItalicUnderline:
					case MarkupType.BoldItalicUnderline:
						// Type None can only come from the Reset bit alone, which is the ResetAll
						// tag. The condition keeps it from being tagged as Reset twice.
						MarkupType t = reset && type != MarkupType.None ? type | MarkupType.Reset : type;
						return new MarkupTag(t, index: index);
					case MarkupType.Color:
						if (reset)
						{
							return new MarkupTag(MarkupType.Color | MarkupType.Reset, index: index);
						}
						else if (index + Markup.ColorLength >= str.Length)
						{
							return null;
						}
						else
						{
							return new MarkupTag(MarkupType.Color, color: new Color(
								ColorCharToChannel(str[index + 2]),
								ColorCharToChannel(str[index + 3]),
								ColorCharToChannel(str[index + 4]),
								ColorCharToChannel(str[index + 5])), index: index);
						}
					case MarkupType.Size:
						if (reset)
						{
							return new MarkupTag(MarkupType.Size | MarkupType.Reset, index: index);
						}
						else if (index + Markup.SizeLength >= str.Length)
						{
							return null;
						}
						else
						{
							// The reverse of Size. Both chars are masked to 7 bits. When bit 64 of
							// the second char is clear, the value is a whole number rebuilt as (m
							// << 7) | b. When it is set, it is whole part b plus m/64.
							int b = (byte)(str[index + 2] & 0x7F), m = (byte)(str[index + 3] & 0x7F);
							// This flag is true for the whole-number (128 or more) form and false
							// for the fractional form.
							bool isWholeNumber = (m & 0x40) == 0;

							m = (byte)(m & ~0x40);
							if (isWholeNumber)
							{
								return new MarkupTag(MarkupType.Size, size: (m << 7) | b, index: index);
							}
							else
							{
								return new MarkupTag(MarkupType.Size, size: b + m / (double)0x40, index: index);
							}
						}
				}
			}

			return null;
		}

		private static void MarkupToCode(string str, StringBuilder cpy, ref int i, ref int last, string code, int length = 3)
		{
			if (i - last > 0) cpy.Append(str, last, i - last);
			cpy.Append(code);

			// i moves to the last char of the "^m?" sequence (length 5 for "^mxNN"). The loop's
			// i++ then resumes right after it, and last marks where copying of plain text resumes.
			i += length - 1;
			last = i + 1;
		}

		private static void ColorToCode(string str, StringBuilder cpy, ref int i, ref int last, int offset)
		{
			const int colorTagLength = 6;

			// A "^mcRRGGBBAA" tag, or one with offset 4 for "^mx08RRGGBBAA", needs 8 hex digits
			// after the prefix. If they don't fit or aren't valid hex, nothing is consumed and the
			// text is copied as written.
			if (i + offset + colorTagLength + 2 < str.Length)
			{
				byte? r, g, b, a;
				if ((r = GetHexValue(str, i + offset + 1)) != null && (g = GetHexValue(str, i + offset + 3)) != null && (b = GetHexValue(str, i + offset + 5)) != null && (a = GetHexValue(str, i + offset + 7)) != null)
				{
					if (i - last > 0) cpy.Append(str, last, i - last);

					cpy.Append(Color(r.Value, g.Value, b.Value, a.Value));

					i += (offset + colorTagLength + 2);
					last = i + 1;
				}
			}
		}

		private static void SizeToCode(string str, StringBuilder cpy, ref int i, ref int last, int offset, int maxSize)
		{
			const int sizeTagLength = 4;

			// The size payload is exactly 4 chars of digits or '.', such as "12.5" or "0024". A
			// shorter or invalid payload leaves the text unconverted.
			if (i + offset + sizeTagLength < str.Length)
			{
				double? size;
				if ((size = GetNumberValue(str, i + offset + 1)) != null)
				{
					// A maxSize of 0 or less means no limit.
					double finalSize = maxSize > 0 ? Math.Min(maxSize, size.Value) : size.Value;

					if (i - last > 0) cpy.Append(str, last, i - last);
					cpy.Append(Size(finalSize));

					i += (offset + sizeTagLength);
					last = i + 1;
				}
			}
		}

		/// <summary>
		/// Given a string with Markup, return a string that contains characters that represent the appropriate markup defined in the string
		/// </summary>
		/// <param name="str">String to convert Markup to character codes</param>
		/// <param name="maxSize">Maximum font size allowed. If font size is greater than this, it will be reduced to maxSize</param>
		public static string ToCode(string str, int maxSize = 0)
		{
			if (str == null) throw new ArgumentNullException("str", "String provided to Markup.ToCode can't be null");

			return ToCode(str, 0, str.Length, maxSize);
		}

		/// <summary>
		/// This builder is shared per thread by ToCode, ToText and Remove, and each clears it in
		/// finally. Calling one of them from inside another on the same thread would mix their
		/// output.
		/// </summary>
		[ThreadStatic]
		private static StringBuilder _strBuilder;

		private static StringBuilder strBuilder => _strBuilder ?? (_strBuilder = new StringBuilder());

		/// <summary>
		/// Given a string with Markup, return a string that contains characters that represent the appropriate markup defined in the string
		/// </summary>
		/// <param name="str">String to convert Markup to character codes</param>
		/// <param name="index">Index position in string to start searching for markup</param>
		/// <param name="length">Length of string to search for markup</param>
		/// <param name="maxSize">Maximum font size allowed. If font size is greater than this, it will be reduced to maxSize</param>
		public static string ToCode(string str, int index, int length, int maxSize = 0)
		{
			if (str == null) throw new ArgumentNullException("str", "String provided to Markup.ToCode can't be null");

			StringBuilder cpy = strBuilder;
			try
			{
				int last = index;
				int end = index + length;
				for (int i = index; i < end; i++)
				{
					// "^^" is an escaped caret and "^m" starts a tag. A '^' that is the last char
					// is left as is.
					if (str[i] == '^' && i + 1 < str.Length)
					{
						if (str[i + 1] == '^')
						{
							if (i - last > 0) cpy.Append(str, last, i - last);

							cpy.Append('^');

							i++;
							last = i + 1;
						}
						else if (str[i + 1] == 'm' && i + 2 < str.Length)
						{
							switch (str[i + 2])
							{
								case 'x':
								case 'X':
									{
										// The "^mx" form takes a two-digit hex type code. Code 8
										// (Color) and code 16 (Size) carry payloads. Codes 0-7 and
										// 64-73 are written as plain type chars.
										if (i + 4 >= str.Length)
											continue;

										byte? t;
										if ((t = GetHexValue(str, i + 3)) == null)
											continue;

										if ((MarkupType)t.Value == MarkupType.Color)
										{
											ColorToCode(str, cpy, ref i, ref last, 4);
										}
										else if ((MarkupType)t.Value == MarkupType.Size)
										{
											SizeToCode(str, cpy, ref i, ref last, 4, maxSize);
										}
										else if ((t.Value >= 0 && t.Value <= 7) || (t.Value >= 64 && t.Value <= 73))
										{
											MarkupToCode(str, cpy, ref i, ref last, Markup.Write((MarkupType)t.Value), 5);
										}
									}
									continue;
								case 'R':
								case 'r':
									MarkupToCode(str, cpy, ref i, ref last, Markup.Reset);
									continue;
								case 'b':
									MarkupToCode(str, cpy, ref i, ref last, Markup.Bold());
									continue;
								case 'i':
									MarkupToCode(str, cpy, ref i, ref last, Markup.Italic());
									continue;
								case 'u':
									MarkupToCode(str, cpy, ref i, ref last, Markup.Underline());
									continue;
								case 'c':
									ColorToCode(str, cpy, ref i, ref last, 2);
									continue;
								case 's':
									SizeToCode(str, cpy, ref i, ref last, 2, maxSize);
									continue;
								case 'B':
									MarkupToCode(str, cpy, ref i, ref last, Markup.Bold(true));
									continue;
								case 'I':
									MarkupToCode(str, cpy, ref i, ref last, Markup.Italic(true));
									continue;
								case 'U':
									MarkupToCode(str, cpy, ref i, ref last, Markup.Underline(true));
									continue;
								case 'C':
									MarkupToCode(str, cpy, ref i, ref last, Markup.Color());
									continue;
								case 'S':
									MarkupToCode(str, cpy, ref i, ref last, Markup.Size());
									continue;
							}
						}
					}
				}

				// When nothing was converted and the whole string was scanned, the input is
				// returned unchanged without copying it.
				if (last == 0 && length == str.Length)
				{
					return str;
				}

				if (end - last > 0) cpy.Append(str, last, end - last);
				return cpy.ToString();
			}
			finally
			{
				cpy.Clear();
			}
		}

		/// <summary>
		/// The 4 chars are read without a bounds check. Callers must ensure index + 4 fits in the
		/// string.
		/// </summary>
		private static double? GetNumberValue(string str, int index)
		{
			for (int i = 0; i < 4; i++)
			{
				char c = str[index + i];
				if ((c < '0' || c >= ':') && c != '.') return null;
			}

			double r = Calc.ParseNumber(str.Substring(index, 4));
			if (double.IsNaN(r)) return null;
			return r;
		}

		/// <summary>
		/// Reads two hex digits as one byte and returns null if either is not hex. Callers must
		/// ensure index + 1 is in range.
		/// </summary>
		private static byte? GetHexValue(string str, int index)
		{
			char p = str[index];
			char q = str[index + 1];

			int highNibble;
			if (p >= '0' && p < ':') highNibble = p - '0';
			else if (p >= 'A' && p < 'G') highNibble = p - 'A' + 10;
			else if (p >= 'a' && p < 'g') highNibble = p - 'a' + 10;
			else return null;

			int lowNibble;
			if (q >= '0' && q < ':') lowNibble = q - '0';
			else if (q >= 'A' && q < 'G') lowNibble = q - 'A' + 10;
			else if (q >= 'a' && q < 'g') lowNibble = q - 'a' + 10;
			else return null;

			return (byte)((highNibble << 4) | lowNibble);
		}

		/// <summary>
		/// Return a string stripped of all Markup
		/// </summary>
		/// <param name="str">String to convert to text</param>
		public static string ToText(string str)
		{
			if (str == null) throw new ArgumentNullException("str", "String provided to Markup.ToText can't be null");

			return ToText(str, 0, str.Length);
		}

		/// <summary>
		/// Return a string stripped of all Markup
		/// </summary>
		/// <param name="str">String to convert to text</param>
		/// <param name="index">Index position in string to convert to text</param>
		/// <param name="length">Length of string to convert to text</param>
		public static string ToText(string str, int index, int length)
		{
			if (str == null) throw new ArgumentNullException("str", "String provided to Markup.ToText can't be null");

			StringBuilder cpy = strBuilder;
			try
			{
				int last = index;
				int end = index + length;

				List<MarkupTag> tags = ReadAll(str, index, length);

				foreach (MarkupTag tag in tags)
				{
					if (tag.Index - last > 0) cpy.Append(str, last, tag.Index - last);
					cpy.Append(tag.ToText());

					// Each tag is replaced by its ToText form, so this is not the same as Remove,
					// which drops tags entirely.
					last = tag.Index + tag.Length;
				}

				if (last == 0 && length == str.Length)
				{
					return str;
				}

				if (end - last > 0) cpy.Append(str, last, end - last);
				return cpy.ToString();
			}
			finally
			{
				cpy.Clear();
			}
		}

		/// <summary>
		/// Return a string converted to rich text format
		/// Does NOT support Size markup
		/// </summary>
		/// <param name="str">String to convert to RTF</param>
		/// <param name="formatting">Optionally include formatting information, including Font Family and Colors</param>
		/// <param name="align">Optionally specify alignment type</param>
		public static string ToRtf(string str, Gui.Formatting formatting = null, TextAlign? align = null)
		{
			if (str == null) throw new ArgumentNullException("str", "String provided to Markup.ToRtf can't be null");

			return ToRtf(str, 0, str.Length, formatting, align);
		}

		/// <summary>
		/// Return a string converted to rich text format from a portion of an existing string
		/// Does NOT support Size markup
		/// </summary>
		/// <param name="str">String to convert to RTF</param>
		/// <param name="index">Index position in string to convert to RTF</param>
		/// <param name="length">Length of string to convert to RTF</param>
		/// <param name="formatting">Optionally include formatting information, including Font Family and Colors</param>
		/// <param name="align">Optionally specify alignment type</param>
		public static string ToRtf(string str, int index, int length, Gui.Formatting formatting = null, TextAlign? align = null)
		{
			if (str == null) throw new ArgumentNullException("str", "String provided to Markup.ToRtf can't be null");

			MarkupRtfConverter converter = new MarkupRtfConverter();
			return converter.Convert(str, index, length, formatting, align);
		}

		/// <summary>
		/// Return a string converted to html format
		/// Does NOT support Size markup
		/// </summary>
		/// <param name="str">String to convert to html</param>
		/// <param name="formatting">Optionally include formatting information, including Font Family and Colors</param>
		/// <param name="align">Optionally specify alignment type</param>
		public static string ToHtml(string str, Gui.Formatting formatting = null, TextAlign? align = null)
		{
			if (str == null) throw new ArgumentNullException("str", "String provided to Markup.ToHtml can't be null");

			return ToHtml(str, 0, str.Length, formatting, align);
		}

		/// <summary>
		/// Return a string converted to html format from a portion of an existing string
		/// Does NOT support Size markup
		/// </summary>
		/// <param name="str">String to convert to html</param>
		/// <param name="index">Index position in string to convert to html</param>
		/// <param name="length">Length of string to convert to html</param>
		/// <param name="formatting">Optionally include formatting information, including Font Family and Colors</param>
		/// <param name="align">Optionally specify alignment type</param>
		public static string ToHtml(string str, int index, int length, Gui.Formatting formatting = null, TextAlign? align = null)
		{
			if (str == null) throw new ArgumentNullException("str", "String provided to Markup.ToHtml can't be null");

			MarkupHtmlConverter converter = new MarkupHtmlConverter();
			return converter.Convert(str, index, length, formatting, align);
		}

		/// <summary>
		/// Return a string converted to html format, with no newline characters and only <![CDATA[<br>]]> tags for line breaks
		/// </summary>
		/// <param name="str">String to convert to html</param>
		public static string ToLocalizableHtml(string str)
		{
			if (str == null) throw new ArgumentNullException("str", "String provided to Markup.ToLocalizableHtml can't be null");

			return new MarkupHtmlConverter() { ConvertNewlines = false }.Convert(str);
		}

		/// <summary>
		/// Return a string with Markup stripped of Markup
		/// </summary>
		/// <param name="str">String to convert to text</param>
		public static string Remove(string str)
		{
			if (str == null) throw new ArgumentNullException("str", "String provided to Markup.Remove can't be null");

			return Remove(str, 0, str.Length);
		}

		/// <summary>
		/// Return a string with Markup stripped of Markup
		/// </summary>
		/// <param name="str">String to convert to text</param>
		/// <param name="index">Index position in string to remove Markup</param>
		/// <param name="length">Length of string to remove Markup</param>
		public static string Remove(string str, int index, int length)
		{
			if (str == null) throw new ArgumentNullException("str", "String provided to Markup.Remove can't be null");

			StringBuilder cpy = strBuilder;
			try
			{
				int last = index;
				int end = index + length;
				for (int i = index; i < end; i++)
				{
					if (str[i] == Markup.StartChar)
					{
						MarkupTag m;
						if ((m = Read(str, i)) != null)
						{
							if (i - last > 0) cpy.Append(str.Substring(last, i - last));

							// Skips the rest of the tag. The loop's i++ then lands just past it.
							i += m.Length - 1;
							last = i + 1;
						}
					}
				}

				if (last == 0 && length == str.Length)
				{
					return str;
				}

				if (end - last > 0) cpy.Append(str.Substring(last, end - last));

				return cpy.ToString();
			}
			finally
			{
				cpy.Clear();
			}
		}

		/// <summary>
		/// Convert a color channel value (0, 255) to a 7-bit character representation
		/// </summary>
		/// <param name="value">Value to convert to a character</param>
		public static char ColorChannelToChar(byte value)
		{
			// Channels are scaled down to 7 bits, so a value read back can differ from the one
			// written. For example, 128 becomes 63, which reads back as 127.
			return (char)((int)(value / 255.0 * 127) & 127);
		}

		/// <summary>
		/// Convert a 7-bit character representation of a color channel to a Byte value (0 - 255)
		/// </summary>
		/// <param name="value">Value to convert to a Byte</param>
		public static byte ColorCharToChannel(char value)
		{
			// Rounds back to 0-255. For example, 127 gives 255 and 63 gives 127.
			return (byte)Calc.Round(((int)value & 127) / 127.0 * 255);
		}

		/// <summary>
		/// Calculates the length of a string if it were converted to a text only representation, with all Markup removed
		/// </summary>
		/// <param name="str">String to calculate the length of</param>
		public static int NoMarkupLength(string str)
		{
			if (str == null) throw new ArgumentNullException("str", "String provided to Markup.NoMarkupLength can't be null");

			return NoMarkupLength(str, 0, str.Length);
		}

		/// <summary>
		/// Calculates the length of a portion of a string if it were converted to a text only representation, with all Markup removed
		/// </summary>
		/// <param name="str">String to calculate the length of</param>
		/// <param name="index">Index position in string to calculate length of</param>
		/// <param name="length">Length of string to calculate length of</param>
		public static int NoMarkupLength(string str, int index, int length)
		{
			if (str == null) throw new ArgumentNullException("str", "String provided to Markup.NoMarkupLength can't be null");

			int last = index;
			int end = index + length;
			int noMarkupLength = 0;

			for (int i = index; i < end; i++)
			{
				if (str[i] == Markup.StartChar)
				{
					MarkupTag m;
					if ((m = Read(str, i)) != null)
					{
						if (i - last > 0)
						{
							noMarkupLength += i - last;
						}

						i += m.Length - 1;
						last = i + 1;
					}
				}
			}

			if (end - last > 0)
			{
				noMarkupLength += end - last;
			}

			return noMarkupLength;
		}

		/// <summary>
		/// Translates a string's character index to the nearest markup index in the string, where the character index is one translated to a text-only string, with all markup removed
		/// </summary>
		/// <param name="str">String to translate the character index to a markup string index</param>
		/// <param name="charPos">Character index to translate to a markup string index</param>
		public static int CharacterToIndex(string str, int charPos)
		{
			if (str == null) throw new ArgumentNullException("str", "String provided to Markup.CharacterToIndex can't be null");
			if (charPos < 0) throw new ArgumentOutOfRangeException("charPos", $"Character position {charPos.ToStringInvariant()} in Markup.CharacterToIndex out of range: must be zero or greater");

			int charPosCounter = 0;

			for (int i = 0; i < str.Length; i++)
			{
				if (charPosCounter == charPos)
				{
					return i;
				}

				if (str[i] == Markup.StartChar)
				{
					MarkupTag m;
					if ((m = Read(str, i)) != null)
					{
						// Markup chars do not advance the character count. A start char that does
						// not form a valid tag counts as a visible char.
						i += m.Length - 1;
					}
					else
					{
						charPosCounter++;
					}
				}
				else
				{
					charPosCounter++;
				}
			}

			// When charPos is at or beyond the text length, the index just past the string is
			// returned.
			return str.Length;
		}

		/// <summary>
		/// Translates a string's index to the nearest character index in a text only representation of the string, with all markup removed
		/// </summary>
		/// <param name="str">String to translate the markup string index to a character index</param>
		/// <param name="index">Index to translate to a character index</param>
		public static int IndexToCharacter(string str, int index)
		{
			if (str == null) throw new ArgumentNullException("str", "String provided to Markup.IndexToCharacter can't be null");
			if (index < 0) throw new ArgumentOutOfRangeException("index", $"Character position {index.ToStringInvariant()} in Markup.IndexToCharacter out of range: must be zero or greater");
			// Clamps index to the last char. An empty string therefore leaves index at -1, the
			// loop never runs, and the result is -1.
			index = Math.Min(index, str.Length - 1);

			// Starts at -1 so the count becomes a 0-based position of the last visible char at or
			// before index. Markup positions map to the preceding char.
			int charPosCounter = -1;

			for (int i = 0; i <= index; i++)
			{
				if (str[i] == Markup.StartChar)
				{
					MarkupTag m;
					if ((m = Read(str, i)) != null)
					{
						i += m.Length - 1;
					}
					else
					{
						charPosCounter++;
					}
				}
				else
				{
					charPosCounter++;
				}
			}

			return charPosCounter;
		}

		#endregion

		#region HTML From Localizable HTML Operations

		/// <summary>
		/// Return a string converted to markup format from localizable html format
		/// </summary>
		/// <param name="html">String to convert to Markup from html</param>
		public static string FromLocalizableHtml(string html)
		{
			if (html == null) throw new ArgumentNullException("html", "String provided to Markup.FromLocalizableHtml can't be null");

			return LocalizableHtmlToMarkupConverter.FromHtml(html);
		}

		private static class LocalizableHtmlToMarkupConverter
		{
			[ThreadStatic]
			private static List<Tag> tags;
			[ThreadStatic]
			private static List<Tag> colors;
			[ThreadStatic]
			private static List<Tag> sizes;
			[ThreadStatic]
			private static Stack<Tag> bTags;
			[ThreadStatic]
			private static Stack<Tag> iTags;
			[ThreadStatic]
			private static Stack<Tag> uTags;
			[ThreadStatic]
			private static Stack<Tag> emTags;
			[ThreadStatic]
			private static Stack<Tag> strongTags;
			[ThreadStatic]
			private static Stack<Tag> spanTags;
			[ThreadStatic]
			private static Stack<Tag> fontTags;

			public static string FromHtml(string html)
			{
				// The lists and stacks are kept per thread and cleared on each call. Pass 1 strips
				// tags into str while recording their output offsets. Pass 2 re-inserts caret
				// markup at those offsets.
				tags = tags ?? new List<Tag>();
				
				tags.Clear();

				StringBuilder cpy = new StringBuilder(html.Length);
				bool isTag = false;
				int last = 0;

				for (int i = 0; i < html.Length; i++)
				{
					// Convert HTML character codes of important characters to their equivalent representation in the outputted string
					{
						char c = html[i];
						// Only &lt;, &gt; and &amp; are decoded, and only outside tags. Other
						// entities are kept as written.
						if (!isTag && c == '&')
						{
							string entity;
							if ((entity = ReadEntity(html, i)) != null)
							{
								string e = null;
								int offset = 0;

								switch (entity)
								{
									case "&lt;":
										{
											e = "<";
											offset = "&lt;".Length;
											break;
										}
									case "&gt;":
										{
											e = ">";
											offset = "&gt;".Length;
											break;
										}
									case "&amp;":
										{
											e = "&";
											offset = "&amp;".Length;
											break;
										}
								}

								if (e != null)
								{
									if (i - last > 0) cpy.Append(html, last, i - last);
									last = i + offset;

									cpy.Append(e);

									continue;
								}
							}
						}
					}

					if (!isTag && html[i] == '^')
					{
						if (i - last > 0) cpy.Append(html, last, i - last);
						last = i + 1;

						// A literal caret is escaped as "^^" so ToCode will not read it as the
						// start of a tag.
						cpy.Append("^^");
					}
					else if (html[i] == '<' && !isTag)
					{
						if (i - last > 0) cpy.Append(html, last, i - last);
						last = i;

						isTag = true;
					}
					else if (html[i] == '>' && isTag)
					{
						string tagStr = html.Substring(last, i - last + 1);
						Match match = tagRegex.Exec(tagStr);
						// The tag's offset is the current length of the stripped output. Pass 2
						// uses it to split str.
						int index = cpy.Length;

						if (match != null && match.Success)
						{
							bool isClosing = match.Groups[1] == "/";
							string tagName = match.Groups[2];
							string style = match.Groups.Length > 2 ? match.Groups[3] : null;

							Tag tag = null;
							string sizeString = null, colorHex = null;

							if (!isClosing && !style.IsNullOrEmpty())
							{
								foreach (Match kvp in styleKvpRegex.Match(style))
								{
									string k = kvp.Groups[1].ToLowerInvariant();
									string v = kvp.Groups[2];

									if (k == "font-size")
									{
										double size;
										int unitIndex = v.IndexOfAny(measurementUnits);
										// A unit found at position 0 has no number in front of it,
										// so the value is ignored.
										if (unitIndex > 0)
										{
											string number = v.Substring(0, unitIndex).Trim();
											string unit = v.Substring(unitIndex).Trim().ToLowerInvariant();
											// A value with no unit, or with "pt", is accepted.
											// Values in em, px or %, and sizes of zero or less,
											// which a size tag cannot hold, are ignored.
											if (Calc.TryParseNumber(number, out size) && size > 0 && (unit == "pt" || (unit != "em" && unit != "px" && unit != "%")))
											{
												sizeString = Tag.FormatSize(size);
											}
										}
										else
										{
											if (Calc.TryParseNumber(v.Trim(), out size) && size > 0)
											{
												sizeString = Tag.FormatSize(size);
											}
										}
									}
									else if (k == "color")
									{
										if (Brivizo.Color.FromHex(v, "#", out var c))
										{
											colorHex = c.ToRGBAHex();
										}
									}
								}
							}

							tagName = tagName.ToLowerInvariant();
							switch (tagName)
							{
								case "b":
								case "strong":
									{
										tag = new Tag(tagName, TagType.Bold, isClosing, index, sizeString, colorHex);
										break;
									}
								case "i":
								case "em":
									{
										tag = new Tag(tagName, TagType.Italic, isClosing, index, sizeString, colorHex);
										break;
									}
								case "u":
									{
										tag = new Tag(tagName, TagType.Underline, isClosing, index, sizeString, colorHex);
										break;
									}
								case "span":
								case "font":
									{
										tag = new Tag(tagName, TagType.None, isClosing, index, sizeString, colorHex);
										break;
									}
							}

							if (tag != null)
							{
								tags.Add(tag);
							}
						}

						isTag = false;

						last = i + 1;
					}
				}

				string str;

				// When last is still 0, no tag, entity or caret was found, so str is the unchanged
				// html.
				if (last == 0)
				{
					str = html;
				}
				else
				{
					// Add any remaining plain text
					if (html.Length - last > 0) cpy.Append(html, last, html.Length - last);

					str = cpy.ToString();
				}

				int openBCount = 0, openICount = 0, openUCount = 0;

				bTags = bTags ?? new Stack<Tag>();
				iTags = iTags ?? new Stack<Tag>();
				uTags = uTags ?? new Stack<Tag>();
				emTags = emTags ?? new Stack<Tag>();
				strongTags = strongTags ?? new Stack<Tag>();
				spanTags = spanTags ?? new Stack<Tag>();
				fontTags = fontTags ?? new Stack<Tag>();
				colors = colors ?? new List<Tag>();
				sizes = sizes ?? new List<Tag>();

				bTags.Clear();
				iTags.Clear();
				uTags.Clear();
				emTags.Clear();
				strongTags.Clear();

				spanTags.Clear();
				fontTags.Clear();
				colors.Clear();
				sizes.Clear();

				cpy = new StringBuilder(html.Length);

				last = 0;
				for (int i = 0; i < tags.Count; i++)
				{
					Tag t = tags[i];
					Tag pop = null;

					if (t.IsClosing)
					{
						switch (t.TagName)
						{
							case "b":
								{
									openBCount--;
									// Stray closing tags clamp the count at 0, so they cannot push
									// nesting negative. Because of the clamp, an extra close can
									// still emit "^mB".
									if (openBCount < 0) openBCount = 0;

									pop = PopTag(bTags, t, str, cpy, ref last);

									// b and strong share one count. Bold is reset only when the
									// outermost bold-like tag closes, so nested or mixed tags do
									// not end bold early.
									if (openBCount == 0)
									{
										cpy.Append("^mB");
									}
									break;
								}
							case "strong":
								{
									openBCount--;
									if (openBCount < 0) openBCount = 0;

									pop = PopTag(strongTags, t, str, cpy, ref last);

									if (openBCount == 0)
									{
										cpy.Append("^mB");
									}
									break;
								}
							case "i":
								{
									openICount--;
									if (openICount < 0) openICount = 0;

									pop = PopTag(iTags, t, str, cpy, ref last);

									if (openICount == 0)
									{
										cpy.Append("^mI");
									}
									break;
								}
							case "em":
								{
									openICount--;
									if (openICount < 0) openICount = 0;

									pop = PopTag(emTags, t, str, cpy, ref last);

									if (openICount == 0)
									{
										cpy.Append("^mI");
									}
									break;
								}
							case "u":
								{
									openUCount--;
									if (openUCount < 0) openUCount = 0;

									pop = PopTag(uTags, t, str, cpy, ref last);

									if (openUCount == 0)
									{
										cpy.Append("^mU");
									}
									break;
								}
							case "span":
								{
									pop = PopTag(spanTags, t, str, cpy, ref last);

									break;
								}
							case "font":
								{
									pop = PopTag(fontTags, t, str, cpy, ref last);

									break;
								}
						}

						if (pop != null)
						{
							if ((pop.Type & TagType.Size) != 0)
							{
								int index = sizes.IndexOf(pop);
								// Size and colour work as stacks. When the innermost one closes,
								// the enclosing value is re-emitted, or a reset when none remain.
								// Closing one that is not innermost only removes it, because its
								// value is not showing.
								if (index == sizes.Count - 1)
								{
									sizes.RemoveAt(index);

									if (sizes.Count > 0)
									{
										cpy.Append("^ms" + sizes[sizes.Count - 1].SizeString);
									}
									else
									{
										cpy.Append("^mS");
									}
								}
								else
								{
									sizes.RemoveAt(index);
								}
							}
							if ((pop.Type & TagType.Color) != 0)
							{
								int index = colors.IndexOf(pop);
								if (index == colors.Count - 1)
								{
									colors.RemoveAt(index);

									if (colors.Count > 0)
									{
										cpy.Append("^mc" + colors[colors.Count - 1].ColorHex);
									}
									else
									{
										cpy.Append("^mC");
									}
								}
								else
								{
									colors.RemoveAt(index);
								}
							}
						}
					}
					else
					{
						switch (t.TagName)
						{
							case "b":
								{
									openBCount++;

									PushTag(bTags, t, str, cpy, ref last);

									// Only the first open bold emits "^mb", which matches the
									// count-based close.
									if (openBCount == 1)
									{
										cpy.Append("^mb");
									}
									break;
								}
							case "strong":
								{
									openBCount++;

									PushTag(strongTags, t, str, cpy, ref last);

									if (openBCount == 1)
									{
										cpy.Append("^mb");
									}
									break;
								}
							case "i":
								{
									openICount++;

									PushTag(iTags, t, str, cpy, ref last);

									if (openICount == 1)
									{
										cpy.Append("^mi");
									}
									break;
								}
							case "em":
								{
									openICount++;

									PushTag(emTags, t, str, cpy, ref last);

									if (openICount == 1)
									{
										cpy.Append("^mi");
									}
									break;
								}
							case "u":
								{
									openUCount++;

									PushTag(uTags, t, str, cpy, ref last);

									if (openUCount == 1)
									{
										cpy.Append("^mu");
									}
									break;
								}
							case "span":
								{
									PushTag(spanTags, t, str, cpy, ref last);

									break;
								}
							case "font":
								{
									PushTag(fontTags, t, str, cpy, ref last);

									break;
								}
						}

						if ((t.Type & TagType.Size) != 0)
						{
							cpy.Append("^ms" + t.SizeString);
							sizes.Add(t);
						}
						if ((t.Type & TagType.Color) != 0)
						{
							cpy.Append("^mc" + t.ColorHex);
							colors.Add(t);
						}
					}
				}

				if (str.Length - last > 0) cpy.Append(str, last, str.Length - last);
				return cpy.ToString();
			}

			private static string ReadEntity(string html, int i)
			{
				// "&lt;" and "&gt;" need 3 chars after '&', and "&amp;" needs 4. Matching is
				// case-insensitive.
				if (html[i] != '&' || i + 3 >= html.Length)
				{
					return null;
				}

				if (html.Substring(i + 1, 3).ToLowerInvariant() == "lt;")
				{
					return "&lt;";
				}
				else if (html.Substring(i + 1, 3).ToLowerInvariant() == "gt;")
				{
					return "&gt;";
				}
				else if (i + 4 < html.Length && html.Substring(i + 1, 4).ToLowerInvariant() == "amp;")
				{
					return "&amp;";
				}

				return null;
			}

			private static void PushTag(Stack<Tag> stack, Tag tag, string filtered, StringBuilder cpy, ref int last)
			{
				stack.Push(tag);

				// Copies the stripped text up to this tag's offset before its markup is written,
				// so the markup lands at the tag's original position.
				if (tag.Offset - last > 0) cpy.Append(filtered, last, tag.Offset - last);
				last = tag.Offset;
			}

			private static Tag PopTag(Stack<Tag> stack, Tag tag, string filtered, StringBuilder cpy, ref int last)
			{
				Tag pop = stack.Count > 0 ? stack.Pop() : null;

				if (tag.Offset - last > 0) cpy.Append(filtered, last, tag.Offset - last);
				last = tag.Offset;

				return pop;
			}

			private static Regex tagRegex = new Regex(@"<(\/?)(font|span|em|strong|b|i|u)(?:\s+style=""([^""]*)"")?\s*>", RegexFlags.IgnoreCase);
			private static Regex styleKvpRegex = new Regex(@"\s*([^:\s]+)\s*:\s*(\S+)\s*(?:;|$)", RegexFlags.Global);
			private static string[] measurementUnits = { "em", "pt", "px", "%" };

			private class Tag
			{
				public readonly TagType Type;
				public readonly bool IsClosing;
				public readonly int Offset;
				public readonly string TagName;
				public readonly string SizeString;
				public readonly string ColorHex;

				public Tag(string tagName, TagType type, bool isClosing, int offset, string sizeString = null, string colorHex = null)
				{
					TagName = tagName;
					Type = type;
					IsClosing = isClosing;
					Offset = offset;
					SizeString = sizeString;
					ColorHex = colorHex;

					if (sizeString != null)
						Type |= TagType.Size;

					if (colorHex != null)
						Type |= TagType.Color;
				}

				/// <summary>
				/// Each call builds its own tag, so FormatSize can run on several threads at once.
				/// </summary>
				public static string FormatSize(double size)
				{
					MarkupTag sizeTag = new MarkupTag(MarkupType.Size, index: -1);
					sizeTag.Size = size;
					// Drops the first 3 chars of the tag's ToText form and keeps the rest as the
					// size payload appended after "^ms".
					return sizeTag.ToText().Substring(3);
				}
			}

			[System.Flags]
			private enum TagType
			{
				None = 0,
				Bold = 1,
				Italic = 2,
				Underline = 4,
				Color = 8,
				Size = 16,
			}
		}
		#endregion
	}
}
