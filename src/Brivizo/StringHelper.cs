using System;
using System.Collections.Generic;
using System.Text;

namespace Brivizo {
    /// <summary>
    /// How StringExtensions.Escape writes special characters. Javascript and Json pick their own
    /// tables; the flags add characters to escape.
    /// </summary>
    [Flags]
    public enum StringEscapeStyle {
        Javascript = 1,
        Json = 2,
        EscapeSingleQuote = 0x100,
        EscapeQuestionMark = 0x200,
        EscapeForwardSlash = 0x400
    }

    /// <summary>
    /// Versions of StringExtensions.GetUniqueHash; a stored hash stays valid while its version does.
    /// </summary>
    public enum UniqueStringHash {
        V0
    }

    public static class StringHelper {
        public static readonly StringComparer CaseInsensitiveComparer = StringComparer.OrdinalIgnoreCase;

        const string lowerHexDigits = "0123456789abcdef";

        /// <summary>
        /// Appends the byte as two hex digits, high nibble first; uppercase as AppendHex unless
        /// lowerCase is set.
        /// </summary>
        public static void ToHex(this byte value, StringBuilder sb, bool lowerCase) {
            if (!lowerCase) {
                sb.AppendHex(value);
                return;
            }
            sb.Append(lowerHexDigits[value >> 4]);
            sb.Append(lowerHexDigits[value & 0x0F]);
        }
    }

    public static class EnumHelper {
        public static T[] GetValues<T>() where T : struct, Enum {
            return Enum.GetValues<T>();
        }

        /// <summary>
        /// Gives the constant with the value, or false when the enum defines none.
        /// </summary>
        public static bool TryCast<T>(int value, out T result) where T : struct, Enum {
            foreach (var item in Enum.GetValues<T>()) {
                if (Convert.ToInt32(item) == value) {
                    result = item;
                    return true;
                }
            }
            result = default(T);
            return false;
        }
    }
}
