namespace Brivizo.Collections
{
	/// <summary>
	/// An array of unsigned 32-bit integers (Uint32Array).
	/// </summary>
	public class UIntArray : TypedArray<uint>
	{
		public UIntArray(int length) : base(length)
		{
		}

		internal override JsonValue GetJsonValue(int index)
		{
			return new JsonValue(data[index]);
		}
	}
}
