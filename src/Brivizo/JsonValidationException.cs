using System;

namespace Brivizo
{
	/// <summary>
	/// Thrown when a json value does not have the expected type or content.
	/// </summary>
	public class JsonValidationException : Exception
	{
		public JsonValidationException(string message)
			: base(message)
		{
		}
	}
}
