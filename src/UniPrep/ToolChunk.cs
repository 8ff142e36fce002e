using System.Text;

namespace UniPrep
{
    /// <summary>
    /// A line meant for the tool that reads the output: its text after the directive word is
    /// written as a line as it is, without replacing defined names.
    /// </summary>
    public class ToolChunk : Chunk
    {
        public string Text;

        public override void Parse(Parser parser)
        {
            Text = parser.Consume(DirectiveType.Tool).Value;
        }

        public override void Compile(StringBuilder builder, CompileArgs args)
        {
            builder.Append(Text).Append('\n');
        }
    }
}
