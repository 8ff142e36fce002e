/*
 * Exception type with the three usual constructors (none, a message, or a message with an inner
 * exception), each passing straight to Exception.
 */
using System;

namespace Brivizo.Tweening
{
    public class InvalidTweenSequenceException : Exception
    {
        public InvalidTweenSequenceException()
        { }

        public InvalidTweenSequenceException(string message)
            : base(message)
        { }

        public InvalidTweenSequenceException(string message, Exception innerException)
            : base(message, innerException)
        { }
    }
}
