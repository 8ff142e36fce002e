using System;

namespace Brivizo
{
	/// <summary>
	/// Thrown when a JsonValue is indexed by a key or index it cannot have, or when it is not a
	/// container.
	/// </summary>
	public class JsonIndexException : Exception
	{
		public JsonIndexException(string message)
			: base(message)
		{
		}

		public JsonIndexException(string message, Exception innerException)
			: base(message, innerException)
		{
		}
	}
}
