using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace UniPrep
{
    /// <summary>
    /// Replaces whole words in a line that are defined names with a value by that value.
    /// Values are put in as they are and not scanned again.
    /// </summary>
    public class MacroParser
    {
        static readonly Regex Word = new Regex(@"\w+");

        readonly Dictionary<string, string> defines;

        public MacroParser(Dictionary<string, string> defines)
        {
            this.defines = defines;
        }

        public string Replace(string line)
        {
            return Word.Replace(line, match => defines.TryGetValue(match.Value, out var value) && value != null ? value : match.Value);
        }
    }
}
