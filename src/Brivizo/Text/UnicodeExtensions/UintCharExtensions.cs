/*
 * Classifies code points held as uint using fixed numeric ranges, with no culture or Unicode
 * tables; apart from IsMarkup, which compares with Markup.StartChar, each test is a plain range
 * check.
 */
namespace Brivizo.Text.UnicodeExtensions
{
    public static class UintCharExtensions
    {
        public static bool IsMarkup(this uint chr)
        {
            return chr == Markup.StartChar;
        }

        // Control code subset of the ISO-8859-1 superset character encoding
        // http://msdn.microsoft.com/en-us/library/system.char.iscontrol.aspx
        public static bool IsControl(this uint c)
        {
            return (c >= 0x00 && c <= 0x1F || c >= 0x80 && c <= 0x9F || c == 0x7F);
        }

        // Control codes excluding UNIX whitespace characters
        public static bool IsNonPrintableControl(this uint c)
        {
            // These are the control codes below 0x80 minus tab, line feed and carriage return
            // (0x09, 0x0A, 0x0D); unlike IsControl, the 0x80–0x9F block is left out.
            return (
                c >= 0x00 && c <= 0x08 ||
                c >= 0x0B && c <= 0x0C ||
                c >= 0x0E && c <= 0x1F ||
                c == 0x7F
            );
        }

        public static bool IsPrintableAscii(this uint c)
        {
            // Space (0x20) through tilde (0x7E) counts; 0x7F is excluded.
            return c > 0x1F && c < 0x7F;
        }

        public static bool IsDigit(this uint c)
        {
            return (c >= 0x30 && c <= 0x39); // 0-9
        }

        public static bool IsAsciiLetter(this uint c, bool allowUpper = true, bool allowLower = true)
        {
            return (c >= 0x41 && c <= 0x5A && allowUpper ||  // A-Z
                    c >= 0x61 && c <= 0x7A && allowLower);   // a-z
        }

        public static bool IsNewLine(this uint c)
        {
            return c == 0x0A;
        }

        public static bool IsWhiteSpace(this uint c)
        {
            // Only space, line feed, tab and carriage return count; form feed and vertical tab do
            // not.
            return (c == 0x20 || c == 0x0A || c == 0x09 || c == 0x0D);
        }
    }
}
