using System.Text;

namespace UniPrep
{
    /// <summary>
    /// A comment line: it writes nothing.
    /// </summary>
    public class CommentChunk : Chunk
    {
        public override void Parse(Parser parser)
        {
            parser.Consume(DirectiveType.Comment);
        }

        public override void Compile(StringBuilder builder, CompileArgs args)
        {
            // Nothing to write.
        }
    }
}
