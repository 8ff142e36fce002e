/*
 * Exception type offering the three usual constructors and carrying nothing beyond a message and
 * an inner exception.
 */
using System;


namespace Brivizo;


public class TypeReflectionException : Exception
{
    public TypeReflectionException() { }
    public TypeReflectionException(string message) : base(message) { }
    public TypeReflectionException(string message, Exception innerException) : base(message, innerException) { }
}
