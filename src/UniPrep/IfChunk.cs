using System.Text;

namespace UniPrep
{
    /// <summary>
    /// An if (or elseif) with its body. An elseif that follows is parsed as a nested IfChunk
    /// in Else, and the last chunk of the chain consumes the endif.
    /// </summary>
    public class IfChunk : Chunk
    {
        public string Condition;
        public BlockChunk Body;
        public Chunk Else;
        readonly DirectiveType type;

        public IfChunk(DirectiveType type)
        {
            this.type = type;
        }

        public override void Parse(Parser parser)
        {
            Condition = parser.Consume(type).Value;
            Body = new BlockChunk();
            Body.Parse(parser, DirectiveType.EndIf);

            switch (parser.LookAhead().Type)
            {
                case DirectiveType.ElseIf:
                    Else = new IfChunk(DirectiveType.ElseIf);
                    Else.Parse(parser);
                    break;

                case DirectiveType.Else:
                    parser.Consume(DirectiveType.Else);
                    var block = new BlockChunk();
                    block.Parse(parser, DirectiveType.EndIf);
                    Else = block;
                    parser.Consume(DirectiveType.EndIf);
                    break;

                default:
                    parser.Consume(DirectiveType.EndIf);
                    break;
            }
        }

        /// <summary>
        /// A name holds when it is defined; !name holds when it is not.
        /// </summary>
        bool Holds(CompileArgs args)
        {
            if (Condition.StartsWith('!'))
            {
                return !args.Defines.ContainsKey(Condition.Substring(1).Trim());
            }
            return args.Defines.ContainsKey(Condition);
        }

        public override void Compile(StringBuilder builder, CompileArgs args)
        {
            if (Holds(args))
            {
                Body.Compile(builder, args);
            }
            else if (Else != null)
            {
                Else.Compile(builder, args);
            }
        }
    }
}
