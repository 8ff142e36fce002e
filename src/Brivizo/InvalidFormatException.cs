/*
 * Declares an exception type whose constructors pass their message and inner exception to
 * Exception.
 */
using System;
using System.Runtime.CompilerServices;

namespace Brivizo
{
	public class InvalidFormatException : Exception
	{
		public InvalidFormatException()
		{ }

		public InvalidFormatException(string message) : base(message)
		{ }

		public InvalidFormatException(string message, Exception innerException) : base(message, innerException)
		{ }
	}
}
