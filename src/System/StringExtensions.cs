/*
 * Adds string helpers for counting, newline stripping, escaping, emptiness checks, multi-substring
 * search and a rotating-XOR hash. RemoveNewlines and Escape share one thread-static StringBuilder.
 * Each copies runs of unchanged characters between the special characters it finds, tracked by a
 * margin index, and clears the builder in a finally block so the next call on that thread starts
 * empty. Both return the input string itself when they cover the whole string and change nothing.
 */
using System;
using System.Text;

using Brivizo;

namespace System {
    public static class StringExtensions {
        public static bool Equals(this string s, string other, bool caseSensitive) {
            if (caseSensitive)
                return s == other;
            else
                return StringHelper.CaseInsensitiveComparer.Equals(s, other);
        }

        public static int Count(this string str, char c) {
            return Count(str, c, 0, str.Length);
        }

        public static int Count(this string str, char c, int index) {
            return Count(str, c, index, str.Length - index);
        }

        /// <summary>
        /// Counts str[index] through str[index + length - 1]; a range past the end throws from the
        /// indexer.
        /// </summary>
        public static int Count(this string str, char c, int index, int length) {
            int count = 0;

            for (int i = index; i < index + length; i++) {
                if (str[i] == c)
                    count++;
            }

            return count;
        }

        public static string RemoveNewlines(this string str) {
            return RemoveNewlines(str, 0, str.Length);
        }

        /// <summary>
        /// One builder per thread, so concurrent calls on different threads never share it; it is
        /// created lazily on first use.
        /// </summary>
        [ThreadStatic]
        static StringBuilder _stringCopyBuilder;

        static StringBuilder stringCopyBuilder {
            get { return _stringCopyBuilder ?? (_stringCopyBuilder = new StringBuilder()); }
        }

        public static string RemoveNewlines(this string str, int index, int length) {
            var sb = stringCopyBuilder;

            try {
                // Margin marks the start of the next run not yet copied into the builder.
                int margin = index;
                int indexBound = index + length;

                for (int i = index; i < indexBound; i++) {
                    var ch = str[i];

                    if (ch == '\r') {
                        if (i - margin > 0)
                            sb.Append(str, margin, i - margin);
                        // A "\r\n" pair is skipped as one newline by advancing i past the '\n'.
                        // For "a\r\nb", "a" is copied, margin moves to 3, and the tail "b" gives
                        // "ab".
                        if (i + 1 < indexBound && str[i + 1] == '\n')
                            i++;

                        margin = i + 1;
                    } else if (ch == '\n') {
                        if (i - margin > 0)
                            sb.Append(str, margin, i - margin);

                        margin = i + 1;
                    }
                }

                // No changes are needed, return original object without copying.
                if (margin == 0 && length == str.Length)
                    return str;

                // Add ending part of string to serialized result.
                if (indexBound - margin > 0)
                    sb.Append(str, margin, indexBound - margin);

                return sb.ToString();
            } finally {
                // Clears even after an exception or early return, so leftover text never leaks
                // into the next call on this thread.
                sb.Clear();
            }
        }

        public static string Escape(this string str, StringEscapeStyle target) {
            return Escape(str, 0, str.Length, target);
        }

