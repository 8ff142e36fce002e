using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Brivizo.Gui;

namespace Brivizo.Text
{
	/// <summary>
	/// Abstract base class for converting markup-containing strings into other string formats.
	/// It contains the algorithms for the conversion, and the subclasses specify the rules on how
	/// the tag markup is converted into the target format.
	/// Currently implemented are <see cref="MarkupRtfConverter" />, <see cref="MarkupHtmlConverter" />.
	/// </summary>
	public abstract class MarkupConverter
	{
		/// <summary>
		/// Whether the <see cref="ColorTable" /> function should be called at all.
		/// When true, the table of all colors used in the text is built and passed on.
		/// </summary>
		protected abstract bool HasColorTable { get; }

		/// <summary>
		/// Write the output format's header, without opening the body.
		/// </summary>
		/// <param name="cpy"></param>
		/// <param name="str"></param>
		/// <param name="index"></param>
		/// <param name="length"></param>
		/// <param name="formatting"></param>
		/// <param name="align"></param>
		protected abstract void Header(
			StringBuilder cpy, string str, int index, int length, Formatting formatting, TextAlign? align
		);

		/// <summary>
		/// Build a color table, if the converter uses one.
		/// </summary>
		/// <param name="colors"></param>
		/// <param name="hasDefaultColor"></param>
		/// <param name="cpy"></param>
		/// <param name="str"></param>
		/// <param name="index"></param>
		/// <param name="length"></param>
		/// <param name="formatting"></param>
		/// <param name="align"></param>
		protected abstract void ColorTable(
			List<Color> colors, bool hasDefaultColor, StringBuilder cpy,
			string str, int index, int length, Formatting formatting, TextAlign? align
		);

		/// <summary>
		/// Write the beginning of the body.
		/// </summary>
		/// <param name="colors"></param>
		/// <param name="hasDefaultColor"></param>
		/// <param name="cpy"></param>
		/// <param name="str"></param>
		/// <param name="index"></param>
		/// <param name="length"></param>
		/// <param name="formatting"></param>
		/// <param name="align"></param>
		protected abstract void BeginBody(
			List<Color> colors, bool hasDefaultColor,
			StringBuilder cpy, string str, int index, int length, Formatting formatting, TextAlign? align
		);

		/// <summary>
		/// Handle a newline characters.
		/// </summary>
		/// <param name="i"></param>
		/// <param name="newlineLength"></param>
		/// <param name="colors"></param>
		/// <param name="hasDefaultColor"></param>
		/// <param name="cpy"></param>
		/// <param name="str"></param>
		/// <param name="index"></param>
		/// <param name="length"></param>
		/// <param name="formatting"></param>
		/// <param name="align"></param>
		protected abstract void Newline(
			ref int i, int newlineLength, List<Color> colors, bool hasDefaultColor,
			StringBuilder cpy, string str, int index, int length, Formatting formatting, TextAlign? align
		);

		/// <summary>
		/// Handle an open tag.
		/// </summary>
		/// <param name="i"></param>
		/// <param name="markup"></param>
		/// <param name="colors"></param>
		/// <param name="hasDefaultColor"></param>
		/// <param name="cpy"></param>
		/// <param name="str"></param>
		/// <param name="index"></param>
		/// <param name="length"></param>
		/// <param name="formatting"></param>
		/// <param name="align"></param>
		protected abstract void OpenMarkup(
			ref int i, MarkupTag markup, List<Color> colors, bool hasDefaultColor,
			StringBuilder cpy, string str, int index, int length, Formatting formatting, TextAlign? align
		);

		/// <summary>
		/// Write the end of the body.
		/// </summary>
		/// <param name="colors"></param>
		/// <param name="hasDefaultColor"></param>
		/// <param name="cpy"></param>
		/// <param name="str"></param>
		/// <param name="index"></param>
		/// <param name="length"></param>
		/// <param name="formatting"></param>
		/// <param name="align"></param>
		protected abstract void EndBody(
			List<Color> colors, bool hasDefaultColor,
			StringBuilder cpy, string str, int index, int length, Formatting formatting, TextAlign? align
		);

		/// <summary>
		/// Write the end of the output format.
		/// </summary>
		/// <param name="colors"></param>
		/// <param name="hasDefaultColor"></param>
		/// <param name="cpy"></param>
		/// <param name="str"></param>
		/// <param name="index"></param>
		/// <param name="length"></param>
		/// <param name="formatting"></param>
		/// <param name="align"></param>
		protected abstract void Footer(
			List<Color> colors, bool hasDefaultColor, StringBuilder cpy,
			string str, int index, int length, Formatting formatting, TextAlign? align
		);

