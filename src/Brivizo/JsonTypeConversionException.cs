using System;

namespace Brivizo
{
	/// <summary>
	/// Thrown when a value cannot be converted to or from a JsonValue.
	/// </summary>
	public class JsonTypeConversionException : Exception
	{
		public JsonTypeConversionException(string message)
			: base(message)
		{
		}
	}
}
