using System.Text;

namespace UniPrep
{
    /// <summary>
    /// A text line, written with defined names replaced by their values.
    /// </summary>
    public class LineChunk : Chunk
    {
        public string Text;

        public override void Parse(Parser parser)
        {
            Text = parser.Consume(DirectiveType.Text).Value;
        }

        public override void Compile(StringBuilder builder, CompileArgs args)
        {
            builder.Append(new MacroParser(args.Defines).Replace(Text)).Append('\n');
        }
    }
}