		/// <summary>
		/// Append a slice of the string into the <see cref="StringBuilder" />.
		/// By default this escapes nothing, but in subclasses, such as for the <see cref="MarkupHtmlConverter" />,
		/// certain characters that have a special meaning in the output format may be escaped.
		/// </summary>
		/// <param name="cpy"></param>
		/// <param name="str"></param>
		/// <param name="index"></param>
		/// <param name="length"></param>
		public virtual void AppendTextFragment(StringBuilder cpy, string str, int index, int length)
		{
			if (str == null) { throw new ArgumentNullException(
				nameof(str), "String provided to MarkupConverter.AppendTextFragment can't be null"
			); }
			cpy.Append(str, index, length);
		}

		/// <summary>
		/// Converts the full extent of the provided string, optionally already specifying
		/// some or all of marked-up string's <see cref="Formatting" /> and <see cref="TextAlign" />,
		/// which are used in the output format's header.
		/// </summary>
		/// <param name="str"></param>
		/// <param name="formatting"></param>
		/// <param name="align"></param>
		/// <returns></returns>
		public string Convert(string str, Formatting formatting = null, TextAlign? align = null)
		{
			if (str == null) { throw new ArgumentNullException(
				nameof(str), "String provided to MarkupConverter.Convert can't be null"
			); }
			return Convert(str, 0, str.Length, formatting, align);
		}

		/// <summary>
		/// Converts a slice of the provided string, optionally already specifying
		/// some or all of marked-up string's <see cref="Formatting" /> and <see cref="TextAlign" />,
		/// which are used in the output format's header.
		/// </summary>
		/// <param name="str"></param>
		/// <param name="index"></param>
		/// <param name="length"></param>
		/// <param name="formatting"></param>
		/// <param name="align"></param>
		/// <returns></returns>
		public string Convert(string str, int index, int length, Formatting formatting = null, TextAlign? align = null)
		{
			if (str == null) { throw new ArgumentNullException(
				nameof(str), "String provided to MarkupConverter.Convert can't be null"
			); }

			// Capacity is the whole string length, not the slice length; this is only a hint to
			// StringBuilder and the output can grow beyond it.
			StringBuilder cpy = new StringBuilder(str.Length);

			Header(cpy, str, index, length, formatting, align);

			// True only when a default colour was supplied; it decides whether resets go back to
			// entry 1 or to the auto colour 0.
			bool hasDefaultColor = (formatting != null && formatting.Color.HasValue);
			List<Color> colors = null;
			if (HasColorTable)
			{
				// The colour table has to be written before the body, because body tags refer to
				// colours by their position in it. That is why the slice is scanned for tags once
				// before the main loop.
				List<MarkupTag> markups = Markup.ReadAll(str, index, length);
				colors = new List<Color>();

				// The default colour goes in first, so it is entry 1 in RTF terms (entry 0 is the
				// implicit "auto" colour). The tag colours then start at entry 2.
				if (hasDefaultColor)
				{ colors.Add(formatting.Color.Value); }

				foreach (MarkupTag markup in markups)
				{
					if (!markup.IsColor)
					{ continue; }

					if (!markup.Color.HasValue)
					{ continue; }

					// Duplicates are skipped, so each colour gets exactly one table entry. IndexOf
					// in the RTF converter relies on that single, stable position.
					if (!colors.Contains(markup.Color.Value))
					{ colors.Add(markup.Color.Value); }
				}

				ColorTable(colors, hasDefaultColor, cpy, str, index, length, formatting, align);
			}

			BeginBody(colors, hasDefaultColor, cpy, str, index, length, formatting, align);

			// Start of the plain text that has not yet been copied; everything between it and the
			// current character is flushed before any newline or tag output, so text and tags keep
			// their order.
			int endOfLastMarkup = index;
			int indexEnd = index + length;
			for (int i = index; i < indexEnd; i++)
			{
				if (str[i] == '\n')
				{
					if (i - endOfLastMarkup > 0)
					{ AppendTextFragment(cpy, str, endOfLastMarkup, i - endOfLastMarkup); }
					Newline(ref i, 1, colors, hasDefaultColor, cpy, str, index, length, formatting, align);
					endOfLastMarkup = i + 1;
				}
				else if (str[i] == '\r')
				{
					if (i - endOfLastMarkup > 0)
					{ AppendTextFragment(cpy, str, endOfLastMarkup, i - endOfLastMarkup); }
					// A lone '\r' and a "\r\n" pair both reach here with length 2; the check below
					// swallows the '\n' only when it is actually present and inside the slice.
					Newline(ref i, 2, colors, hasDefaultColor, cpy, str, index, length, formatting, align);
					// Without this skip, "\r\n" would produce two line breaks: one for '\r' and
					// another when the loop reached the '\n'.
					if (i + 1 < indexEnd && str[i + 1] == '\n')
					{ i += 1; }
					endOfLastMarkup = i + 1;
				}
				else if (str[i] == Markup.StartChar) // Markup Code Start
				{
					// Markup.Read returns null when the marker is not a readable tag; the marker
					// then stays in the pending text and is copied through as an ordinary
					// character.
					MarkupTag markup = Markup.Read(str, i);

					if (markup == null)
					{ continue; }

					if (i - endOfLastMarkup > 0)
					{ AppendTextFragment(cpy, str, endOfLastMarkup, i - endOfLastMarkup); }

					OpenMarkup(ref i, markup, colors, hasDefaultColor, cpy, str, index, length, formatting, align);

					// Skip the rest of the tag. The loop's own i++ supplies the last step, so for
					// a 4-character size tag i moves from the marker to marker + 3, then to marker
					// + 4.
					i += markup.Length - 1;
					endOfLastMarkup = i + 1;
				}
			}

			// Flush whatever text follows the last newline or tag. The comparison is against
			// indexEnd, so nothing past the slice is ever copied.
			if (indexEnd - endOfLastMarkup > 0)
			{ AppendTextFragment(cpy, str, endOfLastMarkup, indexEnd - endOfLastMarkup); }

			Footer(colors, hasDefaultColor, cpy, str, index, length, formatting, align);

			return cpy.ToString();
		}
	}

