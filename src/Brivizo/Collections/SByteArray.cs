namespace Brivizo.Collections
{
	/// <summary>
	/// An array of signed 8-bit integers (Int8Array).
	/// </summary>
	public class SByteArray : TypedArray<sbyte>
	{
		public SByteArray(int length) : base(length)
		{
		}

		internal override JsonValue GetJsonValue(int index)
		{
			return new JsonValue(data[index]);
		}
	}
}
