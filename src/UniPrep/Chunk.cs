using System.Text;

namespace UniPrep
{
    /// <summary>
    /// One parsed piece of the source. Parse reads its own tokens from the parser's Index;
    /// Compile writes its output.
    /// </summary>
    public abstract class Chunk
    {
        public abstract void Parse(Parser parser);
        public abstract void Compile(StringBuilder builder, CompileArgs args);
    }
}
