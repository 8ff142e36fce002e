namespace Brivizo.Collections
{
	/// <summary>
	/// An array of unsigned 16-bit integers (Uint16Array).
	/// </summary>
	public class UShortArray : TypedArray<ushort>
	{
		public UShortArray(int length) : base(length)
		{
		}

		internal override JsonValue GetJsonValue(int index)
		{
			return new JsonValue(data[index]);
		}
	}
}