	/// <summary>
	/// Markup converter that converts from the brivizo markup to HTML.
	/// </summary>
	public class MarkupHtmlConverter : MarkupConverter
	{
		static readonly char[] escapedCharacters = new[] { '<', '&', '>' };
		static readonly List<string> escapeSequencesFrom = new List<string> { "&", "<", ">" };
		static readonly List<string> escapeSequencesTo = new List<string> { "&amp;", "&lt;", "&gt;" };

		bool boldOpen;
		bool italicOpen;
		bool underlineOpen;
		double? size;
		Color? color;

		protected override bool HasColorTable { get { return false; } }

		/// <summary>
		/// Whether to convert \n \r\n \r in the source text into HTML &lt;br&gt; tags.
		/// Note that this option needs to be disabled for strings where whitespace is preserved,
		/// such as in HTML &lt;pre&gt;.
		/// </summary>
		public bool ConvertNewlines = true;
		/// <summary>
		/// Only read when ConvertNewlines is false. This is a string that HTML-markup
		/// would otherwise treat as whitespace. It has to represent a newline-line ending.
		/// </summary>
		public string NonBRNewlineStyle = "\r\n";

		/// <inheritdoc cref="AppendTextFragment"/>
		public override void AppendTextFragment(StringBuilder cpy, string str, int index, int length)
		{
			if (str == null) { throw new ArgumentNullException(
				nameof(str), "String provided to MarkupHtmlConverter.AppendTextFragment can't be null"
			); }
			// When the fragment contains none of the special characters, it is copied in place
			// with no substring. Only fragments that need escaping pay for an allocation.
			if (str.IndexOfAny(escapedCharacters, index, length) >= 0)
			{
				str = str.Substring(index, length);
				// '&' is replaced first. Doing it after '<' or '>' would turn the "&" inside
				// "&lt;" into "&amp;lt;".
				for (int i = 0; i < escapeSequencesFrom.Count; i++)
				{
					str = str.Replace(escapeSequencesFrom[i], escapeSequencesTo[i]);
				}
				cpy.Append(str);
			}
			else
			{ base.AppendTextFragment(cpy, str, index, length); }
		}

