using System.Text;

namespace UniPrep
{
    /// <summary>
    /// Defines a name at this point of the output: "define NAME value" gives it the rest of the
    /// line as value, "define NAME" defines it without a value.
    /// </summary>
    public class DefineChunk : Chunk
    {
        public string Name;
        public string Value;
        readonly DirectiveType type;

        public DefineChunk(DirectiveType type)
        {
            this.type = type;
        }

        public override void Parse(Parser parser)
        {
            var parts = parser.Consume(type).Value.Split((char[])null, 2);
            Name = parts[0];
            Value = type == DirectiveType.Define ? parts[1].Trim() : null;
        }

        public override void Compile(StringBuilder builder, CompileArgs args)
        {
            args.Defines[Name] = Value;
        }
    }
}
