using System.Text;

namespace UniPrep
{
    /// <summary>
    /// Removes a defined name at this point of the output.
    /// </summary>
    public class UndefChunk : Chunk
    {
        public string Name;

        public override void Parse(Parser parser)
        {
            Name = parser.Consume(DirectiveType.Undef).Value;
        }

        public override void Compile(StringBuilder builder, CompileArgs args)
        {
            args.Defines.Remove(Name);
        }
    }
}
