namespace System
{
	public static partial class CharExtensions
	{
        /// <summary>
        /// Indicates whether the character is the markup character (0x06).
        /// </summary>
        /// <param name="chr">Character to check.</param>
        /// <returns>Returns true if <paramref name="chr"/> is the markup character.</returns>
        public static bool IsMarkup(
			this char chr
		) => chr == '\x06';

        /// <summary>Indicates whether the character is a CJK symbol, kana, fullwidth form or common CJK ideograph.</summary>
        /// <param name="c">The character to check.</param>
        public static bool IsKana(
			this char c
		) => (c >= 0x3000 && c <= 0x30ff) ||
             (c >= 0xFF00 && c <= 0xFFEF) ||
             (c >= 0x4E00 && c <= 0x9FAF);

        /// <summary>Indicates whether the code point is any Unicode control character. Control)</summary>
        /// <param name="c">The character to check.</param>
        public static bool IsControl(
			this char c
		) => (c >= 0x0000 && c <= 0x001F) ||
             (c >= 0x0080 && c <= 0x009F) ||
             (c == 0x007F);

        /// <summary>
        /// Invalid non-printable control characters
        /// Practically: Any ASCII control character except LF, Tab and CR
        /// https://docs.microsoft.com/en-us/previous-versions/aspnet/ms994328(v=msdn.10)
        /// </summary>
        /// <param name="c">The character to check.</param>
        public static bool IsNonPrintableControl(
			this char c
		) => (c >= 0x0000 && c <= 0x0008) ||
             (c == 0x000B) ||
             (c == 0x000C) ||
             (c >= 0x000E && c <= 0x001F) ||
             (c == 0x007F);

        /// <summary>
        /// Printable ASCII characters, from space through tilde.
        /// </summary>
        /// <param name="c">The character to check.</param>
        public static bool IsPrintableAscii(
			this char c
		) => c > 0x001F && c < 0x007F;

        /// <summary>
        /// Any digit
        /// </summary>
        /// <param name="c">The character to check</param>
        public static bool IsDigit(
			this char c
		) => (c >= '0' && c <= '9');

        /// <summary>
        /// An upper case or lower case English letter.
        /// </summary>
        /// <param name="c">The character to check.</param>
        /// <param name="allowUpper">(default: true) Indicates whether to allow uppercase.</param>
        /// <param name="allowLower">(default: true) Indicates whether to allow lowercase.</param>
        public static bool IsAsciiLetter(
			this char c,
			bool allowUpper = true,
			bool allowLower = true
		) => (((c >= 'A' && c <= 'Z') && allowUpper) ||
             ((c >= 'a' && c <= 'z') && allowLower));

		/// <summary>
		/// Only LF counts. A lone CR, or the CR of a CRLF pair, returns false.
		/// </summary>
		public static bool IsNewLine(
			this char c
		) => (c == '\n');

		/// <summary>
		/// Only these four characters count. Vertical tab, form feed and no-break space return
		/// false, unlike char.IsWhiteSpace.
		/// </summary>
		public static bool IsWhiteSpace(
			this char c
		) => (c == ' ') || (c == '\n') || (c == '\t') || (c == '\r');
	}
}