		/// <inheritdoc cref="Header"/>
		protected override void Header(
			StringBuilder cpy, string str, int index, int length, Formatting formatting, TextAlign? align
		)
		{
			// Tag state lives on the instance and is cleared at the start of every Convert. One
			// converter therefore can't run two conversions at once, but can be reused one after
			// another.
			boldOpen = false;
			italicOpen = false;
			underlineOpen = false;
			size = null;
			color = null;
		}

		/// <inheritdoc cref="ColorTable"/>
		protected override void ColorTable(
			List<Color> colors, bool hasDefaultColor, StringBuilder cpy,
			string str, int index, int length, Formatting formatting, TextAlign? align
		)
		{/* Does nothing in this context */}

		/// <inheritdoc cref="BeginBody"/>
		protected override void BeginBody(
			List<Color> colors, bool hasDefaultColor, StringBuilder cpy,
			string str, int index, int length, Formatting formatting, TextAlign? align
		)
		{
			if (align != null)
			{
				// Left alignment, and any other value, opens no div. Footer closes a div only for
				// Center and Right, so the two switches must stay in step.
				switch (align.Value.Horizontal)
				{
					case HAlign.Center:
						cpy.Append("<div style=\"text-align: center\">");
						break;
					case HAlign.Right:
						cpy.Append("<div style=\"text-align: right\">");
						break;
				}
			}
			if (formatting != null)
			{
				if (formatting.Bold)
				{ cpy.Append("<b>"); }
				if (formatting.Italic)
				{ cpy.Append("<i>"); }
				if (formatting.Underline)
				{ cpy.Append("<u>"); }
				// The size font element is always opened when formatting is given, even without an
				// explicit size; Footer closes it under the same condition.
				cpy.AppendFormat("<font style=\"font-size: {0}pt\">", formatting.Size);

				if (hasDefaultColor)
				{ cpy.AppendFormat("<span style=\"color: #{0}\">", formatting.Color.Value.ToRGBHex()); }
			}
		}

		/// <inheritdoc cref="Newline"/>
		protected override void Newline(
			ref int i, int newlineLength, List<Color> colors, bool hasDefaultColor,
			StringBuilder cpy, string str, int index, int length, Formatting formatting, TextAlign? align
		)
		{
			if (ConvertNewlines)
			{ cpy.Append("<br>"); }
			else
			{ cpy.Append(NonBRNewlineStyle); }
		}

		/// <inheritdoc cref="OpenMarkup"/>
		protected override void OpenMarkup(
			ref int i, MarkupTag markup, List<Color> colors, bool hasDefaultColor,
			StringBuilder cpy, string str, int index, int length, Formatting formatting, TextAlign? align
		)
		{
			// Closing happens in reverse order of opening (span, font, u, i, b) so the HTML stays
			// properly nested. Only tags opened by markup are closed; the defaults from BeginBody
			// stay open.
			if (markup.ResetAll)
			{
				if (color != null)
				{
					cpy.Append("</span>");
					color = null;
				}
				if (size != null)
				{
					cpy.Append("</font>");
					size = null;
				}
				if (underlineOpen)
				{
					cpy.Append("</u>");
					underlineOpen = false;
				}
				if (italicOpen)
				{
					cpy.Append("</i>");
					italicOpen = false;
				}
				if (boldOpen)
				{
					cpy.Append("</b>");
					boldOpen = false;
				}
			}
			else if (!markup.Reset)
			{
				if (markup.Bold && !boldOpen)
				{
					cpy.Append("<b>");
					boldOpen = true;
				}
				if (markup.Italic && !italicOpen)
				{
					cpy.Append("<i>");
					italicOpen = true;
				}
				if (markup.Underline && !underlineOpen)
				{
					cpy.Append("<u>");
					underlineOpen = true;
				}
				// A repeated size tag with the same value emits nothing. A different size closes
				// the previous font first, so size elements are never nested.
				if (markup.IsSize && markup.Size > 0 && size != markup.Size)
				{
					if (size != null)
					{ cpy.Append("</font>"); }
					cpy.AppendFormat("<font style=\"font-size: {0}pt\">", markup.Size);
					size = markup.Size;
				}
				// Colour follows the same rule as size: at most one markup span is open, and the
				// same colour twice is a no-op.
				if (markup.IsColor && markup.Color != null && color != markup.Color)
				{
					if (color != null)
					{ cpy.Append("</span>"); }
					cpy.AppendFormat("<span style=\"color: #{0}\">", markup.Color.Value.ToRGBHex());
					color = markup.Color;
				}
			}
			else
			{
				if (markup.Underline && underlineOpen)
				{
					cpy.Append("</u>");
					underlineOpen = false;
				}
				if (markup.Italic && italicOpen)
				{
					cpy.Append("</i>");
					italicOpen = false;
				}
				if (markup.Bold && boldOpen)
				{
					cpy.Append("</b>");
					boldOpen = false;
				}
				// A reset closes the markup-opened element no matter which size or colour it
				// carried; the defaults from BeginBody stay in effect.
				if (markup.IsSize && size != null)
				{
					cpy.Append("</font>");
					size = null;
				}
				if (markup.IsColor && color != null)
				{
					cpy.Append("</span>");
					color = null;
				}
			}
		}