        public static string Escape(this string str, int index, int length, StringEscapeStyle target) {
            var sb = stringCopyBuilder;

            try {
                // The optional-escape flags are read first and then removed from target, so the
                // exact comparisons with Javascript and Json below still succeed when flags are
                // combined.
                bool escapeSingleQuote = (target & StringEscapeStyle.EscapeSingleQuote) != 0;
                bool escapeQuestionMark = (target & StringEscapeStyle.EscapeQuestionMark) != 0;
                bool escapeForwardSlash = (target & StringEscapeStyle.EscapeForwardSlash) != 0;

                target &= ~StringEscapeStyle.EscapeSingleQuote;
                target &= ~StringEscapeStyle.EscapeQuestionMark;
                target &= ~StringEscapeStyle.EscapeForwardSlash;

                int margin = index;
                int indexBound = index + length;

                for (int i = index; i < indexBound; i++) {
                    var ch = str[i];

                    // Control characters, backslash and double quote are always escaped; single
                    // quote, question mark and forward slash only when their flags were set.
                    if (CharExtensions.IsControl(ch) || ch == '\\' || ch == '"' || (escapeSingleQuote && ch == '\'') || (escapeQuestionMark && ch == '?') || (escapeForwardSlash && ch == '/')) {
                        if (i - margin > 0) {
                            sb.Append(str, margin, i - margin);
                        }

                        margin = i + 1;

                        // Javascript output has short forms for \b \f \n \r \t \v and the flagged
                        // quote, question mark and slash. Other controls, such as '\a', fall to \x
                        // followed by the low byte written by ToHex.
                        if (target == StringEscapeStyle.Javascript) {
                            switch (ch) {
                                case '\b': sb.Append("\\b"); break;
                                case '\f': sb.Append("\\f"); break;
                                case '\n': sb.Append("\\n"); break;
                                case '\r': sb.Append("\\r"); break;
                                case '\t': sb.Append("\\t"); break;
                                case '\v': sb.Append("\\v"); break;
                                case '\'': sb.Append("\\\'"); break;
                                case '"': sb.Append("\\\""); break;
                                case '\\': sb.Append("\\\\"); break;
                                case '?': sb.Append("\\?"); break;
                                case '/': sb.Append("\\/"); break;
                                default:
                                    sb.Append("\\x");
                                    ((byte)ch).ToHex(sb, false);
                                    break;
                            }
                        } else if (target == StringEscapeStyle.Json) {
                            switch (ch) {
                                case '\b': sb.Append(@"\b"); break;
                                case '\f': sb.Append(@"\f"); break;
                                case '\n': sb.Append(@"\n"); break;
                                case '\r': sb.Append(@"\r"); break;
                                case '\t': sb.Append(@"\t"); break;
                                case '"': sb.Append(@"\"""); break;
                                case '\\': sb.Append(@"\\"); break;
                                case '/': sb.Append(@"\/"); break;
                                default:
                                    sb.Append(@"\u00");
                                    ((byte)ch).ToHex(sb, false);
                                    break;
                            }
                        } else {
                            // Any other target, with no flags, uses C-style escapes, including \a,
                            // \v and \?.
                            switch (ch) {
                                case '\a': sb.Append(@"\a"); break;
                                case '\b': sb.Append(@"\b"); break;
                                case '\f': sb.Append(@"\f"); break;
                                case '\n': sb.Append(@"\n"); break;
                                case '\r': sb.Append(@"\r"); break;
                                case '\t': sb.Append(@"\t"); break;
                                case '\v': sb.Append(@"\v"); break;
                                case '\'': sb.Append(@"\'"); break;
                                case '"': sb.Append(@"\"""); break;
                                case '\\': sb.Append(@"\\"); break;
                                case '?': sb.Append(@"\?"); break;
                                default:
                                    sb.Append(@"\x");
                                    ((byte)ch).ToHex(sb, false);
                                    break;
                            }
                        }
                    }
                }

                // No changes are needed, return original object without copying.
                if (margin == 0 && length == str.Length)
                    return str;

                // Add ending part of string to serialized result.
                if (indexBound - margin > 0) {
                    sb.Append(str, margin, indexBound - margin);
                }

                return sb.ToString();
            } finally {
                sb.Clear();
            }
        }

        public static bool IsNewline(this string s, int index, out NewlineInfo newline) {
            // An index outside the string is not an error; it returns false with a default
            // NewlineInfo.
            if (index < 0 || index >= s.Length) {
                newline = new NewlineInfo();
                return false;
            }

            // On a '\r' followed by '\n', reports the pair starting at index with width 2; a lone
            // '\r' has width 1.
            if (s[index] == '\r') {
                if (index + 1 < s.Length && s[index + 1] == '\n') {
                    newline = new NewlineInfo(index, 2);
                    return true;
                }

                newline = new NewlineInfo(index, 1);
                return true;
            }

            if (s[index] == '\n') {
                // An index on the '\n' of a "\r\n" pair reports the pair from its '\r', so both
                // positions of the pair give the same result.
                if (index - 1 >= 0 && s[index - 1] == '\r') {
                    newline = new NewlineInfo(index - 1, 2);
                    return true;
                }

                newline = new NewlineInfo(index, 1);
                return true;
            }

            newline = new NewlineInfo();
            return false;
        }

        public static bool IsEmpty(this string s, bool trimWhiteSpace = false) {
            if (trimWhiteSpace && s != null)
                s = s.Trim();

            // A null string returns false here, since null does not equal "".
            return s == "";
        }

        public static bool IsNullOrEmpty(this string s, bool trimWhiteSpace = false) {
            if (trimWhiteSpace && s != null)
                s = s.Trim();

            return s == null || s == "";
        }

        /// <summary>
        /// True only for a non-null string that is non-empty after optional trimming, so "  " with
        /// trimWhiteSpace set returns false.
        /// </summary>
        public static bool HasValue(this string s, bool trimWhiteSpace = false) {
            if (trimWhiteSpace && s != null)
                s = s.Trim();

            return s != null && s != "";
        }

        /// <summary>
        /// A reused one-element array per thread, so Split(string) does not allocate a separator
        /// array on each call.
        /// </summary>
        [ThreadStatic]
        static string[] _splitArgArr;

        static string[] splitArgArr {
            get { return _splitArgArr ?? (_splitArgArr = new string[1]); }
        }

        public static string[] Split(this string str, string sep) {
            var args = splitArgArr;
            args[0] = sep;
            // StringSplitOptions.None keeps empty entries, so "a,,b" split on "," gives three
            // parts.
            return str.Split(args, StringSplitOptions.None);
        }

        /// <summary>
        /// Returns the smallest start index found among all search strings, or -1 when none occur.
        /// Each string is searched in full, with no early exit.
        /// </summary>
        public static int IndexOfAny(this string str, string[] searchStrings) {
            int lowestIndex = -1;

            for (int i = 0; i < searchStrings.Length; i++) {
                var result = str.IndexOf(searchStrings[i]);

                if (result > -1) {
                    if (lowestIndex > -1)
                        lowestIndex = Math.Min(lowestIndex, result);
                    else
                        lowestIndex = result;
                }
            }

            return lowestIndex;
        }

        public static int IndexOfAny(this string str, System.Collections.Generic.IEnumerable<string> searchStrings) {
            int lowestIndex = -1;

            foreach (var search in searchStrings) {
                var result = str.IndexOf(search);

                if (result > -1) {
                    if (lowestIndex > -1)
                        lowestIndex = Math.Min(lowestIndex, result);
                    else
                        lowestIndex = result;
                }
            }

            return lowestIndex;
        }

        public static int GetUniqueHash(this string text, UniqueStringHash version) {
            // Every version value, including unknown ones, currently uses the V0 hash.
            switch (version) {
                case UniqueStringHash.V0:
                default:
                    return GetUniqueHashV0(text);
            }
        }

        static int Rotl(int value, int bits) {
            // A zero shift returns the value unchanged.
            if (bits == 0)
                return value;

            return (value << bits) | (value >> (32 - bits));
        }

        static int GetUniqueHashV0(string text) {
            int hash = 0;

            int bits = 0;
            // Each character is rotated left by 0, 8, 16, 24, then 0 bits again and XORed in. For
            // "ab", 0x61 ^ (0x62 << 8) gives 0x6261.
            for (int i = 0; i < text.Length; i++) {
                var charVal = text[i] & 0xFFFF;

                int rot = Rotl(charVal, bits);

                hash = (hash ^ rot);
                bits = (bits + 8) % 32;
            }

            return hash;
        }
    }
}
