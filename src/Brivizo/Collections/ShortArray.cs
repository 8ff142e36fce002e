namespace Brivizo.Collections
{
	/// <summary>
	/// An array of signed 16-bit integers (Int16Array).
	/// </summary>
	public class ShortArray : TypedArray<short>
	{
		public ShortArray(int length) : base(length)
		{
		}

		internal override JsonValue GetJsonValue(int index)
		{
			return new JsonValue(data[index]);
		}
	}
}