		/// <inheritdoc cref="EndBody"/>
		protected override void EndBody(
			List<Color> colors, bool hasDefaultColor, StringBuilder cpy,
			string str, int index, int length, Formatting formatting, TextAlign? align
		)
		{/* Does nothing in this context */}

		/// <inheritdoc cref="Footer"/>
		protected override void Footer(
			List<Color> colors, bool hasDefaultColor, StringBuilder cpy,
			string str, int index, int length, Formatting formatting, TextAlign? align
		)
		{

			// Closes whatever markup left open before the default elements from BeginBody, in the
			// opposite order to how those were opened.
			if (color != null)
			{
				cpy.Append("</span>");
				color = null;
			}
			if (size != null)
			{
				cpy.Append("</font>");
				size = null;
			}
			if (underlineOpen)
			{
				cpy.Append("</u>");
				underlineOpen = false;
			}
			if (italicOpen)
			{
				cpy.Append("</i>");
				italicOpen = false;
			}
			if (boldOpen)
			{
				cpy.Append("</b>");
				boldOpen = false;
			}

			// Mirrors BeginBody in reverse: span, font, u, i, b.
			if (formatting != null)
			{
				if (hasDefaultColor)
				{ cpy.Append("</span>"); }
				cpy.Append("</font>");
				if (formatting.Underline)
				{ cpy.Append("</u>"); }
				if (formatting.Italic)
				{ cpy.Append("</i>"); }
				if (formatting.Bold)
				{ cpy.Append("</b>"); }
			}

			if (align != null)
			{
				switch (align.Value.Horizontal)
				{
					case HAlign.Center:
					case HAlign.Right:
						cpy.Append("</div>");
						break;
				}
			}
		}
	}

	/// <summary>
	/// Markup converter that converts from the brivizo markup to the Rich Text (Document)
	/// format (.rtf).
	/// </summary>
	public class MarkupRtfConverter : MarkupConverter
	{
		/// <summary>
		/// '\\' must be the first replacement. Otherwise the backslashes added for '{' and '}'
		/// would be doubled again.
		/// </summary>
		static readonly char[] escapedCharacters = new char[] { '\\', '{', '}' };
		static readonly List<string> escapeSequencesFrom = new List<string> { "\\", "{", "}" };
		static readonly List<string> escapeSequencesTo = new List<string> { "\\\\", "\\{", "\\}" };

		/// <summary>
		/// RTF \fs takes half-points, so 11 pt becomes 22 and 10.25 becomes Round(20.5).
		/// </summary>
		string SizeToRtf(double size)
		{ return (Calc.Round(size / 0.5)).ToStringInvariant(); }

		protected override bool HasColorTable { get { return true; } }

		/// <inheritdoc cref="AppendTextFragment"/>
		public override void AppendTextFragment(StringBuilder cpy, string str, int index, int length)
		{
			if (str == null) { throw new ArgumentNullException(nameof(str), "String provided to MarkupRtfConverter.AppendTextFragment can't be null"); }
			if (str.IndexOfAny(escapedCharacters, index, length) >= 0)
			{
				str = str.Substring(index, length);
				for (int i = 0; i < escapeSequencesFrom.Count; i++)
				{
					str = str.Replace(escapeSequencesFrom[i], escapeSequencesTo[i]);
				}
				cpy.Append(str);
			}
			else
			{ base.AppendTextFragment(cpy, str, index, length); }
		}

		/// <inheritdoc cref="Header"/>
		protected override void Header(
			StringBuilder cpy, string str, int index, int length, Formatting formatting, TextAlign? align
		)
		{
			// \deff0 chooses font 0 as the default, but this header writes no font table.
			cpy.AppendLine("{\\rtf1\\ansi\\deff0");
		}

