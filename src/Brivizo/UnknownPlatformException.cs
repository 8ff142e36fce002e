using System;


namespace Brivizo;


/// <summary>
/// Exception type with the same three constructors, passing message and inner exception straight to
/// the base Exception.
/// </summary>
public class UnknownPlatformException : Exception
{
    public UnknownPlatformException() { }
    public UnknownPlatformException(string message) : base(message) { }
    public UnknownPlatformException(string message, Exception innerException) : base(message, innerException) { }
}
