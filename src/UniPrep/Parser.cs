/*
 * Turns a flat token list into a tree of chunks. The parser passes itself to each chunk, so the
 * chunks share its Tokens and its Index cursor, and can read and advance them through LookAhead
 * and Consume. ParseChunk maps one directive token to a new chunk and lets that chunk parse
 * itself. Parse resets Macros but not Index, so a second call continues from wherever the cursor
 * stopped.
 */
using System;
using System.Collections.Generic;

namespace UniPrep
{
    public class Parser
    {
        /// <summary>
        /// Null until Parse runs, which then replaces it with a new empty list.
        /// </summary>
        public List<MacroParser> Macros;
        public List<Token> Tokens;
        /// <summary>
        /// Position of the next unread token. It starts at 0, and Consume moves it forward by one
        /// on each successful match.
        /// </summary>
        public int Index;

        public Parser(List<Token> tokens)
        {
            Tokens = tokens;
        }

        public Chunk Parse()
        {
            Macros = new List<MacroParser>();
            var result = new BlockChunk();
            // EndOfFile is the root block's end type, and it is also what LookAhead reports once
            // Index runs past the last token.
            result.Parse(this, DirectiveType.EndOfFile);
            return result;
        }

        public Chunk ParseChunk(Token token)
        {
            Chunk result;
            // Only the chunk type is chosen here. Index is not moved, so the chunk's Parse starts
            // reading at this same token.
            switch(token.Type)
            {
                case DirectiveType.Text:
                    result = new LineChunk();
                    break;

                case DirectiveType.If:
                    result = new IfChunk(DirectiveType.If);
                    break;

                case DirectiveType.Else:
                case DirectiveType.ElseIf:
                case DirectiveType.EndIf:
                    // The handling of #else, #elseif, and #endif is done by the #if chunk.
                    // This is because those directives are only valid after a #if
                    throw new Exception("Unexpected directive " + token.Type.ToStringInvariant());

                case DirectiveType.Include:
                    result = new IncludeChunk(true);
                    break;
                case DirectiveType.IncludeRaw:
                    result = new IncludeChunk(false);
                    break;

                case DirectiveType.Define:
                    result = new DefineChunk(DirectiveType.Define);
                    break;
                case DirectiveType.DefineBlank:
                    result = new DefineChunk(DirectiveType.DefineBlank);
                    break;

                case DirectiveType.Comment:
                    result = new CommentChunk();
                    break;

                case DirectiveType.Undef:
                    result = new UndefChunk();
                    break;

                case DirectiveType.Tool:
                    result = new ToolChunk();
                    break;

                default:
                    throw new Exception("Unexpected directive " + token.Type.ToStringInvariant());
            }

            result.Parse(this);
            return result;
        }

        /// <summary>Gets the token at index Index+offset</summary>
        public Token LookAhead(int offset=0)
        {
            // Past the end of the list, a synthetic EndOfFile token with a null Value and Line -1
            // is returned instead of an exception. For example, with 3 tokens, Index 2 and offset
            // 1 give this token.
            if (Index+offset >= Tokens.Count)
            {
                return new Token(DirectiveType.EndOfFile, null, -1);
            }
            else
            {
                return Tokens[Index+offset];
            }
        }

        /// <summary>
        /// Gets the token at Index and places Index one position later.
        /// 
        /// Raises an exception if type does not match the current token's type.
        /// </summary>
        public Token Consume(DirectiveType type)
        {
            if (Index >= Tokens.Count)
            {
                throw new Exception("Unexpected end of file in parser.");
            }

            var token = Tokens[Index];
            // On a mismatch Index is left unchanged, because the increment only happens after this
            // check.
            if (token.Type != type)
            {
                throw new Exception("Expected type '" + type.ToStringInvariant() + "' but found type '" + token.Type.ToStringInvariant() + "'.");
            }

            Index += 1;
            return token;
        }
    }
}