		/// <inheritdoc cref="ColorTable"/>
		protected override void ColorTable(
			List<Color> colors, bool hasDefaultColor, StringBuilder cpy,
			string str, int index, int length, Formatting formatting, TextAlign? align
		)
		{
			// The leading ";" is the empty entry 0 (auto colour), so colour n of the list is
			// referenced as \cf(n+1).
			cpy.Append("{\\colortbl ;");
			foreach (Color color in colors)
			{ cpy.AppendFormat("\\red{0}\\green{1}\\blue{2};", color.R, color.G, color.B); }
			cpy.AppendLine("}");
		}

		/// <inheritdoc cref="BeginBody"/>
		protected override void BeginBody(
			List<Color> colors, bool hasDefaultColor, StringBuilder cpy,
			string str, int index, int length, Formatting formatting, TextAlign? align
		)
		{
			if (align != null)
			{
				switch (align.Value.Horizontal)
				{
					case HAlign.Left:
						cpy.Append("\\ql ");
						break;
					case HAlign.Center:
						cpy.Append("\\qc ");
						break;
					case HAlign.Right:
						cpy.Append("\\qr ");
						break;
				}
			}
			if (formatting != null)
			{
				if (formatting.Bold)
				{ cpy.Append("\\b "); }
				if (formatting.Italic)
				{ cpy.Append("\\i "); }
				if (formatting.Underline)
				{ cpy.Append("\\ul "); }
				cpy.AppendFormat("\\fs{0} ", SizeToRtf(formatting.Size));
				// \cf1 is the default colour placed first in the table; \cf0 is the auto colour.
				cpy.Append(hasDefaultColor ? "\\cf1 " : "\\cf0 ");
			}
		}

		/// <inheritdoc cref="Newline"/>
		protected override void Newline(
			ref int i, int newlineLength, List<Color> colors, bool hasDefaultColor,
			StringBuilder cpy, string str, int index, int length, Formatting formatting, TextAlign? align
		)
		{ cpy.Append("\\line "); }

		/// <inheritdoc cref="OpenMarkup"/>
		protected override void OpenMarkup(
			ref int i, MarkupTag markup, List<Color> colors, bool hasDefaultColor,
			StringBuilder cpy, string str, int index, int length, Formatting formatting, TextAlign? align
		)
		{
			// RTF has no open/close pairs, so a full reset re-emits the default formatting and
			// switches off bold, italic or underline that the defaults don't include.
			if (markup.ResetAll)
			{
				cpy.Append(formatting != null && formatting.Bold ? "\\b " : "\\b0 ");
				cpy.Append(formatting != null && formatting.Italic ? "\\i " : "\\i0 ");
				cpy.Append(formatting != null && formatting.Underline ? "\\ul " : "\\ul0 ");
				if (formatting != null)
				{ cpy.AppendFormat("\\fs{0} ", SizeToRtf(formatting.Size)); }
				cpy.Append(hasDefaultColor ? "\\cf1 " : "\\cf0 ");
				return;
			}
			if (markup.Bold)
			{ cpy.Append(markup.Reset ? "\\b0 " : "\\b "); }
			if (markup.Italic)
			{ cpy.Append(markup.Reset ? "\\i0 " : "\\i "); }
			if (markup.Underline)
			{ cpy.Append(markup.Reset ? "\\ul0 " : "\\ul "); }
			if (markup.IsColor && (markup.Color != null || markup.Reset))
			{ if (markup.Reset)
				{
					cpy.Append(hasDefaultColor ? "\\cf1 " : "\\cf0 ");
				}
				else
				{
					// IndexOf + 1 accounts for the empty entry 0. The colour was collected into
					// the table before the body, so it is always found.
					cpy.AppendFormat(
						"\\cf{0} ", (colors.IndexOf(markup.Color.Value) + 1).ToString()
					);
				}
			}
			if (markup.IsSize && (markup.Size > 0 || markup.Reset))
			{
				if (markup.Reset)
				{
					// With no default formatting there is no size to return to, so a size reset
					// writes nothing.
					if (formatting != null)
					{ cpy.AppendFormat("\\fs{0} ", SizeToRtf(formatting.Size)); }
				}
				else
				{ cpy.AppendFormat("\\fs{0} ", SizeToRtf(markup.Size)); }
			}
		}

