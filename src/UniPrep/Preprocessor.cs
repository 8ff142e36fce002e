/*
 * Lexes the source using the given prefix, parses the tokens into a chunk tree, and then compiles
 * that tree into a single output string.
 */
using System.Text;

namespace UniPrep
{
    /// <summary>
    /// Preprocesses source code.
    /// </summary>
    public static class Preprocessor
    {
        public static string PreprocessString(string source, CompileArgs args)
        {
            var lexer = new Lexer(source, args.Prefix);
            lexer.Lex(args);

            var parser = new Parser(lexer.Tokens);
            var rootChunk = parser.Parse();

            var builder = new StringBuilder();
            rootChunk.Compile(builder, args);
            return builder.ToString();
        }
    }
}
