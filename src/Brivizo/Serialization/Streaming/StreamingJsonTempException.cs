using System;

namespace Brivizo.Serialization.Streaming
{
    /// <summary>
    /// Thrown when streamed JSON does not have the shape or type the reading or writing code
    /// expects.
    /// </summary>
    public class StreamingJsonTempException : Exception
    {
        public StreamingJsonTempException()
            : base("The streamed JSON did not have the expected shape or type.")
        {
        }
    }
}