		/// <inheritdoc cref="EndBody"/>
		protected override void EndBody(
			List<Color> colors, bool hasDefaultColor, StringBuilder cpy,
			string str, int index, int length, Formatting formatting, TextAlign? align
		)
		{/* Does nothing in this context */}

		/// <inheritdoc cref="Footer"/>
		protected override void Footer(
			List<Color> colors, bool hasDefaultColor, StringBuilder cpy,
			string str, int index, int length, Formatting formatting, TextAlign? align
		)
		{
			// Alignment control words take effect on a paragraph, so a closing \par is added
			// whenever alignment other than Left was set.
			if (align != null && align.Value.Horizontal != HAlign.Left)
			{
				cpy.AppendLine("\\par");
			}

			cpy.Append("}");
		}
	}

	/// <summary>
	/// Represents a single brivizo markup tag.
	/// Note that this representation stores data in an uncompressed way.
	/// </summary>
	public class MarkupTag
	{
		/// <summary>
		/// The type of the tag as a bitmask (inside a MarkupType value).
		/// </summary>
		public MarkupType Type { get; set; }
		/// <summary>
		/// The color of the tag, if present.
		/// </summary>
		public Color? Color { get; set; }
		/// <summary>
		/// The size of the tag, if present.
		/// </summary>
		public double Size { get; set; }
		/// <summary>
		/// The index of the tag; a negative value means it is not set.
		/// </summary>
		public int Index { get; set; }

		/// <summary>
		/// Constructs a markup tag.
		/// </summary>
		/// <param name="type"></param>
		/// <param name="color"></param>
		/// <param name="size"></param>
		/// <param name="index"></param>
		public MarkupTag(MarkupType type, Color? color = null, double size = 0, int index = -1)
		{
			Type = type;
			Color = color;
			Size = size;
			Index = index;
		}

		/// <summary>
		/// Returns a string representation of the markup tag, as human readable text.
		/// </summary>
		/// <returns></returns>
		public override string ToString()
		{
			if (IsSize)
			{ return (Reset ? "Size, Reset" : "Size: " + Size); }
			if (IsColor)
			{ return (Reset ? "Color, Reset" : "Color: " + Color); }

			if (Bold)
			{ if (Italic)
				{ if (Underline)
					{ return (Reset ? "Bold, Italic, Underline, Reset" : "Bold, Italic, Underline"); }
					else
					{ return (Reset ? "Bold, Italic, Reset" : "Bold, Italic"); }
				}
				else if (Underline)
				{ return (Reset ? "Bold, Underline, Reset" : "Bold, Underline"); }
				else
				{ return (Reset ? "Bold, Reset" : "Bold"); }
			}
			if (Italic)
			{ if (Underline)
				{ return (Reset ? "Italic, Underline, Reset" : "Italic, Underline"); }
				else
				{ return (Reset ? "Italic, Reset" : "Italic"); }
			}
			if (Underline)
			{ return (Reset ? "Underline, Reset" : "Underline"); }

			return "ResetAll";
		}

		/// <summary>
		/// Converts the markup to a compact string representation, which is efficient to store data in.
		/// Using the resulting string in a string of text will be read as a tag when converted
		/// with Markup.ConvertMarkup.
		/// </summary>
		/// <returns></returns>
		public string ToCode()
		{
			if (IsSize)
			{ return Markup.Size(Size); }
			if (IsColor)
			{ return Markup.Color(Color); }
			// Only the low three bits (bold, italic, underline) are kept, plus 64 when Reset is
			// set.
			return Markup.Write((MarkupType)(((int)Type & (int)MarkupType.BoldItalicUnderline) | (Reset ? (int)MarkupType.Reset : 0)));
		}

