using System.Collections.Generic;
using System.IO;

namespace UniPrep
{
    /// <summary>
    /// Turns source text into one token per line: a directive token for a line that starts
    /// (after leading whitespace) with the prefix and a directive word, a Text token otherwise.
    /// </summary>
    public class Lexer
    {
        static readonly Dictionary<string, DirectiveType> Words = new Dictionary<string, DirectiveType>
        {
            { "define", DirectiveType.Define },
            { "undef", DirectiveType.Undef },
            { "if", DirectiveType.If },
            { "elseif", DirectiveType.ElseIf },
            { "else", DirectiveType.Else },
            { "endif", DirectiveType.EndIf },
            { "include", DirectiveType.Include },
            { "includeraw", DirectiveType.IncludeRaw },
            { "comment", DirectiveType.Comment },
            { "tool", DirectiveType.Tool },
        };

        public List<Token> Tokens;
        readonly string source;
        readonly string prefix;

        public Lexer(string source, string prefix)
        {
            this.source = source;
            this.prefix = prefix;
        }

        public void Lex(CompileArgs args)
        {
            Tokens = new List<Token>();
            var reader = new StringReader(source);
            string line;
            int lineNumber = 0;
            while ((line = reader.ReadLine()) != null)
            {
                lineNumber += 1;
                Tokens.Add(LexLine(line, lineNumber));
            }
        }

        Token LexLine(string line, int lineNumber)
        {
            var trimmed = line.TrimStart();
            if (trimmed.StartsWith(prefix, System.StringComparison.Ordinal))
            {
                // Splits into the directive word and the rest of the line.
                var parts = trimmed.Substring(prefix.Length).Split((char[])null, 2);
                if (Words.TryGetValue(parts[0], out var type))
                {
                    var value = parts.Length > 1 ? parts[1].Trim() : "";
                    // A define with only a name, and no value after it, is a blank define.
                    if (type == DirectiveType.Define && value.Split((char[])null, 2).Length < 2)
                    {
                        type = DirectiveType.DefineBlank;
                    }
                    return new Token(type, value, lineNumber);
                }
            }
            return new Token(DirectiveType.Text, line, lineNumber);
        }
    }
}
