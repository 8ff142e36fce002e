namespace Brivizo.Collections
{
	/// <summary>
	/// An array of unsigned 8-bit integers (Uint8Array).
	/// </summary>
	public class ByteArray : TypedArray<byte>
	{
		public ByteArray(int length) : base(length)
		{
		}

		internal override JsonValue GetJsonValue(int index)
		{
			return new JsonValue(data[index]);
		}
	}
}