		/// <summary>
		/// Converts the markup to a human readable string representation.
		/// Using the resulting string in a string of text will be read as a tag when converted
		/// with Markup.ConvertMarkup.
		///
		/// Note that size values are always exactly four characters long, padded with leading zeroes,
		/// and truncated past the first four characters.
		/// </summary>
		/// <returns></returns>
		public string ToText()
		{
			switch (Type)
			{
				case MarkupType.ResetAll:
				case MarkupType.Reset: return "^mr";
				case MarkupType.Bold: return "^mb";
				case MarkupType.Italic: return "^mi";
				case MarkupType.Underline: return "^mu";
				case MarkupType.BoldItalic: return "^mb^mi";
				case MarkupType.BoldItalicUnderline: return "^mb^mi^mu";
				case MarkupType.BoldUnderline: return "^mb^mu";
				case MarkupType.ItalicUnderline: return "^mi^mu";
				case MarkupType.Color: return (Color == null ? "" : "^mc" + Color.Value.ToRGBAHex());
				// A size of zero or below has no text form, so an empty string is returned.
				case MarkupType.Size: if (Size <= 0) { return ""; }
					string sizeStr = Size.ToStringInvariant();
					if (sizeStr.Length > 4)
					{ return ((sizeStr[3] == '.') ? "^ms" + 0 + sizeStr.Substring(0, 3) : "^ms" + sizeStr.Substring(0, 4)); }
					else if (sizeStr.Length < 4)
					{ return "^ms" + new string('0', 4 - sizeStr.Length) + sizeStr; }
					return "^ms" + sizeStr;

				case MarkupType.Bold | MarkupType.Reset: return "^mB";
				case MarkupType.Italic | MarkupType.Reset: return "^mI";
				case MarkupType.Underline | MarkupType.Reset: return "^mU";
				case MarkupType.Bold | MarkupType.Italic | MarkupType.Reset: return "^mB^mI";
				case MarkupType.Bold | MarkupType.Italic | MarkupType.Underline | MarkupType.Reset: return "^mB^mI^mU";
				case MarkupType.Bold | MarkupType.Underline | MarkupType.Reset: return "^mB^mU";
				case MarkupType.Italic | MarkupType.Underline | MarkupType.Reset: return "^mI^mU";
				case MarkupType.Size | MarkupType.Reset: return "^mS";
				case MarkupType.Color | MarkupType.Reset: return "^mC";

				default:
					// Any other type is written as its number with at least two digits, so 5
					// becomes "^mx05"; negative values are clamped to 0.
					int code = Math.Max(0, (int)Type);
					return "^mx" + (code < 10 ? "0" + code.ToStringInvariant() : code.ToStringInvariant());
			}
		}

		/// <summary>
		/// Returns the length of the tag's compact string representation, as returned by ToCode.
		/// </summary>
		public int Length
		{
			get
			{
				// Reset tags are checked first, so a size or colour reset is 2 characters, like a
				// style tag. Only setting tags carry a payload: 4 characters for colour, 2 for
				// size.
				if ((Type & MarkupType.Reset) == MarkupType.Reset)
				{ return 1 + 1; }
				else if (Type == MarkupType.Color)
				{ return (1 + 1) + 4; }
				else if (Type == MarkupType.Size)
				{ return (1 + 1) + 2; }
				else
				{ return 1 + 1; }
			}
		}

		/// <summary>
		/// Returns true if the markup is set to set the bold font state, or reset.
		/// </summary>
		public bool Bold { get { return ((Type & MarkupType.Bold) != 0); } }
		/// <summary>
		/// Returns true if the markup is set to set the italic font state, or reset.
		/// </summary>
		public bool Italic { get { return ((Type & MarkupType.Italic) != 0); } }
		/// <summary>
		/// Returns true if the markup is set to set the underline font state, or reset.
		/// </summary>
		public bool Underline { get { return ((Type & MarkupType.Underline) != 0); } }
		/// <summary>
		/// Returns true if the markup is set to set the font color, or reset it.
		/// </summary>
		public bool IsColor { get { return ((Type & MarkupType.Color) != 0); } }
		/// <summary>
		/// Returns true if the markup is set to set the font size, or reset it.
		/// </summary>
		public bool IsSize { get { return ((Type & MarkupType.Size) != 0); } }
		/// <summary>
		/// Returns true if the markup is set to reset the paired font state/states.
		/// </summary>
		public bool Reset { get { return ((Type & MarkupType.Reset) != 0); } }
		/// <summary>
		/// Returns true if the markup is set to reset all font state.
		/// </summary>
		public bool ResetAll { get { return (Type == MarkupType.ResetAll); } }
		/// <summary>
		/// Returns the premultiplied version of the color, using <see cref="Color.Premultiply()" />.
		/// </summary>
		/// <returns></returns>
		public Color Premultiplied { get { return Color?.Premultiply() ?? Brivizo.Color.TransparentBlack; } }
		/// <summary>
		/// Returns true if the Index property is set (it's >= 0).
		/// </summary>
		public bool HasIndex { get { return Index >= 0; } }
	}
}
