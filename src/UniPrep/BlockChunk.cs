using System.Collections.Generic;
using System.Text;

namespace UniPrep
{
    /// <summary>
    /// A run of chunks, read until an end directive which is left for the caller to consume.
    /// </summary>
    public class BlockChunk : Chunk
    {
        public List<Chunk> Chunks = new List<Chunk>();

        public override void Parse(Parser parser)
        {
            Parse(parser, DirectiveType.EndOfFile);
        }

        /// <summary>
        /// An end of EndIf (an if body) also stops at ElseIf and Else.
        /// </summary>
        public void Parse(Parser parser, DirectiveType end)
        {
            while (!IsEnd(parser.LookAhead().Type, end))
            {
                Chunks.Add(parser.ParseChunk(parser.LookAhead()));
            }
        }

        static bool IsEnd(DirectiveType type, DirectiveType end)
        {
            if (end == DirectiveType.EndIf)
            {
                return type == DirectiveType.EndIf || type == DirectiveType.ElseIf || type == DirectiveType.Else;
            }
            return type == end;
        }

        public override void Compile(StringBuilder builder, CompileArgs args)
        {
            foreach (var chunk in Chunks)
            {
                chunk.Compile(builder, args);
            }
        }
    }
}
