using System.IO;
using System.Text;

namespace UniPrep
{
    /// <summary>
    /// Includes a file named relative to CompileArgs.IncludePath: preprocessed with the same
    /// arguments (include), or copied unchanged (includeraw).
    /// </summary>
    public class IncludeChunk : Chunk
    {
        public string FileName;
        readonly bool preprocess;

        public IncludeChunk(bool preprocess)
        {
            this.preprocess = preprocess;
        }

        public override void Parse(Parser parser)
        {
            FileName = parser.Consume(preprocess ? DirectiveType.Include : DirectiveType.IncludeRaw).Value;
        }

        public override void Compile(StringBuilder builder, CompileArgs args)
        {
            var text = File.ReadAllText(Path.Combine(args.IncludePath, FileName));
            builder.Append(preprocess ? Preprocessor.PreprocessString(text, args) : text);
        }
    }
}
